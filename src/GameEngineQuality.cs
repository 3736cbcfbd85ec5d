/*
 * Keeps the graphics quality level as an int under one key of the saved storage property list,
 * reading High when nothing is stored there.
 */
using UnityEngine;

/// <summary>
/// The graphics quality level chosen in the options, kept in storage.
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	const string kStorageKey = "QualityLevel";

	public int GetQualityLevel()
	{
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(kStorageKey, (int)QualityLevel.High);
	}

	public QualityLevel GetQualityLevelEnum()
	{
		return (QualityLevel)GetQualityLevel();
	}

	public void SetQualityLevel(int level)
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(kStorageKey, level);
		// Save writes the whole storage file, so each new level reaches the disk at once.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
