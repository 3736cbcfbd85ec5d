/*
 * Reward item describing a game mode, its storage key prefix, season filter and flags.
 */
using UnityEngine;

public class GameModeDefinition : RewardItem
{
	public GameMode gameMode;

	public string gameSettingsStorageKeyPrefix;

	public SeasonDefinition[] filterSeasons;

	public string seasonsMenuTitle;

	/// <summary>
	/// Hidden from the inspector, so it is set from code.
	/// </summary>
	[HideInInspector]
	public SeasonDefinition seasonDefinition;

	public bool partyMode;

	public bool recordingSupported;



}
