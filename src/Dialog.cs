/*
 * Drives one shared popup panel in two modes: a notice with an OK button, and a yes/no choice that
 * reports the answer through a callback. The CreateDialog methods only set text, buttons and
 * callback; the panel appears when Show is called on the returned object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 提示框（确定）和选择框（是/否）
/// </summary>
public class Dialog : MonoBehaviour
{
    //弹框面板
    public GameObject dialogObj;
    public Text titleTex;
    public Text contentTex;
    //提示框的确定按键
    public Button okBtn;
    //选择框的是、否按键
    public Button yesBtn;
    public Button noBtn;

    private Action<bool> btnAction;

    /// <summary>
    /// 提示框，标题为“提示”
    /// </summary>
    public Dialog CreateDialog(string text)
    {
        return CreateDialog("提示", text);
    }

    /// <summary>
    /// 提示框
    /// </summary>
    public Dialog CreateDialog(string title, string text)
    {
        SetText(title, text);
        // Clearing the callback stops a choice set earlier from firing after a plain notice
        // replaces it.
        btnAction = null;
        okBtn.gameObject.SetActive(true);
        yesBtn.gameObject.SetActive(false);
        noBtn.gameObject.SetActive(false);
        return this;
    }

    /// <summary>
    /// 选择框，点击是或否后回调
    /// </summary>
    public Dialog CreateDialog2(string title, string text, Action<bool> action)
    {
        SetText(title, text);
        btnAction = action;
        okBtn.gameObject.SetActive(false);
        yesBtn.gameObject.SetActive(true);
        noBtn.gameObject.SetActive(true);
        return this;
    }

    private void SetText(string title, string text)
    {
        titleTex.text = title;
        contentTex.text = text;
        Debug.Log("弹框：" + title + " " + text);
    }

    public void Show()
    {
        dialogObj.SetActive(true);
    }

    public void CloseOrOpen(bool b)
    {
        dialogObj.SetActive(b);
    }

    /// <summary>
    /// 确定
    /// </summary>
    public void OkOnClick()
    {
        CloseOrOpen(false);
    }

    /// <summary>
    /// 是
    /// </summary>
    public void YesOnClick()
    {
        Choose(true);
    }

    /// <summary>
    /// 否
    /// </summary>
    public void NoOnClick()
    {
        Choose(false);
    }

    private void Choose(bool yes)
    {
        // 先关闭再回调，回调里可以再弹出新的提示框
        Action<bool> action = btnAction;
        // Clearing before the call also means a second click cannot run the same callback twice,
        // and a CreateDialog2 made inside the callback keeps its new action.
        btnAction = null;
        CloseOrOpen(false);
        if (action != null)
        {
            action(yes);
        }
    }
}
