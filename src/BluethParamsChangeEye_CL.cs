/// <summary>
/// 指令：切换眼睛
/// </summary>
public class BluethParamsChangeEye_CL : BluethParams
{
    /// <summary>
    /// Carries no data, so its packet is the 6-byte header only.
    /// </summary>
    public BluethParamsChangeEye_CL() : base(Command.ChangeEye_CL)
    {
    }
}
