using System;

/// <summary>
/// The app configuration (e.g. "Ads/AskBecomeAProDialogSkips"). It starts from the game data
/// Resources/AppConfigDefaults.plist; the code names no config server, so nothing is downloaded.
/// appConfigDownloadedEvent fires once the config is loaded.
/// </summary>
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
	public static event Action appConfigDownloadedEvent;

	GameEnginePropertyList appConfig_;

	public GameEnginePropertyList appConfig
	{
		get
		{
			if (appConfig_ == null)
			{
				appConfig_ = GameEnginePatch.LoadDefaults("AppConfigDefaults");
				if (appConfigDownloadedEvent != null)
				{
					appConfigDownloadedEvent();
				}
			}
			return appConfig_;
		}
	}
}
