/*
 * Keeps a transform's position, rotation and scale in step across the network, numbered as
 * channels 0, 1 and 2. Each frame, CheckTrans sends any channel whose formatted value changed, if
 * this side is allowed to send it. SetTrans then moves the local transform toward the latest
 * received targets. SetNewTrans receives messages and either stores the target for easing or snaps
 * to it, depending on each channel's MoveType.
 */
using UnityEngine;

public class TransSync : MonoBehaviour {
    string OldPos, OldRot, OldScl;
    Vector3 NewPos = new Vector3(), NewRot = new Vector3(), NewScl = new Vector3();
    /// <summary>
    /// Speeds are divided by Net.Ping, so a higher ping slows the easing.
    /// </summary>
    public float PosChSpeed = 1, RotChSpeed = 1, SclChSpeed = 1;
    public enum MoveType { SmoothNewPos = 0, SetNewPos = 1 }
    public MoveType PosMT = MoveType.SmoothNewPos, RotMT = MoveType.SmoothNewPos, SclMT = MoveType.SmoothNewPos;
    public enum CalcType { Serv = 0, Client = 1 }
    public CalcType PosCT = CalcType.Serv, RotCT = CalcType.Serv, SclCT = CalcType.Serv;

    /// <summary>
    /// Targets start at the current transform, so nothing eases toward zero before the first
    /// message arrives.
    /// </summary>
    void Start() { NewPos = transform.position; NewRot = transform.eulerAngles; NewScl = transform.localScale; }

    void CheckTrans() {
        string S;
        // && binds tighter than ||: a server sends a server-calculated channel, a non-commercial
        // server sends every channel, and a client sends client-calculated channels.
        if (Net.IServer && PosCT == CalcType.Serv || (Net.IServer && !Net.ComercialServer || Net.IClient && PosCT == CalcType.Client)) {
            S = MiniTools.StringFromVector3(transform.position, 2);
            // Values are compared as formatted strings, so a change is sent only when its text
            // differs; rotation is formatted with 0 instead of 2.
            if (OldPos != S) {
                // Message is SyncObject, then the object number, channel, vector and '@'; -1 is
                // the Net.Send target argument.
                Net.Send(AllComands.SyncObject + GetComponent<AllGOcs>().MyIndividNum + "@0@" + S + "@", -1);
                OldPos = S;
            }
        }
        if (Net.IServer && RotCT == CalcType.Serv || (Net.IServer && !Net.ComercialServer || Net.IClient && RotCT == CalcType.Client)) {
            S = MiniTools.StringFromVector3(transform.eulerAngles, 0);
            if (OldRot != S) {
                Net.Send(AllComands.SyncObject + GetComponent<AllGOcs>().MyIndividNum + "@1@" + S + "@", -1);
                OldRot = S;
            }
        }
        if (Net.IServer && SclCT == CalcType.Serv || (Net.IServer && !Net.ComercialServer || Net.IClient && SclCT == CalcType.Client)) {
            S = MiniTools.StringFromVector3(transform.localScale, 2);
            if (OldScl != S) {
                Net.Send(AllComands.SyncObject + GetComponent<AllGOcs>().MyIndividNum + "@2@" + S + "@", -1);
                OldScl = S;
            }
        }
    }

    float Mover(float Dist) {
        // Moves a fixed fraction of the remaining gap: a 10-unit gap with dt 0.02, speed 1 and
        // Ping 0.1 moves 2 units this frame.
        return Time.deltaTime * Dist * PosChSpeed / Net.Ping;
    }

