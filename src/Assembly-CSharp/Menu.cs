/// <summary>
/// A Unity start-screen state machine steps from a main screen to a mode choice and then to an
/// optional server list, and hands the chosen address, port and commercial flag to CP before
/// loading the next scene. ServerData and MiniTools parse and build '@'-separated records.
/// Connection wraps one TCP socket with a single pending receive and a single in-flight send, and
/// queues any text sent while a send is busy. Net is the static hub: it holds the server or client
/// sockets and the connection slots, raises lifecycle events, pings the server, and cuts received
/// text at the last '|'. MC then splits that text per message and routes each command to game
/// systems. NetHeader drives Net: it sets Net up in Awake, calls Net.Update each frame and resets
/// Net on destroy.
/// </summary>
public class Menu : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Values used when "create new server" is picked in DrawList; they are copied into Ip, Port
    /// and Comercial in place of a listed server's values.
    /// </summary>
    public string IPAdress;

    public int MyPort;

    public bool IComercial;

    public UnityEngine.Texture2D Background;

    /// <summary>
    /// Update checks MainMenu, then ServList, then SetIP, and returns after the first true one, so
    /// only one screen runs per frame; every transition sets one flag and clears the others.
    /// </summary>
    private bool MainMenu;

    private bool ServList;

    private bool SetIP;

    /// <summary>
    /// Becomes true once IO.UnFade reports completion; the Play button does nothing until then.
    /// </summary>
    private bool UnFaded;

    /// <summary>
    /// Raw server-list text in the form RecursSetServers expects; Menu only reads it, reparsing it
    /// every half second while the list screen is open.
    /// </summary>
    public string ServersData;

    /// <summary>
    /// Rebuilt from ServersData on each refresh; DrawList makes one button per entry, in list
    /// order.
    /// </summary>
    public System.Collections.Generic.List<ServerData> Servers = new System.Collections.Generic.List<ServerData>();

    /// <summary>
    /// The pending selection that End copies into CP once the fade-out finishes.
    /// </summary>
    private string Ip;

    private int Port;

    private bool Comercial;

    /// <summary>
    /// Once set, every button condition fails and End is called each frame until its fade
    /// completes, so a second choice can't overwrite the first.
    /// </summary>
    private bool END;

    /// <summary>
    /// Click debounce: set on every screen change so the press that caused the change can't also
    /// hit a button on the new screen; Update clears it only once neither click nor escape is
    /// active.
    /// </summary>
    private bool Next = true;

    /// <summary>
    /// Starts at 1 so the first UpdateServList frame already meets the 0.5 s threshold and parses
    /// the list at once.
    /// </summary>
    private float Timer = 1f;

    private void Start() {
        MainMenu = true;
        ServList = false;
        SetIP = false;
        // A mouse button still held from the previous scene starts Next as true, so that press
        // can't trigger Play.
        Next = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Mouse0);
    }

    private void Update() {
        // Next stays true for as long as either input is held, which keeps one long press from
        // counting twice.
        if (!IO.Click && !IO.Escape)
        {
            Next = false;
        }
        // The server list draws its own black full-screen backdrop in DrawList, so the background
        // texture is skipped there.
        if (!ServList)
        {
            IO.DrawTexture(new RectW(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), Background, false, false, null);
        }
        // Escape on a sub-screen returns to the main screen and sets Next. Escape on the main
        // screen quits only when Next is false, so the same held key that came back to the main
        // screen can't also quit.
        if (IO.Escape)
        {
            if (!MainMenu)
            {
                Next = true;
                ServList = false;
                SetIP = false;
                MainMenu = true;
            }
            else if (!Next)
            {
                UnityEngine.Application.Quit();
            }
        }
        if (MainMenu)
        {
            UpdateMain();
            return;
        }
        if (ServList)
        {
            UpdateServList();
            return;
        }
        if (SetIP)
        {
            GUISetIP();
            return;
        }
    }

    private void UpdateMain() {
        // UnFade is called every frame until it returns true once; after that the flag stops
        // further calls.
        if (!UnFaded && IO.UnFade(0f, -1f))
        {
            UnFaded = true;
        }
        // The single '&' evaluates IO.Button every frame whether or not a click happened. Layout
        // at 1920x1080: width 1080/4=270, height 1080/8=135, x=960-135=825, y=540, so the button
        // is centred horizontally and starts at mid-height.
        if (IO.Click & IO.Button(new RectW(UnityEngine.Screen.width / 2 - UnityEngine.Screen.height / 4 / 2, UnityEngine.Screen.height / 2, UnityEngine.Screen.height / 4, UnityEngine.Screen.height / 8), AllInscriptions.Play, IO.ButtonTex, false, null) && !Next && UnFaded)
        {
            Next = true;
            MainMenu = false;
            SetIP = true;
        }
    }

    public void DrawList() {
        // Covers the whole screen in black each frame before the buttons are laid out.
        IO.DrawTexture(new RectW(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), IO.BlackTex, false, false, null);
        // The top button is as wide as the screen is tall and centred. At height 1000:
        // y=1000/25=40 and height (int)(1000/8.1)=123. IO.Button is evaluated even after END is
        // set, because '&' doesn't short-circuit.
        if (!END & IO.Button(new RectW(UnityEngine.Screen.width / 2 - UnityEngine.Screen.height / 2, UnityEngine.Screen.height / 25, UnityEngine.Screen.height, (int)(UnityEngine.Screen.height / 8.1f)), AllInscriptions.CreateNewServ, IO.ButtonTex, false, null) && IO.Click)
        {
            // Creating a server uses this component's own inspector values instead of a listed
            // entry.
            Ip = IPAdress;
            Port = MyPort;
            Comercial = IComercial;
            END = true;
        }
        for (int index = 0; index < Servers.Count; index++)
        {
            // Rows start under the top button. At height 1000, row index 0 sits at y=80+125*1=205
            // and row 1 at 330. Each label reads "name current/max". Once one row sets END, later
            // rows in the same frame fail the !END test.
            if (!END & IO.Button(new RectW(UnityEngine.Screen.width / 2 - UnityEngine.Screen.height / 2, (int)(UnityEngine.Screen.height / 12.5f) + UnityEngine.Screen.height / 8 * (index + 1), UnityEngine.Screen.height, (int)(UnityEngine.Screen.height / 8.1f)), Servers[index].name + " " + Servers[index].CurPlayers + "/" + Servers[index].MaxPlayers, IO.ButtonTex, false, null) && IO.Click)
            {
                Ip = Servers[index].ip;
                Port = Servers[index].port;
                Comercial = Servers[index].comercial;
                END = true;
            }
        }
        // End runs every frame after a choice so that its fade can progress.
        if (END)
        {
            End();
        }
    }

    private void UpdateServList() {
        // Refreshes on a 0.5 s cadence rather than every frame; Timer is reset to 0 after each
        // refresh.
        Timer += UnityEngine.Time.deltaTime;
        if (Timer >= 0.5f)
        {
            // An empty string, or text that yields no servers, sends the user back to the
            // mode-choice screen, with Next set so the current press isn't reused there.
            if (!string.IsNullOrEmpty(ServersData))
            {
                Servers = new System.Collections.Generic.List<ServerData>();
                RecursSetServers(ServersData);
                if (Servers.Count <= 0)
                {
                    Next = true;
                    ServList = false;
                    SetIP = true;
                }
            }
            else
            {
                Next = true;
                ServList = false;
                SetIP = true;
            }
            Timer = 0f;
        }
        // Drawn on every frame, including the frame on which the screen switches back.
        DrawList();
    }

    /// <summary>
    /// Expects records like "S@a@1@0@n@8@2@|S@b@2@1@m@4@0@|". Each call takes the text before the
    /// first '|', drops its two leading characters (the "S@" length), parses the rest as a
    /// ServerData, then recurses on what follows the '|'. It stops on an empty remainder or an
    /// empty record such as the one "||" gives. This matches ServerData.ToString followed by a '|'.
    /// </summary>
    public void RecursSetServers(string Message) {
        if (string.IsNullOrEmpty(Message))
        {
            return;
        }
        // String.Remove(index) keeps only the characters before index, so this is the first record
        // without its '|'.
        string entry = Message.Remove(Message.IndexOf('|'));
        if (string.IsNullOrEmpty(entry))
        {
            return;
        }
        entry = entry.Remove(0, "S@".Length);
        Servers.Add(new ServerData(entry));
        Message = Message.Remove(0, Message.IndexOf('|') + 1);
        RecursSetServers(Message);
    }

    private void GUISetIP() {
        // Both buttons are height/3 wide and centred. At 1920x1080: width 360, x=960-180=780,
        // height 135; Offline sits at y=540 and Multiplayer below it at y=(int)(1080/1.5)=720.
        RectW rw = new RectW(UnityEngine.Screen.width / 2 - UnityEngine.Screen.height / 3 / 2, UnityEngine.Screen.height / 2, UnityEngine.Screen.height / 3, UnityEngine.Screen.height / 8);
        if (IO.Click & IO.Button(rw, AllInscriptions.OfflineMod, IO.ButtonTex, false, null) && !Next && !END)
        {
            // Offline play passes an empty address, a fixed port and the non-commercial flag
            // straight to End, skipping the server list.
            Ip = string.Empty;
            Port = 25537;
            Comercial = false;
            END = true;
        }
        RectW rw2 = new RectW(UnityEngine.Screen.width / 2 - UnityEngine.Screen.height / 3 / 2, (int)(UnityEngine.Screen.height / 1.5f), UnityEngine.Screen.height / 3, UnityEngine.Screen.height / 8);
        // Opening the list doesn't reset Timer; it keeps whatever value it has, and the first
        // visit refreshes immediately because Timer starts at 1.
        if (IO.Click & IO.Button(rw2, AllInscriptions.MultiPlayerMod, IO.ButtonTex, false, null) && !Next && !END)
        {
            Next = true;
            SetIP = false;
            ServList = true;
        }
        if (END)
        {
            End();
        }
    }

    private void End() {
        // IO.Fade is polled each frame. The values are published only on the frame it returns
        // true, and CP.SetParametres is set last, after ip, port and Comercial.
        if (IO.Fade(1f, -1f))
        {
            CP.ip = Ip;
            CP.port = Port;
            CP.Comercial = Comercial;
            CP.SetParametres = true;
            Next = true;
            // Loads the scene that follows the current one in build order. Disabling the component
            // then stops Update, so End can't run again.
            UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel + 1);
            enabled = false;
        }
    }
}
public class ServerData {
    public string ip;

