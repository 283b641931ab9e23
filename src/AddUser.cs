/*
 * Drives a form panel for adding or editing a person record. It fills the name, phone and birthday
 * fields, validates them, writes them to JSON with LitJson and posts them to the server. Init must
 * run first: it looks up MainManager and AccountInfo on the manager object and takes the dialog
 * and date picker from MainManager. Create then fills or clears the fields, and Show records
 * whether saving means adding or editing. Clicking save runs SaveUser, which checks the fields and
 * starts one of two request coroutines; on success both switch to the user info panel and
 * re-initialise it.
 */
using LitJson;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AddUser : MonoBehaviour
{
    /// <summary>
    /// Must carry both a MainManager and an AccountInfo component, since Init reads both from it.
    /// </summary>
    public GameObject manager;
    public InputField nameInput, phoneInput;
    public Toggle manToggle, wemanToggle;
    public Text birthday;
    public Button birthdayBtn, save;
    /// <summary>
    /// Set by Show; Post uses it to choose the add or edit request, and any other value makes
    /// saving send nothing.
    /// </summary>
    public ControlType controlType;
    /// <summary>
    /// Record being edited; only Create with a non-null argument sets it, and PostEditUserInfo
    /// reads its id, so editing needs Create to have received a record.
    /// </summary>
    public UserInfo userInfo;

    private MainManager mainManager;
    private AccountInfo accountInfo;
    private Dialog dialog;
    private DataManager dataManager;
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }


    /// <summary>
    /// Returns this so a caller can chain Create or Show after it.
    /// </summary>
    public AddUser Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;
        dataManager = mainManager.dataManager;
        return this;
    }
     

    private void OnEnable()
    {
        // Listeners are added here and removed in OnDisable, so enabling the panel again does not
        // stack a second handler on each button.
        save.onClick.AddListener(SaveUser);
        birthdayBtn.onClick.AddListener(ShowData);
    }

    private void OnDisable()
    {
        save.onClick.RemoveListener(SaveUser);
        birthdayBtn.onClick.RemoveListener(ShowData);
    }

    public void ShowData()
    {
        // Opens the date picker with SetData as its callback; the chosen date comes back through
        // SetData, not as a return value.
        dataManager.CreateData(SetData).Show();
    }

    /// <summary>
    /// Callback from the date picker: b tells whether a date was chosen. The picker is closed
    /// either way, so cancelling keeps the previous birthday text.
    /// </summary>
    public void SetData(bool b , string data) {

        if (b)
        {
            birthday.text = Tools.DateChange(data);
        }
        dataManager.CloseOrOpen(false , null);
    }

    /// <summary>
    /// Only the male toggle is read: when it is off the result is the female value, even if the
    /// female toggle is off too.
    /// </summary>
    public string ChooseSex()
    {
        if (manToggle.isOn)
            return "男";
        else
            return "女";
    }

    /// <summary>
    /// A null argument clears the three text fields for a new entry, but leaves the previous
    /// userInfo and the sex toggles unchanged.
    /// </summary>
    public AddUser Create(UserInfo userInfo)
    {
        if (userInfo != null)
        {
            this.userInfo = userInfo;
            nameInput.text = userInfo.name;
            phoneInput.text = userInfo.phone;
            // This converted text is also what the post methods send back as birthDay.
            birthday.text = Tools.DateChange(userInfo.birthday);
        }
        else
        {
            nameInput.text = string.Empty;
            phoneInput.text = string.Empty;
            birthday.text = string.Empty;
        }
        return this;
    }

    public void Show(ControlType controlType)
    {
        this.controlType = controlType;
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    public void SaveUser()
    {
        // Empty fields are reported first, then the sex rule, and a request is sent only when both
        // checks pass.
        if (IsNaN())
        {
            dialog.CreateDialog(Tools.Log.notFillUserInfo).Show();
        }else if (!Tools.Rule.JudgeSex(ChooseSex())){
            dialog.CreateDialog(Tools.Log.sexError).Show();
        }else{
            Post();
        }
    }

    private void Post() {

        // Each save starts a new coroutine, so two clicks before a reply send two requests.
        switch (controlType)
        {
            case ControlType.AddUser:
                StartCoroutine(PostAddUserInfo());
                break;
            case ControlType.ChangeUser:
                StartCoroutine(PostEditUserInfo());
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Edit body carries the same fields as the add request plus peopleId from userInfo. Success
    /// needs result to be ok and data to equal the exact text meaning modified successfully; other
    /// data shows the register-failed message, and a result other than ok shows the server's msg.
    /// </summary>
    IEnumerator PostEditUserInfo()
    {

        StringBuilder sb = new StringBuilder(); //存储一个可变字符串类型对象
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart(); //{
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id); //数据
        writer.WritePropertyName("peopleId");
        writer.Write(userInfo.id); //数据
        writer.WritePropertyName("name");
        writer.Write(nameInput.text.ToString()); //数据
        writer.WritePropertyName("birthDay");
        writer.Write(birthday.text.ToString()); //数据
        writer.WritePropertyName("phone");
        writer.Write(phoneInput.text.ToString()); //数据
        writer.WritePropertyName("sex");
        // Sex is sent as the string from Tools.GetSexIntStr, not as the label that ChooseSex
        // returns.
        writer.Write(Tools.GetSexIntStr(ChooseSex())); //数据
        writer.WriteObjectEnd(); //}

        Debug.Log(sb.ToString());
        //创建web请求
        UnityEngine.Networking.UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.EditPeopleApi, sb.ToString());

        //向服务器发送请求并等待请求返回
        yield return webRequest.SendWebRequest();
        //验证连接错误或网络错误
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log(webRequest.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            //首先拿到返回数据对其进行解析
            //解析一次变成JSON
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
            //判断该账号的result字段
            if ((string)jsonData["result"] == "ok")
            {
                if (((string)jsonData["data"]).Equals("修改成功"))
                {
                    mainManager.ShowPanel(PanelType.UserInfo).GetComponent<UserInfoManager>().Init();
                }
                else {
                    dialog.CreateDialog(Tools.Log.RegisterFailed).Show();
                }
            }
            else {
                dialog.CreateDialog((string)jsonData["msg"]).Show();
            }
        }
        // Releases the request and its upload and download handlers once the reply has been
        // handled.
        webRequest.Dispose();
    }

    /// <summary>
    /// Same as the edit request without peopleId; here success needs data to equal the exact text
    /// meaning registered successfully.
    /// </summary>
    IEnumerator PostAddUserInfo()
    {

        StringBuilder sb = new StringBuilder(); //存储一个可变字符串类型对象
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart(); //{
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id); //数据
        writer.WritePropertyName("name");
        writer.Write(nameInput.text.ToString()); //数据
        writer.WritePropertyName("birthDay");
        writer.Write(birthday.text.ToString()); //数据
        writer.WritePropertyName("phone");
        writer.Write(phoneInput.text.ToString()); //数据
        writer.WritePropertyName("sex");
        writer.Write(Tools.GetSexIntStr(ChooseSex())); //数据
        writer.WriteObjectEnd(); //}

        Debug.Log(sb.ToString());
        //创建web请求
        UnityEngine.Networking.UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.AddPeopleApi, sb.ToString());

        //向服务器发送请求并等待请求返回
        yield return webRequest.SendWebRequest();
        //验证连接错误或网络错误
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log(webRequest.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            //首先拿到返回数据对其进行解析
            //解析一次变成JSON
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
            //判断该账号的result字段
            if ((string)jsonData["result"] == "ok")
            {
                if (((string)jsonData["data"]).Equals("注册成功"))
                {
                    mainManager.ShowPanel(PanelType.UserInfo).GetComponent<UserInfoManager>().Init();
                }
                else
                {
                    dialog.CreateDialog(Tools.Log.RegisterFailed).Show();
                }
            }
            else
            {
                dialog.CreateDialog((string)jsonData["msg"]).Show();
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// True when any of name, phone or birthday fails Tools.Rule.IsNaN; all three are checked, with
    /// no early return.
    /// </summary>
    public bool IsNaN()
    {
        bool b = false;

        if (Tools.Rule.IsNaN(nameInput.text.ToString()))
        {
            b = true;
        }

        if (Tools.Rule.IsNaN(phoneInput.text.ToString()))
        {
            b = true;
        }

        if (Tools.Rule.IsNaN(birthday.text.ToString()))
        {
            b = true;
        }

        return b;
    }
}
