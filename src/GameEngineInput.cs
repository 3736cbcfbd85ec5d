using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The game's input actions per player, read from the keyboard, the joysticks and the touch
/// screen. Player 0 has the keyboard and the first connected joystick, player 1 to 3 the next
/// joysticks; player index -1 means any player.
/// Joystick buttons (XInput layout): 0 A, 1 B, 2 X, 3 Y, 4 LB, 5 RB, 6 Back, 7 Start,
/// 11 to 14 the d-pad left, right, up, down.
/// </summary>
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
	/// <summary>
	/// Raised when a joystick that was connected is gone.
	/// </summary>
	public static event Action onControllerDisconnected;

	class Binding
	{
		public KeyCode[] keys;
		public int[] joystickButtons;

		public Binding(KeyCode[] keys, int[] joystickButtons)
		{
			this.keys = keys;
			this.joystickButtons = joystickButtons;
		}
	}

	const int kDPadLeft = 11;
	const int kDPadRight = 12;
	const int kDPadUp = 13;
	const int kDPadDown = 14;

	static readonly Binding left = new Binding(new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { kDPadLeft });
	static readonly Binding right = new Binding(new[] { KeyCode.RightArrow, KeyCode.D }, new[] { kDPadRight });
	static readonly Binding up = new Binding(new[] { KeyCode.UpArrow, KeyCode.W }, new[] { kDPadUp });
	static readonly Binding down = new Binding(new[] { KeyCode.DownArrow, KeyCode.S }, new[] { kDPadDown });

	/// <summary>
	/// Buttons: the menu actions, Pause, and the match's Button1 (pass / switch player) and
	/// Button2 (shoot / steal and block).
	/// </summary>
	static readonly Dictionary<string, Binding> buttons = new Dictionary<string, Binding>() {
		{ "UISubmit", new Binding(new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space }, new[] { 0 }) },
		{ "UICancel", new Binding(new[] { KeyCode.Escape, KeyCode.Backspace }, new[] { 1 }) },
		{ "UIScrollUp", new Binding(new[] { KeyCode.UpArrow, KeyCode.W, KeyCode.PageUp }, new[] { kDPadUp }) },
		{ "UIScrollDown", new Binding(new[] { KeyCode.DownArrow, KeyCode.S, KeyCode.PageDown }, new[] { kDPadDown }) },
		{ "Pause", new Binding(new[] { KeyCode.Escape, KeyCode.P }, new[] { 7 }) },
		{ "Button1", new Binding(new[] { KeyCode.LeftControl, KeyCode.RightControl, KeyCode.Period }, new[] { 0 }) },
		{ "Button2", new Binding(new[] { KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.Slash }, new[] { 2, 1 }) },
	};

	/// <summary>
	/// Axes from -1 to 1: the menu's UIHorizontal and the match's MoveHorizontal (right is
	/// positive) and MoveVertical (up is positive).
	/// </summary>
	static readonly Dictionary<string, Binding[]> axes = new Dictionary<string, Binding[]>() {
		{ "UIHorizontal", new[] { left, right } },
		{ "MoveHorizontal", new[] { left, right } },
		{ "MoveVertical", new[] { down, up } },
	};

	/// <summary>
	/// The UI element with the controller focus; UISubmit presses it. Null for none.
	/// </summary>
	public GameObject selectedGameObject;

	GameObject selectedAtFrameEnd;
	int lastConnectedCount;

	public bool hasTouch
	{
		get
		{
			return Input.touchSupported;
		}
	}

	public Touch[] touches
	{
		get
		{
			Touch[] result = new Touch[Input.touchCount];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = Input.GetTouch(i);
			}
			return result;
		}
	}

	public bool GetButton(string action, int playerIndex)
	{
		return Read(buttons[action], playerIndex, Input.GetKey);
	}

	public bool GetButtonDown(string action, int playerIndex)
	{
		return Read(buttons[action], playerIndex, Input.GetKeyDown);
	}

	public bool GetButtonUp(string action, int playerIndex)
	{
		return Read(buttons[action], playerIndex, Input.GetKeyUp);
	}

	public float GetAxis(string action, int playerIndex)
	{
		Binding[] axis = axes[action];
		float value = 0.0f;
		if (Read(axis[0], playerIndex, Input.GetKey))
		{
			value -= 1.0f;
		}
		if (Read(axis[1], playerIndex, Input.GetKey))
		{
			value += 1.0f;
		}
		return value;
	}

	bool Read(Binding binding, int playerIndex, Func<KeyCode, bool> pressed)
	{
		if (playerIndex <= 0)
		{
			foreach (KeyCode key in binding.keys)
			{
				if (pressed(key))
				{
					return true;
				}
			}
		}
		List<int> joysticks = ConnectedJoystickNumbers();
		for (int p = 0; p < joysticks.Count; p++)
		{
			if (playerIndex != -1 && playerIndex != p)
			{
				continue;
			}
			foreach (int button in binding.joystickButtons)
			{
				if (pressed(JoystickButton(joysticks[p], button)))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// KeyCode.Joystick1Button0 is 350, and each joystick has 20 button codes.
	/// </summary>
	static KeyCode JoystickButton(int joystickNumber, int button)
	{
		return (KeyCode)(350 + (joystickNumber - 1) * 20 + button);
	}

	/// <summary>
	/// The numbers (1 up) of the joysticks that are connected, in order; a disconnected slot has an empty name.
	/// </summary>
	List<int> ConnectedJoystickNumbers()
	{
		List<int> result = new List<int>();
		string[] names = Input.GetJoystickNames();
		for (int i = 0; i < names.Length; i++)
		{
			if (!string.IsNullOrEmpty(names[i]))
			{
				result.Add(i + 1);
			}
		}
		return result;
	}

	public int ConnectedControllersCount()
	{
		return ConnectedJoystickNumbers().Count;
	}

	public bool IsControllerConnected()
	{
		return ConnectedControllersCount() > 0;
	}

	/// <summary>
	/// The name of player 0's joystick, empty without one.
	/// </summary>
	public string GetControllerName()
	{
		List<int> joysticks = ConnectedJoystickNumbers();
		if (joysticks.Count == 0)
		{
			return string.Empty;
		}
		return Input.GetJoystickNames()[joysticks[0] - 1];
	}

	/// <summary>
	/// Player 0 always has the keyboard; the others need a joystick.
	/// </summary>
	public bool PlayerHasControllerAssigned(int playerIndex)
	{
		return playerIndex == 0 || playerIndex < ConnectedControllersCount();
	}

	void Update()
	{
		int connected = ConnectedControllersCount();
		if (connected < lastConnectedCount && onControllerDisconnected != null)
		{
			onControllerDisconnected();
		}
		lastConnectedCount = connected;

		// Only a focus that was already there before this frame is pressed, so the press that
		// moved the focus does not also submit the new element.
		if (selectedGameObject != null && selectedGameObject == selectedAtFrameEnd && selectedGameObject.activeInHierarchy && GetButtonDown("UISubmit", -1))
		{
			ExecuteEvents.Execute(selectedGameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		}
	}

	void LateUpdate()
	{
		selectedAtFrameEnd = selectedGameObject;
	}
}
