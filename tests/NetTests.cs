/*
 * Tests multiplayer: the test process plays one game through Play, a Child driven by the same
 * commands plays another, and each test runs its own MasterServer.Server on a separate loopback
 * port. Since answers arrive over sockets, state is polled with Play.Until instead of being
 * checked once. List and Register speak the master's text protocol directly, where '|' ends each
 * message.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class NetTests {
    static string Master(int port) { return "127.0.0.1:" + port; }

    // What the master server answers a menu.
    static string List(int port) {
        using (TcpClient c = new TcpClient("127.0.0.1", port)) {
            c.GetStream().Write(Encoding.UTF8.GetBytes("GS|"));
            byte[] buffer = new byte[1024];
            return Encoding.UTF8.GetString(buffer, 0, c.GetStream().Read(buffer, 0, buffer.Length));
        }
    }

    // A master server on this port for the length of one test.
    static void WithMaster(int port, Action run) {
        MasterServer.Server master = new MasterServer.Server(port);
        master.Start();
        try {
            run();
        } finally {
            master.Stop();
        }
    }

    /// <summary>
    /// The master puts the sender's IP after "S@", so the entry is looked for without those two
    /// characters. The returned client must stay open, since the master drops an entry when its
    /// connection closes.
    /// </summary>
    static TcpClient Register(int port, string entry) {
        TcpClient c = new TcpClient("127.0.0.1", port);
        c.GetStream().Write(Encoding.UTF8.GetBytes(entry));
        Play.Until(() => List(port).Contains(entry.Substring(2)), 300);
        return c;
    }

    /// <summary>
    /// Read from the first Menu found among the objects; null reads as empty.
    /// </summary>
    static string ServersData { get { return Engine.objects.Select(g => g.GetComponent<Menu>()).First(m => m != null).ServersData ?? string.Empty; } }

    static Vector3 CameraIn(string screen) {
        // Takes the last "camera (x, y, z)" line; Substring(8) skips "camera (" and the rest
        // splits on ", ".
        string line = screen.Split('\n').Last(l => l.StartsWith("camera ("));
        float[] v = line.Substring(8, line.IndexOf(')') - 8).Split(", ").Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    // The joiner picks the entry from its server list, asked again (every 2 s) until the master's answer has come.
    static void Join(Child b, string entry) {
        b.Do("wait 70");
        b.Do("click Play");
        // Up to five tries 120 frames apart; the assertion below fails if the entry still isn't
        // shown.
        for (int i = 0; i < 5 && !b.Do("click MultyPlayer").Contains("\"" + entry + "\""); i++) {
            b.Do("wait 120");
        }
        Assert.Contains("\"" + entry + "\"", b.Do("wait 1"));
        b.Do("click " + entry);
    }

    // The stack of each exception thrown inside Net's or MSPlugin's ExitPlayer, on any thread, while the steps run.
    static string[] ThrownInExitPlayer(Action run) {
        System.Collections.Concurrent.ConcurrentBag<string> stacks = new System.Collections.Concurrent.ConcurrentBag<string>();
        EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs> seen = (s, e) => {
            string stack = Environment.StackTrace;
            // The handler runs on the throwing thread, so its stack trace includes ExitPlayer
            // whenever the exception is raised inside it, even if it is caught later.
            if (stack.Contains("at Net.ExitPlayer(") || stack.Contains("at MSPlugin.ExitPlayer(")) {
                stacks.Add(stack);
            }
        };
        AppDomain.CurrentDomain.FirstChanceException += seen;
        try {
            run();
        } finally {
            AppDomain.CurrentDomain.FirstChanceException -= seen;
        }
        return stacks.ToArray();
    }

    /// <summary>
    /// Placed pieces are on layer 0, unlike the layer 2 preview.
    /// </summary>
    static int Placed { get { return Engine.objects.Count(g => g.layer == 0 && g.GetComponent<BuildObj>() != null); } }

    [Fact]
    public void ServerListShowsHostsAndCreateServerAndWithoutAnyGoesBackToTheModes() {
        Play.Menu();
        Play.Do("click Play");
        Play.Do("click MultyPlayer");
        Play.Shows(Play.Do("wait 1"), "\"OfflineMod\"", "\"MultyPlayer\"");
        // a master server that doesn't answer yet: the menu comes up at once all the same
        TcpListener slow = new TcpListener(IPAddress.Loopback, 0);
        // Nothing is ever accepted or answered on this listener, yet Play.Menu must return within
        // 10 seconds.
        slow.Start(1);
        int slowPort = ((IPEndPoint)slow.LocalEndpoint).Port;
        using (TcpClient first = new TcpClient("127.0.0.1", slowPort))
        using (TcpClient second = new TcpClient("127.0.0.1", slowPort)) {
            System.Diagnostics.Stopwatch started = System.Diagnostics.Stopwatch.StartNew();
            Play.Menu("--master", Master(slowPort));
            Assert.True(started.Elapsed.TotalSeconds < 10);
            Play.Do("click Play");
            Play.Do("click MultyPlayer");
            Play.Shows(Play.Do("wait 1"), "\"OfflineMod\"");
        }
        slow.Stop();
        WithMaster(18901, () => Assert.Empty(ThrownInExitPlayer(() => {
            Play.Menu("--master", Master(18901));
            Play.Do("click Play");
            // "|" is the master's answer for an empty list.
            Play.Until(() => ServersData == "|", 300);
            Play.Do("click MultyPlayer");
            Play.Shows(Play.Do("wait 1"), "\"OfflineMod\"");
            // An entry for port 25599 with 3 of 10 players, shown as "Gone 3/10"; with nothing
            // listening there, joining goes to level 1 and falls back to level 0.
            using (TcpClient other = Register(18901, "S@25599@1@Gone@10@3@|")) {
                Play.Until(() => ServersData.Contains("Gone"), 300);
                Play.Do("click MultyPlayer");
                string list = Play.Do("wait 30");
                Play.Shows(list, "\"Create server\"", "\"Gone 3/10\"");
                Assert.DoesNotContain("OfflineMod", list);
                Play.Do("click Gone 3/10");
                Play.Until(() => Application.loadedLevel == 1, 300);
                Play.Until(() => Application.loadedLevel == 0, 300);
                Play.Shows(Play.Do("wait 1"), "\"Play\"");
                // a server that takes the joiner and then drops the connection: back to the menu
                TcpListener lost = new TcpListener(IPAddress.Loopback, 25599);
                lost.Start();
                Play.Do("wait 70");
                Play.Do("click Play");
                Play.Until(() => ServersData.Contains("Gone"), 300);
                Play.Do("click MultyPlayer");
                Play.Do("wait 30");
                Play.Do("click Gone 3/10");
                Play.Until(() => Application.loadedLevel == 1 && Net.IClient, 300);
                Socket taken = lost.AcceptSocket();
                // Linger of zero makes Close reset the connection at once instead of closing it
                // normally.
                taken.LingerState = new LingerOption(true, 0);
                taken.Close();
                lost.Stop();
                Play.Until(() => Application.loadedLevel == 0, 300);
                Play.Shows(Play.Do("wait 30"), "\"Play\"");
            }
        })));
    }

    [Fact]
    public void ClientJoinsTheSameWorldSeesTheHostAndItsMovesAndBuildsAndLaterJoinersGetThem() {
        WithMaster(18902, () => {
            using (Child a = new Child("--master", Master(18902))) {
                a.Do("wait 70");
                a.Do("click Play");
                a.Do("click OfflineMod");
                Vector3 aView = CameraIn(a.Do("wait 130"));
                Play.Menu("--master", Master(18902));
                Play.Do("click Play");
                // The Child's offline game registers as "STF Server" with 1 of 100 players.
                Play.Until(() => ServersData.Contains("STF Server@100@1@"), 300);
                Play.Shows(Play.Do("click MultyPlayer"), "\"STF Server 1/100\"", "\"Create server\"");
                Play.Do("click STF Server 1/100");
                // The joiner's camera is at the host's camera height and at x and z 64.
                Play.Until(() => Net.IClient && Camera.main != null && Math.Abs(Camera.main.transform.position.y - aView.y) < 0.01f, 600);
                Assert.Equal((64f, 64f), (Camera.main.transform.position.x, Camera.main.transform.position.z));
                // Index -1 gives the host's player as the joiner sees it.
                Transform host = InOutPlayersControlSys.GetPlayer(-1).transform;
                Play.Until(() => Vector3.Distance(host.position, aView) < 2 && host.localScale.y == 1, 300);
                // Holding W for 60 frames must carry the host's player past z 67 on the joiner's
                // side.
                a.Do("press W 60");
                Play.Until(() => host.position.z > 67, 300);
                int placed = Placed;
                // A piece placed by either side must show up on the other.
                a.Do("click Texs[0]");
                a.Do("press LeftControl");
                Play.Until(() => Placed == placed + 1, 300);
                Play.Do("click Texs[0]");
                Play.Do("press LeftControl");
                Play.Until(() => Placed == placed + 2, 300);
                Assert.NotEqual(0.01f, Net.Ping);
                // After leaving and joining again, the joiner must receive both pieces.
                Play.Do("click PauseButton");
                Play.Do("click Main menu");
                Play.Do("wait 1");
                Play.Do("click Play");
                Play.Until(() => ServersData.Contains("STF Server@100@1@"), 600);
                Play.Do("click MultyPlayer");
                Play.Do("click STF Server 1/100");
                Play.Until(() => Net.IClient && Placed == 2, 600);
            }
        });
    }

    [Fact]
    public void HostSeesAJoinersMovesAndTheListCountUntilItLeaves() {
        WithMaster(18903, () => {
            Play.Offline("--master", Master(18903));
            Play.Until(() => List(18903).Contains("STF Server@100@1@"), 300);
            using (Child b = new Child("--master", Master(18903))) {
                Join(b, "STF Server 1/100");
                Play.Until(() => InOutPlayersControlSys.GetPlayersCount() == 2, 600);
                Transform joiner = InOutPlayersControlSys.GetPlayer(0).transform;
                // The master's list shows the player count going from 1 to 2 and back to 1 once
                // the joiner leaves.
                Play.Until(() => List(18903).Contains("@100@2@"), 300);
                b.Do("wait 70");
                float z = joiner.position.z;
                b.Do("press W 60");
                Play.Until(() => joiner.position.z > z + 3, 300);
                b.Do("click PauseButton");
                b.Do("click Main menu");
                // A destroyed Unity object tests false, so the joiner's player must be gone.
                Play.Until(() => InOutPlayersControlSys.GetPlayersCount() == 1 && !joiner, 300);
                Play.Until(() => List(18903).Contains("@100@1@"), 300);
            }
        });
    }

    [Fact]
    public void DedicatedServerHasNoOwnPlayerShowsItsCameraAndMovesJoinersFromTheirButtons() {
        WithMaster(18904, () => {
            // A registered entry keeps the list from being empty, so the list with "Create server"
            // is shown.
            using (TcpClient other = Register(18904, "S@25599@0@Other@100@0@|")) {
                Play.Menu("--comercial", "--master", Master(18904));
                Play.Do("click Play");
                Play.Until(() => ServersData.Contains("Other"), 300);
                Play.Do("click MultyPlayer");
                Play.Do("click Create server");
                Play.Until(() => Net.IServer && Camera.main != null, 300);
                // The dedicated server has no player of its own and shows the camera named
                // CAMSCamera.
                Assert.Equal(("CAMSCamera", 0, true), (Camera.main.gameObject.name, InOutPlayersControlSys.GetPlayersCount(), Net.ComercialServer));
                // It registers port 25538 with 0 of 100 players.
                Play.Until(() => List(18904).Contains("@25538@1@STF Server@100@0@"), 300);
                using (Child b = new Child("--master", Master(18904))) {
                    Join(b, "STF Server 0/100");
                    Play.Until(() => InOutPlayersControlSys.GetPlayersCount() == 1, 600);
                    GameObject joiner = InOutPlayersControlSys.GetPlayer(0);
                    b.Do("wait 70");
                    float z = joiner.transform.position.z;
                    b.Do("press W 30");
                    Assert.True(joiner.GetComponent<CharacterController>() != null);
                    Play.Until(() => joiner.transform.position.z > z + 1, 300);
                }
            }
        });
    }

    [Fact]
    public void ServerReadsAMessageThatArrivesInTwoReads() {
        Play.Offline();
        // A raw TCP connection to port 25537 counts as a second player.
        using (TcpClient raw = new TcpClient("127.0.0.1", 25537)) {
            Play.Until(() => InOutPlayersControlSys.GetPlayersCount() == 2, 300);
            raw.GetStream().Write(Encoding.UTF8.GetBytes("PB@1@"));
            // With real-time pacing the 10 frames take real time, so the second half of
            // "PB@1@-1@|" reaches the server in a separate read; once joined, it sets MoveUp 1 and
            // MoveRight -1.
            Host.RealTime = true;
            Host.Frames(10);
            raw.GetStream().Write(Encoding.UTF8.GetBytes("-1@|"));
            PlayerScript joiner = InOutPlayersControlSys.GetPlayer(0).GetComponent<PlayerScript>();
            Play.Until(() => joiner.MoveUp == 1 && joiner.MoveRight == -1, 300);
        }
    }
}
