/// <summary>
/// 指令：立体视（视力表）图片
/// </summary>
public class BluethParamsLiTiImage : BluethParams
{
    /// <summary>
    /// 左图编号
    /// </summary>
    public int LeftImageId { get { return Data[0]; } }

    /// <summary>
    /// 右图编号
    /// </summary>
    public int RightImageId { get { return Data[1]; } }

    /// <summary>
    /// 图片编号（视力表中的行）
    /// </summary>
    public int ImageId { get { return Data[2]; } }

    /// <summary>
    /// 是否远距离显示
    /// </summary>
    public bool IsFar { get { return Data[3] != 0; } }

    public BluethParamsLiTiImage(int leftImageId, int rightImageId, int imageId, bool isFar)
        : base(Command.SetLitiImage, leftImageId, rightImageId, imageId, isFar ? 1 : 0)
    {
    }
}
