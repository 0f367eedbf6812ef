// Does Unity's part: starts the game, runs its frames 60 times a second, passes the user's typed input in
// and prints what the game draws. Usage: dotnet run --project host [-- --comercial] [--sensor] [--master HOST:PORT]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Fixed step passed to every Engine.Frame call, so game time advances 1/60 s per frame whether or
/// not frames are paced to the clock.
/// </summary>
public static class Host {
    public const float FrameTime = 1f / 60;
    /// <summary>
    /// When false, Frame never sleeps, so a command like "wait 120" finishes as fast as the game
    /// can compute it; Main sets it true.
    /// </summary>
    public static bool RealTime;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Clock time in seconds before which the next paced frame must not start.
    /// </summary>
    static double nextFrame;
    /// <summary>
    /// True from a Began pointer until the Ended one; Pointer uses it to decide whether a finger is
    /// reported.
    /// </summary>
    static bool held;

    // As in Unity, an exception on one of the game's socket threads is written to the console and the game goes on.
    static Host() {
        System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Console.WriteLine(e); return true; });
    }

    /// <summary>
    /// Input and Engine keep their state in statics, so keys, touches, the held flag and the quit
    /// flag are cleared before scene 0 loads; without this a second Start would inherit them from
    /// the last run.
    /// </summary>
    public static void Start(string[] args) {
        Scenes.Comercial = args.Contains("--comercial");
        Scenes.Sensor = args.Contains("--sensor");
        int master = Array.IndexOf(args, "--master");
        if (master >= 0 && master + 1 < args.Length) {
            string[] address = args[master + 1].Split(':');
            Scenes.MasterIP = address[0];
            Scenes.MasterPort = int.Parse(address[1]);
        }
        Input.keys.Clear();
        Input.fingers.Clear();
        held = false;
        Engine.quit = false;
        Scenes.Register();
        Engine.Load(0);
    }

    public static bool Quit { get { return Engine.quit; } }

    public static void Frame() {
        if (RealTime) {
            double wait = nextFrame - clock.Elapsed.TotalSeconds;
            // A negative wait means this frame is already late, so it runs at once.
            if (wait > 0) {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            // Advancing from the later of nextFrame and one step before now prevents a burst of
            // catch-up frames after a stall: with the clock at 10.0 s and nextFrame at 9.5 s,
            // nextFrame becomes 10.0 s, so only one frame runs unpaced instead of about 30 in a
            // row.
            nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds - FrameTime) + FrameTime;
        }
        Engine.Frame(FrameTime);
        // Ended touches are dropped and the rest turn Stationary, so a Began, Moved or Ended phase
        // is seen by exactly one game frame, as in Unity.
        Input.fingers = Input.fingers.Where(f => f.phase != TouchPhase.Ended)
            .Select(f => new Touch { fingerId = f.fingerId, position = f.position, phase = TouchPhase.Stationary }).ToList();
    }

    public static void Frames(int count) {
        // Stops early once the game has quit, so count is an upper bound.
        for (int i = 0; i < count && !Quit; i++) {
            Frame();
        }
    }

    // Pointer at a GUI point (origin top left): the mouse, or with --sensor one finger that also moves the mouse and holds Mouse0.
    static void Pointer(float x, float y, TouchPhase phase) {
        // GUI y grows down from the top and mouse y up from the bottom, so y is flipped: with
        // screen height H, GUI point (100, 300) becomes mouse (100, H - 300).
        Input.mouse = new Vector3(x, UnityEngine.Screen.height - y, 0);
        if (phase == TouchPhase.Ended) {
            Input.keys.Remove(KeyCode.Mouse0);
        } else if (phase == TouchPhase.Began) {
            Input.keys.Add(KeyCode.Mouse0);
        }
        // Moved keeps held only if it already was, so a "move" with no "down" before it moves the
        // mouse without reporting a finger.
        held = phase != TouchPhase.Ended && (held || phase == TouchPhase.Began);
        // The Ended touch is published once so the game sees the lift; Frame drops it after the
        // next game frame.
        if (Scenes.Sensor && (held || phase == TouchPhase.Ended)) {
            Input.fingers = new[] { new Touch { fingerId = 0, position = new Vector2(Input.mouse.x, Input.mouse.y), phase = phase } }.ToList();
        }
    }

    /// <summary>
    /// Runs one typed command (click, down, move, up, press or wait) and the frames it needs; a
    /// malformed or unknown command is reported on the console and runs no frames.
    /// </summary>
    public static void Command(string line) {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        // Everything after the first word with inner spaces kept, so a caption such as "Create
        // server" can be clicked by name.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        Vector2 at;
        int count = 1;
        switch (words[0]) {
            case "click":
                // Two numbers are a GUI point; anything else, including numbers that fail to
                // parse, is looked up as a caption or texture name drawn in the last frame.
                if (words.Length == 3 && Number(words[1], out at.x) && Number(words[2], out at.y)) {
                } else if (!Find(rest, out at)) {
                    Console.WriteLine("nothing drawn as \"" + rest + "\"");
                    return;
                }
                // Mouse0 is down for exactly one frame and up for the next, so a GUI.Button that
                // reports while Mouse0 is held fires on that one frame.
                Pointer(at.x, at.y, TouchPhase.Began);
                Frame();
                Pointer(at.x, at.y, TouchPhase.Ended);
                Frame();
                break;
            case "down":
            case "move":
                if (words.Length != 3 || !Number(words[1], out at.x) || !Number(words[2], out at.y)) {
                    Console.WriteLine("bad command: " + line.Trim());
                    return;
                }
                Pointer(at.x, at.y, words[0] == "down" ? TouchPhase.Began : TouchPhase.Moved);
                // Two frames let the Began or Moved phase be seen and then settle to Stationary.
                Frames(2);
                break;
            case "up":
                // Releases where the mouse already is; its y is turned back into a GUI y because
                // Pointer flips it again.
                Pointer(Input.mouse.x, UnityEngine.Screen.height - Input.mouse.y, TouchPhase.Ended);
                Frames(2);
                break;
            case "press":
                KeyCode key;
                // The key must be a KeyCode member name such as LeftShift; the optional third word
                // is how many frames to hold it, default 1.
                if (words.Length < 2 || !Enum.TryParse(words[1], out key) || words.Length > 2 && !int.TryParse(words[2], out count)) {
                    Console.WriteLine("bad command: " + line.Trim());
                    return;
                }
                // E.g. "press W 60" holds W for 60 frames, one second of game time, then runs one
                // frame with it released so the game sees it go up.
                Input.keys.Add(key);
                Frames(count);
                Input.keys.Remove(key);
                Frame();
                break;
            case "wait":
                if (words.Length < 2 || !int.TryParse(words[1], out count)) {
                    Console.WriteLine("bad command: " + line.Trim());
                    return;
                }
                Frames(count);
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Invariant culture, so "1.5" parses the same under any system locale.
    /// </summary>
    static bool Number(string s, out float f) { return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f); }

    // The centre of the element drawn last frame with this caption or texture name.
    public static bool Find(string name, out Vector2 centre) {
        foreach (GUI.Drawn d in GUI.drawn) {
            if (d.text == name || d.texture != null && d.texture.name == name) {
                centre = new Vector2(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2);
                return true;
            }
        }
        centre = new Vector2();
        return false;
    }

    // Each caption and each named texture drawn in the last frame, then the main camera.
    public static string Screen() {
        StringBuilder s = new StringBuilder();
        foreach (GUI.Drawn d in GUI.drawn) {
            string what = !string.IsNullOrEmpty(d.text) ? "\"" + d.text + "\"" : d.texture != null && !string.IsNullOrEmpty(d.texture.name) ? "[" + d.texture.name + "]" : null;
            if (what != null) {
                s.AppendLine(what + " at " + (int)d.rect.x + "," + (int)d.rect.y + " size " + (int)d.rect.width + "x" + (int)d.rect.height);
            }
        }
        Camera cam = Camera.main;
        s.AppendLine(cam == null ? "no camera" : "camera " + cam.transform.position + " rotation " + cam.transform.eulerAngles);
        return s.ToString();
    }

    public static void Main(string[] args) {
        RealTime = true;
        Start(args);
        // Console lines are read on a separate thread into this queue, so frames keep running at
        // 60 per second while nothing is typed.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) {
                lines.Add(line);
            }
            // At end of input the loop below stops once the queue is empty.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Frame();
        Console.Write(Screen());
        while (!Quit) {
            // Each line is run, echoed and followed by the screen it left; with no line waiting,
            // one idle frame runs instead.
            if (lines.TryTake(out string line)) {
                Command(line);
                Console.WriteLine("> " + line);
                Console.Write(Screen());
            } else if (lines.IsCompleted) {
                break;
            } else {
                Frame();
            }
        }
        Console.Out.Flush();
        // Exit ends the process even if threads the game started are still running.
        Environment.Exit(0);
    }
}
