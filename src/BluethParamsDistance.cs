/// <summary>
/// 指令：距离
/// </summary>
public class BluethParamsDistance : BluethParams
{
    /// <summary>
    /// 距离（厘米）
    /// </summary>
    public int Distance { get { return Data[0]; } }

    public BluethParamsDistance(int distance) : base(Command.Distance, distance)
    {
    }
}
