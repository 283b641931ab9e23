/// <summary>
/// 指令：下一个
/// </summary>
public class BluethParamsNext : BluethParams
{
    public BluethParamsNext() : base(Command.Next)
    {
    }
}
