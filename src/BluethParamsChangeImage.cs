/// <summary>
/// 指令：切换图片
/// </summary>
public class BluethParamsChangeImage : BluethParams
{
    /// <summary>
    /// 图片编号
    /// </summary>
    public int ImageId { get { return Data[0]; } }

    public BluethParamsChangeImage(int imageId) : base(Command.ChangeImage, imageId)
    {
    }
}
