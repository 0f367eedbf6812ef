/*
 * Keeps a list of SideBeam-tagged objects overlapping this trigger, adding each on enter and
 * removing the first matching entry on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SidesSide : MonoBehaviour {
    public List<GameObject> CollidedN = new List<GameObject> ();

    private void OnTriggerEnter (Collider other) {
        if (other.tag == "SideBeam") {
            CollidedN.Add (other.gameObject);
        }
    }
    private void OnTriggerExit (Collider other) {
        if (other.tag == "SideBeam") {
            CollidedN.Remove (other.gameObject);
        }
    }
}
