/*
 * Drives the client end to end through a Host, which issues text commands such as "click" and
 * "type", waits with Until, and exposes panels and texts through Shown and Text. Each test builds
 * its own Host in a using block and checks screen text, PlayerPrefs, the server and a local Device
 * listener. Api posts JSON straight to the web service, either to seed data before login or to
 * read back what the client stored. SaveAndBack and Home wait until the people list has been
 * fetched again, so later clicks land on fresh rows rather than on rows about to be replaced.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The client's panels, run from Splash through the console.</summary>
public class ClientTests
{
    /// <summary>Calls the web service as a second client would (setup and checking what it stored).</summary>
    static JsonData Api(string path, string json)
    {
        // UTF-8 is set on the WebClient so the Chinese names survive in both directions.
        // UploadString POSTs the body to HttpManager.ApiUrl + path, and the reply's "data" member
        // is returned. An HTTP error throws, which fails the test.
        using (var w = new WebClient { Encoding = Encoding.UTF8 })
            return JsonMapper.ToObject(w.UploadString(HttpManager.ApiUrl + path, json))["data"];
    }

    /// <summary>
    /// Adds a person under user "1" with phone 139, birthday 2010-03-04 and sex 1. The people and
    /// edit tests assert exactly these values back from the list and the form.
    /// </summary>
    static void AddOnServer(string name) =>
        Api("/api/addPeople", "{\"userId\":\"1\",\"name\":\"" + name + "\",\"birthDay\":\"2010-03-04\",\"phone\":\"139\",\"sex\":\"1\"}");

    /// <summary>
    /// Reads the name text of each UserInfoUI row, in hierarchy order. GameObject.Find only finds
    /// active objects, so call this only while the people list is shown.
    /// </summary>
    static string[] Names() =>
        GameObject.Find("UserInfoPanel").GetComponentsInChildren<UserInfoUI>().Select(u => u.name.text).ToArray();

    /// <summary>
    /// Returns the option texts of the named Dropdown, in menu order.
    /// </summary>
    static string[] Options(string dropdown) =>
        GameObject.Find(dropdown).GetComponent<Dropdown>().options.Select(o => o.text).ToArray();

    /// <summary>
    /// Counts the NumberUI rows on the current page of the check-count list.
    /// </summary>
    static int NumberRows() => GameObject.Find("Numbers").GetComponentsInChildren<NumberUI>().Length;

    /// <summary>On the check panel: a test's saved result, then Back posts it and the people list returns, fetched again.</summary>
    static void SaveAndBack(Host c, Action<CheckInfo> result)
    {
        // CheckContent only appears when the check panel opened with balance, so the callback
        // fills CheckInfo.Instance only once a test can run.
        c.Until(() => Host.Shown("CheckContent"));
        result(CheckInfo.Instance);
        c.Cmd("click Back");
        // Back reloads the list. Home waits for the refetched rows before the caller clicks a row
        // again.
        Home(c);
    }

    /// <summary>Waits for the people list and its fetched rows (a click on an old row is lost with it).</summary>
    static void Home(Host c)
    {
        c.Until(() => Host.Shown("UserInfoPanel"));
        // The current row is taken before waiting. A destroyed UnityEngine.Object compares equal
        // to null, so the next wait passes only after this row is gone and a new UserInfo0 is
        // shown. If no row existed yet, row is null from the start and only the new row is
        // awaited.
        var row = GameObject.Find("UserInfo0");
        c.Until(() => row == null && Host.Shown("UserInfo0"));
    }

    [Fact]
    public void Start_SpawnsManagersOnceAndShowsRememberedLogin()
    {
        // With splash: false the test loads Splash itself, after writing the prefs, so the login
        // panel reads them on its first showing.
        using (var c = new Host(splash: false))
        {
            PlayerPrefs.SetString("userName", "hospital");
            PlayerPrefs.SetString("passWord", "123456");
            SceneManager.LoadScene("Splash");
            c.Until(() => Host.Shown("LoginPanel"));
            Assert.Equal("hospital", Host.Text("UserName"));
            Assert.Equal("123456", Host.Text("PassWord"));
            // Loading Splash a second time must not spawn another MainManager. The Single
            // assertion and the still-shown Managers(Clone)/BL show that the first managers
            // survived.
            SceneManager.LoadScene("Splash");
            c.Cmd("wait 0.1");
            Assert.Single(Object.FindObjectsOfType<MainManager>());
            Assert.True(Host.Shown("Managers(Clone)/BL") && Host.Shown("LoginPanel"));
        }
    }

    [Fact]
    public void Login_WrongPasswordShowsFailedAndExitQuits()
    {
        using (var c = new Host())
        {
            // A wrong password leaves the user on the login panel with a failure dialog.
            c.Cmds("type UserName hospital", "type PassWord 654321", "click Login");
            Assert.Equal("登录失败", c.Dialog());
            Assert.True(Host.Shown("LoginPanel"));
            c.Cmd("click Exit");
            // Exit must request a quit.
            Assert.True(Application.QuitRequested);
        }
    }

    [Theory, InlineData(true), InlineData(false)]
    public void Login_FillsAccountShowsPeopleAndRemembersByToggle(bool remember)
    {
        using (var c = new Host())
        {
            // Seeding "old" shows that login rewrites the pref: it becomes 123456 when remembering
            // and is cleared to "" when not.
            PlayerPrefs.SetString("passWord", "old");
            // The Remember toggle starts on, because the true case never clicks it, so one click
            // turns it off.
            if (!remember) c.Cmd("click Remember");
            c.Login();
            var account = Object.FindObjectOfType<AccountInfo>();
            Assert.Equal("示例医院", account.hospital_name);
            Assert.Equal("hospital", account.login_account);
            Assert.Equal("用户列表", Host.Text("Title"));
            Assert.Equal(remember ? "123456" : "", PlayerPrefs.GetString("passWord"));
        }
    }

    [Fact]
    public void People_ListsEachPersonOfTheAccount()
    {
        using (var c = new Host())
        {
            // Both people are added before login, so the first fetch lists them.
            AddOnServer("李四");
            AddOnServer("王五");
            c.Login();
            // Rows arrive after the fetch, so the test waits for two rows before comparing.
            c.Until(() => Names().Length == 2);
            Assert.Equal(new[] { "李四", "王五" }, Names());
            Assert.Equal("139", Host.Text("UserInfo1/Phone"));
            Assert.Equal("2010-03-04", Host.Text("UserInfo1/Birthday"));
        }
    }

    [Fact]
    public void AddPerson_NeedsEveryFieldAndTakesBirthdayFromPicker()
    {
        using (var c = new Host())
        {
            c.Login();
            // Saving with only a name is refused.
            c.Cmds("click AddPerson", "type NameInput 张三", "click SaveUser");
            Assert.Equal("请填写完整的用户信息", c.Dialog());
            // LastYear moves the picker one year back in the current month, and Day15 picks the
            // 15th and closes the picker. The expected text is therefore the 15th of this month
            // one year ago.
            c.Cmds("type PhoneInput 13800000000", "click BirthdayBtn", "click LastYear", "click Day15");
            var month = DateTime.Today.AddYears(-1);
            string birthday = new DateTime(month.Year, month.Month, 15).ToString("yyyy-MM-dd");
            Assert.Equal(birthday, Host.Text("BirthdayText"));
            Assert.False(Host.Shown("DatePicker"));
            c.Cmd("click SaveUser");
            // The sex is never chosen, yet the save succeeds.
            c.Until(() => Host.Shown("UserInfo0"));
            Assert.Equal(new[] { "张三" }, Names());
            Assert.Equal(birthday, Host.Text("UserInfo0/Birthday"));
        }
    }

    [Fact]
    public void EditPerson_FillsTheFormAndSavesTheChanges()
    {
        using (var c = new Host())
        {
            AddOnServer("张三");
            c.Login();
            Home(c);
            // Edit fills the form from the row's stored values, which are those written by
            // AddOnServer.
            c.Cmd("click UserInfo0/Edit");
            Assert.Equal("修改信息", Host.Text("Title"));
            Assert.Equal("张三", Host.Text("NameInput"));
            Assert.Equal("139", Host.Text("PhoneInput"));
            Assert.Equal("2010-03-04", Host.Text("BirthdayText"));
            c.Cmds("type NameInput 李四", "click Woman", "click SaveUser");
            // Waiting for exactly one name shows that the person was changed in place, not added
            // as a second row.
            c.Until(() => Host.Shown("UserInfoPanel") && Names().SequenceEqual(new[] { "李四" }));
            // Woman stores sex "2", where AddOnServer stored "1".
            Assert.Equal("2", Host.Text("UserInfo0/Sex"));
        }
    }

    [Fact]
    public void Records_ListPostedReportsAndShowTheChosenOnesResults()
    {
        using (var c = new Host())
        {
            c.OpenCheck(2);
            // The first report holds only a same result. Its valueA of true shows below as 1, and
            // distance 40 is the last field.
            SaveAndBack(c, i => i.same = new Same { valueA = true, distance = "40" });
            c.Cmd("click UserInfo0/Check");
            SaveAndBack(c, i => i.blend = new Blend { valueA = "3", valueB = "5", distance = "40" });
            c.Cmd("click UserInfo0/NameBtn");
            // The records panel first shows the blend report, the one posted second. Record1, the
            // second row, holds the earlier same report.
            c.Until(() => Host.Shown("Record1") && Host.Text("Result").Contains("融合：3;5;40"));
            Assert.Equal("张三", Host.Text("RecordName"));
            c.Cmd("click Record1");
            c.Until(() => Host.Text("Result").Contains("同时视：1;0;0;;;;;40"));
            // Selecting another record replaces the shown result; it is not appended.
            Assert.DoesNotContain("融合", Host.Text("Result"));
        }
    }

    [Fact]
    public void Account_ShowsHospitalAccountStarredPasswordAndBalance()
    {
        using (var c = new Host())
        {
            // The balance is set on the server before login, so the account page shows 5.
            c.Server.SetBalance("1", 5);
            c.Login();
            c.Cmds("click Admin", "click AccountBtn");
            Assert.Equal("示例医院", Host.Text("HospitalName"));
            Assert.Equal("hospital", Host.Text("AccountName"));
            Assert.Equal("******", Host.Text("AccountPassword"));
            Assert.Equal("5次", Host.Text("Balance"));
        }
    }

    [Fact]
    public void ChangePassword_ChecksOldAndRepeatThenNewPasswordLogsIn()
    {
        using (var c = new Host())
        {
            c.Login();
            c.Cmds("click Admin", "click AccountBtn", "click ChangePass",
                "type OldPass 000000", "type NewPass abc", "type RefPass abc", "click SavePass");
            Assert.Equal("确定要修改密码吗？", Host.Text("DialogText"));
            c.Cmd("click Yes");
            Assert.Equal("原密码错误", c.Dialog());
            // With the right old password, a mismatched repeat is refused next.
            c.Cmds("type OldPass 123456", "type RefPass abd", "click SavePass", "click Yes");
            Assert.Equal("两次输入的新密码不一致", c.Dialog());
            // No closes the dialog and changes nothing. The following SavePass and Yes then
            // succeed.
            c.Cmds("type RefPass abc", "click SavePass", "click No");
            Assert.False(Host.Shown("DialogPanel"));
            c.Cmds("click SavePass", "click Yes");
            Assert.Equal("修改成功", c.Dialog());
            // A successful change also stores the new password in the remembered prefs.
            Assert.Equal("abc", PlayerPrefs.GetString("passWord"));
            // The four Backs walk back to the login panel, where the new password must log in.
            c.Cmds("click Back", "click Back", "click Back", "click Back", "type PassWord abc", "click Login");
            c.Until(() => Host.Shown("UserInfoPanel"));
        }
    }

    [Fact]
    public void CheckCount_ThisMonthPagedBySixThenChosenAndBadDates()
    {
        using (var c = new Host())
        {
            AddOnServer("李四");
            c.Server.SetBalance("1", 7);
            // Seven checks are recorded for person 1 this month, before the client ever loads the
            // count page.
            for (int i = 0; i < 7; i++) Api("/api/check", "{\"userId\":\"1\",\"peopleId\":\"1\"}");
            c.Login();
            c.Cmds("click Admin", "click NumberBtn");
            c.Until(() => Host.Text("Total") == "总检查次数为：7次");
            // By default the range runs from the first of this month to today.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-01"), Host.Text("StartDate"));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Host.Text("EndDate"));
            // At six rows per page, seven checks make two pages: six rows, then one.
            Assert.Equal("1/2", Host.Text("Page"));
            Assert.Equal(6, NumberRows());
            c.Cmd("click NextPage");
            Assert.Equal("2/2", Host.Text("Page"));
            Assert.Equal(1, NumberRows());
            Assert.Equal("李四", Host.Text("Numbers/NumberRow(Clone)/PersonName"));
            string today = "click Day" + DateTime.Today.Day;
            // A range in next year finds nothing. With no results, the pager shows 0/0.
            c.Cmds("click StartDateBtn", "click NextYear", "click Day1", "click EndDateBtn", "click Day2", "click Search");
            c.Until(() => Host.Text("Page") == "0/0" && Host.Text("Total") == "总检查次数为：0次");
            // Same day last year through today must find all seven of today's checks again.
            c.Cmds("click StartDateBtn", "click LastYear", today, "click EndDateBtn", today, "click Search");
            c.Until(() => Host.Text("Page") == "1/2");    // the end day is counted whole
            c.Cmds("click StartDateBtn", "click LastYear", "click Day1", "click EndDateBtn", "click Day2", "click Search");
            c.Until(() => Host.Text("Page") == "0/0");
            // A start day after the end day is refused with a dialog instead of being searched.
            c.Cmds("click StartDateBtn", "click Day3", "click Search");
            Assert.Equal("结束日期不能早于开始日期", c.Dialog());
        }
    }

    [Fact]
    public void Check_NoBalanceShowsNoTestAndBackGoesHomeWithBalanceShowsTests()
    {
        using (var c = new Host())
        {
            c.Login();
            c.AddPerson("张三");
            c.Cmd("click UserInfo0/Check");
            // With no balance the check panel opens but stays empty, with a dialog.
            Assert.Equal("余额不足", c.Dialog());
            Assert.True(Host.Shown("CheckPanel") && !Host.Shown("CheckContent"));
            c.Cmd("click Back");    // without balance there is no report to post
            Assert.True(Host.Shown("UserInfoPanel") && !Host.Shown("DialogPanel"));
            // Wait for the refetched rows, or the next click could hit a row about to be
            // destroyed.
            Home(c);
            c.Server.SetBalance("1", 1);
            c.Cmd("click UserInfo0/Check");
            c.Until(() => Host.Shown("CheckContent"));
            // Each test menu ends with the cancel option, and that option is the label shown
            // first.
            Assert.Equal(new[] { "同时视", "HESS", "融合", "立体视", "对比敏感度", "视力", "取消" }, Options("ShuangYan"));
            Assert.Equal(new[] { "视觉轮廓", "空间方向", "精细", "色觉", "取消" }, Options("GaoJi"));
            Assert.Equal("取消", Host.Text("ShuangYan/Label"));
        }
    }

    [Fact]
    public void DeviceLink_ConnectsSendsInOrderDisconnectsAndRestarts()
    {
        using (var c = new Host())
        {
            c.OpenCheck(1);
            // The Device listens on port 10000, and TextWriter.Null discards its log.
            c.Device = new Device(10000, TextWriter.Null);
            c.Device.Start();
            c.Cmds("wait 0.1", "type DeviceIP 127.0.0.1", "click Connect");   // after the panel's Start fills the saved address
            c.Until(() => Host.Text("ConnectState") == "已连接" && c.Device.Connected);
            // A successful connect saves the address under "connectToDevice".
            Assert.Equal("127.0.0.1", PlayerPrefs.GetString("connectToDevice"));
            var bl = Object.FindObjectOfType<BLManager>();
            bool sent = false;
            bl.SendCommand(new BluethParamsHeart().GenerateBits());
            bl.SendCommand(new BluethParamsOK().GenerateBits());
            // The callback on the last send must have run by the time all three commands arrive,
            // in the order they were sent.
            bl.SendCommand(new BluethParamsNext().GenerateBits(), () => sent = true);
            c.Until(() => c.Device.Received.Count == 3);
            Assert.Equal(new[] { Command.Heart, Command.OK, Command.Next }, c.Device.Received.Select(p => p.Type).ToArray());
            Assert.True(sent);
            c.Cmd("click Disconnect");
            c.Until(() => Host.Text("ConnectState") == "连接" && !c.Device.Connected);
            // Disconnect sends Close last, then shows the countdown ending at 0 before the loading
            // panel hides.
            Assert.Equal(Command.Close, c.Device.Received.Last().Type);
            c.Until(() => Host.Shown("LoadingText") && Host.Text("LoadingText") == "设备准备中，请稍候：0");
            c.Until(() => !Host.Shown("LoadingPanel"));
            bl.SendCommand(new BluethParamsOK().GenerateBits());    // left from the old link: not sent on the new one
            c.Cmd("click Connect");
            c.Until(() => Host.Text("ConnectState") == "已连接" && c.Device.Connected);
            c.Cmd("wait 0.3");
            // Four messages: Heart, OK and Next from the first link plus Close. The OK queued
            // while disconnected never arrives.
            Assert.Equal(4, c.Device.Received.Count);
            // Refresh forgets the saved address but leaves the live link open.
            c.Cmd("click Refresh");
            Assert.Equal("", PlayerPrefs.GetString("connectToDevice"));
            Assert.True(c.Device.Connected);

            // 设备断开：接收线程结束；发送失败后连接关闭、服务重开，可以再连
            var receive = (System.Threading.Thread)typeof(BLManager).GetField("_acceptServerMsg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bl);
            c.Device.Stop();
            // The extra argument 5 gives the teardown a longer limit.
            c.Until(() => !receive.IsAlive, 5);
            bl.SendCommand(new BluethParamsHeart().GenerateBits());
            bl.SendCommand(new BluethParamsHeart().GenerateBits());
            c.Until(() => Host.Text("ConnectState") == "连接", 5);
            c.Device.Start();
            c.Cmd("click Connect");
            c.Until(() => Host.Text("ConnectState") == "已连接" && c.Device.Connected);
        }
    }

    [Fact]
    public void ChooseTest_OpensSceneOnDeviceAfterCountdownAndHidesManagersUi()
    {
        using (var c = new Host())
        {
            c.OpenCheck(1);
            c.ConnectDevice();
            c.Cmd("select ShuangYan 0");
            c.Until(() => Host.Shown("LoadingText"));
            // Choosing the first ShuangYan test starts a countdown from 1 before the scene opens.
            Assert.Equal("设备准备中，请稍候：1", Host.Text("LoadingText"));
            c.Until(() => Object.FindObjectOfType<SameManager>() != null);
            // The scene request is the first message on this link, and it carries sceneId 1.
            Assert.Equal("OpenScene sceneId=1", Device.Describe(c.Device.Received[0]));
            // MainCanvas is hidden while the test scene runs. BackBtn returns to the check panel
            // and removes the test's SameManager.
            Assert.False(Host.Shown("MainCanvas"));
            c.Cmd("click BackBtn");
            c.Until(() => Host.Shown("CheckPanel"));
            Assert.Null(Object.FindObjectOfType<SameManager>());
        }
    }

    [Fact]
    public void Report_BackPostsCheckInfoClosesDeviceAndShowsPeople()
    {
        using (var c = new Host())
        {
            c.OpenCheck(1);
            c.ConnectDevice();
            string report = null;
            float start = Time.time;
            SaveAndBack(c, i =>
            {
                i.blend = new Blend { valueA = "3", valueB = "5", distance = "40" };
                // The report JSON is captured as the client builds it, so it can be compared with
                // what the server stored.
                report = i.GetCheckInfoJD();
            });
            // Leaving the report ends the device link with Close as the last message.
            Assert.Equal(Command.Close, c.Device.Received.Last().Type);
            Assert.True(Time.time - start < 5, "the device's answer, not the countdown, ends the link");
            c.Until(() => !c.Device.Connected);
            Assert.Contains("\"fusion\"", report);
            // Report 1 for user 1 must be byte-for-byte the JSON the client built, and it carries
            // the "fusion" key of the blend result.
            Assert.Equal(report, (string)Api("/api/getReport", "{\"userId\":\"1\",\"reportId\":1}")["report"]);
        }
    }
}
