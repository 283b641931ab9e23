using UnityEngine;

/// <summary>
/// 功能：
/// 切换到配置的状态的动作
/// </summary>
public class EnterGameStateAction : GameStateAction
{
    /// <summary>
    /// 要进入的状态全名，如 "/YanWei/Game/Odd/End"
    /// </summary>
    public string GameStateName;

    /// <summary>
    /// 进入配置的状态
    /// </summary>
    public void EnterGameState()
    {
        GameStateHelper.ChangeGameState(GameStateName);
    }
}
