/*
 * Counts how many CenterF-tagged triggers overlap this object while the parent's
 * BuildObj_Foundation is unpasted; once it is pasted the count stops changing. Start needs that
 * parent component.
 */
using UnityEngine;

public class CenterFound : MonoBehaviour {
    public int CollidedN;
    BuildObj_Foundation BOF;
    void Start () {
        BOF = transform.parent.GetComponent<BuildObj_Foundation> ();
    }
    private void OnTriggerEnter (Collider other) {
        if (!BOF.Pasted && other.tag == "CenterF") {
            CollidedN++;
        }
    }
    private void OnTriggerExit (Collider other) {
        if (!BOF.Pasted && other.tag == "CenterF") {
            CollidedN--;
        }
    }
}
