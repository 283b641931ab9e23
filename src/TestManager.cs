/*
 * Runs a row-by-row chart test for one eye at a time. SetTestInfo rebuilds the single row item
 * from the arrays and per-row dictionary it is given. The Last and Next buttons send the new row
 * index to the device and rebuild the row in the send callback, and OK chooses which row's values
 * go into the result panel. After the left eye, SaveInfo sends the eye-change command and hands
 * control back to contrast4. After the right eye, it stores both results in CheckInfo and leaves
 * for Splash.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class TestManager : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this field, so GetInstance returns the most recently awakened manager, or
    /// null before any Awake.
    /// </summary>
    private static TestManager _instance = null;

    public static TestManager GetInstance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }
    public List<GameObject> obgList = new List<GameObject>();

    public Contrast4Manager contrast4;

    public Text warring;

    public Transform content;
    public GameObject prefab;

    public Text valueTex;

    public Button lastBtn;
    public Button nextBtn;
    public Button okBtn;

    public int index;//显示行索引index
    public int minIndex;//min从哪里开始检查
    public float[] mins;//显示视力
    public float[] fives;
    public int count;//显示个数

    public Texture texture;

    public GameObject item;

    private Action<int, int> okAction;

    public bool isLeft;//检查右眼是那个眼


    public float leftmin;//小数记录
    public float leftfive;//五分记录

    public float rightmin;
    public float rightfive;

    /// <summary>
    /// Only decides the Next button and logging; OkOnClick does not use it for the result.
    /// </summary>
    private int noSelectCount = -1;
    /// <summary>
    /// Keyed by row index. SetTestInfo reads tempDict[index], and its Count limits Next.
    /// </summary>
    private Dictionary<int, Dictionary<int, OrientationType>> tempDict = new Dictionary<int, Dictionary<int, OrientationType>>();

    private BLManager bLManager;

    public Text finishTxt;

    public GameObject showpanel;

    public Button saveBtn;

    float curDistance;
    /// <summary>
    /// Set by the row item's second callback. Its start value of 0 sends an early OK into the
    /// previous-row branch.
    /// </summary>
    private int resultCount = 0;
    /// <summary>
    /// Kept across rows and eyes so the right-eye text can repeat the left result.
    /// </summary>
    private int leftselect = 0;
    private int rightselect = 0;

    public Text testTex;


    private bool isBack;

    void Start()
    {
    }

    /// <summary>
    /// Builds a superscript sign followed by the superscript digits of the absolute value. For
    /// example, -12 gives "⁻¹²", 3 gives "⁺³" and 0 gives "⁰" with no sign.
    /// </summary>
    public String ReturnUnicode(int number)
    {

        string target = string.Empty;
        string sign = string.Empty;
        if (number > 0)
        {
            //⁺
            sign = "⁺";
        }
        else if (number == 0)
        {
            sign = string.Empty;
        }
        else
        {
            //⁻
            sign = "⁻";
        }


        int abs = Mathf.Abs(number);
        string str = abs.ToString();
        for (int i = 0; i < str.Length; i++)
        {

            switch (str[i])
            {
                case '0':

                    target += "⁰";

                    break;
                case '1':
                    target += "¹";

                    break;
                case '2':
                    target += "²";

                    break;
                case '3':
                    target += "³";

                    break;
                case '4':
                    target += "⁴";

                    break;
                case '5':
                    target += "⁵";

                    break;
                case '6':

                    target += "⁶";

                    break;
                case '7':
                    target += "⁷";

                    break;
                case '8':
                    target += "⁸";

                    break;
                case '9':

                    target += "⁹";

                    break;

            }
        }
        return sign + target;

    }

    /// <summary>
    /// Once Back sets isBack, Update loads Splash after three seconds even if the send callback has
    /// not run.
    /// </summary>
    float backTime = 3;
    void Update()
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
    /// 设置视力显示表
    /// </summary>
    /// <param name="index"></param>
    /// <param name="minIndex"></param>
    /// <param name="mins"></param>
    public void SetTestInfo(BLManager bLManager, float curDistance, bool isLeft, int index, int minIndex, float[] mins, float[] fives, Texture texture, Dictionary<int, Dictionary<int, OrientationType>> tempDict)
    {
        // Destroying the previous item keeps exactly one row on screen.
        showpanel.SetActive(false);
        if (obgList.Count > 0)
        {
            for (int i = 0; i < obgList.Count; i++)
            {
                Destroy(obgList[i]);
            }
            obgList.Clear();
        }

        if (isLeft)
        {
            warring.text = "检查左眼";
        }
        else
        {
            warring.text = "检查右眼";
        }


        this.tempDict = tempDict;
        this.bLManager = bLManager;
        this.curDistance = curDistance;
        this.isLeft = isLeft;

        this.index = index;
        this.minIndex = minIndex;
        this.mins = mins;
        this.fives = fives;
        this.count = tempDict.Count;
        this.texture = texture;
        // Next stays hidden until SelectOnClick reports zero for this row. Last is hidden only on
        // the first row.
        nextBtn.gameObject.SetActive(false);

        if (index == 0)
        {
            lastBtn.gameObject.SetActive(false);
        }
        else
        {
            lastBtn.gameObject.SetActive(true);
        }

        // mins and fives are offset by minIndex: with minIndex 2 and index 0 the label reads row 1
        // and uses mins[2]. Both arrays must be longer than minIndex + index, and tempDict must
        // contain the key index.
        valueTex.text = "第" + (index + 1) + "行 当前检查视力：" + mins[minIndex + index];
        GameObject go = Instantiate(prefab, content);
        Debug.Log("min:" + mins[minIndex + index]);
        Debug.Log("five" + fives[minIndex + index]);
        Debug.Log("_Index" + (fives.Length - this.count));
        Debug.Log("tempDictCount:" + tempDict.Count);
        go.GetComponent<Contrast4ItemL2>().Init(mins[minIndex + index],
                                         fives[minIndex + index],
                                         texture,
                                         tempDict[(index)],
                                         item,
                                         SelectOnClick,
                                         (count) =>
                                         {
                                             resultCount = count;
                                         }
                                         ).Create();
        obgList.Add(go);

    }
    private void RemoveItem()
    {
        for (int i = 0; i < obgList.Count; i++)
        {
            Destroy(obgList[i]);
        }
        obgList.Clear();
    }
    /// <summary>
    /// test item on click 
    /// </summary>
    /// <param name="noSelect"></param>
    public void SelectOnClick(int noSelect)
    {
        noSelectCount = noSelect;
        Debug.Log("noSelectCount:::: " + noSelectCount +" index:: "+ index +" tempDict.Count:: " +tempDict.Count);
        // With 5 rows, a zero on index 3 shows Next, but on index 4 Next stays hidden.
        if (noSelectCount == 0&&index< tempDict.Count-1)
        {
            nextBtn.gameObject.SetActive(true);
        }
        else
        {
            nextBtn.gameObject.SetActive(false);
        }
    }

    public void LastOnClick()
    {
        // Clamped at 0. The row is rebuilt only in the send callback.
        index--;
        if (index <= 0)
        {
            index = 0;
        }
        BluethParamsLiTiImage bluethParamsLiTiImage = new BluethParamsLiTiImage(index, index, index, true);
        Debug.Log(" btnOnClick:" + index);
        byte[] packLiTiImage = bluethParamsLiTiImage.GenerateBits();
        bLManager.SendCommand(packLiTiImage, () => {
            this.SetTestInfo(bLManager, curDistance, isLeft, index, minIndex, mins, fives, texture, tempDict);
            Debug.Log("showlast：" + index);
        });
    }
    public void NextOnClick()
    {
        index++;
        // Clamped at the last row, so with 5 rows, pressing Next on index 4 resends row 4.
        if (index == tempDict.Count)
        {
            index = tempDict.Count - 1;
        }
        BluethParamsLiTiImage bluethParamsLiTiImage = new BluethParamsLiTiImage(index, index, index, true);
        Debug.Log(" btnOnClick:" + index);
        byte[] packLiTiImage = bluethParamsLiTiImage.GenerateBits();
        bLManager.SendCommand(packLiTiImage, () => {
            this.SetTestInfo(bLManager, curDistance, isLeft, index, minIndex, mins, fives, texture, tempDict);
            Debug.Log("shownext：" + index);
        });


    }
    public void OkOnClick()
    {
        Debug.Log("OkOnClick：" + noSelectCount + " index:" + index);
        // With minIndex 2 and index 3, a non-negative resultCount reports mins[4], the previous
        // row, while a negative one reports mins[5]. Position 0 always uses the current row.
        if (resultCount>=0)
        {
            if(minIndex + index - 1 >= 0)
            {
                ShowInfoOnClick(mins[minIndex + index - 1], fives[minIndex + index - 1], resultCount);
            }
            else
            {
                ShowInfoOnClick(mins[minIndex + index], fives[minIndex + index], resultCount);
            }
        }
        else
        {
            ShowInfoOnClick(mins[minIndex + index], fives[minIndex + index], resultCount);
        }
    }

    /// <summary>
    /// The right-eye text reuses the stored left values, so they read as zero unless the left eye
    /// was finished first on this manager.
    /// </summary>
    public void ShowInfoOnClick(float min, float five,int count)
    {
        Debug.Log("视力检查：" + isLeft + " min:" + min + " five:" + five+"  加："+count);
        if (isLeft)
        {
            leftselect = count;
        }
        else
        {
            rightselect = count;
        }

        showpanel.SetActive(true);
        if (isLeft)
        {
            finishTxt.text = "距离：" + curDistance + "\n" + 
                            "五分记录：   左眼：" + five + "\n" +
                            "小数记录：   左眼：" + min + ReturnUnicode(leftselect);
            leftfive = five;
            leftmin = min;
        }
        else
        {
            finishTxt.text = "距离：" + curDistance + "\n" +
                            "五分记录：   左眼：" + leftfive + " 右眼：" + five + "\n" +
                            "小数记录：   左眼：" + leftmin + ReturnUnicode(leftselect) + " 右眼：" + min + ReturnUnicode(rightselect);
            rightmin = min;
            rightfive = five;
        }
    }

    public void SaveInfo()
    {
        if (isLeft)
        {

            BluethParamsChangeEye_CL bluethParamsChangeEye = new BluethParamsChangeEye_CL();
            byte[] packChangeEye = bluethParamsChangeEye.GenerateBits();
            bLManager.SendCommand(packChangeEye, () =>
            {
                showpanel.SetActive(false);
                contrast4.ChangeLeft();
                contrast4.BackMain();
            });
        }
        else
        {
            Contrast4 contrast = new Contrast4();
            // Written with one decimal, so 5 becomes "5.0".
            contrast.valueA = leftfive.ToString("f1");
            contrast.valueB = rightfive.ToString("f1");
            // The decimal value as shown followed by the count as a superscript, so 0.8 with -2
            // gives "0.8⁻²" and 0.25 with -2 gives "0.25⁻²".
            contrast.valueC = leftmin.ToString() + ReturnUnicode(leftselect);
            contrast.valueD = rightmin.ToString()+ ReturnUnicode(rightselect);
            contrast.distance = curDistance.ToString();
            CheckInfo.Instance.contrast4 = contrast;
            Back();
        }
    }

    /// <summary>
    /// Starts the Update timer, then sends the scene command with argument 0 and loads Splash in
    /// its callback.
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
}
