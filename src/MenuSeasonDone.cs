using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the last match of a season finished in the top three: the season, the team and the
/// trophy of its rank. Its button goes on to the match statistics (hud.HideSeasonDoneMenu).
/// </summary>
public class MenuSeasonDone : Menu
{
	public Hud hud;

	public Text labelSeason;
	public Text labelTeam;
	public Text labelRank;
	public Image imageTrophy;
	// Trophies of rank 1, 2 and 3.
	public Sprite[] spriteTrophies;

	public override void OnMenuShow()
	{
		base.OnMenuShow();
		PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
		SeasonDefinition season = profile.selectedGameModeDefinition.seasonDefinition;
		int rank = GameEngineSingleton<SeasonManager>.Instance.getSeasonLastFinishingRank(season);
		labelSeason.text = season.seasonName;
		labelTeam.text = profile.selectedTeam1.nameTeam;
		labelRank.text = rank == 1 ? "冠军" : rank == 2 ? "亚军" : "季军";
		if (rank >= 1 && rank <= spriteTrophies.Length)
		{
			imageTrophy.sprite = spriteTrophies[rank - 1];
		}
	}

	public void OnContinueClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		hud.HideSeasonDoneMenu();
	}
}
