/*
 * Shows the chunks within a radius of the local player's chunk, and swaps the visible radius
 * whenever the player enters another chunk.
 */
using UnityEngine;

public class DrawChunksLimiter : MonoBehaviour {

	private int OldChunkNum;

	private void Start () 
	{
		// Only the local player's object keeps this component.
		if(GetComponent<PlayerScript>().MyNum != GlobalVars.MyNetNum)
		{
			Destroy(this);
			return;
		}

		OldChunkNum = ChunksController.GetMyChunk(transform.position);
		SetChunks(OldChunkNum, OldChunkNum);
	}

	private void Update () 
	{
		GlobalVars.MyChunkNum = ChunksController.GetMyChunk(transform.position);
		if(GlobalVars.MyChunkNum != OldChunkNum)
		{
			SetChunks(GlobalVars.MyChunkNum, OldChunkNum);
			OldChunkNum = GlobalVars.MyChunkNum;
		}
	}

	private void SetChunks(int New, int Old)
	{
		// Hiding the old radius first lets the new call re-show any chunks the two radii share.
		ChunksController.SetVisibleRadiusChunks(Old, false);
		ChunksController.SetVisibleRadiusChunks(New, true);
	}
}
