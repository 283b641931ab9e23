/*
 * Serializable person record filled from the user-list response fields.
 */
using System;

/// <summary>
/// 被检查人信息
/// </summary>
[Serializable]
public class UserInfo
{
    public string id;
    public string name;
    public string phone;
    public string sex;
    public string birthday;
}
