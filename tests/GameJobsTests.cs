// Jobs 11-17 (scene_Game) played through the host's scenes and commands, then the rules they
// rest on: countdown and timeout, touch-down choice, pickups and targets, level locks, the
// yeti's hit grading and item spawning after a pickup.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using S = GameController.stateTag;

namespace Game.Tests
{
	/// <summary>How a test plays a turn: the same taps and waits a player gives.</summary>
	static class Play
	{
		public const string Classic = "0: 00_classic", Rescue = "1: 01_first_rescue";

		public static GameController Gc { get { return GameController.instance; } }
		public static PinguHandler Pingu { get { return Gc.pinguCtrl; } }

		/// <summary>scene_Game of a fresh player; with a classic score stored by an earlier run if given.</summary>
		public static Host Game(int classicScore = 0)
		{
			if (classicScore > 0) new GameScore(2).AddResult(classicScore);
			UnityEngine.Random.seed = 7;
			return new Host("scene_Game");
		}

		/// <summary>Runs frames until cond holds (failing after maxSeconds); returns the text printed.</summary>
		public static string Until(Host h, Func<bool> cond, float maxSeconds = 30f, float step = 1f / 60f)
		{
			string log = "";
			for (int i = 0; i < maxSeconds / step && !cond(); i++) log += h.Run("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
			Assert.True(cond(), "timed out; log:\n" + log);
			return log;
		}

		/// <summary>From level select: level detail, Play, tap through the intro, wait for the penguin to get ready.</summary>
		public static string Start(Host h, string level)
		{
			string s = h.Run("press " + level) + h.Run("press PlayButton") + h.Run("tap");
			return s + Until(h, () => Gc.gameState == S.PinguReady);
		}

		/// <summary>Tap to jump off, tap to swing when the club meets the penguin offset from the hit point.</summary>
		public static string Launch(Host h, float offset = 0f)
		{
			float hitY = Yeti.hitPoint.position.y, T = 0.16f;	// the club passes the hit point 0.15 s into the swing
			string s = h.Run("tap");
			s += Until(h, () => {
				Rigidbody rb = Pingu.rigidbody;
				return rb.velocity.y < 0 && Pingu.transform.position.y + rb.velocity.y * T - 4.905f * T * T <= hitY + offset;
			});
			return s + h.Run("tap") + Until(h, () => Gc.gameState != S.PinguFalling, 2f) + h.Run("wait 0.05");
		}

		public static YetiHandler Yeti { get { return UnityEngine.Object.FindObjectOfType(typeof(YetiHandler)) as YetiHandler; } }

		/// <summary>Waits until the turn is over (result, sign post or crash).</summary>
		public static string Finish(Host h, float maxSeconds = 40f)
		{
			return Until(h, () => Gc.gameState == S.ResultShowing || Gc.gameState == S.UserActionRequired, maxSeconds, 0.1f);
		}

		/// <summary>The penguin flies into the named item (the camera follows; the trigger does the rest).</summary>
		public static string FlyInto(Host h, string item, float x)
		{
			GameObject go = Engine.SceneObjects.First(o => o.name == item && Math.Abs(o.transform.position.x - x) < 0.01f);
			Pingu.transform.position = go.transform.position;
			return h.Run("wait 0.05");
		}

		public static string Capture(Action a)
		{
			TextWriter old = Console.Out;
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			try { a(); } finally { Console.SetOut(old); }
			return sw.ToString();
		}
	}

	public class GameJobsTests
	{
		public GameJobsTests() { TestSetup.FreshEngine(); }

		// Job 11
		[Fact]
		public void LevelSelectListsLiteLevelsWithScoresAndLocksAndQuitsToLaunch()
		{
			Host h = Play.Game();
			string look = h.Look();
			Assert.Contains("panel LevelSelectPanel:", look);
			Assert.Contains("button 0: 00_classic \"00_CLASSIC\"\n    text ScoreLabel \"0\"", look);
			Assert.Contains("button 1: 01_first_rescue (disabled)", look);
			Assert.DoesNotContain("02_balloon_party", look);		// four level files, the lite build keeps two

			h.Run("key Escape");
			Assert.Equal("scene_Launch", Engine.loadedLevelName);
			Assert.Contains("panel MainMenuPanel:", h.Look());
			h.Run("press PlayButton");
			Assert.Equal("scene_Game", Engine.loadedLevelName);
			h.Run("press BackButton");
			Assert.Equal("scene_Launch", Engine.loadedLevelName);
		}