    public int port;

    public bool comercial;

    public string name;

    public int MaxPlayers;

    public int CurPlayers;

    /// <summary>
    /// Builds an entry from one record stripped of its "S@" prefix; see SetData for the field
    /// order.
    /// </summary>
    public ServerData(string Data) {
        SetData(Data);
    }

    /// <summary>
    /// Reads six '@'-terminated fields in order: ip, port, commercial flag, name, max players,
    /// current players. Only the text "1" counts as commercial. The three numeric fields go through
    /// int.Parse, which throws on non-numeric text. A name containing '@' would shift every field
    /// after it.
    /// </summary>
    public void SetData(string Data) {
        string[] strs = MiniTools.GetValuesFromString(Data, 6);
        ip = strs[0];
        port = int.Parse(strs[1]);
        comercial = strs[2] == "1";
        name = strs[3];
        MaxPlayers = int.Parse(strs[4]);
        CurPlayers = int.Parse(strs[5]);
    }

    /// <summary>
    /// Writes the same six fields with the "S@" prefix and a trailing '@', so the output minus its
    /// first two characters parses back through SetData.
    /// </summary>
    public override string ToString() {
        return "S@" + ip + "@" + port + "@" + (!comercial ? '0' : '1') + "@" + name + "@" + MaxPlayers + "@" + CurPlayers + "@";
    }
}
public static class MiniTools {
    /// <summary>
    /// Takes the first ValsCount values, each of which must end with '@'. For "a@b@c" with count 2
    /// the result is ["a","b"] and the trailing "c" is ignored. Too few '@' characters makes
    /// IndexOf return -1, and Remove(-1) throws ArgumentOutOfRangeException.
    /// </summary>
    public static string[] GetValuesFromString(string data, int ValsCount) {
        string[] results = new string[ValsCount];
        for (int i = 0; i < ValsCount; i++)
        {
            results[i] = data.Remove(data.IndexOf("@"));
            data = data.Remove(0, data.IndexOf("@") + 1);
        }
        return results;
    }

