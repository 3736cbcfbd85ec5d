using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the platform's achievements and leaderboards service (none can be reached here):
/// it records each unlocked achievement, each reported score and each request to show the leaderboards.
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

	/// <summary>
	/// Scores reported to a leaderboard, as "leaderboard score".
	/// </summary>
	public List<string> reportedScores = new List<string>();

	public void ReportScore(Defs.Leaderboard leaderboard, int score)
	{
		Debug.Log("Score reported: " + leaderboard + " " + score);
		reportedScores.Add(leaderboard + " " + score);
	}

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
