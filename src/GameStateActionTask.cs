using UnityEngine;

/// <summary>
/// 功能：
/// 需要完成的动作：完成后通知所在的 GameStateTask，全部动作完成时该状态完成
/// </summary>
public class GameStateActionTask : GameStateAction
{
    /// <summary>
    /// 是否完成
    /// </summary>
    public bool IsFinish { get; protected set; }

    /// <summary>
    /// 每次进入重新开始
    /// </summary>
    protected override void OnEnter()
    {
        IsFinish = false;
    }

    /// <summary>
    /// 完成动作
    /// </summary>
    public void Finish()
    {
        IsFinish = true;
        GameStateTask task = GetComponent<GameStateTask>();
        if (task != null)
        {
            task.ChildActionFinish();
        }
    }
}
