using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class KongJianControl : MonoBehaviour
{
    /// <summary>
    /// Dropdown options map to these by index: 0 gives 8, 1 gives 5, 2 gives 3, so the dropdown
    /// needs exactly three options in this order.
    /// </summary>
    int[] jiaodu = new int[3] { 8, 5, 3 };

    public GameObject resultScore;
    public Text scoreText;

    public GameObject sumbitBtn;
    public GameObject subPanle;
    public List<GameObject> uilist = new List<GameObject>();

    public List<TargetImage> targetImageList = new List<TargetImage>();

    public List<RandomChildPosition> childList = new List<RandomChildPosition>();

    public bool isKongjianJiance = true;
    public static KongJianControl Instance;
    int cur_index;

    int val;
    public BLManager bLManager;
    /// <summary>
    /// Starts at 5, the middle entry of jiaodu, and is saved into the report as is if the dropdown
    /// is never changed.
    /// </summary>
    int _jiaodu = 5;
    bool isBack = false;
    float backTime = 3;
    private void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    IEnumerator Start()
    {
        // Only logs a number: tan(8°) × 1250 × 2 is about 0.1405 × 2500 ≈ 351.4.
        Debug.Log(Mathf.Tan(8f * Mathf.Deg2Rad) * 1250 * 2);
        GameObject go = GameObject.Find("BL");
        if (go != null)
        {
            bLManager = go.GetComponent<BLManager>();
        }
        // Removed again in OnDestroy so MessageHandler does not keep calling this component after
        // the scene unloads.
        MessageHandler.Instance.OnMsg += ChangeMessageActive;

        Init();
        // Init has already hidden the children and result UI; the UI list only appears after this
        // delay.
        yield return new WaitForSeconds(2.5f);
        for (int i = 0; i < uilist.Count; i++)
        {
            uilist[i].gameObject.SetActive(true);
        }
    }

    public void StartGame()
    {
        BluethParamsOK okParams = new BluethParamsOK();
        byte[] bytes = okParams.GenerateBits();
        if (bLManager != null)
        {
            bLManager.SendCommand(bytes, null);
        }
        uilist[0].gameObject.SetActive(false);

    }

    public void OnDropValueChange(Dropdown d)
    {
        // d.value indexes jiaodu directly, so a fourth dropdown option would throw here.
        int angle = jiaodu[d.value];
        BluethParamsChangeImage changeImageParams = new BluethParamsChangeImage(angle);
        byte[] bytes = changeImageParams.GenerateBits();
        if (bLManager != null)
        {
            bLManager.SendCommand(bytes, null);
        }

        _jiaodu = angle;
        // Resizes only the child picked by the last SyncPoint, or child 0 before any arrives.
        childList[cur_index].SetImageSize(angle);
    }

    void OnDestroy()
    {
        MessageHandler.Instance.OnMsg -= ChangeMessageActive;
    }

    void ChangeMessageActive(BluethParams p)
    {
        Debug.Log("接受到的消息Type：" + p.Type.ToString());
        switch (p.Type)
        {

            case Command.SyncPoint:
                BluethParamsSyncPoint syncPoint = p as BluethParamsSyncPoint;
                ShowCurrent(syncPoint.Point);
                break;
            case Command.ChangeImage:
                BluethParamsChangeImage changeImage = p as BluethParamsChangeImage;
                ShowResult(changeImage.ImageId);
                break;
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // R key fakes a SyncPoint; Random.Range with ints excludes the max, so y and z fall in
            // 0 to 7.
            ShowCurrent(new Vector3(1, UnityEngine.Random.Range(0, 8), UnityEngine.Random.Range(0, 8)));
        }
        if (isBack)
        {
            // Runs only once BackMain has set isBack: Splash loads after 3 seconds even if the
            // send callback never fires.
            backTime -= Time.deltaTime;
            if (backTime <= 0)
            {
                SceneManager.LoadScene("Splash");
            }
        }
    }
    public void ToClientMessage()
    {
        BluethParamsOpenScene openSceneParams = new BluethParamsOpenScene(0);
        byte[] bytes = openSceneParams.GenerateBits();
        if (bLManager != null)
        {
            bLManager.SendCommand(bytes, () =>
            {

            });
        }
    }

    void ShowCurrent(Vector3 v)
    {
        // z picks the one child to show; a z outside 0 to childList.Count - 1 hides them all.
        cur_index = (int)v.z;
        for (int i = 0; i < childList.Count; i++)
        {
            if (cur_index == i)
            {
                childList[i].gameObject.SetActive(true);
                childList[i].Init((int)v.x, (int)v.y, _jiaodu, isKongjianJiance);
            }
            else
            {
                childList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 一开始执行
    /// </summary>
    void Init()
    {
        cur_index = 0;
        for (int i = 0; i < childList.Count; i++)
        {
            childList[i].gameObject.SetActive(false);
        }
        resultScore.SetActive(false);
        sumbitBtn.SetActive(false);
        subPanle.SetActive(false);
    }

    public TargetImage GetSprite(int index)
    {
        TargetImage t = targetImageList[index];
        // Each image is handed out once; later entries shift down one index after every call.
        targetImageList.RemoveAt(index);
        return t;
    }

    public void SaveDate()
    {
        // Overwrites any earlier result of the same test; val is still 0 if no ChangeImage message
        // has arrived.
        if (isKongjianJiance)
        {
            CheckInfo.Instance.direction = new Direction();
            CheckInfo.Instance.direction.jiaobiao = _jiaodu + string.Empty;
            CheckInfo.Instance.direction.valueA = val;
        }
        else
        {
            CheckInfo.Instance.exquisite = new Exquisite();
            CheckInfo.Instance.exquisite.jiaobiao = _jiaodu + string.Empty;
            CheckInfo.Instance.exquisite.valueA = val;
        }


        BackMain();


    }
    void ShowResult(int dengji)
    {
        resultScore.SetActive(true);
        scoreText.text = dengji + string.Empty;
        // The headset's ChangeImage id is taken as the grade and kept for SaveDate.
        val = dengji;
        sumbitBtn.gameObject.SetActive(true);

    }
    public void OnClickBackMainBtn()
    {
        BackMain();
    }
    void BackMain()
    {
        // Set before sending so the timer in Update starts whether or not the callback runs.
        isBack = true;
        BluethParamsOpenScene openSceneParams = new BluethParamsOpenScene(0);
        byte[] bytes = openSceneParams.GenerateBits();
        if (bLManager != null)
        {
            bLManager.SendCommand(bytes, () =>
            {
                SceneManager.LoadScene("Splash");
            });
        }
    }
}
