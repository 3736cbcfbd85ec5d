/*
 * Shows one team's logo, name and offense and defense ratings in a list entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelEditTeamNode : MonoBehaviour {
    public Image imageLogo;
    public Text labelTeamName;
    public Text labelTeamValueOff;
    public Text labelTeamValueDef;
    public GameModeDefinition gameMode;
    public SeasonDefinition season;

    TeamDefinition teamDefinition_;
    public TeamDefinition teamDefinition {
        get { return teamDefinition_; }
        // Assigning a team refreshes every label at once. A team without a logo keeps the previous
        // sprite, and the ratings become text by concatenation with an empty string.
        set {
            teamDefinition_ = value;
            if (teamDefinition_.logo != null) {
                imageLogo.sprite = teamDefinition_.logo;
            }
            labelTeamValueDef.text = string.Empty + teamDefinition_.defense;
            labelTeamValueOff.text = string.Empty + teamDefinition_.offense;
            labelTeamName.text = teamDefinition_.nameTeam;
        }
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Awake() {

    }
}
