/*
 * Runs a contrast test for each eye. Each step sends the eye, level and orientation over BLManager
 * and, once sent, shades the image against a mid-gray background. A received OK counts a seen
 * answer and moves to the next, fainter level; the O key moves on without counting. Cancel, the N
 * key or NotLook moves to the next eye. After both eyes, a Cancel command is sent and the finish
 * button appears.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ContrastManager : MonoBehaviour
{
    public Camera _camera;
    public Image image;
    public Text warring;

    /// <summary>
    /// Contrast per level, strongest at index 0. ShowImage shades the image 0.5 − value × 0.5, so
    /// level 0 is black (0) and level 8 is 0.495 against the 0.5 background.
    /// </summary>
    public float[] colorArray = new float[] { 1, 0.66f, 0.45f, 0.3f, 0.2f, 0.12f, 0.09f, 0.06f, 0.01f };
    public BLManager bLManager;

    /// <summary>
    /// gradeA and gradeB hold the next level to show for each eye; the Value fields count OK
    /// answers.
    /// </summary>
    int gradeA;
    int gradeB;
    int gradeAValue;
    int gradeBValue;
    /// <summary>
    /// 0 is the left eye, 1 the right eye and 2 finished.
    /// </summary>
    int leftOrRight;


    public GameObject finishBtn;
    public GameObject finishPanel;
    public Text infoTex;

    public Canvas ECanves;

    bool isBack;
    float backTime = 3;

    void Start()
    {
        
        if (GameObject.Find("BL") != null)
        {
            bLManager = GameObject.Find("BL").GetComponent<BLManager>();
        }
        else
        {
            bLManager = new BLManager();
        }
        _camera.backgroundColor = new Color(0.5f, 0.5f, 0.5f);
        Debug.Log("添加：ContrastActive");
        MessageHandler.Instance.OnMsg += ContrastActive;
        gradeA = 0;
        gradeB = 0;
        gradeAValue = 0;
        gradeBValue = 0;
        leftOrRight = 0;
        // Shows left-eye level 0 and leaves gradeA at 1.
        ChangeImage(true);
        SetCanves(3, 50);
    }
    private void OnDisable()
    {
        Debug.Log("移除：ContrastActive");
        MessageHandler.Instance.OnMsg -= ContrastActive;
    }

    public void ContrastActive(BluethParams p)
    {
        switch (p.Type)
        {
            case Command.OK:
                switch (leftOrRight)
                {
                    case 0:
                        // Counted before ChangeImage, so the credit goes to the level that was
                        // just shown.
                        gradeAValue++;
                        ChangeImage(true);
                        break;
                    case 1:
                        gradeBValue++;
                        ChangeImage(true);
                        break;
                    default:
                        break;
                }
                break;
            case Command.Cancel:
                // Every branch moves on to the next eye.
                switch (leftOrRight)
                {
                    case 0:
                        ChangeImage(false);
                        break;
                    case 1:
                        ChangeImage(false);
                        break;
                    default:
                        ChangeImage(false);
                        break;
                }
                break;
            default:
                break;
        }
    }

    void Update()
    {
        // These keyboard shortcuts step through the test without touching the OK counters.
        if (Input.GetKeyDown(KeyCode.O))
        {
            ChangeImage(true);
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            ChangeImage(false);
        }

        if (isBack)
        {
            backTime -= Time.deltaTime;
            if (backTime <= 0)
            {
                SceneManager.LoadScene("Splash");
            }
        }
    }


    public void ChangeImage(bool isOk)
    {
        // A miss, or the answer to an eye's last level, advances the eye before showing anything.
        // 0 is left, 1 is right and 2 is finish. At 3 or above nothing happens.
        if (!isOk || (leftOrRight == 0 && gradeA >= colorArray.Length) || (leftOrRight == 1 && gradeB >= colorArray.Length))
        {
            // After left-eye level 8 is shown, gradeA is 9, so the next OK moves to the right eye
            // and shows its level 0.
            leftOrRight++;
        }

        int orientationTemp = UnityEngine.Random.Range(0, 4);
        switch (leftOrRight)
        {
            case 0:
                warring.text = "左眼";
                Debug.Log("leftOrRight:" + leftOrRight + " gradeA:" + gradeA + " orientationTemp:" + orientationTemp);
                ShowImage(leftOrRight, gradeA, orientationTemp);
                // The eye stays on its last level until that level is answered, so the answer
                // counts for this eye.
                gradeA++;
                break;
            case 1:
                warring.text = "右眼";
                Debug.Log("leftOrRight:" + leftOrRight + " gradeB:" + gradeB + " orientationTemp:" + orientationTemp);
                ShowImage(leftOrRight, gradeB, orientationTemp);
                gradeB++;
                break;
            case 2:
                BluethParamsCancel bluethParamsCancel = new BluethParamsCancel();
                byte[] bits = bluethParamsCancel.GenerateBits();
                bLManager.SendCommand(bits, () =>
                {
                    warring.text = "结束";
                    finishBtn.SetActive(true);
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 计算画布大小
    /// </summary>
    /// <param name="_shibiao">视标大小，默认3</param>
    /// <param name="_juli">距离，默认50</param>
    public float SetCanves(float _shibiao, float _juli) {
        //正切计算全部长度
        float _allV3 = Mathf.Tan(Mathf.PI * _shibiao / 180) * _juli * 2;
        //设置画板距离
        ECanves.transform.localPosition = new Vector3(0, 0, _juli);
        // With the defaults, tan(3°) × 50 × 2 ≈ 5.24, so the canvas sits 50 units out and is about
        // 5.24 units square.
        ECanves.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(_allV3, _allV3);
        return _allV3;
    }

    public void NotLook()
    {
        // Handled exactly like a received Cancel, so the current eye ends.
        ContrastActive(new BluethParamsCancel());
    }

    public void ShowFinish()
    {
        // These are counts of OK answers, not the levels reached.
        infoTex.text = "左眼：" + gradeAValue + " \n右眼：" + gradeBValue;
        finishPanel.SetActive(true);
    }

    public void Back()
    {
        // Update loads Splash three seconds later, even if the send callback never runs.
        isBack = true;

        BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(0);
        byte[] bits = bluethParamsOpenScene.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            SceneManager.LoadScene("Splash");
        });
    }

    public void UpInfo()
    {
        // Stores a newly constructed Contrast; nothing from the grades is copied into it here.
        Contrast contrast = new Contrast();
        CheckInfo.Instance.contrast = contrast;
        Back();
    }


    public void ShowImage(int leftOrRight, int colorId, int orientation)
    {
        // Packs the eye, level and orientation into a sync-point vector. The image changes only
        // after the send completes.
        Vector3 v3 = new Vector3(leftOrRight, colorId, orientation);
        BluethParamsSyncPoint bluethParamsSyncPoint = new BluethParamsSyncPoint(v3);
        Debug.Log("X:" + (int)bluethParamsSyncPoint.Point.x + "Y:" + (int)bluethParamsSyncPoint.Point.y + "Z:" + (int)bluethParamsSyncPoint.Point.z);
        bLManager.SendCommand(bluethParamsSyncPoint.GenerateBits(), () =>
        {
            image.color = new Color(0.5f - colorArray[colorId] * 0.5f, 0.5f - colorArray[colorId] * 0.5f, 0.5f - colorArray[colorId] * 0.5f);
            SetImageRotation(orientation);
        });
    }

    public void SetImageRotation(int orientation)
    {
        // Values 0 to 3 match Random.Range(0, 4) in ChangeImage; any other value leaves the
        // rotation unchanged.
        switch (orientation)
        {
            case 0:
                Debug.Log("方向：上");
                image.transform.localEulerAngles = new Vector3(0, 0, 90);
                break;
            case 1:
                Debug.Log("方向：下");
                image.transform.localEulerAngles = new Vector3(0, 0, -90);
                break;
            case 2:
                Debug.Log("方向：左");
                image.transform.localEulerAngles = new Vector3(0, 0, -180);
                break;
            case 3:
                Debug.Log("方向：右");
                image.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;
            default:
                break;
        }
    }
}
