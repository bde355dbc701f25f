// The start, doing only the engine's part of a device: sets the data folders, loads the boot object
// with GameCreate as the first scene would (Resources/Scene/Start), and runs frames on the wall
// clock until the game quits or the given number of frames has passed (then it quits the game).
// It is the device's screen and touch too: lines typed on the console are "click <object path>"
// (NGUI's OnClick to that object), "screen" (prints the text of the labels on screen, as at the end)
// and "quit".
//   mono Player.exe [--frames N] [--resources DIR] [--data DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 0;
        string resources = "Resources";
        string data = ".player-data";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
            else if (args[i] == "--resources") resources = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
        }
        Directory.CreateDirectory(data);
        EngineLoop.Init(resources, data);
        EngineLoop.RealTime = true;
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scene/Start")).name = "Start";
        Queue<string> commands = new Queue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lock (commands) commands.Enqueue(line.Trim());
            }
        }) { IsBackground = true }.Start();
        for (int n = 0; !EngineLoop.QuitRequested && (frames <= 0 || n < frames); n++)
        {
            lock (commands)
            {
                while (commands.Count > 0) Command(commands.Dequeue());
            }
            EngineLoop.Frame();
        }
        if (!EngineLoop.QuitRequested)
        {
            Application.Quit();
            EngineLoop.Frame();
        }
        PrintScreen();
        return 0;
    }

    static void Command(string line)
    {
        if (line == "screen")
        {
            PrintScreen();
        }
        else if (line == "quit")
        {
            Application.Quit();
        }
        else if (line.StartsWith("click "))
        {
            GameObject go = GameObject.Find(line.Substring(6).Trim());
            if (go == null) Console.WriteLine("no object " + line.Substring(6));
            else go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    static void PrintScreen()
    {
        Console.WriteLine("---- screen ----");
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
            {
                Console.WriteLine(Path(label.transform) + ": " + label.text.Replace("\n", " / "));
            }
        }
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
