/*
 * Persistent per-player party statistics. Every property reads or writes the shared storage plist
 * on each access, under a key built from "Player", index and a suffix, so nothing is cached and
 * two components with the same index share one record. Only toPlay lives on the component itself.
 * Round and total scores are derived from the stored goal counts, and Reset zeroes the stats.
 */
using UnityEngine;

public class PartyPlayer : MonoBehaviour
{
	// index of player
	public int index;
	/// <summary>
	/// Not persisted; ComputeRankingRound treats a player with toPlay false as having finished the
	/// round.
	/// </summary>
	public bool toPlay = true;
	
	public PartyPlayer()
	{

	}

	public int wonRounds {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"WonRounds", 0); }
		// None of these setters call the storage Save method, so they only change the plist held
		// by GameEngineStorage.
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"WonRounds", value); }
	}

	public int lostRounds {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"LostRounds", 0); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"LostRounds", value); }
	}

	public string playerName {
		// Defaults to a fixed prefix plus the one-based number, so index 0 shows as player 1 until
		// a name is stored.
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("Player"+index+"Name", "玩家 "+(index+1)); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setString("Player"+index+"Name", value); }
	}

	public bool isEnabled {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("Player"+index+"Enabled", false); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("Player"+index+"Enabled", value); }
	}

	public int lastRoundPlayed {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"LastRound", 0); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"LastRound", value); }
	}

	public int goalsSelfRound {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"GoalsSelfRound", 0); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"GoalsSelfRound", value); }
	}

	public int goalsOtherRound {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"GoalsOtherRound", 0); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"GoalsOtherRound", value); }
	}

	public int goalsSelfTotal {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"GoalsSelfTotal", 0); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"GoalsSelfTotal", value); }
	}
	
	public int goalsOtherTotal {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Player"+index+"GoalsOtherTotal", 0); }
		set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("Player"+index+"GoalsOtherTotal", value); }
	}
	
	public int scoreRound {
		// Each unit of goal difference counts 100 and each goal scored counts 10: 3 scored and 1
		// conceded gives 2*100 + 3*10 = 230.
		get { return (goalsSelfRound - goalsOtherRound) * 100 + goalsSelfRound * 10; }
	}

	public int scoreTotal {
		get { return (goalsSelfTotal - goalsOtherTotal) * 100 + goalsSelfTotal * 10; }
	}
	
	public void Reset()
	{
		// Clears the stats and sets toPlay, but leaves playerName and isEnabled as stored.
		lastRoundPlayed = 0;
		goalsSelfRound = 0;
		goalsOtherRound = 0;
		goalsSelfTotal = 0;
		goalsOtherTotal = 0;
		wonRounds = 0;
		lostRounds = 0;
		toPlay = true;
	}
}