		// Job 12
		[Fact]
		public void LevelDetailShowsTheLevelThenPlayOrBack()
		{
			Host h = Play.Game();
			h.Run("press " + Play.Classic);
			string look = h.Look();
			Assert.Contains("text LevelNameText \"Classic\"", look);
			Assert.Contains("\"Fly as far as you can. Land safely to score.\"", look);
			Assert.Contains("text CoinsToPickText \"As You like, collect for Score!\"", look);
			Assert.Contains("text TimeLimitText \"Take Your Time, no Limit!\"", look);
			Assert.Contains("text HighScoreText \"Level Highscore:  000000\"", look);
			Assert.Contains("text TotalScoreText \"Total: 000000\"", look);

			h.Run("press BackButton");
			look = h.Look();
			Assert.Contains("panel LevelSelectPanel:", look);
			Assert.DoesNotContain("LevelDetailPanel", look);

			h.Run("press " + Play.Classic);
			h.Run("press PlayButton");
			look = h.Look();
			Assert.DoesNotContain("panel ", look);
			Assert.Contains("text LevelNameText \"Classic\"", look);
			Assert.Equal(S.GameIntro, Play.Gc.gameState);
		}

		// Job 13
		[Fact]
		public void ATurnJumpsSwingsFliesFlapsRollsAndLands()
		{
			Host h = Play.Game();
			h.Run("press " + Play.Classic);
			h.Run("press PlayButton");
			h.Run("wait 1");
			Assert.Equal(S.GameIntro, Play.Gc.gameState);
			h.Run("tap");												// speeds up the 3 s intro
			Play.Until(h, () => Play.Gc.gameState == S.PinguReady, 1.6f);
			Assert.Contains("Pingu/Sprite (0.35, 1.00) [Prepare]", h.Look());

			Play.Launch(h);
			Assert.Equal("yeti_hit_perfect", Play.Yeti.audio.lastOneShot);
			Assert.Equal(S.PinguFlying, Play.Gc.gameState);
			h.Run("hold LeftArrow");									// steering tilts the penguin
			h.Run("wait 0.1");
			Assert.NotEqual(0f, Play.Pingu.transform.eulerAngles.z);
			h.Run("release LeftArrow");
			Assert.NotEqual("DISTANCE: 00000", Play.Gc.gameGui.guiDistanceText.Text);
			Play.Until(h, () => Play.Pingu.state == PinguHandler.stateTag.Rolling, 20f);
			Assert.Contains("[LandRoll]", h.Look());
			h.Run("tap");												// a tap jumps again
			Assert.Equal(PinguHandler.stateTag.Flying, Play.Pingu.state);
			h.Run("tap");												// flap: the icon dims until the cooldown ends
			Assert.Contains("sprite FlapWingsIcon (dimmed)", h.Look());
			h.Run("wait 1.6");
			string look = h.Look();
			Assert.Contains("sprite FlapWingsIcon\n", look);
			Assert.Contains("_BirdRoot/Bird(Clone)", look);
			Play.Finish(h);
			Assert.Equal(PinguHandler.stateTag.Landed, Play.Pingu.state);
			Assert.Equal(S.ResultShowing, Play.Gc.gameState);
		}

