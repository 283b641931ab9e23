using System;
using UnityEngine;

/// <summary>
/// 指令：同步坐标；头显发来的注视点（KONGZHI_POINT）也用它
/// </summary>
public class BluethParamsSyncPoint : BluethParams
{
    /// <summary>
    /// 坐标
    /// </summary>
    public Vector3 Point { get { return ToVector3(Data); } }

    public BluethParamsSyncPoint(Vector3 point) : this(Command.SyncPoint, point)
    {
    }

    /// <summary>
    /// type 为 SyncPoint 或 KONGZHI_POINT
    /// </summary>
    /// <param name="type"></param>
    /// <param name="point"></param>
    public BluethParamsSyncPoint(Command type, Vector3 point) : base(CheckType(type), FromVector3(point))
    {
    }

    private static Command CheckType(Command type)
    {
        if (type != Command.SyncPoint && type != Command.KONGZHI_POINT)
        {
            throw new ArgumentException("坐标指令只能是 SyncPoint 或 KONGZHI_POINT：" + type);
        }
        return type;
    }
}
