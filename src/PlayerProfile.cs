/*
 * Singleton holding the game's definition lists, the current match selection and per-game-mode
 * options. Options are loaded from and saved to the storage plist under the selected game mode's
 * key prefix. Season teams and last-played seasons use keys that combine that prefix with the
 * season name. Team colours and party rankings are computed from the selected teams and
 * partyPlayers.
 */
using UnityEngine;
using System.Collections.Generic;


[Prefab("PlayerProfile")]
public class PlayerProfile : GameEngineSingleton<PlayerProfile> {
	public List<SeasonDefinition> seasonDefinitions;
	public List<TeamDefinition>teamDefinitions;
	public List<GameModeDefinition> gameModeDefinitions;
	public List<DunkDefinition> dunkDefinitions;
	public List<BallDefinition> ballDefinitions;
	[HideInInspector]
	public string returnToMenuAfterGame;
	public GameModeDefinition selectedGameModeDefinition;
	public TeamDefinition selectedTeam1;
	public TeamDefinition selectedTeam2;
	public bool demo;
	public int level;
	public bool autoRun;
	public int time;
	/// <summary>
	/// Chosen colour variant per side, index 0 for selectedTeam1 and 1 for selectedTeam2;
	/// GetTeamColor understands values 0 to 3.
	/// </summary>
	public int []teamColors = new int[2];

    public bool homeMatch;

    
	/// <summary>
	/// Players compared by ComputeRankingTotal and ComputeRankingRound.
	/// </summary>
	public PartyPlayer[]partyPlayers;
	public PartyPlayer partyPlayer;
	public int players;
	public Game.Team[] playersTeam;
	
	public void ApplyPatch()
	{
	}
	
	void Awake() {
		ApplyPatch();
        // Allocated anew on every Awake, so any team entries set earlier are discarded.
        playersTeam = new Game.Team[4];
		GameEngineSingleton<RewardManager>.Initialize();
	}
	
	void OnApplicationPause(bool pauseState) {
	}

	void OnApplicationFocus(bool focusState) {
	}
	
	void OnApplicationQuit() {
	}
	
	/// <summary>
	/// Linear search on each definition's no field; returns the first match or null.
	/// </summary>
	public TeamDefinition GetTeamByUniqueId(int uniqueId) {
		foreach(TeamDefinition team in teamDefinitions) {
			if(team.no == uniqueId) {
				return team;
			}
		}
		return null;
	}
	
	/// <summary>
	/// First season whose name matches exactly, or null.
	/// </summary>
	public SeasonDefinition GetSeasonByName(string seasonName) {
		foreach(SeasonDefinition definition in seasonDefinitions) {
			if(definition.seasonName == seasonName) {
				return definition;
			}
		}
		return null;
	}
	
	// CONFIG
	public void LoadGameOptionsForGameMode(GameModeDefinition gameMode) {
		// Reads the five options under the mode's prefix; missing keys fall back to 0 or false.
		level = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(gameMode.gameSettingsStorageKeyPrefix + ".Difficulty", 0);
		autoRun = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool(gameMode.gameSettingsStorageKeyPrefix + ".AutoRun", false);
		time = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(gameMode.gameSettingsStorageKeyPrefix + ".Time", 0);
		teamColors[0] = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(gameMode.gameSettingsStorageKeyPrefix + ".TeamColors1", 0);
		teamColors[1] = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(gameMode.gameSettingsStorageKeyPrefix + ".TeamColors2", 0);
	}
	
