/*
 * Tests the inventory and building on an offline game. Each test starts with Play.Offline, drives
 * input through Play.Do with Host's command words, and checks both the screen text Play.Do returns
 * and static game state such as GlobalVars, BuildsController.BuildsSave and
 * ObjectsControl.AllObjs. The build helpers run in order: Take selects an item, Aim sets the
 * camera, and Place presses LeftControl and counts save entries.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests {
    [Fact]
    public void InventoryOpensWithItsThreePartsMovesItemsToEmptyCellsAndEscapeClosesIt() {
        Play.Offline();
        string open = Play.Do("click InvButton");
        Assert.True(GlobalVars.Inventory);
        // The backdrop textures must stay the same one frame later.
        Texture[] backdrops = Play.Backdrops;
        Play.Do("wait 1");
        Assert.Equal(backdrops, Play.Backdrops);
        // Four cells start at x 21, and 32 cells of 90x90 are counted in all (21 + 4 + 7).
        Assert.Equal(4, open.Split('\n').Count(l => l.StartsWith("[InvCell] at 21,")));
        Assert.Equal(21 + 4 + 7, open.Split('\n').Count(l => l.StartsWith("[InvCell]") && l.EndsWith("90x90")));
        // The drop point 60,300 lies in the empty cell at 21,259, which spans 21..111 and
        // 259..349, so the dragged item is drawn there.
        Play.Do("down 160 300");
        Play.Do("move 60 300");
        Assert.Contains("[Texs1[0]] at 21,259", Play.Do("up"));
        // Dropping at 330,660 lands in the cell at 287,619; Texs[0] is still drawn there and the
        // dragged item stays at 21,259.
        Play.Do("down 60 300");
        Play.Do("move 330 660");
        string back = Play.Do("up");
        Assert.Contains("[Texs1[0]] at 21,259", back);
        Assert.Contains("[Texs[0]] at 287,619", back);
        Play.Do("press Escape");
        Assert.False(GlobalVars.Inventory);
        Assert.False(GlobalVars.Pause);
    }

    static void Take(int item) {
        // Unpauses for one frame so the click on Texs[item] selects that item, then pauses again.
        GlobalVars.Pause = false;
        Play.Do("wait 1");
        Play.Do("click Texs[" + item + "]");
        GlobalVars.Pause = true;
    }

    // Turns the view from a point toward a target, as moving and looking would.
    static void Aim(Vector3 from, Vector3 target) {
        Transform view = Camera.main.transform;
        Vector3 d = Vector3.Normalize(target - from);
        view.position = from;
        // Pitch is -asin(d.y) and yaw is atan2(d.x, d.z), both in degrees: looking straight down,
        // d = (0,-1,0), gives pitch 90 and yaw 0; two frames then let the game react.
        view.rotation = Quaternion.Euler((float)(-Math.Asin(d.y) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
        Play.Do("wait 2");
    }

    /// <summary>
    /// Counts "NB@" markers in the save; a null save reads as empty, whose single split part gives
    /// 0.
    /// </summary>
    static int Builds { get { return (BuildsController.BuildsSave ?? string.Empty).Split("NB@").Length - 1; } }

    /// <summary>
    /// Succeeds only if exactly one new build entry reaches the save.
    /// </summary>
    static bool Place(Vector3 from, Vector3 target) {
        Aim(from, target);
        int before = Builds;
        Play.Do("press LeftControl");
        Play.Do("wait 1");
        return Builds == before + 1;
    }

    static void Near(Vector3 expected, Vector3 actual) {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// The last non-null object in AllObjs, taken as the piece just placed.
    /// </summary>
    static Transform Last { get { return ObjectsControl.AllObjs.Last(o => o != null).transform; } }

    /// <summary>
    /// The preview piece sits on layer 2 and names its material Red or Green, by whether it may be
    /// placed there.
    /// </summary>
    static string Preview { get { return Engine.objects.Last(g => g.layer == 2 && g.GetComponent<BuildObj>() != null).GetComponent<MeshRenderer>().material.name; } }

    [Fact]
    public void PiecesArePlacedByTheirRulesReachTheSaveAndRefusedOnesStay() {
        Play.Offline();
        Assert.True(Physics.Raycast(new Vector3(96, 50, 40), new Vector3(0, -1, 0), out RaycastHit ground, 100));
        Vector3 p = ground.point, up = new Vector3(0, 1, 0);
        int start = Builds;
        // Objects within 20 units of the spot are moved 50 down so they do not stand in the way.
        foreach (AllGOcs o in ObjectsControl.AllObjs.Where(o => o != null && Vector3.Distance(o.transform.position, p) < 20)) {
            o.transform.position = o.transform.position - up * 50;
        }
        Take(0);
        // Aimed from 8 up and 4 back, the foundation lands 0.25 above the ground point.
        Assert.True(Place(p + new Vector3(0, 8, -4), p));
        p = Last.position;
        Near(ground.point + up * 0.25f, p);
        Assert.Equal(("Foundation", 0), (Last.tag, Last.gameObject.layer));
        Assert.Contains("NB@2@" + MiniTools.StringFromTransform(Last, 3) + "@", BuildsController.BuildsSave);

        Take(0);
        Aim(p + new Vector3(9, 4, 0), p + new Vector3(3, 0, 0));
        Assert.Equal("Red", Preview);
        // Aiming 3 along x shows a red preview and is refused; aiming at 1 along x on the top
        // shows green and places a second foundation centred 4 along x.
        Assert.False(Place(p + new Vector3(9, 4, 0), p + new Vector3(3, 0, 0)));
        Aim(p + new Vector3(3, 6, 0), p + new Vector3(1, 0.25f, 0));
        Assert.Equal("Green", Preview);
        Assert.True(Place(p + new Vector3(3, 6, 0), p + new Vector3(1, 0.25f, 0)));
        Near(p + new Vector3(4, 0, 0), Last.position);

        Take(1);
        // A piece far from the foundation is refused, then three pieces go on corners at x and z
        // of ±2, each ending 1.5 above its corner.
        Assert.False(Place(p + new Vector3(0, 6, -12), p + new Vector3(0, 0, -9)));
        Vector3[] corners = { new Vector3(-2, 0.25f, 2), new Vector3(-2, 0.25f, -2), new Vector3(2, 0.25f, -2), new Vector3(2, 0.25f, 2) };
        for (int i = 0; i < 3; i++) {
            Take(1);
            Assert.True(Place(p + corners[i] * 2 + up * 6, p + corners[i]));
            Near(p + corners[i] + up * 1.5f, Last.position);
        }

        // The beam and the top piece are refused while the fourth corner is empty and accepted
        // once it is placed: 2 foundations, 4 corners, a beam and a top make the 8 new entries.
        Take(2);
        Vector3 sideBeam = p + new Vector3(-1.7f, 1.75f, 2.25f);
        Assert.False(Place(p + new Vector3(0, 1.75f, 6), sideBeam));
        Take(3);
        Vector3 top = p + new Vector3(2, 3.25f, 2);
        Assert.False(Place(p + new Vector3(-1, 12, -1), top - corners[3] + corners[1]));
        Take(1);
        Assert.True(Place(p + corners[3] * 2 + up * 6, p + corners[3]));

        Take(2);
        Assert.True(Place(p + new Vector3(0, 1.75f, 6), sideBeam));
        Near(p + new Vector3(0.3f, 1.75f, 2), Last.position);
        Take(3);
        Assert.True(Place(p + new Vector3(-1, 12, -1), top));
        Near(p + new Vector3(0, 3.25f, 0), Last.position);
        Assert.Equal(start + 8, Builds);
    }

    [Fact]
    public void ShiftWithAnItemHitsTheObjectAheadWithinTwoUnits() {
        Play.Offline();
        // With item Texs[4] selected, one object is put 1.5 ahead of the player and another 3
        // behind.
        Play.Do("click Texs[4]");
        Transform me = Play.Me.transform;
        AllGOcs near = ObjectsControl.AllObjs.First(o => o != null && o.GetComponent<PlayerScript>() == null);
        AllGOcs far = ObjectsControl.AllObjs.Last(o => o != null && o.GetComponent<PlayerScript>() == null);
        near.transform.position = me.position + me.TransformDirection(Vector3.forward) * 1.5f;
        far.transform.position = me.position + me.TransformDirection(Vector3.forward) * -3f;
        // Holding Shift for 3 frames takes 10 HP from the object ahead once, and nothing from the
        // one behind; 2.6 units ahead is out of reach.
        Play.Do("press LeftShift 3");
        Assert.Equal((90, 100), (near.MyHP, far.MyHP));
        Play.Do("press LeftShift");
        Assert.Equal(80, near.MyHP);
        near.transform.position = me.position + me.TransformDirection(Vector3.forward) * 2.6f;
        Play.Do("press LeftShift");
        Assert.Equal(80, near.MyHP);
    }
}