		// Job 14 (the lite build's item level: coins and a caged penguin)
		[Fact]
		public void ItemsAppearNearTheCameraAndCountTowardsTheTargets()
		{
			Host h = Play.Game(100);
			Play.Start(h, Play.Rescue);
			h.Run("wait 1");
			Func<string, int> count = n => Engine.SceneObjects.Count(o => o.name == n && o.activeInHierarchy);
			Assert.Equal(3, count("Coin(Clone)"));						// at 4, 7 and 10; the cage at 14 is still far off
			Assert.Equal(0, count("PinguCage(Clone)"));
			string look = h.Look();
			Assert.Contains("text CoinsText \"00/02\" (red)", look);
			Assert.Contains("text PingusText \"00/01\" (red)", look);
			Assert.Contains("text TimeText \"TIME LEFT:  60 Secs\" (green)", look);

			Play.Launch(h);
			Play.FlyInto(h, "Coin(Clone)", 4f);
			Assert.Contains("text CoinsText \"01/02\" (red)", h.Look());
			Play.FlyInto(h, "Coin(Clone)", 7f);
			Assert.Contains("text CoinsText \"02/02\" (green)", h.Look());
			Play.Until(h, () => count("PinguCage(Clone)") == 1, 1f);
			h.Run("wait 1");
			Play.FlyInto(h, "CageClosed", 14f);
			look = h.Look();
			Assert.Contains("text PingusText \"01/01\" (green)", look);
			Assert.Contains("PinguCage(Clone)/CageOpened", look);
			Assert.Matches("TimeText \"CLEARED IN +\\d+ Secs!\" \\(green\\)", look);	// every target met: the clock stops
			string clock = Play.Gc.gameGui.guiTimeText.Text;
			h.Run("wait 2");
			Assert.Equal(clock, Play.Gc.gameGui.guiTimeText.Text);
		}

		// Job 14, the other items of the level: a balloon pops and drops its cargo, an energizer and
		// a bear trap push, an ice platform bounces, a blocker crashes.
		[Fact]
		public void BalloonsEnergizersTrapsIcePlatformsAndBlockersActOnThePenguin()
		{
			Host h = Play.Game(100);
			Play.Start(h, Play.Rescue);
			Play.Launch(h);
			Rigidbody rb = Play.Pingu.rigidbody;
			Func<string, float, string> meet = (item, x) => {
				Play.Until(h, () => Engine.SceneObjects.Any(o => o.name == item && Math.Abs(o.transform.position.x - x) < 0.01f), 10f);
				return Play.FlyInto(h, item, x);
			};
			meet("Balloon(Clone)", 25f);
			GameObject cargo = Engine.SceneObjects.First(o => o.name == "Cargo");
			Assert.NotNull(cargo.GetComponent<Rigidbody>());							// released: it falls

			Vector3 v = rb.velocity;
			meet("Energizer(Clone)", 30f);
			Assert.True(rb.velocity.y > v.y + 0.5f, "energizer push " + v + " -> " + rb.velocity);
			meet("IcePlatform(Clone)", 40f);
			Assert.True(rb.velocity.y > 3f, "ice platform bounce " + rb.velocity);
			meet("Blocker(Clone)", 48f);
			Assert.Equal(PinguHandler.stateTag.Uncontrolled, Play.Pingu.state);
			v = rb.velocity;
			meet("BearTrap(Clone)", 35f);
			Assert.Equal(-Math.Sign(v.y), Math.Sign(rb.velocity.y));					// pushed against its way
			Assert.Null(cargo.GetComponent<Rigidbody>());								// and landed
			Assert.Equal(0.14f, cargo.transform.position.y, 3);

			// A balloon with no cargo floats off at once and pops when consumed.
			ItemHandler bare = UnityEngine.Object.Instantiate(Play.Gc.levelCtrl.itemPrefabs[3]) as ItemHandler;
			BalloonHandler bareCtrl = bare.GetComponent<BalloonHandler>();
			UnityEngine.Object.Destroy(bareCtrl.cargoItem.gameObject);
			bareCtrl.cargoItem = null;
			bare.isConsumeable = true;
			float y0 = bare.transform.position.y;
			h.Run("wait 0.5");
			Assert.True(bare.transform.position.y > y0 + 0.1f, "the bare balloon stays at " + bare.transform.position);
			bare.Consume();
			Assert.True(bare.isConsumed);
		}

