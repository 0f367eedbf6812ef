/*
 * Forwards a build preview's placement and pasting to one of three helper components chosen by
 * MyType, and drives the preview each frame until it is pasted. Update casts a ray from the screen
 * centre and moves the preview to the hit point through Placing. On a fresh press of IO.SetButton
 * it calls Paste, and a successful paste sends a TryBuild message carrying the object's global
 * number and transform, then destroys the preview. Pasted, Placing and Paste all read the helper
 * fields that Start fills, so Start must run before them.
 */
using UnityEngine;

public class BuildObj : MonoBehaviour {
    public enum BuildTypes { Foundation, Beam, Side }
    public BuildTypes MyType;

    private BuildObj_Foundation BOF;
    private BuildObj_Beam BOB;
    private BuildObj_Side BOS;
    /// <summary>
    /// Every get and set first re-runs Start, so the helper field is filled and its CreateStart
    /// runs again before the flag is read or written.
    /// </summary>
    public bool Pasted {
        get {
            Start ();
            bool A = false;
            if (MyType == BuildTypes.Foundation) {
                A = BOF.Pasted;
            }
            if (MyType == BuildTypes.Beam) {
                A = BOB.Pasted;
            }
            if (MyType == BuildTypes.Side) {
                A = BOS.Pasted;
            }
            return A;
        }
        set { 
            Start ();
            if (MyType == BuildTypes.Foundation) {
                BOF.Pasted = value;
            }
            if (MyType == BuildTypes.Beam) {
                BOB.Pasted = value;
            }
            if (MyType == BuildTypes.Side) {
                BOS.Pasted = value;
            }
        }
    }

    public void Start () {
        if (MyType == BuildTypes.Foundation) {
            BOF = GetComponent<BuildObj_Foundation> ();
            BOF.CreateStart ();
        }
        if (MyType == BuildTypes.Beam) {
            BOB = GetComponent<BuildObj_Beam> ();
            BOB.CreateStart ();
        }
        if (MyType == BuildTypes.Side) {
            BOS = GetComponent<BuildObj_Side> ();
            BOS.CreateStart ();
        }

    }

    public void Placing (Vector3 pos, Transform ColObj) {
        if (MyType == BuildTypes.Foundation) {

            BOF.Placing (pos, ColObj);

        }
        if (MyType == BuildTypes.Beam) {
            
            BOB.Placing (pos, ColObj);

        }
        if (MyType == BuildTypes.Side) {
            
            BOS.Placing (pos, ColObj);

        }
    }
    public bool Paste () {
        if (MyType == BuildTypes.Foundation) {
            return BOF.Paste ();
        }
        if (MyType == BuildTypes.Beam) {
            return BOB.Paste ();
        }
        if (MyType == BuildTypes.Side) {
            return BOS.Paste ();
        }
        // Reached only when MyType matches none of the three cases.
        return false;
    }
    private void Update () {
        if (!Pasted) {
            Ray MyScreenP = Camera.main.ScreenPointToRay (new Vector3 (Screen.width / 2, Screen.height / 2));
            RaycastHit hit;
            if (Physics.Raycast (MyScreenP, out hit, 100)) {
                Placing (hit.point, hit.collider.transform);
            }
            // Click lets a held button trigger only one paste; it is cleared once IO.Click reads
            // false.
            if (IO.SetButton && !Click) {
                Click = true;
                if (Paste ()) {
					if (Net.IClient) {
                        // With MyGlobalNum 7 the payload is "TB@7@" plus the transform text plus
                        // "@"; the server branch wraps the same payload in "<-1>" and "|".
                        Net.Send (AllComands.TryBuild + GetComponent<AllGOcs> ().MyGlobalNum + "@" + MiniTools.StringFromTransform (transform, 3) + "@", -1);
					} else if (Net.IServer) {
                        MC.NewMessage ("<-1>" + AllComands.TryBuild + GetComponent<AllGOcs> ().MyGlobalNum + "@" + MiniTools.StringFromTransform (transform, 3) + "@|");
					}
                    Destroy (gameObject);
                }
            }
            if (!IO.Click) {
                Click = false;
            }
        } else {
            enabled = false;
        }
    }
    bool Click;
}