    public static float[] GetFloatsFromString(string data, int ValsCount) {
        float[] results = new float[ValsCount];
        for (int i = 0; i < ValsCount; i++)
        {
            // Same '@'-terminated splitting; float.Parse uses the current culture, and so does
            // ToString in StringFromVector3.
            results[i] = float.Parse(data.Remove(data.IndexOf("@")));
            data = data.Remove(0, data.IndexOf("@") + 1);
        }
        return results;
    }

    public static int[] GetIntsFromString(string data, int ValsCount) {
        int[] results = new int[ValsCount];
        for (int i = 0; i < ValsCount; i++)
        {
            // Each value must be an integer followed by '@'. EndController relies on this to read
            // object and player numbers.
            results[i] = int.Parse(data.Remove(data.IndexOf("@")));
            data = data.Remove(0, data.IndexOf("@") + 1);
        }
        return results;
    }

    public static byte[] GetBytesFromString(string data, int ValsCount) {
        byte[] results = new byte[ValsCount];
        for (int i = 0; i < ValsCount; i++)
        {
            results[i] = byte.Parse(data.Remove(data.IndexOf("@")));
            data = data.Remove(0, data.IndexOf("@") + 1);
        }
        return results;
    }

    public static string StringFromVector3(UnityEngine.Vector3 v3, int Accuracy) {
        // Rounds each component to Accuracy decimal places and joins them with '@', with no
        // trailing separator. With '.' as the decimal mark, (1.234, 2, 0) at Accuracy 1 gives
        // "1.2@2@0".
        return System.Math.Round(v3.x, Accuracy).ToString() + "@" + System.Math.Round(v3.y, Accuracy).ToString() + "@" + System.Math.Round(v3.z, Accuracy).ToString();
    }

    public static string StringFromTransform(UnityEngine.Transform Trans, int Accuracy) {
        // Nine values in the order position, euler angles, local scale, joined the same way.
        return StringFromVector3(Trans.position, Accuracy) + "@" + StringFromVector3(Trans.eulerAngles, Accuracy) + "@" + StringFromVector3(Trans.localScale, Accuracy);
    }

    /// <summary>
    /// Reads three '@'-terminated floats, so the text needs a '@' after the z value too.
    /// </summary>
    public static UnityEngine.Vector3 GetVector3FromString(string Data) {
        float[] floatarr = GetFloatsFromString(Data, 3);
        return new UnityEngine.Vector3(floatarr[0], floatarr[1], floatarr[2]);
    }
}
public class Connection {
    /// <summary>
    /// Set by Net.IOUpdate while it reads and rewrites MyReadMessage; while it is set, received
    /// text goes into MRM instead.
    /// </summary>
    public bool PauseRead;

    /// <summary>
    /// Index of this connection in Net.connections and the player number sent to MC; Close sets it
    /// to -1, which makes Net.ExitPlayer ignore it.
    /// </summary>
    public int MyNum;

    public System.Net.Sockets.Socket MySocket;

    /// <summary>
    /// Received text that hasn't yet been cut at a '|' by Net.IOUpdate.
    /// </summary>
    public string MyReadMessage;

    private System.Net.Sockets.SocketAsyncEventArgs AcceptArgs;

    /// <summary>
    /// Text received while PauseRead was set; it is added to MyReadMessage before the next chunk
    /// that arrives while unpaused.
    /// </summary>
    private string MRM = string.Empty;

    /// <summary>
    /// One 1024-byte array reused by every receive, so each receive delivers at most 1024 bytes.
    /// </summary>
    private byte[] Buffer = new byte[1024];

    private System.Net.Sockets.SocketAsyncEventArgs ReadArgs = new System.Net.Sockets.SocketAsyncEventArgs();

    private System.Net.Sockets.SocketAsyncEventArgs SendArgs = new System.Net.Sockets.SocketAsyncEventArgs();

    /// <summary>
    /// True when no send is in flight. While it is false, Send appends to SendBuffer instead of
    /// starting a new send.
    /// </summary>
    private bool Sended = true;

    private string SendBuffer = string.Empty;

    /// <summary>
    /// Starts the receive loop straight away. For a client, Net.ProcessConnect sets ServerWork
    /// before this runs, since Read does nothing while it is false.
    /// </summary>
    public Connection(System.Net.Sockets.Socket mySocket, System.Net.Sockets.SocketAsyncEventArgs e) {
        if (AcceptArgs == null)
        {
            AcceptArgs = e;
        }
        MySocket = mySocket;
        Read();
    }

    /// <summary>
    /// Does nothing while Net.ServerWork is false. One SendAsync is outstanding at a time.
    /// SendAsync returning false means it finished synchronously and raises no Completed event, so
    /// the result is processed directly.
    /// </summary>
    public void Send(string Message) {
        if (Net.ServerWork)
        {
            if (Sended)
            {
                Sended = false;
                ResetSendArgs();
                byte[] arr = System.Text.Encoding.UTF8.GetBytes(Message);
                SendArgs.SetBuffer(arr, 0, arr.Length);
                if (!MySocket.SendAsync(SendArgs))
                {
                    ProcessEndSend(SendArgs);
                }
            }
            else
            {
                SendBuffer += Message;
            }
        }
    }

