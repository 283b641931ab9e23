/*
 * Builds small scenes in code and checks the scene components' behaviour frame by frame. Scene
 * resets PlayerLoop, registers a builder under one scene name, loads it and runs two frames. Tests
 * then drive clicks, keys and frames through PlayerLoop and assert on texts, transforms and
 * sprites. Obj and Add create objects and components, State creates a hidden GameState that writes
 * a text on entering, and Item wires Liti items by reflection. Sprite, Png and TempDir make the
 * assets the tests load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;

/// <summary>The components the scenes are made of, in a scene built here and run by the engine stand-in.</summary>
public class ComponentTests
{
    [Fact]
    public void GameStates_ButtonClickAndTriggerMoveTheFlowAndWriteTexts()
    {
        Text tip = null, mark = null;
        Scene(() =>
        {
            tip = Add<Text>("Tip");
            var flow = Add<GameState>("Flow");
            // Both states start inactive, and each writes its letter into Tip when entered.
            var a = State<GameState>("StateA", flow.transform, tip, "A");
            var b = State<GameState>("StateB", flow.transform, tip, "B");
            // State names are paths from the root, so the same names are passed to UIChangeState
            // and to GameStateHelper.
            Add<Button>("GoB").gameObject.AddComponent<UIChangeState>().GameStateName = "/Flow/StateB";
            var pad = b.AddComponent<UIChangeStateOnTrigger>();     // B's action: the pad leads back to A while B is on
            pad.targetEventTriggerGO = Obj("Pad");
            pad.GameStateName = "/Flow/StateA";
            pad.Key = KeyCode.Space;
            Add<UIChangeStateOnClick>("Next", a.transform).GameStateName = "/Flow/StateB";
            mark = Add<Text>("Mark");
            // The trigger tracks StateB and runs the SetTextValueAction on Mark only when B is
            // entered.
            var trigger = mark.gameObject.AddComponent<GameStateTrigger>();
            trigger.TrackerGameStateName = "/Flow/StateB";
            trigger.Actions = new GameStateAction[0];
            SetText(mark.gameObject, mark, "in B");
        });
        GameStateHelper.ChangeGameState("/Flow/StateA");
        // Mark stays empty in A, because only entering B writes it.
        Assert.Equal(new[] { "A", "" }, new[] { tip.text, mark.text });
        Assert.False(Host.Shown("StateB"));
        Click("GoB");
        Assert.Equal(new[] { "B", "in B" }, new[] { tip.text, mark.text });
        // Entering one sibling state hides the other.
        Assert.False(Host.Shown("StateA"));
        Click("Pad");
        Assert.Equal("A", tip.text);
        tip.text = "";
        Click("Pad");                       // B was left: its pad entry is gone (a stale one would enter A again)
        Assert.Equal("", tip.text);
        // Next lives under A and is clickable only while A is shown.
        Click("Next");
        Assert.Equal("B", tip.text);
        Time.timeScale = 0.5f;              // 两帧一个物理步，如帧率高于物理步时
        PlayerLoop.Frames(101);             // 过了开头的一秒；按下的一帧有物理步，松开的一帧没有
        // Space is the pad's Key, so pressing it while B is on must return to A, just as the Pad
        // click did.
        PlayerLoop.Execute("key Space");
        PlayerLoop.Frames(2);
        Assert.Equal("A", tip.text);
    }

    [Fact]
    public void GameStateTasks_SerialStepsAdvanceWhenAllActionsFinishAndLoop()
    {
        Text tip = null;
        GameStateSerialUnique steps = null;
        Scene(() =>
        {
            tip = Add<Text>("Tip");
            steps = Add<GameStateSerialUnique>("Steps");
            // Loop makes the finished last step start the first one again.
            steps.Loop = true;
            var first = State<GameStateTask>("One", steps.transform, tip, "1");
            first.AddComponent<GameStateActionTask>();
            first.AddComponent<GameStateActionTask>();
            State<GameStateTask>("Two", steps.transform, tip, "2").AddComponent<GameStateActionTask>();
        });
        // InitGameState enters the first child, One, which writes "1".
        steps.InitGameState();
        var one = GameObject.Find("One").GetComponents<GameStateActionTask>();
        one[0].Finish();
        Assert.Equal("1", tip.text);        // one of its two actions still runs
        one[1].Finish();
        // Only when both of One's tasks are finished does the serial state move on to Two and hide
        // One.
        Assert.Equal("2", tip.text);
        Assert.False(Host.Shown("One"));
        GameObject.Find("Two").GetComponent<GameStateActionTask>().Finish();
        // Two's single task ends the sequence, and Loop re-enters One.
        Assert.Equal("1", tip.text);
        Assert.True(Host.Shown("One") && !Host.Shown("Two"));
    }

    [Fact]
    public void UIHelpers_KeyClickDateImageSpritesAndPointer()
    {
        string dir = TempDir();
        Png(Path.Combine(dir, "photo.png"), 3, 2);
        // The data path is set to dir/Data, so the loader's relative photo.png resolves to the
        // file written into dir.
        Environment.SetEnvironmentVariable("UNITY_DATAPATH", Path.Combine(dir, "Data"));
        var sprites = new[] { Sprite("s1"), Sprite("s2"), Sprite("s3") };
        // SpriteHelper groups are looked up statically by name, and a fresh Guid keeps this group
        // apart from other tests.
        string group = "Digits" + Guid.NewGuid();
        RawImage photo = null;
        Image panel = null;
        SpriteHelper helper = null;
        Text said = null, date = null;
        try
        {
            Scene(() =>
            {
                var ui = Add<Canvas>("UI").transform;
                ui.gameObject.AddComponent<GraphicRaycaster>();
                ui.gameObject.AddComponent<UIHelper>();
                panel = Add<Image>("Panel", ui);
                panel.transform.localPosition = new Vector3(100, 100, 0);
                said = Add<Text>("Said", ui);
                var ok = Add<UIButtonHelper>("Ok", ui);
                ok.Key = KeyCode.Return;
                ok.GetComponent<Button>().onClick.AddListener(() => said.text += "ok");
                // UIDateTimeToText fills the Text added after it on the same object.
                date = Add<UIDateTimeToText>("Date", ui).gameObject.AddComponent<Text>();
                var load = Add<UILoadImage>("Loader", ui);
                load.targetRawImage = photo = Add<RawImage>("Photo", ui);
                load.filePath = "photo.png";        // beside the data folder
                helper = Add<SpriteHelper>("Digits", ui);
                helper.SpriteGroupName = group;
                helper.Sprites = sprites;
                helper.PlayFrameInterval = 0.1f;
            });
            PlayerLoop.Execute("key Return");
            // Return is the Ok button's Key, so pressing it clicks Ok once.
            PlayerLoop.Frames(3);
            Assert.Equal("ok", said.text);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), date.text);
            // The photo loads over several frames, so the test waits for the texture.
            Assert.True(PlayerLoop.RunUntil(() => photo.texture != null, 5));
            Assert.Equal(new[] { 3, 2 }, new[] { photo.texture.width, photo.texture.height });

            Assert.Same(sprites[0], SpriteHelper.GetFristSprite(group));
            Assert.Same(sprites[2], SpriteHelper.GetLastSprite(group));
            SpriteHelper.Play(group, panel);
            // Play shows the first sprite at once, then steps one sprite per PlayFrameInterval of
            // game time.
            Assert.Same(sprites[0], panel.sprite);
            PlayerLoop.Frames(5);
            Assert.Same(sprites[1], panel.sprite);
            PlayerLoop.Frames(15);
            Assert.Same(sprites[2], panel.sprite);
            Object.Destroy(helper.gameObject);  // 场景重新加载：旧的销毁，新的以同名注册
            // One frame lets the destroyed helper leave before a new helper registers the same
            // group.
            PlayerLoop.Frames(1);
            var again = Add<SpriteHelper>("Digits", panel.transform.parent);
            again.SpriteGroupName = group;
            again.Sprites = new[] { Sprite("s4") };
            PlayerLoop.Frames(2);
            Assert.Same(again.Sprites[0], SpriteHelper.GetFristSprite(group));

            // The panel sits at local (100,100), so the screen point (120,90) falls on it, while
            // (400,400) hits nothing.
            Assert.True(UIHelper.IsPointerOverUIObject(new Vector2(120, 90), "Panel"));
            Assert.False(UIHelper.IsPointerOverUIObject(new Vector2(400, 400), ""));
            // The local point is the screen point minus the panel position: (120-100, 90-100) =
            // (20,-10). Unity's Vector2 == compares within a small tolerance.
            Assert.True(new Vector2(20, -10) == UIHelper.ScreenPointToLocalPointInRectangle(panel.rectTransform, new Vector3(120, 90, 0)));
        }
        finally { Environment.SetEnvironmentVariable("UNITY_DATAPATH", null); }
    }

    [Fact]
    public void Motion_RotatesPingPongsFliesBackToPoolAndSetsAnimationSpeed()
    {
        Transform spin = null, pong = null;
        SpawnPool pool = null;
        Scene(() =>
        {
            spin = Add<AutoRotate>("Spin").transform;
            spin.GetComponent<AutoRotate>().eulerAngles = new Vector3(0, 0, 3);
            var p = Add<PingPongMove>("Pong");
            p.TargetPosition1 = new Vector3(10, 0, 0);
            p.TargetPosition2 = new Vector3(0, 20, 0);
            p.MoveDuration = 0.1f;
            pong = p.transform;
            var a = Add<AnimationSpeedController>("Bird");
            a.AnimationSpeed = 2;
            a.AnimationWrapMode = UnityEngine.WrapMode.PingPong;
            pool = Add<SpawnPool>("Birds");
            var flyer = Prefab.New("Flyer").AddComponent<MovePositionUseSpawn>();
            flyer.EndValue = 30;
            flyer.MoveDuration = 0.1f;
            // The pool knows Flyer under that key and spawns copies of its transform.
            pool.prefabs.Add("Flyer", flyer.transform);
        });
        // The controller has set speed 2 and wrap PingPong on the clip named "Take 001" of the
        // scene's Animation.
        var clip = Object.FindObjectOfType<Animation>()["Take 001"];
        Assert.Equal(2f, clip.speed);
        Assert.Equal(UnityEngine.WrapMode.PingPong, clip.wrapMode);

        float z = spin.localEulerAngles.z;
        PlayerLoop.Frames(10);
        // Ten frames with eulerAngles z 3 must add 30 degrees, compared to 3 decimals.
        Assert.Equal(z + 30, spin.localEulerAngles.z, 3);
        foreach (var to in new[] { new Vector3(10, 0, 0), new Vector3(0, 20, 0), new Vector3(10, 0, 0) })
            Assert.True(PlayerLoop.RunUntil(() => pong.localPosition == to, 3), "never reached " + to);

        // The bird is spawned under Sky, outside the pool.
        var bird = pool.Spawn(pool.prefabs["Flyer"], Obj("Sky").transform);
        Assert.True(PlayerLoop.RunUntil(() => !bird.gameObject.activeSelf, 3));
        Assert.Equal(30f, bird.localPosition.y);
        Assert.Same(pool.transform, bird.parent);
        // When the move ends, the bird rises to y 30, is made inactive, is reparented to the pool
        // and is removed from spawned.
        Assert.Empty(pool.spawned);
    }

    [Fact]
    public void Assets_TextureFromFileBundleFromMemoryAndOpenFileKeys()
    {
        string png = Png(Path.Combine(TempDir(), "tex.png"), 3, 2);
        Scene(() => Add<OpenFileController>("Files"));
        var tex = AssetHelper.LoadTextureFromFile(png);
        Assert.Equal(new[] { 3, 2 }, new[] { tex.width, tex.height });
        // Texture v runs upward, so v 0.75 is the upper of the two rows, the bitmap's y 0. u 0.5/3
        // is the centre of column 0, the red pixel. Column 2 at u 2.5/3 is blue, with red 0.
        Assert.Equal(1f, tex.GetPixelBilinear(0.5f / 3, 0.75f).r, 2);     // red top-left pixel
        Assert.Equal(0f, tex.GetPixelBilinear(2.5f / 3, 0.75f).r, 2);

        var request = AssetHelper.CreateAssetFromMemory(png);
        Assert.True(request.isDone);
        // The bundle's private "bytes" field is read to check that it holds exactly the file's
        // bytes.
        var bytes = typeof(AssetBundle).GetField("bytes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(request.assetBundle);
        Assert.Equal(File.ReadAllBytes(png), (byte[])bytes);

        var log = new StringWriter();
        // Opened URLs are logged to PlayerLoop.Out, so a StringWriter captures them. The finally
        // restores the console.
        PlayerLoop.Out = log;
        try { PlayerLoop.Execute("key C"); PlayerLoop.Frames(3); }
        finally { PlayerLoop.Out = Console.Out; }
        var opened = log.ToString().Split('\n').Where(l => l.StartsWith("Application.OpenURL: ")).ToList();
        // Splitting on '\n' leaves a '\r' under CRLF line ends, so it is trimmed before comparing.
        Assert.Equal(new[] { "Application.OpenURL: file:///" + Application.dataPath + "/Resources/c.png" }, opened.Select(l => l.TrimEnd('\r')));
    }

    [Fact]
    public void Client_ConnectsSendsTextReceivesAndCloses()
    {
        var output = new StringWriter();
        // The device writes its own log, such as the received text, into output.
        var device = new Device(10000, output);
        device.Start();
        var console = Console.Out;
        var heard = new StringWriter();
        // The client prints from its receive thread, so Console goes to a synchronized writer.
        // That writer locks on itself, the same gate Read uses.
        var sync = TextWriter.Synchronized(heard);
        Console.SetOut(sync);
        try
        {
            Scene(() => Add<Client>("Client"));
            var client = Object.FindObjectOfType<Client>();
            client.StartUp();
            client.Connect("127.0.0.1");
            Assert.True(PlayerLoop.RunUntil(() => device.Connected, 5));
            client.Send("hello 你好");
            Assert.True(PlayerLoop.RunUntil(() => Read(output, output).Contains("received text: hello 你好"), 5));
            Assert.True(device.Send("ok"));
            // The device's "ok" reaches the client as the bytes of the OK command, and the client
            // prints them after its prefix.
            string ok = "Reveive Msg Form Server:" + System.Text.Encoding.UTF8.GetString(new BluethParamsOK().GenerateBits());
            Assert.True(PlayerLoop.RunUntil(() => Read(sync, heard).Contains(ok + Environment.NewLine), 5));
            client.Close();
            Assert.True(PlayerLoop.RunUntil(() => !device.Connected, 5));

            client.StartUp();                               // 设备断开后接收结束，不再空转打印空消息
            client.Connect("127.0.0.1");
            Assert.True(PlayerLoop.RunUntil(() => device.Connected, 5));
            device.Stop();
            // The pause gives the ended receive loop time to have printed anything before the
            // check.
            System.Threading.Thread.Sleep(300);
            Assert.DoesNotContain("Reveive Msg Form Server:" + Environment.NewLine, Read(sync, heard));
            client.Close();
        }
        finally
        {
            Console.SetOut(console);
            // The device is stopped again in finally so a failure leaves no listener on port
            // 10000.
            device.Stop();
        }
    }

    [Theory]
    [InlineData(-90, "右")]
    [InlineData(0, "上")]
    [InlineData(45, "左")]
    public void ContrastChildInfo_ShowsDirectionAndAlphaAndToggleReportsItsPoint(int angle, string label)
    {
        ToggleGroup group = null;
        Scene(() => group = Add<ToggleGroup>("Chart"));
        var said = new List<Vector3>();
        ContrastChildInfo first = null;
        for (int x = 1; x <= 2; x++)
        {
            var item = Add<ContrastChildInfo>("Mark" + x, group.transform);
            item.image = Add<Image>("E", item.transform);
            item.toggle = Add<Toggle>("Toggle", item.transform);
            item.fangxaing = Add<Text>("Dir", item.transform);
            item.SetToggleGroup(group);
            // Each mark gets point (x,5,9). When its toggle changes, the callback reports x and y
            // with z replaced by 1 for on or 0 for off.
            item.SetImage(Sprite("E"), angle, 0.5f, new Vector3(x, 5, 9), said.Add);
            first = first ?? item;
        }
        Assert.Equal(label, first.fangxaing.text);
        Assert.Equal(0.5f, first.image.color.a, 3);
        // The image turns by the angle, read back in 0-360: -90 shows as 270, and 45 stays 45.
        Assert.Equal((angle + 360) % 360, first.image.transform.localEulerAngles.z, 3);
        Click("Mark1/Toggle");
        Click("Mark2/Toggle");
        // Clicking Mark1 reports it on. In the shared group, Mark2 then turns Mark1 off before
        // reporting itself on, so the off comes first.
        Assert.Equal(new[] { new Vector3(1, 5, 1), new Vector3(1, 5, 0), new Vector3(2, 5, 1) }, said);
    }

    [Fact]
    public void LitiItems_ShiftByEyeAndDepthReportClicksAndChooseAtMostNine()
    {
        var sprite = Sprite("立体");
        var said = new List<string>();
        Transform left = null, right = null, pick = null;
        Scene(() =>
        {
            left = Obj("Grid", Obj("Left_contorl").transform).transform;
            right = Obj("Grid", Obj("Right_contorl").transform).transform;
            pick = Obj("Pick", Obj("Left_contorl").transform).transform;
            // Pick hangs under a second Left_contorl object and is tagged Respawn, apart from the
            // two grids.
            pick.gameObject.tag = "Respawn";
        });
        // offset 10 is halved; far and near shift the shown image opposite ways, mirrored between the eyes
        var shifts = new[] { -5f, 5f, 5f, -5f };
        int k = 0;
        foreach (var grid in new[] { left, right })
            foreach (bool far in new[] { true, false })
            {
                var item = Item<LitiItem>("Old" + k, grid);
                item.Ini(sprite, k, 7, far, true, 10, (level, ok) => said.Add(level + ":" + ok));
                // k runs over left-far, left-near, right-far, right-near. The shifts are -5, 5, 5,
                // -5, with the right image hidden.
                Assert.Equal(shifts[k++], item.left.rectTransform.anchoredPosition.x);
                Assert.False(item.right.gameObject.activeSelf);
            }
        var wrong = Item<LitiItem>("Wrong", left);
        // With the fifth argument false, the right image shows and the left one is not shifted.
        wrong.Ini(sprite, 9, 7, true, false, 10, (level, ok) => said.Add(level + ":" + ok));
        Assert.True(wrong.right.gameObject.activeSelf && wrong.left.rectTransform.anchoredPosition.x == 0);
        Click("Old2");
        Click("Wrong");
        // Old2, level 2 on the right grid, reports 1, and Wrong, level 9, reports 0.
        Assert.Equal(new[] { "2:1", "9:0" }, said);

        var righty = Item<LitiItemNew>("NewR", right);
        righty.Ini(sprite, 1, 1, true, 10, true, false, null);
        Assert.Equal(5f, righty.left.rectTransform.anchoredPosition.x);
        // Built with a null callback, this item has its collider disabled.
        Assert.False(righty.GetComponent<BoxCollider>().enabled);
        said.Clear();
        var items = Enumerable.Range(0, 10).Select(i => Item<LitiItemNew>("New" + i, pick)).ToList();
        items.ForEach(i => i.Ini(sprite, 3, items.IndexOf(i), false, 10, true, false, (l, id, on) => said.Add(id + ":" + on)));
        // Items under Pick with far false shift +5, like a left-grid near item.
        Assert.Equal(5f, items[0].left.rectTransform.anchoredPosition.x);
        items.ForEach(i => Click(i.name));
        Click("New0");
        // The first nine clicks select items 0 to 8. The tenth is refused without a report, and
        // clicking New0 again deselects it.
        Assert.Equal(Enumerable.Range(0, 9).Select(i => i + ":True").Concat(new[] { "0:False" }), said);
        // The check mark's alpha follows selection: 0 for the deselected New0, 1 for New1.
        Assert.Equal(new[] { 0f, 1f }, new[] { items[0].gou.color.a, items[1].gou.color.a });
        Assert.False(items[9].IsSelected);
    }

    // A scene of the objects the builder makes, loaded as Unity loads a scene (life cycle after the build).
    static void Scene(Action build)
    {
        // Reset clears what earlier tests left, and registering the builder again under "Parts"
        // gives each test its own scene.
        PlayerLoop.Reset();
        SceneManager.RegisterScene("Parts", build);
        SceneManager.LoadScene("Parts");
        // Two frames let the loaded objects finish their start-up before the test asserts.
        PlayerLoop.Frames(2);
    }

    /// <summary>
    /// Reads the writer under a lock on gate, so a read never overlaps a write taken under the same
    /// lock.
    /// </summary>
    static string Read(object gate, StringWriter w) { lock (gate) return w.ToString(); }

    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the object's local values relative to the new parent, so set local
        // positions are the ones asserted.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

    static void Click(string path)
    {
        // Execute must reply with an empty string, and any other reply fails the test. One frame
        // then lets the click's handlers run.
        Assert.Equal("", PlayerLoop.Execute("click " + path));
        PlayerLoop.Frames(1);
    }

    // A hidden state that writes its text on entering.
    static GameObject State<T>(string name, Transform parent, Text tip, string value) where T : GameState
    {
        var go = Add<T>(name, parent).gameObject;
        // The state is inactive until a state change enters it, and entering runs the
        // SetTextValueAction.
        go.SetActive(false);
        SetText(go, tip, value);
        return go;
    }

    static void SetText(GameObject go, Text text, string value)
    {
        var action = go.AddComponent<SetTextValueAction>();
        action.text = text;
        action.value = value;
    }

    // An item as the Liti scene holds it: two eye images (and the check mark), a collider and a button calling OnClick.
    static T Item<T>(string name, Transform grid) where T : MonoBehaviour
    {
        var item = Add<T>(name, grid);
        item.gameObject.AddComponent<BoxCollider>();
        foreach (var f in new[] { "left", "right", "gou" })
            typeof(T).GetField(f)?.SetValue(item, Add<Image>(f, item.transform));
        // OnClick is bound by name. CreateDelegate throws if T has no matching parameterless
        // method.
        var click = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), item, "OnClick");
        item.gameObject.AddComponent<Button>().onClick.AddListener(click);
        return item;
    }

    static Sprite Sprite(string name)
    {
        // A blank 4x4 texture with a centred pivot is enough for the tests that only compare
        // sprite identity.
        var s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// Each call makes a new folder named with a Guid, so files never clash between tests.
    /// </summary>
    static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "parts" + Guid.NewGuid().ToString("N"))).FullName;

    // A PNG: blue, with a red top-left pixel.
    static string Png(string path, int w, int h)
    {
        using (var bmp = new Bitmap(w, h))
        {
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    bmp.SetPixel(x, y, x + y == 0 ? System.Drawing.Color.Red : System.Drawing.Color.Blue);
            bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        }
        return path;
    }
}
