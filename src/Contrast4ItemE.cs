/*
 * Shows one texture as a square turned toward a direction. SetImage assigns the texture to the
 * RawImage, sets itemRect to l by l, then rotates the object by the angle for the given
 * OrientationType.
 */
using UnityEngine;
using UnityEngine.UI;


public class Contrast4ItemE : MonoBehaviour
{

    public RectTransform itemRect;
    public RawImage image;

    void Start()
    {

    }

    public void SetImage(Texture texture, float l, OrientationType orientationType)
    {
        SetImageSprite(texture);
        SetSize(l);
        SetOrientation(orientationType);
    }
    /// <summary>
    /// 设置大小
    /// </summary>
    /// <param name="l"></param>
    public void SetSize(float l)
    {
        itemRect.sizeDelta = new Vector2(l, l);
    }
    /// <summary>
    /// 设置图片
    /// </summary>
    /// <param name="texture"></param>
    public void SetImageSprite(Texture texture)
    {
        image.texture = texture;
    }
    /// <summary>
    /// Angles go in 45° steps, with Right at 0, Top at 90 and Down at -90. Rotate adds to the
    /// current rotation, so a second call on the same object adds its angle to the first. Unlisted
    /// values turn by 0.
    /// </summary>
    public void SetOrientation(OrientationType orientationType)
    {
        int rotation = 0;
        switch (orientationType)
        {
            case OrientationType.Top:
                rotation = 90;
                break;
            case OrientationType.Down:
                rotation = -90;
                break;
            case OrientationType.Left:
                rotation = 180;
                break;
            case OrientationType.Right:
                rotation = 0;
                break;
            case OrientationType.TopLeft:
                rotation = 135;
                break;
            case OrientationType.TopRight:
                rotation = 45;
                break;
            case OrientationType.DownLeft:
                rotation = -135;
                break;
            case OrientationType.DownRight:
                rotation = -45;
                break;
            default:
                break;
        }
        transform.Rotate(new Vector3(0, 0, rotation));
    }
}
