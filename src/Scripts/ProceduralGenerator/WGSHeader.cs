/*
 * Hands the inspector-assigned arrays to WorldGenerateSystem on scene start and resets that system
 * when this object is destroyed.
 */
using UnityEngine;

public class WGSHeader : MonoBehaviour {
    public GameObject[] SO;
    public int[] SOValues;

    void Awake() {
        WorldGenerateSystem.SO = SO;
        WorldGenerateSystem.SOValues = SOValues;
    }

    void OnDestroy() {
        WorldGenerateSystem.Reset();
    }
}
