using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Trophy row for a season.
/// </summary>
public class PanelTrophies : MonoBehaviour {
    public Image[] imageTrophies;

    /// <summary>
    /// Sets the trophies for season.
    /// </summary>
    /// <param name="seasonDefinition">Season definition.</param>
    public void SetTrophiesForSeason(SeasonDefinition seasonDefinition) {

        foreach (Image imageTrophy in imageTrophies) {
            
        }
    }
}
