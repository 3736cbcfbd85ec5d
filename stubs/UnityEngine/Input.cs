// Stand-in for UnityEngine.Input (keyboard, mouse, touches, joysticks), written for this project; only the members
// the game's scripts use. The state is driven by UnityEngine.StandIn.InputDriver.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Period = 46, Slash = 47,
		A = 97, D = 100, P = 112, S = 115, W = 119,
		KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		PageUp = 280, PageDown = 281, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => InputDriver.held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => InputDriver.down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => InputDriver.up.Contains(key);

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => InputDriver.mouse;

		public static bool anyKeyDown => InputDriver.down.Count > 0;

		public static bool touchSupported => false;
		public static int touchCount => InputDriver.touches.Count;
		public static Touch GetTouch(int index) => InputDriver.touches[index];

		public static string[] GetJoystickNames() => InputDriver.joysticks.ToArray();
	}
}

namespace UnityEngine.StandIn
{
	// Presses keys, moves the mouse and taps the screen for the host and the tests. A key pressed before frame N
	// reads GetKeyDown during frame N only; GetKey while held. A tap before frame N is a touch that begins in
	// frame N and ends in frame N + 1.
	public static class InputDriver
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> up = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextUp = new HashSet<KeyCode>();
		internal static Vector3 mouse;
		internal static readonly List<string> joysticks = new List<string>();
		internal static List<Touch> touches = new List<Touch>();
		static readonly List<Vector2> nextTaps = new List<Vector2>();

		public static void Press(KeyCode key)
		{
			if (held.Add(key)) nextDown.Add(key);
		}

		public static void Release(KeyCode key)
		{
			if (held.Remove(key)) nextUp.Add(key);
		}

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			mouse = position;
			if (buttonDown) Press(KeyCode.Mouse0); else Release(KeyCode.Mouse0);
		}

		public static void Tap(Vector2 position) => nextTaps.Add(position);

		public static void SetJoysticks(params string[] names)
		{
			joysticks.Clear();
			joysticks.AddRange(names);
		}

		// start of a frame: presses made since the last frame become this frame's "down"/"up"
		internal static void BeginFrame()
		{
			var d = down; d.Clear(); down = nextDown; nextDown = d;
			var u = up; u.Clear(); up = nextUp; nextUp = u;
			touches = touches.FindAll(t => t.phase == TouchPhase.Began).ConvertAll(t => new Touch { position = t.position, phase = TouchPhase.Ended });
			touches.AddRange(nextTaps.ConvertAll(p => new Touch { position = p, phase = TouchPhase.Began }));
			nextTaps.Clear();
		}

		internal static void Clear()
		{
			held.Clear(); down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear(); touches.Clear(); nextTaps.Clear();
			mouse = Vector3.zero;
			joysticks.Clear();
		}
	}
}
