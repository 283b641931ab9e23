/*
 * Lists a person's reports from the server and shows the selected report's results. Init must run
 * first, since it takes MainManager, AccountInfo and the dialog from the manager object. Create
 * resets the panel and starts PostGetAllReport, which posts the user and person ids and builds one
 * RecordUI row per report, passing GetReport as each row's callback. GetReport stores the chosen
 * id in curReportId and starts PostGetReport, whose reply GetReportText turns into text; a reply
 * for a report no longer selected is dropped.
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
/// 检查记录：列出一个人的所有报告，选中一条后显示其结果
/// </summary>
public class CheckRecord : MonoBehaviour
{
    public GameObject manager;
    //姓名
    public Text nameTex;
    //记录行的父物体
    public Transform content;
    //记录行预制体，带 RecordUI
    public GameObject recordPrefab;
    public ToggleGroup toggleGroup;
    //报告结果
    public Text resultTex;

    private MainManager mainManager;
    private AccountInfo accountInfo;
    private Dialog dialog;

    private List<GameObject> recordObjs = new List<GameObject>();
    //当前选中的报告
    private int curReportId = -1;

    /// <summary>
    /// 报告中各检查的英文键和名称，按 CheckInfo.GetCheckInfoJD 的顺序
    /// </summary>
    private string[] reportKeys = new string[] { "simultaneous", "eyepos", "fusion", "stereopsis", "contrastsensitivity", "visualoutline", "eyesight", "visualdirection", "Visualfine", "colourvision" };
    /// <summary>
    /// Parallel to reportKeys: the name at each index labels the key at the same index, so both
    /// arrays must keep the same length and order.
    /// </summary>
    private string[] reportNames = new string[] { "同时视", "眼位", "融合", "立体视", "对比敏感度", "视觉轮廓", "视力", "空间方向", "视觉精细", "色觉" };

    public CheckRecord Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        dialog = mainManager.dialog;
        return this;
    }

    /// <summary>
    /// 获取某人的检查记录
    /// </summary>
    /// <param name="peopleId"></param>
    /// <param name="name"></param>
    public void Create(string peopleId, string name)
    {
        nameTex.text = name;
        resultTex.text = string.Empty;
        // Resetting to -1 also makes any report request still in flight for the previous person be
        // discarded on arrival.
        curReportId = -1;
        RemoveRecord();
        StartCoroutine(PostGetAllReport(peopleId));
    }

    private void RemoveRecord()
    {
        for (int i = 0; i < recordObjs.Count; i++)
        {
            // The toggle leaves the group at once because Destroy only acts at the end of the
            // frame, so the group would otherwise still hold old toggles while new rows are
            // selected.
            recordObjs[i].GetComponent<RecordUI>().toggle.group = null;
            Destroy(recordObjs[i]);
        }
        recordObjs.Clear();
    }

    IEnumerator PostGetAllReport(string peopleId)
    {
        StringBuilder sb = new StringBuilder();
        // Produces a body such as {"userId":...,"peopleId":"..."}, with peopleId written as a JSON
        // string.
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id);
        writer.WritePropertyName("peopleId");
        writer.Write(peopleId);
        writer.WriteObjectEnd();
        Debug.Log(sb.ToString());

        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.GetAllReportApi, sb.ToString());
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
            if ((string)jsonData["result"] == "ok")
            {
                JsonData datas = jsonData["data"];
                // Rows are cleared again here so that, if Create ran twice before the replies came
                // back, only the rows of the reply handled last remain.
                RemoveRecord();
                if (datas.Count == 0)
                {
                    resultTex.text = "暂无检查记录";
                }
                for (int i = 0; i < datas.Count; i++)
                {
                    GameObject go = Instantiate(recordPrefab, content);
                    go.name = "Record" + i;
                    RecordUI recordUI = go.GetComponent<RecordUI>();
                    // recordUI is declared inside the loop, so each listener calls the row it was
                    // created for.
                    recordUI.toggle.onValueChanged.AddListener((isOn) => { recordUI.IsOnClick(); });
                    recordObjs.Add(go);
                    // 第一条选中，选中时获取该报告
                    recordUI.Create(toggleGroup, (int)datas[i]["id"], (string)datas[i]["create_time"], GetReport, i == 0);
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
    /// 选中一条记录
    /// </summary>
    /// <param name="reportId"></param>
    public void GetReport(int reportId)
    {
        curReportId = reportId;
        resultTex.text = string.Empty;
        StartCoroutine(PostGetReport(reportId));
    }

    IEnumerator PostGetReport(int reportId)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("userId");
        writer.Write(accountInfo.id);
        writer.WritePropertyName("reportId");
        writer.Write(reportId);
        writer.WriteObjectEnd();
        Debug.Log(sb.ToString());

        UnityWebRequest webRequest = HttpManager.GetUnityWebRequest(HttpManager.GetReportApi, sb.ToString());
        yield return webRequest.SendWebRequest();
        // 等待期间又选了别的记录，丢弃这次的结果
        if (reportId != curReportId)
        {
            webRequest.Dispose();
            yield break;
        }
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
                JsonData data = jsonData["data"];
                resultTex.text = GetReportText((string)data["create_time"], data["report"]);
            }
            else
            {
                dialog.CreateDialog((string)jsonData["msg"]).Show();
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// 报告内容转成显示文字：检查时间，然后每项检查一行
    /// </summary>
    private string GetReportText(string create_time, JsonData report)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("检查时间：" + create_time);

        // 报告以 JSON 字符串保存，也可能已是对象
        JsonData reportData = report;
        // A string report is parsed as JSON; an empty string counts as no report and ends in the
        // no-result line.
        if (report != null && report.IsString)
        {
            string str = (string)report;
            reportData = string.IsNullOrEmpty(str) ? null : JsonMapper.ToObject(str);
        }

        int count = 0;
        if (reportData != null && reportData.IsObject)
        {
            // JsonData is read as an IDictionary so each key can be tested with Contains before
            // indexing; keys match exactly and lines follow reportKeys order, not the JSON order.
            IDictionary dict = reportData;
            for (int i = 0; i < reportKeys.Length; i++)
            {
                if (dict.Contains(reportKeys[i]))
                {
                    JsonData item = reportData[reportKeys[i]];
                    // Example: a report {"eyesight":{"value":"1.0"}} adds the line 视力：1.0 after
                    // the time line.
                    sb.Append("\n" + reportNames[i] + "：" + (string)item["value"]);
                    count++;
                }
            }
        }
        if (count == 0)
        {
            sb.Append("\n无检查结果");
        }
        return sb.ToString();
    }
}
