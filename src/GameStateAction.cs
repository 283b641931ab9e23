using UnityEngine;

/// <summary>
/// 功能：
/// 状态的动作，挂在状态物体上：状态进入时 Enter，离开时 Leave
/// 子类重写 OnEnter、OnLeave
/// </summary>
public class GameStateAction : MonoBehaviour
{
    /// <summary>
    /// 进入动作
    /// </summary>
    public void Enter()
    {
        OnEnter();
    }

    /// <summary>
    /// 离开动作
    /// </summary>
    public void Leave()
    {
        OnLeave();
    }

    protected virtual void OnEnter()
    {
        Debug.Log(string.Format("GameStateAction OnEnter: {0}", name));
    }

    protected virtual void OnLeave()
    {
        Debug.Log(string.Format("GameStateAction OnLeave: {0}", name));
    }
}
