using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;

// The Unity player's part and nothing more: loads the scene named on the command line, runs the player loop,
// takes command lines from standard input (clicks, handler calls, keys, waits) and prints the screen.
public static class Host
{
	public const int FramesPerCommand = 60;

	// The two servers AndroidInteraction downloads from (the channel config and the recommended-games list in
	// Dalbetra_push), which the replacement server stands in for.
	public static readonly string[] DownloadUrls = { AndroidInteraction.url, "http://recommend.example/" };

	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "Loading";
		Scenes.RegisterAll();
		ReplacementServer.StartAndMap(Host.DownloadUrls);
		Engine.LoadScene(scene);
		Engine.RunFrames(2);
		List<string> lines = new List<string>();
		if (Console.IsInputRedirected || scene != "Game") {
			string line;
			bool first = true;
			if (!Console.IsInputRedirected) {
				PrintScreen();
				first = false;
			}
			while ((line = Console.ReadLine()) != null) {
				if (first) {
					PrintScreen();
					first = false;
				}
				if (line.Trim().Length == 0) {
					continue;
				}
				Console.WriteLine("> " + line);
				try {
					Print(Execute(line));
				} catch (Exception e) {
					Console.WriteLine("! " + (e.InnerException ?? e).Message);
				}
				PrintScreen();
				lines.Add(line);
			}
			if (first) {
				PrintScreen();
			}
		}
		if (scene == "Game" && lines.Count == 0) {
			PlayMatch();
		}
		ReplacementServer.StopAll();
		return 0;
	}

	static void Print(string text)
	{
		if (!string.IsNullOrEmpty(text)) {
			Console.WriteLine(text);
		}
	}

	// What the game asked outside itself, then the screen.
	static void PrintScreen()
	{
		Print(Outside());
		Console.WriteLine(Screen());
	}

	// Plays the running match to its final whistle, printing each period's score and the result.
	public static void PlayMatch()
	{
		Game game = GameObject.Find("Game").GetComponent<Game>();
		int end = game.end;
		for (int frame = 0; frame < 60 * 60 * 60 && game.endMatch < 3; frame++) {
			Engine.RunFrames(1);
			if (game.end >= 2 && end < 2 && game.endMatch == 0) {
				Console.WriteLine(GameScreen(game));
			}
			end = game.end;
		}
		Console.WriteLine(GameScreen(game));
		Console.WriteLine(game.endMatch >= 3 ? "Final: " + Score(game) + ", " + (game.won == Game.Team.NotSet ? "draw" : game.won + " wins") : "The match did not end.");
	}

	// Runs one command line: "<object> <public method> [argument]", "click <object>", "show <object>",
	// "touch <x> <y>", "touch <object>", "wait <seconds>", "key <KeyCode>", "press <KeyCode>", "release <KeyCode>"
	// or "joysticks <name>,<name>..." (the connected controllers). An object is named "<name>" or "<name>#<n>"
	// (Find). What a command refuses it throws as an InvalidOperationException; "show" returns its lines.
	public static string Execute(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts[0] == "joysticks") {
			InputDriver.SetJoysticks(parts.Length > 1 ? parts[1].Split(',') : new string[0]);
			Engine.RunFrames(2);
			return null;
		}
		if (parts[0] == "show") {
			return Show(Find(parts[1]), "");
		}
		parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts[0] == "wait") {
			Engine.RunSeconds(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
			return null;
		}
		if (parts[0] == "key" || parts[0] == "press" || parts[0] == "release") {
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
			if (parts[0] == "release") {
				InputDriver.Release(key);
			} else {
				InputDriver.Press(key);
			}
			Engine.RunFrames(2);
			if (parts[0] != "key") {
				return null;
			}
			InputDriver.Release(key);
		} else if (parts[0] == "touch") {
			Touch(line.Trim().Substring(5).Trim());
		} else if (parts[0] == "click") {
			GameObject target = Find(parts[1]);
			Button button = target.GetComponent<Button>();
			if (button == null || !button.IsActive()) {
				throw new InvalidOperationException(target.name + " has no active Button");
			}
			Refuse(target);
			button.onClick.Invoke();
		} else {
			if (parts.Length < 2) {
				throw new ArgumentException("expected: <object name> <public method> [argument]");
			}
			GameObject target = Find(parts[0]);
			Refuse(target);
			Invoke(target, parts[1], parts.Length > 2 ? parts[2] : null);
		}
		Engine.RunFrames(FramesPerCommand);
		return null;
	}

	// A tap at a screen point "<x> <y>" (pixels, origin bottom left) or where the main camera shows an object;
	// a point off the screen is refused.
	static void Touch(string target)
	{
		string[] xy = target.Split(' ');
		float x, y;
		Vector3 point;
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
			point = new Vector3(x, y, 1);
		} else {
			point = Camera.main.WorldToScreenPoint(Find(target).transform.position);
		}
		if (point.x < 0 || point.x > UnityEngine.Screen.width || point.y < 0 || point.y > UnityEngine.Screen.height || point.z <= 0) {
			throw new InvalidOperationException(target + " is off the screen (" + (int)point.x + ", " + (int)point.y + ")");
		}
		InputDriver.Tap(point);
	}

	// A player can't use an object whose own Button, or an enclosing CanvasGroup, is not interactable.
	static void Refuse(GameObject target)
	{
		Button button = target.GetComponent<Button>();
		if (button != null && !button.interactable) {
			throw new InvalidOperationException(target.name + " is not interactable");
		}
		for (Transform t = target.transform; t != null; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && group.enabled && !group.interactable) {
				throw new InvalidOperationException(target.name + " is not interactable (CanvasGroup of " + t.name + ")");
			}
		}
	}

	static void Invoke(GameObject target, string method, string argument)
	{
		foreach (Component component in target.GetComponents<Component>()) {
			foreach (MethodInfo info in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
				ParameterInfo[] ps = info.GetParameters();
				if (info.Name != method || ps.Length != (argument == null ? 0 : 1)) {
					continue;
				}
				info.Invoke(component, argument == null ? null : new[] { Convert(argument, ps[0].ParameterType) });
				return;
			}
		}
		throw new ArgumentException(target.name + " has no public method " + method + (argument == null ? "()" : "(argument)"));
	}

	static object Convert(string value, Type type)
	{
		if (type == typeof(string)) return value;
		if (type == typeof(GameObject)) return Find(value);
		if (typeof(Component).IsAssignableFrom(type)) return Find(value).GetComponent(type);
		if (type.IsEnum) return Enum.Parse(type, value, true);
		return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	// The object a command names: "<name>#<n>" is the n-th active object of that name in hierarchy order, a
	// plain name the first. A name that only inactive objects have is refused.
	public static GameObject Find(string spec)
	{
		string name = spec;
		int n = 1;
		int hash = spec.LastIndexOf('#');
		if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out n)) {
			name = spec.Substring(0, hash);
		}
		GameObject found = Hierarchy(Engine.SceneObjects().Where(g => g.transform.parent == null).Select(g => g.transform))
			.Where(g => g.name == name && g.activeInHierarchy).Skip(n - 1).FirstOrDefault();
		if (found != null) {
			return found;
		}
		if (FindAny(name) != null) {
			throw new InvalidOperationException(spec + " is not active");
		}
		throw new ArgumentException("no active object named " + spec);
	}

	static IEnumerable<GameObject> Hierarchy(IEnumerable<Transform> level)
	{
		foreach (Transform t in level) {
			yield return t.gameObject;
			foreach (GameObject child in Hierarchy(t.Cast<Transform>())) {
				yield return child;
			}
		}
	}

	// An active object of that name, else an inactive one in the scene.
	public static GameObject FindAny(string name)
	{
		GameObject found = GameObject.Find(name);
		if (found != null) {
			return found;
		}
		return Engine.SceneObjects().FirstOrDefault(g => g.name == name);
	}

	// An object's active subtree, a line each: its name, and what a person sees of its image (shown or not, and
	// its colour), its Selectable or CanvasGroup (interactable or not, the group's alpha) and its text.
	static string Show(GameObject target, string indent)
	{
		StringBuilder lines = new StringBuilder(indent + target.name);
		Image image = target.GetComponent<Image>();
		if (image != null) {
			Color c = image.color;
			lines.Append(string.Format(CultureInfo.InvariantCulture, " | image {0} RGBA({1:F2}, {2:F2}, {3:F2}, {4:F2})", image.enabled ? "on" : "off", c.r, c.g, c.b, c.a));
		}
		Selectable selectable = target.GetComponent<Selectable>();
		if (selectable != null) {
			lines.Append(selectable.interactable ? " | interactable" : " | not interactable");
		}
		CanvasGroup group = target.GetComponent<CanvasGroup>();
		if (group != null) {
			lines.Append(" | group " + (group.interactable ? "interactable" : "not interactable") + " alpha " + group.alpha.ToString(CultureInfo.InvariantCulture));
		}
		Text text = target.GetComponent<Text>();
		if (text != null && text.enabled) {
			lines.Append(" | \"" + text.text.Replace("\n", " ") + "\"");
		}
		foreach (Transform child in target.transform) {
			if (child.gameObject.activeSelf) {
				lines.Append("\n" + Show(child.gameObject, indent + "  "));
			}
		}
		return lines.ToString();
	}

	// One line for each thing the game asked outside itself since the last call: the Android plugin's calls, the
	// URLs opened and a quit.
	public static string Outside()
	{
		List<string> lines = new List<string>();
		pluginCallsShown = Math.Min(pluginCallsShown, AndroidPlugin.Calls.Count);
		lines.AddRange(AndroidPlugin.Calls.Skip(pluginCallsShown).Select(call => "Android plugin: " + call));
		pluginCallsShown = AndroidPlugin.Calls.Count;
		urlsShown = Math.Min(urlsShown, AppRecord.OpenedUrls.Count);
		lines.AddRange(AppRecord.OpenedUrls.Skip(urlsShown).Select(url => "URL opened: " + url));
		urlsShown = AppRecord.OpenedUrls.Count;
		if (AppRecord.QuitCalled && !quitShown) {
			lines.Add("Quit");
		}
		quitShown = AppRecord.QuitCalled;
		return string.Join("\n", lines);
	}

	static int pluginCallsShown, urlsShown;
	static bool quitShown;

	// What a person would see: in the Game scene the score, period and clock; elsewhere every open menu with
	// the texts of its active UI.
	public static string Screen()
	{
		GameObject gameObject = GameObject.Find("Game");
		Game game = gameObject != null ? gameObject.GetComponent<Game>() : null;
		StringBuilder screen = new StringBuilder();
		if (game != null) {
			screen.AppendLine(GameScreen(game));
		}
		foreach (GameEngineMenu menu in Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<GameEngineMenu>()).Where(m => m != null)) {
			screen.AppendLine("[" + menu.name + "] " + Texts(menu.gameObject));
		}
		AndroidInteraction bridge = UnityEngine.Object.FindObjectOfType<AndroidInteraction>();
		if (bridge != null && bridge.ButtonCanvas != null && bridge.ButtonCanvas.activeInHierarchy) {
			screen.AppendLine("[Recommended games] " + Texts(bridge.ButtonCanvas));
		}
		return screen.ToString().TrimEnd();
	}

	static string Texts(GameObject root)
	{
		return string.Join(" | ", root.GetComponentsInChildren<Text>(false).Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text.Replace("\n", " ")));
	}

	static string GameScreen(Game game)
	{
		Hud hud = UnityEngine.Object.FindObjectOfType<Hud>();
		string clock = hud != null && hud.timeText != null ? hud.timeText.text : ((int)game.time).ToString();
		Stick holder = game.stat_score == null ? null : game.HasBall();
		string ball = game.kickoff == 3 ? "thrown up" : game.kickoff != 0 ? "with the referee" : holder == null ? "free" : holder.team + (game.HasCtrl(holder.KI, false) ? " (yours)" : "");
		return "Period " + game.period + (game.overtime ? " (overtime)" : "") + "  " + Score(game) + "  clock " + clock + "  ball " + ball + " at x " + GameObject.Find("Ball").transform.position.x.ToString("0");
	}

	static string Score(Game game)
	{
		return game.stat_score == null ? "0 - 0" : game.stat_score[1] + " - " + game.stat_score[2];
	}
}
