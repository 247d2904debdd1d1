// Test helpers: a fresh scene built by the start program's builders, frames stepped at the start's 40 fps, typed
// commands run through the start's Commands, and the lines the native kernel and user32 stand-ins printed.
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    public static readonly string Dir = Directory.CreateTempSubdirectory("game-tests").FullName;
    static readonly Commands commands = new Commands();
    static string kernelOut;

    public static UIControl UI { get { return UIControl.GetInstance(); } }
    public static UIEvent Events { get { return UIEvent.GetInstance(); } }

    /// <summary>Loads a scene afresh ("kernel" or "test" mode) with its own prefs file (saved key "KEY") and runs its first frame.</summary>
    public static void Start(string mode = "kernel", string prefs = null, string scene = null)
    {
        Engine.Reset();
        Application.quitRequested = false;
        GameState.isComplete = true;
        GameLogic.score = 0;
        PlayerPrefs.path = prefs ?? Path.Combine(Dir, Guid.NewGuid() + ".prefs");
        if (!PlayerPrefs.HasKey("KeyValue")) PlayerPrefs.SetString("KeyValue", "KEY");
        kernelOut = Path.Combine(Dir, Guid.NewGuid() + ".kernel");
        setenv("KERNEL_OUT", kernelOut, 1);
        Scenes.Register(mode);
        SceneManager.LoadScene(scene ?? CMD.GAME_NAME);
        Step(0.025f);
    }

    public static void Step(float seconds)
    {
        for (int i = (int)Math.Round(seconds / 0.025f); i > 0; i--) Engine.Step(0.025f);
    }

    /// <summary>Runs typed lines as the start does, one frame after each (more for "wait").</summary>
    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Step(Math.Max(commands.Execute(line), 0.025f));
    }

    /// <summary>The kernel menu, then a round started by the server with 3 ropes.</summary>
    public static void Round()
    {
        Start();
        Do("scene free 250 600", "wait 1.3", "click btnMenuStart", "msg 100 1000 10 3");
    }

    /// <summary>A normal herd (types 3 4 1 2) running 8 s with a still loop: cow 0's head is under it 3.25-3.75 s in.</summary>
    public static void Run(int timeOut = 20)
    {
        Do("msg 101 1 0 2 2 1.4 0.4 8 1 " + timeOut + " 0 0 3 4 1 2 0 0 0 0 0 0");
    }

    public static string Sent { get { return File.Exists(kernelOut) ? File.ReadAllText(kernelOut) : ""; } }

    public static string Shown(Image image) { return image.sprite == null ? null : image.sprite.name; }

    public static string Played(AudioSource source) { return source.played.Count == 0 ? null : source.played[source.played.Count - 1]; }

    public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}
