/*
 * Moves a side piece preview, snaps it to a "SideBeam" and decides whether it may be placed.
 * CreateStart caches the world-space Size that Placing needs. Placing sets TruePast only while the
 * pointer is over a SideBeam, and colours the piece green or red. Paste also needs both side
 * probes to touch something. On success it sets Pasted, runs Update at once, and empties the probe
 * lists. While Pasted, Update moves the object and its children to layer 0. It also destroys probe
 * hits whose parent BuildObj is already pasted.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildObj_Side : MonoBehaviour {
    public bool Pasted;
    bool TruePast;
    Vector3 Size;
    BoxCollider BC;
    public SidesSide RightS;
    public SidesSide LeftS;

    public void CreateStart () {
        BC = GetComponent<BoxCollider> ();
        Size = new Vector3 (transform.localScale.x * BC.size.x, transform.localScale.y * BC.size.y, transform.localScale.z * BC.size.z);
    }

    public bool Paste () {
        if (!GlobalVars.AutoSetBuilds || TruePast && RightS.CollidedN.Count > 0 && LeftS.CollidedN.Count > 0) {
            Pasted = true;
            // Update is called at once so the cleanup runs over the hits gathered so far, before
            // the next two lines replace the lists with empty ones.
            Update ();
            RightS.CollidedN = new List<GameObject> ();
            LeftS.CollidedN = new List<GameObject> ();
            return true;
        }
        return false;
    }
    void Update () {
        if (Pasted) {
            if (gameObject.layer != 0) {
                gameObject.layer = 0;
                for (int i = 0; i < transform.childCount; i++) {
                    transform.GetChild (i).gameObject.layer = 0;
                }
            }
            // Assumes each entry has a parent carrying a BuildObj; i-- offsets the index shift
            // that Remove causes.
            for (int i = 0; i < RightS.CollidedN.Count; i++) {
                if (RightS.CollidedN [i].transform.parent.GetComponent<BuildObj> ().Pasted) {
                    GameObject ItemsFalse = RightS.CollidedN [i];
                    RightS.CollidedN.Remove (ItemsFalse);
                    Destroy (ItemsFalse);
                    i--;
                }
            }
            // Replacing the list also drops the hits that were not destroyed, so they are no
            // longer tracked.
            RightS.CollidedN = new List<GameObject> ();
            for (int i = 0; i < LeftS.CollidedN.Count; i++) {
                if (LeftS.CollidedN [i].transform.parent.GetComponent<BuildObj> ().Pasted) {
                    GameObject ItemsFalse = LeftS.CollidedN [i];
                    LeftS.CollidedN.Remove (ItemsFalse);
                    Destroy (ItemsFalse);
                    i--;
                }
            }
            LeftS.CollidedN = new List<GameObject> ();
        }
    }
    public void Placing (Vector3 pos, Transform ColObj) {
        transform.position = new Vector3 (pos.x, pos.y + Size.y / 2, pos.z);
        if (GlobalVars.AutoSetBuilds) {
            if (ColObj.tag == "SideBeam") {
                // The offset from the beam's parent to the pointer picks the axis and the side to
                // snap to.
                Vector3 BPos = ColObj.transform.parent.position;
                Vector3 DistV = pos - BPos;
                if (Mathf.Abs (DistV.x) > Mathf.Abs (DistV.z)) {
                    transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 0, transform.eulerAngles.z);
                    // Offsets by half of Size.x in both branches because the 90 degree yaw turns
                    // the width onto z; e.g. Size.x 4 and DistV.x -2 give x minus 2.
                    transform.position = new Vector3 (ColObj.transform.position.x + Sign (DistV.x) * Size.x / 2, ColObj.transform.position.y, ColObj.transform.position.z);
                } else {
                    transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 90, transform.eulerAngles.z);
                    transform.position = new Vector3 (ColObj.transform.position.x, ColObj.transform.position.y, ColObj.transform.position.z + Sign (DistV.z) * Size.x / 2);
                }
                TruePast = true;
            } else {
                TruePast = false;
            }

            if (TruePast && RightS.CollidedN.Count > 0 && LeftS.CollidedN.Count > 0) {
                GetComponent<Renderer> ().material = BuildsController.Green;
            } else {
                GetComponent<Renderer> ().material = BuildsController.Red;
            }
        } else {
            GetComponent<Renderer> ().material = BuildsController.Green;
        }
    }


    float Sign (float In) {
        if (In == 0) {
            return 0;
        } else if (In > 0) {
            return 1;
        } else {
            return -1;
        }
        
        
    }
}
