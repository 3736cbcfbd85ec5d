/*
 * Holds shared game constants: focus highlight colours and flash timing, a UI colour palette,
 * achievement and leaderboard ids, the replay length, and a preference key name.
 */
using UnityEngine;

public class Defs {
	public const string kGameConfigurationPrefab = ""; // not needed anymore, but still referenced somewhere
	public const string kGameEngineAnalyticsPrefab = ""; // not needed anymore, but still referenced somewhere
	public const string kGameEngineInAppPurchasePrefab = ""; // not needed anymore, but still referenced somewhere
	public static Color kGameEngineFocusDefaultColorNormal = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static Color kGameEngineFocusDefaultColorFocus = Color.red;
	public const float kGameEngineFocusDefaultFlashMin = 0.3f;
	public const float kGameEngineFocusDefaultFlashSpeed = 6.0f;
	public const float kGameEngineFocusDefaultFlashMultiplier = 0.3f;
	
	// colors
	public static Color colorGreen = new Color(0.67f, 0.74f, 0.38f);
	public static Color colorYellow = new Color(0.98f, 0.57f, 0.21f);
	public static Color colorGray = new Color(0.42f, 0.42f, 0.42f);
	public static Color colorRed = new Color(1, 0, 0);
	public static Color colorRedLight = new Color(0.5f, 0.16f, 0.16f);
	public static Color colorBlue = new Color(0.12f, 0.16f, 0.18f, 0.84f);

	// achievements
	public enum Achievements {
		/// <summary>
		/// Nothing = −1 makes FirstWin 0, and each following achievement counts up by one.
		/// </summary>
		Nothing = -1,
		FirstWin,
		FieldGoalInGame_1,
		ThreePointerInGame,
		PointsInGame_10,
		PointsInGame_20,
		SlamDunk,
		SeasonAmerica,
		SeasonZendator,
		SeasonEurope,
		SeasonInternationalLong,
		SeasonInternationalShort,
		SeasonLong,
		SeasonMedium,
		SeasonShort,
		SeasonSBA,
		SeasonWBCBL,
		PlayedTutorial,
		Graveyard,
	}

	public enum Leaderboard {
		WorldRanking = 0,
	}

	public static int recordTimeInSeconds = 10;
    /// <summary>
    /// Computed once by the static initializer as 10 × 60 = 600; a later change to
    /// recordTimeInSeconds does not update it.
    /// </summary>
    public static int recordFrames = Defs.recordTimeInSeconds * 60;

    public static string kNoAdsShowCalls = "ProDialogTries";
}