    private void EndSend(object sender, System.Net.Sockets.SocketAsyncEventArgs e) {
        // Completed handler; it reads the SendArgs field, which holds the same args instance this
        // handler was attached to.
        ProcessEndSend(SendArgs);
    }

    /// <summary>
    /// On success the queued text is copied and the queue cleared before Send runs, so text queued
    /// during that send collects in a fresh queue. On failure a client resets the whole network and
    /// flags ServerStopped, so Net.Update raises the crash event on the next frame; the slot is
    /// then released through ExitPlayer.
    /// </summary>
    private void ProcessEndSend(System.Net.Sockets.SocketAsyncEventArgs e) {
        if (e.SocketError == System.Net.Sockets.SocketError.Success)
        {
            Sended = true;
            if (!string.IsNullOrEmpty(SendBuffer))
            {
                string smb = new string(SendBuffer.ToCharArray());
                SendBuffer = string.Empty;
                Send(smb);
            }
        }
        else
        {
            if (Net.IClient)
            {
                Net.ResetNet();
                Net.ServerStopped = true;
                Net.ServerWork = false;
                DebugW.LogError("Server stopped! Crash client!", false);
            }
            Net.ExitPlayer(MyNum);
        }
    }

    private void ResetSendArgs() {
        // Each send gets a fresh args object with the completion handler attached.
        SendArgs = null;
        SendArgs = new System.Net.Sockets.SocketAsyncEventArgs();
        SendArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(EndSend);
    }

    /// <summary>
    /// Keeps exactly one receive pending: ProcessEndRead calls Read again after each chunk, and the
    /// loop ends once ServerWork is false or an error or close occurs.
    /// </summary>
    private void Read() {
        if (Net.ServerWork)
        {
            ResetReadArgs();
            if (!MySocket.ReceiveAsync(ReadArgs))
            {
                ProcessEndRead(ReadArgs);
            }
        }
    }

    private void EndRead(object sender, System.Net.Sockets.SocketAsyncEventArgs e) {
        ProcessEndRead(ReadArgs);
    }

    private void ProcessEndRead(System.Net.Sockets.SocketAsyncEventArgs e) {
        if (e.SocketError == System.Net.Sockets.SocketError.Success)
        {
            // A successful receive of zero bytes means the peer closed the connection, so the
            // player is released.
            if (e.BytesTransferred == 0)
            {
                Net.ExitPlayer(MyNum);
            }
            else
            {
                // Locks the Net type object, the same lock that Net's Synchronized static methods
                // take, so the append can't interleave with IOUpdate inside Net.Update.
                lock (typeof(Net))
                {
                    if (!PauseRead)
                    {
                        if (!string.IsNullOrEmpty(MRM))
                        {
                            MyReadMessage += MRM;
                        }
                        // Each chunk is decoded on its own with UTF-8 and appended after any text
                        // held in MRM, keeping the arrival order.
                        MyReadMessage += System.Text.Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);
                        MRM = string.Empty;
                    }
                    else
                    {
                        MRM += System.Text.Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);
                    }
                }
                // Re-arms the receive only after a non-empty, successful chunk.
                Read();
            }
        }
        else
        {
            // Same failure handling as a failed send: a client tears down the network and flags
            // the crash, and the slot is released either way.
            if (Net.IClient)
            {
                Net.ResetNet();
                Net.ServerStopped = true;
                Net.ServerWork = false;
                DebugW.LogError("Server stopped! Crash client!", false);
            }
            Net.ExitPlayer(MyNum);
        }
    }

    /// <summary>
    /// A new args object per receive, always pointing at the shared Buffer.
    /// </summary>
    private void ResetReadArgs() {
        ReadArgs = null;
        ReadArgs = new System.Net.Sockets.SocketAsyncEventArgs();
        ReadArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(EndRead);
        ReadArgs.SetBuffer(Buffer, 0, Buffer.Length);
    }

    /// <summary>
    /// Releases the socket and drops all references. MyNum=-1 makes any later ExitPlayer call for
    /// this object return early.
    /// </summary>
    public void Close() {
        MySocket.Close();
        MySocket = null;
        ReadArgs = null;
        SendArgs = null;
        AcceptArgs = null;
        MyReadMessage = null;
        MyNum = -1;
    }
}
public static class Net {
    /// <summary>
    /// Slot index equals player number. Freed slots stay null until SetConnection reuses them from
    /// NullNums, so the numbers of other players never shift.
    /// </summary>
    public static System.Collections.Generic.List<Connection> connections;

    /// <summary>
    /// The roles exclude each other: StartServer refuses while IClient is set, and Connect refuses
    /// while IServer is set.
    /// </summary>
    public static bool IServer;

    public static bool IClient;

    public static string IP;

    public static int Port = -1;

    private static System.Net.Sockets.Socket ServerSocket;

    private static System.Net.Sockets.Socket ClientSocket;

    private static System.Net.Sockets.SocketAsyncEventArgs ConnectArgs;

    private static System.Net.Sockets.SocketAsyncEventArgs AcceptArgs;

    /// <summary>
    /// Connect blocks on this until ProcessConnect signals that the attempt finished.
    /// </summary>
    private static System.Threading.ManualResetEvent clientDone;

    /// <summary>
    /// Gates Connection.Send and Connection.Read; set by the internal handlers added in EventsAdd
    /// and by ProcessConnect.
    /// </summary>
    public static bool ServerWork;

    /// <summary>
    /// Set from socket callbacks; Net.Update raises crashServer on the next frame and then clears
    /// the flag.
    /// </summary>
    public static bool ServerStopped;

    /// <summary>
    /// Freed slot numbers, reused in the order they were freed.
    /// </summary>
    private static System.Collections.Generic.List<int> NullNums = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Players added or removed since the last Update, reported through the connected and
    /// disconnected events.
    /// </summary>
    private static System.Collections.Generic.List<int> NewNums = new System.Collections.Generic.List<int>();

