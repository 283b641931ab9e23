/*
 * Scene singleton wrapping one canvas's GraphicRaycaster for UI hit tests and mouse-to-local
 * coordinate conversion. Start fills an unassigned raycaster or canvas from its own object and
 * stores its RectTransform in a static field. The static overloads go through Instance and return
 * a fallback (false, or Vector2.one) when no instance exists, so they only work once one is in the
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//使用方法：需要挂载到场景中，
public class UIHelper : UnitySingleton<UIHelper>
{

    public GraphicRaycaster Raycaster;
    public Canvas TargetCanvas;

    public static RectTransform canvasRect;
    void Start()
    {
        if (Raycaster == null)
        {
            Raycaster = GetComponent<GraphicRaycaster>();
        }
        if (TargetCanvas == null)
        {
            TargetCanvas = GetComponent<Canvas>();
        }
        canvasRect = GetComponent<RectTransform>();
    }


    /// <summary>
    /// 检查触摸和鼠标操作是否在对应UI层面板上
    /// </summary>
    /// <returns></returns>
    public static bool IsPointerOverUIObject(GraphicRaycaster uiRaycaster, Vector2 screenPosition, string uiName)
    {
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, null, out localPosition);
            
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPosition;
        List<RaycastResult> results = new List<RaycastResult>();
        uiRaycaster.Raycast(eventData, results);
        // With no name, any UI hit counts; otherwise a hit counts only if some hit object's name
        // matches exactly, e.g. "Panel" matches "Panel" but not "Panel (1)".
        if (string.IsNullOrEmpty(uiName))
            return results.Count > 0;
        else
        {
            foreach (var ray in results)
            {
                var name = ray.gameObject.name;
                if (name == uiName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool IsPointerOverUIObject(Vector2 screenPosition, string uiName)
    {
        if (Instance == null)
            return false;
        return IsPointerOverUIObject(Instance.Raycaster, screenPosition, uiName);
    }

    public static Vector2 ScreenPointToLocalPointInRectangle(RectTransform target)
    {
        Vector2 pos = Vector2.one;
        if (Instance == null || Instance.TargetCanvas == null)
            return pos;
        if(target == null)
        {
            // A null target means coordinates relative to the canvas itself.
            target = Instance.TargetCanvas.transform as RectTransform;
        }
        // The canvas's worldCamera is passed through; Unity expects null here for screen space
        // overlay canvases.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(target, Input.mousePosition, Instance.TargetCanvas.worldCamera, out pos);
        return pos;
    }
    public static Vector2 ScreenPointToLocalPointInRectangle(RectTransform target, Vector3 screenPos)
    {
        Vector2 pos = Vector2.one;
        if (Instance == null || Instance.TargetCanvas == null)
            return pos;
        if (target == null)
        {
            target = Instance.TargetCanvas.transform as RectTransform;
        }
        // The Vector3's z is dropped when it converts to Vector2.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(target, screenPos, Instance.TargetCanvas.worldCamera, out pos);
        return pos;
    }
}
