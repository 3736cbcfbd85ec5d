using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the seasons: league rounds of round-robin pairings (in groups of four for an isEM season),
/// then a knockout of best-of series, plus the trophies won. A season's state is kept in storage
/// under "Season.&lt;seasonName&gt;" so it survives a restart; the player's own match result comes
/// from simuRound and every other match is simulated from the teams' offense and defense.
/// </summary>
public class SeasonManager : GameEngineSingleton<SeasonManager> {
	public enum StorageKey {
		GameModeFingerShownNew,
		SeasonRound,
		SeasonRankCurrent,
		SeasonRankLast,
		SeasonPoints,
		SeasonGames,
		SeasonWon,
		SeasonLost,
	}

	// The numbers are the sprite indexes of PanelTeamNode: 1 bronze, 2 silver, 3 gold.
	public enum Trophy {
		None = 0,
		Player = 1,
		Finalist = 2,
		Winner = 3,
	}

	// The bracket holds at most 16 teams (seven columns of 4, 2, 1, 1, 1, 2 and 4 matches).
	const int kMaxKnockoutTeams = 16;

	GameEnginePropertyList Storage {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	// State of a season; null when it was never started (unless create is set).
	GameEnginePropertyList State(SeasonDefinition season, bool create) {
		string key = "Season." + season.seasonName;
		GameEnginePropertyList state = Storage.getPropertyList(key);
		if (state == null && create) {
			state = new GameEnginePropertyList();
			Storage.setPropertyList(key, state);
		}
		return state;
	}

	bool IsStarted(GameEnginePropertyList state) {
		return state != null && state.getInt("Team", -1) >= 0;
	}

	static string TeamKey(StorageKey key, TeamDefinition team) {
		return key.ToString() + "." + team.no;
	}

	// ---- values read by the menus ----

	public int loadValue(StorageKey key) {
		return Storage.getInt(key.ToString(), 0);
	}

	public int loadSeasonValue(SeasonDefinition season, StorageKey key) {
		GameEnginePropertyList state = State(season, false);
		int defaultValue = (key == StorageKey.SeasonRound) ? 1 : 0;
		return state == null ? defaultValue : state.getInt(key.ToString(), defaultValue);
	}

	public int loadSeasonTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey key) {
		GameEnginePropertyList state = State(season, false);
		return state == null ? 0 : state.getInt(TeamKey(key, team), 0);
	}

	public bool hasSeasonGotRoundRobin(SeasonDefinition season) {
		return season.rounds > 0;
	}

	public bool hasSeasonGotKOphase(SeasonDefinition season) {
		return season.KoBestof > 0;
	}

	public bool isKOPhase(SeasonDefinition season, TeamDefinition team) {
		GameEnginePropertyList state = State(season, false);
		return IsStarted(state) && state.getInt("KOStage", -1) >= 0;
	}

	public bool qualifiedForKOphase(SeasonDefinition season) {
		GameEnginePropertyList state = State(season, false);
		if (!isKOPhase(season, null)) {
			return false;
		}
		int player = state.getInt("Team", -1);
		int matches = state.getInt("KOSize", 0) / 2;
		for (int match = 0; match < matches; match++) {
			if (state.getInt(KOKey(0, match, "Left"), -1) == player || state.getInt(KOKey(0, match, "Right"), -1) == player) {
				return true;
			}
		}
		return false;
	}

	public bool isSeasonFinished(SeasonDefinition season) {
		GameEnginePropertyList state = State(season, false);
		return state != null && state.getBool("Finished", false);
	}

	public int GetSeasonResult(SeasonDefinition season, ref string ranking) {
		int place = getSeasonLastFinishingRank(season);
		switch (place) {
			case 0:
				ranking = string.Empty;
				break;
			case 1:
				ranking = "冠军";
				break;
			case 2:
				ranking = "亚军";
				break;
			case 3:
				ranking = "季军";
				break;
			default:
				ranking = "第 " + place + " 名";
				break;
		}
		return place;
	}

	public int getSeasonLastFinishingRank(SeasonDefinition season) {
		GameEnginePropertyList state = State(season, false);
		return state == null ? 0 : state.getInt("Place", 0);
	}

	// ---- starting a season ----

