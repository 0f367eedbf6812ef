using System.Linq;
using UnityEngine;
using Xunit;

// Drives the game through the host's scenes and commands, as a user at the host would.
public static class Play {
    /// <summary>
    /// A loopback address at port 1, which every game gets as its master unless a test passes its
    /// own.
    /// </summary>
    public const string NoMaster = "127.0.0.1:1";

    public static string Menu(params string[] args) {
        // Frames advance only on commands until Until turns real time on.
        Host.RealTime = false;
        // as the game at its start: these statics outlive a game
        GlobalVars.Pause = GlobalVars.Inventory = false;
        GlobalVars.MyNetNum = -2;
        Host.Start(args.Contains("--master") ? args : args.Concat(new[] { "--master", NoMaster }).ToArray());
        // Returns the screen after 70 frames, once the menu is drawn.
        return Do("wait 70");
    }

    public static string Offline(params string[] args) {
        Menu(args);
        // The seed is set before Play is clicked, so each offline game makes the same world.
        Rand.Seed = 4242;
        Do("click Play");
        Do("click OfflineMod");
        return Do("wait 130");
    }

    public static string Do(string command) {
        Host.Command(command);
        return Host.Screen();
    }

    // Lets frames run in real time until the condition holds (at most the given frames).
    public static void Until(System.Func<bool> done, int frames) {
        Host.RealTime = true;
        for (int i = 0; i < frames && !done(); i++) {
            Host.Frame();
        }
        Host.RealTime = false;
        Assert.True(done());
    }

    // The textures drawn over the whole screen in the last frame.
    public static Texture[] Backdrops { get { return GUI.drawn.Where(d => d.rect.width == Screen.width && d.rect.height == Screen.height).Select(d => d.texture).ToArray(); } }

    public static GameObject Me { get { return GlobalVars.MyNetGO.gameObject; } }

    /// <summary>
    /// A plain substring match, so callers quote a caption to keep it from matching inside a longer
    /// one.
    /// </summary>
    public static void Shows(string screen, params string[] names) {
        foreach (string name in names) {
            Assert.Contains(name, screen);
        }
    }
}

// A second game: the host in a child process, driven through its standard input.
public sealed class Child : System.IDisposable {
    readonly System.Diagnostics.Process process;
    readonly System.Text.StringBuilder output = new System.Text.StringBuilder();

    public Child(params string[] args) {
        System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("dotnet") {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        // Each argument goes in on its own, so none needs quoting.
        start.ArgumentList.Add(System.IO.Path.Combine(System.AppContext.BaseDirectory, "host.dll"));
        foreach (string a in args) {
            start.ArgumentList.Add(a);
        }
        process = System.Diagnostics.Process.Start(start);
        // Lines arrive on another thread, so every read and write of the buffer takes its lock.
        process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
        process.BeginOutputReadLine();
    }

    public string Output { get { lock (output) { return output.ToString(); } } }

    // Runs the command there while this game's frames go on; gives the screen it printed after it.
    public string Do(string command) {
        string echo = "> " + command + "\n";
        // Counts the echoes so far, which lets the same command be sent twice and the new reply
        // still be told apart.
        int before = Output.Split(echo).Length;
        process.StandardInput.WriteLine(command);
        // The camera line ends a printed screen, so this never returns half of one.
        Play.Until(() => Output.Split(echo).Length > before && After(echo).Split('\n').Any(l => l.StartsWith("camera (") || l == "no camera"), 1800);
        return After(echo);
    }

    // What was printed after the last echo of the command: the screen ends with its camera line.
    string After(string echo) {
        string[] parts = Output.Split(echo);
        return parts[parts.Length - 1];
    }

    public void Dispose() {
        if (!process.HasExited) {
            process.Kill();
        }
        // Waits even after a kill, so the child is gone before the next test starts.
        process.WaitForExit();
    }
}
