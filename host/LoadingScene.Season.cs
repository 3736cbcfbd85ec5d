using UnityEngine;
using UnityEngine.UI;

// The season menu's panels in the Loading scene, added to what BuildSeason sets up (menus, templates, Next and
// Back): the season and team pagers, the season info pages (unlock by video, next match with the Simulate
// buttons, season complete, round table, knockout bracket, options) and the parts of the table row template
// that the menu uses.
public static partial class LoadingScene
{
	static void BuildSeasonPanels()
	{
		MenuGameModeSeason m = season;
		m.menuHeaderText = Label("LabelHeader", m.transform, "");
		m.buttonLabelNext = m.buttonNext.GetComponentInChildren<Text>();
		m.labelTeamOrStatsBig = Label("LabelTeamOrStatsBig", m.transform, "");
		m.labelTeamOrStatsSmall = Label("LabelTeamOrStatsSmall", m.transform, "");
		m.noVideoText = Label("NoVideoText", m.transform, "No video available").gameObject;
		m.noVideoText.SetActive(false);
		m.scrollViewSeasons = SeasonPager("ScrollViewSeasons", m.transform);

		m.panelTeamSelect = Obj("PanelTeamSelect", m.transform).transform;
		m.scrollViewTeams = SeasonPager("ScrollViewTeams", m.panelTeamSelect);

		m.panelSeasonInfo = Obj("PanelSeasonInfo", m.transform).transform;
		m.scrollViewSeasonInfo = SeasonPager("ScrollViewSeasonInfo", m.panelSeasonInfo);
		// The info pages in the order the menu scrolls to: one of unlock / next match / complete, then the
		// table, the bracket and the options.
		Transform pages = m.scrollViewSeasonInfo.content;
		m.panelUnlockByVideo = Obj("PanelUnlockByVideo", pages).transform;
		m.labelWatchVideosLeft = Label("LabelWatchVideosLeft", m.panelUnlockByVideo, "");
		m.panelSeasonUnlockByVideoButton = Btn("ButtonWatchVideo", m.panelUnlockByVideo, "Watch video", m.OnWatchVideoClicked);

		Transform stat = m.pabelSeasonStat = Obj("PanelSeasonStat", pages).transform;
		m.labelSeasonInfoStat = Label("LabelSeasonInfoStat", stat, "");
		m.imageSeasonInfoTeamLeftLogo = Add<Image>("ImageTeamLeftLogo", stat);
		m.labelSeasonInfoTeamLeftName = Label("LabelTeamLeftName", stat, "");
		m.labelSeasonInfoTeamLeftStat = Label("LabelTeamLeftStat", stat, "");
		m.imageSeasonInfoTeamRightLogo = Add<Image>("ImageTeamRightLogo", stat);
		m.labelSeasonInfoTeamRightName = Label("LabelTeamRightName", stat, "");
		m.labelSeasonInfoTeamRightStat = Label("LabelTeamRightStat", stat, "");
		Btn("ButtonSimulateWin", stat, "Simulate win", () => m.Simulate((int)Game.Team.Team1));
		Btn("ButtonSimulateLoss", stat, "Simulate loss", () => m.Simulate((int)Game.Team.Team2));

		Transform complete = m.panelSeasonComplete = Obj("PanelSeasonComplete", pages).transform;
		m.labelSeasonCompleteResult = Label("LabelSeasonCompleteResult", complete, "");
		m.imageSeasonCompleteTrophy = Add<Image>("ImageTrophy", complete);
		m.imageSeasonCompleteTeamLogo = Add<Image>("ImageTeamLogo", complete);
		m.labelSeasonCompleteTeamName = Label("LabelTeamName", complete, "");

		m.pabelRoundTable = Obj("PanelRoundTable", pages).transform;
		Label("LabelTableColumns", m.pabelRoundTable, "Team | G | Pts | W | L | %");
		m.panelRoundTableContent = Obj("RoundTableContent", m.pabelRoundTable).transform;

		// The bracket: nodes "PanelKnockoutNode.<round>.<column>" in seven columns of 4, 2, 1, 1, 1, 2 and 4.
		m.panelKnockOut = Obj("PanelKnockOut", pages).transform;
		int[] columns = { 4, 2, 1, 1, 1, 2, 4 };
		for (int round = 0; round < columns.Length; round++) {
			for (int column = 0; column < columns[round]; column++) {
				PanelKnockoutNode node = Add<PanelKnockoutNode>("PanelKnockoutNode." + round + "." + column, m.panelKnockOut);
				node.gameObject.AddComponent<Image>();
				node.logoTeamLeft = Add<Image>("LogoTeamLeft", node.transform);
				node.labelTeamLeft = Label("LabelTeamLeft", node.transform, "");
				node.labelScore = Label("LabelScore", node.transform, "");
				node.logoTeamRight = Add<Image>("LogoTeamRight", node.transform);
				node.labelTeamRight = Label("LabelTeamRight", node.transform, "");
			}
		}
		m.panelKnockoutNodeFinalLogo = Add<Image>("ImageFinalLogo", m.panelKnockOut);

		m.panelSeasonOptions = Obj("PanelSeasonOptions", pages).transform;
		m.panelSeasonResetButton = Btn("ButtonResetSeason", m.panelSeasonOptions, "Reset season", m.OnResetSeason);

		// Group header rows are made shorter through the row's layout element; the highlight shows only on
		// the rows the menu marks.
		PanelRoundTableEntry row = m.prefabRoundTableEntry;
		row.gameObject.AddComponent<LayoutElement>();
		row.panelHighlight = Add<Image>("PanelHighlight", row.transform);
		Label("LabelHighlight", row.panelHighlight.transform, ">");
		row.panelHighlight.gameObject.SetActive(false);
	}

	// A pager (also the Selectable the menu sets navigation on) with its content.
	static GameEngineSnapScrollView SeasonPager(string name, Transform parent)
	{
		GameEngineSnapScrollView pager = Add<GameEngineSnapScrollView>(name, parent);
		pager.content = Obj("Pages", pager.transform).transform;
		return pager;
	}
}
