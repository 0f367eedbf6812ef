/*
 * Keeps a list of Beam-tagged objects overlapping this trigger, adding each on enter and removing
 * the first matching entry on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownAngulars : MonoBehaviour {
    public List<GameObject> CollidedN = new List<GameObject>();
    private void OnTriggerEnter (Collider other) {
        if (other.tag == "Beam") {
            CollidedN.Add (other.gameObject);
        }
    }
    private void OnTriggerExit (Collider other) {
        if (other.tag == "Beam") {
            CollidedN.Remove (other.gameObject);
        }
    }
}