	public void SaveGameOptionsForGameMode(GameModeDefinition gameMode) {
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(gameMode.gameSettingsStorageKeyPrefix + ".Difficulty", level);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool(gameMode.gameSettingsStorageKeyPrefix + ".AutoRun", autoRun);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(gameMode.gameSettingsStorageKeyPrefix + ".Time", time);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(gameMode.gameSettingsStorageKeyPrefix + ".TeamColors1", teamColors[0]);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(gameMode.gameSettingsStorageKeyPrefix + ".TeamColors2", teamColors[1]);
		// The plist writes above are persisted with this one Save call.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
	
	/// <summary>
	/// selectedGameModeDefinition must be set before this and SaveGameOptionsForCurrentGameMode are
	/// called.
	/// </summary>
	public void LoadGameOptionsForCurrentGameMode() {
		LoadGameOptionsForGameMode(selectedGameModeDefinition);
	}
	
	public void SaveGameOptionsForCurrentGameMode() {
		SaveGameOptionsForGameMode(selectedGameModeDefinition);
	}
	
	/// <summary>
	/// Running flags are keyed only by season name, so they are shared across game modes, unlike
	/// the last-played season and the season team.
	/// </summary>
	public bool IsSeasonRunning(SeasonDefinition seasonDefinition) {
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("SeasonRunning."+seasonDefinition.seasonName, false);
	}
	
	public void SetSeasonRunning(SeasonDefinition seasonDefinition, bool isRunning) {
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("SeasonRunning."+seasonDefinition.seasonName, isRunning);
	}
	
	public void SetLastPlayedSeason(SeasonDefinition seasonDefinition, GameModeDefinition gameMode) {
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(gameMode.gameSettingsStorageKeyPrefix + ".SeasonLastPlayed", seasonDefinition.seasonName);
	}
	
	public string GetLastPlayedSeason(GameModeDefinition gameMode) {
		// Returns null when no season has been recorded for this mode.
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(gameMode.gameSettingsStorageKeyPrefix + ".SeasonLastPlayed", null);
	}
	
	/// <summary>
	/// Stores the team's no value, which GetTeamByUniqueId turns back into a definition.
	/// </summary>
	public void SetSeasonTeam(SeasonDefinition seasonDefinition, GameModeDefinition gameMode, TeamDefinition teamDefinition) {
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(gameMode.gameSettingsStorageKeyPrefix + "."+seasonDefinition.seasonName+".Team", teamDefinition.no);
	}
	
	public int GetSeasonTeam(SeasonDefinition seasonDefinition, GameModeDefinition gameMode) {
		// -1 means no team has been chosen yet for this season and mode.
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(gameMode.gameSettingsStorageKeyPrefix + "."+seasonDefinition.seasonName+".Team", -1);
	}

	/// <summary>
	/// SeasonManager clears the season data and the running flag is turned off; nothing here calls
	/// Save.
	/// </summary>
	public void ResetSeason(SeasonDefinition seasonDefinition) {
		GameEngineSingleton<SeasonManager>.Instance.ResetSeason(seasonDefinition);
		SetSeasonRunning(seasonDefinition, false);
	}
	
	// helper function to get a teams color depending on colors that were chosen in the options
	public Color GetTeamColor(int teamIndex) {
		
		// c1 and c3 are only scratch outputs; the alternative colours use the middle value c2.
		Color teamColor = Color.black;
		Color c1 = Color.black;
		Color c2 = Color.black;
		Color c3 = Color.black;
		// Variants 0 and 1 take shirt colours directly, and 2 and 3 take the computed
		// alternatives; any other variant leaves black.
		if(teamIndex == 0) {
            if (teamColors[0] == 0)
            {
                teamColor = selectedTeam1.colShirt1;
            }
            else if (teamColors[0] == 1)
            {
                teamColor = selectedTeam1.colShirt2;
            }
            else if (teamColors[0] == 2)
            {
                selectedTeam1.CalcAlternativeColor1(ref c1, ref c2, ref c3);
                teamColor = c2;
            }
            else if (teamColors[0] == 3)
            {
                selectedTeam1.CalcAlternativeColor2(ref c1, ref c2, ref c3);
                teamColor = c2;
            }
		} else if(teamIndex == 1) {
            if (teamColors[1] == 0) {
				teamColor = selectedTeam2.colShirt1;
            }
            else if (teamColors[1] == 1)
            {
				teamColor = selectedTeam2.colShirt2;
            }
            else if (teamColors[1] == 2)
            {
                selectedTeam2.CalcAlternativeColor1(ref c1, ref c2, ref c3);
                teamColor = c2;
            }
            else if (teamColors[1] == 3)
            {
                selectedTeam2.CalcAlternativeColor2(ref c1, ref c2, ref c3);
                teamColor = c2;
            }
		} else {
			// Team indexes other than 0 and 1 get white.
			teamColor = Color.white;
		}
		
		return teamColor;
	}
	
	// compute ranking for all-time
	public int ComputeRankingTotal(PartyPlayer thisPlayer) {
		// Ranking is 1 plus the number of enabled players who have played a round and score
		// strictly more, so ties share a place: totals 500, 300, 300 rank 1, 2, 2.
		int ranking = 1;
		int scoreToCheck = thisPlayer.scoreTotal;
		foreach(PartyPlayer player in partyPlayers) {
			// Players with no round played are ignored even if enabled.
			if(player.lastRoundPlayed <= 0)
				continue;

			if(player.scoreTotal > scoreToCheck && player.isEnabled)
				ranking++;
		}
		return ranking;
	}
	
	// compute ranking for this round
	public int ComputeRankingRound(PartyPlayer thisPlayer) {
		int ranking = 1;
		int scoreToCheck = thisPlayer.scoreRound;
		foreach(PartyPlayer player in partyPlayers) {
			if(player.lastRoundPlayed <= 0)
				continue;
			
			if(player.scoreRound > scoreToCheck && player.isEnabled) {
				// Among higher scorers, only those with toPlay false count, so players still
				// waiting to play this round don't lower the ranking.
				if(!player.toPlay || player == thisPlayer) {
					ranking++;
				}
			}
		}
		return ranking;
	}
}
