/*
 * On entering its state, the action registers itself with YanWeiManager, so a later parameterless
 * SetYanWeiResult call stores this Type and Result. A click instead stores them at once and then
 * enters the state. Type is matched against Odd or Even, and other values are ignored.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
/// <summary>
/// 设置验光结果动作
/// </summary>
public class YanWeiSetResultAction : EnterGameStateAction
{
    /// <summary>
    /// 目标触点
    /// </summary>
    public GameObject TargetEventTrigger;

    /// <summary>
    /// 类型 Odd or Even
    /// </summary>
    public string Type;

    /// <summary>
    /// 验光结果
    /// </summary>
    public string Result;

    EventTrigger trigger;
    EventTrigger.Entry entry;

    void Start()
    {
    }

    public virtual void OnClick(BaseEventData eventData)
    {
        Debug.Log(string.Format("YanWeiSetResultAction OnClick: {0}", name));
        UnitySingleton<YanWeiManager>.Instance.SetYanWeiResult(Type, Result);
        EnterGameState();
    }

    protected override void OnEnter()
    {
        UnitySingleton<YanWeiManager>.Instance.SetYanWeiSetResultAction(this);
    }


    protected override void OnLeave()
    {
    }
}
