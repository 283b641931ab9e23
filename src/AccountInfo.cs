using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds fields only; both CheckType lists start empty rather than null.
/// </summary>
public class AccountInfo : MonoBehaviour
{
    public string id; //医院id
    public string hospital_name;
    public string login_account;
    public string description;
    public string contact_phone;
    public string contact_name;
    public string address;
    public string create_time;
    public string password;
    public int balance;
    public int mode;//1是免费2是付费3是正在审核中4是审核失败
    public List<CheckType> checkTypes = new List<CheckType>();
    public List<CheckType> checkTypeList = new List<CheckType>();
}
