/// <summary>
/// What an in-app product gives.
/// </summary>
public enum RewardType
{
	Coins
}