		// Job 15
		[Fact]
		public void LandingAFinishedLevelShowsTheResultAndItsButtonsWork()
		{
			Host h = Play.Game();
			Play.Start(h, Play.Classic);
			Play.Launch(h);
			Play.Until(h, () => Play.Gc.gameState == S.ResultShowing, 30f);
			int score = Mathf.RoundToInt(Play.Pingu.distanceTravelled);
			Assert.DoesNotContain("LevelResultPanel", h.Look());
			h.Run("wait 2");
			string look = h.Look();
			string sc = score.ToString("000000");
			Assert.Contains("text ScoreText \"Score: " + sc + "\"", look);
			Assert.Contains("text HighScoreText \"Level Highscore:  " + sc + "\"", look);
			Assert.Contains("text TotalScoreText \"Total: " + sc + "\"", look);
			Assert.Contains("NEW HIGHSCORE!", look);
			Assert.Contains("text NextLevelNameText \"First Rescue\"", look);
			Assert.Equal(score, new GameScore(2).GetLevelHighScore(0));	// stored

			h.Run("press NextLevelButton");
			look = h.Look();
			Assert.Contains("text LevelNameText \"First Rescue\"", look);
			Assert.Contains("text CoinsToPickText \"02 Coins to collect\"", look);
			Assert.Contains("text PingusToPickText \"01 Penguins to rescue\"", look);
			Assert.Contains("text TimeLimitText \"60 Seconds to complete\"", look);
			Assert.Contains("text TotalScoreText \"Total: " + sc + "\"", look);
			h.Run("press BackButton");
			Assert.Contains("panel LevelResultPanel:", h.Look());
			h.Run("press ReplayButton");
			Assert.Equal(S.GameIntro, Play.Gc.gameState);
			Assert.DoesNotContain("panel ", h.Look());
			h.Run("press PauseButton");
			h.Run("press ChangeLevelButton");
			Assert.Contains("button 1: 01_first_rescue \"01_FIRST_RESCUE\"", h.Look());	// open now
		}

		// Job 16
		[Fact]
		public void PauseStopsTimeAndItsButtonsResumeRestartChangeLevelAndExit()
		{
			Host h = Play.Game();
			Play.Start(h, Play.Classic);
			Play.Launch(h);
			h.Run("press PauseButton");
			Vector3 at = Play.Pingu.transform.position;
			string look = h.Look();
			Assert.Contains("panel PausePanel:", look);
			Assert.Contains("toggle PauseButton \"PAUSE\" [Paused]", look);
			h.Run("wait 1");
			Assert.Equal(at, Play.Pingu.transform.position);
			Assert.Equal(0f, Time.timeScale);
			h.Run("press ResumeButton");
			h.Run("wait 0.05");
			Assert.Equal(S.PinguFlying, Play.Gc.gameState);
			Assert.True(Play.Pingu.transform.position.x > at.x);
			Assert.DoesNotContain("PausePanel", h.Look());

			h.Run("key Escape");
			Assert.Equal(S.GamePaused, Play.Gc.gameState);
			h.Run("key Escape");										// Escape on the pause panel resumes
			Assert.Equal(S.PinguFlying, Play.Gc.gameState);
			Assert.Contains("Game lost Focus ... pausing", h.Run("focus off"));
			Assert.Equal(S.GamePaused, Play.Gc.gameState);
			h.Run("focus on");
			Assert.Equal(S.GamePaused, Play.Gc.gameState);			// no resume on its own
			h.Run("press RestartButton");
			Assert.Equal(S.GameIntro, Play.Gc.gameState);
			Assert.Equal(1f, Time.timeScale);

			h.Run("press PauseButton");
			h.Run("press ChangeLevelButton");
			Assert.Contains("panel LevelSelectPanel:", h.Look());
			h.Run("press " + Play.Classic);
			h.Run("press PlayButton");
			h.Run("press PauseButton");
			h.Run("press ExitButton");
			Assert.Equal("scene_Launch", Engine.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
		}

		// Job 17
		[Fact]
		public void ScoresAreThereInTheNextRunInBothScenes()
		{
			Host h = Play.Game();
			Play.Start(h, Play.Classic);
			Play.Launch(h);
			Play.Until(h, () => Play.Gc.gameState == S.ResultShowing, 30f);
			int score = Play.Gc.gameScore.GetLevelHighScore(0);
			Assert.True(score > 0);

			PlayerPrefs.path = PlayerPrefs.path;						// the next run reads the saved file
			h = new Host("scene_Game");
			string look = h.Look();
			Assert.Contains("button 0: 00_classic \"00_CLASSIC\"\n    text ScoreLabel \"" + score + "\"", look);
			Assert.Contains("button 1: 01_first_rescue \"01_FIRST_RESCUE\"", look);
			h.Run("key Escape");
			h.Run("press HighScoresButton");
			int rank = 1 + new[] { 2000, 1800, 1600, 1400, 1200, 1000, 800, 500, 300, 100 }.Count(d => d >= score);	// the default list
			Assert.Contains("text StatusText \"Your rank: " + rank + "\"", h.Look());
		}
	}

