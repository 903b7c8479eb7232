// Tests of the project's own rules that need no scene: local scores, the score XML,
// level files and the per-turn game stats.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// GameScore reads and writes stored preferences. A second instance built for the same mode
	/// therefore reads back what the first one saved, which is how these facts check persistence.
	/// </summary>
	public class GameScoreTests
	{
		public GameScoreTests() { TestSetup.FreshEngine(); }

		static ScoreEntry[] Entries(GameScore gs, string name)
		{
			return gs.scoresLocal.Where(e => e.playerName == name).ToArray();
		}

		/// <summary>
		/// Checks that scores never rise along the list; the message names the first index where
		/// they do.
		/// </summary>
		static void AssertSorted(ScoreList list)
		{
			for (int i = 1; i < list.Count; i++) Assert.True(list[i - 1].score >= list[i].score, "list not sorted at " + i);
		}

		[Fact]
		public void AddResultKeepsHigherLevelScoreAndOneSortedEntry()
		{
			// Trace: level 0 takes 350, a lower 200 leaves it, and level 1 is raised to 500 while
			// 400 is refused. The total is 350 + 500 = 850.
			GameScore gs = new GameScore(3);
			gs.playerName = "Bob";
			Assert.Equal(350, gs.AddResult(350));
			Assert.Equal(350, gs.GetLevelHighScore());
			Assert.Equal(350, gs.AddResult(200));				// lower result: the high score stays
			Assert.Equal(350, gs.GetLevelHighScore(0));

			Assert.True(gs.SetLevelHighScore(1, 500));
			Assert.False(gs.SetLevelHighScore(1, 400));
			Assert.Equal(500, gs.GetLevelHighScore(1));
			Assert.Equal(850, gs.scoreTotal);					// level 2 (-1) is not summed

			// Adding 100 to level 0 changes nothing. The player's single local entry holds the
			// total of 850, and the default ten entries plus this one give 11.
			Assert.Equal(850, gs.AddResult(100));
			ScoreEntry[] bob = Entries(gs, "Bob");
			Assert.Single(bob);
			Assert.Equal(850, bob[0].score);
			Assert.Equal(11, gs.scoresLocal.Count);
			AssertSorted(gs.scoresLocal);
		}

		[Fact]
		public void ScoresAreSavedAndReadBackPerMode()
		{
			GameScore first = new GameScore(3);
			Assert.Equal(10, first.scoresLocal.Count);			// nothing saved: the default classic list
			Assert.Equal("*Bruno*", first.scoresLocal[0].playerName);
			Assert.Equal(GameScore.DefaultName, first.playerName);
			Assert.Equal(0, first.scoreTotal);

			first.playerName = "Bob";
			// Classic mode: level 2 holds 40 and level 0 holds 350, so the classic entry is
			// written with 390. Setting levelIndex to 1 switches to the extended list, where 500
			// more brings the total to 890.
			first.SetLevelHighScore(2, 40);
			first.AddResult(350);
			first.levelIndex = 1;
			Assert.Equal("*Bruno X*", first.scoresLocal[0].playerName);	// the extended list is its own
			first.AddResult(500);

			// Each list keeps the total it was last written with: 390 in the classic list and 890
			// in the extended one. scoreTotal sums every level, giving 890.
			GameScore second = new GameScore(3);
			Assert.Equal("Bob", second.playerName);
			Assert.Equal(350, second.GetLevelHighScore(0));
			Assert.Equal(500, second.GetLevelHighScore(1));
			Assert.Equal(890, second.scoreTotal);
			Assert.Equal(390, Entries(second, "Bob").Single().score);
			second.levelIndex = 1;
			Assert.Equal(890, Entries(second, "Bob").Single().score);
			Assert.Equal(11, second.scoresLocal.Count);
		}

		[Fact]
		public void NameWithUnderscoreKeepsItsEntryAcrossReload()
		{
			// An underscore in the name survives saving and reloading. The entry is updated from
			// 100 to 200 rather than duplicated, and it stays distinct from the same name spelt
			// with a space.
			GameScore gs = new GameScore(2);
			gs.playerName = "Ice_Man";
			gs.AddResult(100);
			gs = new GameScore(2);
			Assert.Single(Entries(gs, "Ice_Man"));
			gs.AddResult(200);
			gs = new GameScore(2);
			Assert.Equal(200, Entries(gs, "Ice_Man").Single().score);
			Assert.Empty(Entries(gs, "Ice Man"));
			Assert.Equal(11, gs.scoresLocal.Count);
		}

		[Fact]
		public void PlayerNameRules()
		{
			// A change of case only is ignored, and longer names are cut to 20 characters and
			// stored.
			GameScore gs = new GameScore(2);
			gs.playerName = "Bob";
			gs.playerName = "BOB";
			Assert.Equal("Bob", gs.playerName);					// a case-only change keeps the name

			gs.playerName = "A name far longer than twenty";
			Assert.Equal("A name far longer th", gs.playerName);
			Assert.Equal("A name far longer th", new GameScore(2).playerName);

			// Level scores are kept per name. Switching to another name reads that name's scores
			// (0), and switching back restores 300. The reserved delete name then resets to the
			// default, leaving only the ten defaults, on reload as well.
			gs.AddResult(300);
			gs.playerName = "Bob";
			Assert.Equal(0, gs.scoreTotal);						// a new name starts from its own level scores
			gs.playerName = "A name far longer than twenty";
			Assert.Equal(300, gs.scoreTotal);
			gs.playerName = "DeleteLocalScores";
			Assert.Equal(GameScore.DefaultName, gs.playerName);
			Assert.Empty(Entries(gs, "A name far longer th"));
			Assert.Equal(10, gs.scoresLocal.Count);
			GameScore reloaded = new GameScore(2);
			Assert.Equal(GameScore.DefaultName, reloaded.playerName);
			Assert.Empty(Entries(reloaded, "A name far longer th"));
		}
	}

	public class ScoreListTests
	{
		/// <summary>
		/// Builds an entry with a chosen score and games count for the list tests.
		/// </summary>
		static ScoreEntry Entry(string name, int score, int games)
		{
			ScoreEntry e = new ScoreEntry(name);
			e.score = score;
			e.gamesPlayed = games;
			return e;
		}

		[Fact]
		public void XmlRoundTripAsGameScoreReadsIt()
		{
			// A capacity-5 list is written under the group "topscore" and parsed as "player"
			// records, and Fill rebuilds it. Names, scores, games and play time survive, and
			// baseRank is written as the group's "baserank" attribute.
			ScoreList list = new ScoreList(5);
			list.Add(Entry("Ice Man Two", 900, 7));
			list.Add(Entry("Bob", 400, 3));
			list.Add(Entry("x_y", 10, 1));
			list.baseRank = 11;
			string xml = list.ToXML("topscore");

			Dictionary<string, string>[] parsed = new XMLParser().ParseString(xml, "topscore", "player");
			ScoreList back = new ScoreList(5);
			back.Fill(parsed);
			Assert.Equal(new[] { "Ice Man Two", "Bob", "x_y" }, back.Select(e => e.playerName));
			Assert.Equal(new[] { 900, 400, 10 }, back.Select(e => e.score));
			Assert.Equal(new[] { 7, 3, 1 }, back.Select(e => e.gamesPlayed));
			Assert.Equal(list[0].playedWhen, back[0].playedWhen);
			Assert.Equal("11", XMLParser.GetGroupAttribute(xml, "topscore", "baserank"));
			// The same XML is wrapped in a declaration, a comment and a doctype, which the parser
			// has to skip past.
			string doc = "<?xml version=\"1.0\"?>\n<!-- scores -->\n<!DOCTYPE lists>\n<lists>" + xml + "</lists>";
			Assert.Equal(3, new XMLParser().ParseString(doc, "topscore", "player").Length);	// the doctype is cut, not the rest

			// Fill keeps only as many parsed entries as the list's capacity: 2 of 3 here.
			ScoreList small = new ScoreList(2);
			small.Fill(parsed);
			Assert.Equal(2, small.Count);
		}

		[Fact]
		public void AppendCopyAndTrimDropsTheLowest()
		{
			// The full capacity-3 list holds 300, 100 and 200. Adding 150 drops the lowest, 100,
			// and leaves the list ordered a, c, d. Changing d afterwards leaves the stored copy at
			// 150.
			ScoreList list = new ScoreList(3);
			list.Add(Entry("a", 300, 1));
			list.Add(Entry("b", 100, 1));
			list.Add(Entry("c", 200, 1));
			ScoreEntry d = Entry("d", 150, 1);
			list.AppendCopyAndTrim(d);
			d.score = 999;
			Assert.Equal(new[] { "a", "c", "d" }, list.Select(e => e.playerName));
			Assert.Equal(150, list[2].score);					// a copy was stored

			list.AppendCopyAndTrim(Entry("e", 150, 1));		// ties with the lowest: the new one goes
			Assert.Equal(new[] { "a", "c", "d" }, list.Select(e => e.playerName));
		}
	}

	public class LevelHandlerTests
	{
		/// <summary>
		/// The level format is a name line, a description line, then
		/// "pingus,coins,treasures,timeLimit" and the item count. Each item follows on its own line
		/// as distance, height, type index, consumable flag (1 or 0) and value.
		/// </summary>
		const string Level =
			"Test Level\nGrab things\n2,3,1,60\n3\n" +
			"10.5,2,0,1,5\n20,3.5,1,0,10\n40,-1,2,1,2.5\n";

		/// <summary>
		/// Builds a handler on a fresh engine with no item prefabs and loads the Level text into
		/// it.
		/// </summary>
		static LevelHandler MakeHandler()
		{
			TestSetup.FreshEngine();
			LevelHandler lh = new GameObject("x").AddComponent<LevelHandler>();
			lh.itemPrefabs = new ItemHandler[0];
			lh.Create(new TextAsset("level", Level));
			return lh;
		}

		[Fact]
		public void HeaderIsReadOrNull()
		{
			LevelHandler.LevelInfoHeader h = LevelHandler.GetLevelInfoHeader(new TextAsset("l", Level));
			Assert.Equal("Test Level", h.name);
			Assert.Equal("Grab things", h.description);
			Assert.Equal(new[] { 2, 3, 1, 60, 3 }, new[] { h.pingusToPick, h.coinsToPick, h.treasuresToPick, h.timeLimit, h.itemCount });

			// A null asset, a non-numeric header field or missing header lines all give null
			// instead of a partial header.
			Assert.Null(LevelHandler.GetLevelInfoHeader(null));
			Assert.Null(LevelHandler.GetLevelInfoHeader(new TextAsset("l", "Name\nDesc\n2,x,1,60\n3\n")));
			Assert.Null(LevelHandler.GetLevelInfoHeader(new TextAsset("l", "Name\nDesc\n")));
		}

		[Fact]
		public void ItemsComeInOrderThenNull()
		{
			LevelHandler lh = MakeHandler();
			Assert.Equal(3, lh.itemCount);
			Assert.Equal(60, lh.timeLimit);
			// maxDistance is the largest item distance, 40.
			Assert.Equal(40f, lh.maxDistance);
			LevelHandler.Item a = lh.NextItem(), b = lh.NextItem(), c = lh.NextItem();
			Assert.Equal(new[] { 10.5f, 20f, 40f }, new[] { a.positionAtDistance, b.positionAtDistance, c.positionAtDistance });
			Assert.Equal(new[] { 2f, 3.5f, -1f }, new[] { a.positionAtHeight, b.positionAtHeight, c.positionAtHeight });
			Assert.Equal(new[] { 0, 1, 2 }, new[] { a.itemTypeIndex, b.itemTypeIndex, c.itemTypeIndex });
			Assert.Equal(new[] { true, false, true }, new[] { a.isConsumeable, b.isConsumeable, c.isConsumeable });
			Assert.Equal(new[] { 5f, 10f, 2.5f }, new[] { a.value, b.value, c.value });
			Assert.Equal(new[] { 0, 1, 2 }, new[] { a.index, b.index, c.index });
			// Without AutoLoop, NextItem returns null after the last item and the offset stays at
			// 0.
			Assert.Null(lh.NextItem());
			Assert.Equal(0f, lh.distanceOffset);
		}

		[Fact]
		public void AutoLoopWrapsWithDistanceOffset()
		{
			LevelHandler lh = MakeHandler();
			// With AutoLoop, the fourth call wraps back to the same first item object.
			lh.AutoLoop = true;
			LevelHandler.Item first = lh.NextItem(), second = lh.NextItem();
			lh.NextItem();
			Assert.Same(first, lh.NextItem());
			Assert.Same(second, lh.NextItem());
			// The delta is maxDistance divided by the item count, 40 / 3 ≈ 13.333, so the offset
			// after wrapping is about 53.333.
			Assert.Equal(40f + 40f / 3f, lh.distanceOffset, 4);	// past the last item plus one delta

			// Rewind clears the offset and starts the items again from the first.
			lh.Rewind();
			Assert.Equal(0f, lh.distanceOffset);
			Assert.Same(first, lh.NextItem());
		}
	}

	public class GameStatsTests
	{
		/// <summary>
		/// Builds GameStats around a bare GameController on a fresh engine.
		/// </summary>
		static GameController.GameStats Fresh()
		{
			TestSetup.FreshEngine();
			GameController gc = new GameObject("gc").AddComponent<GameController>();	// its Awake fails without a scene; logged
			return new GameController.GameStats(gc);
		}

		[Fact]
		public void EndTurnAddsDistanceAndResetsTurn()
		{
			GameController.GameStats s = Fresh();
			// EndTurn adds the turn's distance to the total (10 + 50 = 60) and zeroes the per-turn
			// counters. It also refills energy to StartEnergy, keeps the penguins and clears
			// timeOut.
			s.totalDistance = 10; s.currentDistance = 50;
			s.coinsPicked = 2; s.pingusPicked = 1; s.treasuresPicked = 1; s.timePassed = 5; s.solveTime = 4;
			s.energyLeft = 20; s.penguinsLeft = 3; s.levelSolved = false; s.timeOut = true;
			s.EndTurn();
			Assert.Equal(60f, s.totalDistance);
			Assert.Equal(0f, s.currentDistance);
			Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { s.coinsPicked, s.pingusPicked, s.treasuresPicked, s.timePassed, s.solveTime });
			Assert.Equal(GameController.GameStats.StartEnergy, s.energyLeft);
			Assert.Equal(3, s.penguinsLeft);
			Assert.True(s.levelSolved);							// not extended mode
			Assert.False(s.timeOut);
		}

		[Fact]
		public void EnergyAndPenguinsStayInBounds()
		{
			GameController.GameStats s = Fresh();
			// UseEnergy returns the amount actually used. With 6 left, a request for 10 uses 6 and
			// stops at 0.
			s.energyLeft = 10;
			Assert.Equal(4f, s.UseEnergy(4));
			Assert.Equal(6f, s.energyLeft);
			Assert.Equal(6f, s.UseEnergy(10));
			Assert.Equal(0f, s.energyLeft);

			// RecoverEnergy adds the amount but caps it at StartEnergy, so StartEnergy - 10 plus
			// 30 ends at StartEnergy.
			s.RecoverEnergy(30);
			Assert.Equal(30f, s.energyLeft);
			s.energyLeft = GameController.GameStats.StartEnergy - 10;
			s.RecoverEnergy(30);
			Assert.Equal(GameController.GameStats.StartEnergy, s.energyLeft);

			// KillPenguin returns the count left and never goes below zero.
			s.penguinsLeft = 1;
			Assert.Equal(0, s.KillPenguin());
			Assert.Equal(0, s.KillPenguin());
			Assert.Equal(0, s.penguinsLeft);
		}
	}
}
