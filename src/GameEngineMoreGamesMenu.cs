/// <summary>
/// The more-games menu, pushed over the main menu; its back button closes it.
/// </summary>
public class GameEngineMoreGamesMenu : GameEngineMenu
{
	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		if (shownBy != null) {
			shownBy.BackMenu();
		}
	}
}
