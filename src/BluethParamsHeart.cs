/// <summary>
/// 指令：心跳
/// </summary>
public class BluethParamsHeart : BluethParams
{
    public BluethParamsHeart() : base(Command.Heart)
    {
    }
}
