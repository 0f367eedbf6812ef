/*
 * Publishes the scene's prefab array to ObjectsControl, numbering each prefab by its array
 * position, and clears that static state on destroy.
 */
using UnityEngine;

public class OCHeader : MonoBehaviour {
	public AllGOcs[] AllObjs;

    void Awake() {
        for (int i = 0; i < AllObjs.Length; i++) {
            AllObjs[i].MyGlobalNum = i;
        }
        ObjectsControl.AllPrefs = AllObjs;
	}

    void OnDestroy() {
        ObjectsControl.Reset();
    }
}
