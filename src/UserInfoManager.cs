/*
 * Loads the people belonging to the current account and rebuilds one row per person under content.
 * Init looks up MainManager, AccountInfo and the dialog on the manager object, then starts
 * PostSearchPeople. PostSearchPeople posts the account id, fills userInfos from the reply and
 * calls RefUI to replace the rows. Init must run first because the request reads accountInfo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 用户列表：获取该账号下的所有人，每人一行
/// </summary>
public class UserInfoManager : MonoBehaviour
{
    public GameObject manager;
    //行的父物体
    public Transform content;
    //行预制体，带 UserInfoUI
    public GameObject userInfoPrefab;

    private MainManager mainManager;
    private AccountInfo accountInfo;
    private Dialog dialog;

    private List<UserInfo> userInfos = new List<UserInfo>();
    private List<GameObject> userInfoObjs = new List<GameObject>();

    /// <summary>
    /// 获取用户列表并显示
    /// </summary>
    public void Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;
        StartCoroutine(PostSearchPeople());
    }

    /// <summary>
    /// 添加用户
    /// </summary>
    public void AddOnClick()
    {
        mainManager = manager.GetComponent<MainManager>();
        // Shows the AddUser panel, then calls Init, Create with null and Show with
        // ControlType.AddUser on its AddUser component, in that order.
        mainManager.ShowPanel(PanelType.AddUser).GetComponent<AddUser>().Init().Create(null).Show(ControlType.AddUser);
    }

    IEnumerator PostSearchPeople()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        // The request body is {"userId": <account id>}.
        writer.Write(accountInfo.id);
        writer.WriteObjectEnd();
        Debug.Log(sb.ToString());

        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.GetPeopleApi, sb.ToString());
        yield return webRequest.SendWebRequest();
        // On an HTTP or network error a NetFailed dialog is shown and the existing rows stay as
        // they are.
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log(webRequest.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
            if ((string)jsonData["result"] == "ok")
            {
                JsonData datas = jsonData["data"];
                // The list is cleared only on an ok result. A server refusal shows msg in a dialog
                // and leaves the old list and rows.
                userInfos.Clear();
                for (int i = 0; i < datas.Count; i++)
                {
                    UserInfo userInfo = new UserInfo();
                    userInfo.id = (string)datas[i]["id"];
                    userInfo.name = (string)datas[i]["name"];
                    userInfo.phone = (string)datas[i]["phone"];
                    userInfo.sex = (string)datas[i]["sex"];
                    userInfo.birthday = (string)datas[i]["birthday"];
                    userInfos.Add(userInfo);
                }
                RefUI();
            }
            else
            {
                dialog.CreateDialog((string)jsonData["msg"]).Show();
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// 删除旧的行，按用户列表重新生成
    /// </summary>
    private void RefUI()
    {
        for (int i = 0; i < userInfoObjs.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so old rows stay under content briefly
            // alongside the new ones.
            Destroy(userInfoObjs[i]);
        }
        userInfoObjs.Clear();

        for (int i = 0; i < userInfos.Count; i++)
        {
            GameObject go = Instantiate(userInfoPrefab, content);
            go.name = "UserInfo" + i;
            go.GetComponent<UserInfoUI>().Create(userInfos[i]);
            userInfoObjs.Add(go);
        }
        Debug.Log("用户数量：" + userInfos.Count);
    }
}