    private static System.Collections.Generic.List<int> ExitNums = new System.Collections.Generic.List<int>();

    /// <summary>
    /// True when no accept is pending; Update starts one accept and clears it, and ProcessAccept
    /// sets it again.
    /// </summary>
    private static bool NotAccept = true;

    /// <summary>
    /// Smoothed round-trip estimate in seconds, updated by SetPing.
    /// </summary>
    public static float Ping;

    private static float Timer;

    /// <summary>
    /// Counts while a "P" is unanswered (CalcP true) and is averaged into Ping when the reply
    /// arrives.
    /// </summary>
    private static float PingTimer;

    private static bool CalcP;

    /// <summary>
    /// Seconds between client pings; ResetPing restores 0.5.
    /// </summary>
    public static float PingTimeout = 0.5f;

    public static bool ComercialServer;

    private static NetEventHandler.StartServD serverStarted;

    /// <summary>
    /// Add and remove run under the type lock; the Synchronized attribute on the accessors does
    /// this.
    /// </summary>
    public static event NetEventHandler.StartServD EventServerStarted {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            serverStarted = (NetEventHandler.StartServD)System.Delegate.Combine(serverStarted, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            serverStarted = (NetEventHandler.StartServD)System.Delegate.Remove(serverStarted, value);
        }
    }

    private static NetEventHandler.ClosedServD serverClosed;

    public static event NetEventHandler.ClosedServD EventServerClosed {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            serverClosed = (NetEventHandler.ClosedServD)System.Delegate.Combine(serverClosed, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            serverClosed = (NetEventHandler.ClosedServD)System.Delegate.Remove(serverClosed, value);
        }
    }

    private static NetEventHandler.ConnectedPlayerD connectedPlayer;

