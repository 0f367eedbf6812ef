/*
 * Places a beam preview at raycast hits, snapping it onto AngularCollider objects and tinting it
 * green or red when GlobalVars.AutoSetBuilds is on, then fixes it in place on Paste. Trigger
 * callbacks keep CollidedN as the overlapping AngularCollider objects, plus DAngularCollider ones
 * once pasted. After pasting, Update destroys those whose parent build is also pasted.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildObj_Beam : MonoBehaviour {
    public bool Pasted;
    bool TruePast;
    List<GameObject> CollidedN = new List<GameObject> ();
    Vector3 Size;
    BoxCollider BC;
    public void CreateStart () {
        BC = GetComponent<BoxCollider> ();
        // Collider extent scaled by the local scale on each axis; scale y 2 and collider y 1 give
        // Size.y 2, so Placing lifts the centre by 1 and the base rests on the hit point.
        Size = new Vector3 (transform.localScale.x * BC.size.x, transform.localScale.y * BC.size.y, transform.localScale.z * BC.size.z);
    }
    public bool Paste () {
        // With snapping on, pasting needs at least one overlapping AngularCollider and a green
        // snap from Placing; with snapping off, pasting always succeeds.
        if (CollidedN.Count < 1 && GlobalVars.AutoSetBuilds) {
            return false;
        }
        if (TruePast || !GlobalVars.AutoSetBuilds) {
            Pasted = true;
            Update ();
            CollidedN = new List<GameObject> ();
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
            // Decrementing i after each Remove keeps the loop from skipping the element that
            // shifts into the freed slot.
            for (int i = 0; i < CollidedN.Count; i++) {
                if (CollidedN [i].transform.parent.GetComponent<BuildObj> ().Pasted) {
                    GameObject ItemsFalse = CollidedN [i];
                    CollidedN.Remove (ItemsFalse);
                    Destroy (ItemsFalse);
                    i--;
                }
            }
            CollidedN = new List<GameObject> ();
        }
    }
    public void Placing (Vector3 pos, Transform ColObj) {
        transform.position = new Vector3 (pos.x, pos.y + Size.y / 2, pos.z);
        if (GlobalVars.AutoSetBuilds) {
            if (ColObj.tag == "AngularCollider") {
                TruePast = true;
                GetComponent<Renderer> ().material = BuildsController.Green;
            } else {
                TruePast = false;
                GetComponent<Renderer> ().material = BuildsController.Red;
            }
            if (TruePast) {
                transform.position = new Vector3 (ColObj.position.x, ColObj.position.y + Size.y / 2, ColObj.position.z);
            }
        } else {
            GetComponent<Renderer> ().material = BuildsController.Green;
        }
    }

    private void OnTriggerEnter (Collider other) {
        if (other.tag == "AngularCollider" || Pasted && other.tag == "DAngularCollider") {
            CollidedN.Add (other.gameObject);
        }
    }
    private void OnTriggerExit (Collider other) {
        if (other.tag == "AngularCollider" || Pasted && other.tag == "DAngularCollider") {
            CollidedN.Remove (other.gameObject);
        }

    }
}
