/*
 * Round-trip checks for two text formats: a server-list entry written by ServerData.ToString and
 * parsed back, and a terrain chunk saved to a temporary file and read back with its sizes and
 * vertex heights. The assembly attribute makes xUnit run every test class one at a time, since the
 * tests drive game state kept in statics.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTests {
    [Fact]
    public void ServerEntryWrittenByToStringIsReadBack() {
        ServerData written = new ServerData("127.0.0.1@25537@1@STF Server@100@3@");
        // ToString puts "S@" before the fields, and the constructor takes them without it.
        ServerData read = new ServerData(written.ToString().Remove(0, "S@".Length));
        Assert.Equal("S@127.0.0.1@25537@1@STF Server@100@3@", written.ToString());
        // The field "1" reads back as comercial true.
        Assert.Equal(("127.0.0.1", 25537, true, "STF Server", 100, 3), (read.ip, read.port, read.comercial, read.name, read.MaxPlayers, read.CurPlayers));
    }

    [Fact]
    public void SavedChunkIsReadWithItsSizesAndEveryHeight() {
        // A fixed seed makes the generated heights the same on every run.
        Rand.Seed = 12345;
        Chunk saved = TerrainMeshTool.QuickNewTerrain(6, 4, 2f, 1.5f, 2, 3, 5f, 4, 2);
        string path = Path.GetTempFileName();
        TerrainMeshTool.SaveTerBase(saved, path);
        Chunk read = TerrainMeshTool.ReadTerBase(path);
        File.Delete(path);
        Assert.Equal((6, 4, 2f, 1.5f), (read.WidthPolys, read.HeightPolys, read.WidthScale, read.HeightScale));
        Vector3[] expected = saved.MyMesh.vertices, actual = read.MyMesh.vertices;
        Assert.Equal(expected.Length, actual.Length);
        // At least one height must be nonzero, so the comparison below checks real data.
        Assert.Contains(expected, v => v.y != 0);
        for (int i = 0; i < expected.Length; i++) {
            Assert.Equal((expected[i].x, expected[i].y, expected[i].z), (actual[i].x, actual[i].y, actual[i].z));
        }
    }
}
