/*
 * Copies Inspector-set terrain generation settings into ChunksController's static fields during
 * Awake, so they are set before any Start runs in the scene. It calls ChunksController.Reset when
 * this object is destroyed.
 */
using UnityEngine;

public class CGHeader : MonoBehaviour {
	
	public int WidthPolys;
	public int HeightPolys;
	public float WidthScale;
	public float HeightScale;

	public float MaxRandHeightHills;
	public int MinRandWidthHills;
	public int MaxRandWidthHills;
	
	public int Hills;
	public int LowLands;

	public int N;

	public Material ChunkMat;


	private void Awake ()
	{
		ChunksController.WidthPolys = WidthPolys;
		ChunksController.HeightPolys = HeightPolys;
		ChunksController.WidthScale = WidthScale;
		ChunksController.HeightScale = HeightScale;
		
		ChunksController.MaxRandHeightHills = MaxRandHeightHills;
		ChunksController.MinRandWidthHills = MinRandWidthHills;
		ChunksController.MaxRandWidthHills = MaxRandWidthHills;
		
		ChunksController.Hills = Hills;
		ChunksController.LowLands = LowLands;

		ChunksController.N = N;

		ChunksController.ChunkMat = ChunkMat;
	}

	private void OnDestroy ()
	{
		// Static fields outlive this object, so they are reset here on destroy.
		ChunksController.Reset();
	}
}
