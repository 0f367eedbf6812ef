/*
 * On scene load, records the system language and refreshes the menu captions.
 */
using UnityEngine;

public class AllInsHeader : MonoBehaviour {
    void Awake() {
        GlobalVars.Language = Application.systemLanguage.ToString();
        AllInscriptions.SetLanguage();
    }
}
