/// <summary>
/// 指令：看不见
/// </summary>
public class BluethParamsNotSee_CL : BluethParams
{
    /// <summary>
    /// Carries no data; GenerateBits yields only the 6-byte header.
    /// </summary>
    public BluethParamsNotSee_CL() : base(Command.NotSee_CL)
    {
    }
}
