/*
 * Shows one button per day of a chosen month and keeps that year and month for the steppers and
 * for ReturnDate. Create rebuilds the title and buttons from the stored year and month, wiring
 * each button to dataManager.YesBtn; the steppers shift the month through ChangeMonth, which calls
 * Create again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 日期选择：显示一个月的日期按键，可切换月份和年份
/// </summary>
public class Calendar : MonoBehaviour
{
    public DataManager dataManager;
    //显示年月
    public Text yearMonthTex;
    //日期按键的父物体
    public Transform dayContent;
    //日期按键预制体，带 DayButton
    public GameObject dayButtonPrefab;

    private int year;
    private int month;
    private bool isCreate = false;
    private List<GameObject> dayObjList = new List<GameObject>();

    void OnEnable()
    {
        // 第一次打开显示当前月份，之后保留上次的月份
        if (!isCreate)
        {
            isCreate = true;
            year = DateTime.Now.Year;
            month = DateTime.Now.Month;
            Create();
        }
    }

    /// <summary>
    /// 生成当前月份的日期按键
    /// </summary>
    public void Create()
    {
        // Old buttons are destroyed before new ones are added; Destroy takes effect at the end of
        // the frame.
        for (int i = 0; i < dayObjList.Count; i++)
        {
            Destroy(dayObjList[i]);
        }
        dayObjList.Clear();

        yearMonthTex.text = year + "年" + month + "月";
        int days = DateTime.DaysInMonth(year, month);
        for (int i = 1; i <= days; i++)
        {
            GameObject go = Instantiate(dayButtonPrefab, dayContent);
            go.name = "Day" + i;
            // DayButton.Create returns itself, so the component is fetched and numbered in one
            // step.
            DayButton dayButton = go.GetComponent<DayButton>().Create(i);
            //点击日期即选中
            dayButton.button.onClick.AddListener(dataManager.YesBtn);
            dayObjList.Add(go);
        }
    }

    /// <summary>
    /// 返回当前月份中某一天的日期
    /// </summary>
    /// <param name="dayNumber">几号</param>
    /// <returns>yyyy-MM-dd</returns>
    public string ReturnDate(int dayNumber)
    {
        // dayNumber must lie within the current month, otherwise the DateTime constructor throws.
        DateTime date = new DateTime(year, month, dayNumber);
        Debug.Log("选择日期：" + date.ToString("yyyy-MM-dd"));
        return date.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// 上一月
    /// </summary>
    public void LastMonth()
    {
        ChangeMonth(-1);
    }

    /// <summary>
    /// 下一月
    /// </summary>
    public void NextMonth()
    {
        ChangeMonth(1);
    }

    /// <summary>
    /// 上一年
    /// </summary>
    public void LastYear()
    {
        ChangeMonth(-12);
    }

    /// <summary>
    /// 下一年
    /// </summary>
    public void NextYear()
    {
        ChangeMonth(12);
    }

    private void ChangeMonth(int count)
    {
        // Stepping from day 1 keeps AddMonths from clamping a day; example: year 2024, month 1
        // with -1 gives 2023 and 12, and with 12 gives 2025 and 1.
        DateTime date = new DateTime(year, month, 1).AddMonths(count);
        year = date.Year;
        month = date.Month;
        Create();
    }
}
