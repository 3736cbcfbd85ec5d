using System;
using System.IO;
using System.Reflection;
using UnityEngine.StandIn;

// Starts a scene as the host does, in a fresh world with its own storage folder.
public static class TestWorld
{
	// A new world, as a new start of the game would have it: no objects, the given storage folder (else a fresh
	// one), no handler left on the game's static events by objects of an earlier test, and no outside call of an
	// earlier test counted as shown by the host.
	public static void Reset(string storageFolder = null)
	{
		Engine.Reset();
		Host.Outside();
		Engine.PersistentDataPath = storageFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		foreach (Type type in typeof(Game).Assembly.GetTypes()) {
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !type.ContainsGenericParameters) {
					field.SetValue(null, null);
				}
			}
		}
	}

	public static void Start(string scene)
	{
		Reset();
		Load(scene);
	}

	// The game started again on the same storage folder, at the Loading scene.
	public static void Restart()
	{
		Reset(Engine.PersistentDataPath);
		Load("Loading");
	}

	static void Load(string scene)
	{
		Scenes.RegisterAll();
		Engine.LoadScene(scene);
		Engine.RunFrames(2);
	}

	// The progress that lets a player press a mode button: the rewards menu visited and the button's reward item
	// unlocked. Called before the mode menu opens, where the buttons look at their locks.
	public static void UnlockMode(string mode)
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("HasVisitedRewardsMenu", true);
		RewardItem item = Host.FindAny("MenuButtonGameMode" + mode).GetComponent<MenuButtonGameMode>().lockedByRewardItem;
		if (item != null) {
			item.unlocked = true;
		}
	}

	// Runs the player loop frame by frame until done (everyFrame before each frame), for at most that many seconds.
	public static bool RunUntil(Func<bool> done, float seconds, Action everyFrame = null)
	{
		for (int frame = 0; frame < seconds * 60 && !done(); frame++) {
			if (everyFrame != null) everyFrame();
			Engine.RunFrames(1);
		}
		return done();
	}

	public static string Do(string line)
	{
		return Host.Execute(line);
	}

	public static string Screen()
	{
		return Host.Screen();
	}
}
