/*
 * Holds the score label plus the name and logo of both teams.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelKnockoutNode : MonoBehaviour {
    public Text labelScore;
    public Text labelTeamLeft;
    public Text labelTeamRight;
    public Image logoTeamLeft;
    public Image logoTeamRight;
}
