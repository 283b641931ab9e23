/*
 * Places one target image for a check. It picks a target sprite once, positions it by device grid
 * coordinates or centers it, and sizes it to span a given visual angle at the configured viewing
 * distance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 空间方向/精细检查中的一个目标位置：显示设备摆放的目标
/// </summary>
public class RandomChildPosition : MonoBehaviour
{
    //目标图片
    public Image image;
    public RectTransform imageRect;
    //设备坐标每一格对应的像素
    public float step = 50f;
    //观察距离（厘米），用于按视角计算图片大小
    public float distance = 50f;

    private TargetImage targetImage;

    /// <summary>
    /// 显示设备摆放的目标
    /// </summary>
    /// <param name="x">设备给的横向位置</param>
    /// <param name="y">设备给的纵向位置</param>
    /// <param name="angle">视角大小</param>
    /// <param name="isKongjianJiance">true 空间方向检查，false 精细检查</param>
    public void Init(int x, int y, int angle, bool isKongjianJiance)
    {
        // 第一次显示时随机领一张目标图片，之后一直用这张
        if (targetImage == null && KongJianControl.Instance != null && KongJianControl.Instance.targetImageList.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so the index stays within
            // targetImageList.
            targetImage = KongJianControl.Instance.GetSprite(Random.Range(0, KongJianControl.Instance.targetImageList.Count));
            image.sprite = targetImage.sprite;
        }

        if (isKongjianJiance)
        {
            //空间方向：按设备的位置摆放
            imageRect.anchoredPosition = new Vector2(x * step, y * step);
        }
        else
        {
            //精细：目标居中
            imageRect.anchoredPosition = Vector2.zero;
        }
        SetImageSize(angle);
        Debug.Log("显示目标：" + gameObject.name + " x:" + x + " y:" + y + " 视角:" + angle);
    }

    /// <summary>
    /// 按视角设置图片大小
    /// </summary>
    /// <param name="angle"></param>
    public void SetImageSize(int angle)
    {
        // At distance 50 and angle 1 the size is 2·50·tan(0.5°) ≈ 0.873 cm, about 33 px at 96 dpi.
        float size = Tools.GetPixelByDistanceAndAngle(distance, angle);
        imageRect.sizeDelta = new Vector2(size, size);
    }
}
