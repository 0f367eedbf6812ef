/*
 * Provides an on-screen debug log and an immediate-mode GUI and input layer for Unity. DebugW
 * keeps a newest-first list of severity-tagged messages and draws it as a bottom bar or a
 * full-screen list; DebugWindowHeader forwards GUI events to it in debug builds only. IO gathers
 * Label, DrawTexture and Button calls into a list of DE elements during a frame, draws them all on
 * Repaint and then clears the list, so callers must re-add their elements every frame. IO also
 * turns keys, mouse and two virtual touch sticks into public flags, and fades a black overlay over
 * the screen. IOHeader drives IO in the order Awake, then UpdateIOPIC and UpdateJoy each frame,
 * then OnGUI.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class DebugW
{

	/// <summary>
	/// Newest message at index 0; each entry starts with one severity character (S, E or W) that
	/// OnGUI strips before display and GetColor maps to a colour.
	/// </summary>
	static List<string> LogMs = new List<string>();
	/// <summary>
	/// True shows every message full-screen; false shows only the newest one in a bar along the
	/// bottom edge.
	/// </summary>
	static bool Big = false;
	/// <summary>
	/// Latch held while the mouse button stays down, so one press toggles Big once instead of every
	/// frame.
	/// </summary>
	static bool Click = false;
	static Texture2D BG;


	public static void Start()
	{
		// Half-transparent black 1x1 texture stretched behind the log; it must exist before OnGUI
		// draws with it.
		BG = new Texture2D(1, 1);
		BG.SetPixel (0, 0, new Color (0, 0, 0, 0.5f));
		BG.Apply ();
	}

	public static void LogFile(object Message)
	{
		// Opens Debug.txt in append mode, so each call adds one line; newlines are removed so
		// every message stays on one line.
		using (StreamWriter Writer = new StreamWriter ("Debug.txt", true))
		{
			Writer.WriteLine (Message.ToString ().Replace ("\n", string.Empty));
		}
	}

	public static void Log(object Message, bool CleanConsole = false)
	{
		if (CleanConsole)
			Reset ();
		
		// Message must not be null, since ToString is called on it; an empty message becomes just
		// "S" and shows as an empty line.
		LogMs.Insert (0, "S" + Message.ToString()); 
	}

	public static void LogError(object Message, bool CleanConsole = false)
	{
		if (CleanConsole)
			Reset ();
		
		LogMs.Insert (0, "E" + Message.ToString()); 
	}

	public static void LogWarning(object Message, bool CleanConsole = false)
	{
		if (CleanConsole)
			Reset ();
		
		LogMs.Insert (0, "W" + Message.ToString()); 
	}

	public static void Reset()
	{
		LogMs = null;
		LogMs = new List<string> ();
	}

	public static void OnGUI()
	{
		// Square button in the bottom-right corner, one fifteenth of the screen height on each
		// side; pressing it clears the log.
		if(GUI.Button(new Rect(Screen.width - Screen.height / 15, Screen.height - Screen.height / 15, Screen.height / 15, Screen.height / 15), string.Empty)){Reset();}

		GUIStyle label = GUI.skin.label;
		// Sets the font size on the shared skin label style, so other GUI.skin.label users see it;
		// for a 1080 pixel screen the size is 49.
		label.fontSize = Screen.height / 22;
		// Height of one text line, used for the bar height and for the row spacing in the
		// full-screen list.
		float sizeY = label.CalcSize(new GUIContent("H")).y;

		if(!Input.GetKey(KeyCode.Mouse0))Click = false;
		// Toggles only on the first frame the button is held over the bottom bar; the latch blocks
		// repeats until the button is released.
		if(CheckTup(0, Screen.height - sizeY, Screen.width, sizeY) && Input.GetKey(KeyCode.Mouse0) && !Click)
		{
			Big = !Big;
			Click = true;
		}

		int x;
		if(!Big)
		{
			GUI.DrawTexture(new Rect(0, Screen.height - sizeY, Screen.width, sizeY), BG);
			if(LogMs.Count > 0)
			{
				label.normal.textColor = GetColor(LogMs[0][0]);
				GUI.Label(new Rect(0, Screen.height - sizeY, Screen.width, sizeY), LogMs[0].Remove(0, 1).Replace("\n", string.Empty));
			}
		}
		else
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), BG);
			for(x = 0; x < LogMs.Count; x++)
			{
				label.normal.textColor = GetColor(LogMs[x][0]);
				// Row x is placed x line heights from the top, so the newest message is at the
				// top; rows past the screen edge are still drawn off-screen.
				GUI.Label (new Rect(0, x * sizeY, Screen.width, sizeY), LogMs[x].Remove(0, 1).Replace("\n", string.Empty));
			}
		}
	}

	static Color GetColor(char C)
	{
		switch(C)
		{
		case 'S':return Color.white;
		case 'E':return Color.red;
		case 'W':return Color.yellow;
		}
		return Color.white;
	}

	static bool CheckTup(float x, float y, float xS, float yS)
	{
		float curx, cury;
		curx = Input.mousePosition.x; cury = Input.mousePosition.y;
		// Mouse y grows upward while GUI y grows downward; on a 1080 pixel screen a mouse y of
		// 1000 becomes 80.
		cury = cury * (-1) + Screen.height;
		// Strict comparisons, so a point exactly on an edge counts as outside.
		return curx > x && curx < x + xS && cury > y && cury < y + yS;
	}
}

public class DebugWindowHeader : MonoBehaviour
{
	
	void Start()
	{
		// Outside debug builds the component removes itself, so DebugW is neither set up nor
		// drawn.
		if(!Debug.isDebugBuild)
		{
			Destroy (GetComponent<DebugWindowHeader>());
		}
		else
		{
			DebugW.Start ();
		}
    }

	void OnGUI()
	{
		// Depth 0 is below IOHeader's depth 1, and lower depth is drawn on top, so the log covers
		// the IO layer.
		GUI.depth = 0;
		// MouseUp is passed through as well as Repaint so the GUI.Button in DebugW.OnGUI can
		// report a press.
		if (Event.current.type.Equals(EventType.Repaint) || Event.current.type.Equals(EventType.MouseUp))
		{
			DebugW.OnGUI ();
		}
	}
}

/// <summary>
/// One queued GUI element collected by IO during a frame and drawn in DEOnGUI.
/// </summary>
public class DE
{
	//элемент Drawer
	public RectW MyRect = new RectW();
	public Texture2D MyTexture;
	public bool Fade;
	public string text = string.Empty;
	public bool Button;
	public GUIStyle MyStyle;

	public DE(RectW InRect, Texture2D InTexture = null, bool IFade = false, string InText = "", bool IButton = false, GUIStyle InStyle = null)
	{
		// Copies the rect, so a caller may go on changing its own RectW after queuing, as
		// DrawInventory does, without moving elements already queued.
		MyRect = new RectW(InRect);
		if(InTexture == null)
		{MyTexture = IO.AlphaTex;}
		else
		{MyTexture = InTexture;}
		Fade = IFade;
		text = InText;
		Button = IButton;
		MyStyle = InStyle;
	}
	public enum Type
	{
		Button, Label, Texture
	}

}

public static class IO
{
	//дополнительная библиотека для обеспечения отображения GUI, вращения джойстиков и запуска эвентов Button, Label + ко, плавного появления и исчезания экрана

	public delegate void DrawGUI();
	/// <summary>
	/// Handlers run at the start of DEOnGUI, before the queued elements, so whatever they draw
	/// appears beneath them.
	/// </summary>
	public static event DrawGUI EventDrawGUI; //подписка на событие, выполнятся будет чуть раньше чем остальная визуализация

	//подготовка игровых элементов
	public static Texture2D AlphaTex = new Texture2D(1, 1);
	public static Texture2D ButtonTex;
	public static Texture2D BlackTex;
	/// <summary>
	/// Per-frame queue filled by Label, DrawTexture and Button, drawn and emptied by DEOnGUI.
	/// </summary>
	static List<DE> AllElements = new List<DE>();
	public static GUIStyle GlobalStyle = new GUIStyle();
	static Color ElementColor;
	/// <summary>
	/// Pulsing alpha for elements with Fade set, swept between 0 and 1 by DEVisible.
	/// </summary>
	static float ElementAlpha = 1;
	static bool DEUnVisible = false;
	public static bool SensorMode = false;
	public static float GlobalSpeed = 1;
	/// <summary>
	/// Alpha of the black overlay drawn by FadeOnGUI; starting at 1 keeps the screen fully black
	/// until UnFade lowers it.
	/// </summary>
	public static float ScreenAlpha = 1;//полностью скрыт при старте
	static Texture2D Dark = new Texture2D(1, 1);
	static Color CurColor;
	static Rect CurRect;
	/// <summary>
	/// Stick outputs in percent of screen height: index 0 is horizontal, index 1 is vertical with
	/// upward drags negative.
	/// </summary>
	static float[] MoveOut = new float[2];
	static float[] LookOut = new float[2];
	/// <summary>
	/// Finger id bound to each stick; -1 means no finger.
	/// </summary>
	static int MoveID = -1;
	static int LookID = -1;
	static Vector3 OldPosMove;
	static Vector3 OldPosLook;
	/// <summary>
	/// True while a stick is tracking a finger or the mouse, set in MoveUpd and LookUpd and cleared
	/// by ResetJoy.
	/// </summary>
	static bool LookWork = false;
	static bool MoveWork = false;
	public static Vector2 LookInMoveVal = new Vector2();
	//кнопки нажимающиеся
	public static bool PushUpMove;
	public static bool PushDownMove;
	public static bool PushRightMove;
	public static bool PushLeftMove;
	public static bool Click, AttackButton, SetButton;
	static RectW SetButRect;
	static RectW AttackButRect;
	public static bool Escape;
	/// <summary>
	/// Must run once before the first OnGUI, since it fills the textures and button rects that
	/// drawing and input use.
	/// </summary>
	public static void Awake()
	{

		AlphaTex.SetPixel (0, 0, new Color (0, 0, 0, 0));
		AlphaTex.Apply();

		FadeAwake ();
		DEAwake ();
		IOPICAwake (); //для плавного появления и исчезания экрана
	}

	/// <summary>
	/// Queued elements are drawn first and the fade overlay last, so the overlay darkens them as
	/// well.
	/// </summary>
	public static void OnGUI() //класс для обеспечения работы GUI в скриптах
	{
		DEOnGUI (); //отрисует кнопки и подобное
		FadeOnGUI();	//отрисует эффект появления
	}

	public static bool Label (RectW MyRect, string Text, bool Button = false, GUIStyle GS = null, bool Fade = false)
	{
		//отобразит текст, если включен Button = true, то вернёт true при нажатии на text
		AddElement (MyRect, null, Fade, Text, Button, GS);
		// Returns true for a plain label, so the result only means something when Button is set.
		if (Button)
			return CheckTupNoEC (MyRect);
		else
			return true;
	}

	public static bool DrawTexture(RectW MyRect, Texture2D Tex, bool Button = false, bool Fade = false, GUIStyle GS = null)
	{
		//отобразит текстуру, если включен Button = true, то вернёт true при нажатии на текстуру
		AddElement (MyRect, Tex, Fade, string.Empty, Button, GS);
		if (Button)
			return CheckTupNoEC (MyRect);
		else
			return true;
	}

	public static bool Button (RectW MyRect, string Text, Texture2D Tex = null, bool Fade = false, GUIStyle GS = null)
	{
		AddElement (MyRect, Tex, Fade, Text, false, GS);

		// Checks only whether the pointer or a touch is inside the rect; in mouse mode this is
		// hover alone, with no mouse button check.
		return CheckTupNoEC (MyRect);
	}

	static void AddElement(RectW InRect, Texture2D InTexture = null, bool IFade = false, string InText = "", bool IButton = false, 
		GUIStyle InStyle = null)
	{
		//подстановка определённых параметров с перегрузки и запись в лист
		AllElements.Add (new DE (InRect, InTexture, IFade, InText, IButton, InStyle));
	}

	static void DEAwake()
	{
		ButtonTex = new Texture2D (1, 1);
		ButtonTex.SetPixel (0, 0, new Color (0.5f, 0.5f, 0.5f));
		ButtonTex.Apply();
		BlackTex = new Texture2D (1, 1);
		BlackTex.SetPixel (0, 0, new Color (0, 0, 0));
		BlackTex.Apply();

		// Colour captured at setup; DEOnGUI applies it with only its alpha changed for fading
		// elements.
		ElementColor = GUI.color;
	}

	/// <summary>
	/// Moves ElementAlpha by the frame time toward 0 or 1 and flips direction at each end, so faded
	/// elements pulse with a one-second half-cycle.
	/// </summary>
	static void DEVisible()
	{
		if(DEUnVisible)
		{
			ElementAlpha -= Time.deltaTime;
			if(ElementAlpha <= 0)
			{
				ElementAlpha = 0;
				DEUnVisible = false;
			}
		}
		else
		{
			ElementAlpha += Time.deltaTime;
			if(ElementAlpha >= 1)
			{
				ElementAlpha = 1;
				DEUnVisible = true;
			}
		}
	}

	static void DEOnGUI ()
	{
		if (EventDrawGUI != null)
			EventDrawGUI();
		// Font size is a fortieth of the screen height, 27 on a 1080 pixel screen, but an element
		// without its own style overrides it below.
		GlobalStyle.fontSize = Screen.height / 40;
		GlobalStyle.normal.textColor = Color.white;
		DEVisible ();
		foreach (DE Elem in AllElements) 
		{
			float CurA = GUI.color.a;
			if(Elem.Fade)
			{
				CurA = GUI.color.a;
				ElementColor.a = ElementAlpha;
				GUI.color = ElementColor;
			}
			GUI.DrawTexture(Elem.MyRect, Elem.MyTexture);
			if(!string.IsNullOrEmpty(Elem.text))
			{
				GUIStyle gs;
				if(Elem.MyStyle == null)
				{
					gs = GlobalStyle;
					// The shared GlobalStyle is resized per element to half its height, for
					// example 30 for a 60 pixel tall element.
					gs.fontSize = Elem.MyRect.sizeY / 2;
				}
				else
				{
					gs = Elem.MyStyle;
				}
				
				Vector2 TS = gs.CalcSize (new GUIContent (Elem.text));
				// Centres the text in the rect: a rect at x 100 with width 200 and text 60 wide
				// starts the label at 100 + 100 - 30 = 170.
				GUI.Label(new Rect(Elem.MyRect.posX + Elem.MyRect.sizeX/2 - TS.x/2, Elem.MyRect.posY + Elem.MyRect.sizeY/2 - TS.y/2, 
					TS.x, gs.fontSize), Elem.text, gs);
			}
			if(Elem.Fade)
			{
				ElementColor.a = CurA;
				GUI.color = ElementColor;
			}
		}
		// Emptying the queue here is why IOHeader runs this only on Repaint; running it on another
		// event first would clear the elements before they are drawn.
		Reset ();
	}

	static void Reset ()
	{
		AllElements = null;
		AllElements = new List<DE>();
	}

	public static bool CheckTup(RectW r)
	{
		if(SensorMode)
		{
			foreach (Touch screen in Input.touches)
			{
				// Touches that have ended or been cancelled are skipped, so a lifted finger no
				// longer counts as pressing.
				if(screen.phase != TouchPhase.Ended)
				if(screen.phase != TouchPhase.Canceled)
				{
					if (CursorPos (r, (int)screen.position.x, (int)screen.position.y))
					{
						return true;
					}
				}
			}
		}
		else
		{
			if (CursorPos (r, (int)Input.mousePosition.x, (int)Input.mousePosition.y))
			{
				return true;
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Same test as CheckTup but without the phase filter, so a touch still counts in the frame it
	/// ends.
	/// </summary>
	public static bool CheckTupNoEC(RectW r)
	{
		if(SensorMode)
		{
			foreach (Touch screen in Input.touches)
			{
				if (CursorPos (r, (int)screen.position.x, (int)screen.position.y))
				{
					return true;
				}
			}
		}
		else
		{
			if (CursorPos (r, (int)Input.mousePosition.x, (int)Input.mousePosition.y))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Returns the first matching touch or mouse position in screen coordinates, or null when
	/// nothing is inside the rect.
	/// </summary>
	public static Pos2 CheckTupP(RectW r)
	{
		if(SensorMode)
		{
			foreach (Touch screen in Input.touches)
			{
				if(screen.phase != TouchPhase.Ended)
					if(screen.phase != TouchPhase.Canceled)
					{
						if (CursorPos (r, (int)screen.position.x, (int)screen.position.y))
						{
							return (Pos2)screen.position;
						}
					}
			}
			return null;
		}
		else
		{
			if (CursorPos (r, (int)Input.mousePosition.x, (int)Input.mousePosition.y))
			{
				return (Pos2)Input.mousePosition;
			}
			return null;
		}

	}

	static bool CursorPos(RectW r, int InPosX, int InPosY)
	{
		//функция непосредственной проверки на наличие курсора в зоне r

		InPosY = InPosY * (-1) + Screen.height; //фикс OnGUI - на GUI верх и низ координат инвертируется, потому будет правильно замерять только здесь

		// Strict comparisons, so the rect's edges themselves are outside.
		return InPosX > r.posX &&
			InPosX < r.posX + r.sizeX &&
				InPosY > r.posY &&
				InPosY < r.posY + r.sizeY;
	}

	static void FadeAwake()
	{
		Dark.SetPixel (0, 0, Color.black);
		Dark.Apply();
		CurColor = new Color (GUI.color.r, GUI.color.g, GUI.color.b, 1);
		// Overlay size is taken once at setup and does not follow later screen size changes.
		CurRect = new Rect (0, 0, Screen.width, Screen.height); //должна занимать всё окно
	}

	public static bool Fade(float Side = 1, float CurSpeed = -1)
	{
		//плавное появление
		if(CurSpeed < 0)
		{
			// A negative CurSpeed selects GlobalSpeed; at speed 1 a full fade takes one second.
			ScreenAlpha += Time.deltaTime * GlobalSpeed;
		}
		else
		{
			ScreenAlpha += Time.deltaTime * CurSpeed;
		}

		if(ScreenAlpha > 1)ScreenAlpha = 1;

		// Exact comparison; the clamp to 1 makes the default Side reachable.
		return ScreenAlpha == Side;
	}

	public static bool UnFade(float Side = 0, float CurSpeed = -1)
	{
		//плавное исчезание
		if(CurSpeed < 0)
		{
			ScreenAlpha -= Time.deltaTime * GlobalSpeed;
		}
		else
		{
			ScreenAlpha -= Time.deltaTime * CurSpeed;
		}

		if(ScreenAlpha < 0)ScreenAlpha = 0;

		// Exact comparison; the clamp to 0 makes the default Side reachable, which CPHeader relies
		// on to disable itself.
		return ScreenAlpha == Side;
	}

	static void FadeOnGUI ()
	{
		//отрисовывает
		float a = GUI.color.a;
		CurColor.a = ScreenAlpha;
		GUI.color = CurColor;
		GUI.DrawTexture (CurRect, Dark);
		CurColor.a = a;
		GUI.color = CurColor;
	}

	static void JoyOut(int[] outB, bool Move)
	{
		if(Move)
		{
			// Pixels become percent of screen height: a 54 pixel drag on a 1080 pixel screen gives
			// 54 / 10.8 = 5.
			MoveOut[0] = outB[0] / (Screen.height / 100f);
			MoveOut[1] = outB[1] / (Screen.height / 100f);
		}
		else
		{
			LookOut[0] = outB[0] / (Screen.height / 100f);
			LookOut[1] = outB[1] / (Screen.height / 100f);
		}
		return;
	}

	public static void AwakeJoy()
	{
		ResetJoy(true);
		ResetJoy (false);
	}

	public static void UpdateJoy()
	{
		// Without touch input the move stick is reset every frame, so only keys drive the Push
		// flags.
		if(SensorMode)
		MoveUpd();
		else
		ResetJoy(true);
		LookUpd ();
	}

	static void LookUpd()
	{
		// Outside sensor mode this test always fails, so the tracking branch runs every frame and
		// LookOut follows per-frame mouse movement.
		if(!AttackButton && SensorMode && !LookWork)
		{
			if(MyTupZone(false))
			{
				if(SensorMode)
				{
					if(MoveID != LookID)
					{
						// A finger already bound to the move stick cannot also drive the look
						// stick.
						LookWork = true;
					}
					else
					{
						ResetJoy(false);
					}
				}
				else
				{
					if(!MoveWork)
					{
						LookWork = true;
					}
					else
					{
						ResetJoy(false);
					}
				}
			}
		}
		else
		{
			//локальные переменные
			Vector3 V;

			//находим объект Touch с нужным ID и обрабатываем его касания или ввод с Mouse0
			Touch now = GetTouch (LookID);
			if (SensorMode && ( now.phase == TouchPhase.Ended || now.phase == TouchPhase.Canceled))
			{
				ResetJoy (false);
				return;
			}
			else if (SensorMode && !Click)
			{
				ResetJoy (false);
				return;
			}
			
			if(SensorMode)
			{
				V = now.position;
			}
			else
			{
				V = Input.mousePosition;
			}
			//и фиксируем значения для дальнейшего вычисления
			JoyOut (GetMove (OldPosLook, V), false);
			// The reference point advances every frame, so the look output is the movement since
			// the last frame, not the offset from where the touch began.
			OldPosLook = V;
		}
	}

	static void MoveUpd()
	{
		if(!SetButton && !MoveWork)
		{
			if(MyTupZone(true))
			{
				if(SensorMode)
				{
					if(MoveID != LookID)
					{
						MoveWork = true;
					}
					else
					{
						ResetJoy(true);
					}
				}
				else
				{
					if(!LookWork)
					{
						MoveWork = true;
					}
					else
					{
						ResetJoy(true);
					}
				}
			}
		}
		else
		{
			//локальные переменные
			Vector3 V;
			
			//находим объект Touch с нужным ID и обрабатываем его касания или ввод с Mouse0
			Touch now = GetTouch (MoveID);
			if (SensorMode && ( now.phase == TouchPhase.Ended || now.phase == TouchPhase.Canceled))
			{
				ResetJoy (true);
				return;
			}
			else if (!Click)
			{
				ResetJoy (true);
				return;
			}
			
			if(SensorMode)
			{
				V = now.position;
			}
			else
			{
				V = Input.mousePosition;
			}
			//и фиксируем значения для дальнейшего вычисления
			JoyOut (GetMove (OldPosMove, V), true);
		}
	}

	static bool MyTupZone(bool Move)
	{
		//локальные переменные
		List<int> T;
		// Left half of the screen is the move zone and the right half the look zone.
		RectW R = new RectW (0, 0, Screen.width/ 2, Screen.height);
		if(!Move)R.posX = Screen.width/ 2;
		//фиксируем значение
		if(SensorMode)
		{
			//принимаем список ID нажатий из одной зоны
			T = GetTouchNum (R);
			//при наличии нескольких нажатий в одной зоне отсекаем лишние
			if(Move)MoveID = T[0];
			else LookID = T[0];
			// Later touches replace the first unless the other stick already owns them, so the
			// last free finger in the zone wins.
			for(int i = 1; i < T.Count; i++)
			{
				if((Move && T[i] != LookID) || (!Move && T[i] != MoveID))
				{
					if(Move)MoveID = T[i];
					else LookID = T[i];
				}
			}
			if(Move)
			{
				//обрабатываем начальный вектор для джойстика, ID которого соответствует нажатию
				Touch now = GetTouch (MoveID);
				// A finger that has ended or been cancelled is dropped at once rather than
				// starting a stick.
				if (now.phase == TouchPhase.Ended || now.phase == TouchPhase.Canceled)
				{
					MoveID = -1;
				}
				OldPosMove = now.position;
				return MoveID > -1;
			}
			else
			{
				//обрабатываем начальный вектор для джойстика, ID которого соответствует нажатию
				Touch now = GetTouch (LookID);
				if (now.phase == TouchPhase.Ended || now.phase == TouchPhase.Canceled)
				{
					LookID = -1;
				}
				OldPosLook = now.position;
				return LookID > -1;
			}
		}
		else
		{
			if(Move)OldPosMove = Input.mousePosition;
			else OldPosLook = Input.mousePosition;
			// In mouse mode the start point is recorded every frame, and the stick starts only
			// while Mouse0 is held inside the zone.
			return Input.GetKey(KeyCode.Mouse0) && CursorPos(R, (int)Input.mousePosition.x, (int)Input.mousePosition.y);
		}
	}

	static int[] GetMove(Vector3 OldP, Vector3 NewP)
	{
		int[] move = new int[2];
		move [0] = (int)(NewP.x - OldP.x);
		// Y is subtracted the other way round so an upward drag gives a negative value, matching
		// the up test in UpdateIOPIC.
		move [1] = (int)(OldP.y - NewP.y);
		return move;
	}

	static Touch GetTouch(int id)
	{
		for (int i = 0; i < Input.touches.Length; i++)
		{
			if (Input.touches[i].fingerId == id)
			{
				return Input.touches[i];
			}
		}
		// An id with no matching touch, including -1, yields a default Touch at position zero.
		return new Touch();
	}

	static List<int> GetTouchNum(RectW rect)
	{
		List<int> R = new List<int>();
		for (int i = 0; i < Input.touches.Length; i++)
		{
			if (CursorPos (rect, (int)Input.touches [i].position.x, (int)Input.touches [i].position.y))
			{
				R.Add (Input.touches [i].fingerId);
			}
		}
		if(R.Count == 0)R.Add(-1);
		return R;
	}

	static void ResetJoy(bool Move)
	{
		if(Move)
		{
			MoveOut = null;
			MoveOut = new float[2];
			MoveID = -1;
			MoveWork = false;
		}
		else
		{
			LookOut = null;
			LookOut = new float[2];
			LookID = -1;
			LookWork = false;
		}
	}

	static void IOPICAwake()
	{
		// The attack button is a square of a 3.2nd of the screen height in the bottom-right
		// corner, 337 pixels on a 1080 pixel screen.
		int sizeB = (int)(Screen.height / 3.2f);
		AttackButRect = new RectW (Screen.width - sizeB, Screen.height - sizeB, sizeB, sizeB);
		sizeB = (int)(Screen.height / 4.0f);
		// On a 1080 pixel screen this gives a 270 pixel square at x -108 and y 334, so part of it
		// lies past the left edge.
		SetButRect = new RectW ((int)(-sizeB / 2.5f), (int)(Screen.height / 2.3f) - sizeB / 2, sizeB, sizeB);
	}

	public static void UpdateIOPIC()
	{
		// Called before UpdateJoy in IOHeader.Update, so the Push flags read the stick values from
		// the previous frame.
		Click = Input.GetKey (KeyCode.Mouse0);
		// A threshold of 20 means a drag of a fifth of the screen height, 216 pixels on a 1080
		// pixel screen.
		PushUpMove = Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.UpArrow) || MoveOut[1] < -20;
		PushDownMove = Input.GetKey (KeyCode.S) || Input.GetKey (KeyCode.DownArrow) || MoveOut[1] > 20;
		PushRightMove = Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightArrow) || MoveOut[0] > 20;
		PushLeftMove = Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftArrow) || MoveOut[0] < -20;
		// Attack is blocked while the look stick is active and Set while the move stick is active,
		// so one finger cannot steer and press at once; Shift and Ctrl work without a pointer.
		AttackButton = (!LookWork && ((Click && CheckTup(AttackButRect))  || 
			(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))));
		SetButton = (!MoveWork && ((Click && CheckTup(SetButRect))  || 
			(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))));
		LookInMoveVal.x = LookOut [0];
		LookInMoveVal.y = LookOut [1];
		Escape = Input.GetKey (KeyCode.Escape);
	}

	public static void DrawButtons(Texture2D Tex)
	{
		DrawTexture (AttackButRect, Tex);
		DrawTexture (SetButRect, Tex);
	}

	public static int DrawInventory(RectW FirstSectionR, Texture2D Background, int AllSectionValue, int WidthSectionsValue, 
		float Indent, Texture2D BackDamage, Texture2D FrontDamage, IE[] InvElements)
	{
		RectW CurRect = new RectW(0, 0, FirstSectionR.sizeX, FirstSectionR.sizeY);
		RectW CountRect = new RectW(0, 0, FirstSectionR.sizeX / 3, FirstSectionR.sizeY / 3);

		int ReturnMe = -1;

		for(int i = 0; i < AllSectionValue; i++)
		{
			// Slots fill rows left to right: with 4 per row, slot 5 is in column 5 % 4 = 1 and row
			// 5 / 4 = 1.
			CurRect.posX = FirstSectionR.posX + (int)((FirstSectionR.sizeX + Indent) * (i % WidthSectionsValue));
			CurRect.posY = FirstSectionR.posY + (int)((FirstSectionR.sizeY + Indent) * (i / WidthSectionsValue));
			// The count label fills the bottom-right third of the slot.
			CountRect.posX = FirstSectionR.posX + (int)((FirstSectionR.sizeX + Indent) * (i % WidthSectionsValue) +  FirstSectionR.sizeX / 1.5f);
			CountRect.posY = FirstSectionR.posY + (int)((FirstSectionR.sizeY + Indent) * (i / WidthSectionsValue) +  FirstSectionR.sizeY / 1.5f);

			// Background slots act as buttons; the result is the highest slot index under the
			// pointer, or -1.
			if(DrawTexture(CurRect, Background, true)) {ReturnMe = i;}

			if(i < InvElements.Length && InvElements[i] != null)
			{
				if(InvElements[i].MyTexture != null) 
				{
					DrawTexture(CurRect, InvElements[i].MyTexture);
				}
				if(InvElements[i].Count > 1)
				{
					Label(CountRect, InvElements[i].Count.ToString());
				}

				// Moves the health bar to the lower third of the slot; posY is recomputed at the
				// start of the next slot.
				CurRect.posY += (int)(FirstSectionR.sizeY / 1.5f);

				// A health of 101, the default in IE, means no bar is drawn.
				if(InvElements[i].MyHP < 101)
				{
					Pos2 SaveSize = new Pos2(CurRect.sizeX, CurRect.sizeY);
					CurRect.sizeY = FirstSectionR.sizeY / 3;
					DrawTexture(CurRect, BackDamage);
					// Bar width is scaled by health: an 80 pixel slot at health 50 gives a 40
					// pixel bar.
					CurRect.sizeX = (int)(CurRect.sizeX / 100f * InvElements[i].MyHP);
					DrawTexture(CurRect, FrontDamage);
					CurRect.sizeX = SaveSize.x;
					CurRect.sizeY = SaveSize.y;
				}
			}
		}
		
		return ReturnMe;
	}
}

public class IOHeader : MonoBehaviour
{

	public bool SensorMode = false;

	void Awake()
	{
		// SensorMode is copied before IO.Awake so every later IO call sees the inspector value.
		IO.SensorMode = SensorMode;
		IO.Awake();
		IO.AwakeJoy ();
	}
	void Update ()
	{
		IO.UpdateIOPIC ();
		IO.UpdateJoy ();
	}

	void OnGUI()
	{
		GUI.depth = 1;
		// Only Repaint reaches IO, because IO.OnGUI empties its element queue after drawing.
		if (Event.current.type.Equals(EventType.Repaint))
		{
			IO.OnGUI ();
		}
	}
}

public class RectW
{

	public int posX, posY, sizeX, sizeY;

	public RectW()
	{
		posX = 0;
		posY = 0;
		sizeX = 0;
		sizeY = 0;
	}

	public RectW(RectW SR)
	{
		posX = SR.posX;
		posY = SR.posY;
		sizeX = SR.sizeX;
		sizeY = SR.sizeY;
	}

	public RectW(int px,int py,int sx,int sy)
	{
		posX = px;
		posY = py;
		sizeX = sx;
		sizeY = sy;
	}

	public static implicit operator Rect(RectW rect)
	{
		return new Rect(rect.posX,rect.posY,rect.sizeX,rect.sizeY);
	}

	/// <summary>
	/// Adds all four fields pairwise, sizes included, not only the positions.
	/// </summary>
	public static RectW operator +(RectW rect1, RectW rect2)
	{
		return new RectW(rect1.posX + rect2.posX, rect1.posY + rect2.posY, 
	                 rect1.sizeX + rect2.sizeX, rect1.sizeY + rect2.sizeY);
	}
}

public class Pos2
{
	public int x, y;

	public Pos2(int px, int py)
	{
		x = px;
		y = py;
	}

	/// <summary>
	/// Components are cast to int, which drops the fraction toward zero.
	/// </summary>
	public static explicit operator Pos2(Vector2 v)
	{
		return new Pos2((int)v.x, (int)v.y);
	}

	public static explicit operator Pos2(Vector3 v)
	{
		return new Pos2((int)v.x, (int)v.y);
	}
}

public class IE
{
	public Texture2D MyTexture;
	public int Count;
	/// <summary>
	/// 101 is above any health bar value and marks an item without one; the constructors that take
	/// no HP keep it.
	/// </summary>
	public byte MyHP = 101;
	public int Weight;
	public GameObject MySpawnObj;
	public int DamageValue;

	public IE(Texture2D Tex, int weight, int Damage, GameObject SO, byte HP, int count)
	{
		MyTexture = Tex;
		Count = count;
		MyHP = HP;
		Weight = weight;
		MySpawnObj = SO;
		DamageValue = Damage;
	}
	/// <summary>
	/// Leaves MyHP at 101, so DrawInventory shows no health bar for these items.
	/// </summary>
	public IE(Texture2D Tex, int weight, int Damage, GameObject SO, int count)
	{
		MyTexture = Tex;
		Count = count;
		Weight = weight;
		MySpawnObj = SO;
		DamageValue = Damage;
	}
	/// <summary>
	/// Leaves Count at 0, so DrawInventory shows no count label for these items.
	/// </summary>
	public IE(Texture2D Tex, int weight, int Damage, GameObject SO, byte HP)
	{
		MyTexture = Tex;
		MyHP = HP;
		Weight = weight;
		MySpawnObj = SO;
		DamageValue = Damage;
	}
	public void Update()
	{

	}
}
