/*
 * Creates three InvPart sections, sized from PartsElemValv (4, 21 and 7 by default), and forwards
 * get and set calls to them by part index; the Parts entries stay null until Awake has run.
 */
using UnityEngine;

public class PlayerInv : MonoBehaviour {
    public int[] PartsElemValv = new int[] { 4, 21, 7 };
    public InvPart[] Parts = new InvPart[3];

    public void Awake() {
        Parts[0] = new InvPart(PartsElemValv[0]);
        Parts[1] = new InvPart(PartsElemValv[1]);
        Parts[2] = new InvPart(PartsElemValv[2]);
    }

    public IE GetInvElem(int Num, int PartNum) {
        return Parts[PartNum].GetObj(Num);
    }
    public int SetNewObj(IE New, int PartNum) {
        return Parts[PartNum].SetNewObj(New);
    }
    public IE SetNewObj(IE New, int Num, int PartNum) {
        return Parts[PartNum].SetNewObj(New, Num);
    }
}