    public static event NetEventHandler.ConnectedPlayerD EventConnectedPlayer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            connectedPlayer = (NetEventHandler.ConnectedPlayerD)System.Delegate.Combine(connectedPlayer, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            connectedPlayer = (NetEventHandler.ConnectedPlayerD)System.Delegate.Remove(connectedPlayer, value);
        }
    }

    private static NetEventHandler.DisConnectedPlayerD disConnectedPlayer;

    public static event NetEventHandler.DisConnectedPlayerD EventDisConnectedPlayer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            disConnectedPlayer = (NetEventHandler.DisConnectedPlayerD)System.Delegate.Combine(disConnectedPlayer, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            disConnectedPlayer = (NetEventHandler.DisConnectedPlayerD)System.Delegate.Remove(disConnectedPlayer, value);
        }
    }

    private static NetEventHandler.CrashServerD crashServer;

    public static event NetEventHandler.CrashServerD EventCrashServer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            crashServer = (NetEventHandler.CrashServerD)System.Delegate.Combine(crashServer, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            crashServer = (NetEventHandler.CrashServerD)System.Delegate.Remove(crashServer, value);
        }
    }

    private static NetEventHandler.DontConnectServerD dontConnectServer;

    public static event NetEventHandler.DontConnectServerD EventDontConnectServer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            dontConnectServer = (NetEventHandler.DontConnectServerD)System.Delegate.Combine(dontConnectServer, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            dontConnectServer = (NetEventHandler.DontConnectServerD)System.Delegate.Remove(dontConnectServer, value);
        }
    }

    private static NetEventHandler.IDisconnectFromServerD iDisconnectFromServer;

    public static event NetEventHandler.IDisconnectFromServerD EventIDisconnectFromServer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            iDisconnectFromServer = (NetEventHandler.IDisconnectFromServerD)System.Delegate.Combine(iDisconnectFromServer, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            iDisconnectFromServer = (NetEventHandler.IDisconnectFromServerD)System.Delegate.Remove(iDisconnectFromServer, value);
        }
    }

    private static NetEventHandler.ConnectedServD connectedServ;

    public static event NetEventHandler.ConnectedServD EventConnectedServ {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            connectedServ = (NetEventHandler.ConnectedServD)System.Delegate.Combine(connectedServ, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            connectedServ = (NetEventHandler.ConnectedServD)System.Delegate.Remove(connectedServ, value);
        }
    }

    /// <summary>
    /// Hooks internal handlers so that starting or connecting sets ServerWork and closing, crashing
    /// or disconnecting resets the network. ResetEvents removes these too, so EventsAdd has to run
    /// again afterwards, as NetHeader.Awake does.
    /// </summary>
    public static void EventsAdd() {
        serverStarted += new NetEventHandler.StartServD(IConnected);
        serverClosed += new NetEventHandler.ClosedServD(IDisconnected);
        crashServer += new NetEventHandler.CrashServerD(IDisconnected);
        iDisconnectFromServer += new NetEventHandler.IDisconnectFromServerD(IDisconnected);
        connectedServ += new NetEventHandler.ConnectedServD(IConnected);
    }

    private static void IConnected() {
        ServerWork = true;
    }

    private static void IDisconnected() {
        ServerWork = false;
        ResetNet();
    }

    /// <summary>
    /// Creates fresh sockets, the connect signal, the slot list and the args objects; it must run
    /// before StartServer, Connect or Update use them.
    /// </summary>
    public static void Inst() {
        ServerWork = false;
        ServerStopped = false;
        ServerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        ClientSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        clientDone = new System.Threading.ManualResetEvent(false);
        connections = new System.Collections.Generic.List<Connection>();
        ResetAcceptArgs();
        ResetConnectArgs();
    }

    private static void ResetAcceptArgs() {
        AcceptArgs = null;
        AcceptArgs = new System.Net.Sockets.SocketAsyncEventArgs();
        AcceptArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(EndAccept);
    }

    private static void ResetConnectArgs() {
        ConnectArgs = null;
        ConnectArgs = new System.Net.Sockets.SocketAsyncEventArgs();
        ConnectArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(EndConnect);
    }

    /// <summary>
    /// Binds to the local address from GetCurrentIP with a listen backlog of 128. serverStarted
    /// reaches IConnected and sets ServerWork; the first accept starts on the next Update because
    /// NotAccept is still true.
    /// </summary>
    public static void StartServer(int port) {
        if (!IClient)
        {
            string ip = GetCurrentIP();
            ServerSocket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port));
            ServerSocket.Listen(128);
            Port = port;
            IP = ip;
            IServer = true;
            Ping = 0.01f;
            if (serverStarted != null)
            {
                serverStarted();
            }
        }
    }

    /// <summary>
    /// Blocks the calling thread until ProcessConnect sets clientDone, then reports the result
    /// through connectedServ or dontConnectServer depending on ServerWork.
    /// </summary>
    public static void Connect(string ip, int port) {
        if (!IServer)
        {
            ConnectArgs.RemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port);
            Port = port;
            IP = ip;
            IClient = true;
            ConnectAsync(ConnectArgs);
            clientDone.WaitOne();
            Ping = 0.01f;
            if (ServerWork)
            {
                if (connectedServ != null)
                {
                    connectedServ();
                }
            }
            else if (dontConnectServer != null)
            {
                dontConnectServer();
            }
        }
    }

    /// <summary>
    /// Resets first and then raises serverClosed; that event's internal handler calls ResetNet a
    /// second time.
    /// </summary>
    private static void StopServer() {
        if (IServer)
        {
            ResetNet();
            if (serverClosed != null)
            {
                serverClosed();
            }
        }
    }

    private static void Disconnect() {
        if (IClient)
        {
            ResetNet();
            if (iDisconnectFromServer != null)
            {
                iDisconnectFromServer();
            }
        }
    }

    /// <summary>
    /// Fills the oldest freed slot if there is one, otherwise appends. With slots [A, null, C] and
    /// NullNums [1], the new connection becomes number 1. The number is queued in NewNums for
    /// Update to report.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private static void SetConnection(Connection NewCon) {
        try
        {
            if (NullNums.Count < 1)
            {
                NewCon.MyNum = connections.Count;
                connections.Add(NewCon);
            }
            else
            {
                NewCon.MyNum = NullNums[0];
                connections[NullNums[0]] = NewCon;
                NullNums.RemoveAt(0);
            }
            NewNums.Add(NewCon.MyNum);
        }
        catch (System.Exception error)
        {
            DebugW.LogError(error, false);
        }
    }

    /// <summary>
    /// Returns early for -1 (an already closed connection) and for empty slots, so a player who
    /// fails several times is reported only once. The freed number is both made reusable and queued
    /// for the disconnect event.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static void ExitPlayer(int Num) {
        if (Num < 0 || connections[Num] == null)
        {
            return;
        }
        connections[Num].Close();
        connections[Num] = null;
        NullNums.Add(Num);
        ExitNums.Add(Num);
    }

    /// <summary>
    /// Runs each frame in this order: ping, join reports, leave reports, accept restart, crash
    /// report, then message input. Join and leave lists are cleared only when a handler is
    /// subscribed; joins are raised only on a server, but the list is still cleared on a client.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static void Update() {
        PingUpd();
        if (NewNums.Count > 0 && connectedPlayer != null)
        {
            if (IServer)
            {
                for (int i = 0; i < NewNums.Count; i++)
                {
                    connectedPlayer(NewNums[i]);
                }
            }
            NewNums = null;
            NewNums = new System.Collections.Generic.List<int>();
        }
        if (ExitNums.Count > 0 && disConnectedPlayer != null)
        {
            for (int i = 0; i < ExitNums.Count; i++)
            {
                disConnectedPlayer(ExitNums[i]);
            }
            ExitNums = null;
            ExitNums = new System.Collections.Generic.List<int>();
        }
        if (IServer && NotAccept)
        {
            NotAccept = false;
            AcceptAsync();
        }
        if (ServerStopped)
        {
            if (crashServer != null)
            {
                crashServer();
            }
            ServerStopped = false;
        }
        IOUpdate();
    }

    private static void AcceptAsync() {
        // When AcceptAsync finishes synchronously, no Completed event fires, so the result is
        // processed here directly.
        if (IServer && !ServerSocket.AcceptAsync(AcceptArgs))
        {
            ProcessAccept(AcceptArgs);
        }
    }

    private static void EndAccept(object sender, System.Net.Sockets.SocketAsyncEventArgs e) {
        ProcessAccept(e);
    }

    /// <summary>
    /// Success or failure, the args are renewed and NotAccept is set again, so Update starts at
    /// most one new accept per frame.
    /// </summary>
    private static void ProcessAccept(System.Net.Sockets.SocketAsyncEventArgs e) {
        if (e.SocketError == System.Net.Sockets.SocketError.Success)
        {
            SetConnection(new Connection(e.AcceptSocket, e));
            ResetAcceptArgs();
            NotAccept = true;
        }
        else
        {
            DebugW.LogError("Error", false);
            ResetAcceptArgs();
            NotAccept = true;
        }
    }

    private static void ConnectAsync(System.Net.Sockets.SocketAsyncEventArgs e) {
        if (!ClientSocket.ConnectAsync(e))
        {
            ProcessConnect(e);
        }
    }

    private static void EndConnect(object sender, System.Net.Sockets.SocketAsyncEventArgs e) {
        ProcessConnect(e);
    }

    /// <summary>
    /// ServerWork is set before the Connection is built, because its constructor starts Read, which
    /// checks that flag. clientDone is set last so Connect resumes only after the outcome is
    /// recorded.
    /// </summary>
    private static void ProcessConnect(System.Net.Sockets.SocketAsyncEventArgs e) {
        if (e.SocketError == System.Net.Sockets.SocketError.Success)
        {
            ServerWork = true;
            SetConnection(new Connection(ClientSocket, e));
            ResetConnectArgs();
        }
        else
        {
            ServerWork = false;
            ResetConnectArgs();
        }
        clientDone.Set();
    }

    /// <summary>
    /// Client only. Every PingTimeout seconds it sends "P" to the server and starts PingTimer.
    /// PingTimer isn't reset by later sends, so it keeps counting from the first unanswered ping
    /// until SetPing runs.
    /// </summary>
    private static void PingUpd() {
        if (IClient)
        {
            Timer += UnityEngine.Time.deltaTime;
            if (CalcP)
            {
                PingTimer += UnityEngine.Time.deltaTime;
            }
            if (Timer >= PingTimeout)
            {
                Send("P", -1);
                Timer = 0f;
                CalcP = true;
            }
        }
    }

    public static void SetPing() {
        // Averages the new sample with the previous value: Ping 0.1 and a sample of 0.05 give
        // 0.075.
        Ping = (Ping + PingTimer) / 2f;
        PingTimer = 0f;
        CalcP = false;
    }

    public static void ResetPing() {
        Ping = 0f;
        Timer = 0f;
        PingTimer = 0f;
        CalcP = false;
        PingTimeout = 0.5f;
    }

    /// <summary>
    /// For each live slot, everything up to and including the last '|' is passed on and the rest is
    /// kept. For "A|B|C" in slot 2 on a server, Input gets "&lt;2&gt;A|B|" and "C" stays. Text
    /// without a '|' is left untouched. A client adds no "&lt;n&gt;" prefix.
    /// </summary>
    private static void IOUpdate() {
        for (int index = 0; index < connections.Count; index++)
        {
            if (connections[index] != null)
            {
                connections[index].PauseRead = true;
                string smb = connections[index].MyReadMessage;
                int end = GetIndexOfEnd('|', smb);
                // Cleared before Input runs when a '|' was found; the remainder after the '|' is
                // written back afterwards.
                connections[index].MyReadMessage = end > -1 ? string.Empty : smb;
                if (!string.IsNullOrEmpty(smb) && end > -1)
                {
                    string PNum = "<" + index + ">";
                    if (IClient)
                    {
                        PNum = string.Empty;
                    }
                    string NewSmbs;
                    if (end < smb.Length - 1)
                    {
                        NewSmbs = PNum + smb.Remove(end + 1);
                    }
                    else
                    {
                        NewSmbs = PNum + smb;
                    }
                    Input(NewSmbs);
                    connections[index].MyReadMessage = smb.Remove(0, end + 1);
                }
                connections[index].PauseRead = false;
            }
        }
    }

    /// <summary>
    /// Returns the index of the last occurrence of c, or -1 for a null, empty or non-matching
    /// string.
    /// </summary>
    private static int GetIndexOfEnd(char c, string Source) {
        if (!string.IsNullOrEmpty(Source))
        {
            for (int i = Source.Length - 1; i > -1; i--)
            {
                if (Source[i] == c)
                {
                    return i;
                }
            }
            return -1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Closes every connection, rebuilds sockets and state, and clears ping data; event
    /// subscriptions are kept.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static void ResetNet() {
        CloseAllConnections();
        ResetVars();
        ResetPing();
    }

    /// <summary>
    /// Drops every subscriber, including the internal handlers from EventsAdd.
    /// </summary>
    public static void ResetEvents() {
        serverStarted = null;
        serverClosed = null;
        connectedPlayer = null;
        disConnectedPlayer = null;
        crashServer = null;
        dontConnectServer = null;
        iDisconnectFromServer = null;
        connectedServ = null;
    }

    private static void CloseAllConnections() {
        // An exception from any Close ends the loop and is discarded; ResetVars replaces the list
        // afterwards regardless.
        try
        {
            for (int index = 0; index < connections.Count; index++)
            {
                if (connections[index] != null)
                {
                    connections[index].Close();
                    connections[index] = null;
                }
            }
        }
        catch
        {
        }
    }

    private static void ResetVars() {
        ComercialServer = false;
        connections = null;
        connections = new System.Collections.Generic.List<Connection>();
        IP = string.Empty;
        Port = -1;
        // Only the socket for the current role is closed; both are then replaced with new unbound
        // sockets.
        if (IServer)
        {
            ServerSocket.Close();
        }
        if (IClient)
        {
            ClientSocket.Close();
        }
        ServerSocket = null;
        ClientSocket = null;
        IServer = false;
        IClient = false;
        ServerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        ClientSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        AcceptArgs = null;
        ConnectArgs = null;
        ResetAcceptArgs();
        ResetConnectArgs();
        clientDone = null;
        clientDone = new System.Threading.ManualResetEvent(false);
        ServerWork = false;
        ServerStopped = false;
        NullNums = null;
        NewNums = null;
        ExitNums = null;
        NullNums = new System.Collections.Generic.List<int>();
        NewNums = new System.Collections.Generic.List<int>();
        ExitNums = new System.Collections.Generic.List<int>();
        NotAccept = true;
    }

    public static string GetCurrentIP() {
        // Uses the local address reported by Unity's legacy Network API; StartServer binds to it.
        return UnityEngine.Network.player.ipAddress;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static void Send(string Message, int PlayerNum = -1) {
        if (!string.IsNullOrEmpty(Message))
        {
            Message += '|';
            if (PlayerNum != -1)
            {
                if (connections[PlayerNum] != null)
                {
                    connections[PlayerNum].Send(Message);
                }
            }
            else
            {
                foreach (Connection item in connections)
                {
                    if (item != null)
                    {
                        item.Send(Message);
                    }
                }
            }
        }
    }

    private static void Input(string Message) {
        // Hands one framed batch, possibly several messages, to MC on the thread running
        // Net.Update.
        MC.NewMessage(Message);
    }

    public static void StartServSTF(int port, bool Comercial) {
        // The commercial flag is recorded before the server starts, so serverStarted handlers
        // already see it.
        ComercialServer = Comercial;
        StartServer(port);
    }

    public static void SetTypeServer(byte Data) {
        // Only the byte value 1 marks the server as commercial.
        ComercialServer = Data == 1;
    }
}
public class NetHeader : UnityEngine.MonoBehaviour {
    private void Awake() {
        // Internal handlers are added first, then sockets and lists are created; a new NetHeader
        // re-adds handlers after a previous OnDestroy cleared them.
        Net.EventsAdd();
        Net.Inst();
    }

    private void Update() {
        Net.Update();
    }

    private void OnDestroy() {
        // Tears down sockets and clears all subscribers when the object goes away.
        Net.ResetNet();
        Net.ResetEvents();
    }
}
public static class MC {
    /// <summary>
    /// Client batches look like "A|B|": each call handles the text before the first '|' and
    /// recurses on the rest until it is empty. Server batches look like "&lt;3&gt;A|B|": the digits
    /// between '&lt;' and '&gt;' give the player, the first message goes to EndController with
    /// player 3, and the recursion gets "&lt;3&gt;B|"; it stops when nothing follows '&gt;' or no
    /// '|' is left.
    /// </summary>
    public static void NewMessage(string Message) {
        string smb;
        if (Net.IClient)
        {
            if (string.IsNullOrEmpty(Message))
            {
                return;
            }
            smb = Message.Remove(Message.IndexOf('|'));
            EndController(smb, -1);
            Message = Message.Remove(0, Message.IndexOf('|') + 1);
            NewMessage(Message);
        }
        if (Net.IServer)
        {
            string PN = string.Empty;
            int i;
            for (i = 1; i < Message.Length; i++)
            {
                char c = Message[i];
                if (c == '>')
                {
                    break;
                }
                PN += c;
            }
            smb = Message.Remove(0, Message.IndexOf('>') + 1);
            if (string.IsNullOrEmpty(smb))
            {
                return;
            }
            int end = smb.IndexOf('|');
            if (end > -1)
            {
                smb = smb.Remove(end);
                EndController(smb, int.Parse(PN));
                Message = Message.Remove(0, Message.IndexOf('|') + 1);
                NewMessage("<" + PN + ">" + Message);
            }
        }
    }

    private static void EndController(string s, int PlayerNum = -1) {
        // Ping: the client records the round trip, and the server echoes "P" to the sender only.
        if (s == "P")
        {
            if (Net.IClient)
            {
                Net.SetPing();
            }
            if (Net.IServer)
            {
                Net.Send("P", PlayerNum);
            }
            return;
        }
        // Commands are matched by prefix in this order, and the first match wins.
        if (s.IndexOf(AllComands.SyncObject) == 0)
        {
            s = s.Remove(0, AllComands.SyncObject.Length);
            // After the prefix comes "<object index>@<transform data>". For "12@rest", i is 12 and
            // three characters are removed, leaving "rest".
            int i = MiniTools.GetIntsFromString(s, 1)[0];
            s = s.Remove(0, i.ToString().Length + 1);
            AllGOcs go = ObjectsControl.AllObjs[i];
            TransSync ts = go.GetComponent<TransSync>();
            ts.SetNewTrans(s, PlayerNum);
            return;
        }
        if (s.IndexOf(AllComands.NewBuild) == 0)
        {
            s = s.Remove(0, AllComands.NewBuild.Length);
            // NewBuild and TryBuild pass the same payload to BuildsController, with the flag false
            // or true respectively.
            BuildsController.NewBuild(s, false);
            return;
        }
        if (s.IndexOf(AllComands.TryBuild) == 0)
        {
            s = s.Remove(0, AllComands.TryBuild.Length);
            BuildsController.NewBuild(s, true);
            return;
        }
        if (Net.IServer && s.IndexOf(AllComands.PushButtons) == 0)
        {
            s = s.Remove(0, AllComands.PushButtons.Length);
            // On the server the sender's slot number picks the player, so the payload holds no
            // player number.
            InOutPlayersControlSys.GetPlayer(PlayerNum).GetComponent<PlayerScript>().SetData(s);
            return;
        }
        if (Net.IClient)
        {
            if (s.IndexOf(AllComands.FirstSync) == 0)
            {
                s = s.Remove(0, AllComands.FirstSync.Length);
                // Three '@'-terminated ints: world seed, this client's player number, and the
                // commercial flag (1 means commercial); world generation runs only after they are
                // stored.
                int[] vars = MiniTools.GetIntsFromString(s, 3);
                GlobalVars.MyNetNum = vars[1];
                GlobalVars.WorldSeed = vars[0];
                Net.ComercialServer = vars[2] == 1;
                WorldGenerateSystem.Generate();
                return;
            }
            if (s.IndexOf(AllComands.NewPlayer) == 0)
            {
                s = s.Remove(0, AllComands.NewPlayer.Length);
                // Two '@'-terminated ints, passed to InOutPlayersControlSys.NewPlayer in order.
                int[] vars = MiniTools.GetIntsFromString(s, 2);
                InOutPlayersControlSys.NewPlayer(vars[0], vars[1]);
                return;
            }
            if (s.IndexOf(AllComands.ExitPlayer) == 0)
            {
                s = s.Remove(0, AllComands.ExitPlayer.Length);
                InOutPlayersControlSys.ExitPlayer(MiniTools.GetIntsFromString(s, 1)[0]);
                return;
            }
            if (s.IndexOf(AllComands.PushButtons) == 0)
            {
                s = s.Remove(0, AllComands.PushButtons.Length);
                // Client copies of button data carry the player number in front, stripped the same
                // way as in the object sync case.
                int i = MiniTools.GetIntsFromString(s, 1)[0];
                s = s.Remove(0, i.ToString().Length + 1);
                InOutPlayersControlSys.GetPlayer(i).GetComponent<PlayerScript>().SetData(s);
                return;
            }
        }
    }
}
public class RHead : UnityEngine.MonoBehaviour {
    private void Awake() {
        // Copies Unity's current random seed into Rand.Seed when the object wakes.
        Rand.Seed = UnityEngine.Random.seed;
    }
}
