using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 日历中的一天，点击后由 DataManager.YesBtn 读取它的日期
/// </summary>
public class DayButton : MonoBehaviour
{
    public Button button;
    public Text dayTex;

    //几号
    private int number;

    /// <summary>
    /// 设置日期数字
    /// </summary>
    /// <param name="number"></param>
    public DayButton Create(int number)
    {
        this.number = number;
        dayTex.text = number.ToString();
        return this;
    }

    /// <summary>
    /// 当前是几号
    /// </summary>
    /// <returns></returns>
    public int CurrentNumber()
    {
        return number;
    }
}
