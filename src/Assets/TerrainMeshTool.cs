/*
 * Builds and edits terrain meshes laid out as (WP+1)×(HP+1) vertices in row-major order, with x
 * across a row and z from row to row. GetBaseTerrain makes the flat grid, and GetFullMesh adds two
 * triangles per cell plus UVs. SetNoyse raises or lowers random cone-shaped areas through Noyser,
 * and QuickNewTerrain chains these steps into a Chunk. SaveTerBase and ReadTerBase store a chunk
 * as text: four '@'-terminated size fields followed by every vertex height in index order.
 */
using UnityEngine;
using System.IO;
using System;

public static class TerrainMeshTool {

	//Save & Read
	public static void SaveTerBase(Chunk TM, string path)
	{
		Vector3[] vertices = TM.MyMesh.vertices;

		// For example, WP 2 and HP 1 write "2@1@scale@scale@" and then 6 heights, one per vertex.
		string stri = TM.WidthPolys + "@" + TM.HeightPolys + "@" + TM.WidthScale + "@" + TM.HeightScale + "@";

		for(int i = 0; i < vertices.Length; i++)
			stri += vertices[i].y + "@";
		
		StreamWriter writer = new StreamWriter(path);
		writer.Write(stri);
		writer.Close();
	}
	
	public static Chunk ReadTerBase(string path)
	{
		StreamReader reader = new StreamReader(path);
		string text = reader.ReadToEnd();
		reader.Close();
		int j = 0;
		int id = 0;
		string stri = string.Empty;
		char c = ' ';

		int WidthPolys=0;
		int HeightPolys=0;
		float WidthScale=0;
		float HeightScale=0;
		for(int i = j; i < text.Length; i++)
		{
			c = text[i];
			if(c == '@')
			{
				switch(id)
				{
				case 0:
					WidthPolys = int.Parse(stri);
					break;
				case 1:
					HeightPolys = int.Parse(stri);
					break;
				case 2:
					WidthScale = float.Parse(stri);
					break;
				case 3:
					HeightScale = float.Parse(stri);
					break;
				}

				stri = string.Empty;
				// After the fourth field, j marks where the heights begin and the header loop
				// stops.
				if(id == 3)
				{
					j = i + 1;
					break;
				}else
				{
					id++;
				}
			}else
			{
				stri += c;
			}
		}

		Vector3[] GenTerrain = GetBaseTerrain(WidthPolys, HeightPolys, WidthScale, HeightScale);
		
		id = 0;
		for(int i = j; i < text.Length; i++)
		{
			c = text[i];
			if(c == '@')
			{
				// Heights fill the flat grid in index order. A file with more heights than
				// vertices throws here, and text after the last '@' is ignored.
				GenTerrain[id].y = float.Parse(stri);
				id++;
				stri = string.Empty;
			}else
			{
				stri += c;
			}
		}

		return new Chunk(GetFullMesh(GenTerrain, WidthPolys, HeightPolys), WidthPolys, HeightPolys, WidthScale, HeightScale);
	}
	

	//Chunks
	public static Chunk QuickNewTerrain(int WP, 
	                                    int HP, 
	                                    float WS, 
	                                    float HS, 
	                                    int MinRandWidthHills, 
	                                    int MaxRandWidthHills, 
	                                    float MaxRandHeightHills, 
	                                    int HillsCount, 
	                                    int LowLandCounts)
	{
		return new Chunk(SetNoyse(GetFullMesh(GetBaseTerrain(WP, HP, WS, HS), WP, HP), WP, HP, 
		                          MinRandWidthHills, 
		                          MaxRandWidthHills, 
		                          MaxRandHeightHills, 
		                          HillsCount, 
		                          LowLandCounts), WP, HP, WS, HS);
	}
	
	public static Mesh SetNoyse(Mesh SNoyseMesh, 
	                            int WP, 
	                            int HP, 
	                            int MinRandWidthHills, 
	                            int MaxRandWidthHills, 
	                            float MaxRandHeightHills, 
	                            int HillsCount, 
	                            int LowLandCounts)
	{
	
		Vector3[] vertices = SNoyseMesh.vertices;
		
		for(int g = 0; g < (LowLandCounts+HillsCount); g++)
		{
			// The int overload excludes the upper bound, so the radius lies from MinRandWidthHills
			// to MaxRandWidthHills-1.
			int RandSymbol = Rand.Range(0, vertices.Length);
			int RandRadius = (int)Rand.Range(MinRandWidthHills, MaxRandWidthHills);
			
			int X = RandSymbol % (WP+1);
			int Y = RandSymbol / (WP+1);
			
			// A feature centred on a border vertex is skipped, not redrawn, so fewer than
			// HillsCount+LowLandCounts features may appear. Nearby features can still reach the
			// border through their falloff.
			if(X == 0 || X == WP || Y == 0 || Y == vertices.Length / (WP+1) - 1)
			{
				continue;
			}
			
			float RandMove;
			
			// The first LowLandCounts iterations make dips in [-MaxRandHeightHills, 0]. The rest
			// make rises.
			if(g < LowLandCounts)
			{
				RandMove = Rand.Range(-MaxRandHeightHills, 0);
			}else
			{
				RandMove = Rand.Range(0, MaxRandHeightHills);
			}
			
			bool LowLand = (g < LowLandCounts);
			
			vertices = Noyser(vertices, 
			                  RandSymbol, 
			                  RandRadius, 
			                  RandMove, 
			                  WP, 
			                  false, 
			                  LowLand);
		}
		
		SNoyseMesh.vertices = vertices;
		SNoyseMesh.RecalculateNormals();
		
		return SNoyseMesh;
	}
	
