// The test host: the client started as app/ starts it (its scene builders, Splash), the web service
// stand-in in-process on loopback and, where a test needs it, the device stand-in on 127.0.0.1:10000.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Host : IDisposable
{
    public readonly WebServer Server;
    public Device Device;

    public Host(bool splash = true)
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.GetTempFileName());
        PlayerLoop.Reset();
        DontDestroyMusicClass.isHave = false;
        Server = new WebServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
        int port = FreePort();
        Server.Start(port);
        HttpManager.ApiUrl = "http://127.0.0.1:" + port;
        Scenes.Register();
        TestScenes.Register();
        if (splash)
        {
            SceneManager.LoadScene("Splash");
            Until(() => GameObject.Find("LoginPanel") != null);
        }
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Runs a console command; a command that names no object fails the test.</summary>
    public string Cmd(string line)
    {
        string r = PlayerLoop.Execute(line);
        Assert.False(r.StartsWith("no ") || r.StartsWith("unknown ") || r.StartsWith("not ") || r.StartsWith("bad "), line + ": " + r);
        PlayerLoop.Frames(2);
        return r;
    }

    public void Cmds(params string[] lines)
    {
        foreach (var l in lines) Cmd(l);
    }

    public void Until(Func<bool> condition, float seconds = 15)
    {
        Assert.True(PlayerLoop.RunUntil(condition, seconds), "timed out");
    }

    public static bool Shown(string path) => GameObject.Find(path) != null;

    public static string Text(string path)
    {
        var go = GameObject.Find(path);
        Assert.True(go != null, "no object " + path);
        var t = go.GetComponent<Text>();
        return t != null ? t.text : go.GetComponent<InputField>().text;
    }

    /// <summary>Waits for the dialog and closes it, giving its text.</summary>
    public string Dialog()
    {
        Until(() => Shown("DialogPanel"));
        string text = Text("DialogText");
        Cmd("click Ok");
        return text;
    }

    public void Login()
    {
        Cmds("type UserName hospital", "type PassWord 123456", "click Login");
        Until(() => Shown("UserInfoPanel"));
    }

    public void AddPerson(string name)
    {
        Cmds("click AddPerson", "type NameInput " + name, "type PhoneInput 13800000000",
            "click BirthdayBtn", "click LastYear", "click Day15", "click SaveUser");
        Until(() => Shown("UserInfoPanel") && GameObject.Find("UserInfoPanel").GetComponentsInChildren<UserInfoUI>().Any(u => u.userInfo != null && u.userInfo.name == name));
    }

    /// <summary>Logs in, adds a person, gives the account a balance and opens the check panel.</summary>
    public void OpenCheck(int balance = 3)
    {
        Login();
        AddPerson("张三");
        Server.SetBalance("1", balance);
        Cmd("click UserInfo0/Check");
        Until(() => Shown("CheckPanel"));
    }

    /// <summary>Starts the device stand-in and connects the client's BL object to it.</summary>
    public void ConnectDevice()
    {
        Device = new Device(10000, TextWriter.Null);
        Device.Start();
        var bl = GameObject.Find("BL").GetComponent<BLManager>();
        bl.Init();
        bl.Connect("127.0.0.1");
        Until(() => bl.deviceConnected && Device.Connected);
    }

    /// <summary>Sends a device line and lets the client handle it.</summary>
    public void Say(params string[] lines)
    {
        foreach (var l in lines)
        {
            Assert.True(Device.Send(l), l);
            PlayerLoop.RunUntil(() => false, 0.15f);
        }
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        Server.Stop();
        if (Device != null) Device.Stop();
    }
}
