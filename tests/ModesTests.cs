using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The game modes, each from the world map of a player who has finished the levels before it: the data folder holds
/// that player's server state and device prefs before the start, as a returning player's device and account would.
/// </summary>
public class ModesTests
{
	static string PlayerAtLevel(int level)
	{
		string data = PlayerRun.NewDataFolder();
		string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
		string levels = string.Join(",", Enumerable.Range(1, level - 1).Select(l => "\"" + l + "\":{\"Highscore\":3000,\"Stars\":3}"));
		File.WriteAllText(Path.Combine(data, "server.json"), "{\"Users\":[{\"UserId\":1001,\"Token\":\"t1\",\"DeviceId\":\"dev1\",\"CurrentLevel\":" + (level - 1)
			+ ",\"LifeTime\":\"" + now + "\",\"LastClaim\":\"" + now + "\",\"DailyBonusDay\":1,\"Levels\":{" + levels + "}}]}");
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"HaveGottenSeed\":1,\"ConnectToFacebookPromoHasShown\":1},\"Strings\":{\"MobileId\":\"dev1\",\"UserId\":\"1001\"}}");
		return data;
	}

	static string Play(int level, string commands)
	{
		return PlayerRun.Run("wait 12;click LevelButton" + level + ";wait 1;click PlayButton;wait 3;screen;" + commands, PlayerAtLevel(level));
	}

	[Fact]
	public void LocksOpenWhenTheirCandyIsMatchedAndTheLevelIsWonWhenNoneIsLeft()
	{
		string output = Play(6, "swipe 2 0 down;screen;swipe 0 0 right;screen;swipe 2 1 right");
		Assert.Contains("LocksLeft: x3", output);
		Assert.DoesNotContain("moves 19", output.Substring(0, output.IndexOf("> swipe 0 0 right")));
		Assert.Contains("  O   B   OL  OL  R   O   G", output);
		Assert.Contains("LocksLeft: x1", output);
		Assert.Contains("  B   G   O   O   R   O   G", output);
		Assert.Contains("Metrics: level_complete 6", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void BreakingABlockerLetsTheDigReachTheEndAndWins()
	{
		string output = Play(8, "swipe 0 3 right;screen");
		Assert.Contains("DigEndsLeft: 1", output);
		Assert.Contains("  BS  R~  B~  BX1 Yd  Yd  RE", output);
		Assert.Contains("  OS  R~  G~  O~  Y~  Y~  Re", output);
		Assert.Contains("Metrics: level_complete 8", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void AMatchBesideToffeeClearsItAndCountsDownTheTarget()
	{
		string output = Play(9, "swipe 6 4 down;screen");
		Assert.Contains("  Y   R   .T2 .T2 .T2 B   B", output);
		Assert.Contains("numLeft: 3", output);
		Assert.Contains("  Y   R   .T2 .T2 R   O   B", output);
		Assert.Contains("numLeft: 2", output);
	}

	[Fact]
	public void ToffeeLeftWhenTheMovesRunOutLosesTheLevel()
	{
		string output = Play(9, "swipe 6 4 down;swipe 2 2 right;swipe 0 3 down;swipe 0 2 right;swipe 0 3 down;swipe 1 4 down;swipe 0 5 right;swipe 2 0 right;swipe 0 0 down;swipe 2 0 right;swipe 2 0 down;swipe 1 0 down;swipe 3 0 down;swipe 3 0 right;swipe 3 1 right;swipe 0 0 down;swipe 2 2 down;swipe 5 1 right;swipe 5 0 down;swipe 1 1 right;screen");
		Assert.Contains("Metrics: level_failed 9", output);
		Assert.Contains("Header: So close!", output);
		Assert.Contains("numLeft: 1", output);
		Assert.Contains(".T1", output);
	}

	[Fact]
	public void CatchingEveryBanditWinsTheLevel()
	{
		string output = Play(11, "swipe 3 5 right;swipe 3 1 down;swipe 1 4 down;swipe 0 2 right;screen;swipe 4 4 right;swipe 3 0 right;swipe 4 0 down;swipe 3 0 right;screen");
		Assert.Contains("MinionsLeft: x1", output);
		Assert.Contains("MinionsLeft: x0", output);
		Assert.Contains("Metrics: level_complete 11", output);
		Assert.DoesNotContain("escaped", output);
	}

	[Fact]
	public void BanditsAreCaughtByMatchesAndOneThatClimbsOutLosesTheLevel()
	{
		string output = Play(11, "swipe 2 0 right;swipe 3 1 right;screen;swipe 2 0 down;swipe 2 1 right;swipe 1 1 right;swipe 3 1 down;swipe 1 0 down;swipe 2 0 right;swipe 1 0 right;screen");
		Assert.Contains("  Y   Rm  B   Bm  G   Ym  B", output);
		Assert.Contains("MinionsLeft: x3", output);
		Assert.Contains("MinionsLeft: x2", output);
		Assert.Contains("Metrics: level_failed 11", output);
		Assert.Contains("Header: A bandit escaped!", output);
		Assert.Contains("  R   B   R   Y   G   Ym  B", output);
	}

	[Fact]
	public void TheBossLevelPlacesTheBossWithItsHealthAndDangerousColours()
	{
		string output = Play(12, "");
		Assert.Contains("board 8x7", output);
		Assert.Contains("boss TutorialBoss health 20/20  colours red blue  sees", output);
	}

	[Fact]
	public void TheLanternBossIsHurtByItsColoursAndLocksACandyWhenItSeesAMove()
	{
		string output = Play(16, "swipe 0 1 down;wait 3;screen");
		Assert.Contains("boss FOVBoss health 25/25  colours red blue  sees 6,2 5,2 4,2 3,2 2,2 1,2 0,2 6,3", output);
		Assert.Contains("boss FOVBoss health 22/25", output);
		Assert.Contains("  R   GL  B   O   G   B   G   B", output);
	}

	[Fact]
	public void TheLanternBossIsBeatenByItsColoursAndMovesItsLanternEveryFiveMoves()
	{
		string output = Play(16, "swipe 4 0 down;swipe 0 0 right;swipe 1 0 right;swipe 1 0 right;swipe 3 0 down;screen;swipe 1 0 right;wait 2;screen");
		Assert.Contains("boss FOVBoss health 2/25  colours red blue  sees 6,2 5,2", output);
		Assert.Contains("boss FOVBoss health 0/25  colours red blue  sees 6,4 5,4", output);
		Assert.Contains("Metrics: level_complete 16", output);
	}

	[Fact]
	public void TheBossStillStandingWhenTheMovesRunOutLosesTheLevel()
	{
		string output = Play(16, "swipe 4 0 down;swipe 3 1 right;swipe 4 0 right;swipe 3 2 down;swipe 0 2 right;swipe 3 0 down;swipe 3 1 down;swipe 3 2 down;swipe 2 4 right;wait 2;screen;"
			+ "click GameFailedRetryCanvas(Clone) Close;wait 2;screen");
		Assert.Contains("Header: Out of moves!", output);
		Assert.Contains("Description: The boss is still standing.", output);
		Assert.Contains("boss FOVBoss health 8/25", output);
		Assert.Contains("HeaderLabel: Level 16 failed", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TheDoubleBossWatchesWithTwoLanterns()
	{
		string output = Play(20, "");
		Assert.Contains("boss DoubleFOVBoss health 8/8  colours yellow green  sees 1,4 2,4 3,4 4,4 5,4 6,4 1,5 2,5 3,5 4,5 5,5 6,5 1,2", output);
		Assert.Contains("  .K  G   R   B   R   R   B   .k", output);
	}

	[Fact]
	public void TheBanditBossSendsABanditFromASpawnerWhenItSeesAMove()
	{
		string output = Play(20, "swipe 2 2 right;wait 3;screen");
		Assert.Contains("  R   O   Ys  G   Y   Bs  O   O", output);
		Assert.Contains("  R   O   Ys  G   Y   Bms O   O", output);
	}

	[Fact]
	public void TheDoubleBossIsBeatenByItsColours()
	{
		string output = Play(20, "swipe 5 0 right;screen;swipe 5 0 right;swipe 3 0 down");
		Assert.Contains("boss DoubleFOVBoss health 2/8", output);
		Assert.Contains("Metrics: level_complete 20", output);
	}

	[Fact]
	public void MatchesBesideChocolateClearItAndTheLevelIsWonWhenNoneIsLeft()
	{
		string output = Play(18, "swipe 1 0 down;screen;swipe 4 4 down;screen");
		Assert.Contains("  O   .C  O   G   R   B   Y", output);
		Assert.Contains("ChocolateLeft: x1", output);
		Assert.Contains("ChocolateLeft: x0", output);
		Assert.Contains("Metrics: level_complete 18", output);
	}

	[Fact]
	public void ChocolateSpreadsAfterEachMoveThatClearsNoneAndOutOfMovesTheLevelIsLost()
	{
		string output = Play(18, "swipe 3 0 down;swipe 2 0 down;swipe 2 0 right;swipe 1 0 right;swipe 1 0 down;swipe 2 0 right;screen;"
			+ "click GameFailedRetryCanvas(Clone) Close;wait 2;screen");
		Assert.Contains("  O   .C  .C  G   .C  .C  .C", output);
		Assert.Contains("Header: Out of moves!", output);
		Assert.Contains("Description: Remove all cotton candy", output);
		Assert.Contains("HeaderLabel: Level 18 failed", output);
	}

	[Fact]
	public void CandiesFallThroughATeleportAndASpawnPointDropsItsQueuedCandies()
	{
		string output = Play(22, "swipe 0 4 up;screen;swipe 4 0 down;screen");
		Assert.Contains("  B   Y   Y   B   B   .P  O", output);
		Assert.Contains("  G   B   B)  Y   R   Y   G", output);
		// the blue at the teleport's way out was matched: the candy in its place can only have come through the teleport
		Assert.Contains("  G   O   R)  Y   R   Y   G", output);
		// the first of the spawn point's queue: a red exploding candy
		Assert.Contains("  R   G   G   B|  O   R*  O", output);
	}

	[Fact]
	public void ABridgePartBroughtDownOverTheGapBuildsTheNextPieceOfTheBridge()
	{
		string output = Play(23, "swipe 5 0 down;swipe 2 1 down;swipe 2 1 down;swipe 1 1 down;swipe 4 1 down;swipe 3 0 right;swipe 3 0 down;swipe 2 2 down;"
			+ "swipe 0 2 down;swipe 4 2 right;swipe 2 1 right;swipe 2 1 down;swipe 1 1 down;swipe 4 1 down;screen;swipe 1 4 right;screen");
		Assert.Contains("  B   .=  R   G   .=  R   R   .=  O", output);
		Assert.Contains("  Gb  Bb  Yb  Rb  Bb  Yb  .u  .u  .u", output);
		Assert.Contains("  Gb  Bb  Ob  Rb  Bb  Yb  Gb  .u  .u", output);
	}
}
