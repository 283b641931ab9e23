/// <summary>
/// 指令：增加
/// </summary>
public class BluethParamsAdd : BluethParams
{
    public BluethParamsAdd() : base(Command.Add)
    {
    }
}
