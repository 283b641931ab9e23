/// <summary>
/// 指令：取消
/// </summary>
public class BluethParamsCancel : BluethParams
{
    public BluethParamsCancel() : base(Command.Cancel)
    {
    }
}
