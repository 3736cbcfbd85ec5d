/*
 * Drives the season screen of a game mode, which has three views. On show it fills a snap-scroll
 * list of seasons, optionally filtered by the game mode, and scrolls to the last played one. Each
 * page change in that list calls RebuildSeason. That method shows one of three views: a
 * video-unlock panel for locked seasons, a team picker for seasons not yet started, or the info
 * pages (round table, knockout tree, stats, options, completion) for running seasons. The selected
 * season and team live in fields here and are mirrored into PlayerProfile's
 * selectedTeam1/selectedTeam2, which the table and knockout builders read back. VerifySelection
 * gates the Next button after each change.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuGameModeSeason : Menu {
    public Menu menuGameModeSelect;
    MenuManager menuManager;
    public Text menuHeaderText;
    public PanelSeasonNode prefabSeasonNode;
    public PanelTeamNode prefabTeamNode;
    [HideInInspector]
    public SeasonDefinition selectedSeason;
    [HideInInspector]
    public TeamDefinition selectedTeam;
    [HideInInspector]
    public PanelSeasonNode selectedSeasonNode;
    [HideInInspector]
    public PanelTeamNode selectedTeamNode;
    public GameEngineSnapScrollView scrollViewSeasons;
    public GameEngineSnapScrollView scrollViewTeams;
    public GameEngineSnapScrollView scrollViewSeasonInfo;

    public Button buttonNext;
    public Text buttonLabelNext;
    public Text labelTeamOrStatsBig, labelTeamOrStatsSmall;
    public Menu menuGameSettings;
    public Transform panelTeamSelect, panelSeasonInfo, pabelRoundTable, pabelSeasonStat, panelSeasonOptions, panelUnlockByVideo, panelKnockOut, panelSeasonComplete;
    public Text labelSeasonInfoStat;
    public Text labelSeasonInfoTeamLeftStat, labelSeasonInfoTeamRightStat, labelSeasonInfoTeamLeftName, labelSeasonInfoTeamRightName;
    public Image imageSeasonInfoTeamLeftLogo, imageSeasonInfoTeamRightLogo;
    public Text labelSeasonCompleteResult;
    public Image imageSeasonCompleteTrophy, imageSeasonCompleteTeamLogo;
    public Text labelSeasonCompleteTeamName;
    public Sprite spriteTrophyGold, spriteTrophySilver, spriteTrophyBronze, spriteRankUp, spriteRankDown;
    public Text labelWatchVideosLeft;
    public Transform panelRoundTableContent;
    public PanelRoundTableEntry prefabRoundTableEntry;
    public Button panelSeasonUnlockByVideoButton;
    public Button panelSeasonResetButton;
    /// <summary>
    /// Page of the season info scroll view that was last snapped to. OnSeasonInfoSubmit compares it
    /// against panel transforms to decide which button to press.
    /// </summary>
    public Transform selectedSeasonInfoPanel;
    public Image panelKnockoutNodeFinalLogo;
    public Dialog prefabDialog;
    public GameObject noVideoText;

    /// <summary>
    /// Last instance whose Awake ran, kept so other code can reach this menu statically.
    /// </summary>
    static public MenuGameModeSeason instance;

    [DllImport("__Internal")]
    private static extern int _VideoShow();

    public override void Awake() {
        base.Awake();

        instance = this;

        // A GameObject named exactly "MenuManager" must exist when this menu wakes, or
        // GetComponent is called on null.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        // The three scroll views report page changes through these handlers. This is how swiping
        // or stepping through pages drives selection and rebuilding.
        scrollViewSeasons.onPageChange += OnSeasonSelected;
        scrollViewTeams.onPageChange += OnTeamSelected;
        scrollViewSeasonInfo.onPageChange += OnSeasonInfoPanelSelected;
    }

    public override void OnMenuShow() {
        int scrollToPageIndex = 0;

        base.OnMenuShow();

        menuHeaderText.text = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonsMenuTitle.ToUpper();

        // Clears the season nodes left from the previous show before new ones are added, so nodes
        // do not pile up across visits.
        GameEngineMisc.DestroyChildGameObjects(scrollViewSeasons.content, true, true, true);

        List<SeasonDefinition> seasonDefinitions = GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions;

        // Sort seasons by sortNo
        seasonDefinitions.Sort(delegate (SeasonDefinition x, SeasonDefinition y) {
            return (x.sortNo - y.sortNo);
        });

        // Add and attach a season node for each season ...
        int seasonIndex = 0;
        // Seasons rejected by the filter skip the rest of the loop, including the seasonIndex
        // increment. The index therefore counts only added nodes and matches the scroll page
        // number. Example: seasons A, B, C with a filter of A and C, last played C, gives
        // scrollToPageIndex 1.
        foreach (SeasonDefinition season in seasonDefinitions) {
            bool addSeason = false;

            // Check filtering ...
            if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.filterSeasons != null) {
                foreach (SeasonDefinition filterSeason in GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.filterSeasons) {
                    if (filterSeason.seasonName == season.seasonName) {
                        addSeason = true;
                        break;
                    }
                }

                if (!addSeason) {
                    continue;
                }
            }
            else {
                addSeason = true;
            }

            PanelSeasonNode seasonNode;
            GameObject seasonNodeObject;

            seasonNodeObject = GameObject.Instantiate(prefabSeasonNode.gameObject);
            seasonNode = seasonNodeObject.GetComponent<PanelSeasonNode>();
            seasonNode.seasonDefinition = season;
            seasonNode.transform.SetParent(scrollViewSeasons.content, false);
            if (season.seasonName == GameEngineSingleton<PlayerProfile>.Instance.GetLastPlayedSeason(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition)) {
                scrollToPageIndex = seasonIndex;
            }
            seasonIndex++;
        }

        scrollViewSeasons.RebuildContent();
        // Jumping to the last played page fires onPageChange, which runs OnSeasonSelected and
        // RebuildSeason for that season. If it lands on page 0, nothing above is selected beyond
        // what the scroll view reports.
        scrollViewSeasons.ScrollTo(scrollToPageIndex, false);

        // Re-evaluates the Next button with whatever season and team are selected at this point.
        VerifySelection();
    }

    public override void OnMenuOpened() {
        base.OnMenuOpened();

        // Gives input focus to Next only when it can be pressed. Otherwise the focus stays where
        // the base menu put it.
        if (buttonNext.interactable) {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
        }
    }

    /// <summary>
    /// Fills the team picker for the selected season. It is called from RebuildSeason only when the
    /// season is neither locked nor running.
    /// </summary>
    public void BuildTeamNodes() {
        PanelTeamNode teamNode;
        GameObject teamNodeObject;

        GameEngineMisc.DestroyChildGameObjects(scrollViewTeams.content, true, true, true);

        // With no season, the picker is left empty after clearing.
        if (selectedSeason == null) {
            return;
        }

        List<TeamDefinition> teams = selectedSeason.teams;

        // Sort teams by name
        teams.Sort(delegate (TeamDefinition x, TeamDefinition y) {
            return string.Compare(x.nameTeam, y.nameTeam);
        });

        // Add and attach a team node for each team ...
        foreach (TeamDefinition team in teams) {
            teamNodeObject = GameObject.Instantiate(prefabTeamNode.gameObject);
            teamNode = teamNodeObject.GetComponent<PanelTeamNode>();

            teamNode.gameMode = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition;
            teamNode.season = selectedSeason;
            teamNode.teamDefinition = team;
            teamNode.transform.SetParent(scrollViewTeams.content, false);
            // Each node updates its watch-video state itself, using the game mode and season
            // assigned just above. Those assignments must come first.
            teamNode.UpdateWatchVideo(true, false);
            teamNode.onWatchVideoClicked = OnWatchVideoUnlockTeam;
        }

        scrollViewTeams.RebuildContent();
        // Resets to the first team. The resulting page change calls OnTeamSelected, which sets
        // selectedTeam.
        scrollViewTeams.ScrollTo(0, false);
    }

    /// <summary>
    /// Builds the standings rows for the selected season. For EM seasons the rows are grouped in
    /// fours.
    /// </summary>
    public void BuildRoundTable() {
        GameEngineMisc.DestroyChildGameObjects(panelRoundTableContent, true, true, true);

        SeasonManager seasonManager = GameEngineSingleton<SeasonManager>.Instance;
        List<TeamDefinition> sortedTeams;
        int teamHighlight = -1;
        bool isEM = selectedSeason.isEM;
        if (isEM) {
            // EM seasons come back ordered group by group from sortSeasonEM. The loop below relies
            // on that order and inserts a header every four teams.
            sortedTeams = seasonManager.sortSeasonEM(selectedSeason, selectedTeam, ref teamHighlight);
        }
        else {
            sortedTeams = seasonManager.sortSeason(selectedSeason, selectedTeam);
        }

        int round = seasonManager.loadSeasonValue(selectedSeason, SeasonManager.StorageKey.SeasonRound);

        // Up and down arrows appear only once the stored round is past 2. In earlier rounds rank
        // changes are not shown.
        bool hasRankArrows = (round > 2);
        int rank = 1;
        int teamIndex = 0;
        int groupNo = 1;
        foreach (TeamDefinition team in sortedTeams) {
            if (isEM) {
                // Post-increment means a header is added before teams 0, 4, 8 and so on. Example:
                // 8 teams give headers numbered 1 and 2, and rank restarts at 1 after each header.
                if (teamIndex++ % 4 == 0) {
                    PanelRoundTableEntry rowHeader;
                    GameObject rowHeaderObject;
                    rowHeaderObject = GameObject.Instantiate(prefabRoundTableEntry.gameObject);
                    rowHeader = rowHeaderObject.GetComponent<PanelRoundTableEntry>();
                    // The header reuses the row prefab but drops the background sprite, shrinks to
                    // 30 units and blanks every stat column. It carries only the group label text.
                    rowHeader.GetComponent<Image>().sprite = null;
                    rowHeader.GetComponent<LayoutElement>().minHeight = 30;
                    rowHeader.GetComponent<LayoutElement>().preferredHeight = 30;
                    rowHeader.imageLogo.enabled = false;
                    rowHeader.labelTeam.text = "团队" + groupNo++;
                    rowHeader.labelGames.text = string.Empty;
                    rowHeader.labelWin.text = string.Empty;
                    rowHeader.labelLoss.text = string.Empty;
                    rowHeader.labelWinPercent.text = string.Empty;
                    rowHeader.labelPoints.text = string.Empty;                    
                    rowHeader.transform.SetParent(panelRoundTableContent, false);
                    rowHeader.imageRank.enabled = false;
                    rank = 1;
                }
            }

            PanelRoundTableEntry row;
            GameObject rowObject;

            rowObject = GameObject.Instantiate(prefabRoundTableEntry.gameObject);
            row = rowObject.GetComponent<PanelRoundTableEntry>();
            row.imageLogo.sprite = team.logo;
            // Ranks up to 9 get two leading spaces, so single- and double-digit ranks line up in
            // the list.
            row.labelTeam.text = (rank <= 9 ? "  ":string.Empty) + rank + ". " + team.nameTeam;
            rank++;
            row.labelGames.text = "" + team.games;
            row.labelWin.text = "" + team.won;
            row.labelLoss.text = "" + team.lost;
            // Win percent is won/games*100, printed with no decimals. Example: 3 wins in 4 games
            // gives 75. With 0 games it shows 0 instead of dividing by zero.
            row.labelWinPercent.text = string.Empty + string.Format("{0:0.}", (team.games != 0 ? ((((float)team.won) / ((float)team.games)) * 100.0f) : 0.0f));
            row.labelPoints.text = "" + team.points;
            // rankRelative gives the arrow direction: positive shows a green up arrow, negative a
            // red down arrow, and zero shows none.
            if (hasRankArrows && (team.rankRelative > 0)) {
                row.imageRank.enabled = true;
                row.imageRank.sprite = spriteRankUp;
                row.imageRank.color = new Color(0, 1, 0, 1);
            }
            else if (hasRankArrows && (team.rankRelative < 0)) {
                row.imageRank.enabled = true;
                row.imageRank.sprite = spriteRankDown;
                row.imageRank.color = new Color(1, 0, 0, 1);
            }
            else {
                row.imageRank.enabled = false;
                row.imageRank.sprite = null;
            }
            row.transform.SetParent(panelRoundTableContent, false);
            
            // Rows are matched to the player's team by nameTeam, not by reference. selectedTeam1
            // must be non-null here, which BuildSeasonInfo ensures before calling this.
            if (team.nameTeam == GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam) {
                // Highlight selected team ...
                row.panelHighlight.gameObject.SetActive(true);
                row.panelHighlight.GetComponent<Image>().color = new Color(200f / 255f, 200f / 255f, 88f / 255f, 100f / 255f);
            }
            // The opponent is highlighted only outside the knockout phase. If one row matches both
            // teams, the opponent colour set second wins.
            if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 != null) {
                if ((team.nameTeam == GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam) &&
                    !GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, selectedTeam)) {
                    // Highlight opponent team ...
                    row.panelHighlight.gameObject.SetActive(true);
                    row.panelHighlight.GetComponent<Image>().color = new Color(206f / 255f, 88f / 255f, 90 / 255f, 100f / 255f);
                }
            }
        }
    }

    /// <summary>
    /// Fills the knockout bracket nodes placed in the scene. Nodes are found by name, not held as
    /// fields.
    /// </summary>
    public void BuildKnockout() {
        // Outside the knockout phase no stored pairings are loaded. Every node then shows empty
        // and greyed.
        bool gotKOphase = GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1);

        TeamDefinition teamLeft = null, teamRight = null;
        int teamLeftScore = 0, teamRightScore = 0;
        string gameScores = string.Empty;
        SeasonManager seasonManager = GameEngineSingleton<SeasonManager>.Instance;

        // Node counts per bracket column, read left to right: 4, 2, 1, 1, 1, 2, 4, which is 15
        // lookups in total. Each node must be named "PanelKnockoutNode.<round>.<column>".
        int[] RoundsColumns = new int[7] { 4, 2, 1, 1, 1, 2, 4 };
        for (int round = 0; round < 7; round++) {
            int columns = RoundsColumns[round];

            for (int column = 0; column < columns; column++) {
                GameObject node;

                node = GameObject.Find("PanelKnockoutNode." + round + "." + column);
                // Columns with no matching scene object are skipped, so a layout may leave out any
                // node.
                if (node == null) {
                    continue;
                }

                PanelKnockoutNode panelNode = node.GetComponent<PanelKnockoutNode>();

                // Both teams are cleared for every node, so a node whose pairing is not loaded
                // never shows the previous node's teams.
                teamRight = null;
                teamLeft = null;
                if (gotKOphase) {
                    seasonManager.loadSeasonKO(selectedSeason, round, column, ref teamLeft, ref teamRight, ref teamLeftScore, ref teamRightScore);
                    gameScores = seasonManager.loadSeasonKOscores(selectedSeason, round, column);
                }

                panelNode.logoTeamLeft.enabled = false;
                panelNode.labelTeamLeft.enabled = false;
                panelNode.logoTeamRight.enabled = false;
                panelNode.labelTeamRight.enabled = false;
                if (teamLeft != null) {
                    panelNode.logoTeamLeft.enabled = true;
                    panelNode.labelTeamLeft.enabled = true;
                    panelNode.logoTeamLeft.sprite = teamLeft.logo;
                    panelNode.labelTeamLeft.text = teamLeft.nameShort;
                }
                if (teamRight != null) {
                    panelNode.logoTeamRight.enabled = true;
                    panelNode.labelTeamRight.enabled = true;
                    panelNode.logoTeamRight.sprite = teamRight.logo;
                    panelNode.labelTeamRight.text = teamRight.nameShort;
                }
                bool isEliminated = false;
                // Score text cases: no teams gives a blank, greyed node; both scores 0 gives the
                // placeholder text; a best-of-1 series gives the stored per-game score string;
                // anything else gives the series tally, e.g. "2 : 1".
                if (teamLeft == null && teamRight == null) {
                    panelNode.labelScore.text = string.Empty;
                    isEliminated = true;
                }
                else if ((teamLeftScore == 0) && (teamRightScore== 0)) {
                    panelNode.labelScore.text = "拭目以待...";
                }
                else if (selectedSeason.KoBestof == 1) {
                    panelNode.labelScore.text = string.Empty + gameScores;
                }
                else {
                    panelNode.labelScore.text = string.Empty + teamLeftScore + " : " + teamRightScore;
                }

                // The node holding the player's team is tinted yellow and takes precedence over
                // the grey for empty nodes. Teams are compared by reference here.
                if ((teamLeft == selectedTeam) || (teamRight == selectedTeam)) {
                    panelNode.GetComponent<Image>().color = new Color(1f, 1f, 160f / 255f, 1f);
                }
                else if (isEliminated) {
                    panelNode.GetComponent<Image>().color = new Color(160f / 255f, 160f / 255f, 160f / 255f, 200f / 255f);
                }
                else {
                    panelNode.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
                }
            }
        }

        // The final logo image is optional in the layout and is filled with the season's logo when
        // present.
        if (panelKnockoutNodeFinalLogo != null) {
            panelKnockoutNodeFinalLogo.sprite = selectedSeason.spriteLogo;
        }
    }

    /// <summary>
    /// Loads the running season's state into the profile, then builds the table and bracket and
    /// fills the next-match panels. RebuildSeason calls it for running seasons.
    /// </summary>
    public void BuildSeasonInfo() {
        bool homeMatch = true;
        // Restores the team the player chose for this season in this game mode, via its unique id.
        // This replaces whatever team page was last selected.
        selectedTeam = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<PlayerProfile>.Instance.GetSeasonTeam(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition));
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = selectedTeam;
        // getOpponent also writes homeMatch through ref. A null result means the player's team has
        // no scheduled match at this point.
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = GameEngineSingleton<SeasonManager>.Instance.getOpponent(selectedSeason, selectedTeam, ref homeMatch);
        if (!GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason) && GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 == null) {
            // Auto simulate results until we come to our first game ...
            GameEngineSingleton<SeasonManager>.Instance.simuRound(selectedSeason, selectedTeam, null, Game.Team.NotSet, 0, 0);
            GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = GameEngineSingleton<SeasonManager>.Instance.getOpponent(selectedSeason, selectedTeam, ref homeMatch);
        }
        GameEngineSingleton<PlayerProfile>.Instance.homeMatch = homeMatch;

        // These must run after selectedTeam1 and selectedTeam2 are set above, because both read
        // them from the profile.
        BuildRoundTable(); 
        BuildKnockout();
        // Once the season is finished, or while no opponent was found, there is no next match, so
        // the left and right team panels are not filled.
        if (!GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason) && GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 != null) {
            imageSeasonInfoTeamLeftLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
            imageSeasonInfoTeamRightLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
            labelSeasonInfoTeamLeftName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam;
            labelSeasonInfoTeamRightName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam;

            // In the knockout phase only the phase label is shown and the per-team rank lines are
            // hidden.
            if (GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1)) {
                labelSeasonInfoStat.text = "淘汰赛阶段";
                labelSeasonInfoTeamLeftStat.gameObject.SetActive(false);
                labelSeasonInfoTeamRightStat.gameObject.SetActive(false);
            }
            else {
                // Shows the stored current round over the season's total rounds, then each team's
                // current rank and stored points.
                labelSeasonInfoStat.text = "回合 " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonValue(selectedSeason, SeasonManager.StorageKey.SeasonRound) + " / " + selectedSeason.rounds;
                labelSeasonInfoTeamLeftStat.text = "名次 " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, SeasonManager.StorageKey.SeasonRankCurrent)
                    + " , " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, SeasonManager.StorageKey.SeasonPoints) + " 获胜";
                labelSeasonInfoTeamRightStat.text = "名次 " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, SeasonManager.StorageKey.SeasonRankCurrent)
                    + " , " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, SeasonManager.StorageKey.SeasonPoints) + " 获胜";
                labelSeasonInfoTeamLeftStat.gameObject.SetActive(true);
                labelSeasonInfoTeamRightStat.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Page-change handler of the team scroll view. Re-checks the Next button for the newly shown
    /// team.
    /// </summary>
    public void OnTeamSelected(int index, Transform selectedPage) {        
        selectedTeamNode = selectedPage.GetComponent<PanelTeamNode>();
        selectedTeam = selectedPage.GetComponent<PanelTeamNode>().teamDefinition;
        VerifySelection();
    }

    /// <summary>
    /// Page-change handler of the season scroll view. Every season page switch fully rebuilds the
    /// right-hand side.
    /// </summary>
    public void OnSeasonSelected(int index, Transform selectedPage) {
        selectedSeasonNode = selectedPage.GetComponent<PanelSeasonNode>();
        selectedSeason = selectedPage.GetComponent<PanelSeasonNode>().seasonDefinition;
        RebuildSeason();
    }

    /// <summary>
    /// Chooses and fills one of three views for selectedSeason: video unlock, running season info,
    /// or team picker. It then re-evaluates Next.
    /// </summary>
    public void RebuildSeason() {
        // Navigation is a struct, so it is copied, changed and assigned back. By default, moving
        // right from the season list and down from Next goes to the season info view. The
        // team-picker branch below points both at the team list instead.
        Navigation navigation = scrollViewSeasons.GetComponent<Selectable>().navigation;
        navigation.selectOnRight = scrollViewSeasonInfo.GetComponent<Selectable>();
        scrollViewSeasons.GetComponent<Selectable>().navigation = navigation;
        navigation = buttonNext.GetComponent<Selectable>().navigation;
        navigation.selectOnDown = scrollViewSeasonInfo.GetComponent<Selectable>();
        buttonNext.GetComponent<Selectable>().navigation = navigation;

        // Locked seasons show only the unlock-by-video page and hide every other info panel.
        if (selectedSeason.RequiresVideoWatchToUnlock()) {
            panelSeasonInfo.gameObject.SetActive(true);
            panelTeamSelect.gameObject.SetActive(false);
            panelUnlockByVideo.gameObject.SetActive(true);
            pabelSeasonStat.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(false);
            panelKnockOut.gameObject.SetActive(false);
            panelSeasonComplete.gameObject.SetActive(false);
            panelSeasonOptions.gameObject.SetActive(false);
            buttonLabelNext.text = "继续";
            labelTeamOrStatsBig.text = "视频";
            labelTeamOrStatsSmall.text = "观看";

            // The label shows how many more videos this season needs before it unlocks.
            int left = selectedSeason.GetVideosToWatchLeft();
            labelWatchVideosLeft.text = "观看 " + left + " 场视频" + ((left == 1) ? string.Empty : string.Empty) + " 来解锁本赛季";

            scrollViewSeasonInfo.RebuildContent();
            scrollViewSeasonInfo.ScrollTo(0, false);
        }
        else if (GameEngineSingleton<PlayerProfile>.Instance.IsSeasonRunning(selectedSeason)) {
            panelSeasonInfo.gameObject.SetActive(true);
            panelTeamSelect.gameObject.SetActive(false);
            panelUnlockByVideo.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(GameEngineSingleton<SeasonManager>.Instance.hasSeasonGotRoundRobin(selectedSeason));
            panelKnockOut.gameObject.SetActive(GameEngineSingleton<SeasonManager>.Instance.hasSeasonGotKOphase(selectedSeason));
            panelSeasonOptions.gameObject.SetActive(true);

            // Must run before the finished check below, because it sets
            // selectedTeam1/selectedTeam2 and selectedTeam, which the completion panel and
            // VerifySelection use.
            BuildSeasonInfo();

            if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason)) {
                panelSeasonComplete.gameObject.SetActive(true);
                pabelSeasonStat.gameObject.SetActive(false);
                buttonLabelNext.text = "完成";

                string ranking = string.Empty; 
                // GetSeasonResult returns the final place and writes the ranking text through ref.
                // Places 1, 2 and 3 map to gold, silver and bronze; any other place hides the
                // trophy.
                int trophy = GameEngineSingleton<SeasonManager>.Instance.GetSeasonResult(selectedSeason, ref ranking);

                labelSeasonCompleteResult.text = ranking;
                // Hands the season definition back to its list node so the node can refresh with
                // the finished state.
                if (selectedSeasonNode != null) {
                    selectedSeasonNode.seasonDefinition = selectedSeason;
                }

                if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 != null) {
                    imageSeasonCompleteTeamLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
                    labelSeasonCompleteTeamName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam;
                }

                if (trophy >= 1 && trophy <= 3) {
                    imageSeasonCompleteTrophy.gameObject.SetActive(true);

                    switch (trophy) {
                        case 1:
                            imageSeasonCompleteTrophy.sprite = spriteTrophyGold;
                            break;
                        case 2:
                            imageSeasonCompleteTrophy.sprite = spriteTrophySilver;
                            break;
                        case 3:
                            imageSeasonCompleteTrophy.sprite = spriteTrophyBronze;
                            break;
                    }
                }
                else {
                    imageSeasonCompleteTrophy.gameObject.SetActive(false);
                }

                scrollViewSeasonInfo.RebuildContent();
                scrollViewSeasonInfo.ScrollTo(0, false);
            }
            else {
                scrollViewSeasonInfo.RebuildContent();
                // Opens on the page suited to the stage: page 2 in the knockout phase when the
                // season has rounds, otherwise page 1. Example: a knockout-only season with rounds
                // 0 opens on page 1.
                if (GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1)) {
                    if (selectedSeason.rounds > 0) {
                        scrollViewSeasonInfo.ScrollTo(2, false);
                    }
                    else {
                        scrollViewSeasonInfo.ScrollTo(1, false);
                    }
                }
                else {
                    scrollViewSeasonInfo.ScrollTo(1, false);
                }
                panelSeasonComplete.gameObject.SetActive(false);
                buttonLabelNext.text = "继续";
                pabelSeasonStat.gameObject.SetActive(true);
            }

            labelTeamOrStatsBig.text = "活跃赛季";
            labelTeamOrStatsSmall.text = string.Empty;
        }
        else {
            // A season not yet started offers team selection, and Next starts the season.
            buttonLabelNext.text = "开始赛季";

            navigation = scrollViewSeasons.GetComponent<Selectable>().navigation;
            navigation.selectOnRight = scrollViewTeams.GetComponent<Selectable>();
            scrollViewSeasons.GetComponent<Selectable>().navigation = navigation;
            navigation = buttonNext.GetComponent<Selectable>().navigation;
            navigation.selectOnDown = scrollViewTeams.GetComponent<Selectable>();
            buttonNext.GetComponent<Selectable>().navigation = navigation;

            panelSeasonInfo.gameObject.SetActive(false);
            panelTeamSelect.gameObject.SetActive(true);
            panelUnlockByVideo.gameObject.SetActive(false);
            pabelSeasonStat.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(false);
            panelKnockOut.gameObject.SetActive(false);
            panelSeasonOptions.gameObject.SetActive(false);
            panelSeasonComplete.gameObject.SetActive(false);
            labelTeamOrStatsBig.text = "球队";
            labelTeamOrStatsSmall.text = "选择";
            // Building the team nodes scrolls to team 0, which sets selectedTeam through
            // OnTeamSelected before VerifySelection runs.
            BuildTeamNodes();
        }
        VerifySelection();
    }

    /// <summary>
    /// Next is enabled only with both a season and a team selected, the season unlocked and not
    /// finished, and the team not waiting on a video unlock.
    /// </summary>
    void VerifySelection() {
        if (selectedTeam == null || selectedSeason == null || selectedSeason.IsLocked() || selectedTeam.RequiresVideoWatchToUnlock(true, false)) {
            buttonNext.interactable = false;
        }
        else if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason)) {
            buttonNext.interactable = false;
        }
        else {
            buttonNext.interactable = true;
        }
    }

    /// <summary>
    /// With a season not yet started, the first press starts it and switches to the info view. With
    /// a season already running, the press goes on to game settings for the next match.
    /// </summary>
    public void OnNextClicked() {
        // Player have finished season ...
        if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason)) {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Read before SetSeasonRunning, since afterwards the season would always count as running.
        bool seasonAlreadyStarted = GameEngineSingleton<PlayerProfile>.Instance.IsSeasonRunning(selectedSeason);
        GameEngineSingleton<PlayerProfile>.Instance.SetSeasonRunning(selectedSeason, true);        
        GameEngineSingleton<PlayerProfile>.Instance.SetLastPlayedSeason(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition);        
        GameEngineSingleton<PlayerProfile>.Instance.SetSeasonTeam(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition, selectedTeam);

        if (!seasonAlreadyStarted) {
            // Now that the season is marked running, rebuilding switches this menu to the info
            // view instead of the team picker.
            RebuildSeason();
            SaveSelection();

            scrollViewSeasonInfo.RebuildContent();
            scrollViewSeasonInfo.ScrollTo(0, true);
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else {
            GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = selectedTeam;
            GameEngineSingleton<PlayerProfile>.Instance.demo = false;
            // The menu's GameObject name is stored so the game can come back to this menu after
            // the match.
            GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = name;
            GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition = selectedSeason;
            SaveSelection();
            menuManager.ShowMenu(menuGameSettings);
        }
    }

    public void OnBackClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(menuGameModeSelect);
    }

    public void OnBackClicked_X() {
        SaveSelection();
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(menuGameModeSelect);
    }

    public void OnOptionsClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    public void SaveSelection() {
    }

    public void OnResetSeason() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Asks for confirmation first. Only the right button, which gets the initial focus, resets
        // the season.
        Dialog dialog = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();

        dialog.labelHeader.text = "赛季重置";
        dialog.labelButtonLeft.text = "取消";
        dialog.labelButtonRight.text = "重置";
        dialog.labelTitle.text = "请确认你想要重置该赛季！";
        dialog.labelText.text = string.Empty;
        dialog.onRightButton = OnResetSeasonConfirm;
        dialog.onLeftButton = OnResetSeasonCancel;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        menuManager.PushMenu(dialog);
    }

    public void OnResetSeasonConfirm() {
        GameEngineSingleton<PlayerProfile>.Instance.ResetSeason(selectedSeason);
        // The reset is saved to storage before the view is rebuilt from the reset state.
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
        RebuildSeason();
        // Focus goes to the season info view if it is still shown, otherwise to the team picker
        // that RebuildSeason showed.
        if (scrollViewSeasonInfo.gameObject.active) {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewTeams.gameObject;
        }
    }

    public void OnResetSeasonCancel() {
    }

    /// <summary>
    /// Called after a season unlock video. It restarts the music stopped in OnWatchVideoClicked,
    /// counts the video and rebuilds, which switches views once enough videos are watched.
    /// </summary>
    public void OnRewardedInterstitialComplete() {
        GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();

        if (selectedSeason == null) {
            return;
        }

        selectedSeason.IncWatchedVideos();
        RebuildSeason();
        if (scrollViewSeasonInfo.gameObject.active) {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewTeams.gameObject;
        }
    }

    /// <summary>
    /// Counts a watched video for the selected team and refreshes only the first node whose
    /// nameShort matches. It then re-checks Next, which may now be enabled.
    /// </summary>
    public void OnRewardedInterstitialCompleteUnlockTeam() {
        if (selectedSeason == null) {
            return;
        }

        if (selectedTeam == null) {
            return;
        }

        selectedTeam.IncWatchedVideos();
        foreach (Transform node in scrollViewTeams.content) {
            if (node.GetComponent<PanelTeamNode>().teamDefinition.nameShort == selectedTeam.nameShort) {
                node.GetComponent<PanelTeamNode>().UpdateWatchVideo(false, true);
                break;
            }
        }
        VerifySelection();
    }

    /// <summary>
    /// Callback given to every team node at creation. It only plays the click sound.
    /// </summary>
    public void OnWatchVideoUnlockTeam() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    /// <summary>
    /// videoType is set before the ad is shown, so the video result can be told apart from the
    /// team-unlock one.
    /// </summary>
    public void OnWatchVideoClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        AndroidInteraction.videoType = "video_season";
        GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
        AndroidInteraction.Instance.ShowVideolAd();
    }

    /// <summary>
    /// Shown when no video is available. It restarts the music and hides the notice after 1.5
    /// seconds. Invoke finds the hide method by its string name, so renaming it breaks the hide.
    /// </summary>
    public void NoVideoSeason_show(string s) {
        GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        noVideoText.SetActive(true);
        Invoke("NoVideoSeason_hide", 1.5f);
    }

    public void NoVideoSeason_hide() {
        noVideoText.SetActive(false);
    }

    /// <summary>
    /// index is cast to Game.Team as the winner. The winner gets 10 and the other side 0. Example:
    /// index 1 gives 10:0 and index 2 gives 0:10. Any other index gives 0:0.
    /// </summary>
    public void Simulate(int index) {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<SeasonManager>.Instance.simuRound(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, (Game.Team)index
            , (index == 1) ? 10 : 0
            , (index == 2) ? 10 : 0
            );
        RebuildSeason();
        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
    }

    /// <summary>
    /// Page-change handler of the season info scroll view, kept for OnSeasonInfoSubmit.
    /// </summary>
    public void OnSeasonInfoPanelSelected(int index, Transform selectedPage) {
        selectedSeasonInfoPanel = selectedPage;
    }

    /// <summary>
    /// Forwards a submit on the info view to the button of the current page. Only the
    /// unlock-by-video and options pages react.
    /// </summary>
    public void OnSeasonInfoSubmit() {
        if (selectedSeasonInfoPanel == panelUnlockByVideo.transform) {
            ExecuteEvents.Execute(panelSeasonUnlockByVideoButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
        else if (selectedSeasonInfoPanel == panelSeasonOptions.transform) {
            ExecuteEvents.Execute(panelSeasonResetButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }

    /// <summary>
    /// A submit on the team picker triggers the node's watch-video button only when that team is
    /// still locked. Unlocked teams are ignored here.
    /// </summary>
    public void OnTeamSelectSubmit() {
        if (selectedTeam == null || selectedTeamNode == null) {
            return;
        }

        if (selectedTeam.RequiresVideoWatchToUnlock(true, false)) {
            ExecuteEvents.Execute(selectedTeamNode.buttonWatchVideo.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }
}
