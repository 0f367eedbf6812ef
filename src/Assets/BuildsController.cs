/*
 * Spawns a build object from a prefab index, position, Euler rotation and scale. The values come
 * either from '@'-separated text or from direct arguments. A build with no individual number (-1)
 * is created locally: its command is sent over the network and appended, '|'-terminated, to
 * BuildsSave. A build that arrives with an individual number is only placed.
 */
using UnityEngine;

public static class BuildsController {

	public static Material Red;
	public static Material Green;

	public static string BuildsSave;

	public static void NewBuild(string Data, bool Try)
	{
		float[] R = null;
		if(Try)
		{
			R = MiniTools.GetFloatsFromString(Data, 10);
		}else
		{
			R = MiniTools.GetFloatsFromString(Data, 11);
		}

		Vector3 pos = new Vector3(R[1], R[2], R[3]);
		Vector3 rot = new Vector3(R[4], R[5], R[6]);
		Vector3 scl = new Vector3(R[7], R[8], R[9]);
		
		// With Try the text holds 10 values and no individual number, so -1 is passed and the
		// build is treated as new and local. Otherwise the 11th value is the received number.
		NewBuild((int)R[0], pos, rot, scl, !Try ? (int)R[10] : -1);
	}

	public static void NewBuild(int GlobalNum, Vector3 pos, Vector3 rot, Vector3 scl, int IndivNum = -1)
	{
		
		Object Clone = Object.Instantiate(ObjectsControl.AllPrefs[GlobalNum], pos, Quaternion.Euler(rot));
		GameObject Obj = (Clone as AllGOcs).gameObject;
		ObjectsControl.SetNewObj(Obj.GetComponent<AllGOcs>(), IndivNum);
		Obj.transform.localScale = scl;
		Obj.GetComponent<BuildObj>().Pasted = true;
		
		if(IndivNum == -1)
		{
			string com = AllComands.NewBuild + GlobalNum + "@" + MiniTools.StringFromTransform(Obj.transform, 3) + "@" + Obj.GetComponent<AllGOcs>().MyIndividNum + "@";
			Net.Send(com, -1);
			BuildsSave += com + "|";
		}
	}
}
