/// <summary>
/// 指令：确定
/// </summary>
public class BluethParamsOK : BluethParams
{
    public BluethParamsOK() : base(Command.OK)
    {
    }
}
