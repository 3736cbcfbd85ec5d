using UnityEngine;

/// <summary>
/// The editable part of a team as the game data holds it (the PlayerProfile prefab). TeamDefinition
/// shows these values with the player's edits from the team editor laid over them.
/// </summary>
public class TeamDefinitionData : ScriptableObject {
	[SerializeField] protected string nameTeam;
	[SerializeField] protected string nameShort;
	[SerializeField] protected Sprite logo;
	[SerializeField] protected Color colShirt1;
	[SerializeField] protected Color colPants1;
	[SerializeField] protected Color colSocks1;
}