    void SetTrans() {
        if (Net.IClient || Net.IServer && PosCT == CalcType.Client) {
            // Leaves this player's own object alone unless its position is server-calculated.
            if (GlobalVars.MyNetNum != GetComponent<AllGOcs>().MyPlayer || PosCT == CalcType.Serv) {
                if (PosMT == MoveType.SmoothNewPos) {
                    Vector3 B = new Vector3(NewPos.x - transform.position.x, NewPos.y - transform.position.y, NewPos.z - transform.position.z);
                    transform.position = new Vector3(transform.position.x + Mover(B.x), transform.position.y + Mover(B.y), transform.position.z + Mover(B.z));
                }
            }
        }
        if (Net.IClient || Net.IServer && RotCT == CalcType.Client) {
            if (GlobalVars.MyNetNum != GetComponent<AllGOcs>().MyPlayer || PosCT == CalcType.Serv) {
                if (RotMT == MoveType.SmoothNewPos && Net.IClient) {
                    if (Vector3.Distance(transform.eulerAngles, NewRot) > 1) {
                        // Rotation moves at a constant rate per axis, using only the sign of each
                        // difference, and snaps once within 1 of the target.
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x +  Sign(NewRot.x - transform.eulerAngles.x) * Time.deltaTime * RotChSpeed / Net.Ping, transform.eulerAngles.y + Sign(NewRot.y - transform.eulerAngles.y) * Time.deltaTime * RotChSpeed / Net.Ping, transform.eulerAngles.z + Sign(NewRot.z - transform.eulerAngles.z) * Time.deltaTime * RotChSpeed / Net.Ping);
                    } else {
                        transform.eulerAngles = NewRot;
                    }
                }
            }
        }
        if (Net.IClient || Net.IServer && SclCT == CalcType.Client) {
            if (GlobalVars.MyNetNum != GetComponent<AllGOcs>().MyPlayer || SclCT == CalcType.Serv) {
                if (SclMT == MoveType.SmoothNewPos && Net.IClient) {
                    // Scale works the same way, snapping within 0.1.
                    if (Vector3.Distance(transform.localScale, NewScl) > 0.1f) {
                        transform.localScale = new Vector3(transform.localScale.x + Sign(NewScl.x - transform.localScale.x) * Time.deltaTime * SclChSpeed / Net.Ping, transform.localScale.y + Sign(NewScl.y - transform.localScale.y) * Time.deltaTime * SclChSpeed / Net.Ping, transform.localScale.z + Sign(NewScl.z - transform.localScale.z) * Time.deltaTime * SclChSpeed / Net.Ping);
                    } else {
                        transform.localScale = NewScl;
                    }
                }
            }
        }
    }

    void Update() {
        CheckTrans();
        SetTrans();
    }
    int Sign(float f) {
        if (f > 0) {
            return 1;
        } else if (f < 0) {
            return -1;
        } else {
            return 0;
        }
    }
    public void SetNewTrans(string Message, int PlayerNum = -3) {
        // Clients accept every update; a server accepts one only for objects with MyPlayer -2, or
        // from the owning player (PlayerNum defaults to -3).
        if (Net.IClient || GetComponent<AllGOcs>().MyPlayer == -2 || PlayerNum == GetComponent<AllGOcs>().MyPlayer) {
            // The first float is the channel, the next three are x, y and z.
            float[] a = MiniTools.GetFloatsFromString(Message, 4);
            Vector3 v = new Vector3(a[1], a[2], a[3]);
            if (a[0] == 0) {
                if (GetComponent<AllGOcs>().MyPlayer != GlobalVars.MyNetNum || PosCT == CalcType.Serv) {
                    NewPos = v;
                    // SetNewPos snaps at once; SmoothNewPos leaves the motion to SetTrans.
                    if (PosMT == MoveType.SetNewPos) {
                        transform.position = v;
                    }
                }
            } else if (a[0] == 1) {
                if (GetComponent<AllGOcs>().MyPlayer != GlobalVars.MyNetNum || RotCT == CalcType.Serv) {
                    NewRot = v;
                    if (RotMT == MoveType.SetNewPos) {
                        transform.eulerAngles = v;
                    }
                }
            } else if (a[0] == 2) {
                if (GetComponent<AllGOcs>().MyPlayer != GlobalVars.MyNetNum || SclCT == CalcType.Serv) {
                    NewScl = v;
                    if (SclMT == MoveType.SetNewPos) {
                        transform.localScale = v;
                    }
                }
            }
        }
    }
}
