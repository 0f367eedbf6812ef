/*
 * Draws the pause UI each frame through IO's immediate-mode calls. This is skipped while the
 * inventory is open. When not paused it shows a pause button that also answers Escape. When paused
 * it draws a full-screen backdrop with Main Menu and Continue buttons. Click latches any handled
 * press until click and Escape are both released, so one press cannot toggle twice.
 */
using UnityEngine;

public class Pause : MonoBehaviour {

	public Texture2D PauseButton;

	private bool Click;

	private bool ToMainMenu;

	private Texture2D Back;

	private void Update () 
	{
		if(!GlobalVars.Inventory)
		{
			if(GlobalVars.Pause)
			{
				if(Back == null) Back = new Texture2D(1, 1);
				IO.DrawTexture(new RectW(0, 0, Screen.width, Screen.height), Back, false);
				
				if(!Click && IO.Escape)
				{
					GlobalVars.Pause = false;
					Click = true;
				}
				
				// The non-short-circuit & makes IO.Button run, and so draw, every frame even with
				// no click.
				if(IO.Click & IO.Button(new RectW(Screen.width/2 - Screen.height/3/2, Screen.height/2, Screen.height/3, Screen.height/8), 
				                        AllInscriptions.MainMenu, 
				                        IO.ButtonTex, 
				                        false)
				   && !ToMainMenu)
				{ 
					ToMainMenu = true;
					Click = true;
				}
				
				if(IO.Click & IO.Button(new RectW(Screen.width/2 - Screen.height/3/2, (int)(Screen.height/1.5f), Screen.height/3, Screen.height/8), 
				                        AllInscriptions.Continue, 
				                        IO.ButtonTex, 
				                        false)
				   && !ToMainMenu)
				{ 
					GlobalVars.Pause = false;
					Click = true;
				}
			}else
			{
				if((IO.Click & IO.DrawTexture(new RectW(0, 0, Screen.height/6, Screen.height/6), 
				                              PauseButton, 
				                              true)) || IO.Escape)
				{ 
					if(!Click)
					{
						Click = true;
						GlobalVars.Pause = true;
					}
				}
			}
		}

		if(!IO.Click && !IO.Escape)
		{
			Click = false;
		}

		// Leaving for the menu waits until the press that chose it has been released.
		if(ToMainMenu && !Click)
		{
			GlobalVars.Pause = false;
			Application.LoadLevel("Menu");
		}
	}
}
