/*
 * Holds one terrain tile: its mesh, its grid size in polygons and the spacing between vertices,
 * its index in ChunksController.AllChunks, and the objects registered on it. SetVisible switches
 * the renderer and every registered object, and drops objects flagged IDestroy along the way.
 * SmoothNeighborChunk pulls this mesh's edge heights to match existing neighbours and averages the
 * shared edge normals in both meshes. GetHeight returns the surface height at a world point by
 * fitting a plane through the triangle under it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chunk {

	public Mesh MyMesh;
	public GameObject MyObj;

	public int WidthPolys;
	public int HeightPolys;
	public float WidthScale;
	public float HeightScale;
	public int MyNum;
	private List<AllGOcs> MyObjects = new List<AllGOcs>();
	
	public Chunk(Mesh mesh, int WP, int HP, float WS, float HS)
	{
		MyMesh = mesh;
		WidthPolys = WP;
		HeightPolys = HP;
		WidthScale = WS;
		HeightScale = HS;
	}

	//Visibility
	public void SetVisible(bool Visible)
	{
		for(int i = 0; i < MyObjects.Count; i++)
		{
			if(!MyObjects[i].IDestroy)
			{
				MyObjects[i].SetVisible(Visible);
			}else
			{
				// RemoveAt shifts later objects down one slot, so i is stepped back to check the
				// object that moved into this slot.
				RemoveObj(i);
				i--;
			}
		}

		MyObj.GetComponent<MeshRenderer>().enabled = Visible;
	}


	//Objects
	public int SetNewObj(AllGOcs NO)
	{
		MyObjects.Add(NO);
		// The returned value is the object's current slot, which RemoveObj expects.
		return MyObjects.Count-1;
	}

	public void RemoveObj(int Num)
	{
		if(Num > -1 && Num < MyObjects.Count)
		{
			MyObjects.RemoveAt(Num);
		}
	}


	//Connect
	public void SmoothNeighborChunk()
	{
		Mesh NBMesh;

		// The modulo test leaves out the first column, so the chunk at the end of the previous row
		// is not treated as a left neighbour.
		if(MyNum % ChunksController.N != 0 && ChunksController.AllChunks[MyNum - 1] != null)
		{
			NBMesh = ChunksController.AllChunks[MyNum - 1].MyMesh;
			// WV is the vertex count per row. For example, WidthPolys 10 gives 11, and row i then
			// runs from i*11 to i*11+10.
			SyncLeft(NBMesh, WidthPolys+1);
		}

		if(MyNum + 1 < ChunksController.AllChunks.Count && ChunksController.AllChunks[MyNum + 1] != null)
		{
			NBMesh = ChunksController.AllChunks[MyNum + 1].MyMesh;
			SyncRight(NBMesh, WidthPolys+1);
		}

		if(MyNum - ChunksController.N >= 0 && ChunksController.AllChunks[MyNum-ChunksController.N] != null)
		{
			NBMesh = ChunksController.AllChunks[MyNum - ChunksController.N].MyMesh;
			SyncDown(NBMesh, WidthPolys+1);
		}

		if(MyNum + ChunksController.N < ChunksController.AllChunks.Count && ChunksController.AllChunks[MyNum+ChunksController.N] != null)
		{
			NBMesh = ChunksController.AllChunks[MyNum + ChunksController.N].MyMesh;
			SyncUp(NBMesh, WidthPolys+1);
		}
	}

	private void SyncUp(Mesh NBMesh, int WV)
	{
		for(int i = 0; i < WV; i++)
		{
			Syncer(NBMesh, WV, NBMesh.vertices.Length - WV + i, i);
		}
	}

	private void SyncDown(Mesh NBMesh, int WV)
	{
		for(int i = 0; i < WV; i++)
		{
			Syncer(NBMesh, WV, i, NBMesh.vertices.Length - WV + i);
		}
	}

	private void SyncRight(Mesh NBMesh, int WV)
	{
		for(int i = 0; i < WV; i++)
		{
			Syncer(NBMesh, WV, (i+1)*WV-1, i*WV);
		}
	}

	private void SyncLeft(Mesh NBMesh, int WV)
	{
		for(int i = 0; i < WV; i++)
		{
			// Each of this chunk's left-column vertices takes the height of the matching
			// right-column vertex in the neighbour. The other Sync methods pair the remaining
			// edges the same way.
			Syncer(NBMesh, WV, i*WV, (i+1)*WV-1);
		}
	}

	private void Syncer(Mesh NBMesh, int WV, int Num, int Copy)
	{
		// Reading Mesh.vertices or Mesh.normals yields array copies, so each edited array is
		// assigned back to its mesh.
		Vector3[] verts = NBMesh.vertices;
		Vector3[] norms = NBMesh.normals;
		
		// BlockEdges true makes Noyser set only vertex Num, rounded to 3 decimals, leaving the
		// rest of the mesh as it was.
		MyMesh.vertices = TerrainMeshTool.Noyser(MyMesh.vertices, Num, ChunksController.MinRandWidthHills, verts[Copy].y, WidthPolys, true);
		Vector3[] NormNorms = MyMesh.normals;
		// The two normals are summed and normalized, and the result is written to both meshes so
		// lighting matches across the seam.
		norms[Copy] = Vector3.Normalize(norms[Copy] + NormNorms[Num]);
		NormNorms[Num] = norms[Copy];
		MyMesh.normals = NormNorms;
		NBMesh.normals = norms;
	}


	//Get Height For Y
	public float GetHeight(float x, float z)
	{
		int width = WidthPolys;
		float Wscale = WidthScale;
		int height = HeightPolys;
		float Hscale = HeightScale;

		Vector3[] vertexs = MyMesh.vertices;
		x -= MyObj.transform.position.x;
		z -= MyObj.transform.position.z;
		// Points outside this tile, measured from its object's position, give 0 rather than a
		// height.
		if(x < 0 || z < 0 || x > width*Wscale || z > height*Hscale)
		{
			return 0;
		}

		int pX = (int)(x / Wscale);
		int pZ = (int)(z / Hscale);
		float V1 = x % Wscale;
		float V2 = z % Hscale;
		
		// A point on the far edge would index a cell that does not exist, so it is moved back into
		// the last cell.
		if(pX == width)
		{
			pX--;
		}

		if(pZ == height)
		{
			pZ--;
		}

		int[] points = new int[3];
		points[0] = pX + pZ*(width+1);
		points[2] = points[0]+width+2;
		
		// The cell is split along the diagonal from points[0] to points[2]. For example, with
		// width 10, scale 2, x 7.5 and z 3: pX is 3 and pZ is 1, so points[0] is 14 and points[2]
		// is 26. V1 is 1.5 and V2 is 1, so points[1] is 15, the lower-right triangle.
		if(V2 < V1)
		{
			points[1] = points[0]+1;
		}else
		{
			points[1] = points[0]+width+1;
		}

		float D = CalculateD(vertexs[points[0]], vertexs[points[1]], vertexs[points[2]]);
		

		// D is zero when the triangle's plane passes through the chunk's local origin, as flat
		// ground at height 0 does. A plane of the form Ax+By+Cz+1=0 cannot express that case.
		if(D == 0)
		{
			return 0;
		}
		
		float D1 = CalculateD(new Vector3(-1, vertexs[points[0]].y, vertexs[points[0]].z),
		                      new Vector3(-1, vertexs[points[1]].y, vertexs[points[1]].z),
		                      new Vector3(-1, vertexs[points[2]].y, vertexs[points[2]].z));
		
		float D2 = CalculateD(new Vector3(vertexs[points[0]].x, -1, vertexs[points[0]].z),
		                      new Vector3(vertexs[points[1]].x, -1, vertexs[points[1]].z),
		                      new Vector3(vertexs[points[2]].x, -1, vertexs[points[2]].z));
		
		float D3 = CalculateD(new Vector3(vertexs[points[0]].x, vertexs[points[0]].y, -1),
		                      new Vector3(vertexs[points[1]].x, vertexs[points[1]].y, -1),
		                      new Vector3(vertexs[points[2]].x, vertexs[points[2]].y, -1));
		

		// Cramer's rule solves Ax+By+Cz = -1 for the three vertices. Each Dn is D with one
		// coordinate column replaced by -1, and the plane is then solved for y at the query point.
		float A = D1/D;
		float B = D2/D;
		float C = D3/D;
		
		return -(A*x+C*z+1f)/B + MyObj.transform.position.y;
	}

	private float CalculateD(Vector3 P1, Vector3 P2, Vector3 P3)
	{
		// Computes the 3x3 determinant of rows P1, P2 and P3 by the rule of Sarrus.
		return P1.x*P2.y*P3.z + P1.y*P2.z*P3.x + P1.z*P2.x*P3.y - P3.x*P2.y*P1.z - P2.x*P1.y*P3.z - P1.x*P3.y*P2.z;
	}
}
