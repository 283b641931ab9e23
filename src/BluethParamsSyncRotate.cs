/*
 * Wraps a Vector3 sent as three float bit patterns under SyncRotate.
 */
using UnityEngine;

/// <summary>
/// 指令：同步旋转（缩放）
/// </summary>
public class BluethParamsSyncRotate : BluethParams
{
    /// <summary>
    /// 旋转值
    /// </summary>
    public Vector3 Rotate { get { return ToVector3(Data); } }

    public BluethParamsSyncRotate(Vector3 rotate) : base(Command.SyncRotate, FromVector3(rotate))
    {
    }
}
