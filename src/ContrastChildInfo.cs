/*
 * Shows one symbol image with a rotation, a direction label and a faded alpha, and reports its
 * toggle state through a Vector3 callback. SetImage sets the visuals and the callback. Toggle
 * changes reach ShowText only after SetToggleGroup has attached it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContrastChildInfo : MonoBehaviour
{
    public Image image;
    public Toggle toggle;
    public Text fangxaing;
    public Vector3 myvector3;

    Action<Vector3> action;

    public void SetToggleGroup(ToggleGroup toggleGroup)
    {
        toggle.group = toggleGroup;
        toggle.onValueChanged.AddListener(ShowText);
    }

    public void SetImage(Sprite sprite, int angle, float a, Vector3 vector3, Action<Vector3> toggleAction)
    {
        SetImageSprite(sprite);
        SetImageRotation(angle);
        SetImageColor(a);
        myvector3 = vector3;
        action = toggleAction;
        toggle.transform.localScale = Vector3.one;
    }

    public void SetImageSprite(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void SetImageRotation(int angle)
    {
        if (angle < 0)
        {
            // The label depends only on the sign of angle: negative, zero and positive each give
            // one of three texts.
            fangxaing.text = "右";
        }
        else if (angle == 0)
        {
            fangxaing.text = "上";
        }
        else
        {
            fangxaing.text = "左";
        }
        image.transform.localEulerAngles = new Vector3(0, 0, angle);
    }

    public void SetImageColor(float a)
    {
        // Alpha is multiplied, not replaced, so two calls with 0.5 leave a quarter of the starting
        // alpha.
        image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a * a);
    }

    public void ShowText(bool isshow)
    {
        if (action != null)
        {
            int a = 0;
            if (isshow)
            {
                a = 1;
            }
            // x and y are copied from myvector3, and z carries the toggle state as 1 or 0.
            action.Invoke(new Vector3(myvector3.x, myvector3.y, a));
        }
    }
}
