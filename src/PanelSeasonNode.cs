/*
 * Fills a season entry with its logo, its upper-cased name and info, and its gold, silver and
 * bronze trophy counts whenever seasonDefinition is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSeasonNode : MonoBehaviour {
    public Image imageLogo;
    public Text labelSeasonName;
    public Text labelSeasonInfo;
    public Text trophyGold, trophySilver, trophyBronze;
    public Image imageTrophyGold, imageTrophySilver, imageTrophyBronze;

    SeasonDefinition seasonDefinition_;
    public SeasonDefinition seasonDefinition {
        get { return seasonDefinition_; }
        set {
            seasonDefinition_ = value;
            if (seasonDefinition_.spriteLogo != null) {
                // Without a logo the previous sprite stays in place.
                imageLogo.sprite = seasonDefinition_.spriteLogo;
            }
            labelSeasonName.text = seasonDefinition_.seasonName.ToUpper();
            labelSeasonInfo.text = seasonDefinition_.info.ToUpper();

            int gold = 0, silver = 0, bronze = 0;
            // SeasonManager fills these counts through ref parameters that start at zero.
            GameEngineSingleton<SeasonManager>.Instance.getTrophiesCount(seasonDefinition_, ref gold, ref silver, ref bronze);

            // Each trophy icon is first dimmed to alpha 60/255, about 0.24, and turns fully white
            // only when its count is non-zero. With 2 gold and 0 silver, gold is bright and silver
            // stays dim.
            imageTrophyGold.color = new Color(1.0f, 1.0f, 1.0f, 60.0f / 255.0f);
            imageTrophySilver.color = new Color(1.0f, 1.0f, 1.0f, 60.0f / 255.0f);
            imageTrophyBronze.color = new Color(1.0f, 1.0f, 1.0f, 60.0f / 255.0f);

            trophyGold.text = gold.ToString();
            trophySilver.text = silver.ToString();
            trophyBronze.text = bronze.ToString();

            if (gold != 0) imageTrophyGold.color = Color.white;
            if (silver != 0) imageTrophySilver.color = Color.white;
            if (bronze != 0) imageTrophyBronze.color = Color.white;
        }
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    public void Awake() {
    }
}
