/*
 * Awake connects network events to game reactions. Losing, failing or closing a connection loads
 * the Menu scene, player joins and leaves go to InOutPlayersControlSys, and destroying this object
 * resets that system.
 */
using UnityEngine;

public class EventsController : MonoBehaviour {
    void Awake () {

        Net.EventConnectedServ += new NetEventHandler.ConnectedServD (IConnected);
        Net.EventServerStarted += new NetEventHandler.StartServD (ServerStarted);

        Net.EventCrashServer += new NetEventHandler.CrashServerD (Failed);
        Net.EventIDisconnectFromServer += new NetEventHandler.IDisconnectFromServerD (Failed);
        Net.EventDontConnectServer += new NetEventHandler.DontConnectServerD (Failed);

        Net.EventServerClosed += new NetEventHandler.ClosedServD (Failed);

        Net.EventConnectedPlayer += new NetEventHandler.ConnectedPlayerD (NewPlayer);
        Net.EventDisConnectedPlayer += new NetEventHandler.DisConnectedPlayerD (ExitPlayer);

    }

    void IConnected () {
        
    }
    void ServerStarted () {
        WorldGenerateSystem.Generate ();
		// Unless the server is commercial, the host also plays: it takes net number -1 and is
		// registered as player -1.
		if (!Net.ComercialServer) {
			GlobalVars.MyNetNum = -1;
			InOutPlayersControlSys.NewPlayer (-1);
		}
    }
    void ExitPlayer (int PlayerNum) {
        InOutPlayersControlSys.ExitPlayer (PlayerNum);
    }
    void NewPlayer (int PlayerNum) {
        InOutPlayersControlSys.NewPlayer (PlayerNum);
    }
    void Failed () {
        Application.LoadLevel ("Menu");
    }
    void OnDestroy () {
        InOutPlayersControlSys.Reset ();
    }
}
