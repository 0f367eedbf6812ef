/*
 * Keeps player objects by network number in slot Num+1, so number -1 fits in slot 0. On the
 * server, NewPlayer first syncs the joining client, then spawns the player and sends the
 * new-player message; a client only spawns. SpawnNewPlayer creates the prefab above the map centre
 * and registers it. For the local number it attaches a camera; for other players it removes
 * InvVisualiser. Reset starts a new, empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public static class InOutPlayersControlSys {
	static List<GameObject> Players = new List<GameObject>();
	/// <summary>
	/// Ставит новый плеер
	/// </summary>
	/// <param name="Num">Ставит с настоящим номером</param>
    public static void SetNewPlayer(int Num, GameObject Player) {
        Num++;
        // Pads with nulls, e.g. an empty list and Num 2 give index 3, so the list grows to four
        // slots.
        while (Num >= Players.Count) {
            Players.Add (null);
        }
	    Players [Num] = Player;
    }
	public static GameObject GetPlayer(int Num) {
		Num += 1;
		return Players [Num];
	}
	/// <summary>
	/// Skips null padding and removed slots.
	/// </summary>
	public static int GetPlayersCount() {
		int i = 0;
		foreach (GameObject obj in Players) {
			if (obj != null) {
				i++;
			}
		}
		return i;
	}
    
	public static void NewPlayer(int Num, int IndividNum = -1) {
		if (Net.IServer) {
			// Syncing before spawning keeps the joining player out of the player list sent to it.
			SyncPlayer(Num);
			SpawnNewPlayer (Num);
            // Message is command, Num, "@", individual number, "@", sent with target -1.
            string Message = AllComands.NewPlayer + Num + "@" + GetPlayer(Num).GetComponent<AllGOcs>().MyIndividNum + "@";
            Net.Send (Message, -1);
		}
		if (Net.IClient) {
			SpawnNewPlayer (Num, IndividNum);
		}
	}
	public static void ExitPlayer(int Num) {
		RemovePlayer (Num);
		if (Net.IServer) {
			Net.Send (AllComands.ExitPlayer + Num + "@", -1);
		}
	}
	public static void SyncPlayer(int Num) {
		// Number -1 gets no sync.
		if (Num != -1) {
            string Message = AllComands.FirstSync + GlobalVars.WorldSeed + "@" + Num + "@" + (Net.ComercialServer ? "1" : "0") + "@";
            for (int i = 0; i < Players.Count; i++) {
                if (Players[i] != null) {
                    // i - 1 turns the slot index back into a network number; entries are joined by
                    // "|" and the build save comes last.
                    Message += "|" + AllComands.NewPlayer + (i - 1) + "@" + Players[i].GetComponent<AllGOcs>().MyIndividNum + "@";
                }
            }
            Net.Send(Message + "|" + BuildsController.BuildsSave, Num);
		}
	}
	public static void SpawnNewPlayer(int Num, int IndividNum = -1) {
		GameObject Prefab = ObjectsControl.AllPrefs [0].gameObject;
        float CenterX = (ChunksController.WidthPolys * ChunksController.WidthScale * ChunksController.N) / 2f, CenterZ = (ChunksController.HeightPolys * ChunksController.HeightScale * ChunksController.N) / 2f;

        // Spawns at the map centre, one controller height above the terrain height there.
        SetNewPlayer(Num, Object.Instantiate
            (Prefab,
            new Vector3(CenterX, ChunksController.GetHeight(CenterX, CenterZ) + Prefab.GetComponent<CharacterController>().height, CenterZ),
            Prefab.transform.rotation) as GameObject);
		GameObject NPlayer = GetPlayer (Num);
		NPlayer.name = Random.Range (0f, 100f).ToString ();
		AllGOcs AllPlayerInfo = NPlayer.GetComponent<AllGOcs> ();
		NPlayer.GetComponent<PlayerScript> ().MyNum = Num;
		AllPlayerInfo.MyPlayer = Num;
		ObjectsControl.SetNewObj (AllPlayerInfo, IndividNum);

		//Настоящий ли Игрок
		if (GlobalVars.MyNetNum == Num) {
			// Puts the local player on layer 2 (Ignore Raycast) and adds a camera raised by half
			// the controller height.
			NPlayer.layer = 2;
			GameObject Cam = Object.Instantiate 
				(ObjectsControl.AllPrefs [1].gameObject,
					NPlayer.transform.position,
					NPlayer.transform.rotation) as GameObject;
			Cam.transform.parent = NPlayer.transform;
			Cam.transform.position = new Vector3 (Cam.transform.position.x,
				Cam.transform.position.y + Prefab.GetComponent<CharacterController> ().height / 2,
				Cam.transform.position.z);
			GlobalVars.MyNetGO = AllPlayerInfo;
		} else {
			Object.Destroy (NPlayer.GetComponent<InvVisualiser> ());
		}
	}
	public static void RemovePlayer(int Num) {
		GameObject RPlayer = GetPlayer (Num);
		ObjectsControl.RemoveObj (RPlayer.GetComponent<AllGOcs> ());
		Object.Destroy (RPlayer);
        // Sets the slot to null rather than removing it, so the other players keep their indices.
        Players[Num + 1] = null;
    }

    public static void Reset() {
        Players = null;
		Players = new List<GameObject>();
    }
}
