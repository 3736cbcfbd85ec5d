using UnityEngine;

[System.Serializable]
public class DunkDefinition : RewardItem
{

	/// <summary>
	/// Persisted under name + "Count", defaulting to 0. Definitions sharing a name share one
	/// counter.
	/// </summary>
	public int dunkUsedCount
	{
		get
		{
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt (name+"Count", 0);
		}
		set
		{
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt (name+"Count", value);
		}
	}

	[Header("Dunk data")]
	public int		 	dunkNo;							// The number of the dunk animation that will determine which dunk is played by the game; first dunk is 1, then 2, 3, etc.
	public string 		dunkName;						// The name of the dunk; can be anything, just for easier identification
	public AnimationClip	animationClip;					// The animation clip for the dunk; it should have events for the actual dunk registration and end of dunk animation - deprecated
	public bool 		hangOnBasket;					// If the player should hang on the basket after the dunk - deprecated
	public float 		rotate;							// Rotation angle applied to the player after the dunk; use positive values to rotate forth and negative values to rotate back - deprecated
	public float 		rotateTime;						// How much time should be used to perform the rotation - deprecated
	/// <summary>
	/// For example, 0.8 zooms in by a fifth relative to the standard scale.
	/// </summary>
	public float		timeScale;						// A new zoom scale to apply after the dunk - right now it must be lower that 1 (1 being the standard zoom)
	public bool			isStandard;						// Is standard dunk - deprecated
}
