/// <summary>
/// 用户编辑界面的用途：添加或修改
/// </summary>
public enum ControlType
{
    AddUser,
    ChangeUser
}
