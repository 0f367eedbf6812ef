/*
 * Draws the three inventory sections each frame, moves items between their cells by drag and drop,
 * picks the held fast-bar item, and applies melee damage with it. Parts[0] is the section drawn
 * left of the main grid, Parts[1] the main grid and Parts[2] the fast bar. Update runs the whole
 * flow: it draws the sections through IO, and each draw passes the hovered cell index (-1 for
 * none) into DragAndDrop. With the inventory closed, only the fast bar is drawn, and clicking a
 * cell selects that item instead of dragging it. AttackUpdate then damages whatever the selected
 * item's ray hits.
 */
using UnityEngine;

public class InvVisualiser : MonoBehaviour {
    /// <summary>
    /// Close is set by Escape while the inventory is open, but the inventory only closes once Click
    /// and Escape are both released, so the same press cannot reopen it. Click latches a press so
    /// it acts once.
    /// </summary>
    bool Close, Click;
    public Texture2D[] Texs = new Texture2D[7];
    public GameObject[] SOs = new GameObject[7];
    public Texture2D[] Texs1 = new Texture2D[1];
    public GameObject[] SOs1 = new GameObject[1];
    public Texture2D InvButton, InvCell, ItemDamageBackTex, ItemDamageForvTex;
    public int WidthCountSecCI = 1, WidthCountMainCI = 10, WidthCountFastCI = 7;
    /// <summary>
    /// StartNum and StartPart hold the slot a dragged item came from; -1 means no drag is in
    /// progress.
    /// </summary>
    int ScaleSection, IndentSection, StartNum = -1, StartPart = -1;
    RectW MainInvRect, FastInvRect;
    PlayerInv PI;
    GameObject CurObj;
    IE CurIE;
    /// <summary>
    /// ClickDD lets a fast-bar selection happen once per press; DamClick does the same for attacks.
    /// </summary>
    bool ClickDD, DamClick;
    IE MoveIE;
    Texture2D Back;

    public void Awake() {
        PI = GetComponent<PlayerInv>();
        for (int i = 0; i < Texs.Length; i++) {
            // Seeds fast-bar slot i from the inspector arrays; SOs needs at least as many entries
            // as Texs, or indexing throws.
            PI.Parts[2].SetNewObj(new IE(Texs[i], 0, 10, SOs[i], (byte)101), i);
        }
        for (int i = 0; i < Texs1.Length; i++) {
            PI.Parts[1].SetNewObj(new IE(Texs1[i], 0, 10, SOs1[i], (byte)101), i);
        }
        // Cell size is an eighth of screen height, with a gap of an eighth of that; at 1080 pixels
        // high this gives 135 and 16 (integer division).
        ScaleSection = Screen.height / 8;
        IndentSection = ScaleSection / 8;
        // Centres the main grid: at 1080 high, WidthCountMainCI 10 and 21 cells, x = W/2 -
        // 10*151/2 - 20, and y = 540 - (21/10 = 2)*151/2 = 389.
        MainInvRect = new RectW(Screen.width / 2 - (WidthCountMainCI) * (ScaleSection + IndentSection) / 2 - Screen.height / 52, Screen.height / 2 - PI.Parts[1].Length / (WidthCountMainCI) * (ScaleSection + IndentSection) / 2, ScaleSection, ScaleSection);
        // Fast bar sits one cell plus one gap above the bottom edge, at y = 1080 - 135 - 16 = 929.
        FastInvRect = new RectW(Screen.width / 2 - (WidthCountFastCI) * (ScaleSection + IndentSection) / 2, Screen.height - ScaleSection - IndentSection, ScaleSection, ScaleSection);
    }

    public void DrawInventory() {
        // The fast bar is drawn last on purpose: DragAndDrop returns a dropped item to its origin
        // only on the fast-bar call, so every other section must already have had a chance to
        // accept it.
        DrawClothInv();
        DrawMainInv();
        DrawFastInv();
    }
    public void DrawClothInv(){
        // Places this section WidthCountSecCI columns to the left of the main grid, on the same
        // top row.
        int a = IO.DrawInventory(new RectW(MainInvRect.posX - WidthCountSecCI * (ScaleSection + IndentSection), MainInvRect.posY, ScaleSection, ScaleSection), InvCell, PI.Parts[0].Length, WidthCountSecCI, IndentSection, ItemDamageBackTex, ItemDamageForvTex, PI.Parts[0].MyObjs);
        DragAndDrop(a, 0);
    }
    public void DrawMainInv() {
        int a = IO.DrawInventory(MainInvRect, InvCell, PI.Parts[1].Length, WidthCountMainCI, IndentSection, ItemDamageBackTex, ItemDamageForvTex, PI.Parts[1].MyObjs);
        DragAndDrop(a, 1);
    }
    public void DrawFastInv() {
        int a = IO.DrawInventory(FastInvRect, InvCell, PI.Parts[2].Length, WidthCountFastCI, IndentSection, ItemDamageBackTex, ItemDamageForvTex, PI.Parts[2].MyObjs);
        DragAndDrop(a, 2);
    }

