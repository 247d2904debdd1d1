// The console program that does the engine's part: registers the scenes, loads the first one and runs the frames in
// real time, executing the commands typed on standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string mode = args.Length > 0 ? args[0] : "";
        if (mode != "test" && mode != "kernel" && mode != "timers")
        {
            Console.WriteLine("usage: dotnet run --project start -- test|kernel|timers [KEY]");
            return 1;
        }
        PlayerPrefs.path = AppContext.BaseDirectory + "PlayerPrefs.txt";
        // The screenshot goes to the Desktop folder, which a desktop OS has.
        Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);
        Scenes.Register(mode);
        SceneManager.LoadScene(mode == "timers" ? "Timers" : "Loading");

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) lines.Enqueue(l); }) { IsBackground = true }.Start();
        Commands commands = new Commands();
        Stopwatch clock = Stopwatch.StartNew();
        double next = 0;
        float resume = 0;
        while (true)
        {
            while (!Application.quitRequested && Time.time >= resume && lines.TryDequeue(out string line)) resume = Time.time + commands.Execute(line);
            if (Application.quitRequested) return 0;
            float frame = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 40);
            Engine.Step(frame);
            next += frame;
            double ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else next = clock.Elapsed.TotalSeconds;
        }
    }
}
