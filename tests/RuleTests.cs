using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void ReportJson_NullForMinusOne_EachSetTestWritesRawAndSummary()
    {
        // A reportId of -1 marks "no report" and gives null; 0 already gives an object, empty
        // while no test is set.
        var info = new CheckInfo { reportId = -1 };
        Assert.Null(info.GetCheckInfoJD());
        info.reportId = 0;
        Assert.Equal("{}", info.GetCheckInfoJD());
        info.same = new Same { valueA = true, valueC = true, valueD = "5" };
        info.hessPoint = new Hess_Point { distance = "50" };
        info.hessPoint.leftPoint.Add(new Vector3(1, 2, 9));
        info.hessPoint.leftPoint.Add(new Vector3(3, 4, 9));
        info.blend = new Blend { valueA = "2", distance = "40" };
        info.stereo = new Stereo { valueA = 3, valueB = 5 };
        info.contrast = new Contrast { distance = "40", valueA = new[] { 1, 2, 3, 4, 5, 6 } };
        info.contrast4 = new Contrast4 { valueA = "7", distance = "500" };
        info.outline = new OutLine { valueA = 3, jiaobiao = "5" };
        info.direction = new Direction { jiaobiao = "5", valueA = 3 };
        info.exquisite = new Exquisite { jiaobiao = "6", valueA = 2 };
        info.colour = new Colour { valueA = "正常" };
        JsonData j = JsonMapper.ToObject(info.GetCheckInfoJD());
        // Every set test writes a ";"-joined summary under an English key. Unset flags count as 0
        // and unset strings as empty, so "1;0;1;5;;;;" is valueA, the default valueB, valueC and
        // valueD. Eye points keep only x and y, each followed by "|", and the unset second
        // contrast array gives six zeros.
        var summaries = new Dictionary<string, string>
        {
            { "simultaneous", "1;0;1;5;;;;" }, { "eyepos", "1,2|3,4|;;50" }, { "fusion", "2;;40" },
            { "stereopsis", "3;5" }, { "contrastsensitivity", "40;1,2,3,4,5,6;0,0,0,0,0,0" },
            { "eyesight", "7;;;;500" }, { "visualoutline", "3;5" }, { "visualdirection", "5;3" },
            { "Visualfine", "6;2" }, { "colourvision", "正常" },
        };
        foreach (var s in summaries) Assert.Equal(s.Value, (string)j[s.Key]["value"]);
        // The eye-position test writes only its summary and has no raw object under a Chinese key.
        Assert.False(((System.Collections.IDictionary)j).Contains("眼位"));
        Assert.True((bool)j["同时视"]["valueA"]);
        Assert.Equal(6, (int)j["对比敏感度"]["valueA"][5]);
        // The outline's jiaobiao comes out under "distance" in the raw object.
        Assert.Equal("5", (string)j["视觉轮廓"]["distance"]);
        Assert.Equal(3, (int)j["空间方向"]["valueA"]);
        Assert.Equal("正常", (string)j["色觉"]["valueA"]);
    }

    [Theory]
    [InlineData(100f, 90f, 200f)]
    [InlineData(50f, 60f, 57.735f)]
    [InlineData(500f, 1f, 8.727f)]
    public void Geometry_SizeSubtendsAngle_PixelVariantsInvertEachOther(float distance, float angle, float size)
    {
        // The size is 2·distance·tan(angle/2) in cm: 100 cm at 90° gives 200, and 50 cm at 60°
        // gives 57.735.
        Assert.Equal(size, Tools.GetImageSizeByDistanceAndAngle(distance, angle), 2);
        float pixel = Tools.GetPixelByDistanceAndAngle(distance, angle);
        // Pixels are cm·96/2.54, i.e. 96 per 2.54 cm; the two inverse helpers must recover the
        // distance and the angle from that pixel count.
        Assert.Equal(size * 96f / 2.54f, pixel, 1);
        Assert.Equal(distance, Tools.GetDistanceByAngleAndPixel(angle, pixel), 2);
        Assert.Equal(angle, Tools.GetAngleByDistanceAndPixel(distance, pixel), 3);
    }

    [Theory]
    [InlineData("2020/3/5", "2020-03-05")]
    [InlineData("2020-3-5", "2020-03-05")]
    [InlineData("20200305", "2020-03-05")]
    [InlineData("2020-03-05 10:30:00", "2020-03-05")]
    [InlineData("不是日期", "不是日期")]
    public void DateChange_GivesYearMonthDay(string date, string expected)
    {
        // Slash, dash, compact and date-time forms all give zero-padded yyyy-MM-dd, while text
        // that is not a date comes back unchanged.
        Assert.Equal(expected, Tools.DateChange(date));
    }

    [Theory]
    [InlineData("2020-01-01", "2020-01-01", true)]
    [InlineData("2020-1-31", "2020-02-01", true)]
    [InlineData("2020-01-02", "2020-01-01", false)]
    [InlineData("2021-01-01", "2020-12-31", false)]
    [InlineData("", "2020-01-01", false)]
    [InlineData("2020-01-01", "abc", false)]
    public void DateCompare_TrueWhenStartNotAfterEnd(string start, string end, bool expected)
    {
        // Equal dates count as in order, and unpadded months still parse. Empty or unparsable
        // input on either side gives false.
        Assert.Equal(expected, Tools.DateCompare(start, end));
    }

    [Theory]
    [InlineData("男", "1", true)]
    [InlineData("女", "2", true)]
    [InlineData("", "0", false)]
    [InlineData("男 ", "0", false)]
    public void Sex_CodeAndJudge(string sex, string code, bool valid)
    {
        // Only the exact strings 男 and 女 map to "1" and "2". A trailing space is not trimmed, so
        // it falls to "0" and fails the check.
        Assert.Equal(code, Tools.GetSexIntStr(sex));
        Assert.Equal(valid, Tools.Rule.JudgeSex(sex));
    }

    [Theory]
    [InlineData(null, true)]
    [InlineData("", true)]
    [InlineData("  ", true)]
    [InlineData("a", false)]
    public void IsNaN_TrueForEmptyInput(string s, bool expected)
    {
        // Null, empty and whitespace-only input all count as empty.
        Assert.Equal(expected, Tools.Rule.IsNaN(s));
    }

    static string[] Items() =>
        GameObject.Find("Numbers").GetComponentsInChildren<NumberUI>().Select(n => n._item.text).ToArray();

    [Theory]
    [InlineData(0, "0/0", 0)]
    [InlineData(6, "1/1", 6)]
    [InlineData(13, "3/3", 1)]
    public void CheckNumber_PagesBySix(int checks, string lastPage, int lastRows)
    {
        using (var c = new Host())
        {
            c.Login();
            c.AddPerson("张三");
            c.Server.SetBalance("1", checks);
            string id = GameObject.Find("UserInfo0").GetComponent<UserInfoUI>().userInfo.id;
            using (var web = new WebClient())
                for (int i = 0; i < checks; i++)
                    web.UploadString(HttpManager.ApiUrl + "/api/check", "{\"userId\":\"1\",\"peopleId\":\"" + id + "\"}");
            c.Cmds("click Admin", "click NumberBtn");
            c.Until(() => Host.Text("Total") == "总检查次数为：" + checks + "次");
            Assert.Equal(Math.Min(checks, 6), Items().Length);
            // Four clicks go past the last page in every case, so paging must stop at the last
            // page and, on the way back, at the first.
            for (int i = 0; i < 4; i++) c.Cmd("click NextPage");
            Assert.Equal(lastPage, Host.Text("Page"));
            Assert.Equal(lastRows, Items().Length);
            // The first row on the last page is numbered from the count: (13-1)/6·6+1 = 13.
            if (checks > 6) Assert.Equal(((checks - 1) / 6 * 6 + 1).ToString(), Items()[0]);
            for (int i = 0; i < 4; i++) c.Cmd("click PrevPage");
            // With no checks the pager reads "0/0" rather than "1/0".
            Assert.Equal(checks == 0 ? "0/0" : "1/" + lastPage.Split('/')[1], Host.Text("Page"));
            Assert.Equal(Enumerable.Range(1, Math.Min(checks, 6)).Select(i => i.ToString()), Items());
        }
    }

    [Theory]
    [InlineData("", "2030-01-01")]
    [InlineData("2030-01-01", "")]
    public void CheckNumber_EmptyDateAsksForBoth(string start, string end)
    {
        using (var c = new Host())
        {
            c.Login();
            c.Cmds("click Admin", "click NumberBtn");
            c.Until(() => Host.Text("Page") != "");
            var n = GameObject.Find("CheckNumberPanel").GetComponent<CheckNumber>();
            n.SetStartData(true, start);
            n.SetEndData(true, end);
            n.SetEndData(false, "1999-01-01"); // not chosen: the field keeps its date
            c.Cmd("click Search");
            // An empty value for either date stops the search with the same dialog.
            Assert.Equal(Tools.Log.DateIsNaN, c.Dialog());
            Assert.Equal(end, Host.Text("EndDate"));
        }
    }

    [Theory]
    [InlineData("399", 16)]
    [InlineData("200", 18)]
    [InlineData("199", 20)]
    [InlineData("50", 22)]
    [InlineData("49", 24)]
    public void Contrast4_DistanceChoosesChartLines(string distance, int lines)
    {
        using (var c = new Host())
        {
            c.ConnectDevice();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Contrast4");
            c.Until(() => Host.Shown("EBtn"));
            c.Cmd("click EBtn");
            c.Until(() => Host.Shown("Line13"));
            c.Cmds("type DistanceInput " + distance, "click RefBtn");
            c.Until(() => Host.Text("DistanceText") == "距离：" + distance + " cm");
            PlayerLoop.Frames(150);
            var chart = GameObject.Find("ChartContent").transform;
            Assert.Equal(lines, chart.childCount);
            // The chart runs from 5.3-(lines-1)/10 at the top to 5.3 at the bottom, e.g. 16 lines
            // start at 3.8.
            Assert.Equal((5.3f - (lines - 1) / 10f).ToString("f1"), Host.Text("Line0/FiveText"));
            Assert.Equal("5.3", Host.Text("Line" + (lines - 1) + "/FiveText"));
            // The typed distance must also reach the device as a whole number.
            Assert.Contains(c.Device.Received, p => p is BluethParamsDistance && ((BluethParamsDistance)p).Distance == int.Parse(distance));
        }
    }

    public static IEnumerable<object[]> Packets() => new BluethParams[]
    {
        new BluethParamsHeart(), new BluethParamsOK(), new BluethParamsCancel(), new BluethParamsNext(),
        new BluethParamsLast(), new BluethParamsClose(), new BluethParamsAdd(), new BluethParamsReduce(),
        new BluethParamsChangeEye_CL(), new BluethParamsNotSee_CL(), new BluethParamsOpenScene(11),
        new BluethParamsChangeImage(-7), new BluethParamsDistance(500),
        new BluethParamsSyncPoint(new Vector3(1.5f, -2f, 3f)),
        new BluethParamsSyncPoint(Command.KONGZHI_POINT, new Vector3(0.25f, 4f, 0)),
        new BluethParamsSyncRotate(new Vector3(4, 4, 4)), new BluethParamsLiTiImage(1, 2, 300, true),
        new BluethParamsSetOutLine(3, 2, 10, 125, 11, 12),
    }.Select(p => new object[] { p });

    [Theory]
    [MemberData(nameof(Packets))]
    public void Packet_ParsesBackToSameKindAndFields(BluethParams sent)
    {
        byte[] bits = sent.GenerateBits();
        // One byte of padding on each side checks that parsing honours the offset and stops at the
        // packet's end.
        var buf = new byte[] { 0x01 }.Concat(bits).Concat(new byte[] { 0xAA }).ToArray();
        int used;
        BluethParams got = BluethParams.Parse(buf, 1, buf.Length - 1, out used);
        Assert.Equal(bits.Length, used);
        Assert.Equal(sent.GetType(), got.GetType());
        Assert.Equal(sent.Type, got.Type);
        Assert.Equal(bits, got.GenerateBits());
        // One byte short gives null and consumes nothing, so the caller can wait for more data.
        Assert.Null(BluethParams.Parse(bits, 0, bits.Length - 1, out used));
        Assert.Equal(0, used);
    }

    static List<BluethParams> Handler(out MessageHandler handler)
    {
        PlayerLoop.Reset();
        var got = new List<BluethParams>();
        handler = new GameObject("BL").AddComponent<MessageHandler>();
        handler.OnMsg += got.Add;
        PlayerLoop.Frames(1);
        return got;
    }

    /// <summary>
    /// The two packets are 24 bytes and the OK packet takes the first 6. A split at 3 yields
    /// nothing, at 6 to 23 only the OK, and at 24 both.
    /// </summary>
    [Theory]
    [InlineData(24, 2)]
    [InlineData(3, 0)]
    [InlineData(6, 1)]
    [InlineData(10, 1)]
    [InlineData(23, 1)]
    public void MessageHandler_RaisesWholePacketsOnly(int split, int afterFirst)
    {
        MessageHandler h;
        var got = Handler(out h);
        byte[] two = new BluethParamsOK().GenerateBits().Concat(new BluethParamsSyncPoint(new Vector3(1, 2, 3)).GenerateBits()).ToArray();
        h.PushData(two.Take(split).ToArray());
        PlayerLoop.Frames(2);
        Assert.Equal(afterFirst, got.Count);
        h.PushData(two.Skip(split).ToArray());
        PlayerLoop.Frames(2);
        Assert.Equal(new[] { Command.OK, Command.SyncPoint }, got.Select(p => p.Type).ToArray());
        Assert.Equal(new Vector3(1, 2, 3), ((BluethParamsSyncPoint)got[1]).Point);
        PlayerLoop.Reset();
    }

    [Fact]
    public void MessageHandler_SkipsGarbage()
    {
        MessageHandler h;
        var got = Handler(out h);
        // 杂字节、第二个字节不对的包头、未知指令号、长度不符的 OK，然后一个有效的 Next
        h.PushData(new byte[] { 1, 2, 0xAA, 0x00, 0xAA, 0x55, 6, 0, 99, 0, 0xAA, 0x55, 10, 0, 2, 0, 0, 0, 0, 0 });
        h.PushData(new BluethParamsNext().GenerateBits());
        PlayerLoop.Frames(2);
        Assert.Equal(new[] { Command.Next }, got.Select(p => p.Type).ToArray());
        PlayerLoop.Reset();
    }

    [Fact]
    public void BLManager_HandsOnOnlyTheBytesRead()
    {
        using (var c = new Host())
        {
            c.ConnectDevice();
            var got = new List<BluethParams>();
            MessageHandler.Instance.OnMsg += got.Add;
            // 数据中藏着一个 OK 包：AA 55 06 00 02 00，位于旧缓冲区里短消息之后的位置
            Assert.True(c.Device.Send(new BluethParamsLiTiImage(0x000655AA, 2, 0, false)));
            c.Until(() => got.Count == 1);
            c.Say("ok");
            // This waits past the reply so that any stale bytes read again would show up as an
            // extra OK.
            PlayerLoop.RunUntil(() => false, 0.3f);
            Assert.Equal(new[] { Command.SetLitiImage, Command.OK }, got.Select(p => p.Type).ToArray());
        }
    }

    static GameState State<T>(string name, GameState parent) where T : GameState
    {
        var go = new GameObject(name);
        // Child states start inactive, as only entered states are active.
        if (parent != null) { go.transform.SetParent(parent.transform, false); go.SetActive(false); }
        return go.AddComponent<T>();
    }

    [Fact]
    public void StateMachine_PathEntersEachState_LeavesEnteredSiblings()
    {
        PlayerLoop.Reset();
        var a = State<GameState>("A", null);
        var b = State<GameState>("B", a);
        var cc = State<GameState>("C", b);
        var b2 = State<GameState>("B2", a);
        var log = new List<string>();
        Action<GameState> enter = s => log.Add("+" + s.GetFullStateName()), leave = s => log.Add("-" + s.GetFullStateName());
        GameStateHelper.OnEnterStateNotify += enter;
        GameStateHelper.OnLeaveStateNotify += leave;
        try
        {
            GameStateHelper.ChangeGameState("/A/B/C");
            // Entering a path enters each state from the root down, and the parent remembers the
            // child it entered.
            Assert.Equal(new[] { "+/A", "+/A/B", "+/A/B/C" }, log);
            Assert.Equal("/A/B/C", cc.GetFullStateName());
            Assert.Same(b, a.LastEnterState);
            log.Clear();
            GameStateHelper.ChangeGameState("/A/B2");
            // Moving to a sibling leaves the deepest state first, then enters the new one. The
            // shared parent stays entered and is not entered again.
            Assert.Equal(new[] { "-/A/B/C", "-/A/B", "+/A/B2" }, log);
            Assert.False(b.gameObject.activeSelf || cc.gameObject.activeSelf);
            Assert.True(b2.gameObject.activeSelf && a.IsEntered);
        }
        finally
        {
            GameStateHelper.OnEnterStateNotify -= enter;
            GameStateHelper.OnLeaveStateNotify -= leave;
            PlayerLoop.Reset();
        }
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public void EnterChildState_AsksAfterEnterChildState(bool canReEnter, int enters)
    {
        PlayerLoop.Reset();
        var u = (GameStateUnique)State<GameStateUnique>("U", null);
        u.CanReEnter = canReEnter;
        var x = State<GameState>("X", u);
        var y = State<GameState>("Y", u);
        u.EnterChildState("X");
        int count = 0;
        Action<GameState> enter = s => { if (s == x) count++; };
        GameStateHelper.OnEnterStateNotify += enter;
        u.EnterChildState("X");
        u.EnterChildState("Y");
        GameStateHelper.OnEnterStateNotify -= enter;
        // Entering the current child again notifies only when CanReEnter is set. The first entry
        // happens before counting starts, hence enters-1.
        Assert.Equal(enters - 1, count);
        Assert.Same(y, u.LastEnterState);
        Assert.False(x.gameObject.activeSelf);
        PlayerLoop.Reset();
    }

    [Theory]
    [InlineData("nobody", "123456", false, Tools.Log.logFailed)]
    [InlineData("hospital", "123456", true, Tools.Log.NetFailed)]
    public void Login_ErrorAnswersShowDialog(string user, string pass, bool stopped, string dialog)
    {
        using (var c = new Host())
        {
            // A wrong password gets logFailed, a stopped service gets NetFailed, and both keep the
            // login panel.
            if (stopped) c.Server.Stop();
            c.Cmds("type UserName " + user, "type PassWord " + pass, "click Login");
            Assert.Equal(dialog, c.Dialog());
            Assert.True(Host.Shown("LoginPanel"));
            Assert.False(Host.Shown("UserInfoPanel"));
        }
    }

    [Fact]
    public void StartCheck_ServiceStopped_ShowsNetFailedAndNoCheckPanel()
    {
        using (var c = new Host())
        {
            c.Login();
            c.AddPerson("张三");
            c.Server.SetBalance("1", 1);
            c.Server.Stop();
            c.Cmd("click UserInfo0/Check");
            Assert.Equal(Tools.Log.NetFailed, c.Dialog());
            Assert.False(Host.Shown("CheckPanel"));
            Assert.True(Host.Shown("UserInfoPanel"));
        }
    }

    [Fact]
    public void BalanceGate_SecondCheckAfterBalanceRunsOut_KeepsContentHidden()
    {
        using (var c = new Host())
        {
            // The balance of 1 is used up by this first check.
            c.OpenCheck(1);
            PlayerLoop.Frames(5);
            Assert.True(Host.Shown("CheckContent"));
            var row = GameObject.Find("MainCanvas").GetComponentInChildren<UserInfoUI>(true);
            c.Cmd("click Back");
            c.Until(() => row == null && Host.Shown("UserInfo0")); // the list is fetched again
            c.Cmd("click UserInfo0/Check");
            Assert.Equal(Tools.Log.BalanceInsufficient, c.Dialog());
            PlayerLoop.Frames(5);
            // The panel still opens, but its content stays hidden and the report is reset to -1.
            Assert.True(Host.Shown("CheckPanel"));
            Assert.False(Host.Shown("CheckContent"));
            Assert.Equal(-1, CheckInfo.Instance.reportId);
        }
    }

    [Fact]
    public void CloseBlue_DeviceAnswersFirst_CallsBackOnce()
    {
        using (var c = new Host())
        {
            c.OpenCheck();
            c.ConnectDevice();
            var check = GameObject.Find("CheckPanel").GetComponent<CheckManager>();
            int calls = 0;
            // The device replies before the countdown runs out, so the callback runs once and the
            // link is closed.
            check.CloseBlue(() => calls++);
            PlayerLoop.Frames(50); // 1 s of the 6 s countdown
            Assert.Equal(1, calls);
            Assert.False(GameObject.Find("BL").GetComponent<BLManager>().deviceConnected);
            // 400 more frames run far past the 6 s countdown, and its expiry must not call back a
            // second time.
            PlayerLoop.Frames(400);
            Assert.Equal(1, calls);
            Assert.Contains(c.Device.Received, p => p.Type == Command.Close);
        }
    }
}
