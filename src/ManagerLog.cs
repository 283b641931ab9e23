/*
 * Handles the login screen: it prefills stored credentials, posts the typed username and password
 * as JSON to the login API, and on success fills the sibling AccountInfo component and opens the
 * user-info panel. Start wires the buttons and reads saved values through PlayerSettingMannager,
 * and Post runs as a coroutine started by the login button. MainManager and AccountInfo must sit
 * on the same GameObject, because Start fetches both from this transform and takes the dialog from
 * MainManager. The remember-password toggle decides whether the credentials are written back to
 * PlayerPrefs or overwritten with empty strings.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class ManagerLog : MonoBehaviour {
    private MainManager mainManager;
    private Dialog dialog;
    public InputField userNameInput;
    public InputField passWordInput;
    public Toggle rememberPassWord;
    public Button logInBtn;
    public Button exitBtn;
    public bool needShili = false;
    private AccountInfo accountInfo;

    // Use this for initialization
    void Start () {
        // Keeps the device screen from dimming or locking while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        mainManager = transform.GetComponent<MainManager>();
        accountInfo = transform.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;
        logInBtn.onClick.AddListener(Btn_LogIn);
        exitBtn.onClick.AddListener(Btn_Exit);

		if (PlayerSettingMannager.Instance.GetData(PlayerSettingMannager.Instance.passWord) != null
			|| PlayerSettingMannager.Instance.GetData(PlayerSettingMannager.Instance.passWord) != "") {
			userNameInput.text = PlayerSettingMannager.Instance.GetData(PlayerSettingMannager.Instance.userName);
			passWordInput.text = PlayerSettingMannager.Instance.GetData(PlayerSettingMannager.Instance.passWord);
		} else {
			userNameInput.text = null;
			passWordInput.text = null;
		}
    }

    /// <summary>
    /// Each click starts its own coroutine, so clicking again before a reply arrives sends a second
    /// request.
    /// </summary>
    public void Btn_LogIn()
    {
        StartCoroutine(Post());
    }

    public void Btn_Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Builds a body of the form {"username":"…","password":"…"}, awaits the reply and branches on
    /// HTTP or network failure, then on the "result" field.
    /// </summary>
    private IEnumerator Post()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("username");
        writer.Write(userNameInput.text);
        writer.WritePropertyName("password");
        writer.Write(passWordInput.text.ToString());
        writer.WriteObjectEnd();

        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.LogApi, sb.ToString());
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log(webRequest.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);

			// Any result other than "ok" shows the login-failed dialog, and account fields keep
			// their previous values.
			if ((string)jsonData["result"] == "ok")
			{
				JsonData data = jsonData["data"];
				accountInfo.id = (string)data["id"];
				accountInfo.hospital_name = (string)data["name"];
				// The description is only copied when the value is not null, so a missing
				// description leaves the previous one in place.
				if (data["description"] != null)
				{
					accountInfo.description = (string)data["description"];
				}
				accountInfo.contact_phone = (string)data["contact_phone"];
				accountInfo.contact_name = (string)data["contact_name"];
				accountInfo.address = (string)data["address"];
				accountInfo.create_time = (string)data["create_time"];
				accountInfo.balance = (int)data["balance"];
				accountInfo.mode = (int)data["mode"];
				// Both lists are cleared first, so logging in again does not stack entries from
				// the earlier session.
				accountInfo.checkTypes.Clear();
				accountInfo.checkTypeList.Clear();
				string temp = (string)data["check_type"];
				// With an empty or null check_type no CheckType entries are built at all, and
				// checkTypes stays empty.
				if (temp == null || temp == "")
				{
				}
				else
				{
					string[] temps = temp.Split(',');

					//checkTypeList
					foreach (JsonData list in data["checkTypeList"])
					{
						CheckType tempType = new CheckType();
						tempType.name = (string)list["name"];
						tempType.id = (string)list["id"];
						tempType.scene = (string)list["scene"];
						// The highLevel key is only read when the item contains it, so items
						// without it keep the default.
						if (((IDictionary)list).Contains("highLevel"))
							tempType.highLevel = (bool)list["highLevel"];
						// An entry is checkable only if its id exactly matches one comma-separated
						// token. With check_type "2,5", id "5" is enabled and id "3" is not, and
						// no trimming happens, so "2, 5" would yield the token " 5".
						foreach (string item in temps)
						{
							if (tempType.id == item)
							{
								tempType.CanCheck = true;
							}
						}
						accountInfo.checkTypes.Add(tempType);
					}

				}


				mainManager.ShowPanel(PanelType.UserInfo).GetComponent<UserInfoManager>().Init();
				accountInfo.login_account = userNameInput.text.ToString();
				accountInfo.password = passWordInput.text.ToString();
				// When the toggle is off, both stored values become empty strings instead of
				// deleted keys.
				if (rememberPassWord.isOn)
				{
					PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.userName, userNameInput.text);
					PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.passWord, passWordInput.text);
				}
				else
				{
					PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.userName, "");
					PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.passWord, "");
				}
			}
			else
			{
                dialog.CreateDialog(Tools.Log.logFailed).Show();
            }
        }
        // Runs on both the failure and success paths, so the request is released once the response
        // has been handled.
        webRequest.Dispose();
    }

}
