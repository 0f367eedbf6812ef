// Does Unity's part: the two scenes, "Menu" (level 0) and "Game" (level 1), and the prefabs they use,
// built in code as Unity would load them from the project. Art is a blank placeholder named after its field.
using System;
using UnityEngine;

/// <summary>
/// Holds the settings the scenes read while they are built: Menu and Game copy these values into
/// components at build time, so a change reaches only scenes loaded after it.
/// </summary>
public static class Scenes {
    public static bool Comercial, Sensor;
    public static string MasterIP = "127.0.0.1";
    public static int MasterPort = 8889;

    public static void Register() {
        // The two arrays are matched by index, so "Game" must stay at the same index as Game:
        // Engine.LoadLevel("Game") finds index 1 in sceneNames, and the next frame runs scenes[1].
        // Call this before any level loads.
        Engine.sceneNames = new[] { "Menu", "Game" };
        Engine.scenes = new Action[] { Menu, Game };
    }

    /// <summary>
    /// Gives a 1×1 texture whose name is the field it fills, such as "PauseButton", so a texture
    /// found at run time can be traced back to the field that set it.
    /// </summary>
    static Texture2D Tex(string name) { return new Texture2D(1, 1) { name = name }; }

    // A scene object whose fields are set before it wakes, as Unity loads them.
    static T Add<T>(string name, Action<T> set = null) where T : Component {
        GameObject g = new GameObject(name);
        // While the object is inactive, GameObject.AddComponent does not wake the new component,
        // so set runs before Awake. SetActive(true) then wakes the whole object.
        g.SetActive(false);
        T c = g.AddComponent<T>();
        set?.Invoke(c);
        g.SetActive(true);
        return c;
    }

    static void Menu() {
        GameObject g = new GameObject("Menu");
        // Several components share this one object. It stays inactive until every field is set,
        // and SetActive(true) then wakes them in the order they were added, IOHeader first and
        // MSPlugin last.
        g.SetActive(false);
        g.AddComponent<IOHeader>().SensorMode = Sensor;
        g.AddComponent<AllInsHeader>();
        g.AddComponent<RHead>();
        g.AddComponent<DebugWindowHeader>();
        Menu menu = g.AddComponent<Menu>();
        menu.IPAdress = string.Empty;
        menu.MyPort = 25538;
        menu.IComercial = Comercial;
        menu.Background = Tex("Background");
        MSPlugin ms = g.AddComponent<MSPlugin>();
        ms.IP = MasterIP;
        ms.Port = MasterPort;
        g.SetActive(true);
    }

