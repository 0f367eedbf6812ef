/*
 * These tests check the terrain height under a point, that seeded generation can be repeated and
 * that neighbouring chunks share their edge heights, and which chunks are shown around a chosen
 * chunk.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests {
    [Fact]
    public void ChunkHeightLiesOnTheTriangleUnderThePoint() {
        Vector3[] v = TerrainMeshTool.GetBaseTerrain(1, 1, 2, 2);
        v[0].y = 1; v[1].y = 3; v[2].y = 1; v[3].y = 5;
        Chunk c = new Chunk(TerrainMeshTool.GetFullMesh(v, 1, 1), 1, 1, 2, 2) { MyObj = new GameObject("Chunk") };
        c.MyObj.transform.position = new Vector3(10, 2, 20);
        // lower right triangle (0, 1, 3): x rises 1 a unit, z 1 a unit
        Assert.Equal(2 + 1 + 1.5f + 0.5f, c.GetHeight(11.5f, 20.5f), 3);
        // upper left triangle (0, 2, 3): x rises 2 a unit, z 0
        Assert.Equal(2 + 1 + 1f, c.GetHeight(10.5f, 21.5f), 3);
        // A point left of the chunk's x range gives height 0.
        Assert.Equal(0, c.GetHeight(9f, 20.5f));
    }

    /// <summary>
    /// Seeding Rand before the offline game starts makes generation repeat. World returns the
    /// vertex heights of all chunks and the positions of all objects that are not players.
    /// </summary>
    static (float[], Vector3[]) World(int seed) {
        Play.Menu();
        Rand.Seed = seed;
        Play.Do("click Play");
        Play.Do("click OfflineMod");
        Play.Do("wait 70");
        return (ChunksController.AllChunks.SelectMany(c => c.MyMesh.vertices.Select(v => v.y)).ToArray(),
            ObjectsControl.AllObjs.Where(o => o.GetComponent<PlayerScript>() == null).Select(o => o.transform.position).ToArray());
    }

    [Fact]
    public void SameSeedMakesTheSameTerrainAndObjectsWithMatchedChunkEdges() {
        (float[] heights, Vector3[] objects) = World(777);
        Assert.Contains(heights, h => h > 0);
        Assert.Contains(heights, h => h < 0);
        Chunk left = ChunksController.AllChunks[5], right = ChunksController.AllChunks[6], up = ChunksController.AllChunks[9];
        // A chunk mesh has 17 by 17 vertices stored row by row, with index row*17+column. Column
        // 16 of chunk 5 must equal column 0 of chunk 6, and row 16 of chunk 5 must equal row 0 of
        // chunk 9.
        for (int i = 0; i <= 16; i++) {
            Assert.Equal(left.MyMesh.vertices[i * 17 + 16].y, right.MyMesh.vertices[i * 17].y);
            Assert.Equal(left.MyMesh.vertices[16 * 17 + i].y, up.MyMesh.vertices[i].y);
        }
        (float[] again, Vector3[] objectsAgain) = World(777);
        Assert.Equal(heights, again);
        Assert.Equal(objects, objectsAgain);
        // A different seed must give different terrain.
        Assert.NotEqual(heights, World(778).Item1);
    }

    [Fact]
    public void OnlyTheChunksAroundAChunkAreShownAndAtTheEdgeNoneBeyondIt() {
        Play.Offline();
        // Hiding the player's area first leaves only what chunk 4 shows. Chunk 4 is at row 1,
        // column 0, so its neighbours are 0, 1, 5, 8 and 9, with nothing wrapping to column 3.
        ChunksController.SetVisibleRadiusChunks(GlobalVars.MyChunkNum, false);
        ChunksController.SetVisibleRadiusChunks(4, true);
        bool[] shown = ChunksController.AllChunks.Select(c => c.MyObj.GetComponent<MeshRenderer>().enabled).ToArray();
        Assert.Equal(new[] { 0, 1, 4, 5, 8, 9 }, Enumerable.Range(0, 16).Where(i => shown[i]));
    }
}
