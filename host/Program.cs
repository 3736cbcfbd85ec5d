using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;

// The Unity player's part and nothing more: loads the scene named on the command line, runs the player loop,
// takes lines "<object name> <public method> [argument]" from standard input as clicks and prints the screen.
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
				Console.WriteLine(Screen());
				first = false;
			}
			while ((line = Console.ReadLine()) != null) {
				if (first) {
					Console.WriteLine(Screen());
					first = false;
				}
				if (line.Trim().Length == 0) {
					continue;
				}
				Console.WriteLine("> " + line);
				try {
					Execute(line);
				} catch (Exception e) {
					Console.WriteLine("! " + (e.InnerException ?? e).Message);
				}
				Console.WriteLine(Screen());
				lines.Add(line);
			}
			if (first) {
				Console.WriteLine(Screen());
			}
		}
		if (scene == "Game" && lines.Count == 0) {
			PlayMatch();
		}
		ReplacementServer.StopAll();
		return 0;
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

	// Runs one command line: "<object name> <public method> [argument]", "wait <seconds>", "key <KeyCode>" or
	// "joysticks <name>,<name>..." (the connected controllers).
	public static void Execute(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts[0] == "joysticks") {
			InputDriver.SetJoysticks(parts.Length > 1 ? parts[1].Split(',') : new string[0]);
			Engine.RunFrames(2);
			return;
		}
		parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts[0] == "wait") {
			Engine.RunSeconds(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
			return;
		}
		if (parts[0] == "key") {
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
			InputDriver.Press(key);
			Engine.RunFrames(2);
			InputDriver.Release(key);
		} else {
			if (parts.Length < 2) {
				throw new ArgumentException("expected: <object name> <public method> [argument]");
			}
			GameObject target = FindAny(parts[0]);
			if (target == null) {
				throw new ArgumentException("no object named " + parts[0]);
			}
			Invoke(target, parts[1], parts.Length > 2 ? parts[2] : null);
		}
		Engine.RunFrames(FramesPerCommand);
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
		if (type == typeof(GameObject)) return FindAny(value);
		if (typeof(Component).IsAssignableFrom(type)) return FindAny(value).GetComponent(type);
		if (type.IsEnum) return Enum.Parse(type, value, true);
		return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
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
		return "Period " + game.period + (game.overtime ? " (overtime)" : "") + "  " + Score(game) + "  clock " + clock;
	}

	static string Score(Game game)
	{
		return game.stat_score == null ? "0 - 0" : game.stat_score[1] + " - " + game.stat_score[2];
	}
}
