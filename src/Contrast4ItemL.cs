/*
 * Draws one row of an eye chart from values given to Init and tells the headset which row is
 * chosen. Init stores the row index, labels, optotype count, size, texture, direction map, prefab
 * and callback; Create then builds the optotypes, and LineOnClick sends a SetLitiImage packet
 * through BLManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视力表中的一行：按该行的方向数据排列视标，点击该行后通知设备显示这一行
/// </summary>
public class Contrast4ItemL : MonoBehaviour
{
    GameObject item;
    //视标的父物体
    public Transform content;
    //小数记录
    public Text minTex;
    //五分记录
    public Text fiveTex;
    //选中该行的按键
    public Button lineBtn;

    BLManager bLManager;
    int index;
    float minNumber, fiveNumber;
    int count;
    float size;
    Texture texture;
    Dictionary<int, OrientationType> tempDict = new Dictionary<int, OrientationType>();
    public List<GameObject> itemOnjList = new List<GameObject>();

    Action<int> active;

    /// <summary>
    /// 设置该行数据，返回自身以便接着 Create
    /// </summary>
    public Contrast4ItemL Init(BLManager bLManager, int index, float min, float five, int count, float size, Texture texture, Dictionary<int, OrientationType> tempDict, GameObject prefab, Action<int> btnAction)
    {
        this.bLManager = bLManager;
        this.index = index;
        minNumber = min;
        fiveNumber = five;
        this.count = count;
        this.size = size;
        this.texture = texture;
        this.tempDict = tempDict;
        item = prefab;
        active = btnAction;
        gameObject.name = "Line" + index;

        // Removing before adding keeps repeated Init calls from attaching LineOnClick more than
        // once.
        lineBtn.onClick.RemoveListener(LineOnClick);
        lineBtn.onClick.AddListener(LineOnClick);
        return this;
    }

    public void Create()
    {
        RemoveObj();
        minTex.text = minNumber.ToString();
        // Five-point value shown with one decimal, e.g. 4.8 as "4.8" and 5 as "5.0".
        fiveTex.text = fiveNumber.ToString("f1");
        // 每个视标按该行的大小和方向设置
        for (int i = 0; i < count; i++)
        {
            GameObject childObj = Instantiate(item, content);
            // tempDict needs a key for every position from 0 to count - 1, or the lookup throws.
            childObj.GetComponent<Contrast4ItemE>().SetImage(texture, size, tempDict[i]);
            itemOnjList.Add(childObj);
        }
    }

    public void RemoveObj()
    {
        for (int i = 0; i < itemOnjList.Count; i++)
        {
            Destroy(itemOnjList[i]);
        }
        itemOnjList.Clear();
    }

    /// <summary>
    /// 选中该行：通知设备显示该行，发送后回调
    /// </summary>
    public void LineOnClick()
    {
        Debug.Log("选中第" + (index + 1) + "行 视力：" + minNumber);
        // The row index fills the left, right and row ids and the far flag is set, giving a
        // 22-byte packet.
        BluethParamsLiTiImage bluethParamsLiTiImage = new BluethParamsLiTiImage(index, index, index, true);
        byte[] bits = bluethParamsLiTiImage.GenerateBits();
        bLManager.SendCommand(bits, () =>
        {
            if (active != null)
            {
                active.Invoke(index);
            }
        });
    }
}
