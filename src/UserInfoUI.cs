/*
 * Shows one user's details and offers buttons to edit the user, view the user's records or start a
 * check. Create finds the manager objects and must run before Init or any button handler, since
 * they use its results. A check first sends the account and user ids to the server, stores the
 * returned balance and report id, and only on an ok result opens the check panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UserInfoUI : MonoBehaviour {
    
    public UserInfo userInfo;

    public Button nameBtn;
    public Text name;
    public Text phone;
    public Text sex;
    public Text birthday;
    public Button changeBtn;
    public Button checkBtn;

    AccountInfo accountInfo;
    MainManager mainManager;
    Dialog dialog;



    void Start () {
		
	}
	
	void Update () {
		
	}
    /// <summary>
    /// 获取用户信息后创建UI
    /// </summary>
    /// <param name="userInfo"></param>
    public void Create(UserInfo userInfo)
    {
        // An instantiated manager prefab is named with a (Clone) suffix, so that name is tried
        // before the plain scene object.
        if(GameObject.Find("Managers(Clone)") != null)
        {
            mainManager = GameObject.Find("Managers(Clone)").GetComponent<MainManager>();
            accountInfo = GameObject.Find("Managers(Clone)").GetComponent<AccountInfo>();
        }
        else
        {
            mainManager = GameObject.Find("Managers").GetComponent<MainManager>();
            accountInfo = GameObject.Find("Managers").GetComponent<AccountInfo>();
        }
        
        dialog = mainManager.dialog;
        this.userInfo = userInfo;
        Init();
    }

    public void Init()
    {
        name.text = userInfo.name;
        phone.text = userInfo.phone;
        sex.text = userInfo.sex;
        birthday.text = userInfo.birthday;
    }

    private void OnEnable()
    {
        // Listeners follow enable and disable, so each enabled period has one listener per button.
        changeBtn.onClick.AddListener(ChangeInfo);
        checkBtn.onClick.AddListener(Check);
        nameBtn.onClick.AddListener(GoCheckRecord);
    }

    private void OnDisable()
    {
        changeBtn.onClick.RemoveListener(ChangeInfo);
        checkBtn.onClick.RemoveListener(Check);
        nameBtn.onClick.RemoveListener(GoCheckRecord);
    }

    /// <summary>
    /// 用户点击修改按键，进入修改页面
    /// </summary>
    public void ChangeInfo()
    {
        // Opens the AddUser panel in change mode, prefilled with this user.
        mainManager.ShowPanel(PanelType.AddUser).GetComponent<AddUser>().Init().Create(userInfo).Show(ControlType.ChangeUser);
        mainManager.title.text = "修改信息";
    }


    public void GoCheckRecord()
    {
        mainManager.ShowPanel(PanelType.CheckRecord).GetComponent<CheckRecord>().Init().Create(userInfo.id, userInfo.name);
    }

    private IEnumerator DownCountIE(LoadingType loadingType, int tempTime, System.Action finish = null)
    {
        // Counts down inclusively: tempTime 3 shows 3, 2, 1, 0, one per second, so finish runs
        // after about 4 seconds.
        for (; tempTime >= 0; tempTime--)
        {
            mainManager.loading.Show(loadingType, tempTime.ToString());
            yield return new WaitForSeconds(1f);
            Debug.Log("tempTime:" + tempTime);
        }
        if (finish != null)
        {
            finish();
        }
    }

    public void Check()
    {
        // ToCheck runs only after a successful server reply.
        StartCoroutine(GetCheck(ToCheck));
    }

    private void ToCheck()
    {
        mainManager.ShowPanel(PanelType.CheckManager).GetComponent<CheckManager>().Init().Create(userInfo);
    }

    private IEnumerator GetCheck(System.Action onfinished)
    {
        // Builds a body like {"userId":<account id>,"peopleId":<user id>}.
        System.Text.StringBuilder stingBuilder = new System.Text.StringBuilder();
        JsonWriter jsonWritter = new JsonWriter(stingBuilder);
        jsonWritter.WriteObjectStart();
        jsonWritter.WritePropertyName("userId");
        jsonWritter.Write(accountInfo.id);
        jsonWritter.WritePropertyName("peopleId");
        jsonWritter.Write(userInfo.id);
        jsonWritter.WriteObjectEnd();
        Debug.Log(stingBuilder.ToString());
        UnityEngine.Networking.UnityWebRequest request = HttpManager.GetUnityWebRequest(HttpManager.CheckApi, stingBuilder.ToString());
        yield return request.SendWebRequest();
        // A network or HTTP failure shows the generic network dialog and ends without calling
        // onfinished.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
            request.Dispose();
            yield break;
        }
        Debug.Log(request.downloadHandler.text);
        JsonData jsonData = JsonMapper.ToObject(request.downloadHandler.text);
        // An ok result stores data.hospital.balance on the account and data.report.reportId on
        // CheckInfo before running onfinished.
        if ((string)jsonData["result"] == "ok")
        {
            var data = jsonData["data"];
            var hospital = data["hospital"];
            accountInfo.balance = (int)hospital["balance"];
            var report = data["report"];
            CheckInfo.Instance.reportId = (int)report["reportId"];
            Debug.Log("CheckInfo.Instance.reportId:" + CheckInfo.Instance.reportId);
            if (onfinished != null)
            {
                onfinished();
            }
        }
        else
        {
            // Any other result shows the server's msg text in a dialog and does not continue.
            dialog.CreateDialog("提示", (string)jsonData["msg"]).Show();
        }
        request.Dispose();
    }
}
