// The start scene of the Unity project (Splash) and the persistent Managers prefab it spawns: scene
// files are not written, so the builders make the objects that the scripts reference, name them for
// the console and join the listeners that the scene and prefab hold. Art is a blank placeholder.
//
// Splash
//   Music (DontDestroyMusicClass: spawns "Managers(Clone)" once and keeps it through scene loads)
// Managers (prefab: PlayerSettingMannager, CheckInfo, AccountInfo, MainManager, ManagerLog, Dialog, Loading, DataManager)
//   EventSystem
//   MainCanvas (the UI root that CheckManager hides in a test scene)
//     TitleBar: Title, Back, Admin
//     LoginPanel, UserInfoPanel, AddUserPanel, CheckRecordPanel, CheckPanel, AdminPanel, AccountPanel,
//     ChangePasswordPanel, CheckNumberPanel (PanelType order), DatePicker, LoadingPanel, DialogPanel
//   BL (BLManager, MessageHandler; found by the test scenes with GameObject.Find("BL"))
//     DevicePanel
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Built once in Register and handed to every Splash load, so each load refers to the same
    /// Managers prefab.
    /// </summary>
    static GameObject managersPrefab;

    /// <summary>Makes the prefabs and registers the Splash builder.</summary>
    public static void Register()
    {
        // The prefab has to exist before Splash can be built, because Splash reads managersPrefab
        // when the scene loads.
        managersPrefab = Managers();
        SceneManager.RegisterScene("Splash", Splash);
    }

    static void Splash()
    {
        // Music starts inactive, so Unity calls Awake and OnEnable on DontDestroyMusicClass only
        // at SetActive(true), after MusicBk has been set.
        var music = Kit.Obj("Music", null, false);
        music.AddComponent<DontDestroyMusicClass>().MusicBk = managersPrefab;
        music.SetActive(true);
    }

    static GameObject Managers()
    {
        var root = Prefab.New("Managers");
        var r = root.transform;
        root.AddComponent<PlayerSettingMannager>();
        root.AddComponent<CheckInfo>();
        root.AddComponent<AccountInfo>();
        var main = root.AddComponent<MainManager>();
        var log = root.AddComponent<ManagerLog>();
        main.dialog = root.AddComponent<Dialog>();
        main.loading = root.AddComponent<Loading>();
        main.dataManager = root.AddComponent<DataManager>();

        Kit.Add<EventSystem>("EventSystem", r);
        // Buttons on this canvas get clicks only through this GraphicRaycaster together with the
        // EventSystem above.
        var canvas = Kit.Add<Canvas>("MainCanvas", r).gameObject;
        canvas.AddComponent<GraphicRaycaster>();
        var ui = canvas.transform;

        var bar = Kit.Obj("TitleBar", ui).transform;
        main.title = Kit.Text("Title", bar);
        Kit.Button("Back", bar, main.BackOnClick);
        Kit.Button("Admin", bar, main.AdminOnClick);

        // Set through the out parameter of Check while the array is built, and used after it.
        CheckManager check;
        // The panels follow the PanelType order listed at the top of the file.
        main.panels = new[]
        {
            Login(ui, log),
            People(ui, root),
            AddPerson(ui, root),
            Records(ui, root),
            Check(ui, root, out check),
            Admin(ui, root),
            Account(ui, root),
            ChangePass(ui, root),
            Count(ui, root),
        };
        // The mask is the whole MainCanvas, so CheckManager hides every Managers panel at once.
        check.panleMask = new[] { canvas };
        DatePicker(ui, main.dataManager);
        LoadingPanel(ui, main.loading);
        DialogPanel(ui, main.dialog);
        // BL hangs under the Managers root, so it is kept with the Managers clone across scene
        // loads, and the test scenes can still find it by name.
        check.bLManager = BL(r, root);
        return root;
    }

    // 登录：记住的用户名和密码由 ManagerLog.Start 填入，登录和退出按键也由它连接
    static GameObject Login(Transform ui, ManagerLog log)
    {
        var p = Kit.Obj("LoginPanel", ui);
        var t = p.transform;
        log.userNameInput = Kit.Input("UserName", t);
        log.passWordInput = Kit.Input("PassWord", t);
        log.rememberPassWord = Kit.Toggle("Remember", t, true);
        log.logInBtn = Kit.Button("Login", t);
        log.exitBtn = Kit.Button("Exit", t);
        return p;
    }

    // 用户列表：每人一行 UserInfo0、UserInfo1…，行的按键由 UserInfoUI 自己连接
    static GameObject People(Transform ui, GameObject root)
    {
        var p = Kit.Obj("UserInfoPanel", ui);
        var m = p.AddComponent<UserInfoManager>();
        m.manager = root;
        Kit.Button("AddPerson", p.transform, m.AddOnClick);
        m.content = Kit.Obj("People", p.transform).transform;
        m.userInfoPrefab = UserInfoRow();
        return p;
    }

    static GameObject UserInfoRow()
    {
        var row = Prefab.New("UserInfoRow");
        var t = row.transform;
        var ui = row.AddComponent<UserInfoUI>();
        ui.nameBtn = Kit.Button("NameBtn", t);
        // The name text sits inside the row's button, so clicking the name presses NameBtn.
        ui.name = Kit.Text("Name", ui.nameBtn.transform);
        ui.phone = Kit.Text("Phone", t);
        ui.sex = Kit.Text("Sex", t);
        ui.birthday = Kit.Text("Birthday", t);
        ui.changeBtn = Kit.Button("Edit", t);
        ui.checkBtn = Kit.Button("Check", t);
        return row;
    }

    // 添加/修改用户：保存和生日按键由 AddUser 在 OnEnable 中连接
    static GameObject AddPerson(Transform ui, GameObject root)
    {
        var p = Kit.Obj("AddUserPanel", ui);
        var t = p.transform;
        var a = p.AddComponent<AddUser>();
        a.manager = root;
        a.nameInput = Kit.Input("NameInput", t);
        a.phoneInput = Kit.Input("PhoneInput", t);
        // Both sex toggles share this group, so only one can be on; Man starts on.
        var sex = Kit.Add<ToggleGroup>("SexGroup", t);
        a.manToggle = Kit.Toggle("Man", sex.transform, true, sex);
        a.wemanToggle = Kit.Toggle("Woman", sex.transform, false, sex);
        a.birthdayBtn = Kit.Button("BirthdayBtn", t);
        a.birthday = Kit.Text("BirthdayText", a.birthdayBtn.transform);
        a.save = Kit.Button("SaveUser", t);
        return p;
    }

    // 检查记录：记录行 Record0、Record1…在同一个 ToggleGroup 中，选中的报告结果显示在 Result
    static GameObject Records(Transform ui, GameObject root)
    {
        var p = Kit.Obj("CheckRecordPanel", ui);
        var t = p.transform;
        var c = p.AddComponent<CheckRecord>();
        c.manager = root;
        c.nameTex = Kit.Text("RecordName", t);
        // The ToggleGroup object is also the content parent, so the record rows are spawned under
        // their own group.
        c.toggleGroup = Kit.Add<ToggleGroup>("Records", t);
        c.content = c.toggleGroup.transform;
        c.resultTex = Kit.Text("Result", t);

        // The toggle and the text share the row's root object.
        var row = Prefab.New("RecordRow");
        var record = row.AddComponent<RecordUI>();
        record.toggle = row.AddComponent<Toggle>();
        record.data = row.AddComponent<Text>();
        c.recordPrefab = row;
        return p;
    }

    // 检查：设备地址和连接按键，检查内容（两个检查下拉框和各检查按键）在余额足够时显示
    static GameObject Check(Transform ui, GameObject root, out CheckManager c)
    {
        var p = Kit.Obj("CheckPanel", ui);
        var t = p.transform;
        c = p.AddComponent<CheckManager>();
        c.manager = root;
        c._IP = Kit.Input("DeviceIP", t);
        var connect = Kit.Button("Connect", t, c.Connect);
        // The connection state text sits inside the Connect button and starts as "连接".
        c.stateTex = Kit.Text("ConnectState", connect.transform, "连接");
        Kit.Button("Disconnect", t, c.DisconnectOnClick);
        Kit.Button("Refresh", t, c.RefBlue);

        c.contentObj = Kit.Obj("CheckContent", t);
        var ct = c.contentObj.transform;
        c.dropdown_shuangYan = Kit.Dropdown("ShuangYan", ct);
        c.dropdown_shuangYan.onValueChanged.AddListener(c.ShuangYanOnClick);
        c.dropdown_gaoJi = Kit.Dropdown("GaoJi", ct);
        c.dropdown_gaoJi.onValueChanged.AddListener(c.GaoJiOnClick);
        Kit.Button("SameBtn", ct, c.SameBtn);
        Kit.Button("HessBtn", ct, c.HessBtn);
        Kit.Button("BlendBtn", ct, c.BlendBtn);
        Kit.Button("ContrastBtn", ct, c.ContrastBtn);
        Kit.Button("Contrast4Btn", ct, c.Contrast4Btn);
        Kit.Button("OutlineBtn", ct, c.OutlineBtn);
        Kit.Button("DirectionBtn", ct, c.DirectionBtn);
        Kit.Button("ExquisiteBtn", ct, c.ExquisiteBtn);
        return p;
    }

    // 管理：两个按键由 AdminManager 在 OnEnable 中连接
    static GameObject Admin(Transform ui, GameObject root)
    {
        var p = Kit.Obj("AdminPanel", ui);
        var a = p.AddComponent<AdminManager>();
        a.manager = root;
        a.account = Kit.Button("AccountBtn", p.transform);
        a.number = Kit.Button("NumberBtn", p.transform);
        return p;
    }

    static GameObject Account(Transform ui, GameObject root)
    {
        var p = Kit.Obj("AccountPanel", ui);
        var t = p.transform;
        var a = p.AddComponent<AccountManager>();
        a.manager = root;
        a.hospital_name = Kit.Text("HospitalName", t);
        a.account = Kit.Text("AccountName", t);
        a.password = Kit.Text("AccountPassword", t);
        a.balance = Kit.Text("Balance", t);
        a.changePass = Kit.Button("ChangePass", t);
        return p;
    }

    // 修改密码：SavePass 由 ChangePassword.Init 连接
    static GameObject ChangePass(Transform ui, GameObject root)
    {
        var p = Kit.Obj("ChangePasswordPanel", ui);
        var t = p.transform;
        var c = p.AddComponent<ChangePassword>();
        c.manager = root;
        c.oldPass = Kit.Input("OldPass", t);
        c.newPass = Kit.Input("NewPass", t);
        c.refPass = Kit.Input("RefPass", t);
        c.change = Kit.Button("SavePass", t);
        return p;
    }

    // 检查次数：按键由 CheckNumber.Init 连接，每页六行
    static GameObject Count(Transform ui, GameObject root)
    {
        var p = Kit.Obj("CheckNumberPanel", ui);
        var t = p.transform;
        var c = p.AddComponent<CheckNumber>();
        c.manager = root;
        // The panel object itself is given to CheckNumber.
        c.checkNumber = p;
        c.startBtn = Kit.Button("StartDateBtn", t);
        c.startTxt = Kit.Text("StartDate", c.startBtn.transform);
        c.endBtn = Kit.Button("EndDateBtn", t);
        c.endTxt = Kit.Text("EndDate", c.endBtn.transform);
        c.search = Kit.Button("Search", t);
        c.totalTxt = Kit.Text("Total", t);
        c.numberPrefab_parent = Kit.Obj("Numbers", t);
        c.leftBtn = Kit.Button("PrevPage", t);
        c.pageTxt = Kit.Text("Page", t);
        c.rightBtn = Kit.Button("NextPage", t);

        var row = Prefab.New("NumberRow");
        var n = row.AddComponent<NumberUI>();
        n._item = Kit.Text("Item", row.transform);
        n._name = Kit.Text("PersonName", row.transform);
        n._time = Kit.Text("Time", row.transform);
        c.numberPrefab = row;
        return p;
    }

    // 日期选择：Calendar 生成 Day1…Day31，点击某天由 DataManager.YesBtn 读取
    static void DatePicker(Transform ui, DataManager data)
    {
        // The picker starts hidden; DataManager shows and hides it through dataChoose.
        var picker = Kit.Obj("DatePicker", ui, false);
        data.dataChoose = picker;
        var cal = Kit.Add<Calendar>("Calendar", picker.transform);
        var t = cal.transform;
        cal.dataManager = data;
        Kit.Button("LastYear", t, cal.LastYear);
        Kit.Button("LastMonth", t, cal.LastMonth);
        cal.yearMonthTex = Kit.Text("YearMonth", t);
        Kit.Button("NextMonth", t, cal.NextMonth);
        Kit.Button("NextYear", t, cal.NextYear);
        cal.dayContent = Kit.Obj("Days", t).transform;
        // Cancel sits on the picker, not on the calendar, and goes straight to DataManager.NoBtn.
        Kit.Button("DateCancel", picker.transform, data.NoBtn);

        var day = Prefab.New("DayButton");
        var d = day.AddComponent<DayButton>();
        d.button = day.AddComponent<Button>();
        d.dayTex = day.AddComponent<Text>();
        cal.dayButtonPrefab = day;
    }

    static void LoadingPanel(Transform ui, Loading loading)
    {
        // The loading mask starts hidden and is both the shown object and its background image.
        var mask = Kit.Image("LoadingPanel", ui);
        mask.gameObject.SetActive(false);
        loading.loadingObj = mask.gameObject;
        loading.background = mask;
        loading.loadingTex = Kit.Text("LoadingText", mask.transform);
    }

    static void DialogPanel(Transform ui, Dialog dialog)
    {
        // The dialog starts hidden; Dialog shows it through dialogObj.
        var p = Kit.Obj("DialogPanel", ui, false);
        var t = p.transform;
        dialog.dialogObj = p;
        dialog.titleTex = Kit.Text("DialogTitle", t);
        dialog.contentTex = Kit.Text("DialogText", t);
        dialog.okBtn = Kit.Button("Ok", t, dialog.OkOnClick);
        dialog.yesBtn = Kit.Button("Yes", t, dialog.YesOnClick);
        dialog.noBtn = Kit.Button("No", t, dialog.NoOnClick);
    }

    // 设备连接：BL 是 Managers 的子物体，随它一起保留；DevicePanel 在未连接时选择检查弹出
    static BLManager BL(Transform r, GameObject root)
    {
        var bl = Kit.Obj("BL", r);
        var m = bl.AddComponent<BLManager>();
        bl.AddComponent<MessageHandler>();
        m.manager = root;
        // The device panel starts hidden and has no other parent, so it exists only while BL does.
        var panel = Kit.Obj("DevicePanel", bl.transform, false);
        Kit.Text("DeviceTip", panel.transform, "设备未连接：请输入设备地址后点击连接");
        Kit.Button("DeviceClose", panel.transform, m.Hide);
        // The member is named here by a string, so the compiler does not check this line when
        // BLManager changes.
        Kit.Set(m, "panel", panel);
        return m;
    }
}
