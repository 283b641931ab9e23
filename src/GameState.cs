/*
 * Builds a state tree from the GameObject hierarchy: each GameState finds its parent and children
 * through transforms, and roots register with GameStateHelper on Awake. EnterChildState enters a
 * named child and records it as LastEnterState; Enter shows the object and runs its
 * GameStateAction components. Leave goes depth first, leaving children before the state's own
 * actions, hiding the object and clearing the parent's LastEnterState if it pointed here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 功能：
/// 状态机中的一个状态。子物体上的 GameState 是它的子状态（按层级顺序），
/// 本物体上的 GameStateAction 是它的动作。
/// 进入时显示本物体并进入动作，离开时离开子状态和动作并隐藏本物体。
/// 状态全名由根状态起的名字组成，如 "/YanWei/Game/Odd/End"
/// </summary>
public class GameState : MonoBehaviour
{
    /// <summary>
    /// 父状态（父物体上的 GameState），根状态为 null
    /// </summary>
    public GameState Parent
    {
        get
        {
            // Looked up on every access; the walk stops at the first ancestor without a GameState,
            // which makes this state a root.
            if (transform.parent == null)
                return null;
            return transform.parent.GetComponent<GameState>();
        }
    }

    private Dictionary<string, GameState> states;

    /// <summary>
    /// 子状态：名字到状态，按层级顺序
    /// </summary>
    public Dictionary<string, GameState> sortedStates
    {
        get
        {
            // Built once on first use, so child states added or renamed afterwards are not seen.
            if (states == null)
            {
                states = new Dictionary<string, GameState>();
                foreach (Transform child in transform)
                {
                    GameState state = child.GetComponent<GameState>();
                    if (state == null)
                        continue;
                    // With duplicate names the first child keeps the name and later ones cannot be
                    // entered by name.
                    if (states.ContainsKey(state.name))
                    {
                        Debug.LogWarning(string.Format("GameState {0}: 子状态重名 {1}", GetFullStateName(), state.name));
                        continue;
                    }
                    states.Add(state.name, state);
                }
            }
            return states;
        }
    }

    /// <summary>
    /// 最后进入的子状态
    /// </summary>
    public GameState LastEnterState { get; protected set; }

    private GameStateAction[] stateActions;

    /// <summary>
    /// 本物体上的动作
    /// </summary>
    protected GameStateAction[] actions
    {
        get
        {
            if (stateActions == null)
            {
                // Cached after the first read, like sortedStates.
                stateActions = GetComponents<GameStateAction>();
            }
            return stateActions;
        }
    }

    /// <summary>
    /// 是否已进入（进入后到离开前）
    /// </summary>
    public bool IsEntered { get; private set; }

    protected virtual void Awake()
    {
        // 根状态登记后，才能按全名找到
        if (Parent == null)
        {
            GameStateHelper.AddRootState(this);
        }
    }

    protected virtual void OnDestroy()
    {
        GameStateHelper.RemoveRootState(this);
    }

    /// <summary>
    /// 进入：显示本物体，进入动作，通知
    /// </summary>
    public virtual void Enter()
    {
        // IsEntered is set before the actions run, so they already see the state as entered.
        IsEntered = true;
        gameObject.SetActive(true);
        foreach (var action in actions)
        {
            action.Enter();
        }
        Debug.Log("进入状态：" + GetFullStateName());
        GameStateHelper.NotifyEnter(this);
    }

    /// <summary>
    /// 离开：离开子状态和动作，隐藏本物体，通知
    /// </summary>
    public void Leave()
    {
        // 没有进入也没有显示的状态无需离开
        if (!IsEntered && !gameObject.activeSelf)
            return;
        // A state that is shown but not marked entered still passes the check above and is hidden.
        IsEntered = false;
        OnLeave();
        foreach (var action in actions)
        {
            action.Leave();
        }
        gameObject.SetActive(false);
        // 父状态不再把它当作最后进入的状态，之后可以再次进入
        GameState parent = Parent;
        if (parent != null && parent.LastEnterState == this)
        {
            parent.LastEnterState = null;
        }
        Debug.Log("离开状态：" + GetFullStateName());
        GameStateHelper.NotifyLeave(this);
    }

    /// <summary>
    /// 离开时先离开所有子状态
    /// </summary>
    protected virtual void OnLeave()
    {
        // Each child's Leave recurses through its own OnLeave, so the deepest states leave first;
        // children never entered and already hidden return at once.
        foreach (GameState child in sortedStates.Values)
        {
            child.Leave();
        }
        LastEnterState = null;
    }

    /// <summary>
    /// 进入子状态
    /// </summary>
    /// <param name="stateName"></param>
    public void EnterChildState(string stateName)
    {
        if (!AfterEnterChildState(stateName))
            return;
        GameState state;
        if (!sortedStates.TryGetValue(stateName, out state))
        {
            Debug.LogWarning(string.Format("GameState {0}: 没有子状态 {1}", GetFullStateName(), stateName));
            return;
        }
        state.Enter();
        LastEnterState = state;
    }

    /// <summary>
    /// 进入子状态前调用，返回 false 时不进入
    /// </summary>
    /// <param name="stateName"></param>
    /// <returns></returns>
    protected virtual bool AfterEnterChildState(string stateName)
    {
        // The default only allows known names, so the missing-child warning in EnterChildState is
        // reached only when an override returns true.
        return sortedStates.ContainsKey(stateName);
    }

    /// <summary>
    /// 状态全名，如 "/YanWei/Game/Odd/End"
    /// </summary>
    /// <returns></returns>
    public string GetFullStateName()
    {
        // Names are prefixed while walking up, so the root's name ends up first.
        string fullName = "/" + name;
        GameState parent = Parent;
        while (parent != null)
        {
            fullName = "/" + parent.name + fullName;
            parent = parent.Parent;
        }
        return fullName;
    }
}
