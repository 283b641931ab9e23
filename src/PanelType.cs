/// <summary>
/// 主界面的面板，MainManager 按此顺序放置面板和标题
/// </summary>
public enum PanelType
{
    /// <summary>
    /// Each value's integer doubles as the index into MainManager's panels and titles.
    /// </summary>
    Login,
    UserInfo,
    AddUser,
    CheckRecord,
    CheckManager,
    Admin,
    AccountPanel,
    ChangePassword,
    CheckNumber
}
