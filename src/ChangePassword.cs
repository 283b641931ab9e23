/*
 * Lets a signed-in user change the password. Init caches the account, dialog and button wiring and
 * clears the three fields. Change asks for confirmation. ChangePass then checks the old password
 * against the cached account and the new password against its repeat, and only then does
 * PostChange send the request. On an ok result the cached password, and a stored copy if one
 * exists, are updated, and every outcome is reported through a dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class ChangePassword : MonoBehaviour {
    public GameObject manager;
    public InputField oldPass;
    public InputField newPass;
    public InputField refPass;
    public Button change;

    private MainManager mainManager;
    private AccountInfo accountInfo;
    private Dialog dialog;

    /// <summary>
    /// Must run before any click, since Change and ChangePass rely on the dialog and accountInfo
    /// cached here.
    /// </summary>
    public void Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;

        change.onClick.AddListener(Change);

        oldPass.text = string.Empty;
        refPass.text = string.Empty;
        newPass.text = string.Empty;
    }

    void OnDisable()
    {
        // Pairs with AddListener in Init, so calling Init again after a disable leaves one
        // listener on the button rather than two.
        change.onClick.RemoveListener(Change);
    }

    public void Change()
    {
        dialog.CreateDialog2(string.Empty, Tools.Log.IsChnagePass, ChangePass).Show();
    }

    public void ChangePass(bool yes)
    {
        if (yes)
        {
            // The typed old password is compared with the copy kept in AccountInfo, not with the
            // server, so a mismatch never reaches the network.
            if (oldPass.text.ToString().Equals(accountInfo.password))
            {
                if (newPass.text.ToString().Equals(refPass.text.ToString()))
                {
                    StartCoroutine(PostChange());
                }
                else
                    dialog.CreateDialog(Tools.Log.PassDifferent).Show();
            }
            else
                dialog.CreateDialog(Tools.Log.OldPassFailed).Show();
        }
        else
        {
            dialog.CloseOrOpen(false);
        }
    }

    IEnumerator PostChange()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);

        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id);
        writer.WritePropertyName("oldPassword");
        // Taken from AccountInfo rather than the field; it equals the typed old password, because
        // ChangePass starts this coroutine only after that comparison.
        writer.Write(accountInfo.password);
        writer.WritePropertyName("newPassword");
        writer.Write(newPass.text.ToString());
        writer.WriteObjectEnd();

        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.EditPasswordApi, sb.ToString());
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.Log(webRequest.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            JsonData item = JsonMapper.ToObject(webRequest.downloadHandler.text);
            if ((string)item["result"] == "ok")
            {
                accountInfo.password = newPass.text.ToString();

                // The stored password is refreshed only when one is already kept, so an empty
                // stored value stays empty after a change.
                if (PlayerSettingMannager.Instance.GetData(PlayerSettingMannager.Instance.passWord) != string.Empty)
                {
                    PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.passWord, accountInfo.password);
                }

                dialog.CreateDialog((string)item["data"]).Show();
            }
            else
            {
                dialog.CreateDialog(Tools.Log.logFailed).Show();
            }
        }
        webRequest.Dispose();
    }
}
