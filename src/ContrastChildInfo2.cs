/*
 * Shows one symbol texture turned to one of eight orientations, records its toggle state in
 * select, and calls a parameterless callback on each change. Contrast4ItemL2 creates these
 * children, passes CheckSelect as the callback, and sums select across them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContrastChildInfo2 : MonoBehaviour
{
    public RawImage image;
    public Toggle toggle;
    /// <summary>
    /// 1 when the toggle is on and 0 when off, so a sum over all children counts the selected ones.
    /// </summary>
    public int select;

    Action action;

    public void SetToggleGroup(ToggleGroup toggleGroup)
    {
        toggle.group = toggleGroup;
        // Removing the listener before adding it keeps a single ShowText listener, however often
        // this method or SetImage runs.
        toggle.onValueChanged.RemoveListener(ShowText);
        toggle.onValueChanged.AddListener(ShowText);
    }

    public void SetImage(Texture texture, OrientationType orientationType, Action toggleAction)
    {
        SetImageSprite(texture);
        SetOrientation(orientationType);
        action = toggleAction;
        toggle.onValueChanged.RemoveListener(ShowText);
        toggle.onValueChanged.AddListener(ShowText);
    }

    public void SetImageSprite(Texture texture)
    {
        image.texture = texture;
    }

    /// <summary>
    /// Sets an absolute angle, unlike SetOrientation.
    /// </summary>
    public void SetImageRotation(int angle)
    {
        image.transform.localEulerAngles = new Vector3(0, 0, angle);
    }

    public void SetOrientation(OrientationType orientationType)
    {
        int angle = 0;
        switch (orientationType)
        {
            case OrientationType.Top:
                angle = 90;
                break;
            case OrientationType.Down:
                angle = -90;
                break;
            case OrientationType.Left:
                angle = 180;
                break;
            case OrientationType.Right:
                angle = 0;
                break;
            case OrientationType.TopLeft:
                angle = 135;
                break;
            case OrientationType.TopRight:
                angle = 45;
                break;
            case OrientationType.DownLeft:
                angle = -135;
                break;
            case OrientationType.DownRight:
                angle = -45;
                break;
            default:
                break;
        }
        // Rotate adds to the current rotation, so these angles assume a starting angle of 0;
        // calling this twice with Top leaves the image at 180 degrees. Values not listed leave the
        // rotation unchanged.
        image.transform.Rotate(new Vector3(0, 0, angle));
    }

    public void SetImageColor(float a)
    {
        // Scales the current alpha, so repeated calls compound.
        image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a * a);
    }

    public void ShowText(bool isshow)
    {
        if (isshow)
        {
            select = 1;
        }
        else
        {
            select = 0;
        }
        if (action != null)
        {
            action.Invoke();
        }
    }
}
