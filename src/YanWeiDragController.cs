/*
 * Registers its object as YanWeiManager's current controller each time it is enabled, so incoming
 * points are drawn under this object's ControllerName, and records the object's position as
 * originPos. AddTargetPosition forwards a point to the manager under that name unless the point
 * lies over one of three named UI objects, in which case it only logs a warning.
 */
using UnityEngine;
using DG.Tweening;

//拖动的控制类，主要控制拖动实体

public class YanWeiDragController : MonoBehaviour
{
    public string ControllerName;

    //原始坐标
    Vector3 originPos;

    void Start()
    {
        //初始化原始坐标
        originPos = transform.position;
    }

    void OnEnable()
    {
        originPos = transform.position;
        // The most recently enabled controller replaces any earlier one.
        UnitySingleton<YanWeiManager>.Instance.current_YanWeiController = this;

    }


    //初始化原始坐标
    public void BackOriginPos()
    {
        // This does not move the object; it overwrites originPos with the current position.
        originPos = this.transform.position;
    }

    /// <summary>
    /// 设置坐标
    /// </summary>
    /// <param name="position"></param>
    public virtual void SetRectPosition(Vector3 position)
    {
        this.transform.position = position;
    }

    /// <summary>
    /// 添加目标坐标
    /// </summary>
    /// <param name="position"></param>
    public virtual void AddTargetPosition(Vector3 position)
    {
        bool overUI = OverUI(position);
        if (overUI)
        {
            Debug.LogWarning("YanWeiDragController AddTargetPosition: Pass, Over UI.");
            return;
        }

        UnitySingleton<YanWeiManager>.Instance.AddTargetPosition(ControllerName, position);
    }


    /// <summary>
    /// 点击UI
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool OverUI(Vector3 position)
    {
        bool result = UIHelper.IsPointerOverUIObject(position, "CannotSee")
            || UIHelper.IsPointerOverUIObject(position, "BackMainMenu")
            || UIHelper.IsPointerOverUIObject(position, "BackMainBtn");
        return result;
    }
}
