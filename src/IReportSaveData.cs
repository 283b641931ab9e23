/// <summary>
/// 检查场景保存报告数据的接口
/// </summary>
public interface IReportSaveData
{
    /// <summary>
    /// 保存数据并返回
    /// </summary>
    void SaveData();
}
