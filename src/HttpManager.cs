/*
 * Holds the server base address and the API paths as static strings, and builds JSON POST requests
 * against them.
 */
using LitJson;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HttpManager : MonoBehaviour {

    //服务器地址
    public static string ApiUrl = "http://server.example:3000";
    //登录
    public static string LogApi = "/api/login";
    //设备余额查询接口
    public static string BalanceApi = "/api/getBalance";
    public static string GetPeopleApi = "/api/searchPeople";
    //增加人接口
    public static string AddPeopleApi = "/api/addPeople";
    //修改人
    public static string EditPeopleApi = "/api/editPeople";

    public static string EditPasswordApi = "/api/editPassword";

    public static string PostReportApi = "/api/postReport";

    public static string GetAllReportApi = "/api/getAllReport";

    public static string GetReportApi = "/api/getReport";

    public static string GetReportInfoListApi = "/api/getAllReportInfoList";

    public static string SearchCheckApi = "/api/searchCheck";

    public static string CheckApi = "/api/check";

    public static string GetPeopleByIdApi = "/api/searchUsersById";

    public static string GetReportPicApi = "/api/getReportPic";
    /// <summary>
    /// 获取webRequest
    /// </summary>
    /// <param name="api"></param>
    /// <param name="jsonString"></param>
    /// <returns></returns>
    public static UnityEngine.Networking.UnityWebRequest GetUnityWebRequest(string api, string jsonString)
    {
        Debug.Log("GetUnityWebRequest api:" + api + ",ApiUrl:" + ApiUrl); 
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonString);
        // The full URL is the base followed by the path, so AddPeopleApi produces the base plus
        // /api/addPeople.
        UnityEngine.Networking.UnityWebRequest webRequest = new UnityEngine.Networking.UnityWebRequest(ApiUrl + api, "POST");
        // Timeout in seconds; a request that takes longer ends with an error, which the callers
        // report as a failed network request.
        webRequest.timeout = 60;
        UploadHandlerRaw uploadHandlerRaw = new UploadHandlerRaw(bodyRaw);
        webRequest.SetRequestHeader("Content-Type", "application/json");
        // The same sign and time header values go out on every request.
        webRequest.SetRequestHeader("sign", "YOUR_REQUEST_SIGN");
        webRequest.SetRequestHeader("time", "123");
        uploadHandlerRaw.contentType = "application/json";
        webRequest.uploadHandler = uploadHandlerRaw;
        // The buffered download handler lets callers read downloadHandler.text after
        // SendWebRequest; the caller owns the returned request and disposes it.
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }
}
