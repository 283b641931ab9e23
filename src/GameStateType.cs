/// <summary>
/// 游戏状态
/// </summary>
public enum GameStateType
{
    LoginFailed
}
