using System;
using UnityEngine;

/// <summary>
/// 空间方向/精细检查的目标图片，由 KongJianControl.GetSprite 分给各个位置
/// </summary>
[Serializable]
public class TargetImage
{
    public Sprite sprite;
}
