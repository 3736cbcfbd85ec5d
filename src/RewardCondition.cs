/*
 * Reward requirement whose current value is read live from storage under the condition type's
 * name, defaulting to 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

[System.Serializable]
public class RewardCondition {
	public RewardConditionType rewardConditionType;
	public bool perGame;
	public int valueRequired;
	[ReadOnly]
	public int valueOnGameStart;
	public int valueCurrent {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(rewardConditionType.ToString(), 0); }
	}
}
