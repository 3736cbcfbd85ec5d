/*
 * Shows one team's logo, name, ratings and up to three trophy icons, and manages a watch-video
 * panel for teams that need videos to unlock. Assigning teamDefinition fills everything at once,
 * reading trophies for the season if one is set and otherwise for gameMode. A click on the panel
 * is forwarded to whatever onWatchVideoClicked delegate the owner sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PanelTeamNode : MonoBehaviour {
    public Image imageLogo;
    public Text labelTeamName;
    public Text labelTeamValueOff;
    public Text labelTeamValueDef;
    public Image imageTrophy1, imageTrophy2, imageTrophy3;
    public Sprite spriteGold, spriteSilver, spriteBronze;
    public RectTransform panelWatchVideo;
    public Action onWatchVideoClicked;
    public Text labelWatchVideosLeft;
    public Button buttonWatchVideo;
    public GameModeDefinition gameMode;
    public SeasonDefinition season;

    TeamDefinition teamDefinition_;
    public TeamDefinition teamDefinition {
        get { return teamDefinition_; }
        set {
            teamDefinition_ = value;
            if (teamDefinition_.logo != null) {
                imageLogo.sprite = teamDefinition_.logo;
            }
            labelTeamValueDef.text = string.Empty + teamDefinition_.defense;
            labelTeamValueOff.text = string.Empty + teamDefinition_.offense;
            labelTeamName.text = teamDefinition_.nameTeam;

            // One exact stored team name is swapped for a different display text.
            if (labelTeamName.text == "香港") labelTeamName.text = "中国香港";

            // Determine trophies
            SeasonManager.Trophy t1 = SeasonManager.Trophy.None, t2 = SeasonManager.Trophy.None, t3 = SeasonManager.Trophy.None;
            // A null season means a quick game, so trophies are looked up by game mode instead.
            if (season != null) {
                GameEngineSingleton<SeasonManager>.Instance.getTrophies(season, teamDefinition_, ref t1, ref t2, ref t3);
            } else {    // Quick game
                GameEngineSingleton<SeasonManager>.Instance.getTrophies(gameMode, teamDefinition_, ref t1, ref t2, ref t3);
            }

            // Trophy values index this array directly, so the enum's numbers must match its
            // positions: 1 bronze, 2 silver, 3 gold.
            Sprite[] sprites = { null, spriteBronze, spriteSilver, spriteGold };

            // A None trophy leaves the image's current sprite untouched rather than clearing it.
            if (t1 != SeasonManager.Trophy.None) {
                imageTrophy1.sprite = sprites[(int)t1];
            }
            if (t2 != SeasonManager.Trophy.None) {
                imageTrophy2.sprite = sprites[(int)t2];
            }
            if (t3 != SeasonManager.Trophy.None) {
                imageTrophy3.sprite = sprites[(int)t3];
            }
        }
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Awake() {
        
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Start() {
    }

    /// <summary>
    /// Raises the watch video clicked event.
    /// </summary>
    public void OnWatchVideoClicked() {
        // With no delegate attached, the click does nothing.
        if (onWatchVideoClicked != null) onWatchVideoClicked();
    }

    /// <summary>
    /// Updates the watch video.
    /// </summary>
    /// <param name="seasonMode">If set to <c>true</c> season mode.</param>
    /// <param name="quickGameMode">If set to <c>true</c> quick game mode.</param>
    public void UpdateWatchVideo(bool seasonMode, bool quickGameMode) {
        // Hidden first so that both early returns leave the panel hidden.
        panelWatchVideo.gameObject.SetActive(false);

        if (teamDefinition_ == null) return;
        if (teamDefinition_.RequiresVideoWatchToUnlock(seasonMode, quickGameMode) == false) return;

        panelWatchVideo.gameObject.SetActive(true);
        int videosToWatch = teamDefinition_.GetVideosToWatchLeft();

        // The label states how many videos remain, for example 3.
        labelWatchVideosLeft.text = "观看 " + videosToWatch + " 个视频" + (videosToWatch == 1 ? string.Empty : string.Empty) + " 来解锁本球队";
    }

    /// <summary>
    /// Hides the trophies.
    /// </summary>
    /// <param name="hide">If set to <c>true</c> hide.</param>
    public void HideTrophies(bool hide) {
        // Only the three trophy images are toggled, and their sprites are kept.
        imageTrophy1.gameObject.SetActive(!hide);
        imageTrophy2.gameObject.SetActive(!hide);
        imageTrophy3.gameObject.SetActive(!hide);
    }
}