	public static Vector3[] Noyser(Vector3[] vertices, 
	                               int MoveNum, 
	                               int MoveRadius, 
	                               float Move, 
	                               int WP, 
	                               bool BlockEdges = false, 
	                               bool Low = false)
	{
		
		// The centre height is replaced rather than added to.
		vertices[MoveNum].y = (float)Math.Round(Move, 3);
		
		if(!BlockEdges)
		{
			
			int LeftEdge = MoveNum - ((WP+1)*MoveRadius);
			// This rounds down to a row start. C#'s remainder is negative for a negative value,
			// and the clamp below then brings the result to 0.
			LeftEdge -= LeftEdge % (WP+1);
			if(LeftEdge < 0)
			{
				LeftEdge = 0;
			}
			int RightEdge = MoveNum + ((WP+1)*MoveRadius);
			// This rounds up to the start of the next row. For example, with WP 10, MoveNum 25 and
			// radius 2, the scan runs from 0 to 55, covering rows 0 to 4.
			RightEdge += (WP+1) - (RightEdge % (WP+1));
			if(RightEdge > vertices.Length-1)
			{
				RightEdge = vertices.Length-1;
			}
			for(int i = LeftEdge; i <= RightEdge; i++)
			{
				int Y = Mathf.Abs(MoveNum/(WP+1) - i/(WP+1));
				int X = Mathf.Abs(i%(WP+1) - MoveNum%(WP+1));
				float Leng = Mathf.Sqrt(Y*Y+X*X);
				if(Leng <= MoveRadius && i != MoveNum)
				{
					// This reduces to Move*1.3*(MoveRadius-Leng)/MoveRadius, a linear falloff. For
					// example, radius 4, distance 2 and Move 10 give 6.5. A radius of 0 never
					// reaches here, since only the centre has distance 0.
					float ChangeY = (100f/MoveRadius) * (MoveRadius - Leng) * (Move/100f) * 1.3f;
					// Rises only lift vertices and dips only lower them, so overlapping features
					// keep the extreme value instead of summing.
					if(Low == false && ChangeY > vertices[i].y || Low && ChangeY < vertices[i].y)
					{
						vertices[i].y = (float)Math.Round(ChangeY, 3);
					}
				}
			}
		}
		return vertices;
	}
	
	public static Mesh GetFullMesh(Vector3[] vertices, int WP, int HP)
	{
		// Each of the WP*HP cells needs 2 triangles of 3 indices.
		int[] triangles = new int[WP*HP*6];
		int triNum = 0;
		for(int i = 0; i < vertices.Length; i++)
		{
			// The last row and the last column start no cell.
			if(i/(WP+1) < HP)
			{
				if((i+1) % (WP+1) != 0)
				{
					// Both triangles share the diagonal from i to i+WP+2, which Chunk.GetHeight
					// relies on. The winding is clockwise seen from +y, so the faces point up
					// under Unity's culling.
					triangles[triNum] = i + (WP+1); triNum++;
					triangles[triNum] = i + (WP+1) + 1; triNum++;
					triangles[triNum] = i; triNum++;
					triangles[triNum] = i + (WP+1) + 1; triNum++;
					triangles[triNum] = i + 1; triNum++;
					triangles[triNum] = i; triNum++;
				}
			}else
			{
				break;
			}
		}
		
		Vector2[] UVs = new Vector2[vertices.Length];
		for(int i = 0; i < UVs.Length; i++)
		{
			// Both UV axes divide by WP, so u spans 0 to 1 and v spans 0 to HP/WP.
			UVs[i].x = (float)(i % (WP+1)) / WP;
			UVs[i].y = (float)(i / (WP+1)) / WP;
		}
		
		Mesh NewMesh = new Mesh();
		NewMesh.vertices = vertices;
		NewMesh.uv = UVs;
		NewMesh.triangles = triangles;
		NewMesh.RecalculateNormals();
		
		return NewMesh;
	}
	
	public static Vector3[] GetBaseTerrain(int WP, int HP, float WS, float HS)
	{
		Vector3[] vertices = new Vector3[(WP+1)*(HP+1)];
		for(int i = 0; i < vertices.Length; i++)
		{
			// Vertices are in local space, spaced WS along x and HS along z, all starting at
			// height 0.
			vertices[i].x = (i % (WP+1)) * WS;
			vertices[i].y = 0;
			vertices[i].z = (i / (WP+1)) * HS;
		}
		
		return vertices;
	}

}
