/// <summary>
/// Declares delegate types for server and connection events; all take no arguments except the two
/// player ones, which take a player number.
/// </summary>
public static class NetEventHandler {
    public delegate void StartServD();

    public delegate void ClosedServD();

    public delegate void CrashServerD();

    public delegate void DontConnectServerD();

    public delegate void IDisconnectFromServerD();

    public delegate void ConnectedServD();

    public delegate void ConnectedPlayerD(int PlayerNum);

    public delegate void DisConnectedPlayerD(int PlayerNum);
}