    void Update() {
        if (!GlobalVars.Pause) {
            if (GlobalVars.Inventory) {
                // A 1x1 texture is created once and stretched over the whole screen behind the
                // open inventory.
                if (Back == null) Back = new Texture2D(1, 1);
                IO.DrawTexture(new RectW(0, 0, Screen.width, Screen.height), Back, false);
                if (!Click && IO.Escape) {
                    Close = true;
                    Click = true;
                }
                DrawInventory();
            } else {
                IO.DrawButtons(InvCell);
                DrawFastInv();
                // The non-short-circuit & makes the inventory button draw every frame, not only
                // while clicking.
                if (IO.Click & IO.DrawTexture(new RectW(Screen.width - Screen.height / 6, 0, Screen.height / 6, Screen.height / 6), InvButton, true)) {
                    if (!Click) {
                        Click = true;
                        GlobalVars.Inventory = true;
                    }
                }
            }
        }

        // Once nothing is pressed, the latch clears and a pending close takes effect.
        if (!(IO.Click || IO.Escape)) {
            Click = false;
            if (Close) {
                GlobalVars.Inventory = false;
                Close = false;
            }
        }

        // The extra call with -1 keeps the dragged icon drawn and the ClickDD latch cleared even
        // when no section was drawn.
        DragAndDrop(-1, -1);

        AttackUpdate();
    }
    public void DragAndDrop(int Num, int PartNum) {
        if (IO.Click) {
            if (StartNum != -1) {
                Vector3 v = Input.mousePosition;
                // Mouse y is flipped, because Input.mousePosition counts from the bottom and the
                // drawn rect from the top.
                IO.DrawTexture(new RectW((int)v.x - ScaleSection / 2, (int)Input.mousePosition.y * -1 + Screen.height - ScaleSection / 2, ScaleSection, ScaleSection), MoveIE.MyTexture, false);
            }
            if (Num != -1) {
                if (GlobalVars.Inventory) {
                    if (StartNum == -1) {
                        IE vr = PI.Parts[PartNum].GetObj(Num);
                        if (vr != null) {
                            StartNum = Num;
                            StartPart = PartNum;
                            MoveIE = vr;
                            // The source slot is emptied while dragging, so the item exists only
                            // in MoveIE until it is dropped.
                            PI.Parts[PartNum].SetNewObj(null, Num);
                        }
                    }
                }else {
                    // With the inventory closed, a click on a fast-bar cell replaces the spawned
                    // held object; an empty cell clears the selection.
                    if (!ClickDD) {
                        if (CurObj)
                            Destroy(CurObj);
                        IE vr = PI.Parts[PartNum].GetObj(Num);
                        if (vr != null) {
                            CurObj = (GameObject)Instantiate(vr.MySpawnObj);
                            CurIE = vr;
                        } else {
                            CurObj = null;
                            CurIE = null;
                        }
                        ClickDD = true;
                    }
                }
            }
        } else {
            if (Num != -1) {
                if (StartNum != -1) {
                    // Dropping onto an empty cell places the item there; onto an occupied cell, it
                    // goes back to its start slot without swapping.
                    IE vr = PI.Parts[PartNum].GetObj(Num);
                    if (vr == null) {
                        PI.Parts[PartNum].SetNewObj(MoveIE, Num);
                        ResetDragAndDrop();
                    } else {
                        PI.Parts[StartPart].SetNewObj(MoveIE, StartNum);
                        ResetDragAndDrop();
                    }
                    if (PartNum == PI.Parts.Length - 1) {
                        ResetDragAndDrop();
                    }
                }
            } else {
                // Released over no cell: only the fast-bar call, the last part, returns the item
                // to its origin.
                if (PartNum == PI.Parts.Length - 1) {
                    if (StartNum != -1) {
                        PI.Parts[StartPart].SetNewObj(MoveIE, StartNum);
                        ResetDragAndDrop();
                    }
                }
            }
        }
        if (!IO.Click) {
            ClickDD = false;
        }
    }
    void ResetDragAndDrop() {
        StartNum = -1;
        StartPart = -1;
        MoveIE = null;
    }

    void AttackUpdate() {
        // Fires once per press, casting a ray up to 2 units forward from this object; anything
        // tagged Terrain is ignored.
        if (!DamClick && IO.AttackButton) {
            if (CurIE != null) {
                RaycastHit hit;
                Vector3 forward = transform.TransformDirection(Vector3.forward);
                if (Physics.Raycast(transform.position, forward, out hit, 2)) {
                    if (hit.transform.tag != "Terrain") {
                        AllGOcs target = hit.transform.GetComponent<AllGOcs>();
                        if (target != null) {
                            target.Damage(CurIE.DamageValue);
                        }
                    }
                }
            }
            // The latch is set even when nothing is held, so holding the button does nothing
            // further.
            DamClick = true;
        }
        if (!IO.AttackButton) {
            DamClick = false;
        }
    }
}
