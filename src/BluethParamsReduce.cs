/// <summary>
/// 指令：减少
/// </summary>
public class BluethParamsReduce : BluethParams
{
    public BluethParamsReduce() : base(Command.Reduce)
    {
    }
}
