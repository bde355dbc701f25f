// Server stand-in's start: `mono Server.exe <Resources folder> [<stubs/Server folder>]`; runs until stopped.
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        string resources = args.Length > 0 ? args[0] : "Resources";
        string dir = args.Length > 1 ? args[1] : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(resources)), "stubs", "Server");
        EntranceServer server = new EntranceServer(resources, dir);
        server.SettingsFile = Path.Combine(dir, "settings.json");
        Console.WriteLine("server stand-in on http://127.0.0.1:" + server.Port + "/ (game " + server.Net.Game.Port
            + ", battle " + server.Net.Battle.Port + ", remote control " + server.Net.Remote.Port + ")");
        Thread.Sleep(Timeout.Infinite);
    }
}
