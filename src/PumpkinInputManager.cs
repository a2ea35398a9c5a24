using UnityEngine;

/// <summary>
/// Reads the joypads for kiosk and couch play. Player 0 is joystick 1. Buttons are read as Unity's
/// per-joystick key codes (joystick N button B is key code 350 + (N - 1) * 20 + B) with a common
/// gamepad layout: button 0 confirms, buttons 0 to 3 are the face buttons and button 7 is start.
/// No joypad list is available, so a joypad counts as connected from its first button press.
/// </summary>
public class PumpkinInputManager : MonoBehaviour
{
	const int JOYSTICK1_BUTTON0 = 350;
	const int BUTTONS_PER_JOYSTICK = 20;
	const int MAX_PLAYERS = 4;
	const int BUTTON_CONFIRM = 0;
	const int FACE_BUTTON_COUNT = 4;
	const int BUTTON_START = 7;

	static PumpkinInputManager _instance = null;

	/// <summary>
	/// Joypads that have pressed any button since the app started.
	/// </summary>
	public int joyConnectedCount = 0;

	/// <summary>
	/// Joypad button presses since the app started.
	/// </summary>
	public int joyActivityCount = 0;

	private bool[] m_JoySeen = new bool[MAX_PLAYERS];

	/// <summary>
	/// The scene's manager, or a new one kept across level loads when no scene holds one, so
	/// callers can read the pads without checking first.
	/// </summary>
	public static PumpkinInputManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (PumpkinInputManager)FindObjectOfType(typeof(PumpkinInputManager));
			}
			if (_instance == null)
			{
				GameObject go = new GameObject();
				go.name = "PumpkinInputManager";
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PumpkinInputManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void Update()
	{
		for (int player = 0; player < MAX_PLAYERS; player++)
		{
			for (int button = 0; button < BUTTONS_PER_JOYSTICK; button++)
			{
				if (!Input.GetKeyDown(joyButton(player, button)))
				{
					continue;
				}
				joyActivityCount++;
				if (!m_JoySeen[player])
				{
					m_JoySeen[player] = true;
					joyConnectedCount++;
				}
			}
		}
	}

	public bool GetConfirmDown(int player)
	{
		return isButtonDown(player, BUTTON_CONFIRM);
	}

	/// <summary>
	/// True in the frame any of the four face buttons goes down.
	/// </summary>
	public bool GetFaceButtonDown(int player)
	{
		for (int button = 0; button < FACE_BUTTON_COUNT; button++)
		{
			if (isButtonDown(player, button))
			{
				return true;
			}
		}
		return false;
	}

	public bool GetStartDown(int player)
	{
		return isButtonDown(player, BUTTON_START);
	}

	private bool isButtonDown(int player, int button)
	{
		if (player < 0 || player >= MAX_PLAYERS)
		{
			return false;
		}
		return Input.GetKeyDown(joyButton(player, button));
	}

	private static KeyCode joyButton(int player, int button)
	{
		return (KeyCode)(JOYSTICK1_BUTTON0 + player * BUTTONS_PER_JOYSTICK + button);
	}
}
