/*
 * These tests start the host through Play, then check the screen text it prints and the game's
 * static state. They cover the main menu and its Escape handling, an offline game's world, port
 * and player placement, pausing and returning to the menu, the debug window and its log file, and
 * captions chosen by locale. Every test begins with Play.Menu or Play.Offline, which restarts the
 * host and resets pause, inventory and net number, so no test relies on another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;
using Xunit;

public class StartTests {
    /// <summary>
    /// Asks the operating system for active TCP listeners, so it also sees a listener on this port
    /// opened by any other process.
    /// </summary>
    static bool Listening(int port) {
        return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port);
    }

    [Fact]
    public void MenuPlayShowsModesEscapeGoesBackAndQuitsOnTheMainMenu() {
        Play.Shows(Play.Menu(), "\"Play\"");
        // a mistyped command is refused and the game goes on
        foreach (string typo in new[] { "move 1", "down a 2", "press Wq 5", "press W x", "wait", "wait ten" }) {
            Play.Shows(Play.Do(typo), "\"Play\"");
        }
        Play.Shows(Play.Do("click Play"), "\"OfflineMod\"", "\"MultyPlayer\"");
        string back = Play.Do("press Escape");
        Play.Shows(back, "\"Play\"");
        Assert.DoesNotContain("OfflineMod", back);
        // The first Escape leaves the mode list for the main menu without quitting; only the
        // second Escape, on the main menu, sets Host.Quit.
        Assert.False(Host.Quit);
        Play.Do("press Escape");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void OfflineGameListensMakesTheWorldAndPutsThePlayerOnTheGroundAtTheCentre() {
        string screen = Play.Offline();
        Assert.True(Listening(25537));
        // A started offline game has 16 chunks and 40 objects that are not players, and each
        // object stands on the terrain height at its x and z to three places.
        Assert.Equal(16, ChunksController.AllChunks.Count);
        Assert.Equal(40, ObjectsControl.AllObjs.Count(o => o != null && o.GetComponent<PlayerScript>() == null));
        foreach (AllGOcs o in ObjectsControl.AllObjs.Where(o => o != null && o.GetComponent<PlayerScript>() == null)) {
            Assert.Equal(ChunksController.GetHeight(o.transform.position.x, o.transform.position.z), o.transform.position.y, 3);
        }
        Vector3 me = Play.Me.transform.position;
        Assert.Equal((64f, 64f), (me.x, me.z));
        Assert.True(Physics.Raycast(me, new Vector3(0, -1, 0), out RaycastHit ground, 10));
        // The player stands one unit above the ground found within 10 units below it, and the
        // camera is one unit above the player.
        Assert.Equal(ground.point.y + 1, me.y, 2);
        Assert.Equal(me.y + 1, Camera.main.transform.position.y, 2);
        Play.Shows(screen, "[PauseButton]", "[InvButton]", "[Texs[0]]", "[InvCell] at 1055,495 size 225x225", "[InvCell] at -72,223 size 180x180");
    }

    [Fact]
    public void PauseContinuesAndMainMenuClosesThePortAndANewGameStarts() {
        Play.Offline();
        Play.Shows(Play.Do("press Escape"), "\"Main menu\"", "\"Return game\"");
        Assert.True(GlobalVars.Pause);
        // While paused, the textures drawn over the whole screen must stay the same after another
        // frame.
        Texture[] backdrops = Play.Backdrops;
        Play.Do("wait 1");
        Assert.Equal(backdrops, Play.Backdrops);
        Assert.DoesNotContain("Main menu", Play.Do("click Return game"));
        Assert.False(GlobalVars.Pause);
        // The pause button opens the same pause menu as Escape; Main menu takes one more frame to
        // show the main menu and close port 25537.
        Play.Do("click PauseButton");
        Play.Do("click Main menu");
        Play.Shows(Play.Do("wait 1"), "\"Play\"");
        Assert.False(Listening(25537));
        Play.Do("click Play");
        Play.Do("click OfflineMod");
        Play.Do("wait 130");
        Assert.True(Listening(25537));
        Assert.NotNull(GlobalVars.MyNetGO);
    }

    [Fact]
    public void DebugWindowShowsTheLatestMessageExpandsFoldsAndClears() {
        Play.Menu();
        // the sockets of a game closed just before report their end on their own threads
        System.Threading.Thread.Sleep(500);
        // Clears earlier messages, so the screen holds only the two logged here.
        DebugW.Reset();
        DebugW.Log("first");
        DebugW.LogError("second");
        // Folded, the window shows only the newest message, at y 681.
        string folded = Play.Do("wait 1");
        Assert.Contains("\"second\" at 0,681", folded);
        Assert.DoesNotContain("first", folded);
        // Clicking the bar expands the list, newest first at y 0 and the older one 38 below; a
        // second click folds it again, and the click at the right corner clears it.
        Play.Shows(Play.Do("click 640 700"), "\"second\" at 0,0", "\"first\" at 0,38");
        Assert.Contains("\"second\" at 0,681", Play.Do("click 640 700"));
        Assert.DoesNotContain("second", Play.Do("click 1270 710"));
        File.Delete("Debug.txt");
        // LogFile writes each value as one line of Debug.txt, dropping the line break inside the
        // text and writing the number as text.
        DebugW.LogFile("one\nline");
        DebugW.LogFile(2);
        Assert.Equal(new[] { "oneline", "2" }, File.ReadAllLines("Debug.txt"));
        File.Delete("Debug.txt");
    }

    [Fact]
    public void CaptionsAreRussianOnARussianSystemAndEnglishOtherwise() {
        // LC_ALL belongs to the whole process, so its old value is put back in finally even if an
        // assertion fails.
        string before = Environment.GetEnvironmentVariable("LC_ALL");
        try {
            Environment.SetEnvironmentVariable("LC_ALL", "ru_RU.UTF-8");
            // The operands run left to right, so the click reaches the game still running before
            // Menu restarts the host under the Russian locale; only the joined screens must hold
            // the caption.
            Play.Shows(Play.Do("click Играть") + Play.Menu(), "\"Играть\"");
            Play.Shows(Play.Do("click Играть"), "\"Оффлайн\"", "\"Онлайн\"");
            Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
            // German is not Russian, so the captions fall back to English.
            Play.Shows(Play.Menu(), "\"Play\"");
        } finally {
            Environment.SetEnvironmentVariable("LC_ALL", before);
        }
    }
}
