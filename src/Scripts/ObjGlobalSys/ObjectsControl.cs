/*
 * A static registry that gives each live AllGOcs an index in AllObjs. It reuses a freed index from
 * NullNums or places the object at a requested index, then calls the object's Init.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ObjectsControl {
    public static List<AllGOcs> AllObjs = new List<AllGOcs>();
    public static AllGOcs[] AllPrefs;
    static List<int> NullNums = new List<int>();

    public static void SetNewObj(AllGOcs NewGO, int IndividNum = -1) {
        if (IndividNum <= -1) {
            if (NullNums.Count <= 0) {
                AllObjs.Add(NewGO);
                NewGO.MyIndividNum = AllObjs.Count - 1;
            } else {
                int Num = NullNums[0];
                AllObjs[Num] = NewGO;
                NullNums.RemoveAt(0);
                NewGO.MyIndividNum = Num;
            }
        } else {
            // A requested index past the end pads the list with nulls. For example, index 5 on a
            // list of 3 adds three nulls to reach a count of 6.
            while (IndividNum >= AllObjs.Count) {
                AllObjs.Add(null);
            }
            // An occupied slot is still overwritten after the warning.
            if (AllObjs[IndividNum] != null) {
                DebugW.LogWarning("<ObjectControl> Num: " + IndividNum + " don't null!");
            }
            AllObjs[IndividNum] = NewGO;
            NewGO.MyIndividNum = IndividNum;
        }
        NewGO.Init();
    }

    public static void RemoveObj(AllGOcs DestrGO) {
        RemoveObj(DestrGO.MyIndividNum);
    }
    public static void RemoveObj(int DestrGOID) {
        AllObjs[DestrGOID] = null;
        NullNums.Add(DestrGOID);
        NullNums = new List<int>();
    }

    /// <summary>
    /// Called from OCHeader.OnDestroy, so the next scene starts with an empty object list and no
    /// prefabs.
    /// </summary>
    public static void Reset() {
        AllObjs = new List<AllGOcs>();
        AllPrefs = null;
    }
}
