/*
 * Switches a hierarchy of GameState objects to the state named by a slash-separated path and
 * broadcasts enter and leave events to static listeners. Root states are registered through
 * AddRootState and RemoveRootState. ChangeGameState resolves the first path segment among those
 * roots, then walks each later segment through the parent's sortedStates. NotifyEnter and
 * NotifyLeave raise the two events through Notify, which skips listeners whose owning Unity object
 * has been destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 功能：
/// 按全名切换状态，派发进入和离开状态的通知
/// </summary>
public static class GameStateHelper
{
    /// <summary>
    /// 进入状态时通知
    /// </summary>
    public static Action<GameState> OnEnterStateNotify;

    /// <summary>
    /// 离开状态时通知
    /// </summary>
    public static Action<GameState> OnLeaveStateNotify;

    //场景中的根状态
    private static List<GameState> rootStates = new List<GameState>();

    /// <summary>
    /// 切换到全名所指的状态，如 "/YanWei/Game/Odd/End"：
    /// 依次进入路径上还没进入的状态，并离开它们已进入的兄弟状态；最后一个状态总是交给父状态进入
    /// </summary>
    /// <param name="fullName"></param>
    public static void ChangeGameState(string fullName)
    {
        if (string.IsNullOrEmpty(fullName))
        {
            Debug.LogWarning("GameStateHelper ChangeGameState: 状态名为空");
            return;
        }
        // Empty segments are dropped, so leading, trailing or doubled slashes do not matter:
        // "/A//B/" gives ["A","B"]. A string of only slashes gives no segments and is rejected
        // below.
        string[] names = fullName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (names.Length == 0)
        {
            Debug.LogWarning("GameStateHelper ChangeGameState: 状态名为空");
            return;
        }

        GameState state = FindRootState(names[0]);
        if (state == null)
        {
            Debug.LogWarning("GameStateHelper ChangeGameState: 没有状态 " + fullName);
            return;
        }
        // A root that is already entered is entered again only when it is the target itself. On a
        // longer path an active root is passed through without a second Enter.
        if (names.Length == 1 || !state.IsEntered)
        {
            state.Enter();
        }

        for (int i = 1; i < names.Length; i++)
        {
            GameState parent = state;
            // Trace for "/A/B/C": with parent A this finds B, leaves A's other children, and
            // enters B through A only if B is not entered yet. The next pass does the same for C
            // under B, and C is entered even when it already is.
            if (!parent.sortedStates.TryGetValue(names[i], out state))
            {
                Debug.LogWarning("GameStateHelper ChangeGameState: 没有状态 " + fullName);
                return;
            }
            // 离开已进入的兄弟状态
            foreach (GameState sibling in parent.sortedStates.Values)
            {
                if (sibling != state)
                {
                    sibling.Leave();
                }
            }
            bool isLast = i == names.Length - 1;
            if (isLast || !state.IsEntered)
            {
                parent.EnterChildState(names[i]);
            }
        }
    }

    /// <summary>
    /// 按名字找根状态
    /// </summary>
    private static GameState FindRootState(string stateName)
    {
        // Destroyed roots compare equal to null under Unity's equality, so they are pruned before
        // the name search.
        rootStates.RemoveAll(s => s == null);
        foreach (var root in rootStates)
        {
            if (root.name == stateName)
                return root;
        }
        // 还没有 Awake 的根状态：按物体名查找
        GameObject go = GameObject.Find(stateName);
        if (go != null)
        {
            GameState state = go.GetComponent<GameState>();
            if (state != null && state.Parent == null)
                return state;
        }
        return null;
    }

    internal static void AddRootState(GameState state)
    {
        if (!rootStates.Contains(state))
        {
            rootStates.Add(state);
        }
    }

    internal static void RemoveRootState(GameState state)
    {
        rootStates.Remove(state);
    }

    internal static void NotifyEnter(GameState state)
    {
        Notify(OnEnterStateNotify, state);
    }

    internal static void NotifyLeave(GameState state)
    {
        Notify(OnLeaveStateNotify, state);
    }

    /// <summary>
    /// 逐个通知；已销毁物体的监听（如旧场景中的 GameStateTrigger）跳过
    /// </summary>
    private static void Notify(Action<GameState> notify, GameState state)
    {
        if (notify == null)
            return;
        foreach (Action<GameState> listener in notify.GetInvocationList())
        {
            UnityEngine.Object target = listener.Target as UnityEngine.Object;
            // A listener whose Target is a destroyed Unity object is skipped. Static listeners
            // have a null Target and always run.
            if (!ReferenceEquals(target, null) && target == null)
                continue;
            listener(state);
        }
    }
}
