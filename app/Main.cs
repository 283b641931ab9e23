// The host's start (what the Unity player does before the first scene): takes the web service's
// address, registers the scenes, loads Splash and runs the player loop with its console.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1 || string.IsNullOrWhiteSpace(args[0]))
        {
            Console.Error.WriteLine("usage: mono App.exe http://127.0.0.1:PORT   (the web service's address)");
            return 2;
        }
        Console.OutputEncoding = new UTF8Encoding(false);
        HttpManager.ApiUrl = args[0].Trim().TrimEnd('/');

        Scenes.Register();
        TestScenes.Register();
        SceneManager.LoadScene("Splash");
        PlayerLoop.Run(Console.In, Console.Out);
        // As the player does on quit: every object is destroyed (OnDisable, OnDestroy), so BLManager
        // closes the device link and its receive thread ends.
        PlayerLoop.Reset();
        return 0;
    }
}
