/*
 * Draws a traced point set for each controller name from point messages arriving through
 * MessageHandler, spawning a marker per point and a line between consecutive points from the
 * attached SpawnPool under PointAndLine. When a set reaches MaxCreateTargetPos, the loop is
 * closed, the central screen area is captured into left or right as base64 JPEG, an eye-change
 * command is sent, and the game state moves to that set's End state. Points are also appended to
 * CheckInfo.Instance.hessPoint, and SaveData copies the captures and distance into
 * CheckInfo.Instance.hess before returning to Splash. YanWeiTargetPosition and
 * YanWeiDragController reach this object through its UnitySingleton instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using PathologicalGames;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using HealthEntities;

[RequireComponent(typeof(SpawnPool))]
public class YanWeiManager : UnitySingleton<YanWeiManager>, IReportSaveData
{
    /// <summary>
    /// 当前控制器
    /// </summary>
    public YanWeiDragController current_YanWeiController;
    /// <summary>
    /// 绘制位置
    /// </summary>
    public Transform PointAndLine;

    /// <summary>
    /// 截屏相机
    /// </summary>
    public Camera canvasCamera;
    /// <summary>
    /// 截屏的区域
    /// </summary>
    public RectTransform captureArea;
    /// <summary>
    /// 截屏后生成的图片
    /// </summary>
    public RawImage ScreenshotPreviewRawImage;

    public int OffsetX;
    public int OffsetY;


    /// <summary>
    /// 目标绘制路径
    /// </summary>
    public string TargetPosPath = "YanWei/TargetPos";
    /// <summary>
    /// 目标线条线条路径
    /// </summary>
    public string TargetLinePath = "YanWei/TargetLine";
    /// <summary>
    /// 最大绘制数量
    /// </summary>
    public int MaxCreateTargetPos = 8;
    /// <summary>
    /// 上一次的绘制的信息
    /// </summary>
    string lastTargetName;
    /// <summary>
    /// 状态机改变前缀
    /// </summary>
    public string ChangeStateNamePrefix = "/YanWei/Game";
    /// <summary>
    /// 截图的尺寸
    /// </summary>
    public int ScreenshotWidth = 300;
    public int ScreenshotHeight = 300;
    /// <summary>
    /// 是否返回
    /// </summary>
    bool isBack;
    /// <summary>
    /// 返回时间
    /// </summary>
    float backTime = 3;
    /// <summary>
    /// 是否在截屏
    /// </summary>
    bool isScreenshot;

    /// <summary>
    /// 当前的控制器
    /// </summary>
    YanWeiSetResultAction currentYanWeiSetResultAction;


    /// <summary>
    /// 目标坐标
    /// </summary>
    protected Dictionary<string, YanWeiTargetPosition> YanWeiPositions = new Dictionary<string, YanWeiTargetPosition>();

    /// <summary>
    /// 对象池
    /// </summary>
    public SpawnPool pool;

    /// <summary>
    /// 客户端中的管理类
    /// </summary>
    public BLManager bLManager;

    /// <summary>
    /// 右眼镜片度数
    /// </summary>
    public string OddResult { get; private set; }

    /// <summary>
    /// 图片路径
    /// </summary>
    public string OddScreenshotImagePath { get; private set; }

    /// <summary>
    /// 左眼镜片度数
    /// </summary>
    public string EvenResult { get; private set; }

    /// <summary>
    /// 图片路径
    /// </summary>
    public string EvenScreenshotImagePath { get; private set; }

    /// <summary>
    /// 当前选择框
    /// </summary>
    InputField cur_inputField;

    /// <summary>
    /// 当图片YInputField值改变，质量检测客户端中图像也改变
    /// </summary>
    /// <param name="inputField"></param>
    public void OnInputTextChangeValue(InputField inputField)
    {
        // The field is remembered even when its text is not a number; SaveData later uses its raw
        // text as the distance.
        cur_inputField = inputField;

        // Empty or non-numeric text sends nothing.
        int value;
        if (!int.TryParse(inputField.text, out value))
            return;

        BluethParamsChangeImage bluethParamsChangeImage = new BluethParamsChangeImage(value);
        byte[] data = bluethParamsChangeImage.GenerateBits();
        // With a null callback, nothing runs after the command is sent.
        bLManager.SendCommand(data, null);
    }

    /// <summary>
    /// 左右眼截图
    /// </summary>
    public string left = string.Empty;
    /// <summary>
    /// CaptureScreenIE fills left first and writes every later capture to right, so after three
    /// captures left holds the first and right the third.
    /// </summary>
    public string right = string.Empty;

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // Needs an object named BL in the scene; the handler subscribed below is removed in
        // OnDestroy.
        bLManager = GameObject.Find("BL").GetComponent<BLManager>();
        //改变图片显示
        MessageHandler.Instance.OnMsg += ChangeIamgeActive;
        pool = GetComponent<SpawnPool>();
    }

    /// <summary>
    /// 收到驱动盘发过来的消息
    /// </summary>
    /// <param name="p"></param>
    private void ChangeIamgeActive(BluethParams p)
    {
        Debug.Log("接受到的消息Type：" + p.Type);
        // Only KONGZHI_POINT is handled; every other message type is just logged.
        switch (p.Type)
        {
            //控制问题
            case Command.KONGZHI_POINT:
                BluethParamsSyncPoint point = p as BluethParamsSyncPoint;
                // Points arriving before any controller has been enabled are dropped.
                if (current_YanWeiController != null)
                {
                    // Drawing stops once the set is full, but the lines below still append the
                    // point, so a ninth point with the default maximum of 8 is recorded in
                    // hessPoint without a marker. Only Odd and Even are recorded, to leftPoint and
                    // rightPoint respectively.
                    AddTargetPosition(current_YanWeiController.ControllerName, point.Point);
                    if (CheckInfo.Instance.hessPoint == null)
                    {
                        CheckInfo.Instance.hessPoint = new Hess_Point();
                    }

                    Debug.Log(current_YanWeiController.ControllerName);
                    Debug.Log("bp.Point:" + point.Point);
                    if (current_YanWeiController.ControllerName == "Odd")
                    {
                        CheckInfo.Instance.hessPoint.leftPoint.Add(point.Point);
                    }
                    else if (current_YanWeiController.ControllerName == "Even")
                    {
                        CheckInfo.Instance.hessPoint.rightPoint.Add(point.Point);
                    }


                }
                break;
        }
    }

    /// <summary>
    /// 发送消息通知客户端加载断点
    /// </summary>
    public void ToClientMessage()
    {
        // isBack is set first so Update loads Splash after backTime seconds even if the callback
        // never runs.
        isBack = true;
        BluethParamsOpenScene openSceneParams = new BluethParamsOpenScene(0);
        byte[] data = openSceneParams.GenerateBits();
        bLManager.SendCommand(data, () =>
        {
            SceneManager.LoadScene("Splash");
        });
    }
    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        if (isBack)
        {
            backTime -= Time.deltaTime;
            if (backTime <= 0)
            {
                SceneManager.LoadScene("Splash");
            }
        }
    }

    /// <summary>
    /// 销毁方法
    /// </summary>
    void OnDestroy()
    {
        MessageHandler.Instance.OnMsg -= ChangeIamgeActive;
    }
    /// <summary>
    /// 添加目标坐标
    /// </summary>
    /// <param name="targetName"></param>
    /// <param name="position"></param>
    public void AddTargetPosition(string targetName, Vector2 position)
    {
        // An entry per name is created on its first point and is not removed by CleanPointAndLine.
        YanWeiTargetPosition targetPosition = null;
        if (YanWeiPositions.ContainsKey(targetName))
        {
            targetPosition = YanWeiPositions[targetName];
        }
        else
        {
            targetPosition = new YanWeiTargetPosition();
            YanWeiPositions.Add(targetName, targetPosition);
        }

        // The finish callback fires when an add reaches the maximum. It draws the closing line,
        // remembers the name for the End state and takes the screenshot.
        bool canCreate = CanCreateTargetPos(targetPosition);
        if (canCreate)
        {
            targetPosition.AddTargetPosition(position, MaxCreateTargetPos, () =>
            {
                targetPosition.End();
                lastTargetName = targetName;
                ScreenshotPreview();
            });
        }
    }


    /// <summary>
    /// 创建标志坐标
    /// </summary>
    /// <param name="position"></param>
    /// <param name="index"></param>
    /// <param name="targetPos"></param>
    public void CreateTargetPos(Vector2 position, int index, ref List<Vector2> targetPos)
    {
        // index is the count after adding, so the first point becomes TargetPos01 and the twelfth
        // becomes TargetPos12.
        string itemName = string.Format("TargetPos{0:D2}", index);
        Transform instanceTransform = PoolManagerHelper.SelfSpawn(pool, TargetPosPath, PointAndLine, itemName, true);
        // If the pool returns nothing, the position is not appended to targetPos either, so the
        // local list can end up shorter than the caller's list.
        if (instanceTransform == null) return;
        instanceTransform.gameObject.SetActive(true);
        instanceTransform.localPosition = position;
        RectTransform rectTransform = instanceTransform.GetComponent<RectTransform>();
        rectTransform.localPosition = position;
        targetPos.Add(position);
    }

    /// <summary>
    /// 创建连线
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="index"></param>
    /// <param name="lineLenght"></param>
    public void CreateTargetLine(Vector2 start, Vector2 end, int index, float lineLenght)
    {
        // The line between points n and n+1 gets index n, and the closing line gets the point
        // count, for example 8 for a full default set.
        string itemName = string.Format("TargetLine{0:D2}", index);
        Transform instanceTransform = PoolManagerHelper.SelfSpawn(pool, TargetLinePath, PointAndLine, itemName, true);
        if (instanceTransform == null) return;
        instanceTransform.gameObject.SetActive(true);
        // The line is centred on the segment's midpoint, rotated by AngleTo, stretched to
        // lineLenght and kept at z 0 inside PointAndLine.
        Vector3 center = Vector3.Lerp(start, end, 0.5f);
        instanceTransform.localPosition = center;
        float angle = AngleTo(start, end);
        instanceTransform.rotation = Quaternion.Euler(0f, 0f, angle);
        RectTransform rectTransform = instanceTransform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.sizeDelta = new Vector2(lineLenght, rectTransform.sizeDelta.y);
            rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
        }
    }
    /// <summary>
    /// 计算连接线条的方向
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private float AngleTo(Vector2 pos, Vector2 target)
    {
        // dir always has a non-negative x, so Vector2.Angle stays between 0 and 90 and the sign
        // marks a falling segment. For example, (0,0) to (1,1) and its reverse both give 45, while
        // (0,1) to (1,0) gives -45, so either endpoint order yields the same rotation.
        Vector2 dir = Vector2.zero;
        if (target.x > pos.x)
        {
            dir = target - pos;
        }
        else
        {
            dir = pos - target;
        }
        float d = (target.y < pos.y ? -1.0f : 1.0f);
        d = (target.x > pos.x ? d : -d);
        return Vector2.Angle(Vector2.right, dir) * d;
    }

    /// <summary>
    /// 清空所有模型
    /// </summary>
    public void CleanPointAndLine()
    {
        // Despawns every pooled marker and line but leaves YanWeiPositions as it is, so a full set
        // still refuses new points.
        PoolManagerHelper.SelfDespawnAll(pool);
    }

    /// <summary>
    /// 是否能创建目标坐标
    /// </summary>
    /// <param name="targetPosition"></param>
    /// <returns></returns>
    public bool CanCreateTargetPos(YanWeiTargetPosition targetPosition)
    {
        // With the default maximum of 8, points one to eight are accepted and later ones are
        // refused.
        if (targetPosition.TargetPositions.Count >= MaxCreateTargetPos)
        {
            return false;
        }
        return true;
    }


    #region 切图方法

    /// <summary>
    /// 截屏并显示
    /// </summary>
    public void ScreenshotPreview()
    {
        // The order is capture, then the eye-change command, then the state change in its
        // callback. With the default prefix and lastTargetName Odd, the state is
        // /YanWei/Game/Odd/End.
        CaptureScreen(() =>
        {
            BluethParamsChangeEye_CL bluethParamsChangeEye_CL = new BluethParamsChangeEye_CL();
            byte[] data = bluethParamsChangeEye_CL.GenerateBits();
            bLManager.SendCommand(data, () =>
            {
                GameStateHelper.ChangeGameState(string.Format("{0}/{1}/End", ChangeStateNamePrefix, lastTargetName));
            });
        });

    }


    /// <summary>
    /// 截屏
    /// </summary>
    public void CaptureScreen(Action onFinished)
    {
        StartCoroutine(CaptureScreenIE(onFinished));
    }

    private IEnumerator CaptureScreenIE(Action onFinished)
    {
        // Reading pixels must wait until the frame has finished rendering.
        yield return new WaitForEndOfFrame();

        // The capture size scales captureArea by screen width over 1920: at 1280x720, a 600x600
        // area becomes 400x400 starting at (440, 160), centred on the screen.
        var scale = Screen.width / 1920f;
        int x = (int)(Screen.width / 2f - captureArea.rect.width * scale / 2f);
        int y = (int)(Screen.height / 2f - captureArea.rect.height * scale / 2f);

        Rect rect = new Rect(x, y, captureArea.rect.width * scale, captureArea.rect.height * scale);
        var screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        // 创建一个新的Texture2D对象，用于存储缩放后的图片
        var result = new Texture2D(400, 400, screenShot.format, false);
        // 遍历新图像的所有像素，从原始图像中插值取色
        for (int i = 0; i < result.height; i++)
        {
            for (int j = 0; j < result.width; j++)
            {
                // Bilinear sampling at normalized coordinates resizes the capture to a fixed
                // 400x400, whatever the source size.
                Color pixel = screenShot.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                result.SetPixel(j, i, pixel);
            }
        }

        result.Apply();

        // JPEG quality is 60; both textures are destroyed once the bytes exist.
        var bytes = result.EncodeToJPG(60);
        Destroy(screenShot);
        Destroy(result);

        if (string.IsNullOrEmpty(left))
        {
            left = Convert.ToBase64String(bytes);
        }
        else
        {
            right = Convert.ToBase64String(bytes);
        }



        if (onFinished != null) onFinished();


    }

    void OnError(string error)
    {
        Debug.Log("YanWeiManager Screenshot Error : " + error);
        isScreenshot = false;
    }

    void OnSuccess(string msg)
    {
        Debug.Log("YanWeiManager Screenshot Success : " + msg);
        isScreenshot = false;
    }

    void OnScreenShot(Texture2D tex2D)
    {
        // The texture is handled only while isScreenshot is true, and the flag is cleared first so
        // each texture is handled once.
        if (isScreenshot == false) return;

        isScreenshot = false;

        if (ScreenshotPreviewRawImage != null)
        {
            ScreenshotPreviewRawImage.texture = tex2D;
        }

        // 状态机
        BluethParamsChangeEye_CL bluethParamsChangeEye_CL = new BluethParamsChangeEye_CL();
        byte[] data = bluethParamsChangeEye_CL.GenerateBits();
        bLManager.SendCommand(data, () =>
        {
            GameStateHelper.ChangeGameState(string.Format("{0}/{1}/End", ChangeStateNamePrefix, lastTargetName));
        });
    }

    void FindCaptureAndSave()
    {
    }

    string GetScreenshotImagePath(string dir)
    {
        string path = string.Empty;
        // Without a current patient, the path is dir/name.png; for example, dir shots and name Odd
        // give shots/Odd.png. With a patient, the path adds the doctor and patient OIDs and a file
        // time, and it is recorded for Odd or Even.
        if (UnitySingleton<PatientManager>.Instance == null || UnitySingleton<PatientManager>.Instance.CurrentPatient == null)
        {
            path = string.Format("{0}/{1}.png", dir, lastTargetName);
        }
        else
        {
            Patient patient = UnitySingleton<PatientManager>.Instance.CurrentPatient;
            path = string.Format("{0}/{1}_{2}_{3}_{4}.png", dir, patient.OwnerDoctor.OID, patient.OID, lastTargetName, DateTime.Now.ToFileTime());

            if (lastTargetName == "Odd")
            {
                OddScreenshotImagePath = path;
            }
            else if (lastTargetName == "Even")
            {
                EvenScreenshotImagePath = path;
            }
        }

        return path;
    }
    #endregion


    /// <summary>
    /// 设置测试度数
    /// </summary>
    /// <param name="type"></param>
    /// <param name="result"></param>
    public void SetYanWeiResult(string type, string result)
    {
        // Types other than Odd and Even are ignored.
        if (type == "Odd")
        {
            OddResult = result;
        }
        else if (type == "Even")
        {
            EvenResult = result;
        }
    }

    /// <summary>
    /// 返回主界面方法
    /// </summary>
    public void BackMain()
    {
        ToClientMessage();
    }

    /// <summary>
    /// 设置度数
    /// </summary>
    public void SetYanWeiResult()
    {
        // Without a registered action nothing is sent. The result is stored and the state entered
        // only in the NotSee command's callback, while the log below runs immediately.
        if (currentYanWeiSetResultAction == null)
            return;

        BluethParamsNotSee_CL bluethParamsNotSee_CL = new BluethParamsNotSee_CL();
        byte[] data = bluethParamsNotSee_CL.GenerateBits();
        bLManager.SendCommand(data, () =>
        {
            SetYanWeiResult(currentYanWeiSetResultAction.Type, currentYanWeiSetResultAction.Result);
            currentYanWeiSetResultAction.EnterGameState();
        });

        Debug.Log(currentYanWeiSetResultAction.Type + " : " + currentYanWeiSetResultAction.Result);
    }
    /// <summary>
    /// 验光动作
    /// </summary>
    /// <param name="action"></param>
    public void SetYanWeiSetResultAction(YanWeiSetResultAction action)
    {
        // A null action leaves the previous one registered.
        if (action == null)
            return;

        currentYanWeiSetResultAction = action;
    }

    /// <summary>
    /// 保存数据并返回
    /// </summary>
    public void SaveData()
    {

        Debug.Log("YanWeiManager SaveData");
        // Falls back to 50 when no input field has reported a change; the text is copied without
        // parsing.
        string distance = "50";
        if (cur_inputField != null)
        {

            distance = cur_inputField.text;
        }
        // hess is replaced on every call, while an existing hessPoint is kept and only its
        // distance is overwritten.
        CheckInfo.Instance.hess = new Hess();
        CheckInfo.Instance.hess.left = left;
        CheckInfo.Instance.hess.distance = distance;
        CheckInfo.Instance.hess.right = right;
        if (CheckInfo.Instance.hessPoint == null)
        {
            CheckInfo.Instance.hessPoint = new Hess_Point();
        }

        CheckInfo.Instance.hessPoint.distance = distance;

        BluethParamsOpenScene openSceneParams = new BluethParamsOpenScene(0);
        isBack = true;
        byte[] data = openSceneParams.GenerateBits();
        bLManager.SendCommand(data, () =>
        {
            SceneManager.LoadScene("Splash");
        });
    }


    /// <summary>
    /// 是否允许移动
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public bool CanMove(YanWeiDragController controller)
    {
        // Returns false for a null controller or a name that has no points yet; otherwise returns
        // that set's own CanMove flag.
        if (controller == null || !YanWeiPositions.ContainsKey(controller.ControllerName))
        {
            return false;
        }

        YanWeiTargetPosition targetPosition = YanWeiPositions[controller.ControllerName];
        return targetPosition.CanMove;
    }
}
