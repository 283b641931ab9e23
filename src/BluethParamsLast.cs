/// <summary>
/// 指令：上一个
/// </summary>
public class BluethParamsLast : BluethParams
{
    public BluethParamsLast() : base(Command.Last)
    {
    }
}