	// The first call with the player's team fixes the teams' order (by number) and starts the season.
	GameEnginePropertyList Begin(SeasonDefinition season, TeamDefinition team) {
		GameEnginePropertyList state = State(season, true);
		if (IsStarted(state)) {
			return state;
		}
		List<TeamDefinition> seeds = Seeds(season, null);
		string[] numbers = new string[seeds.Count];
		for (int i = 0; i < seeds.Count; i++) {
			numbers[i] = seeds[i].no.ToString();
		}
		state.setString("Teams", string.Join(",", numbers));
		state.setInt("Team", team.no);
		state.setInt(StorageKey.SeasonRound.ToString(), 1);
		state.setInt("KOStage", -1);
		UpdateRanks(season, state);
		if (season.rounds <= 0) {
			LeagueDone(season, state);
		}
		return state;
	}

	// The season's teams in the order fixed at its start (by number before that).
	List<TeamDefinition> Seeds(SeasonDefinition season, GameEnginePropertyList state) {
		List<TeamDefinition> seeds = new List<TeamDefinition>();
		string numbers = (state == null) ? null : state.getString("Teams", null);
		if (string.IsNullOrEmpty(numbers)) {
			seeds.AddRange(season.teams);
			seeds.Sort(delegate (TeamDefinition x, TeamDefinition y) { return x.no - y.no; });
			return seeds;
		}
		foreach (string number in numbers.Split(',')) {
			seeds.Add(TeamByNo(season, int.Parse(number)));
		}
		return seeds;
	}

	TeamDefinition TeamByNo(SeasonDefinition season, int no) {
		foreach (TeamDefinition team in season.teams) {
			if (team.no == no) {
				return team;
			}
		}
		return null;
	}

	// One group of all teams, or groups of four in seed order for an isEM season.
	List<List<TeamDefinition>> Groups(SeasonDefinition season, List<TeamDefinition> seeds) {
		List<List<TeamDefinition>> groups = new List<List<TeamDefinition>>();
		if (!season.isEM) {
			groups.Add(seeds);
			return groups;
		}
		for (int i = 0; i < seeds.Count; i += 4) {
			groups.Add(seeds.GetRange(i, Math.Min(4, seeds.Count - i)));
		}
		return groups;
	}

	// ---- league ----

	// Pairs (home, away) of a league round (0-based) by the circle method: the first team stays,
	// the others turn one place a round. With an odd number one team sits the round out. After
	// every team met every other once, the pairings repeat with home and away swapped.
	List<TeamDefinition[]> Fixtures(SeasonDefinition season, List<TeamDefinition> seeds, int round) {
		List<TeamDefinition[]> fixtures = new List<TeamDefinition[]>();
		foreach (List<TeamDefinition> group in Groups(season, seeds)) {
			List<TeamDefinition> ring = new List<TeamDefinition>(group);
			if (ring.Count % 2 == 1) {
				ring.Add(null);
			}
			int n = ring.Count;
			if (n < 2) {
				continue;
			}
			int r = round % (n - 1);
			bool swap = (round / (n - 1)) % 2 == 1;
			List<TeamDefinition> order = new List<TeamDefinition>();
			order.Add(ring[0]);
			for (int i = 0; i < n - 1; i++) {
				order.Add(ring[1 + (i + r) % (n - 1)]);
			}
			for (int i = 0; i < n / 2; i++) {
				TeamDefinition home = order[i], away = order[n - 1 - i];
				// The fixed team changes sides every round.
				if ((i == 0 && r % 2 == 1) != swap) {
					home = order[n - 1 - i];
					away = order[i];
				}
				if (home != null && away != null) {
					fixtures.Add(new TeamDefinition[] { home, away });
				}
			}
		}
		return fixtures;
	}

	void Record(GameEnginePropertyList state, TeamDefinition a, TeamDefinition b, int scoreA, int scoreB) {
		Add(state, TeamKey(StorageKey.SeasonGames, a), 1);
		Add(state, TeamKey(StorageKey.SeasonGames, b), 1);
		if (scoreA == scoreB) {
			return;
		}
		TeamDefinition winner = scoreA > scoreB ? a : b;
		TeamDefinition loser = scoreA > scoreB ? b : a;
		Add(state, TeamKey(StorageKey.SeasonWon, winner), 1);
		Add(state, TeamKey(StorageKey.SeasonPoints, winner), 1);
		Add(state, TeamKey(StorageKey.SeasonLost, loser), 1);
	}

