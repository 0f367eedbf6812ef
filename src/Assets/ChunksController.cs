/*
 * Keeps the terrain settings as static state and builds an N-by-N grid of chunks. Chunks are
 * numbered row by row, so index i sits at column i%N and row i/N. Each new chunk is meshed,
 * placed, attached under one "Terrain" object and then smoothed against the neighbours already
 * built. Lookups map world x/z to a chunk index. Visibility is switched for a chunk together with
 * its up to eight neighbours. The settings must be assigned before GenerateTerrain, and Reset
 * clears them.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ChunksController {

	//Main
	public static float WidthChunk;
	public static float HeightChunk;

	public static int WidthPolys;
	public static int HeightPolys;
	public static float WidthScale;
	public static float HeightScale;
	
	public static float MaxRandHeightHills;
	public static int MinRandWidthHills;
	public static int MaxRandWidthHills;
	
	public static int Hills;
	public static int LowLands;

	public static List<Chunk> AllChunks;

	public static int N;
	public static Material ChunkMat;

	public static GameObject CurTerrain;

	public static void GenerateTerrain()
	{		
		// GetMyChunk divides by these chunk sizes, so they are only valid after generation.
		WidthChunk = WidthPolys * WidthScale;
		HeightChunk = HeightPolys * HeightScale;

		CurTerrain = new GameObject("Terrain");
		CurTerrain.tag = "Terrain";

		AllChunks = new List<Chunk>();
		for(int i = 0; i < N*N; i++)
		{
			Chunk NewChunk = TerrainMeshTool.QuickNewTerrain(WidthPolys, 
			                                                 HeightPolys, 
			                                                 WidthScale, 
			                                                 HeightScale, 
			                                                 MinRandWidthHills, 
			                                                 MaxRandWidthHills, 
			                                                 MaxRandHeightHills, 
			                                                 Hills, 
			                                                 LowLands);

			GameObject NewObj = new GameObject("Chunk " + i);
			NewObj.tag = "Terrain";
			NewObj.transform.position = new Vector3((i%N)*WidthPolys*WidthScale, 
			                                        0, 
			                                        (i/N)*HeightPolys*HeightScale);
			NewChunk.MyObj = NewObj;

			NewObj.AddComponent<MeshRenderer>().material = ChunkMat;
			NewObj.AddComponent<MeshFilter>().mesh = NewChunk.MyMesh;
			NewObj.AddComponent<MeshCollider>().sharedMesh = NewChunk.MyMesh;
			NewObj.transform.parent = CurTerrain.transform;

			NewChunk.MyNum = i;
			AllChunks.Add(NewChunk);
			// This runs after Add so the chunk's own index is in the list. Only the left and lower
			// chunks exist at this point, so each seam is made to match the chunk built earlier.
			NewChunk.SmoothNeighborChunk();
		}
	}

	public static int GetMyChunk(Vector3 InPos)
	{
		// The +1 and -1 cancel, so the result is column plus row*N. For example, with chunk size
		// 20 and N 4, the position (45, y, 30) gives 3 + 4 - 1 = 6, which is column 2, row 1.
		int ComPosX = (int)(InPos.x / WidthChunk) + 1;
		int ComPosY = (int)(InPos.z / HeightChunk);

		return ComPosX + ComPosY*N - 1;
	}

	public static float GetHeight(float xf, float zf)
	{
		// No range check is made here. An index past the end of AllChunks makes the List indexer
		// throw.
		int x = (int)(xf/(WidthPolys*WidthScale));
		int z = (int)(zf/(HeightPolys*HeightScale));
		int i = z*N+x;

		return AllChunks[i].GetHeight(xf, zf);
	}

	public static void SetVisibleRadiusChunks(int Center, bool Visible)
	{
		if(Center > -1 && Center < AllChunks.Count)
		{
			AllChunks[Center].SetVisible(Visible);
		}else
		{
			return;
		}
		
		// The two divisions match only when Center+1 is in the same row. For example, with N 4 and
		// Center 7 they give 1 and 2, so no right column exists. This also keeps the last chunk
		// from indexing past the end.
		if(Center/N == (Center+1)/N)
		{
			AllChunks[Center+1].SetVisible(Visible);
			
			if(Center-N >= 0)
			{
				AllChunks[Center+1-N].SetVisible(Visible);
			}
			if(Center+N < AllChunks.Count)
			{
				AllChunks[Center+1+N].SetVisible(Visible);
			}
		}
		
		// The Center-1 >= 0 test is needed because integer division of -1 by N gives 0, the same
		// row as index 0.
		if(Center-1 >= 0 && Center/N == (Center-1)/N)
		{
			AllChunks[Center-1].SetVisible(Visible);
			
			if(Center-N >= 0)
			{
				AllChunks[Center-1-N].SetVisible(Visible);
			}
			if(Center+N < AllChunks.Count)
			{
				AllChunks[Center-1+N].SetVisible(Visible);
			}
		}
		
		if(Center-N >= 0)
		{
			AllChunks[Center-N].SetVisible(Visible);
		}
		if(Center+N < AllChunks.Count)
		{
			AllChunks[Center+N].SetVisible(Visible);
		}
	}

	/// <summary>
	/// WidthChunk and HeightChunk are not reset here. GenerateTerrain recomputes them.
	/// </summary>
	public static void Reset()
	{
		WidthPolys = 0;
		HeightPolys = 0;
		WidthScale = 0;
		HeightScale = 0;
		
		MaxRandHeightHills = 0;
		MinRandWidthHills = 0;
		MaxRandWidthHills = 0;
		
		Hills = 0;
		LowLands = 0;
		
		AllChunks = null;

		N = 0;
		ChunkMat = null;

		CurTerrain = null;
	}

	public static Chunk GetChunk(int Num)
	{
		if(Num > -1 && Num < AllChunks.Count)
		{
			return AllChunks[Num];
		}else
		{
			// Out-of-range indices, including the -1 that GetMyChunk can return, give null.
			return null;
		}
	}

}
