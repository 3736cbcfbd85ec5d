using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the platform's achievements and leaderboards service (none can be reached here):
/// it records each unlocked achievement and each request to show the leaderboards.
/// </summary>
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
	/// <summary>
	/// Unlocked achievements (Defs.Achievements numbers) in the order they were reported.
	/// </summary>
	public List<int> unlockedAchievements = new List<int>();

	/// <summary>
	/// One entry per ShowLeaderboards call.
	/// </summary>
	public List<string> leaderboardRequests = new List<string>();

	public void UnlockAchievement(int achievement)
	{
		Debug.Log("Achievement unlocked: " + (Defs.Achievements)achievement);
		unlockedAchievements.Add(achievement);
	}

	public void ShowLeaderboards()
	{
		Debug.Log("Show leaderboards");
		leaderboardRequests.Add("ShowLeaderboards");
	}
}
