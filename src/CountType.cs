/// <summary>
/// 视力表距离档位，Contrast4Manager 按它取 dataArr 中的一组行
/// </summary>
public enum CountType
{
    Dis0_25,
    Dis0_5,
    Dis1,
    Dis2,
    Dis3,
    Dis4T5
}
