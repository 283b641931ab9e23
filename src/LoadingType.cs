/// <summary>
/// 加载界面的提示类型
/// </summary>
public enum LoadingType
{
    ISReady,
    IsBlack,
    BreakConnect
}
