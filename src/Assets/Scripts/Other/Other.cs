using UnityEngine;

/// <summary>
/// Holds a fixed number of IE slots for an inventory section, with null marking an empty slot.
/// </summary>
public class InvPart {
    public IE[] MyObjs;
    public InvPart (int AE) {
        MyObjs = new IE[AE];
    }
    /// <summary>
    /// Fills the first null slot and returns its index, or -1 when every slot is taken; with slots
    /// [a, null, b] the item lands at 1.
    /// </summary>
    public int SetNewObj (IE New) {
        int Elem = GetEmptyElement ();
        if (Elem != -1) {
            MyObjs [Elem] = New;
        }
        return Elem;
    }
    public IE SetNewObj (IE New, int InvNum) {
		IE OldItem = null;
		if (MyObjs[InvNum] != null) {
			OldItem = MyObjs [InvNum];
		}
        MyObjs[InvNum] = New;
		return OldItem;
    }
    public IE GetObj (int Num) {
		return MyObjs [Num];
    }
    public IE Move (int StartNum, int EndNum) {
        return null;
    }
    public IE Move (int MoveCount, int StartNum, int EndNum) {
        return null;
    }
    int GetEmptyElement () {
        for (int i = 0; i < MyObjs.Length; i++) {
            if (MyObjs [i] == null) {
                return i;
            }
        }
        return -1;
    }
    public int Length {
        get {
            return MyObjs.Length;
        }
    }
}
