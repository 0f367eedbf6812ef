/*
 * Enables Cam on the first Update if Net.IServer and Net.ComercialServer both hold, then stops
 * updating.
 */
using UnityEngine;

public class CAMS : MonoBehaviour {

	public GameObject Cam;

	void Update () {
		if (Net.IServer && Net.ComercialServer) {
			Cam.SetActive(true);
		}
		enabled = false;
	}

}
