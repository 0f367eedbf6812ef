/*
 * These tests walk the player with keys, the mouse and touch input, drop it below the world, and
 * check which chunks and objects stay visible. Chunks form a 4 by 4 grid numbered row by row, with
 * rows running along z, and the player starts in chunk 10 at (64, 64). Ground casts a ray down
 * from y 100 and fails the test when nothing is hit within 500 units.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WalkTests {
    static float Ground(Vector3 at) {
        Assert.True(Physics.Raycast(new Vector3(at.x, 100, at.z), new Vector3(0, -1, 0), out RaycastHit hit, 500));
        return hit.point.y;
    }

    /// <summary>
    /// A chunk counts as shown when the MeshRenderer of its object is enabled.
    /// </summary>
    static bool Shown(int chunk) { return ChunksController.AllChunks[chunk].MyObj.GetComponent<MeshRenderer>().enabled; }

    [Fact]
    public void KeysWalkAlongTheGroundWithTheCameraAndShowOnlyTheChunksAround() {
        Play.Offline();
        Vector3 start = Play.Me.transform.position;
        Assert.Equal(10, GlobalVars.MyChunkNum);
        Play.Do("press W 60");
        Vector3 ahead = Play.Me.transform.position;
        // Sixty frames of W move the player 3 to 5.1 units along +z, with x unchanged.
        Assert.InRange(ahead.z - start.z, 3, 5.1f);
        Assert.Equal(start.x, ahead.x, 3);
        Assert.Equal(Ground(ahead) + 1, ahead.y, 1);
        Assert.Equal(ahead + new Vector3(0, 1, 0), Camera.main.transform.position);
        // Chunk 14, in the row above chunk 10, is visible while the player is near it.
        Assert.True(Shown(14));
        Play.Do("press DownArrow 120");
        Vector3 back = Play.Me.transform.position;
        Assert.True(back.z < 64);
        Assert.Equal(Ground(back) + 1, back.y, 1);
        // Walking back below z 64 puts the player in chunk 6, at row 1, column 2. Only the 3 by 3
        // block of rows 0 to 2 and columns 1 to 3 around it is shown, so the objects in chunk 14
        // have their renderers turned off.
        Assert.Equal(6, GlobalVars.MyChunkNum);
        Assert.Equal(new[] { 1, 2, 3, 5, 6, 7, 9, 10, 11 }, Enumerable.Range(0, 16).Where(Shown));
        Chunk behind = ChunksController.AllChunks[14];
        AllGOcs left = ObjectsControl.AllObjs.First(o => o != null && ChunksController.GetMyChunk(o.transform.position) == 14);
        Assert.False(left.MyRenderers[0].enabled);
        AllGOcs near = ObjectsControl.AllObjs.First(o => o != null && o.MyRenderers.Length > 0 && ChunksController.GetMyChunk(o.transform.position) == 2);
        Assert.True(near.MyRenderers[0].enabled);
    }

    [Fact]
    public void MouseTurnsTheViewAndTiltsItNeverPastSixtyDegrees() {
        Play.Offline();
        // The first move sets the reference point. Moving 72 pixels right turns the player and the
        // camera 30 degrees, so 2.4 pixels make a degree, and 36 pixels up tilt the view up 15
        // degrees.
        Play.Do("move 640 360");
        Play.Do("move 712 360");
        Assert.Equal(30, Play.Me.transform.eulerAngles.y, 2);
        Assert.Equal(30, Camera.main.transform.eulerAngles.y, 2);
        float pitch = Camera.main.transform.eulerAngles.x;
        Play.Do("move 712 324");
        Assert.Equal((pitch + 360 - 15) % 360, Camera.main.transform.eulerAngles.x, 2);
        // Tilt is clamped: the top edge stops it at -60 degrees (300) and the bottom edge stops it
        // at 60.
        Play.Do("move 712 0");
        Assert.Equal(360 - 60, Camera.main.transform.eulerAngles.x, 2);
        Play.Do("move 712 719");
        Assert.Equal(60, Camera.main.transform.eulerAngles.x, 2);
    }

    [Fact]
    public void FallingBelowMinusThreeHundredPutsThePlayerBackAtTheCentreAboveTheGround() {
        Play.Offline();
        // One frame after the player drops below -300, it is put back at the centre, above the
        // ground.
        Play.Me.transform.position = new Vector3(10, -301, 10);
        Play.Do("wait 1");
        Vector3 back = Play.Me.transform.position;
        Assert.Equal((64f, 64f), (back.x, back.z));
        Assert.True(back.y > Ground(back));
    }

    [Fact]
    public void TouchLeftHalfWalksWhileHeldAndRightHalfTurns() {
        // With --sensor, dragging 200 pixels up on the left half walks the player forward. Once
        // the finger lifts, the player comes to rest, and z stays the same across the next 10
        // frames.
        Play.Offline("--sensor");
        Vector3 start = Play.Me.transform.position;
        Play.Do("down 200 500");
        Play.Do("move 200 300");
        Play.Do("wait 30");
        Vector3 moved = Play.Me.transform.position;
        Assert.True(moved.z - start.z > 2);
        Play.Do("up");
        Play.Do("wait 10");
        float stopped = Play.Me.transform.position.z;
        Play.Do("wait 10");
        Assert.Equal(stopped, Play.Me.transform.position.z);
        Play.Do("down 900 400");
        // A 72 pixel drag on the right half turns the player 30 degrees, the same rate as the
        // mouse.
        Play.Do("move 972 400");
        Play.Do("up");
        Assert.Equal(30, Play.Me.transform.eulerAngles.y, 2);
    }
}
