/// <summary>
/// What a reward condition counts. The member name is the storage key of the counter.
/// </summary>
public enum RewardConditionType
{
	GamesPlayed,
	GamesWon,
	Dunks,
	ThreePointers,
	Points,
	ThrowsOnBasket,
	FreeThrowsTries,
	FreeThrowsCompleted,
	FoulsPerformed,
	FoulsReceived,
	SeasonsWon,
	TutorialStarted,
	QuickgameStarted,
	LikeFacebook,
	LikeTwitter,
	RateApp
}
