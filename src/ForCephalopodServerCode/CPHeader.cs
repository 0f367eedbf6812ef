using UnityEngine;

public class CPHeader : MonoBehaviour 
{
	
	void Start () 
	{
		CP.Start();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(IO.UnFade(0, -1)) 
		enabled = false;
	}
}
