/*
 * Runs a distance-based orientation test. The user picks a symbol type, a distance is sent over
 * the BLManager link, and that distance selects a row of per-line symbol counts from which seeded
 * random lines are built. Most actions send a command first and apply their UI change only in the
 * send callback. Line i uses entry i + (24 − line count) of the mins, fives and angles tables, so
 * shorter tests use the tail of those tables. Clicking a symbol, or a SetLitiImage message with
 * IsFar set, opens the TestManager panel with the shared line data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Contrast4Manager : MonoBehaviour
{
    public BLManager bLManager;

    public GameObject cavobj;

    public GameObject startObj;
    public Text distanceTex;
    public InputField inputField;
    public Text disOffsetTex;
    public InputField disOffsetinput;
    public Text scaOffsetTex;
    public InputField scaOffsetinput;
    public GameObject warringPanle;
    /// <summary>
    /// Distance in cm read from inputField. ChangeDistance uses this field, not its argument, to
    /// choose the test level.
    /// </summary>
    float curDistance;

    public Texture[] textures;
    public GameObject lintItemPrefab;
    public GameObject itemPrefab;
    public Transform content;

    bool isStar;
    public Text starTex;


    public GameObject finishObj;

    public Text info;
    public Text warring;

    public GameObject testObj;

    /// <summary>
    /// The three tables share one indexing scheme, with 24 entries each. They are read at the line
    /// index plus the offset fives.Length minus the line count.
    /// </summary>
    float[] mins = new float[] { 0.01f, 0.012f, 0.015f, 0.02f, 0.025f, 0.03f, 0.04f, 0.05f, 0.06f, 0.08f, 0.1f, 0.12f, 0.15f, 0.2f, 0.25f, 0.3f, 0.4f, 0.5f, 0.6f, 0.8f, 1f, 1.2f, 1.5f, 2f };
    float[] fives = new float[] { 3, 3.1f, 3.2f, 3.3f, 3.4f, 3.5f, 3.6f, 3.7f, 3.8f, 3.9f, 4, 4.1f, 4.2f, 4.3f, 4.4f, 4.5f, 4.6f, 4.7f, 4.8f, 4.9f, 5, 5.1f, 5.2f, 5.3f };
    float[] angles = new float[] { 100f, 79.433f, 63.096f, 50.119f, 39.811f, 31.623f, 25.119f, 19.953f, 15.849f, 12.589f, 10f, 7.943f, 6.31f, 5.012f, 3.981f, 3.162f, 2.512f, 1.995f, 1.585f, 1.259f, 1f, 0.794f, 0.631f, 0.501f };

    Dictionary<int, int> leftDict = new Dictionary<int, int>();
    Dictionary<int, int> rightDict = new Dictionary<int, int>();
    Contrast contrast = new Contrast();

    /// <summary>
    /// Each row lists how many symbols each line holds. The rows have 24, 22, 20, 18, 16 and 14
    /// entries and are chosen by the integer value of curCountType.
    /// </summary>
    List<int[]> dataArr = new List<int[]>();
    /// <summary>
    /// Maps line index to (symbol index to orientation). It is rebuilt by CreateIE and read when
    /// SetLitiImage messages arrive.
    /// </summary>
    Dictionary<int, Dictionary<int, OrientationType>> countDict = new Dictionary<int, Dictionary<int, OrientationType>>();

    CountType curCountType;

    private List<GameObject> tempObj = new List<GameObject>();

    /// <summary>
    /// True selects textures[0] and four random orientations per symbol; false selects textures[1]
    /// and eight.
    /// </summary>
    public bool isE;


    /// <summary>
    /// Starts true; ChangeLeft is the only shown code that changes it.
    /// </summary>
    bool isLeft = true;

    void Start()
    {
        // Uses the BLManager on a scene object named BL when one exists, otherwise a locally
        // constructed one.
        if (GameObject.Find("BL") != null)
        {
            bLManager = GameObject.Find("BL").GetComponent<BLManager>();
        }
        else
        {
            bLManager = new BLManager();
        }

        dataArr.Add(new int[] { 2, 2, 2, 3, 3, 4, 4, 5, 5, 5, 5, 5, 5, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 });
        dataArr.Add(new int[] { 2, 2, 2, 3, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 8, 8, 8, 10, 10, 10 });
        dataArr.Add(new int[] { 2, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 8, 8, 8, 10, 10 });
        dataArr.Add(new int[] { 2, 2, 2, 3, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 8, 8 });
        dataArr.Add(new int[] { 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 8, 8 });
        dataArr.Add(new int[] { 2, 2, 2, 3, 3, 4, 5, 6, 7, 7, 8, 8, 8, 8 });

        // The subscription is removed in OnDisable, so a disabled manager stops reacting to
        // messages.
        MessageHandler.Instance.OnMsg += Contrast4Active;
    }

    private void OnDisable()
    {
        MessageHandler.Instance.OnMsg -= Contrast4Active;
    }

    public void Contrast4Active(BluethParams p)
    {
        switch (p.Type)
        {
            case Command.SetLitiImage:
                BluethParamsLiTiImage temp = (BluethParamsLiTiImage)p;
                Debug.Log("收到changeOne:" + temp.ImageId);

                // This is the same offset CreateLine uses, so the received image index lines up
                // with the table entries of the built lines.
                var count = fives.Length - countDict.Count;

                if (temp.IsFar)
                {
                    TestOnCLick(isLeft, temp.ImageId, count, isE?textures[0]:textures[1], countDict);
                }
                else
                {
                    testObj.SetActive(false);
                }
                break;
            default:
                break;
        }
    }

    public void InitDistance()
    {
        inputField.text = "500";
        disOffsetinput.text = "10";
        scaOffsetinput.text = "4";
        curDistance = float.Parse(inputField.text);
        // Starts the chain that runs the distance send, then ChangeDistance, then Init, then
        // CreateIE.
        SliderOnClick(curDistance);
    }

    public void ChangeLeft()
    {
        isLeft = false;
    }


    public void Init(CountType countType)
    {
        curCountType = countType;

        // The integer overload of Range excludes its upper bound, so the seed falls between 1 and
        // 89.
        int rendSeed = UnityEngine.Random.Range(1, 90);

        BluethParamsChangeImage changeImage = new BluethParamsChangeImage(rendSeed);
        byte[] bits = changeImage.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            // Lines are built only after the seed command has been sent.
            StartCoroutine(CreateIE(rendSeed));
        });
    }

    IEnumerator CreateIE(int rendSeed)
    {
        countDict = CreateData(rendSeed);
        yield return new WaitForSeconds(1);
        CreateLine(countDict);
        yield return new WaitForSeconds(1);
        RefShowList();

    }

    public void Back()
    {
        // Update counts down from this flag and loads Splash after three seconds, even if the send
        // callback never runs.
        isBack = true;

        BluethParamsOpenScene bluethParamsOpenScene = new BluethParamsOpenScene(0);
        byte[] bits = bluethParamsOpenScene.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            SceneManager.LoadScene("Splash");
        });
    }

    public List<int[]> CreateRandom(int seed)
    {
        // Reseeding makes the six rows of nine values (each 0 to 2) repeat for the same seed. It
        // also replaces Unity's shared random state.
        UnityEngine.Random.InitState(seed);

        List<int[]> allList = new List<int[]>();

        for (int i = 0; i < 6; i++)
        {
            int[] temp = new int[9];
            for (int j = 0; j < 9; j++)
            {
                int ran = UnityEngine.Random.Range(0, 3);
                temp[j] = ran;
            }
            allList.Add(temp);
        }
        return allList;
    }


    public void RefBtn()
    {
        curDistance = float.Parse(inputField.text);
        SliderOnClick(curDistance);
    }

    public void SliderOnClick(float value)
    {
        Debug.Log("slider:" + value);
        BluethParamsDistance bluethParamsDistance = new BluethParamsDistance((int)value);
        byte[] bits = bluethParamsDistance.GenerateBits();
        // ChangeDistance, and with it a full rebuild, runs only after the distance command has
        // been sent.
        bLManager.SendCommand(bits, () =>
        {
            ChangeDistance(value);
        });

    }

    public void CheckNumber()
    {
        // This only shows the warning panel; the entered value is still used by later actions.
        if (float.Parse(inputField.text) < 25 || float.Parse(inputField.text) > 500)
        {
            warringPanle.SetActive(true);
        }
    }

    public void SendDisOffset()
    {
        // Empty input sends nothing. Non-numeric text makes float.Parse throw.
        if (disOffsetinput.text == null || disOffsetinput.text == string.Empty)
        {
            return;
        }
        float size = float.Parse(disOffsetinput.text);

        // The offset travels in the z component of a sync-point command.
        Vector3 v3 = new Vector3(0, 0, size);

        BluethParamsSyncPoint bluethParamsSyncPoint = new BluethParamsSyncPoint(v3);
        byte[] bits = bluethParamsSyncPoint.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            Debug.Log("偏移量：" + size);
        });
    }

    public void SendScaOffset()
    {

        if (scaOffsetinput.text == null || scaOffsetinput.text == string.Empty)
        {
            return;
        }

        float size = 0;
        // Zero or negative input is sent as 0 on all three axes; an input of 4 becomes (4, 4, 4).
        if (float.Parse(scaOffsetinput.text) > 0)
        {
            size = float.Parse(scaOffsetinput.text);
        }
        Vector3 v3 = new Vector3(size, size, size);

        BluethParamsSyncRotate bluethParamsSyncRotate = new BluethParamsSyncRotate(v3);
        byte[] bits = bluethParamsSyncRotate.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            Debug.Log("缩放值：" + size);
        });

    }



    public void BackMain()
    {
        BluethParamsLiTiImage temp = new BluethParamsLiTiImage(0, 0, 0, false);
        byte[] bits = temp.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            testObj.SetActive(false);
        });
    }
    public void ChangeDistance(float distance)
    {
        distanceTex.text = "距离：" + distance + " cm";
        // The level comes from curDistance, which RefBtn and InitDistance set before calling
        // SliderOnClick. The label shows the argument instead.
        var temp = ReturnCount(curDistance);

        Init(temp);
    }

    public CountType ReturnCount(float dis)
    {
        // Bands are checked from the top down. 450 gives Dis4T5, 150 gives Dis1, and anything
        // under 50, including values under 25, gives Dis0_25.
        if (dis >= 400)
        {
            return CountType.Dis4T5;
        }
        if (dis >= 300)
        {
            return CountType.Dis3;
        }
        if (dis >= 200)
        {
            return CountType.Dis2;
        }
        if (dis >= 100)
        {
            return CountType.Dis1;
        }
        if (dis >= 50)
        {
            return CountType.Dis0_5;
        }
        if (dis >= 25)
        {
            return CountType.Dis0_25;
        }
        else
        {
            return CountType.Dis0_25;
        }
    }

    public Dictionary<int, Dictionary<int, OrientationType>> CreateData(int seed)
    {
        Dictionary<int, Dictionary<int, OrientationType>> tempDict = new Dictionary<int, Dictionary<int, OrientationType>>();

        // Seeding from both the seed and the row length makes GetLineData's draws repeat for the
        // same seed and distance band.
        SetRange(seed, dataArr[(int)curCountType].Length);

        for (int i = 0; i < dataArr[(int)curCountType].Length; i++)
        {
            tempDict.Add(i, GetLineData(dataArr[(int)curCountType][i]));
        }
        return tempDict;
    }

    public Dictionary<int, OrientationType> GetLineData(int dataCount)
    {
        Dictionary<int, OrientationType> temp = new Dictionary<int, OrientationType>();
        for (int i = 0; i < dataCount; i++)
        {
            if (isE)
            {
                // The draw is cast straight to OrientationType. This branch uses the enum's first
                // four values; the other branch uses the first eight.
                var ran = (OrientationType)UnityEngine.Random.Range(0, 4);
                temp.Add(i, ran);
            }
            else
            {
                var ran = (OrientationType)UnityEngine.Random.Range(0, 8);
                temp.Add(i, ran);
            }
        }
        return temp;
    }

    public void SetRange(int seed, int lenght)
    {
        // Adds ten times the first fives entry this row uses. A 24-line row uses fives[0] = 3 and
        // adds 30; a 14-line row uses fives[10] = 4 and adds 40.
        int seedTemp = (int)(fives[fives.Length - lenght] * 10);
        UnityEngine.Random.InitState(seed + seedTemp);
    }

    public void CreateLine(Dictionary<int, Dictionary<int, OrientationType>> temp)
    {
        int index = fives.Length - temp.Count;
        DesObj();
        for (int i = 0; i < temp.Count; i++)
        {
            GameObject go = Instantiate(lintItemPrefab, content);
            go.GetComponent<Contrast4ItemL>().Init(bLManager, i, mins[i + index], fives[i + index], temp[i].Count, GetSize(i + index, (int)curDistance), isE?textures[0]:textures[1], temp[i], itemPrefab, (_index) =>
            {
                Debug.Log("_index:" + _index);
                // The clicked symbol index is passed to TestOnCLick together with this build's
                // offset and the same line data.
                TestOnCLick(isLeft, _index, index, isE ? textures[0] : textures[1], temp);
            }).Create();
            // Tracked so that DesObj can destroy these rows on the next build.
            tempObj.Add(go);
        }
    }


    public void TestOnCLick(bool isleft, int index, int maxIndex, Texture texture, Dictionary<int, Dictionary<int, OrientationType>> tempDict)
    {
        testObj.SetActive(true);
        testObj.GetComponent<TestManager>().SetTestInfo(bLManager, curDistance, isleft, index, maxIndex, mins, fives, texture, tempDict);
    }

    public float GetSize(int index, int dis)
    {

        // The result depends only on the table index. Index 20 has angle 1, giving 200 × 1 ×
        // 0.00290888 = 0.581776, which becomes 4.072432 after the factor of 7.
        float temp = 200 * angles[index] * 0.00290888f;

        return temp * 7;
    }

    public void RefShowList()
    {
        // Disabling and then enabling the canvas object runs OnDisable and OnEnable again on
        // everything beneath it.
        cavobj.SetActive(false);
        cavobj.SetActive(true);
    }

    public void DesObj()
    {
        for (int i = 0; i < tempObj.Count; i++)
        {
            Destroy(tempObj[i]);
        }
        tempObj.Clear();
    }


    public void ChangeStar()
    {
        // isStar flips only inside the send callback, so the label and the mode flag change
        // together after the command is sent.
        if (isStar)
        {
            BluethParamsAdd bluethParamsAdd = new BluethParamsAdd();
            bLManager.SendCommand(bluethParamsAdd.GenerateBits(), () =>
            {
                starTex.text = "当前方式二，点击切换方式一";
                isStar = !isStar;
            });
        }
        else
        {
            BluethParamsReduce bluethParamsReduce = new BluethParamsReduce();
            bLManager.SendCommand(bluethParamsReduce.GenerateBits(), () =>
            {
                starTex.text = "当前方式一，点击切换方式二";
                isStar = !isStar;
            });
        }
    }



    public void ChooseType(bool ise)
    {
        // OK marks the four-orientation type and Cancel the other. Either way, the start panel
        // closes and InitDistance is invoked by name one second later.
        if (ise)
        {
            BluethParamsOK OK = new BluethParamsOK();
            bLManager.SendCommand(OK.GenerateBits(), () =>
            {
                startObj.SetActive(false);
                isE = ise;
                Invoke("InitDistance", 1f);
            });
        }
        else
        {
            BluethParamsCancel bluethParamsCancel = new BluethParamsCancel();
            bLManager.SendCommand(bluethParamsCancel.GenerateBits(), () =>
            {
                startObj.SetActive(false);
                isE = ise;
                Invoke("InitDistance", 1f);
            });
        }
    }

    bool isBack;
    float backTime = 3;
    void Update()
    {
        if (isBack)
        {
            // backTime is never reset, so once the countdown starts the scene load follows.
            backTime -= Time.deltaTime;
            if (backTime <= 0)
            {
                SceneManager.LoadScene("Splash");
            }
        }
    }
}
