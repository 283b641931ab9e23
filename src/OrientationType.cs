/// <summary>
/// 方向：E字视标取前四个，对比敏感度按上、下、左、右 0–3 编号
/// </summary>
public enum OrientationType
{
    Top,
    Down,
    Left,
    Right,
    TopLeft,
    TopRight,
    DownLeft,
    DownRight
}
