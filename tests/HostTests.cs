/*
 * Drives the game through TestWorld.Do commands as a player would: one click, handler call, key,
 * wait, show or touch per line. The tests then check the outcome on menus, scene objects and match
 * statistics. A refused command throws InvalidOperationException and leaves the current menu in
 * place. Each test starts from the Loading scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The host as the player's window: clicks only on what a player could press, the n-th of same-named objects,
// "show", and taps that play a match in automatic running.
public class HostTests
{
	/// <summary>
	/// Looked up on every use, because the current menu changes after clicks.
	/// </summary>
	static GameEngineMenu Current => GameObject.Find("MenuManager").GetComponent<GameEngineMenuManager>().CurrentMenu;

	[Fact]
	public void ClicksAndHandlerCallsAreRefusedOnHiddenOrLockedObjectsAndOnTheStartOfAnEmptyParty()
	{
		TestWorld.Start("Loading");
		TestWorld.UnlockMode("Party");
		TestWorld.Do("click ButtonPlay");
		GameEngineMenu modes = Current;
		// Season is still locked, so both a click on its button and a direct call of its handler
		// are refused. MenuOptions is not on screen, and LabelTitle cannot be pressed.
		Assert.Throws<InvalidOperationException>(() => TestWorld.Do("click MenuButtonGameModeSeason"));
		Assert.Throws<InvalidOperationException>(() => TestWorld.Do("MenuButtonGameModeSeason OnClicked"));
		Assert.Throws<InvalidOperationException>(() => TestWorld.Do("MenuOptions OnBackClicked"));
		Assert.Throws<InvalidOperationException>(() => TestWorld.Do("click LabelTitle"));
		Assert.Same(modes, Current);

		TestWorld.Do("click MenuButtonGameModeParty");
		TestWorld.Do("click ButtonNext");
		TestWorld.Do("click ButtonNext");
		MenuGameModePartyMode party = Assert.IsType<MenuGameModePartyMode>(Current);
		// Start is refused while no party player is enabled; enabling player 1 lets it load the
		// Game object.
		Assert.Throws<InvalidOperationException>(() => TestWorld.Do("click ButtonStart"));
		Assert.Same(party, Current);
		TestWorld.Do("click ButtonPartyPlayerEnabled1");
		TestWorld.Do("click ButtonStart");
		Assert.NotNull(GameObject.Find("Game"));
	}

	[Fact]
	public void ShowListsTheActiveSubtreeWithImagesGroupsAndTexts()
	{
		TestWorld.Start("Loading");
		// show prints one line per active object with its name, image state and colour, and
		// interactable flag. Children are indented by two spaces, and label text is quoted.
		Assert.Equal(string.Join("\n",
			"ButtonAudio | image on RGBA(1.00, 1.00, 1.00, 1.00) | interactable",
			"  Label | \"Sound\"",
			"  ImageSoundOn | image on RGBA(1.00, 1.00, 1.00, 1.00)",
			"  ImageSoundOff | image off RGBA(1.00, 1.00, 1.00, 1.00)"), TestWorld.Do("show ButtonAudio"));
		TestWorld.Do("click ButtonAudio");
		// Clicking the audio button switches the sound-on image off.
		Assert.Contains("ImageSoundOn | image off", TestWorld.Do("show ButtonAudio"));
		TestWorld.Do("click ButtonPlay");
		string modes = TestWorld.Do("show PanelGameModes");
		// The season button is interactable itself, but its group is not and is drawn at alpha
		// 0.3. The Graveyard button is not active, so it is left out.
		Assert.Contains("\n  MenuButtonGameModeSeason | interactable | group not interactable alpha 0.3\n    Label | \"Season\"", modes);
		Assert.DoesNotContain("Graveyard", modes);
	}

	[Fact]
	public void TapsInAutomaticRunningJumpAtTheTipOffPassToATeamMateAndShootBehindTheBasket()
	{
		TestWorld.Start("Loading");
		// Seeding the random makes the tip-off and the play after it repeat, so the waits and tap
		// positions below hold.
		Engine.Seed(1);
		TestWorld.UnlockMode("QuickGame");
		foreach (string line in new[] { "click ButtonPlay", "click MenuButtonGameModeQuickGame", "click ButtonNext", "click ButtonAutomatic", "click ButtonNext", "key LeftControl", "wait 2", "click PanelButtonLeft" }) {
			TestWorld.Do(line);
		}
		Game game = GameObject.Find("Game").GetComponent<Game>();
		Assert.True(GameEngineSingleton<PlayerProfile>.Instance.autoRun);

		// At the tip-off (kickoff 3), 0.3 s in, the tap wins the jump for Team1. This counts as a
		// pass at index 1 and none at index 2.
		Assert.True(TestWorld.RunUntil(() => game.kickoff == 3 && game.timer > 0.3f, 20));
		TestWorld.Do("touch 700 300");
		Assert.Equal((1, 0), (game.stat_passes[1], game.stat_passes[2]));

		Camera camera = Camera.main;
		Stick mate = null;
		// Waits for a Team1 carrier in running play and a team-mate whose screen point lies inside
		// the window. Touching that mate by object name passes the ball to it.
		Assert.True(TestWorld.RunUntil(() => {
			Stick holder = game.HasBall();
			mate = holder == null || holder.team != Game.Team.Team1 || !game.isGameRunning ? null : Engine.SceneObjects().Select(g => g.GetComponent<Stick>())
				.FirstOrDefault(s => s != null && s != holder && s.name.StartsWith("Stickman/Team1/") && OnScreen(camera.WorldToScreenPoint(s.transform.position)));
			return mate != null;
		}, 60));
		int passes = game.stat_passes[1];
		TestWorld.Do("touch " + mate.name);
		Assert.Equal(passes + 1, game.stat_passes[1]);

		// Once the carrier is past x 9, a tap at 1250,360 behind the basket counts one shot.
		Assert.True(TestWorld.RunUntil(() => game.HasBall() != null && game.HasBall().team == Game.Team.Team1 && game.isGameRunning && game.HasBall().pos3d.x > 9, 120));
		int shots = game.stat_shots[1];
		TestWorld.Do("touch 1250 360");
		Assert.Equal(shots + 1, game.stat_shots[1]);
	}

	/// <summary>
	/// The bounds are strict, so a point exactly on a screen edge counts as off screen.
	/// </summary>
	static bool OnScreen(Vector3 point) => point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height;
}
