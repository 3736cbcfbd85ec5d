using UnityEngine;

/// <summary>
/// The match controls of up to four players, read through GameEngineInput: the stick direction
/// (joy) and two action buttons, 1 pass / switch player and 2 shoot / steal; button 0 means either
/// of them. The queries answer for the controlling player (currentJoypad), or for every player when
/// currentJoypad is 4 (none). button1 lets the game press (1) or release (-1) button 1 itself.
/// </summary>
public class Joypad : MonoBehaviour
{
	const int Players = 4;
	const int Simulated = 4;

	class ButtonState
	{
		public bool held;
		public bool start;
		public bool end;
		// Held since a reset: it counts again only after a release.
		public bool blocked;
		public float time;
	}

	public int currentJoypad = Players;
	public float buttonPressTime;
	public int button1;
	public bool showControls = true;
	public bool ignoreInput;

	// The on-screen stick and buttons, shown on touch screens.
	public GameObject controls;

	Vector2[] joys = new Vector2[Players];
	// [player or Simulated, button 1 or 2]
	ButtonState[,] buttons = new ButtonState[Players + 1, 3];

	public Vector2 joy
	{
		get { return currentJoypad < Players ? joys[currentJoypad] : Vector2.zero; }
		set
		{
			if (currentJoypad < Players)
			{
				joys[currentJoypad] = value;
			}
		}
	}

	void Awake()
	{
		for (int p = 0; p <= Players; p++)
		{
			for (int b = 1; b <= 2; b++)
			{
				buttons[p, b] = new ButtonState();
			}
		}
	}

	void Update()
	{
		GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
		for (int p = 0; p < Players; p++)
		{
			if (ignoreInput)
			{
				joys[p] = Vector2.zero;
				Forget(p, 0);
				continue;
			}
			Vector2 direction = new Vector2(input.GetAxis("MoveHorizontal", p), input.GetAxis("MoveVertical", p));
			if (direction.magnitude > 1)
			{
				direction.Normalize();
			}
			joys[p] = direction;
			Step(buttons[p, 1], input.GetButton("Button1", p), false);
			Step(buttons[p, 2], input.GetButton("Button2", p), false);
		}
		ButtonState simulated = buttons[Simulated, 1];
		if (button1 != 0)
		{
			Step(simulated, button1 > 0, true);
		}
		else
		{
			simulated.start = simulated.end = false;
		}
		button1 = 0;
	}

	void Step(ButtonState button, bool down, bool simulated)
	{
		button.start = down && !button.held && !button.blocked;
		button.end = !down && (button.held || simulated);
		if (!down)
		{
			button.blocked = false;
		}
		if (button.start)
		{
			button.time = 0;
		}
		else if (button.held && down)
		{
			button.time += Time.unscaledDeltaTime;
		}
		if (button.start || button.held)
		{
			if (!simulated)
			{
				buttonPressTime = button.time;
			}
			button.held = down;
		}
	}

	// Whose presses count: a team's players, else the controlling player (all when none), and
	// always the game's own presses.
	bool Counts(int p, Game.Team team, bool allPlayers)
	{
		if (p == Simulated)
		{
			return true;
		}
		if (team != Game.Team.NotSet)
		{
			return GameEngineSingleton<PlayerProfile>.Instance.playersTeam[p] == team;
		}
		return allPlayers || currentJoypad >= Players || p == currentJoypad;
	}

	bool Any(int button, Game.Team team, System.Func<ButtonState, bool> test)
	{
		for (int p = 0; p <= Players; p++)
		{
			for (int b = 1; b <= 2; b++)
			{
				if (Counts(p, team, false) && (button == 0 || button == b) && test(buttons[p, b]))
				{
					return true;
				}
			}
		}
		return false;
	}

	// A held button counts again only after a release. The game's own press of the last frame (button1, e.g. a
	// tap in automatic running) is no leftover and keeps its start.
	void Forget(int p, int button)
	{
		for (int b = 1; b <= 2; b++)
		{
			if (button == 0 || button == b)
			{
				ButtonState state = buttons[p, b];
				state.blocked = state.blocked || (state.held && p != Simulated);
				state.start = state.start && p == Simulated;
				state.held = state.end = false;
			}
		}
	}

	/// <summary>
	/// The button is held. With consume the press is used up: it counts again only after a release.
	/// A team restricts the press to that team's players.
	/// </summary>
	public bool ButtonPush(int button, bool consume, Game.Team team = Game.Team.NotSet)
	{
		bool pushed = Any(button, team, b => b.held);
		if (pushed && consume)
		{
			Reset(button, team, false);
		}
		return pushed;
	}

	// Pressed in this frame.
	public bool ButtonPushStart(int button)
	{
		return Any(button, Game.Team.NotSet, b => b.start);
	}

	// Released in this frame.
	public bool ButtonPushEnd(int button)
	{
		return Any(button, Game.Team.NotSet, b => b.end);
	}

	// Held since an earlier frame.
	public bool ButtonPushAfterStart(int button)
	{
		return Any(button, Game.Team.NotSet, b => b.held && !b.start);
	}

	/// <summary>
	/// Forgets the presses of the button: for every player, or only for the controlling one.
	/// </summary>
	public void ButtonReset(int button, bool allPlayers)
	{
		Reset(button, Game.Team.NotSet, allPlayers);
	}

	void Reset(int button, Game.Team team, bool allPlayers)
	{
		for (int p = 0; p <= Players; p++)
		{
			if (Counts(p, team, allPlayers))
			{
				Forget(p, button);
			}
		}
	}

	/// <summary>
	/// A new period: every press and direction is forgotten.
	/// </summary>
	public void Reset()
	{
		ButtonReset(0, true);
		joys = new Vector2[Players];
		button1 = 0;
		buttonPressTime = 0;
	}

	/// <summary>
	/// Shows the on-screen controls on touch screens, unless the game hides them.
	/// </summary>
	public void UpdateControls()
	{
		if (controls != null)
		{
			controls.SetActive(showControls && GameEngineSingleton<GameEngineInput>.Instance.hasTouch);
		}
	}
}