	public class GameRulesTests
	{
		public GameRulesTests() { TestSetup.FreshEngine(); }

		// The level's time limit counts down in flight and running out of it sets the penguin loose.
		[Fact]
		public void TimeLimitCountsDownWarnsAndTimesOut()
		{
			Host h = Play.Game(100);
			Play.Start(h, Play.Rescue);
			Play.Launch(h);
			h.Run("wait 1.05");
			Assert.Contains("text TimeText \"TIME LEFT:  59 Secs\" (green)", h.Look());
			SpriteText clock = Play.Gc.gameGui.guiTimeText;
			bool warned = false;
			for (int i = 0; i < 60 * 60 && clock.Text != "TIME OUT!!!"; i++)
			{
				h.Run(i % 96 == 0 ? "tap" : "wait 0.016");				// a flap now and then to stay up
				if (clock.Text == "TIME LEFT:  10 Secs" && !warned)
				{
					warned = true;
					Assert.Equal(Color.red, clock.Color);
					Assert.Equal("clock_tick", UIManager.instance.uiCameras[0].camera.audio.lastOneShot);
				}
			}
			Assert.True(warned);
			Assert.Equal("TIME OUT!!!", clock.Text);
			Assert.Equal(PinguHandler.stateTag.Uncontrolled, Play.Pingu.state);
			// set loose it crashes, unless a bird bounces it back into flight: one meets it low
			Play.Until(h, () => Play.Pingu.transform.position.y < 0.4f);
			((BirdHandler)UnityEngine.Object.FindObjectOfType(typeof(BirdHandler))).transform.position = Play.Pingu.transform.position;
			Play.Finish(h);
			Assert.Contains("Time Out... / Hurry Up!", h.Look());
		}

		// Touch-down: shallow and fast rolls, slow lands, steep crashes (with the crash sign); after
		// a turn that did not finish the level a tap starts the next one.
		[Theory]
		[InlineData(5f, -0.5f, PinguHandler.stateTag.Rolling)]
		[InlineData(0.3f, -1f, PinguHandler.stateTag.Landed)]
		[InlineData(3f, -6f, PinguHandler.stateTag.Crashed)]
		public void TouchDownRollsLandsOrCrashes(float vx, float vy, PinguHandler.stateTag expected)
		{
			Host h = Play.Game();
			Play.Start(h, Play.Classic);
			Play.Launch(h);
			Play.Pingu.transform.position = new Vector3(1.5f, 0.2f, 0f);
			Play.Pingu.rigidbody.velocity = new Vector3(vx, vy, 0f);
			Play.Until(h, () => Play.Pingu.state != PinguHandler.stateTag.Flying, 1f);
			Assert.Equal(expected, Play.Pingu.state);
			if (expected != PinguHandler.stateTag.Crashed) return;
			h.Run("wait 0.1");
			Assert.Contains("\"Ouch! / That hurt!!!\"", h.Look());
			Assert.Equal(S.UserActionRequired, Play.Gc.gameState);
			h.Run("tap");
			Play.Until(h, () => Play.Gc.gameState == S.PinguReady, 3f);
			Assert.DoesNotContain("Ouch!", h.Look());
		}

