// The test scenes of the Unity project (Same, 1-1YanWei, Blend, Contrast2, Contrast4, Outline, KongJian,
// JingXi): scene files are not written, so each builder makes the objects that the scene's scripts
// reference, names them for the console and joins the listeners that the scene holds. Art is a blank
// placeholder. The persistent "BL" and "Managers(Clone)" objects come from the Splash scene.
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class TestScenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("Same", Same);
        SceneManager.RegisterScene("1-1YanWei", YanWei);
        SceneManager.RegisterScene("Blend", Blend);
        SceneManager.RegisterScene("Contrast2", Contrast2);
        SceneManager.RegisterScene("Contrast4", Contrast4);
        SceneManager.RegisterScene("Outline", Outline);
        // Both scenes use one builder; the flag alone tells KongJian from JingXi.
        SceneManager.RegisterScene("KongJian", () => KongJian(true));
        SceneManager.RegisterScene("JingXi", () => KongJian(false));
    }

    /// <summary>A panel shown by the scripts, hidden at the start, with a button that closes it.</summary>
    static GameObject Panel(string name, Transform parent, string closeName)
    {
        // The panel starts hidden. With a null closeName it gets no close button, and only the
        // scripts can hide it.
        var panel = Kit.Obj(name, parent, false);
        if (closeName != null)
            Kit.Button(closeName, panel.transform, () => panel.SetActive(false));
        return panel;
    }

    // 同时视：两眼分别看狮子和笼子，移动其中一幅直到重合，记录偏差
    static void Same()
    {
        Kit.Add<Camera>("Main Camera");
        var m = Kit.Add<SameManager>("SameManager");

        // 左眼看笼子，右眼看狮子（老虎）
        m.leftCanves = Kit.Add<Canvas>("LeftCanvas");
        Kit.Image("LongZi", m.leftCanves.transform, "笼子");
        m.rightCanves = Kit.Add<Canvas>("RightCanvas");
        Kit.Image("LaoHu", m.rightCanves.transform, "狮子");

        var ui = Kit.Add<Canvas>("SameCanvas").transform;
        m.distanceTex = Kit.Text("DistanceText", ui);
        m.inputField = Kit.Input("DistanceInput", ui);
        // The distance is checked again every time editing ends; the warning panel gives the range
        // 0-500 cm.
        m.inputField.onEndEdit.AddListener(s => m.CheckNumber());
        Kit.Button("RefBtn", ui, m.RefBtn);
        m.warring = Panel("WarringPanel", ui, "WarringCloseBtn");
        Kit.Text("WarringText", m.warring.transform, "距离范围 0-500 cm");

        // 移动哪一幅图：0 狮子，1 笼子
        m.dropdown = Kit.Dropdown("MoveDropdown", ui);
        // The index is not passed on; CheckMove reads the dropdown itself.
        m.dropdown.onValueChanged.AddListener(i => m.CheckMove());

        m.button_top = Kit.Button("UpBtn", ui, m.Up);
        m.button_down = Kit.Button("DownBtn", ui, m.Down);
        m.button_left = Kit.Button("LeftBtn", ui, m.Left);
        m.button_right = Kit.Button("RightBtn", ui, m.Right);
        // Item numbers 0-3 are up, down, left and right, in the same order as the buttons above.
        // Each button still has its click listener as well.
        LongPress(m.button_top, m, 0);
        LongPress(m.button_down, m, 1);
        LongPress(m.button_left, m, 2);
        LongPress(m.button_right, m, 3);

        m.toggle_noLongZi = Kit.Toggle("NoLongZiToggle", ui);
        Kit.Text("Label", m.toggle_noLongZi.transform, "左眼被抑制");
        m.toggle_noLaoHu = Kit.Toggle("NoLaoHuToggle", ui);
        Kit.Text("Label", m.toggle_noLaoHu.transform, "右眼被抑制");

        Kit.Button("InfoBtn", ui, m.ShowInfo);
        m.infoPanle = Panel("InfoPanel", ui, "InfoCloseBtn");
        m.infoTex = Kit.Text("InfoText", m.infoPanle.transform);
        Kit.Button("SaveBtn", m.infoPanle.transform, m.UpInfo);

        Kit.Button("BackBtn", ui, m.Back);
    }

    /// <summary>按住方向键连续移动：按下开始，抬起停止</summary>
    static void LongPress(Button button, SameManager m, int item)
    {
        var trigger = button.gameObject.AddComponent<EventTrigger>();
        // One entry per event; the press starts the movement and the release stops it.
        var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown, callback = new EventTrigger.TriggerEvent() };
        down.callback.AddListener(e => m.LongPressDown(item));
        var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp, callback = new EventTrigger.TriggerEvent() };
        up.callback.AddListener(e => m.LongPressUp(item));
        trigger.triggers.Add(down);
        trigger.triggers.Add(up);
    }

    // 融合：先分开（左右分离），再辐辏
    static void Blend()
    {
        Kit.Add<Camera>("Main Camera");
        var m = Kit.Add<BlendManager>("BlendManager");

        m.leftCanves = Kit.Add<Canvas>("LeftCanvas");
        Kit.Image("LeftImage", m.leftCanves.transform, "融合左");
        m.rightCanves = Kit.Add<Canvas>("RightCanvas");
        Kit.Image("RightImage", m.rightCanves.transform, "融合右");

        var ui = Kit.Add<Canvas>("BlendCanvas").transform;
        m.testType = Kit.Text("TestTypeText", ui, "分开检查");
        m.distanceTex = Kit.Text("DistanceText", ui);
        m.showInfoTex = Kit.Text("ShowInfoText", ui);
        m.inputField = Kit.Input("DistanceInput", ui);
        m.inputField.onEndEdit.AddListener(s => m.CheckNumber());
        Kit.Button("RefBtn", ui, m.RefBtn);
        m.warring = Panel("WarringPanel", ui, "WarringCloseBtn");
        Kit.Text("WarringText", m.warring.transform, "距离范围 0-500 cm");

        m.button_left = Kit.Button("LeftBtn", ui, m.Left);
        m.button_right = Kit.Button("RightBtn", ui, m.Right);
        // 直接进入辐辏检查
        Kit.Button("OffsetBBtn", ui, m.IsOffsetB);

        Kit.Button("InfoBtn", ui, m.ShowInfo);
        m.infoPanle = Panel("InfoPanel", ui, "InfoCloseBtn");
        m.infoTex = Kit.Text("InfoText", m.infoPanle.transform);
        // 确定：分开检查时记下分开值进入辐辏检查，辐辏检查时保存并返回
        var ok = Kit.Button("InfoOkBtn", m.infoPanle.transform);
        ok.onClick.AddListener(() => m.infoPanle.SetActive(false));
        ok.onClick.AddListener(m.UpInfo);

        Kit.Button("BackBtn", ui, m.Back);
    }

    // 对比敏感度：每只眼逐级降低对比度，看见按确定，看不见换眼
    static void Contrast2()
    {
        var m = Kit.Add<ContrastManager>("ContrastManager");
        m._camera = Kit.Add<Camera>("Main Camera");
        m.ECanves = Kit.Add<Canvas>("ECanvas");
        m.image = Kit.Image("EImage", m.ECanves.transform, "E");

        var ui = Kit.Add<Canvas>("ContrastCanvas").transform;
        m.warring = Kit.Text("WarringText", ui);
        Kit.Button("NotLookBtn", ui, m.NotLook);
        // The finish button is hidden at first; FinishPanel has no close button, so it can only be
        // left through SaveBtn or what the scripts do.
        m.finishBtn = Kit.Button("FinishBtn", ui, m.ShowFinish).gameObject;
        m.finishBtn.SetActive(false);
        m.finishPanel = Panel("FinishPanel", ui, null);
        m.infoTex = Kit.Text("FinishText", m.finishPanel.transform);
        Kit.Button("SaveBtn", m.finishPanel.transform, m.UpInfo);
        Kit.Button("BackBtn", ui, m.Back);
    }

    // 视力：选视标类型，按距离生成视力表，逐行检查左右眼
    static void Contrast4()
    {
        Kit.Add<Camera>("Main Camera");

        // 视标（一行视力表中的一个）
        var e = Prefab.New("Contrast4ItemE");
        var eItem = e.AddComponent<Contrast4ItemE>();
        eItem.image = e.AddComponent<RawImage>();
        eItem.itemRect = (RectTransform)e.transform;

        // 视力表的一行：点击该行开始检查这一行
        var line = Prefab.New("Contrast4ItemL");
        var lineItem = line.AddComponent<Contrast4ItemL>();
        lineItem.lineBtn = line.AddComponent<Button>();
        lineItem.minTex = Kit.Text("MinText", line.transform);
        lineItem.fiveTex = Kit.Text("FiveText", line.transform);
        lineItem.content = Kit.Obj("Content", line.transform).transform;

        // 检查面板中的一行，每个视标可勾选
        var mark = Prefab.New("Mark");
        var markInfo = mark.AddComponent<ContrastChildInfo2>();
        markInfo.toggle = mark.AddComponent<Toggle>();
        markInfo.image = Kit.Add<RawImage>("Image", mark.transform);

        var row = Prefab.New("Contrast4ItemL2");
        var rowItem = row.AddComponent<Contrast4ItemL2>();
        rowItem.toggle_all = Kit.Toggle("AllToggle", row.transform);
        rowItem.content = Kit.Obj("Content", row.transform).transform;

        var m = Kit.Add<Contrast4Manager>("Contrast4Manager");
        m.lintItemPrefab = line;
        m.itemPrefab = e;
        // Blank 4x4 placeholders; index 0 is E and index 1 is C.
        var eTex = new Texture2D(4, 4) { name = "E" };
        var cTex = new Texture2D(4, 4) { name = "C" };
        m.textures = new Texture[] { eTex, cTex };

        // 视力表
        m.cavobj = Kit.Add<Canvas>("ChartCanvas").gameObject;
        m.content = Kit.Obj("ChartContent", m.cavobj.transform).transform;

        var ui = Kit.Add<Canvas>("Contrast4Canvas").transform;
        m.warring = Kit.Text("WarringText", ui);
        m.info = Kit.Text("InfoText", ui);
        m.distanceTex = Kit.Text("DistanceText", ui);
        m.inputField = Kit.Input("DistanceInput", ui);
        m.inputField.onEndEdit.AddListener(s => m.CheckNumber());
        Kit.Button("RefBtn", ui, m.RefBtn);
        m.disOffsetTex = Kit.Text("DisOffsetText", ui, "偏移量");
        m.disOffsetinput = Kit.Input("DisOffsetInput", ui);
        Kit.Button("DisOffsetBtn", ui, m.SendDisOffset);
        m.scaOffsetTex = Kit.Text("ScaOffsetText", ui, "缩放值");
        m.scaOffsetinput = Kit.Input("ScaOffsetInput", ui);
        Kit.Button("ScaOffsetBtn", ui, m.SendScaOffset);
        m.starTex = Kit.Text("StarText", ui, "当前方式一，点击切换方式二");
        Kit.Button("StarBtn", ui, m.ChangeStar);
        m.warringPanle = Panel("WarringPanel", ui, "WarringCloseBtn");
        // This scene allows 25-500 cm, not the 0-500 cm of the other scenes.
        Kit.Text("WarringPanelText", m.warringPanle.transform, "距离范围 25-500 cm");
        m.finishObj = Panel("FinishPanel", ui, null);
        Kit.Button("BackBtn", ui, m.Back);

        // 选择视标类型：E 字或 C 字
        m.startObj = Kit.Obj("StartPanel", ui);
        Kit.Button("EBtn", m.startObj.transform, () => m.ChooseType(true));
        Kit.Button("CBtn", m.startObj.transform, () => m.ChooseType(false));

        // 检查一行的面板
        var test = Kit.Add<TestManager>("TestPanel", ui, false);
        m.testObj = test.gameObject;
        test.contrast4 = m;
        test.prefab = row;
        test.item = mark;
        test.warring = Kit.Text("TestWarringText", test.transform);
        test.testTex = Kit.Text("TestText", test.transform);
        test.valueTex = Kit.Text("ValueText", test.transform);
        test.content = Kit.Obj("TestContent", test.transform).transform;
        test.lastBtn = Kit.Button("LastBtn", test.transform, test.LastOnClick);
        test.nextBtn = Kit.Button("NextBtn", test.transform, test.NextOnClick);
        test.okBtn = Kit.Button("OkBtn", test.transform, test.OkOnClick);
        // Closing the test panel goes back through the Contrast4Manager, not through TestManager.
        Kit.Button("TestCloseBtn", test.transform, m.BackMain);
        test.showpanel = Panel("ShowPanel", test.transform, null);
        test.finishTxt = Kit.Text("ShowText", test.showpanel.transform);
        test.saveBtn = Kit.Button("SaveBtn", test.showpanel.transform, test.SaveInfo);
    }

    // 视觉轮廓：九级图片，看见进入下一级，看不见结束
    static void Outline()
    {
        var m = Kit.Add<OutlineManager>("OutlineManager");
        m.cameraObj = Kit.Add<Camera>("Main Camera").gameObject;

        // 每一级四张图片，放在四个位置上
        var guans = new Sprite[9][];
        for (int g = 0; g < 9; g++)
        {
            guans[g] = new Sprite[4];
            for (int i = 0; i < 4; i++)
                guans[g][i] = Kit.Blank("guan" + (g + 1) + "_" + i);
        }
        m.guan1 = guans[0]; m.guan2 = guans[1]; m.guan3 = guans[2];
        m.guan4 = guans[3]; m.guan5 = guans[4]; m.guan6 = guans[5];
        m.guan7 = guans[6]; m.guan8 = guans[7]; m.guan9 = guans[8];

        // 图片所在的墙，随视角前后移动；每一级一面墙
        m.wallObj = Kit.Obj("Wall");
        // One wall per level, Wall1 to Wall9. The four points sit under the same Wall parent, so
        // they move with it.
        m.walls = new GameObject[9];
        for (int g = 0; g < 9; g++)
            m.walls[g] = Kit.Obj("Wall" + (g + 1), m.wallObj.transform);
        m.points = new Transform[4];
        for (int i = 0; i < 4; i++)
            m.points[i] = Kit.Obj("Point" + (i + 1), m.wallObj.transform).transform;
        // 摄像机所在的墙，每一级横移
        m.wallObj2 = Kit.Obj("CameraWall");

        var ui = Kit.Add<Canvas>("OutlineCanvas").transform;
        m.dropdown = Kit.Dropdown("AngleDropdown", ui);
        Kit.Button("SeeBtn", ui, () => m.GetResult(true));
        Kit.Button("NotSeeBtn", ui, () => m.GetResult(false));
        m.finishPanle = Panel("FinishPanel", ui, null);
        m.finishTex = Kit.Text("FinishText", m.finishPanle.transform);
        Kit.Button("SaveBtn", m.finishPanle.transform, m.UpInfo);
        Kit.Button("BackBtn", ui, m.BackMain);
    }

    // 空间方向（isKongjianJiance true）和精细（false）：设备摆放目标，设备给出等级
    static void KongJian(bool isKongjianJiance)
    {
        Kit.Add<Camera>("Main Camera");
        var m = Kit.Add<KongJianControl>("KongJianControl");
        m.isKongjianJiance = isKongjianJiance;

        // 八个目标位置（设备坐标 z 为 0-7），每个位置领一张目标图片
        var targets = Kit.Add<Canvas>("TargetCanvas").transform;
        // Target i and target image i are added together, so childList and targetImageList always
        // have the same length and order.
        for (int i = 0; i < 8; i++)
        {
            var child = Kit.Add<RandomChildPosition>("Target" + i, targets);
            child.image = Kit.Image("Image", child.transform);
            child.imageRect = (RectTransform)child.image.transform;
            m.childList.Add(child);
            m.targetImageList.Add(new TargetImage { sprite = Kit.Blank("target" + i) });
        }

        var ui = Kit.Add<Canvas>("KongJianCanvas").transform;
        // 延时显示的界面：开始按钮、视角、返回
        var start = Kit.Button("StartBtn", ui, m.StartGame);
        // Start, angle and back start hidden and are listed in uilist so the control can show them
        // later.
        start.gameObject.SetActive(false);
        // Value 1 selects "5". It is set before the listener is added, so building the scene does
        // not call OnDropValueChange.
        var angle = Kit.Dropdown("AngleDropdown", ui, "8", "5", "3");
        angle.value = 1;
        angle.onValueChanged.AddListener(i => m.OnDropValueChange(angle));
        angle.gameObject.SetActive(false);
        var back = Kit.Button("BackBtn", ui, m.OnClickBackMainBtn);
        back.gameObject.SetActive(false);
        m.uilist.Add(start.gameObject);
        m.uilist.Add(angle.gameObject);
        m.uilist.Add(back.gameObject);

        m.resultScore = Kit.Obj("ResultPanel", ui);
        m.scoreText = Kit.Text("ScoreText", m.resultScore.transform);
        m.subPanle = Panel("SubmitPanel", ui, "SubmitCancelBtn");
        Kit.Button("SubmitOkBtn", m.subPanle.transform, m.SaveDate);
        // The submit button only opens the panel; SubmitOkBtn saves, and SubmitCancelBtn hides the
        // panel again.
        m.sumbitBtn = Kit.Button("SubmitBtn", ui, () => m.subPanle.SetActive(true)).gameObject;
    }

    // HESS 眼位：设备发来的注视点画成点和线，八个点连成图形后截图、换眼；两眼都有结果后保存
    // 状态：/YanWei/Game/Odd（右眼）、/YanWei/Game/Odd/End、/YanWei/Game/Even（左眼）、
    // /YanWei/Game/Even/End、/YanWei/Game/Save（保存并返回）
    static void YanWei()
    {
        // SpawnPool and YanWeiManager share one object, so GetComponent finds the pool.
        var m = Kit.Add<SpawnPool>("YanWeiManager").gameObject.AddComponent<YanWeiManager>();
        m.pool = m.GetComponent<SpawnPool>();
        // 点和线的预制体
        var pos = Prefab.New("TargetPos");
        pos.AddComponent<Image>().sprite = Kit.Blank("点");
        ((RectTransform)pos.transform).sizeDelta = new Vector2(10, 10);
        var line = Prefab.New("TargetLine");
        line.AddComponent<Image>().sprite = Kit.Blank("线");
        ((RectTransform)line.transform).sizeDelta = new Vector2(100, 2);
        // The pool knows the prefabs by these keys, so the names must match the ones used when
        // spawning.
        m.pool.prefabs.Add("TargetPos", pos.transform);
        m.pool.prefabs.Add("TargetLine", line.transform);

        m.canvasCamera = Kit.Add<Camera>("CanvasCamera");
        var ui = Kit.Add<Canvas>("YanWeiCanvas").transform;
        // 截图区域，点和线画在其中
        m.captureArea = (RectTransform)Kit.Image("CaptureArea", ui, "HESS屏").transform;
        // The capture area is 600x600 and holds PointAndLine, so the points and lines are captured
        // with it.
        m.captureArea.sizeDelta = new Vector2(600, 600);
        m.PointAndLine = Kit.Obj("PointAndLine", m.captureArea).transform;
        m.ScreenshotPreviewRawImage = Kit.Add<RawImage>("ScreenshotPreview", ui);
        var tip = Kit.Text("TipText", ui, "点击开始");

        // 检查距离，发给设备，保存时记下
        var distance = Kit.Input("DistanceInput", ui, "50");
        distance.onEndEdit.AddListener(s => m.OnInputTextChangeValue(distance));
        // 开始：进入右眼状态
        Kit.Button("StartBtn", ui).gameObject.AddComponent<UIChangeState>().GameStateName = m.ChangeStateNamePrefix + "/Odd";
        Kit.Button("CleanBtn", ui, m.CleanPointAndLine);
        Kit.Button("BackMainBtn", ui, m.BackMain);

        // 状态机
        var root = Kit.Add<GameStateUnique>("YanWei").transform;
        var game = Kit.Add<GameStateUnique>("Game", root).transform;
        // The right eye (Odd) comes first and leads to the left eye (Even), which leads to Save.
        EyeState(m, game, "Odd", tip, "右眼：请注视光点", "右眼完成，点击确定检查左眼", m.ChangeStateNamePrefix + "/Even");
        EyeState(m, game, "Even", tip, "左眼：请注视光点", "左眼完成，点击确定保存", m.ChangeStateNamePrefix + "/Save");
        // Save starts inactive like the eye states; its action saves and goes back.
        var save = Kit.Add<GameState>("Save", game, false);
        save.gameObject.AddComponent<YanWeiSaveDataAction>();
        Tip(save.gameObject, tip, "保存中");
    }

    /// <summary>
    /// 一只眼的状态（拖动控制器收这只眼的注视点）和它的 End 状态（截图后进入：确定结果，进入下一个状态）
    /// </summary>
    static void EyeState(YanWeiManager m, Transform game, string eye, Text tip, string tipText, string endTipText, string next)
    {
        // Starts inactive. ControllerName tells the two drag controllers apart by eye.
        var state = Kit.Add<GameStateUnique>(eye, game, false);
        state.gameObject.AddComponent<YanWeiDragController>().ControllerName = eye;
        state.gameObject.AddComponent<YanWeiDragOnMouse>();
        Tip(state.gameObject, tip, tipText);

        // End is a child of the eye state and starts inactive; the result type is the eye name.
        var end = Kit.Add<GameState>("End", state.transform, false);
        var result = end.gameObject.AddComponent<YanWeiSetResultAction>();
        result.Type = eye;
        result.Result = "完成";
        result.GameStateName = next;
        Tip(end.gameObject, tip, endTipText);
        // The OK button is under End, so it shows only once that eye is finished.
        Kit.Button(eye + "OkBtn", end.transform, m.SetYanWeiResult);
    }

    static void Tip(GameObject state, Text tip, string value)
    {
        var action = state.AddComponent<SetTextValueAction>();
        action.text = tip;
        action.value = value;
    }
}
