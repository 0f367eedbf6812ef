/*
 * Copies the Inspector-assigned materials into BuildsController's static fields on Start.
 */
using UnityEngine;

public class BuildsControllerHeader : MonoBehaviour {

	public Material Red;
	public Material Green;

	private void Start () 
	{
		BuildsController.Red = Red;
		BuildsController.Green = Green;
	}
}
