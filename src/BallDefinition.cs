/*
 * Reward item that also carries the texture for a ball.
 */
using UnityEngine;

[System.Serializable]
public class BallDefinition : RewardItem
{
	[Header("Ball data")]
	public Texture ballTexture;
}
