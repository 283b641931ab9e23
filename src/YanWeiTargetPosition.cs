/*
 * Holds one named point set: TargetPositions as received and TargetLoacalPos as appended by
 * YanWeiManager.CreateTargetPos. Each add spawns a marker and a line from the previous point, and
 * the finish callback runs when the count equals the given maximum. End draws the closing line,
 * and Clean empties both lists and clears CanMove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 目标坐标集合
/// </summary>
public class YanWeiTargetPosition
{
    /// <summary>
    /// 目标坐标
    /// </summary>
    public List<Vector2> TargetPositions = new List<Vector2>();

    /// <summary>
    /// 目标本地坐标
    /// </summary>
    public List<Vector2> TargetLoacalPos = new List<Vector2>();

    /// <summary>
    /// 是否允许移动
    /// </summary>
    public bool CanMove { get; private set; }

    /// <summary>
    /// 添加目标坐标
    /// </summary>
    /// <param name="position"></param>
    /// <param name="MaxCreateTargetPos"></param>
    /// <param name="onfinish"></param>
    public void AddTargetPosition(Vector2 position, int MaxCreateTargetPos, Action onfinish)
    {
        TargetPositions.Add(position);
        UnitySingleton<YanWeiManager>.Instance.CreateTargetPos(position, TargetPositions.Count, ref TargetLoacalPos);

        if (TargetPositions.Count > 1)
        {
            // The length comes from the local list, while the endpoints come from TargetPositions.
            float lineLenght = Vector2.Distance(TargetLoacalPos[TargetLoacalPos.Count - 2], TargetLoacalPos[TargetLoacalPos.Count - 1]);
            UnitySingleton<YanWeiManager>.Instance.CreateTargetLine(TargetPositions[TargetPositions.Count - 2], TargetPositions[TargetPositions.Count - 1], TargetPositions.Count - 1, lineLenght);
        }

        // Testing for equality means the callback fires once per fill, on exactly the maximum-th
        // point.
        if (TargetPositions.Count == MaxCreateTargetPos && onfinish != null)
        {
            onfinish();
        }
    }

    /// <summary>
    /// 结束，连接首尾坐标
    /// </summary>
    public void End()
    {
        if (TargetPositions.Count < 2)
            return;

        float lineLenght = Vector2.Distance(TargetLoacalPos[0], TargetLoacalPos[TargetLoacalPos.Count - 1]);
        UnitySingleton<YanWeiManager>.Instance.CreateTargetLine(TargetPositions[0], TargetPositions[TargetPositions.Count - 1], TargetPositions.Count, lineLenght);
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void Clean()
    {
        CanMove = false;
        TargetPositions.Clear();
        TargetLoacalPos.Clear();
    }
}