    static void Game() {
        // Every prefab is built before any scene object. Prefab() marks them as assets, so they
        // are never woken and outlive later Destroy calls. The base and top foundations share
        // Foundation() and differ only in its flag.
        GameObject foundation = Foundation("Foundation", false), beam = Beam(), side = Side(), top = Foundation("TopFoundation", true);
        GameObject tool = Prefab("Tool");
        // Each Add wakes its object on the spot, so Awake runs in the order of these calls:
        // IOHeader first, then NetHeader, and so on down to CAMS.
        Add<IOHeader>("IOHeader", c => c.SensorMode = Sensor);
        Add<NetHeader>("NetHeader");
        Add<EventsController>("EventsController");
        Add<CGHeader>("CGHeader", c => {
            c.WidthPolys = 16; c.HeightPolys = 16; c.WidthScale = 2; c.HeightScale = 2;
            c.MaxRandHeightHills = 6; c.MinRandWidthHills = 2; c.MaxRandWidthHills = 5;
            c.Hills = 8; c.LowLands = 4; c.N = 4; c.ChunkMat = new Material("ChunkMat");
        });
        // Holds the player and camera prefabs, then the foundation, beam, side and top pieces, in
        // that order. The Player call also receives the tool prefab.
        Add<OCHeader>("OCHeader", c => c.AllObjs = new[] {
            Player(new[] { foundation, beam, side, top, tool, tool, tool }, tool), CameraPrefab(),
            foundation.GetComponent<AllGOcs>(), beam.GetComponent<AllGOcs>(), side.GetComponent<AllGOcs>(), top.GetComponent<AllGOcs>() });
        Add<WGSHeader>("WGSHeader", c => {
            // SO and SOValues are set to the same length. Tree (a 1×4×1 collider) and Stone
            // (1×1×1) are each paired with 20.
            c.SO = new[] { Scattered("Tree", new Vector3(1, 4, 1)), Scattered("Stone", new Vector3(1, 1, 1)) };
            c.SOValues = new[] { 20, 20 };
        });
        Add<BuildsControllerHeader>("BuildsControllerHeader", c => { c.Red = new Material("Red"); c.Green = new Material("Green"); });
        Add<CPHeader>("CPHeader");
        Add<Pause>("Pause", c => c.PauseButton = Tex("PauseButton"));
        Add<DebugWindowHeader>("DebugWindowHeader");
        Add<MSPlugin>("MSPlugin", c => { c.IP = MasterIP; c.Port = MasterPort; });
        Add<CAMS>("CAMS", c => {
            // The camera is placed at world (64, 100, 64) with a pitch of 90, so it looks straight
            // down. Parenting it after that keeps the pose, because the parent setter preserves
            // world position and rotation. It stays inactive, held in c.Cam.
            GameObject cam = new GameObject("CAMSCamera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(64, 100, 64);
            cam.transform.eulerAngles = new Vector3(90, 0, 0);
            cam.transform.parent = c.transform;
            cam.SetActive(false);
            c.Cam = cam;
        });
    }

    /// <summary>
    /// Passing true makes an asset. It is not added to Engine.objects, nothing on it wakes, and
    /// Engine.Destroy ignores it. Only its Instantiate clones become live scene objects.
    /// </summary>
    static GameObject Prefab(string name) { return new GameObject(name, true); }

    /// <summary>
    /// Returns the AllGOcs component instead of the GameObject, because OCHeader.AllObjs is filled
    /// with AllGOcs.
    /// </summary>
    static AllGOcs Player(GameObject[] fastItems, GameObject mainItem) {
        GameObject g = Prefab("Player");
        g.AddComponent<CharacterController>().height = 2;
        MeshRenderer r = g.AddComponent<MeshRenderer>();
        r.material = new Material("PlayerMat");
        AllGOcs all = g.AddComponent<AllGOcs>();
        all.MovingObj = true;
        all.MyRenderers = new[] { r };
        g.AddComponent<TransSync>();
        g.AddComponent<PlayerScript>().MoveSpeed = 5;
        g.AddComponent<PlayerInv>();
        InvVisualiser inv = g.AddComponent<InvVisualiser>();
        // InvVisualiser's own initializer must have created Texs, since this only fills its slots.
        // Each slot gets a texture named after its index, such as "Texs[0]".
        for (int i = 0; i < inv.Texs.Length; i++) {
            inv.Texs[i] = Tex("Texs[" + i + "]");
        }
        // Seven entries: the four build pieces, then the tool prefab three times. The main list
        // holds only the tool.
        inv.SOs = fastItems;
        inv.Texs1 = new[] { Tex("Texs1[0]") };
        inv.SOs1 = new[] { mainItem };
        inv.InvButton = Tex("InvButton");
        inv.InvCell = Tex("InvCell");
        inv.ItemDamageBackTex = Tex("ItemDamageBackTex");
        inv.ItemDamageForvTex = Tex("ItemDamageForvTex");
        g.AddComponent<DrawChunksLimiter>();
        return all;
    }

    static AllGOcs CameraPrefab() {
        GameObject g = Prefab("Camera");
        g.tag = "MainCamera";
        AllGOcs all = g.AddComponent<AllGOcs>();
        // An empty array rather than null, because the camera prefab has no renderer.
        all.MyRenderers = new MeshRenderer[0];
        g.AddComponent<Camera>();
        return all;
    }

    static GameObject Scattered(string name, Vector3 size) {
        GameObject g = Prefab(name);
        g.AddComponent<BoxCollider>().size = size;
        MeshRenderer r = g.AddComponent<MeshRenderer>();
        r.material = new Material(name + "Mat");
        g.AddComponent<AllGOcs>().MyRenderers = new[] { r };
        return g;
    }

    // A build piece: on layer 2 with its children until placed.
    static GameObject Piece(string name, string tag, Vector3 size, BuildObj.BuildTypes type) {
        GameObject g = Prefab(name);
        g.tag = tag;
        g.layer = 2;
        g.AddComponent<BoxCollider>().size = size;
        MeshRenderer r = g.AddComponent<MeshRenderer>();
        g.AddComponent<AllGOcs>().MyRenderers = new[] { r };
        g.AddComponent<BuildObj>().MyType = type;
        return g;
    }

    /// <summary>
    /// The position is set while the object has no parent, so it is a world value. Parenting then
    /// keeps it in world space. Since every piece root sits at the origin with no rotation, the
    /// offset becomes local unchanged: (2, 0.25, 2) stays (2, 0.25, 2).
    /// </summary>
    static GameObject Trigger(GameObject parent, string name, string tag, Vector3 position, Vector3 size) {
        GameObject g = Prefab(name);
        g.tag = tag;
        g.layer = 2;
        g.transform.position = position;
        g.transform.parent = parent.transform;
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return g;
    }

    static GameObject Foundation(string name, bool top) {
        // Only the base foundation carries the "Foundation" tag; the top variant is "Untagged".
        // Both use a 4×0.5×4 collider.
        GameObject g = Piece(name, top ? "Untagged" : "Foundation", new Vector3(4, 0.5f, 4), BuildObj.BuildTypes.Foundation);
        BuildObj_Foundation f = g.AddComponent<BuildObj_Foundation>();
        f.TOP = top;
        f.Center = Trigger(g, "Center", "CenterF", Vector3.zero, new Vector3(3.8f, 0.4f, 3.8f));
        f.Center.AddComponent<CenterFound>();
        for (int i = 0; i < 4; i++) {
            // Puts the triggers on the four corners: i=0 gives (2, 2), i=1 (-2, 2), i=2 (2, -2)
            // and i=3 (-2, -2). They sit at y 0.25 on the base piece and -0.25 on the top one,
            // which is half the 0.5 height, above or below.
            float x = i % 2 == 0 ? 2 : -2, z = i < 2 ? 2 : -2;
            GameObject corner = Trigger(g, top ? "DownAngular" : "Angular", top ? "DAngularCollider" : "AngularCollider", new Vector3(x, top ? -0.25f : 0.25f, z), new Vector3(0.5f, 0.5f, 0.5f));
            // Only the top variant gives its corner triggers a DownAngulars component. By the
            // corner order, +z is front and +x is right, so i=0 becomes DFrontRight.
            if (top) {
                DownAngulars d = corner.AddComponent<DownAngulars>();
                if (i == 0) f.DFrontRight = d;
                if (i == 1) f.DFrontLeft = d;
                if (i == 2) f.DBackRight = d;
                if (i == 3) f.DBackLeft = d;
            }
        }
        return g;
    }

    static GameObject Beam() {
        GameObject g = Piece("Beam", "Beam", new Vector3(0.5f, 3, 0.5f), BuildObj.BuildTypes.Beam);
        g.AddComponent<BuildObj_Beam>();
        // The TB trigger sits at y 1.5, the upper end of the 3-high beam. The four SideBeam
        // triggers sit 0.3 out along ±x and ±z, each 2.4 tall and 0.1 thin along the axis it
        // faces.
        Trigger(g, "TB", "TB", new Vector3(0, 1.5f, 0), new Vector3(0.6f, 0.3f, 0.6f));
        Trigger(g, "SideBeam", "SideBeam", new Vector3(0.3f, 0, 0), new Vector3(0.1f, 2.4f, 0.5f));
        Trigger(g, "SideBeam", "SideBeam", new Vector3(-0.3f, 0, 0), new Vector3(0.1f, 2.4f, 0.5f));
        Trigger(g, "SideBeam", "SideBeam", new Vector3(0, 0, 0.3f), new Vector3(0.5f, 2.4f, 0.1f));
        Trigger(g, "SideBeam", "SideBeam", new Vector3(0, 0, -0.3f), new Vector3(0.5f, 2.4f, 0.1f));
        return g;
    }

    static GameObject Side() {
        GameObject g = Piece("Side", "Untagged", new Vector3(4, 3, 0.2f), BuildObj.BuildTypes.Side);
        BuildObj_Side s = g.AddComponent<BuildObj_Side>();
        // The side is 4 wide, so triggers at x = ±2 mark its two ends. Each trigger's SidesSide
        // component is stored in RightS or LeftS.
        s.RightS = Trigger(g, "RightS", "Untagged", new Vector3(2, 0, 0), new Vector3(0.3f, 1, 0.3f)).AddComponent<SidesSide>();
        s.LeftS = Trigger(g, "LeftS", "Untagged", new Vector3(-2, 0, 0), new Vector3(0.3f, 1, 0.3f)).AddComponent<SidesSide>();
        return g;
    }
}
