using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A season of the game data: its teams, league rounds and knockout series length. A season can be
/// locked until a number of videos has been watched; the count watched is kept in storage.
/// </summary>
public class SeasonDefinition : ScriptableObject {
	public string seasonName;
	public string info;
	public int sortNo;
	public Sprite spriteLogo;
	public List<TeamDefinition> teams;
	// League rounds before the knockout (0: no league).
	public int rounds;
	// Games of a knockout series, best of (0: no knockout).
	public int KoBestof;
	// Groups of four in the league; the first two of each group go to the knockout.
	public bool isEM;
	public bool isSeason;
	public bool isWBCBL;
	public bool isQuickGameEligible;
	// Videos to watch before the season can be played (0: never locked).
	public int videosToWatch;

	string VideosWatchedKey {
		get { return "SeasonVideosWatched." + seasonName; }
	}

	public int GetVideosToWatchLeft() {
		return Math.Max(0, videosToWatch - GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(VideosWatchedKey, 0));
	}

	public bool RequiresVideoWatchToUnlock() {
		return GetVideosToWatchLeft() > 0;
	}

	public bool IsLocked() {
		return RequiresVideoWatchToUnlock();
	}

	public void IncWatchedVideos() {
		GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt(VideosWatchedKey, 1);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
