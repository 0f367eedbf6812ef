/*
 * Drives one networked player. Only the instance whose MyNum equals the local net number reads IO.
 * It turns the body and camera, and reports changes to its pressed directions as PushButtons
 * commands. With ComercialServer set, only the server moves bodies, using MoveUp and MoveRight.
 * Otherwise each peer moves its own player from direct input. SetData takes "up@right@" text,
 * stores it, and the server relays it with the player number.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {

	public int MyNum;

	public float MoveSpeed = 1;

	private float Timer;

	private Vector3 moveDirection = Vector3.zero;

	private int InUp = 0;
	private int InRight = 0;

	public int MoveUp;
	public int MoveRight;

	private float RotateX;

	private CharacterController CC;

	private void Start()
	{
		CC = GetComponent<CharacterController>();
		// The CharacterController is removed on clients in ComercialServer mode and, otherwise, on
		// players other than the local one, mirroring the movement condition in SetTrans.
		if(Net.IClient && Net.ComercialServer || !Net.ComercialServer && MyNum != GlobalVars.MyNetNum)
		{
			Destroy(CC);
		}
		GetComponent<TransSync>().PosChSpeed = MoveSpeed*0.024f;
		if(!Net.ComercialServer)
		{
			GetComponent<TransSync>().PosCT = TransSync.CalcType.Client;
		}
	}

	private void Update () 
	{
		if(!GlobalVars.Inventory && !GlobalVars.Pause)
		{
			if(Net.IServer || Net.IClient)
			{
				//My
				if(MyNum == GlobalVars.MyNetNum)
				{
					// Applies look input with all direction flags false. Movement from the keys is
					// applied in the later call or by the server.
					SetTrans(false, false, false, false, IO.LookInMoveVal.x, IO.LookInMoveVal.y);

					int U = 0;
					int R = 0;
					if(IO.PushUpMove)
						U++;
					if(IO.PushDownMove)
						U--;

					if(IO.PushRightMove)
						R++;
					if(IO.PushLeftMove)
						R--;

					// Only a change in the pressed combination is sent, so each change goes out
					// once.
					if(InUp != U || InRight != R)
					{
						if(Net.IClient)
						{
							Net.Send(AllComands.PushButtons + U + "@" + R + "@", -1);
						}
						if(Net.IServer)
						{
							// The server does not send its own input. It feeds the same command
							// into MC.NewMessage with a "<-1>" prefix and a "|" terminator.
							MC.NewMessage("<-1>" + AllComands.PushButtons + U + "@" + R + "@" + "|");
						}
						InUp = U;
						InRight = R;
					}

					if(!Net.ComercialServer)
					{
						SetTrans(IO.PushUpMove, IO.PushDownMove, IO.PushRightMove, IO.PushLeftMove, 0, 0);
					}
				}
			}
		}

		
		if(Net.IServer)
		{
			if(Net.ComercialServer || MyNum != GlobalVars.MyNetNum)
			{
				SetTrans(MoveUp == 1, MoveUp == -1, MoveRight == 1, MoveRight == -1, 0, 0);
			}
		}
	}

	private void SetTrans(bool Up, bool Down, bool Right, bool Left, float RotX, float RotY)
	{

		//Move
		if(Net.IServer && Net.ComercialServer || !Net.ComercialServer && MyNum == GlobalVars.MyNetNum)
		{
			Vector3 dir = new Vector3();

			// Opposite keys do not cancel out: Down overrides Up and Left overrides Right, since
			// each is assigned later.
			if(Up)
			{
				dir.z = 1;
			}

			if(Down)
			{
				dir.z = -1;
			}

			if(Right)
			{
				dir.x = 1;
			}

			if(Left)
			{
				dir.x = -1;
			}

			// Horizontal velocity is only set while grounded, so an airborne player keeps its last
			// horizontal motion. Gravity adds -20 units/s² every frame.
			if(CC.isGrounded)
			{
				moveDirection = new Vector3(dir.x, 0, dir.z);
				moveDirection = transform.TransformDirection(moveDirection);
				moveDirection *= MoveSpeed;
			}

			moveDirection.y -= 20f * Time.deltaTime;
			CC.Move(moveDirection * Time.deltaTime);


			if(transform.position.y < -300)
			{
				moveDirection.y = 0;
				// For example, WidthPolys 10, WidthScale 2 and N 4 put the respawn x at 10*2*4/2 =
				// 40, the middle of the terrain.
				float CenterX = ChunksController.WidthPolys * ChunksController.WidthScale * ChunksController.N / 2;
				float CenterZ = ChunksController.HeightPolys * ChunksController.HeightScale * ChunksController.N / 2;
				transform.position = new Vector3(CenterX, ChunksController.GetHeight(CenterX, CenterZ) + GetComponent<CharacterController>().height, CenterZ);
			}
		}

		//Rotate
		transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y + RotX * GlobalVars.SensitivityX, transform.eulerAngles.z);
		
		//View
		if(MyNum == GlobalVars.MyNetNum)
		{
			Transform Head = Camera.main.transform;
			// Pitch is accumulated in its own field and clamped to ±60 degrees, so the clamp works
			// on a signed value rather than the camera's 0–360 angles.
			RotateX += RotY * GlobalVars.SensitivityY;
			if(RotateX > 60)
			{
				RotateX = 60;
			}
			if(RotateX < -60)
			{
				RotateX = -60;
			}
			Head.rotation = Quaternion.Euler(RotateX, transform.eulerAngles.y, Head.eulerAngles.z);
		}
	}

	private void SetTrans(string Message)
	{
		// Takes two integers, up and right, each -1, 0 or 1 as produced by the input code.
		int[] UpRight = MiniTools.GetIntsFromString(Message, 2);

		MoveUp = UpRight[0];
		MoveRight = UpRight[1];

		if(Net.IServer)
		{
			Net.Send(AllComands.PushButtons + MyNum + "@" + Message, -1);
		}
	}

	//Serer-Net
	public void SetData(string Data)
	{
		SetTrans(Data);
	}
}
