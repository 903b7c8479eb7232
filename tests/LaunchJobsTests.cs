// Jobs 1-7, 9 and 10 (scene_Launch) played through the host's scene and commands, then the rules
// they rest on: the player-name rules, panel navigation with Escape and the music setting.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each fact drives a Host through scripted commands given to Run and reads the whole screen
	/// back as text from Look. The facts then check that text, the loaded level and the stored
	/// preferences.
	/// </summary>
	public class LaunchJobsTests
	{
		/// <summary>
		/// xUnit builds a new instance for each fact, so FreshEngine runs before every fact and
		/// each one starts from the state it resets.
		/// </summary>
		public LaunchJobsTests() { TestSetup.FreshEngine(); }

		/// <summary>The next run: the stored preferences are read back from their file.</summary>
		static Host NextRun()
		{
			// Reassigning the same path is the step that makes the preferences be read back from
			// their file, so the Host built next sees only what an earlier run saved.
			PlayerPrefs.path = PlayerPrefs.path;
			return new Host();
		}

		// Job 1
		[Fact]
		public void MainMenuShowsStoredNameMusicStateAndLiteBanner()
		{
			// With nothing stored, the menu shows the default name, the toggle on and the menu
			// track playing.
			string look = new Host().Look();
			Assert.Contains("panel MainMenuPanel:", look);
			Assert.Contains("field PlayerNameField \"Flying Penguin\"", look);
			Assert.Contains("toggle MusicToggle \"MUSIC\" [On]", look);
			Assert.Contains("music: music_menu", look);
			Assert.Contains("button GetFullVersionButton \"TAB FOR FULL / VERSION!\"", look);

			// Setting the name on a GameScore stores it. Together with music switched off and
			// Save, the next run must show the stored name, the toggle off and no music line at
			// all.
			new GameScore(1).playerName = "Ice Man";					// stored by an earlier run
			PlayerPrefs.SetInt(PersistenceHandler.prefsKeyMusicEnabled, 0);
			PlayerPrefs.Save();
			look = NextRun().Look();
			Assert.Contains("field PlayerNameField \"Ice Man\"", look);
			Assert.Contains("toggle MusicToggle \"MUSIC\" [Off]", look);
			Assert.DoesNotContain("music:", look);
		}

		// Job 2
		[Fact]
		public void TypedNameIsCutShownThenUsedWhenTheGameStarts()
		{
			Host h = new Host();
			// EditButton gives the name field the focus, which the next assertion confirms, so the
			// following "type" command goes into that field.
			Assert.Contains("PlayerName focused...", h.Run("press EditButton"));
			Assert.Equal("PlayerNameField", UIManager.instance.FocusObject.gameObject.name);
			// The typed name has 30 characters. The first PlayButton press cuts it to its first
			// 20, which end in "O".
			h.Run("type Ice Man The Second Of His Name");
			h.Run("press PlayButton");									// cut to 20 and shown; no start yet
			Assert.Equal("scene_Launch", Engine.loadedLevelName);
			Assert.Contains("field PlayerNameField \"Ice Man The Second O\"", h.Look());
			// The name is now accepted, so this press loads scene_Game, and the cut name is the
			// one the game's score uses.
			h.Run("press PlayButton");
			Assert.Equal("scene_Game", Engine.loadedLevelName);
			Assert.Equal("Ice Man The Second O", GameController.instance.gameScore.playerName);
		}

		// Job 3
		[Fact]
		public void MusicToggleStopsAndStartsTheMusicAndIsSaved()
		{
			Host h = new Host();
			// One press turns the toggle off and removes the music line from the screen at once.
			h.Run("press MusicToggle");
			string look = h.Look();
			Assert.Contains("toggle MusicToggle \"MUSIC\" [Off]", look);
			Assert.DoesNotContain("music:", look);

			// The off state survives a new run. Pressing again turns the toggle on and restarts
			// the menu track, and that state survives a further run too.
			h = NextRun();
			Assert.Contains("toggle MusicToggle \"MUSIC\" [Off]", h.Look());
			h.Run("press MusicToggle");
			look = h.Look();
			Assert.Contains("toggle MusicToggle \"MUSIC\" [On]", look);
			Assert.Contains("music: music_menu", look);
			Assert.Contains("[On]", NextRun().Look());
		}

		// Job 4
		[Fact]
		public void HighScoresListTheLocalScoresWithRanks()
		{
			Host h = new Host();
			h.Run("press HighScoresButton");
			string look = h.Look();
			Assert.Contains("text HeaderText \"HIGHSCORES (LOCAL)\"", look);
			// Lines read "rank. name  score" joined by " / ", with the default entries' names
			// wrapped in asterisks.
			Assert.Contains("\"1. *Bruno*  2000 /   2. *Mira*  1800", look);
			Assert.Contains("10. *WereWolf*  100\"", look);
			h.Run("press QuitButton");
			look = h.Look();
			Assert.Contains("panel MainMenuPanel:", look);
			Assert.DoesNotContain("ScorePanel", look);

			// The stored 1500 falls between 1600 and 1400, so the player takes rank 4 and gets the
			// "> " marker. The ten-entry list then drops its lowest entry, which scored 100.
			GameScore earlier = new GameScore(2);						// a player's total from an earlier run
			earlier.playerName = "Bob";
			earlier.AddResult(1500);
			h = NextRun();
			h.Run("press HighScoresButton");
			look = h.Look();
			Assert.Contains("3. *Anton*  1600 / > 4. Bob  1500 /   5. *Lena*  1400", look);	// the player's line marked
			Assert.Contains("text StatusText \"Your rank: 4\"", look);
			Assert.DoesNotContain("WereWolf", look);
			// Escape closes the score panel just as QuitButton did above.
			h.Run("key Escape");
			Assert.DoesNotContain("ScorePanel", h.Look());
		}

		// Job 5
		[Fact]
		public void AboutShowsItsTextAndSubPages()
		{
			Host h = new Host();
			// Forward and Backward swap the About sub-pages inside the panel without leaving it.
			h.Run("press AboutButton");
			string look = h.Look();
			Assert.Contains("text HeaderText \"ABOUT\"", look);
			Assert.Contains("text BodyText \"A Bluefjord Studio Production", look);
			Assert.Contains("panel AboutPage1:", look);
			h.Run("press ForwardButton");
			Assert.Contains("panel AboutPage2:\n  text PageText \"Thanks for playing!", h.Look());
			h.Run("press BackwardButton");
			Assert.Contains("panel AboutPage1:", h.Look());
			// On a sub-panel QuitButton returns to the main menu; only on the main menu does it
			// open the quit prompt.
			h.Run("press QuitButton");
			look = h.Look();
			Assert.Contains("panel MainMenuPanel:", look);
			Assert.DoesNotContain("panel About", look);
		}

		// Job 6
		[Fact]
		public void HelpHasFourPagesForwardAndBack()
		{
			Host h = new Host();
			h.Run("press HelpButton");
			Assert.Contains("panel HelpPage1:\n  text HeaderText \"HOW TO PLAY: INTRO\"", h.Look());
			// Three Forward presses from page 1 reach page 4, and each one shows that page's
			// header.
			for (int page = 2; page <= 4; page++)
			{
				h.Run("press ForwardButton");
				Assert.Contains("panel HelpPage" + page + ":\n  text HeaderText \"HOW TO PLAY", h.Look());
			}
			h.Run("press BackwardButton");
			Assert.Contains("panel HelpPage3:", h.Look());
			h.Run("press QuitButton");
			string look = h.Look();
			Assert.Contains("panel MainMenuPanel:", look);
			Assert.DoesNotContain("panel Help", look);
		}

		// Job 7
		[Fact]
		public void QuitPromptCancelsWithCancelOrEscapeAndOkQuits()
		{
			Host h = new Host();
			// On the main menu QuitButton opens a confirmation prompt instead of quitting.
			h.Run("press QuitButton");
			string look = h.Look();
			Assert.Contains("text HeaderText \"Leaving Game...\"", look);
			Assert.Contains("text BodyText \"Really leave the Game /  and quit ?\"", look);
			h.Run("press CancelButton");
			Assert.DoesNotContain("Leaving Game", h.Look());
			// Escape toggles the prompt: on the menu it opens it, on the prompt it closes it.
			// Three presses therefore leave it open, and QuitRequested stays false because only
			// OkButton confirms.
			h.Run("key Escape");
			Assert.Contains("Leaving Game...", h.Look());
			h.Run("key Escape");
			Assert.DoesNotContain("Leaving Game", h.Look());
			h.Run("key Escape");
			Assert.False(h.QuitRequested);
			// OK logs the exit and sets QuitRequested without throwing.
			string log = h.Run("press OkButton");
			Assert.Contains("exiting...", log);
			Assert.DoesNotContain("Exception", log);
			Assert.True(h.QuitRequested);
		}

		// Job 9
		[Fact]
		public void WebsiteAndFullVersionButtonsOpenTheirUrls()
		{
			Host h = new Host();
			// The log returned by Run records each OpenURL call together with its address.
			Assert.Contains("OpenURL: http://apps.game-studio.example/", h.Run("press WebsiteButton"));
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=org.telrazo.YetisportsRemake", h.Run("press GetFullVersionButton"));
		}

		// Job 10
		[Fact]
		public void PlayShowsLoadingFadesTheMusicAndLoadsTheGame()
		{
			Host h = new Host();
			// The button is pressed directly inside Play.Capture rather than through Run. That way
			// the screen can be read before the frame ends, when the loading panel has replaced
			// the menu and the music is gone.
			GameObject play = System.Linq.Enumerable.First(Engine.SceneObjects, o => o.name == "PlayButton");
			Play.Capture(() => UIManager.instance.Press(play));			// what shows before the frame ends
			string look = h.Look();
			Assert.Contains("panel guiLoadingScreenPanel:\n  text LoadingText \"LOADING...\"", look);
			Assert.DoesNotContain("MainMenuPanel", look);
			Assert.DoesNotContain("music:", look);
			// Waiting one frame of about 16 ms lets the load finish. The game scene then shows
			// level select and plays its own track.
			h.Run("wait 0.016");
			Assert.Equal("scene_Game", Engine.loadedLevelName);
			look = h.Look();
			Assert.Contains("panel LevelSelectPanel:", look);
			Assert.Contains("music: music_game", look);
		}
	}

	/// <summary>
	/// These facts cover the rules behind the jobs: the name fallbacks, the reserved delete name,
	/// Escape navigation and the music setting carried into the game.
	/// </summary>
	public class LaunchRulesTests
	{
		public LaunchRulesTests() { TestSetup.FreshEngine(); }

		// An empty name falls back to the stored one; "DeleteLocalScores" erases the local scores
		// and the name, which then falls back to "Flying Penguin".
		[Fact]
		public void EmptyNameFallsBackAndDeleteLocalScoresErases()
		{
			// The stored name comes from an earlier score. An empty typed name then keeps it
			// instead of replacing it.
			GameScore earlier = new GameScore(2);
			earlier.playerName = "Bob";
			earlier.AddResult(1500);
			Host h = new Host();
			h.Run("press EditButton");
			h.Run("type ");
			h.Run("press PlayButton");
			Assert.Equal("Bob", GameController.instance.gameScore.playerName);

			// "DeleteLocalScores" is taken as a command, not a name. The press stays on the launch
			// scene, the local scores are erased and the field falls back to the default name.
			h = new Host();
			h.Run("press EditButton");
			h.Run("type DeleteLocalScores");
			Assert.Contains("GameScore: Local scores deleted...", h.Run("press PlayButton"));
			Assert.Equal("scene_Launch", Engine.loadedLevelName);
			Assert.Contains("field PlayerNameField \"Flying Penguin\"", h.Look());
			h.Run("press HighScoresButton");
			string look = h.Look();
			Assert.DoesNotContain("Bob", look);
			Assert.Contains("10. *WereWolf*  100", look);
			// Rereading the preferences file shows that the erase was saved, not just held in
			// memory.
			PlayerPrefs.path = PlayerPrefs.path;
			Assert.Equal(GameScore.DefaultName, new GameScore(2).playerName);
		}

		// Escape closes each sub-panel back to the main menu, and on the main menu asks to quit.
		[Fact]
		public void EscapeReturnsFromEachPanelToTheMainMenu()
		{
			Host h = new Host();
			// StartsWith checks that the main menu is the first panel on screen once Escape has
			// closed each sub-panel.
			foreach (string button in new[] { "HighScoresButton", "AboutButton", "HelpButton" })
			{
				h.Run("press " + button);
				Assert.DoesNotContain("MainMenuPanel", h.Look());
				h.Run("key Escape");
				string look = h.Look();
				Assert.StartsWith("panel MainMenuPanel:", look);
				Assert.DoesNotContain("Leaving Game", look);
			}
			h.Run("key Escape");
			Assert.Contains("Leaving Game...", h.Look());
		}

		// Music switched off in the menu stays off in the game scene.
		[Fact]
		public void MusicOffStaysOffInTheGame()
		{
			Host h = new Host();
			// The music setting goes off here and is held by PersistenceHandler, which the game
			// scene reads after PlayButton loads it.
			h.Run("press MusicToggle");
			h.Run("press PlayButton");
			Assert.Equal("scene_Game", Engine.loadedLevelName);
			Assert.DoesNotContain("music:", h.Look());
			Assert.False(PersistenceHandler.instance.musicEnabled);
		}
	}
}
