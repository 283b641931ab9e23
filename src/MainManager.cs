/*
 * Drives the main UI as one active panel at a time, indexed by PanelType into panels and titles,
 * and keeps a back stack of previously shown panels. ShowPanel updates that stack before
 * switching, and BackOnClick pops it. The check panel has its own back path: CheckManager submits
 * its report and closes the device link before the user list is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 功能：
/// 管理主界面各面板的切换、标题和返回
/// </summary>
public class MainManager : MonoBehaviour
{
    public Dialog dialog;
    public DataManager dataManager;
    public Loading loading;
    //标题
    public Text title;

    /// <summary>
    /// 各面板，按 PanelType 的顺序放置
    /// </summary>
    public GameObject[] panels;

    /// <summary>
    /// 各面板的标题，按 PanelType 的顺序
    /// </summary>
    private string[] titles = new string[] { "登录", "用户列表", "添加用户", "检查记录", "检查", "管理", "账户信息", "修改密码", "检查次数" };

    //当前面板
    private PanelType curPanel;
    /// <summary>
    /// Keeps curPanel's default value, Login, from being treated as a shown panel before the first
    /// ShowPanel call.
    /// </summary>
    private bool hasPanel = false;
    //打开过的面板，返回时按顺序退回
    private List<PanelType> history = new List<PanelType>();

    void Start()
    {
        ShowPanel(PanelType.Login);
    }

    /// <summary>
    /// 显示面板，隐藏其他面板
    /// </summary>
    /// <param name="panelType"></param>
    /// <returns>该面板</returns>
    public GameObject ShowPanel(PanelType panelType)
    {
        // 已在历史中的面板视为退回到它，历史不重复
        int index = history.IndexOf(panelType);
        // Showing a panel already in history truncates history at it. With history [Login,
        // UserInfo] while on CheckManager, ShowPanel(UserInfo) leaves [Login], and CheckManager is
        // not pushed.
        if (index >= 0)
        {
            history.RemoveRange(index, history.Count - index);
        }
        else if (hasPanel && curPanel != panelType)
        {
            history.Add(curPanel);
        }
        return OpenPanel(panelType);
    }

    private GameObject OpenPanel(PanelType panelType)
    {
        curPanel = panelType;
        hasPanel = true;
        // panels and titles must hold at least as many entries as PanelType has values, in the
        // same order.
        for (int i = 0; i < panels.Length; i++)
        {
            if (i != (int)panelType)
            {
                panels[i].SetActive(false);
            }
        }
        GameObject panel = panels[(int)panelType];
        panel.SetActive(true);
        title.text = titles[(int)panelType];
        Debug.Log("显示面板：" + panelType);
        return panel;
    }

    /// <summary>
    /// 返回上一个面板；离开检查面板时先提交报告，断开设备后回到用户列表
    /// </summary>
    public void BackOnClick()
    {
        if (hasPanel && curPanel == PanelType.CheckManager)
        {
            CheckManager checkManager = panels[(int)PanelType.CheckManager].GetComponent<CheckManager>();
            // The back button does nothing while CheckManager reports it cannot go back.
            if (!checkManager.CanBack)
            {
                Debug.Log("当前检查不能返回");
                return;
            }
            if (CheckInfo.Instance.reportId == -1)
            {
                //余额不足未开始检查，没有报告可提交
                ShowPanel(PanelType.UserInfo).GetComponent<UserInfoManager>().Init();
                return;
            }
            // Result 1 means the report was submitted, and only then is the device link closed
            // before moving on. The mask is closed in both outcomes.
            checkManager.BackOnClick((result) =>
            {
                if (result == 1)
                {
                    //提交成功，断开设备
                    checkManager.CloseBlue(() =>
                    {
                        loading.Close();
                        ShowPanel(PanelType.UserInfo).GetComponent<UserInfoManager>().Init();
                    });
                }
                else
                {
                    //提交失败，留在检查面板
                    loading.Close();
                }
            });
            return;
        }

        if (history.Count == 0)
        {
            Debug.Log("没有可返回的面板");
            return;
        }
        PanelType last = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        // OpenPanel is called directly so the popped panel is not pushed back onto history.
        OpenPanel(last);
    }

    /// <summary>
    /// 管理员菜单
    /// </summary>
    public void AdminOnClick()
    {
        ShowPanel(PanelType.Admin).GetComponent<AdminManager>().Init();
    }
}
