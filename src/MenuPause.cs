using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game pause menu: the game stands still while it is open; it shows the match statistics
/// and offers resume and the way back to the main menu. After the match it is the statistics
/// screen: no resume button and no pause.
/// </summary>
public class MenuPause : Menu
{
	// One row per statistic and team: score, field goals, three-pointers, dunks, shots, passes,
	// passes caught, steals, fouls, rebounds, blocks and ball possession.
	public Text[] labelStatsTeam1;
	public Text[] labelStatsTeam2;
	public Text labelTeam1;
	public Text labelTeam2;
	public GameObject buttonResume;

	bool dontPause;

	public override void OnMenuShow()
	{
		base.OnMenuShow();
		dontPause = false;
		buttonResume.SetActive(true);
		ShowStatistics();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		if (!dontPause)
		{
			Game.SetPause(true);
		}
	}

	public override void OnMenuClose()
	{
		base.OnMenuClose();
		Game.SetPause(false);
	}

	public void HideResumeButtonAndDontPause()
	{
		dontPause = true;
		buttonResume.SetActive(false);
		Game.SetPause(false);
	}

	public void OnResumeClicked()
	{
		GameObject.Find("Hud").GetComponent<Hud>().OnPauseClicked();
	}

	public void OnMainMenuClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameObject.Find("Game").GetComponent<Game>().RemoveDelegates();
		Game.SetPause(false);
		Application.LoadLevel("Loading");
	}

	void ShowStatistics()
	{
		Game game = GameObject.Find("Game").GetComponent<Game>();
		if (game.stat_score == null)
		{
			return;
		}
		PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
		labelTeam1.text = profile.selectedTeam1.nameShort.Replace('_', ' ');
		labelTeam2.text = profile.selectedTeam2.nameShort.Replace('_', ' ');
		int possession = Mathf.Max(1, game.stat_ball[1] + game.stat_ball[2]);
		for (int team = 1; team <= 2; team++)
		{
			Text[] labels = team == 1 ? labelStatsTeam1 : labelStatsTeam2;
			int[] values = {
				game.stat_score[team], game.stat_fieldgoals[team], game.stat_3points[team], game.stat_dunk[team],
				game.stat_shots[team], game.stat_passes[team], game.stat_passok[team], game.stat_steal[team],
				game.stat_foul[team], game.stat_rebound[team], game.stat_block[team]
			};
			for (int row = 0; row < values.Length && row < labels.Length; row++)
			{
				labels[row].text = values[row].ToString();
			}
			if (labels.Length > values.Length)
			{
				labels[values.Length].text = (game.stat_ball[team] * 100 / possession) + "%";
			}
		}
	}
}
