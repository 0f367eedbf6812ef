/*
 * Keeps a TCP connection to a master server and exchanges '|'-terminated text lines with it. Every
 * 2 seconds, a server instance sends an '@'-separated description of itself, while any other
 * instance sends "GS|" and passes the complete lines it received to Menu.ServersData. Con wraps
 * the socket with a self-re-arming async receive loop and a send path that queues text while a
 * send is pending. Socket callbacks run off the main thread. Instance-Synchronized methods lock on
 * the MSPlugin object, and Con's lock(M) uses that same monitor.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System;

public class MSPlugin : MonoBehaviour {
    [HideInInspector]
    public int Level;

    public string IP = "203.0.113.10";
    public int Port = 8889;

    bool Server;

    List<Con> connections;
    Socket ClientSocket;
    SocketAsyncEventArgs ConnectArgs;
    [HideInInspector]
    public bool ServerWork;
    /// <summary>
    /// Starting at 2 makes the first Update send at once.
    /// </summary>
    float Timer = 2;
    /// <summary>
    /// NullNums lists freed connection slots, so new connections reuse them before growing the
    /// list.
    /// </summary>
    List<int> NullNums = new List<int>();
    List<int> NewNums = new List<int>();
    List<int> ExitNums = new List<int>();

    void Input(string s) {
        GetComponent<Menu>().ServersData = s;
    }

    void Update() {
        Timer += Time.deltaTime;
        if (Timer >= 2) {
            try {
                if (Server) {
                    // Fields are port, commercial flag as '1' or '0', name, 100 and player count,
                    // ending with '|'.
                    connections[0].Send("S@" + Net.Port + "@" + (Net.ComercialServer? '1' : '0') + "@STF Server@100@" + InOutPlayersControlSys.GetPlayersCount() + "@|");
                } else {
                    connections[0].Send("GS|");
                }
            } catch {

            }
            Timer = 0;
        }
        if (!Server) {
            IOUpdate();
        }
    }

    void Start() {
        Level = Application.loadedLevel;
        if (Net.IServer) {
            Server = true;
        }
        if (Net.IClient) {
            // Clients do not talk to the master server, so the component removes itself before
            // opening any socket.
            Destroy(this);
            return;
        }
        ServerWork = false;
        ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        connections = new List<Con>();
        ResetConnectArgs();
        Connect(IP, Port);
    }
    void ResetConnectArgs() {
        ConnectArgs = null;
        // Each attempt gets fresh event args with EndConnect attached as the completion handler.
        ConnectArgs = new SocketAsyncEventArgs();
        ConnectArgs.Completed += new EventHandler<SocketAsyncEventArgs>(EndConnect);
    }
    public void Connect(string ip, int port) {
        // IPAddress.Parse accepts only a literal address and throws on anything else.
        ConnectArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        Port = port;
        IP = ip;
        ConnectAsync(ConnectArgs);
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    void SetConnection(Con NewCon) {
        try {
            if (NullNums.Count < 1) {
                NewCon.MyNum = connections.Count;
                connections.Add(NewCon);
            } else {
                NewCon.MyNum = NullNums[0];
                connections[NullNums[0]] = NewCon;
                NullNums.RemoveAt(0);
            }
            NewNums.Add(NewCon.MyNum);
        } catch (System.Exception e) {
            DebugW.LogError(e);
        }
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void ExitPlayer(int Num) {
        // A Con that was already closed has MyNum -1, so a second exit report for it returns here.
        if (connections == null || Num < 0 || connections[Num] == null) {
            return;
        }
        connections[Num].Close();
        connections[Num] = null;
        NullNums.Add(Num);
        ExitNums.Add(Num);
    }

    void ConnectAsync(SocketAsyncEventArgs e) {
        // ConnectAsync returns false when it finished synchronously; Completed is then not raised,
        // so the result is processed directly.
        if (!ClientSocket.ConnectAsync(e)) {
            ProcessConnect(e);
        }
    }

    void EndConnect(object sender, SocketAsyncEventArgs e) {
        ProcessConnect(e);
    }

    void ProcessConnect(SocketAsyncEventArgs e) {
        if (e.SocketError == SocketError.Success) {
            ServerWork = true;
            SetConnection(new Con(ClientSocket, e, this));
            ResetConnectArgs();
        } else {
            // A failed connect is only logged; nothing in this class retries it.
            ServerWork = false;
            ResetConnectArgs();
            Debug.Log("Don't connect MasterServer");
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    void IOUpdate() {
        for (int i = 0; i < connections.Count; i++) {
            if (connections[i] != null) {
                try {
                    // While PauseRead is set, the receive callback parks new text in MRM; that
                    // text is merged on the next receive.
                    connections[i].PauseRead = true;
                    string S = connections[i].MyReadMessage;
                    // Finds the last '|'. For "A|B|C" this gives 3, so "A|B|" is handed on and "C"
                    // is kept for later.
                    int EndIndex = GetIndexOfEnd('|', S);
                    connections[i].MyReadMessage = EndIndex > -1 ? string.Empty : S;
                    if (!string.IsNullOrEmpty(S) && EndIndex > -1) {
                        string ms;
                        if (EndIndex < S.Length - 1) {
                            ms = S.Remove(EndIndex + 1);
                        } else {
                            ms = S;
                        }
                        // Each batch replaces Menu.ServersData rather than appending to it.
                        Input(ms);
                        connections[i].MyReadMessage = S.Remove(0, EndIndex + 1);
                    }
                    connections[i].PauseRead = false;
                } catch {
                    Debug.LogError("Don't read " + i + " player");
                }
            }
        }
    }
    int GetIndexOfEnd(char c, string Source) {
        if (!string.IsNullOrEmpty(Source)) {
            for (int i = Source.Length - 1; i > -1; i--) {
                if (Source[i] == c) {
                    return i;
                }
            }
            return -1;
        }
        return -1;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    void OnDestroy() {
        connections = null;
        try {
            ClientSocket.Close();
        } catch {

        }
        ClientSocket = null;
        ConnectArgs = null;
        ServerWork = false;
    }
}

class Con {
    SocketAsyncEventArgs AcceptArgs;
    /// <summary>
    /// Each receive reads at most 1024 bytes.
    /// </summary>
    private byte[] Buffer = new byte[1024];
    private string MRM = string.Empty;
    public Socket MySocket;
    SocketAsyncEventArgs ReadArgs = new SocketAsyncEventArgs();
    SocketAsyncEventArgs SendArgs = new SocketAsyncEventArgs();
    bool Sended = true;
    string SendBuffer = string.Empty;
    public string MyReadMessage;
    public int MyNum;
    public bool PauseRead;
    MSPlugin M;
    public Con(Socket mySocket, SocketAsyncEventArgs e, MSPlugin m) {
        M = m;
        if (AcceptArgs == null) {
            AcceptArgs = e;
        }
        MySocket = mySocket;
        
        // Starts the receive loop; each successful completion calls Read again.
        Read();
    }
    public void Send(string Message) {
        // While ServerWork is false, messages are dropped rather than queued.
        if (M.ServerWork) {
            if (Sended) {
                Sended = false;
                ResetSendArgs();
                byte[] bytes = Encoding.UTF8.GetBytes(Message);
                SendArgs.SetBuffer(bytes, 0, bytes.Length);
                if (!MySocket.SendAsync(SendArgs)) {
                    ProcessEndSend(SendArgs);
                }
            } else {
                // A send is still pending, so text accumulates and goes out as one send when it
                // completes.
                SendBuffer += Message;
            }
        }
    }
    void EndSend(object sender, SocketAsyncEventArgs e) {
        ProcessEndSend(SendArgs);
    }
    void ProcessEndSend(SocketAsyncEventArgs e) {
        if (e.SocketError == SocketError.Success) {
            Sended = true;
            if (!string.IsNullOrEmpty(SendBuffer)) {
                // The buffer is copied and cleared before resending, so the nested Send starts
                // from an empty queue.
                string S = new string(SendBuffer.ToCharArray());
                SendBuffer = string.Empty;
                Send(S);
            }
        } else {
            M.ServerWork = false;
            Debug.Log("Don't send MS in level: " + M.Level);
            M.ExitPlayer(MyNum);
        }
    }

    void ResetSendArgs() {
        SendArgs = null;
        SendArgs = new SocketAsyncEventArgs();

        SendArgs.Completed += new EventHandler<SocketAsyncEventArgs>(EndSend);
    }
    void Read() {
        if (M.ServerWork) {
            ResetReadArgs();
            if (!MySocket.ReceiveAsync(ReadArgs)) {
                ProcessEndRead(ReadArgs);
            }
        }
    }
    void EndRead(object sender, SocketAsyncEventArgs e) {
        ProcessEndRead(ReadArgs);
    }
    void ProcessEndRead(SocketAsyncEventArgs e) {
        if (e.SocketError == SocketError.Success) {
            // Zero bytes on a successful receive means the peer closed the connection.
            if (e.BytesTransferred == 0) {
                M.ExitPlayer(MyNum);
                return;
            }
            lock (M) {
                if (!PauseRead) {
                    if (!string.IsNullOrEmpty(MRM)) {
                        MyReadMessage += MRM;
                    }
                    MyReadMessage += Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);
                    MRM = string.Empty;
                } else {
                    MRM += Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);
                }
            }
            Read();
        } else {
            M.ServerWork = false;
            Debug.Log("Don't read MS in level: " + M.Level);
            M.ExitPlayer(MyNum);
        }
    }

    void ResetReadArgs() {
        ReadArgs = null;
        ReadArgs = new SocketAsyncEventArgs();

        ReadArgs.Completed += new EventHandler<SocketAsyncEventArgs>(EndRead);
        ReadArgs.SetBuffer(Buffer, 0, Buffer.Length);
    }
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
