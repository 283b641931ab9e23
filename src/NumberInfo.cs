/*
 * Serializable record of one check in the check-count list, with its user.
 */
using System;

/// <summary>
/// 检查次数中的一条检查记录
/// </summary>
[Serializable]
public class NumberInfo
{
    //序号
    public int item;
    public string create_time;
    public string hospital;
    public string people;
    public UserInfo userInfo;
}
