/// <summary>
/// 指令：关闭连接
/// </summary>
public class BluethParamsClose : BluethParams
{
    public BluethParamsClose() : base(Command.Close)
    {
    }
}
