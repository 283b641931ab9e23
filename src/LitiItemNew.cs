/*
 * Selectable picture item for the eye panels. Ini places the sprite on the left and right images
 * according to three flags (server view, 3D, far or near) and may disable the item's collider so
 * it cannot be clicked. Clicking toggles a check mark, shown through the alpha of the gou image.
 * Selection is capped at nine among the children of the object tagged Respawn, and each toggle
 * reports level, id and the new state to the callback from Ini.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LitiItemNew : MonoBehaviour
{
    public Image left;
    public Image right;
    public Image gou;

    public int level;
    public int thisId;
    private bool isFar;
    private bool isSelected;
    private float scale = 0.5f;
    Action<int, int, bool> onClick;

    /// <summary>
    /// Setting this also updates the check mark: alpha 1 shows it and alpha 0 hides it, while the
    /// image itself stays enabled.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
            if (value)
            {
                gou.color = new Color(1, 1, 1, 1);
            }
            else
            {
                gou.color = new Color(1, 1, 1, 0);
            }
        }
    }

    public void Ini(Sprite sprite, int level, int thisId, bool isFar, float offset, bool is3D, bool isServer, Action<int, int, bool> onClick)
    {
        left.sprite = sprite;
        right.sprite = sprite;
        this.level = level;
        this.isFar = isFar;
        this.onClick = onClick;
        this.thisId = thisId;
        offset *= scale;
        // As in LitiItem, the side is read from the grandparent's name.
        bool isLeft = transform.parent.parent.gameObject.name == "Left_contorl" ? true : false;//检测父物体是否为左边假页眼
        // Outside the server view only the left image remains, and items on the right panel have
        // their collider disabled, so only left-panel items can be clicked.
        if (!isServer)
        {
            if (is3D)
            {
                // In 3D the left image shifts by half the offset; the direction depends on far or
                // near and on the side.
                if (isFar)//近为空 1
                {
                    if (isLeft)
                    {
                        right.gameObject.SetActive(false);
                        left.GetComponent<RectTransform>().anchoredPosition = new Vector2(left.GetComponent<RectTransform>().anchoredPosition.x - offset, left.GetComponent<RectTransform>().anchoredPosition.y);
                    }
                    else
                    {
                        right.gameObject.SetActive(false);
                        left.GetComponent<RectTransform>().anchoredPosition = new Vector2(left.GetComponent<RectTransform>().anchoredPosition.x + offset, left.GetComponent<RectTransform>().anchoredPosition.y);
                        this.GetComponent<BoxCollider>().enabled = false;
                    }
                }
                else//远为空 0
                {
                    if (isLeft)
                    {
                        right.gameObject.SetActive(false);
                        left.GetComponent<RectTransform>().anchoredPosition = new Vector2(left.GetComponent<RectTransform>().anchoredPosition.x + offset, left.GetComponent<RectTransform>().anchoredPosition.y);
                    }
                    else
                    {
                        right.gameObject.SetActive(false);
                        left.GetComponent<RectTransform>().anchoredPosition = new Vector2(left.GetComponent<RectTransform>().anchoredPosition.x - offset, left.GetComponent<RectTransform>().anchoredPosition.y);
                        this.GetComponent<BoxCollider>().enabled = false;
                    }
                }
            }
            else
            {
                if(isLeft)
                {
                    right.gameObject.SetActive(false);
                }
                else
                {
                    right.gameObject.SetActive(false);
                    this.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
        else
        {
            // The server view keeps the collider on. In 3D both images show, the left one moved
            // left and the right one moved right by half the offset, so an offset of 20 puts them
            // 20 units apart.
            if (is3D)
            {
                left.GetComponent<RectTransform>().anchoredPosition = new Vector2(left.GetComponent<RectTransform>().anchoredPosition.x - offset, left.GetComponent<RectTransform>().anchoredPosition.y);
                right.GetComponent<RectTransform>().anchoredPosition = new Vector2(right.GetComponent<RectTransform>().anchoredPosition.x + offset, right.GetComponent<RectTransform>().anchoredPosition.y);
            }
            else
            {
                right.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Counts selected items by scanning the children of the single object tagged Respawn,
    /// including this item if it is one of them; each child must have a LitiItemNew.
    /// </summary>
    private int GetSelectedItemCount()
    {
        int count = 0;

        Debug.Log(1);
        GameObject go = GameObject.FindGameObjectWithTag("Respawn");
        Debug.Log(1);
        foreach (Transform tran in go.transform)
        {
            if (tran.GetComponent<LitiItemNew>().IsSelected)
            {
                count++;
            }
        }
        Debug.Log(2);
        return count;
    }

    public void OnClick()
    {
        if (isSelected)
        {
            IsSelected = false;
        }
        else
        {
            // With 9 already selected, a further selection is ignored and the callback is not
            // called; deselecting is never blocked.
            if (GetSelectedItemCount() >= 9)
            {
                return;
            }
            IsSelected = true;
        }
        // The callback receives the state after the toggle.
        if (onClick != null)
        {
            onClick(level, thisId, isSelected);
        }
    }

    private void OnDestroy()
    {
        onClick = null;
    }
}
