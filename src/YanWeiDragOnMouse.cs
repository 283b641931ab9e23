/*
 * Receives pointer and drag events for an object that also carries a YanWeiDragController, which
 * RequireComponent adds if it is absent and Start caches. The event handlers and the mouse-up
 * check in Update contain no statements, so these events leave the controller and lastMousePos
 * untouched.
 */
using UnityEngine.EventSystems;
using UnityEngine;

[RequireComponent(typeof(YanWeiDragController))]
public class YanWeiDragOnMouse : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// 拖动的控制器
    /// </summary>
    YanWeiDragController controller;

    //最后一次鼠标的坐标
    Vector3 lastMousePos;


    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        controller = GetComponent<YanWeiDragController>();

    }


    /// <summary>
    /// 更新方法
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {

        }
    }

    #region Drag
    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }
    #endregion
}
