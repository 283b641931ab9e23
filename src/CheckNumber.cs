/*
 * Lists a user's check records for a chosen date range, six to a page. Init resolves the manager
 * components, wires the five buttons and immediately requests the current month's records. The two
 * date buttons open the date picker from dataManager and write the chosen date into startTxt or
 * endTxt, and Search sends those dates to the server again. PostGetNumberInfo fills numberInfos
 * and sets pageTotal and pageCur, then RefUI rebuilds the visible rows; PageLeft and PageRight
 * only move pageCur and call RefUI. Init must run before any button is used, since the handlers
 * rely on the components it resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CheckNumber : MonoBehaviour
{
    public GameObject checkNumber;
    public GameObject numberPrefab_parent;
    public Button startBtn;
    public Button endBtn;
    public Button search;
    public Button leftBtn;
    public Button rightBtn;
    public Text startTxt;
    public Text endTxt;
    public Text pageTxt;
    public Text totalTxt;
    public GameObject numberPrefab;
    /// <summary>
    /// pageTotal is the record count divided by six, rounded up; pageCur is 1-based and is 0 only
    /// when there are no records.
    /// </summary>
    private int pageTotal;
    private int pageCur;

    public GameObject manager;
    private MainManager mainManager;
    private AccountInfo accountInfo;
    private Dialog dialog;
    private DataManager dataManager;

    private List<NumberInfo> numberInfos = new List<NumberInfo>();
    /// <summary>
    /// Row objects created for the current page; RefUI destroys all of them before building the
    /// next page.
    /// </summary>
    private List<GameObject> numberInfoPrefabs = new List<GameObject>();


    // Start is called before the first frame update
    void Start()
    {

    }
    /// <summary>
    /// True until the first request, which ignores the date fields and uses the current month
    /// instead.
    /// </summary>
    private bool isFrist=true;
    /// <summary>
    /// References are resolved first because the handlers and the request use dialog, dataManager
    /// and accountInfo. Returns this so the call can be chained.
    /// </summary>
    public CheckNumber Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;
        dataManager = mainManager.dataManager;

        startBtn.onClick.AddListener(StartBtn);
        endBtn.onClick.AddListener(EndBtn);
        search.onClick.AddListener(Search);
        leftBtn.onClick.AddListener(PageLeft);
        rightBtn.onClick.AddListener(PageRight);
        StartCoroutine(PostGetNumberInfo());

        return this;
    }

    /// <summary>
    /// Listeners are added only in Init, so after the object is disabled and enabled again the
    /// buttons stay silent until Init runs again.
    /// </summary>
    private void OnDisable()
    {
        startBtn.onClick.RemoveListener(StartBtn);
        endBtn.onClick.RemoveListener(EndBtn);
        search.onClick.RemoveListener(Search);
        leftBtn.onClick.RemoveListener(PageLeft);
        rightBtn.onClick.RemoveListener(PageRight);
    }

    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        checkNumber.SetActive(true);
    }

    /// <summary>
    /// 开始时间
    /// </summary>
    public void StartBtn()
    {
        dataManager.CreateData(SetStartData).Show();
    }
    /// <summary>
    /// Callback from the date picker: b marks a confirmed choice, and the picker is closed either
    /// way.
    /// </summary>
    public void SetStartData(bool b, string data)
    {
        if (b)
        {
            startTxt.text = Tools.DateChange(data);
        }
        dataManager.CloseOrOpen(false, null);
    }
    /// <summary>
    /// 结束时间
    /// </summary>
    public void EndBtn()
    {
        dataManager.CreateData(SetEndData).Show();
    }
    public void SetEndData(bool b, string data)
    {
        if (b)
        {
            endTxt.text = Tools.DateChange(data);
        }
        dataManager.CloseOrOpen(false, null);
    }

    /// <summary>
    /// 查询
    /// </summary>
    public void Search()
    {
        // Both fields must pass the Tools checks before DateCompare is asked about their order;
        // each failure shows its own dialog.
        if (!Tools.Rule.IsNaN(startTxt.text.ToString())&&!Tools.Rule.IsNaN(endTxt.text.ToString()))
        {
            if (Tools.DateCompare(startTxt.text.ToString(), endTxt.text.ToString()))
            {
                StartCoroutine(PostGetNumberInfo());
            }
            else
            {
                dialog.CreateDialog(Tools.Log.EndDateFailed).Show();
            }
        }
        else
        {
            dialog.CreateDialog(Tools.Log.DateIsNaN).Show();
        }
    }
    private void RefUI()
    {
        for (int i=0;i<numberInfoPrefabs.Count;i++)
        {
            Destroy(numberInfoPrefabs[i]);
        }
        numberInfoPrefabs.Clear();

        for (int i = 0; i < numberInfos.Count; i++)
        {
            // Every record is renumbered 1..n, which overwrites the server id read into item, even
            // for rows not on this page.
            numberInfos[i].item = i + 1;
            if (pageCur == 1)
            {
                if (i < pageCur * 6)//小于6个显示一页
                {
                    GameObject numberObj = Instantiate(numberPrefab, numberPrefab_parent.transform);
                    NumberUI numberUI = numberObj.GetComponent<NumberUI>();
                    numberUI.Create(numberInfos[i]);
                    numberInfoPrefabs.Add(numberObj);
                }
            }
            else
            {
                // Page p covers indices (p-1)*6 to p*6-1; for example, page 3 of 14 records shows
                // indices 12 and 13.
                if (i < pageCur * 6 && i > (pageCur - 1) * 6-1)
                {
                    GameObject numberObj = Instantiate(numberPrefab, numberPrefab_parent.transform);
                    NumberUI numberUI = numberObj.GetComponent<NumberUI>();
                    numberUI.Create(numberInfos[i]);
                    numberInfoPrefabs.Add(numberObj);
                }
            }
        }
        pageTxt.text = pageCur + "/" + pageTotal;
        totalTxt.text = "总检查次数为：" + numberInfos.Count+"次";

    }


    IEnumerator PostGetNumberInfo()
    {

        string startStr= string.Empty;
        string endStr= string.Empty;
        if (isFrist)
        {
            // Parsing the short date string drops the time of day, leaving midnight.
            DateTime today = DateTime.Parse(DateTime.Now.ToShortDateString());
            // Going back Day-1 days lands on the first of the month; for example, day 17 goes back
            // 16 days.
            DateTime monthStart = today.AddDays(-today.Day + 1);
            // The range sent ends at the start of next month, while the end field shows today.
            DateTime nextMonthStart = monthStart.AddMonths(1);
            startTxt.text = monthStart.ToString("yyyy-MM-dd");
            endTxt.text = today.ToString("yyyy-MM-dd");
            startStr = monthStart.ToString("yyyy-MM-dd HH:mm:ss");
            endStr = nextMonthStart.ToString("yyyy-MM-dd HH:mm:ss");
            isFrist = false;
        }
        else
        {
            // Later requests cover the whole typed days by appending start-of-day and end-of-day
            // times to the field text.
            startStr = startTxt.text.ToString()+" 00:00:00";
            endStr = endTxt.text.ToString() + " 24:00:00";
        }

        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id);
        writer.WritePropertyName("startTime");
        writer.Write(startStr);
        writer.WritePropertyName("endTime");
        writer.Write(endStr);
        writer.WriteObjectEnd();
        Debug.Log(sb.ToString());

        // The body is the JSON object built above, holding userId, startTime and endTime.
        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.SearchCheckApi, sb.ToString());
        yield return webRequest.SendWebRequest();
        //判断是否出现错误
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log(webRequest.error);
            //失败
            dialog.CreateDialog(Tools.Log.NetFailed).Show();
        }
        else
        {
            Debug.Log(webRequest.downloadHandler.text);
            JsonData data = JsonMapper.ToObject(webRequest.downloadHandler.text);
            // Any result other than "ok" shows the same dialog as a transport error.
            if ((string)data["result"] == "ok")
            {
                JsonData datas = data["data"];
                // The old list is cleared only on success, so a failed request leaves the previous
                // page on screen.
                numberInfos.Clear();
                for (int i = 0; i < datas.Count; i++)
                {
                    NumberInfo numberInfo = new NumberInfo();
                    numberInfo.item = (int)datas[i]["id"];
                    numberInfo.create_time = (string)datas[i]["create_time"];
                    numberInfo.hospital = (string)datas[i]["hospital"];
                    numberInfo.people = (string)datas[i]["people"];
                    UserInfo userInfo = new UserInfo();
                    userInfo.name= (string)datas[i]["name"];
                    userInfo.birthday= (string)datas[i]["birthday"];
                    numberInfo.userInfo = userInfo;
                    numberInfos.Add(numberInfo);
                }
                //计算页数

                if (numberInfos.Count % 6 == 0)
                {
                    pageTotal = numberInfos.Count / 6;
                }
                else
                {
                    pageTotal = numberInfos.Count / 6 + 1;
                }
                if (pageTotal == 0)
                {
                    pageCur = 0;
                }
                else
                {
                    pageCur = 1;
                }
                RefUI();
            }
            else
            {
                dialog.CreateDialog(Tools.Log.NetFailed).Show();
            }
        }
        // Reached after both the error branch and the success branch.
        webRequest.Dispose();
    }

    /// <summary>
    /// 上一页
    /// </summary>
    public void PageLeft()
    {
        // With at most one page there is nowhere to move, so pageCur is set to pageTotal (0 or 1)
        // without redrawing.
        if (pageTotal <= 1)
        {
            pageCur = pageTotal;
            return;
        }
        if (pageCur>1)
        {
            pageCur = pageCur - 1;
            RefUI();
        }
    }
    /// <summary>
    /// 下一页
    /// </summary>
    public void PageRight()
    {
        if (pageTotal <= 1)
        {
            pageCur = pageTotal;
            return;
        }
        // Advances only while the current page is before the last one.
        if ((pageCur > 0) && (pageCur < pageTotal))
        {
            pageCur = pageCur + 1;
            RefUI();
        }

    }
}
