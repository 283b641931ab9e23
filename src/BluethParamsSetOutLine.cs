/// <summary>
/// 指令：视觉轮廓，设置级别和四个位置的图片
/// </summary>
public class BluethParamsSetOutLine : BluethParams
{
    /// <summary>
    /// 级别
    /// </summary>
    public int Level { get { return Data[0]; } }

    /// <summary>
    /// 目标编号
    /// </summary>
    public int TargetId { get { return Data[1]; } }

    /// <summary>
    /// 四个位置的图片编号，125 表示该位置没有图片
    /// </summary>
    public int Item1SpriteId { get { return Data[2]; } }
    /// <summary>
    /// Items two to four occupy data slots 3 to 5, after level and target.
    /// </summary>
    public int Item2SpriteId { get { return Data[3]; } }
    public int Item3SpriteId { get { return Data[4]; } }
    public int Item4SpriteId { get { return Data[5]; } }

    /// <summary>
    /// Argument order is the packet order: six ints, 6 + 24 = 30 bytes, matching DataCount for
    /// SetOutLine.
    /// </summary>
    public BluethParamsSetOutLine(int level, int targetId, int item1SpriteId, int item2SpriteId, int item3SpriteId, int item4SpriteId)
        : base(Command.SetOutLine, level, targetId, item1SpriteId, item2SpriteId, item3SpriteId, item4SpriteId)
    {
    }
}
