/*
 * Runs a screen that positions a left and a right canvas at a viewing distance and lets the user
 * shift one of them a step at a time, sending each change to the device through the BLManager.
 * Start sizes the canvases, fills the dropdown and applies the default distance. Buttons, long
 * presses and incoming device messages then move the selected canvas and keep step counters in
 * offsetX and offsetY. ShowInfo turns those counters into angles for display, and UpInfo stores
 * them in CheckInfo before Back returns to the Splash scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SameManager : MonoBehaviour
{


    /// <summary>
    /// Taken from the scene object named BL when it exists, otherwise created here. Every command
    /// in this class goes through it, and its callbacks do the on-screen work.
    /// </summary>
    public BLManager bLManager;

    public Canvas leftCanves;
    public Canvas rightCanves;
    public Toggle toggle_noLaoHu;
    public Toggle toggle_noLongZi;

    public Button button_left;
    public Button button_top;
    public Button button_down;
    public Button button_right;

    public Dropdown dropdown;
    public InputField inputField;
    public GameObject warring;
    //距离偏差
    float offsetX;

    /// <summary>
    /// offsetX and offsetY count steps, not units. Left and OK add one to offsetX and move the
    /// canvas toward negative x. Down and Next add one to offsetY and move it toward negative y.
    /// ChangeDistance resets both to zero.
    /// </summary>
    float offsetY;


    /// <summary>
    /// ShowInfo computes these angles. UpInfo reads these saved values rather than the counters, so
    /// it reports whatever ShowInfo last computed, which is zero before the first call.
    /// </summary>
    float offsetX_value;

    float offsetY_value;

    public GameObject infoPanle;

    public Text infoTex;

    private List<string> temoNames=new List<string>();
    /// <summary>
    /// Canvas units moved per step, set in ChangeDistance. Until then each step moves one unit.
    /// </summary>
    float offset = 1;

    /// <summary>
    /// True moves the right canvas and false moves the left one. The CheckMove callbacks set it,
    /// and every move method reads it.
    /// </summary>
    bool ismoveLaohu=true;
    void Start()
    {
        //初始化蓝牙
        if (GameObject.Find("BL") != null)
        {
            bLManager = GameObject.Find("BL").GetComponent<BLManager>();
        }
        else
        {
            bLManager = new BLManager();
        }

        //获取图片像素大小尺寸大小
        imagePixel = Tools.GetPixelByDistanceAndAngle(50, 8);
        // Both sizes are computed once, for 50 and 8, so the canvas size and step length stay the
        // same whatever distance is entered later.
        imageSize = Tools.GetImageSizeByDistanceAndAngle(50, 8);

        //初始化数据

        temoNames.Add("狮子");
        temoNames.Add("笼子");

        // UpdateDropDownItem reads the first name for the caption, so the list must be filled
        // before this call.
        UpdateDropDownItem(temoNames);

        inputField.text = "33";
        curDistance = float.Parse(inputField.text);
        // Sends 33 as the distance; the canvases are placed at z = 33 only when the send callback
        // runs.
        SliderOnClick(curDistance);
    }
    public float ping = 1f;
    /// <summary>
    /// Keeps growing while no button is held. The first move of a new long press therefore happens
    /// on the next frame if more than ping seconds have passed since the last move.
    /// </summary>
    float lastTime = 0;
    bool isButton = false;
    /// <summary>
    /// Update maps 0 to up, 1 to down, 2 to left and 3 to right; any other value moves nothing.
    /// </summary>
    int btnItem;

    float imageSize;//  sdpi:2.9,50cm,8度

    float imagePixel;

    float curDistance;
    private bool isBack;

    public Text distanceTex;

    /// <summary>
    /// Counted down by Update once Back sets isBack. At zero, Update loads Splash itself, so the
    /// scene change does not depend only on the send callback.
    /// </summary>
    float backTime = 3;
    void Update()
    {
        lastTime += Time.deltaTime;
        if (isButton && lastTime > ping)
        {
            switch (btnItem)
            {
                case 0:
                    Up();
                    break;
                case 1:
                    Down();
                    break;
                case 2:
                    Left();
                    break;
                case 3:
                    Right();
                    break;
                default:
                    break;
            }

            lastTime = 0;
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

    #region Action -- Button Click

    /// <summary>
    /// Up sets this flag true on press, unlike the other three pairs. Up_grow therefore sees it
    /// before its first yield and calls Up at once, inside Up_OnClickDown.
    /// </summary>
    bool Up_isUp = false;
    void Up_OnClickDown(GameObject go)
    {
        Up_isUp = true;
        StartCoroutine(Up_grow());
    }

    void Up_OnClickUp(GameObject go)
    {
        Up_isUp = false;
    }

    IEnumerator Up_grow()
    {
        while (true)
        {
            if (Up_isUp)
            {
                Up();
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Cleared on press and set on release. Down_grow polls it every 0.5 s and calls Down once, up
    /// to half a second after release. A coroutine from an earlier press that is still waiting also
    /// acts on the next release.
    /// </summary>
    bool Down_isUp = false;
    void Down_OnClickDown(GameObject go)
    {
        Down_isUp = false;
        StartCoroutine(Down_grow());
    }

    void Down_OnClickUp(GameObject go)
    {
        Down_isUp = true;
    }

    IEnumerator Down_grow()
    {
        while (true)
        {
            if (Down_isUp)
            {
                Down();
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Same press-and-release polling as Down_isUp, ending in one Left call.
    /// </summary>
    bool Left_isUp = false;
    void Left_OnClickDown(GameObject go)
    {
        Left_isUp = false;
        StartCoroutine(Left_grow());
    }

    void Left_OnClickUp(GameObject go)
    {
        Left_isUp = true;
    }

    IEnumerator Left_grow()
    {
        while (true)
        {
            if (Left_isUp)
            {
                Left();
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Same press-and-release polling as Down_isUp, ending in one Right call.
    /// </summary>
    bool Right_isUp = false;
    void Right_OnClickDown(GameObject go)
    {
        Right_isUp = false;
        StartCoroutine(Right_grow());
    }


    void Right_OnClickUp(GameObject go)
    {
        Right_isUp = true;
    }

    IEnumerator Right_grow()
    {
        while (true)
        {
            if (Right_isUp)
            {
                Right();
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }


    /// <summary>
    /// 绑定长按事件
    /// </summary>
    /// <param name="item"></param>
    public void LongPressDown(int item)
    {
        // This only arms the repeat; the moves happen in Update while isButton stays set.
        btnItem = item;
        isButton = true;

    }

    public void LongPressUp(int item)
    {
        btnItem = item;
        isButton = false;
    }
    #endregion
    /// <summary>
    /// Replaces all options with one per name, in order, then shows the first name as the caption.
    /// An empty list throws on showNames[0].
    /// </summary>
    private void UpdateDropDownItem(List<string> showNames)
    {

        dropdown.options.Clear();

        for (int i = 0; i < showNames.Count; i++)
        {
            Dropdown.OptionData item = new Dropdown.OptionData();
            item.text = showNames[i];
            dropdown.options.Add(item);

        }
        dropdown.captionText.text = showNames[0];
    }

    /// <summary>
    /// Sends the packet for the chosen entry. Once the send completes, it picks which canvas moves
    /// and calls RefBtn, which re-applies the distance and so resets both canvases and the step
    /// counters. Values other than 0 and 1 send nothing.
    /// </summary>
    public void CheckMove()
    {
        switch (dropdown.value)
        {
            case 0:
                    BluethParamsChangeEye_CL bluethParamsChangeEye = new BluethParamsChangeEye_CL();
                    byte[] packChangeEye = bluethParamsChangeEye.GenerateBits();
                    bLManager.SendCommand(packChangeEye, () => {
                     ismoveLaohu = true;
                     RefBtn();
                    });
                break;
            case 1:
                BluethParamsNotSee_CL bluethParamsNotChange = new BluethParamsNotSee_CL();
                byte[] packNotChange = bluethParamsNotChange.GenerateBits();
                    bLManager.SendCommand(packNotChange, () => {
                     ismoveLaohu = false;
                     RefBtn();
                });

                break;
            default:
                break;
        }
    }

    public void RefBtn()
    {
        // float.Parse throws on non-numeric text, and the value is not range-checked here.
        curDistance = float.Parse(inputField.text);
        SliderOnClick(curDistance);
    }

    public void SliderOnClick(float value)
    {
        Debug.Log("slider:" + value);
        // The packet gets the distance cast to int, so 33.7 sends 33 while ChangeDistance still
        // receives 33.7.
        BluethParamsChangeImage bluethParamsChangeImage = new BluethParamsChangeImage((int)value);
        //2.修改分立图片距离
        byte[] packChangeImage = bluethParamsChangeImage.GenerateBits();
        bLManager.SendCommand(packChangeImage, () =>
        {
            ChangeDistance(value);
        });
        
    }

    public void CheckNumber()
    {

        // Only turns the warning on; nothing here hides it again. For example, 600 or -1 shows it,
        // while 0 and 500 do not.
        if (float.Parse(inputField.text) < 0||float.Parse(inputField.text)>500)
        {
            warring.SetActive(true);
        }

    }

    public void ChangeDistance(float distance)
    {
        distanceTex.text = "距离：" + distance + " cm";



        // Units per step. For example, an imageSize of 10 and an imagePixel of 200 give steps of
        // 0.05.
        offset = imageSize / imagePixel;
        offsetX = 0;
        offsetY = 0;

        // Assigning the whole localPosition drops any x or y shift from earlier moves, which is
        // why the counters above are reset together with it.
        leftCanves.transform.localPosition = new Vector3(0, 0, distance);
        rightCanves.transform.localPosition = new Vector3(0, 0, distance);

        leftCanves.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(imageSize, imageSize);
        rightCanves.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(imageSize, imageSize);

    }
    public void Left()
    {
        // The counter changes at once, but the canvas moves only in the send callback.
        offsetX++;
        BluethParamsOK bluethParamsOK = new BluethParamsOK();

        //6.分立图片左移
        byte[] packOk = bluethParamsOK.GenerateBits();

        bLManager.SendCommand(packOk, () =>
        {
        if (ismoveLaohu)
        {
            rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x - offset, rightCanves.transform.localPosition.y, rightCanves.transform.localPosition.z);
        }
        else
        {
            leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x - offset, leftCanves.transform.localPosition.y, leftCanves.transform.localPosition.z);
        }
        });
    }

    public void Right()
    {
        // Mirror of Left: offsetX drops by one, and the callback moves the canvas by +offset on x.
        offsetX--;
        BluethParamsCancel bluethParamsCancel = new BluethParamsCancel();
        //7.分立图片右移
        byte[] packCancel = bluethParamsCancel.GenerateBits();

        bLManager.SendCommand(packCancel, () =>
        {
        if (ismoveLaohu)
        {
            rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x + offset, rightCanves.transform.localPosition.y, rightCanves.transform.localPosition.z);
        }
        else
        {
            leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x + offset, leftCanves.transform.localPosition.y, leftCanves.transform.localPosition.z);
        }
        });
    }

    public void Up()
    {
        // offsetY drops while the canvas moves up, so a positive offsetY means the canvas sits
        // below its start.
        offsetY--;
        BluethParamsLast bluethParamsLast = new BluethParamsLast();
        //2.上移分立图片
        byte[] packLast = bluethParamsLast.GenerateBits();

        bLManager.SendCommand(packLast, () =>
        {
        if (ismoveLaohu)
        {
            rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x, rightCanves.transform.localPosition.y + offset, rightCanves.transform.localPosition.z);
        }
        else
        {
            leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x, leftCanves.transform.localPosition.y + offset, leftCanves.transform.localPosition.z);
        }
        });
    }

    public void Down()
    {
        offsetY++;
        BluethParamsNext bluethParamsNext = new BluethParamsNext();
        //4.下移分立图片
        byte[] packNext = bluethParamsNext.GenerateBits();

        bLManager.SendCommand(packNext, () =>
        {
        if (ismoveLaohu)
        {
            rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x, rightCanves.transform.localPosition.y - offset, rightCanves.transform.localPosition.z);
        }
        else
        {
            leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x, leftCanves.transform.localPosition.y - offset, leftCanves.transform.localPosition.z);
        }
        });
    }

    /// <summary>
    /// OnDisable removes the same handler, so device messages reach this manager only while it is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        MessageHandler.Instance.OnMsg += MoveCanves;
    }

    private void OnDisable()
    {
        MessageHandler.Instance.OnMsg -= MoveCanves;

    }
    /// <summary>
    /// Next, Last, OK and Cancel apply the same counter and canvas changes as Down, Up, Left and
    /// Right, but they move the canvas immediately and send no command. Other types are ignored.
    /// </summary>
    public void MoveCanves(BluethParams p)
    {

        switch (p.Type)
        {
            case Command.Next:
                offsetY++;
                if (ismoveLaohu)
                {
                    rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x, rightCanves.transform.localPosition.y - offset, rightCanves.transform.localPosition.z);
                }
                else
                {
                    leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x, leftCanves.transform.localPosition.y - offset, leftCanves.transform.localPosition.z);
                }

                break;
            case Command.Last:
                offsetY--;
                if (ismoveLaohu)
                {
                    rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x, rightCanves.transform.localPosition.y + offset, rightCanves.transform.localPosition.z);
                }
                else
                {
                    leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x, leftCanves.transform.localPosition.y + offset, leftCanves.transform.localPosition.z);
                }
                break;
            case Command.OK:
                offsetX++;
                if (ismoveLaohu)
                {
                    rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x - offset, rightCanves.transform.localPosition.y, rightCanves.transform.localPosition.z);
                }
                else
                {
                    leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x - offset, leftCanves.transform.localPosition.y, leftCanves.transform.localPosition.z);
                }
                break;
            case Command.Cancel:
                offsetX--;
                if (ismoveLaohu)
                {
                    rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x + offset, rightCanves.transform.localPosition.y, rightCanves.transform.localPosition.z);
                }
                else
                {
                    leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x + offset, leftCanves.transform.localPosition.y, leftCanves.transform.localPosition.z);
                }
                break;
                default:
                break ;
        }


       

    }

    /// <summary>
    /// Sets isBack first so the timer in Update also reaches Splash. It then sends the scene
    /// command with argument 0 and loads Splash in its callback.
    /// </summary>
    public void Back()
    {
        isBack = true;

        BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(0);

        //切换主菜单
        byte[] packOpenScene = bluethParamsOpenScene.GenerateBits();
        bLManager.SendCommand(packOpenScene, () =>
        {
            SceneManager.LoadScene("Splash");
        });
    }

    public void ShowInfo()
    {
        infoTex.text = string.Empty;
        if (toggle_noLongZi.isOn)
        {
            infoTex.text += "左眼被抑制\n";
        }
        if (toggle_noLaoHu.isOn)
        {
            infoTex.text += "右眼被抑制\n";
        }

        // Converts step counts at the current distance into degrees. The second figure on each
        // line is the angle times 1.75, so 2.00° is shown as 3.50△.
        offsetX_value = Tools.GetAngleByDistanceAndPixel(curDistance, offsetX);
        offsetY_value = Tools.GetAngleByDistanceAndPixel(curDistance, offsetY);
        infoTex.text += "水平偏差：" + offsetX_value.ToString("f2") + "°(" + (offsetX_value * 1.75f).ToString("f2") + "△)\n";
        infoTex.text += "垂直偏差：" + offsetY_value.ToString("f2") + "°(" + (offsetY_value * 1.75f).ToString("f2") + "△)";
        infoPanle.SetActive(true);
    }

    public void UpInfo()
    {
        // The toggles are read live, but the angles come from the last ShowInfo call.
        Same same = new Same();
        same.valueB = toggle_noLongZi.isOn;
        same.valueC = toggle_noLaoHu.isOn;
        same.valueD = offsetX_value.ToString("f2");
        same.valueE = (offsetX_value * 1.75f).ToString("f2");
        same.valueF = offsetY_value.ToString("f2");
        same.valueG = (offsetY_value * 1.75f).ToString("f2");
        same.distance = curDistance.ToString();
        CheckInfo.Instance.same = same;
        Back();
    }
}
