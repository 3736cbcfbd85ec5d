using System;
using System.IO;
using UnityEngine.StandIn;

// Starts a scene as the host does, in a fresh world with its own storage folder.
public static class TestWorld
{
	public static void Start(string scene)
	{
		// A match left without its pause menu still has the game's handlers on the static events.
		UnityEngine.GameObject game = UnityEngine.GameObject.Find("Game");
		if (game != null && game.GetComponent<Game>() != null) {
			game.GetComponent<Game>().RemoveDelegates();
		}
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Scenes.RegisterAll();
		Engine.LoadScene(scene);
		Engine.RunFrames(2);
	}

	public static void Do(string line)
	{
		Host.Execute(line);
	}

	public static string Screen()
	{
		return Host.Screen();
	}
}
