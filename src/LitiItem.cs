/*
 * One clickable picture item shown in a left or right eye panel. Ini puts the same sprite on both
 * images and, for correct items only, hides the right image and shifts the left one sideways by
 * half the given offset. OnClick reports the item's level and whether it is correct to the
 * callback passed to Ini.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LitiItem : MonoBehaviour
{
    public Image left;
    public Image right;

    private int level;
    private int targetId;
    private bool isFar;
    private bool correct;
    private float scale=0.5f;
    Action<int,int> onClick;

    public void Ini(Sprite sprite, int level, int targetId, bool isFar, bool correct,float offset, Action<int,int> onClick)
    {
        left.sprite = sprite;
        right.sprite = sprite;
        this.level = level;
        this.targetId = targetId;
        this.isFar = isFar;
        this.correct = correct;
        this.onClick = onClick;
        // Example: an offset of 20 becomes a shift of 10 units.
        offset *= scale;
        // The side is read from the grandparent's name, so an item counts as left only when it
        // sits two levels below an object with exactly that name.
        bool isLeft = transform.parent.parent.gameObject.name == "Left_contorl" ? true : false;//检测父物体是否为左边假页眼
        // Items that are not correct keep both images in their original positions.
        if (correct)
        {
            // Direction depends on isFar and on the side: far items move left on the left panel
            // and right on the right panel, and near items move the opposite way.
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
                }
            }

        }
    }

    public void OnClick()
    {
        if (onClick != null)
        {
            // Correctness is passed as 1 or 0, not as a bool.
            onClick(level, correct ? 1 : 0);
        }
    }
    public void DisableBtn(){
        // Requires a BoxCollider on the same object.
        this.GetComponent<BoxCollider>().enabled = false;
    }

    private void OnDestroy()
    {
        onClick = null;
    }
}
