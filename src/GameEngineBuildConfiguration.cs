/// <summary>
/// The build's settings and feature flags (GameEngine.buildConfiguration), read from the game
/// data Resources/BuildConfiguration.json.
/// </summary>
public class GameEngineBuildConfiguration
{
	// "x.y.z", compared with System.Version.
	public string gameVersion;
	public string appStoreURL;
	// Appended to App Store links by GameEngine.MakeAffiliateLink (empty: none).
	public string affiliateToken;
	public bool enableCloudStorage;
	public bool touchSupported;
	public bool inAppSupported;
	public bool leaderboardsSupported;
	public bool moreGamesSupported;
	public bool audioSettingSupported;
	public bool videosSupported;
}
