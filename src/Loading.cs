/*
 * Shows a full-screen mask with a message chosen by LoadingType and an optional suffix, and can
 * run a one-second countdown that calls back at zero. downId acts as a token: ShowDown and Close
 * both bump it, and a running countdown coroutine stops as soon as its captured id no longer
 * matches.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 加载遮罩，显示提示和倒计时
/// </summary>
public class Loading : MonoBehaviour
{
    //遮罩面板
    public GameObject loadingObj;
    //遮罩背景
    public Image background;
    public Text loadingTex;

    //倒计时编号，关闭或重新倒计时后旧的倒计时不再继续
    private int downId = 0;

    /// <summary>
    /// 显示遮罩
    /// </summary>
    /// <param name="loadingType">类型</param>
    /// <param name="str">附加的文字，如倒计时秒数</param>
    public void Show(LoadingType loadingType, string str)
    {
        string text = string.Empty;
        // An unlisted type leaves the text empty and the background color unchanged.
        switch (loadingType)
        {
            case LoadingType.ISReady:
                text = "设备准备中，请稍候";
                background.color = new Color(0, 0, 0, 0.5f);
                break;
            case LoadingType.IsBlack:
                text = "正在提交，请稍候";
                background.color = Color.black;
                break;
            case LoadingType.BreakConnect:
                text = "正在断开连接";
                background.color = new Color(0, 0, 0, 0.5f);
                break;
            default:
                break;
        }
        if (!string.IsNullOrEmpty(str))
        {
            text += "：" + str;
        }
        loadingTex.text = text;
        loadingObj.SetActive(true);
    }

    /// <summary>
    /// 倒计时显示，数到0后回调
    /// </summary>
    /// <param name="loadingType"></param>
    /// <param name="time">秒数</param>
    /// <param name="finish"></param>
    public void ShowDown(LoadingType loadingType, int time, Action finish)
    {
        // Bumping the id first cancels any countdown still running from an earlier call.
        downId++;
        Show(loadingType, time.ToString());
        StartCoroutine(DownCountIE(downId, loadingType, time, finish));
    }

    IEnumerator DownCountIE(int id, LoadingType loadingType, int time, Action finish)
    {
        // For time 3 the mask shows 3, 2, 1 and 0, each for a second, so finish runs about four
        // seconds after the call.
        for (; time >= 0; time--)
        {
            if (id != downId)
            {
                yield break;
            }
            Show(loadingType, time.ToString());
            yield return new WaitForSeconds(1f);
        }
        // Checked again after the last wait, so a Close during the final second suppresses finish.
        if (id != downId)
        {
            yield break;
        }
        Debug.Log("倒计时结束");
        if (finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// 关闭遮罩
    /// </summary>
    public void Close()
    {
        downId++;
        loadingObj.SetActive(false);
    }
}
