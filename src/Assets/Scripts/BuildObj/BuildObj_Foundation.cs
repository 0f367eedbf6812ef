/*
 * Moves a foundation preview under the cursor, snaps it to nearby pieces and decides whether it
 * may be placed. CreateStart must run first, because it caches the CenterFound component and the
 * world-space Size that Placing and Paste rely on. Placing moves the piece, snaps it to a
 * neighbouring "Foundation" (ground piece) or "TB" (TOP piece), and colours it green or red using
 * the same test that Paste uses. When Paste succeeds it sets Pasted, and the next Update moves the
 * object and its direct children to layer 0.
 */
using UnityEngine;

public class BuildObj_Foundation : MonoBehaviour {
    Vector3 Size;
    BoxCollider BC;
    public bool TOP;
    public GameObject Center;
    CenterFound CF;
    public DownAngulars DFrontRight;
    public DownAngulars DFrontLeft;
    public DownAngulars DBackRight;
    public DownAngulars DBackLeft;

    public bool Pasted;

    public void CreateStart () {
        CF = Center.GetComponent<CenterFound> ();
        BC = GetComponent<BoxCollider> ();
        Vector3 A = transform.localScale;
        // Converts collider size to world size, e.g. localScale (2,1,2) times collider size
        // (1,0.5,1) gives (2,0.5,2).
        Size = new Vector3 (A.x * BC.size.x, A.y * BC.size.y, A.z * BC.size.z);
    }
    public bool Paste () {
        // Since && binds tighter than ||, placement passes if auto-snapping is off, or a ground
        // piece touches nothing at its centre, or a TOP piece has all four corner probes touching
        // something.
        if (!GlobalVars.AutoSetBuilds || !TOP && CF.CollidedN <= 0 || TOP && DFrontRight.CollidedN.Count > 0 && DFrontLeft.CollidedN.Count > 0 && DBackRight.CollidedN.Count > 0 && DBackLeft.CollidedN.Count > 0) {
            Pasted = true;
            return true;
        }
        return false;
    }
    void Update () {
        if (Pasted && gameObject.layer != 0) {
            gameObject.layer = 0;
            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild (i).gameObject.layer = 0;
            }
        }
    }
    public void Placing (Vector3 pos, Transform ColObj) {
        // Raises the piece by half its height so its base sits on pos, e.g. Size.y 0.5 lifts it by
        // 0.25.
        transform.position = new Vector3 (pos.x, pos.y + Size.y / 2, pos.z);
        if (GlobalVars.AutoSetBuilds) {
            if (!TOP) {
                if (ColObj.tag == "Foundation") {
                    Vector3 MyVect = GetVectToObj (ColObj.position);
                    // Places the piece one full size from the neighbour along the dominant axis,
                    // at the neighbour's height, so the two sit edge to edge.
                    transform.position = new Vector3 (ColObj.position.x + MyVect.x * Size.x, ColObj.position.y, ColObj.position.z + MyVect.z * Size.z);
                }
            } else {
                if (ColObj.tag == "TB") {
                    Vector3 DistV = Camera.main.transform.position;
                    DistV -= ColObj.position;
                    if (Mathf.Abs (DistV.x) > Mathf.Abs (DistV.z)) {
                        // NegativeSign gives -1 or 0, so the yaw is 180 when the camera lies at
                        // negative x from the target and 0 otherwise.
                        transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 180 * -NegativeSign (DistV.x), transform.eulerAngles.z);
                    } else {
                        // A camera at positive z gives a yaw of -90, and at negative z gives 90.
                        transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 90 * -Sign (DistV.z), transform.eulerAngles.z);
                    }
                    // Shifts by half a size on both axes toward the camera, and by nothing on an
                    // axis where the offset is exactly 0.
                    transform.position = new Vector3 (ColObj.position.x + Sign (DistV.x) * Size.x / 2, ColObj.position.y, ColObj.position.z + Sign (DistV.z) * Size.z / 2);
                }
            }

            if (!TOP && CF.CollidedN <= 0 || TOP && DFrontRight.CollidedN.Count > 0 && DFrontLeft.CollidedN.Count > 0 && DBackRight.CollidedN.Count > 0 && DBackLeft.CollidedN.Count > 0) {
                GetComponent<Renderer> ().material = BuildsController.Green;
            } else {
                GetComponent<Renderer> ().material = BuildsController.Red;
            }
        } else {
            GetComponent<Renderer> ().material = BuildsController.Green;
        }
    }
    /// <summary>
    /// Returns a unit axis from Target toward this piece, e.g. (5,0,1) minus (0,0,0) gives (1,0,0);
    /// a tie goes to z.
    /// </summary>
    Vector3 GetVectToObj (Vector3 Target) {
        Vector3 DistV = transform.position - Target;
        if (Mathf.Abs (DistV.x) > Mathf.Abs (DistV.z)) {
            DistV = new Vector3 (Sign (DistV.x), 0, 0);
        } else {
            DistV = new Vector3 (0, 0, Sign (DistV.z));
        }
        return DistV;
    }
    /// <summary>
    /// Returns 0 for positive values too, not 1.
    /// </summary>
    float NegativeSign (float In) {
        if (In < 0) {
            return -1;
        } else {
            return 0;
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
