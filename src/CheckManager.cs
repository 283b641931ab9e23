/*
 * Drives the check menu and the device link around it. Init splits the account's checkable items
 * into a low-level and a high-level dropdown. Picking an item, or pressing one of the fixed
 * buttons, queues an open-scene command through BLManager, and the scene loads in that command's
 * callback once it has been sent. Update mirrors BLManager.deviceConnected into the status text,
 * while Connect, DisconnectOnClick and CloseBlue open and end the link. GetCheck and PostCheck
 * exchange the report with the server through HttpManager, keyed by the reportId in CheckInfo,
 * which CanCheck also uses to decide whether checking may start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 管理检查内容
/// </summary>

public class CheckManager : MonoBehaviour
{
    public bool CanBack = true;

    /// <summary>
    /// Length in seconds that StartCountDown copies into tempTime before each countdown.
    /// </summary>
    private float TotalTime = 5f;
    //全部检查
    private string[] shuangYanAll = new string[]{"同时视检查","HESS屏检查","融合功能检查","立体功能检查","对比敏感度检查","取消"};
    private string[] shuangYan = new string[] { "同时视检查", "融合功能检查", "立体功能检查", "取消"};
    private string[] gaoJiAll = new string[] { "视觉轮廓检查", "空间方向检查", "精细能力检查","色觉检查", "取消", };


    private List<string> shuangYanList = new List<string>();
    private List<string> gaoJiList = new List<string>();

    //检查项列表
    public List<CheckType> checkTypeAll=new List<CheckType>();
    public List<CheckType> checkTypeLow = new List<CheckType>();
    public List<CheckType> checkTypeHigh = new List<CheckType>();

    public GameObject manager;

    private MainManager mainManager;
    private AccountInfo accountInfo;

    private Dialog dialog;
    private Loading loading;
    public UserInfo userInfo;

    public BLManager bLManager;
    public GameObject[] panleMask;

    /// <summary>
    /// Seconds left in the running CountDown; a field, so every countdown started through
    /// StartCountDown reads and decrements the same value.
    /// </summary>
    private float tempTime;

    public InputField _IP;
    public Text stateTex;

    /// <summary>
    /// Last connection state written to stateTex; Update compares against it so the text is
    /// rewritten only when the state flips.
    /// </summary>
    public bool state = false;
    
    public Dropdown dropdown_shuangYan;
    public Dropdown dropdown_gaoJi;
    public GameObject contentObj;

    private Action<bool> btnAction;

    void Start()
    {
        // Prefills the address that BLManager.Connect saved after its last successful connection;
        // RefBlue clears it.
        _IP.text = PlayerSettingMannager.Instance.GetData(PlayerSettingMannager.Instance.connectToDevice);

        // The masks are shown only while the newly active scene is the one named Splash, and
        // hidden on every other scene change.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += delegate (UnityEngine.SceneManagement.Scene a, UnityEngine.SceneManagement.Scene b) {
            if (b.name == "Splash")
            {
                foreach (var item in panleMask)
                {
                    item.SetActive(true);
                }
            }
            else
            {
                foreach (var item in panleMask)
                {
                    item.SetActive(false);
                }
            }
        };
    }

    public CheckManager Init()
    {
        contentObj.SetActive(false);

        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;
        loading = mainManager.loading;

         tempTime = TotalTime;

        CanBack = true;

        shuangYanList.Clear();
        gaoJiList.Clear();

        dropdown_shuangYan.ClearOptions();
        dropdown_gaoJi.ClearOptions();

        // The account's own checkTypes take precedence, and checkTypeList is used only when that
        // list is empty. checkTypeAll refers to the chosen list, so ToSence searches every item,
        // including those with CanCheck false.
        if (accountInfo.checkTypes.Count > 0)
        {
            checkTypeAll = accountInfo.checkTypes;
        }
        else
        {
            checkTypeAll = accountInfo.checkTypeList;
        }

        checkTypeLow.Clear();
        checkTypeHigh.Clear();
        // Items with CanCheck false go into neither dropdown; highLevel decides which of the two
        // an item joins.
        foreach (var item in checkTypeAll)
        {
            if (item.CanCheck)
            {
                if (item.highLevel)
                    checkTypeHigh.Add(item);
                else
                    checkTypeLow.Add(item);
            }
        }

        if (checkTypeLow.Count > 0)
        {
            for (int i = 0; i < checkTypeLow.Count; i++)
            {
                shuangYanList.Add(checkTypeLow[i].name);
            }
            
            // The cancel entry always sits last, at index checkTypeLow.Count, which is why value
            // is set to that count. With three low items, options 0 to 2 are checks and option 3
            // is cancel.
            shuangYanList.Add("取消");
            dropdown_shuangYan.AddOptions(shuangYanList);
            dropdown_shuangYan.transform.gameObject.SetActive(true);
            dropdown_shuangYan.value = checkTypeLow.Count;
        }
        else
        {
            // With no low-level items the dropdown is hidden instead of showing only the cancel
            // entry.
            dropdown_shuangYan.transform.gameObject.SetActive(false);
        }

        if (checkTypeHigh.Count > 0)
        {
            for (int i = 0; i < checkTypeHigh.Count; i++)
            {
                gaoJiList.Add(checkTypeHigh[i].name);
            }
            gaoJiList.Add("取消");
            dropdown_gaoJi.AddOptions(gaoJiList);
            dropdown_gaoJi.transform.gameObject.SetActive(true);
            dropdown_gaoJi.value = checkTypeHigh.Count;
        }
        else
        {
            dropdown_gaoJi.transform.gameObject.SetActive(false);
        }
        
        return this;
    }

    private void Update()
    {
        if (state != bLManager.deviceConnected)
        {
            state = bLManager.deviceConnected;
            if (state)
            {
                stateTex.text = "已连接";
            }
            else
            {
                stateTex.text = "连接";
            }
        }
    }

    public void ShuangYanOnClick(int item)
    {
        // Returns the dropdown to its cancel entry so the same check can be picked again. The
        // chosen index maps into shuangYanList, whose order matches checkTypeLow plus the trailing
        // cancel entry.
        dropdown_shuangYan.value = checkTypeLow.Count;
        ToSence(shuangYanList[item]);
        
    }
    public void GaoJiOnClick(int item)
    {
        dropdown_gaoJi.value = checkTypeHigh.Count;
        ToSence(gaoJiList[item]);
    }

    public void Create(UserInfo userInfo)
    {
        this.userInfo = userInfo;
        CheckInfo.Instance.InitData();
        // reportId is read from CheckInfo after InitData. The content panel opens only when
        // CanCheck accepts it; otherwise CanCheck shows a balance dialog.
        if (CanCheck())
            contentObj.SetActive(true);
    }

    /// <summary>
    /// 开启对应场景
    /// </summary>
    /// <param name="name"></param>
    public void ToSence(string name)
    {
        

        CheckType target=null;

        //通过检查项名称寻找对应检查项
        foreach (var item in checkTypeAll)
        {
            // With duplicate names the last matching item wins, since the loop does not stop at
            // the first match.
            if (item.name.Equals(name))
            {
                target = item;
            }
        }

        //寻找到所需场景后开启场景
        if (target != null&&bLManager.CheckBle())
        {
            // target.id is a string parsed here, and a non-numeric id makes int.Parse throw. The
            // scene opens only from the send callback, once loading.ShowDown with ISReady and 1
            // runs its finish action.
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(int.Parse(target.id));
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes, () => {
                loading.ShowDown(LoadingType.ISReady, 1, () => { loading.Close(); UnityEngine.SceneManagement.SceneManager.LoadScene(target.scene); });
            });
        }
    }

    /// <summary>
    ///9 色觉
    /// </summary>
    public void ColourBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(9);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            // This sends the command once. The scene loads in the callback, which BLManager runs
            // on the main thread from Update after Send returns.
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("SeJue"); });
        }
    }


    /// <summary>
    ///1 同步视 isSame
    /// </summary>
    public void SameBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(1);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("Same"); });
        }
    }

    /// <summary>
    ///2 Hess屏 isHess
    /// </summary>
    public void HessBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(2);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            // The same bytes are queued twice, so they go out about 0.125 s apart through
            // BLManager.Update. Only the second send carries the scene load, and the buttons below
            // follow the same pattern.
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("1-1YanWei"); });
        }
    }
    /// <summary>
    ///3 立体视 isStereo
    /// </summary>
    public void StereoBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(4);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);

            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("litishi"); });
           
        }
    }
    /// <summary>
    ///5 对比敏感度 isContrast
    /// </summary>
    public void ContrastBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(10);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("Contrast2"); });
        }
    }

    /// <summary>
    ///5 对比敏感度 
    /// </summary>
    public void Contrast4Btn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(11);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("Contrast4"); });
        }
    }



    /// <summary>
    ///6 融合 isBlend
    /// </summary>
    public void BlendBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(3);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("Blend"); });
        }
    }

    /// <summary>
    ///7 方向 isDirection
    /// </summary>
    public void DirectionBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(7);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("KongJian"); });
        }
    }

    /// <summary>
    ///8 精细 isExquisite
    /// </summary>
    public void ExquisiteBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(8);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("JingXi"); });
        }
    }

    /// <summary>
    ///9 视觉轮廓
    /// </summary>
    public void OutlineBtn()
    {
        if (bLManager.CheckBle())
        {
            BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(6);
            byte[] bytes = bluethParamsOpenScene.GenerateBits();
            bLManager.SendCommand(bytes);
            bLManager.SendCommand(bytes, () => { UnityEngine.SceneManagement.SceneManager.LoadScene("Outline"); });
        }
    }

    /// <summary>
    /// 检查是否可以检查
    /// </summary>
    /// <returns></returns>
    public bool CanCheck()
    {
        // A reportId of -1 is treated as no report being available and is reported as insufficient
        // balance.
        if (CheckInfo.Instance.reportId == -1)
        {
            dialog.CreateDialog(Tools.Log.BalanceInsufficient).Show();
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Each enable lets BLManager create its socket again if Close has cleared deviceStart; when
    /// the service is already started, Init does nothing.
    /// </summary>
    void OnEnable()
    {
        //接受蓝牙指令
        bLManager.Init();
    }

    /// <summary>
    /// 关闭蓝牙连接，断开蓝牙客户端
    /// </summary>
    public void CloseBlue(Action onfinished)
    {
        BluethParamsClose bluethParamsClose = new BluethParamsClose();
        //设备应答和倒计时先到的一方结束，只结束一次
        bool finished = false;
        Action finishOnce = () => { if (!finished && onfinished != null) { finished = true; onfinished(); } };
        //倒计时断开连接
        StartCountDown(finishOnce);

        // The close command is only queued. BLManager.Update sends it only while deviceConnected
        // is true, so when the link is already down the countdown alone ends this, after about six
        // seconds.
        bLManager.SendCommand(bluethParamsClose.GenerateBits(), () => {
                bLManager.BreakConnect(() => {
                    Debug.Log("正常断开连接");
                    if (onfinished != null)
                    {
                        finishOnce();
                    }
                }); });
    }

    void OnDisable()
    {
    }
    /// <summary>
    /// 返回测试
    /// </summary>
    /// <param name="btnAction"></param>
    public void BackOnClick(Action<int> btnAction)
    {
        // PostCheck closes this black loading screen only on a network error. On a server reply it
        // leaves the screen up and calls btnAction with 1 for ok or 0 otherwise.
        loading.Show(LoadingType.IsBlack, null);
        StartCoroutine(PostCheck(btnAction));
    }

    /// <summary>
    /// 开启检查倒计时
    /// </summary>
    public void StartCountDown(Action finishAction)
    {
        // Because tempTime is a field, restarting here also resets the count of any countdown
        // still running.
        tempTime = TotalTime;
        StartCoroutine(CountDown(finishAction));
    }



    IEnumerator CountDown(Action finishAction)
    {
        // StartCountDown resets tempTime, so each countdown runs in full. With TotalTime 5 the loop
        // runs six 1-second waits (5 down to 0).
        while(tempTime >= 0)
        {
            yield return new WaitForSeconds(1);
            tempTime--;
        }
        if (finishAction != null)
        {
            // When the close-command callback has already disconnected, BreakConnect skips Close
            // but still calls onfinished; CloseBlue hands in a finishAction that runs only once.
            bLManager.BreakConnect(() => {
                Debug.Log("断开连接");
                if (finishAction != null)
                {
                    finishAction();
                }
            });
        }

    }

    public void DisconnectOnClick()
    {
        // Acts only while connected; otherwise the click does nothing.
        if (bLManager.deviceConnected)
        {
            loading.Show(LoadingType.BreakConnect, null);
            BluethParamsClose bluethParamsClose = new BluethParamsClose();
            bLManager.SendCommand(bluethParamsClose.GenerateBits(), ()=> {
                bLManager.BreakConnect(() => {
                    Debug.Log("正常断开连接");
                    loading.Close();
                    // After the close, a count from 5 to 0 is shown before BLManager.Init creates
                    // a new socket, since Close closed the old one and cleared deviceStart.
                    StartCoroutine(DownCountIE(LoadingType.ISReady, 5, () => {
                        //重新开启
                        bLManager.Init();
                        loading.Close();
                    }));
                });
            });

        }
    }

    /// <summary>
    /// The tempTime parameter hides the field, so this count leaves CountDown alone. With 5 it
    /// shows 5, 4, 3, 2, 1 and 0, one per second, then calls finish.
    /// </summary>
    IEnumerator DownCountIE(LoadingType loadingType, int tempTime,Action finish=null)
    {
      

        while (tempTime >= 0)
        {
            loading.Show(loadingType, tempTime.ToString());
            yield return new WaitForSeconds(1f);
            tempTime--;
        }

        if (finish != null)
            finish();
    }
    /// <summary>
    /// 重启蓝牙客户端IP
    /// </summary>
    public void RefBlue()
    {
        // Clearing the saved address empties the IP field on the next Start; the current
        // connection is left as it is.
        PlayerSettingMannager.Instance.SetData(PlayerSettingMannager.Instance.connectToDevice, string.Empty);
        
        
    }

    /// <summary>
    /// 蓝牙连接
    /// </summary>
    public void Connect()
    {
        //新连接不发送断开时留下的指令
        bLManager.ClearCmd();
        // On success BLManager saves this address for the next launch and hides its panel; a
        // failure is only written to the console.
        bLManager.Connect(_IP.text);
    }

    /// <summary>
    /// 获取检查记录
    /// </summary>
    /// <returns></returns>
    IEnumerator GetCheck()
    {
        // Fetches the hospital balance and a reportId for this account and person. An ok result
        // stores both, and any other result shows the server's msg.
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);

        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id);
        writer.WritePropertyName("peopleId");
        writer.Write(userInfo.id);
        writer.WriteObjectEnd();

        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.CheckApi, sb.ToString());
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
                JsonData data = item["data"];
                JsonData hospital = data["hospital"];
                JsonData report = data["report"];
                

                accountInfo.balance = (int)hospital["balance"];

                CheckInfo.Instance.reportId = (int)report["reportId"];
                Debug.Log("CheckInfo.Instance.reportId:" + CheckInfo.Instance.reportId);
            }
            else
            {
                dialog.CreateDialog("提示", (string)item["msg"]).Show();
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// 提交检查记录
    /// </summary>
    /// <returns></returns>
    IEnumerator PostCheck(Action<int> onfinished)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);

        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id);
        writer.WritePropertyName("peopleId");
        writer.Write(userInfo.id);
        writer.WritePropertyName("reportId");
        writer.Write(CheckInfo.Instance.reportId);
        writer.WritePropertyName("report");
        // The report body is whatever CheckInfo has collected during the checks, sent under the
        // reportId stored in CheckInfo.
        writer.Write(CheckInfo.Instance.GetCheckInfoJD());
        writer.WriteObjectEnd();
        
        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.PostReportApi, sb.ToString());
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.Log(webRequest.error);
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
            // Only this network-error path closes the loading screen here, and it leaves
            // onfinished uncalled.
            loading.Close();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            JsonData item = JsonMapper.ToObject(webRequest.downloadHandler.text);

            if ((string)item["result"] == "ok")
            {
                if (onfinished != null)
                    onfinished(1);
            }
            else
            {
                // A non-ok result calls onfinished with 0 before showing the server's msg.
                if (onfinished != null)
                    onfinished(0);

                Debug.Log((string)item["msg"]);
                dialog.CreateDialog((string)item["msg"]).Show();
            }
        }
        webRequest.Dispose();
    }

}
