/*
 * Entering this game state has YanWeiManager save the results into CheckInfo and return to the
 * Splash scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Networking;
/// <summary>
/// 保存数据动作
/// </summary>
public class YanWeiSaveDataAction : GameStateAction
{
    protected override void OnEnter()
    {
        UnitySingleton<YanWeiManager>.Instance.SaveData();
    }
}
