/// <summary>
/// The kind of match a game mode starts (GameModeDefinition.gameMode).
/// </summary>
public enum GameMode
{
	Tutorial,
	QuickGame,
	Graveyard,
	Season,
	Friendly
}
