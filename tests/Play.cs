using System.Linq;
using UnityEngine;
using Xunit;

// Drives the game through the host's scenes and commands, as a user at the host would.
public static class Play {
    public const string NoMaster = "127.0.0.1:1";

    public static string Menu(params string[] args) {
        Host.RealTime = false;
        GlobalVars.Pause = GlobalVars.Inventory = false;
        Host.Start(args.Contains("--master") ? args : args.Concat(new[] { "--master", NoMaster }).ToArray());
        return Do("wait 70");
    }

    public static string Offline(params string[] args) {
        Menu(args);
        Rand.Seed = 4242;
        Do("click Play");
        Do("click OfflineMod");
        return Do("wait 130");
    }

    public static string Do(string command) {
        Host.Command(command);
        return Host.Screen();
    }

    public static GameObject Me { get { return GlobalVars.MyNetGO.gameObject; } }

    public static void Shows(string screen, params string[] names) {
        foreach (string name in names) {
            Assert.Contains(name, screen);
        }
    }
}