		// Landing an item level without its targets fails it; the next turn counts from zero.
		[Fact]
		public void LandingWithoutTheTargetsFailsTheLevel()
		{
			Host h = Play.Game(100);
			Play.Start(h, Play.Rescue);
			Play.Launch(h);
			Play.FlyInto(h, "Coin(Clone)", 4f);
			Assert.Contains("text CoinsText \"01/02\" (red)", h.Look());
			Play.Finish(h);
			Assert.Equal(PinguHandler.stateTag.Landed, Play.Pingu.state);
			Assert.Contains("\"Level failed... / Try harder!\"", h.Look());
			Assert.Equal(-1, Play.Gc.gameScore.GetLevelHighScore(1));
			h.Run("tap");
			Play.Until(h, () => Play.Gc.gameState == S.PinguReady, 3f);
			string look = h.Look();
			Assert.Contains("text CoinsText \"00/02\" (red)", look);
			Assert.Contains("text TimeText \"TIME LEFT:  60 Secs\"", look);
		}

		// The yeti grades the hit by the penguin's offset from the hit point (half range 0.25 here):
		// 0.75 of it is OKAY, 0.85 PRETTY BAD (the default thresholds descend), no offset PERFECT.
		[Theory]
		[InlineData(0.1875f, "yeti_hit_ok", false)]
		[InlineData(-0.2125f, "yeti_hit_bad", false)]
		[InlineData(0f, "yeti_hit_perfect", true)]					// no hit point: the height taken at Start
		public void YetiGradesTheHitByTheOffset(float offset, string sound, bool noHitPoint)
		{
			Host h = Play.Game();
			Play.Start(h, Play.Classic);
			h.Run("tap");
			h.Run("wait 0.05");
			h.Run("tap");												// swing; the club reaches the hit point 0.15 s later
			Rigidbody rb = Play.Pingu.rigidbody;
			rb.useGravity = false;
			rb.velocity = Vector3.zero;
			Vector3 hit = Play.Yeti.hitPoint.position;
			if (noHitPoint) Play.Yeti.hitPoint = null;
			Play.Pingu.transform.position = hit + new Vector3(0f, offset, 0f);
			Play.Until(h, () => Play.Gc.gameState != S.PinguFalling, 0.5f);
			Assert.Equal(sound, Play.Yeti.audio.lastOneShot);
			Assert.Equal(S.PinguFlying, Play.Gc.gameState);
		}

		// Only the first unplayed level is open; a locked level's button offers the full version.
		[Fact]
		public void LockedLevelButtonOpensTheStorePage()
		{
			Host h = Play.Game();
			Assert.Contains("button 1: 01_first_rescue (disabled)", h.Look());
			Assert.Contains("press: 1: 01_first_rescue is disabled", h.Run("press " + Play.Rescue));
			LevelSelectPanelHandler select = UnityEngine.Object.FindObjectOfType(typeof(LevelSelectPanelHandler)) as LevelSelectPanelHandler;
			string log = Play.Capture(() => select.OnLockedLevelButtonPressed());
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=org.telrazo.YetisportsRemake", log);
		}

		// Picking up an item marks that item consumed, not the item whose place equals its type:
		// a treasure (type 2) picked first keeps the third item of the level (a coin far off) spawning.
		[Fact]
		public void PickingAnItemDoesNotStopAnotherFromSpawning()
		{
			Host h = Play.Game(100);
			PersistenceHandler.instance.levelInfoAssets[1] = new TextAsset("test",
				"Test\nGrab a treasure.\n0,0,1,0\n3\n4,1,2,1,0\n6,1,0,1,0\n40,1,0,1,0\n");
			Play.Start(h, Play.Rescue);
			Play.Launch(h);
			Play.FlyInto(h, "Treasure(Clone)", 4f);
			Assert.Contains("text TreasuresText \"01/01\" (green)", h.Look());
			Play.Pingu.transform.position = new Vector3(30f, 2f, 0f);
			h.Run("wait 1");
			Assert.True(Engine.SceneObjects.Any(o => o.name == "Coin(Clone)" && o.transform.position.x == 40f), "the coin at 40 never spawned");
		}
	}
}