	static void Add(GameEnginePropertyList state, string key, int delta) {
		state.setInt(key, state.getInt(key, 0) + delta);
	}

	// Teams of one table, best first: most points, then fewest losses, then seed order.
	List<TeamDefinition> Sorted(GameEnginePropertyList state, List<TeamDefinition> teams, List<TeamDefinition> seeds) {
		List<TeamDefinition> sorted = new List<TeamDefinition>(teams);
		sorted.Sort(delegate (TeamDefinition x, TeamDefinition y) {
			int pointsX = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonPoints, x), 0);
			int pointsY = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonPoints, y), 0);
			if (pointsX != pointsY) {
				return pointsY - pointsX;
			}
			int lostX = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonLost, x), 0);
			int lostY = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonLost, y), 0);
			if (lostX != lostY) {
				return lostX - lostY;
			}
			return seeds.IndexOf(x) - seeds.IndexOf(y);
		});
		return sorted;
	}

	// The last rank is kept for the movement arrows, the current one is the place in its table.
	void UpdateRanks(SeasonDefinition season, GameEnginePropertyList state) {
		List<TeamDefinition> seeds = Seeds(season, state);
		foreach (List<TeamDefinition> group in Groups(season, seeds)) {
			List<TeamDefinition> sorted = Sorted(state, group, seeds);
			for (int i = 0; i < sorted.Count; i++) {
				state.setInt(TeamKey(StorageKey.SeasonRankLast, sorted[i]), state.getInt(TeamKey(StorageKey.SeasonRankCurrent, sorted[i]), i + 1));
				state.setInt(TeamKey(StorageKey.SeasonRankCurrent, sorted[i]), i + 1);
			}
		}
	}

	public List<TeamDefinition> sortSeason(SeasonDefinition season, TeamDefinition team) {
		GameEnginePropertyList state = State(season, false);
		List<TeamDefinition> seeds = Seeds(season, state);
		List<TeamDefinition> sorted = Sorted(state, seeds, seeds);
		FillTable(state, sorted);
		return sorted;
	}

	public List<TeamDefinition> sortSeasonEM(SeasonDefinition season, TeamDefinition team, ref int teamHighlight) {
		GameEnginePropertyList state = State(season, false);
		List<TeamDefinition> seeds = Seeds(season, state);
		List<TeamDefinition> sorted = new List<TeamDefinition>();
		foreach (List<TeamDefinition> group in Groups(season, seeds)) {
			sorted.AddRange(Sorted(state, group, seeds));
		}
		FillTable(state, sorted);
		teamHighlight = sorted.IndexOf(team);
		return sorted;
	}

	void FillTable(GameEnginePropertyList state, List<TeamDefinition> teams) {
		foreach (TeamDefinition team in teams) {
			team.games = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonGames, team), 0);
			team.won = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonWon, team), 0);
			team.lost = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonLost, team), 0);
			team.points = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonPoints, team), 0);
			team.rankRelative = state == null ? 0 : state.getInt(TeamKey(StorageKey.SeasonRankLast, team), 0) - state.getInt(TeamKey(StorageKey.SeasonRankCurrent, team), 0);
		}
	}

	void PlayLeagueRound(SeasonDefinition season, GameEnginePropertyList state, TeamDefinition player, bool playerPlays, Game.Team won, int score1, int score2) {
		int round = state.getInt(StorageKey.SeasonRound.ToString(), 1);
		foreach (TeamDefinition[] fixture in Fixtures(season, Seeds(season, state), round - 1)) {
			TeamDefinition home = fixture[0], away = fixture[1];
			if (playerPlays && (home == player || away == player)) {
				Record(state, player, (home == player) ? away : home, score1, score2);
			}
			else {
				int scoreHome, scoreAway;
				SimulateGame(home, away, out scoreHome, out scoreAway);
				Record(state, home, away, scoreHome, scoreAway);
			}
		}
		UpdateRanks(season, state);
		state.setInt(StorageKey.SeasonRound.ToString(), round + 1);
		if (round + 1 > season.rounds) {
			LeagueDone(season, state);
		}
	}

	void LeagueDone(SeasonDefinition season, GameEnginePropertyList state) {
		if (season.KoBestof > 0) {
			FormKnockout(season, state);
		}
	}

	// ---- knockout ----

	static string KOKey(int stage, int match, string value) {
		return "KO." + stage + "." + match + "." + value;
	}

	// The top of the table goes through: the largest power of two below the number of teams (all
	// of them in a season without league), or for an isEM season the first two of each group with
	// the group winners seeded first; the bracket holds 16 at most.
	void FormKnockout(SeasonDefinition season, GameEnginePropertyList state) {
		List<TeamDefinition> seeds = Seeds(season, state);
		List<TeamDefinition> candidates = new List<TeamDefinition>();
		if (season.isEM) {
			List<TeamDefinition> runnersUp = new List<TeamDefinition>();
			foreach (List<TeamDefinition> group in Groups(season, seeds)) {
				List<TeamDefinition> sorted = Sorted(state, group, seeds);
				candidates.Add(sorted[0]);
				if (sorted.Count > 1) {
					runnersUp.Add(sorted[1]);
				}
			}
			candidates.AddRange(runnersUp);
		}
		else {
			candidates = Sorted(state, seeds, seeds);
		}
		int limit = (season.rounds > 0 && !season.isEM) ? candidates.Count - 1 : candidates.Count;
		int size = 1;
		while (size * 2 <= Math.Min(limit, kMaxKnockoutTeams)) {
			size *= 2;
		}
		if (size < 2) {
			return;
		}
		// Seed positions so that the best two can only meet in the final (1-8, 4-5 | 2-7, 3-6).
		List<int> order = new List<int> { 1 };
		while (order.Count < size) {
			List<int> next = new List<int>();
			foreach (int seed in order) {
				next.Add(seed);
				next.Add(order.Count * 2 + 1 - seed);
			}
			order = next;
		}
		for (int match = 0; match < size / 2; match++) {
			state.setInt(KOKey(0, match, "Left"), candidates[order[match * 2] - 1].no);
			state.setInt(KOKey(0, match, "Right"), candidates[order[match * 2 + 1] - 1].no);
		}
		state.setInt("KOSize", size);
		state.setInt("KOStage", 0);
	}

	static int Stages(int size) {
		int stages = 0;
		while ((1 << (stages + 1)) <= size) {
			stages++;
		}
		return stages;
	}

	int SeriesWinner(SeasonDefinition season, GameEnginePropertyList state, int stage, int match) {
		int needed = season.KoBestof / 2 + 1;
		if (state.getInt(KOKey(stage, match, "WinsLeft"), 0) >= needed) {
			return state.getInt(KOKey(stage, match, "Left"), -1);
		}
		if (state.getInt(KOKey(stage, match, "WinsRight"), 0) >= needed) {
			return state.getInt(KOKey(stage, match, "Right"), -1);
		}
		return -1;
	}

	bool KnockoutDone(SeasonDefinition season, GameEnginePropertyList state) {
		int size = state.getInt("KOSize", 0);
		return size >= 2 && SeriesWinner(season, state, Stages(size) - 1, 0) >= 0;
	}

	// One game of a series; scores are kept as "left : right".
	void RecordSeriesGame(GameEnginePropertyList state, int stage, int match, int scoreLeft, int scoreRight) {
		string scores = state.getString(KOKey(stage, match, "Scores"), string.Empty);
		state.setString(KOKey(stage, match, "Scores"), (scores.Length > 0 ? scores + ", " : string.Empty) + scoreLeft + " : " + scoreRight);
		if (scoreLeft > scoreRight) {
			Add(state, KOKey(stage, match, "WinsLeft"), 1);
		}
		else if (scoreRight > scoreLeft) {
			Add(state, KOKey(stage, match, "WinsRight"), 1);
		}
	}

	// A knockout step: while the player plays, every open series plays one game; otherwise the
	// stage is played out. A decided stage forms the next one from its winners.
	void PlayKnockoutStep(SeasonDefinition season, GameEnginePropertyList state, TeamDefinition player, bool playerPlays, Game.Team won, int score1, int score2) {
		int stage = state.getInt("KOStage", 0);
		int size = state.getInt("KOSize", 0);
		int matches = size >> (stage + 1);
		for (int match = 0; match < matches; match++) {
			TeamDefinition left = TeamByNo(season, state.getInt(KOKey(stage, match, "Left"), -1));
			TeamDefinition right = TeamByNo(season, state.getInt(KOKey(stage, match, "Right"), -1));
			bool playersSeries = (player != null) && (left == player || right == player);
			while (SeriesWinner(season, state, stage, match) < 0) {
				int scoreLeft, scoreRight;
				if (playerPlays && playersSeries) {
					scoreLeft = (left == player) ? score1 : score2;
					scoreRight = (left == player) ? score2 : score1;
				}
				else {
					SimulateGame(left, right, out scoreLeft, out scoreRight);
				}
				RecordSeriesGame(state, stage, match, scoreLeft, scoreRight);
				if (playerPlays) {
					break;
				}
			}
		}
		for (int match = 0; match < matches; match++) {
			if (SeriesWinner(season, state, stage, match) < 0) {
				return;
			}
		}
		if (matches > 1) {
			for (int match = 0; match < matches / 2; match++) {
				state.setInt(KOKey(stage + 1, match, "Left"), SeriesWinner(season, state, stage, match * 2));
				state.setInt(KOKey(stage + 1, match, "Right"), SeriesWinner(season, state, stage, match * 2 + 1));
			}
			state.setInt("KOStage", stage + 1);
		}
	}

	// The series of the player's team in the current stage, or -1 when the team is out (or never
	// got in) or the knockout is over.
	int PlayerSeries(SeasonDefinition season, GameEnginePropertyList state, int player) {
		int stage = state.getInt("KOStage", -1);
		if (stage < 0 || KnockoutDone(season, state)) {
			return -1;
		}
		int matches = state.getInt("KOSize", 0) >> (stage + 1);
		for (int match = 0; match < matches; match++) {
			if (state.getInt(KOKey(stage, match, "Left"), -1) == player || state.getInt(KOKey(stage, match, "Right"), -1) == player) {
				int winner = SeriesWinner(season, state, stage, match);
				return (winner < 0 || winner == player) ? match : -1;
			}
		}
		return -1;
	}

	// The bracket is drawn in seven columns (4, 2, 1, 1, 1, 2, 4 nodes) mirrored around the final;
	// the left half of a stage's series is drawn in the left columns, the right half in the right.
	bool KnockoutNode(GameEnginePropertyList state, int round, int column, out int stage, out int match) {
		int size = state.getInt("KOSize", 0);
		int side = (round <= 3) ? round : 6 - round;
		int matches = (side == 3) ? 1 : 2 * (4 >> side);
		stage = Stages(size) - Stages(matches) - 1;
		match = (round > 3) ? matches / 2 + column : column;
		return size >= 2 && stage >= 0;
	}

	public void loadSeasonKO(SeasonDefinition season, int round, int column, ref TeamDefinition teamLeft, ref TeamDefinition teamRight, ref int teamLeftScore, ref int teamRightScore) {
		GameEnginePropertyList state = State(season, false);
		teamLeft = null;
		teamRight = null;
		teamLeftScore = 0;
		teamRightScore = 0;
		int stage, match;
		if (!IsStarted(state) || !KnockoutNode(state, round, column, out stage, out match)) {
			return;
		}
		teamLeft = TeamByNo(season, state.getInt(KOKey(stage, match, "Left"), -1));
		teamRight = TeamByNo(season, state.getInt(KOKey(stage, match, "Right"), -1));
		teamLeftScore = state.getInt(KOKey(stage, match, "WinsLeft"), 0);
		teamRightScore = state.getInt(KOKey(stage, match, "WinsRight"), 0);
	}

	public string loadSeasonKOscores(SeasonDefinition season, int round, int column) {
		GameEnginePropertyList state = State(season, false);
		int stage, match;
		if (!IsStarted(state) || !KnockoutNode(state, round, column, out stage, out match)) {
			return string.Empty;
		}
		return state.getString(KOKey(stage, match, "Scores"), string.Empty);
	}

	// ---- playing ----

	// A result drawn from the attack of one team against the defence of the other; no draws.
	void SimulateGame(TeamDefinition a, TeamDefinition b, out int scoreA, out int scoreB) {
		scoreA = 40 + UnityEngine.Random.Range(0, 31) + (a.offense - b.defense) / 5;
		scoreB = 40 + UnityEngine.Random.Range(0, 31) + (b.offense - a.defense) / 5;
		if (scoreA == scoreB) {
			if (UnityEngine.Random.Range(0, 2) == 0) {
				scoreA += 2;
			}
			else {
				scoreB += 2;
			}
		}
	}

	public TeamDefinition getOpponent(SeasonDefinition season, TeamDefinition team, ref bool homeMatch) {
		if (team == null || isSeasonFinished(season)) {
			return null;
		}
		GameEnginePropertyList state = Begin(season, team);
		if (state.getInt("KOStage", -1) >= 0) {
			int match = PlayerSeries(season, state, team.no);
			if (match < 0 || SeriesWinner(season, state, state.getInt("KOStage", 0), match) >= 0) {
				return null;
			}
			int stage = state.getInt("KOStage", 0);
			int left = state.getInt(KOKey(stage, match, "Left"), -1);
			homeMatch = (left == team.no);
			return TeamByNo(season, (left == team.no) ? state.getInt(KOKey(stage, match, "Right"), -1) : left);
		}
		int round = state.getInt(StorageKey.SeasonRound.ToString(), 1);
		foreach (TeamDefinition[] fixture in Fixtures(season, Seeds(season, state), round - 1)) {
			if (fixture[0].no == team.no || fixture[1].no == team.no) {
				homeMatch = (fixture[0].no == team.no);
				return homeMatch ? fixture[1] : fixture[0];
			}
		}
		return null;
	}

	/// <summary>
	/// Records the player's match (team2 null: the player sits this step out), plays every other
	/// match of the round or knockout step and moves on. Once the player's team has no match left
	/// the season is finished and played out.
	/// </summary>
	public void simuRound(SeasonDefinition season, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2) {
		if (season == null || team1 == null || isSeasonFinished(season)) {
			return;
		}
		GameEnginePropertyList state = Begin(season, team1);
		TeamDefinition player = TeamByNo(season, state.getInt("Team", -1));
		if (state.getInt("KOStage", -1) < 0) {
			PlayLeagueRound(season, state, player, team2 != null, won, score1, score2);
		}
		else {
			int match = PlayerSeries(season, state, player.no);
			bool playerPlays = team2 != null && match >= 0 && SeriesWinner(season, state, state.getInt("KOStage", 0), match) < 0;
			PlayKnockoutStep(season, state, player, playerPlays, won, score1, score2);
		}
		bool leagueLeft = state.getInt("KOStage", -1) < 0 && state.getInt(StorageKey.SeasonRound.ToString(), 1) <= season.rounds;
		if (!leagueLeft && PlayerSeries(season, state, player.no) < 0) {
			Finish(season, state, player);
		}
	}

	// The player's final place: the table rank without a knockout; otherwise 1 for the winner of
	// the final, and one more than the teams still in when the team went out.
	int Place(SeasonDefinition season, GameEnginePropertyList state, TeamDefinition player) {
		int size = state.getInt("KOSize", 0);
		if (season.KoBestof <= 0 || size < 2) {
			return state.getInt(TeamKey(StorageKey.SeasonRankCurrent, player), 0);
		}
		int stages = Stages(size);
		for (int stage = 0; stage < stages; stage++) {
			int matches = size >> (stage + 1);
			for (int match = 0; match < matches; match++) {
				bool inSeries = state.getInt(KOKey(stage, match, "Left"), -1) == player.no || state.getInt(KOKey(stage, match, "Right"), -1) == player.no;
				if (!inSeries) {
					continue;
				}
				int winner = SeriesWinner(season, state, stage, match);
				if (winner >= 0 && winner != player.no) {
					return matches + 1;
				}
				if (winner == player.no && stage == stages - 1) {
					return 1;
				}
			}
		}
		return size + 1;
	}

	void Finish(SeasonDefinition season, GameEnginePropertyList state, TeamDefinition player) {
		int place = Place(season, state, player);
		state.setBool("Finished", true);
		state.setInt("Place", place);

		// The remaining matches are played out so that the bracket is complete.
		while (state.getInt("KOStage", -1) >= 0 && !KnockoutDone(season, state)) {
			PlayKnockoutStep(season, state, null, false, Game.Team.NotSet, 0, 0);
		}

		Trophy trophy = (place == 1) ? Trophy.Winner : (place == 2) ? Trophy.Finalist : (place == 3) ? Trophy.Player : Trophy.None;
		if (trophy != Trophy.None) {
			Storage.addInt(SeasonTrophyKey(season, player, trophy), 1);
		}
		if (place == 1) {
			GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.SeasonsWon);
		}
	}

	/// <summary>
	/// Clears every stored value of the season; its trophies stay.
	/// </summary>
	public void ResetSeason(SeasonDefinition season) {
		Storage.setPropertyList("Season." + season.seasonName, new GameEnginePropertyList());
	}

	// ---- trophies ----

	static string SeasonTrophyKey(SeasonDefinition season, TeamDefinition team, Trophy trophy) {
		return "Trophies.Season." + season.seasonName + "." + team.no + "." + trophy;
	}

	static string GameModeTrophyKey(GameModeDefinition gameMode, TeamDefinition team, Trophy trophy) {
		return "Trophies.GameMode." + gameMode.gameSettingsStorageKeyPrefix + "." + team.no + "." + trophy;
	}

	public void saveTrophy(GameModeDefinition gameMode, TeamDefinition team, Trophy trophy) {
		Storage.addInt(GameModeTrophyKey(gameMode, team, trophy), 1);
	}

	public void getTrophies(SeasonDefinition season, TeamDefinition team, ref Trophy t1, ref Trophy t2, ref Trophy t3) {
		Trophy[] best = BestThree(delegate (Trophy trophy) { return Storage.getInt(SeasonTrophyKey(season, team, trophy), 0); });
		t1 = best[0];
		t2 = best[1];
		t3 = best[2];
	}

	public void getTrophies(GameModeDefinition gameMode, TeamDefinition team, ref Trophy t1, ref Trophy t2, ref Trophy t3) {
		Trophy[] best = BestThree(delegate (Trophy trophy) { return Storage.getInt(GameModeTrophyKey(gameMode, team, trophy), 0); });
		t1 = best[0];
		t2 = best[1];
		t3 = best[2];
	}

	static Trophy[] BestThree(Func<Trophy, int> count) {
		Trophy[] best = { Trophy.None, Trophy.None, Trophy.None };
		int slot = 0;
		foreach (Trophy trophy in new Trophy[] { Trophy.Winner, Trophy.Finalist, Trophy.Player }) {
			for (int i = count(trophy); i > 0 && slot < 3; i--) {
				best[slot++] = trophy;
			}
		}
		return best;
	}

	public void getTrophiesCount(SeasonDefinition season, ref int gold, ref int silver, ref int bronze) {
		gold = silver = bronze = 0;
		foreach (TeamDefinition team in season.teams) {
			gold += Storage.getInt(SeasonTrophyKey(season, team, Trophy.Winner), 0);
			silver += Storage.getInt(SeasonTrophyKey(season, team, Trophy.Finalist), 0);
			bronze += Storage.getInt(SeasonTrophyKey(season, team, Trophy.Player), 0);
		}
	}

	// ---- game center ----

	/// <summary>
	/// A won match adds the margin times the difficulty level (at least one point) to the world
	/// ranking score and unlocks the first-win achievement.
	/// </summary>
	public void submitScoreAndAchievement(TeamDefinition team1, TeamDefinition team2, int scoreDiff, int level) {
		int score = Storage.getInt("WorldRankingScore", 0) + Math.Max(1, scoreDiff) * (level + 1);
		Storage.setInt("WorldRankingScore", score);
		GameEngineSingleton<GameEngineGameCenter>.Instance.ReportScore(Defs.Leaderboard.WorldRanking, score);
		GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement((int)Defs.Achievements.FirstWin);
	}
}
