using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test plays level 14, which has 20 moves and stars at 500/1500/3000, and checks the printed
/// screens and sound lines.
/// </summary>
public class BoardTests
{
	// Level 14 with a pre-game booster: the cherry bomb (BoostButton2) or the colour bomb (BoostButton3).
	const string CherryOn14 = PlayerRun.ToTheMap + "click LevelButton14;wait 1;click BoostButton2;click PlayButton;wait 6;";
	const string ColourBombOn14 = PlayerRun.ToTheMap + "click LevelButton14;wait 1;click BoostButton3;click PlayButton;wait 6;";
	/// <summary>
	/// No pre-game booster here; the specials these tests need are made with Swap boosters on the
	/// board.
	/// </summary>
	const string Plain14 = PlayerRun.ToTheMap + "click LevelButton14;wait 1;click PlayButton;wait 6;";

	/// <summary>
	/// A data folder of a player who has won level 20 (the in-game Swap booster is open) with 20 coins, three taps,
	/// 99 swaps and one cherry bomb and one colour bomb. The first gem seed popup counts as seen.
	/// </summary>
	static string Reached20()
	{
		string data = PlayerRun.NewDataFolder();
		// MobileId is the same as the server user's DeviceId below. HaveGottenSeed marks the gem
		// seed popup as seen.
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"HaveGottenSeed\":1},\"Strings\":{\"MobileId\":\"tester\"}}");
		// Boost ids: 22 tap, 21 swap, 20 five moves, 6 colour bomb, 5 cherry bomb. CurrentLevel is
		// the last level won.
		File.WriteAllText(Path.Combine(data, "server.json"), "{\"NextId\":1002,\"Users\":[{\"UserId\":1001,\"Token\":\"t\",\"DeviceId\":\"tester\",\"Coins\":20,"
			+ "\"Lives\":5,\"CurrentLevel\":20,\"Boosts\":{\"22\":3,\"21\":99,\"20\":3,\"6\":1,\"5\":1}}]}");
		return data;
	}

	/// <summary>The candies of a screen's board, their colour letters sorted.</summary>
	static string Candies(string screen) => new string(Regex.Match(screen, @"board 7x7[^\n]*\n((?:  .*\n){7})").Groups[1].Value
		.Where(char.IsUpper).OrderBy(c => c).ToArray());

	[Fact]
	public void AColourBombSwappedWithACherryBombTurnsTheCherrysColourIntoBlasts()
	{
		// Five yellow in a row make a colour bomb at 3,5; the Swap booster brings the pre-game cherry bomb beside it.
		string output = PlayerRun.Run(CherryOn14 + "swipe 4 5 up;click Booster2;swipe 4 3 up;swipe 4 5 up;screen;swipe 3 5 right;screen", Reached20());
		string[] s = PlayerRun.Screens(output);
		// The 99 swaps less the one just used.
		Assert.Contains("Booster2 Swap 98", s[0]);
		Assert.Matches(@"\.@  B\*", s[0]);
		// Moves 19: the first swipe is a normal move taken from the 20. Swaps made with the
		// booster spend none.
		Assert.Contains("score 850  stars 1 (500/1500/3000)  moves 19", s[0]);
		Assert.Contains("collect yellow 5", s[0]);
		Assert.Contains("sound: ingame_cherry-rainbow", output);
		// One move spent; the blasts on every blue candy clear the rest of the yellow goal.
		Assert.Contains("score 4360  stars 3 (500/1500/3000)  moves 18", s[1]);
		Assert.Contains("collect yellow 0", s[1]);
		Assert.DoesNotContain("@", s[1]);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void AColourBombSwappedWithALineBlastTurnsTheLinesColourIntoLineBlasts()
	{
		// A swap booster that makes four in a row makes a line blast (1,5); a second one puts it beside the colour bomb.
		string output = PlayerRun.Run(ColourBombOn14 + "click Booster2;swipe 4 4 up;swipe 1 5 up;screen;click Booster2;swipe 1 5 up;swipe 3 5 up;screen;swipe 3 5 right;screen", Reached20());
		string[] s = PlayerRun.Screens(output);
		Assert.Matches(@"\n  .   Y\|  ", s[0]);
		// Still 20 moves, since both swaps so far were booster swaps.
		Assert.Contains("score 170  stars 0 (500/1500/3000)  moves 20", s[0]);
		Assert.Matches(@"Y\|  G@", s[1]);
		Assert.Contains("collect yellow 6", s[1]);
		Assert.Contains("sound: ingame_striped-rainbow", output);
		Assert.Contains("score 4520  stars 3 (500/1500/3000)  moves 19", s[2]);
		Assert.Contains("collect yellow 0", s[2]);
		Assert.DoesNotContain("ingame_cherry", output);
	}

	[Fact]
	public void ALineBlastSwappedWithACherryBombBlastsABroadCross()
	{
		string output = PlayerRun.Run(CherryOn14 + "click Booster2;swipe 4 4 up;swipe 1 5 up;click Booster2;swipe 4 1 up;swipe 2 5 up;screen;swipe 1 5 right;screen", Reached20());
		string[] s = PlayerRun.Screens(output);
		Assert.Matches(@"Y\|  B\*", s[0]);
		Assert.Contains("score 170  stars 0 (500/1500/3000)  moves 20", s[0]);
		Assert.Contains("sound: ingame_striped-cherry", output);
		Assert.Contains("score 4190  stars 3 (500/1500/3000)  moves 19", s[1]);
		// The combination uses up both specials.
		Assert.DoesNotContain("*", s[1]);
		Assert.DoesNotContain("|", s[1]);
	}

	[Fact]
	public void TwoLineBlastsSwappedTogetherClearTheirRowAndColumn()
	{
		// Two swap boosters make four in a row twice (yellow, then blue); a third puts the blue line beside the yellow one.
		string output = PlayerRun.Run(Plain14 + "click Booster2;swipe 4 4 up;swipe 1 5 up;click Booster2;swipe 2 3 up;swipe 2 1 up;"
			+ "click Booster2;swipe 2 3 up;swipe 2 5 up;screen;swipe 1 5 right;screen", Reached20());
		string[] s = PlayerRun.Screens(output);
		Assert.Matches(@"\n  R   Y\|  B\|  O   G   Y   Y  ", s[0]);
		Assert.Contains("score 940  stars 1 (500/1500/3000)  moves 20", s[0]);
		Assert.Contains("collect yellow 3", s[0]);
		Assert.Contains("sound: ingame_striped-striped", output);
		// Row 5 held the last three yellow candies the goal wants.
		Assert.Contains("score 2050  stars 2 (500/1500/3000)  moves 19", s[1]);
		Assert.Contains("collect yellow 0", s[1]);
		Assert.DoesNotContain("|", s[1]);
	}

	[Fact]
	public void TwoCherryBombsSwappedTogetherBlastTheSquareAroundThem()
	{
		// Two swap boosters make a yellow L (a cherry bomb) right beside the pre-game blue cherry bomb.
		string output = PlayerRun.Run(CherryOn14 + "click Booster2;swipe 6 0 up;swipe 0 3 up;click Booster2;swipe 6 2 up;swipe 0 5 up;screen;swipe 4 2 right;screen",
			Reached20());
		string[] s = PlayerRun.Screens(output);
		Assert.Matches(@"B\*  Y\*", s[0]);
		Assert.Contains("score 250  stars 0 (500/1500/3000)  moves 20", s[0]);
		Assert.Contains("sound: ingame_cherry-cherry", output);
		Assert.Contains("score 2540  stars 2 (500/1500/3000)  moves 19", s[1]);
		Assert.Contains("collect yellow 0", s[1]);
		Assert.DoesNotContain("B*", s[1]);
		Assert.DoesNotContain("Y*", s[1]);
	}

	[Fact]
	public void TwoColourBombsSwappedTogetherClearTheWholeBoard()
	{
		// The pre-game colour bomb is moved out of the yellow row; five yellow then make a second one.
		string output = PlayerRun.Run(ColourBombOn14 + "click Booster2;swipe 4 5 up;swipe 1 5 up;swipe 4 5 up;click Booster2;swipe 1 5 up;swipe 2 5 up;screen;swipe 2 5 right;screen",
			Reached20());
		string[] s = PlayerRun.Screens(output);
		Assert.Matches(@"G@  \.@", s[0]);
		// Moves 19: one normal swipe sits among the booster swaps.
		Assert.Contains("score 480  stars 0 (500/1500/3000)  moves 19", s[0]);
		Assert.Contains("sound: ingame_rainbow-rainbow", output);
		Assert.Contains("collect yellow 5", s[0]);
		Assert.Contains("score 1920  stars 2 (500/1500/3000)  moves 18", s[1]);
		Assert.Contains("collect yellow 0", s[1]);
		Assert.DoesNotContain("@", s[1]);
	}

	[Fact]
	public void ABoardWithNoMoveLeftIsShuffledWithTheSameCandiesAndCostsNoMove()
	{
		// On level 3 four swap boosters leave no swap that would match: the game shuffles the same candies at once.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton3;wait 1;click PlayButton;wait 4;screen;"
			+ "click Booster2;swipe 0 4 up;swipe 2 1 up;click Booster2;swipe 1 0 up;swipe 1 6 up;click Booster2;swipe 2 4 up;swipe 3 3 up;screen;"
			+ "click Booster2;swipe 4 6 up;swipe 5 3 up;screen;wait 8;screen", Reached20());
		string[] s = PlayerRun.Screens(output);
		// Exactly one shuffle, and it comes straight after the last swipe, before any wait.
		Assert.Single(Regex.Matches(output, "sound: ingame_shuffle"));
		Assert.Matches("sound: ingame_swipe\r?\nsound: ingame_shuffle", output);
		// Candies keeps only the sorted colour letters of the seven rows. Rows "  B*  R" and "  R
		// B" both give "BR", so the same candies in other places compare equal.
		Assert.Equal(Candies(s[0]), Candies(s[2]));
		// Compared from "board" on, so only the layout must differ, not the header lines.
		Assert.NotEqual(s[1].Substring(s[1].IndexOf("board")), s[2].Substring(s[2].IndexOf("board")));
		// Level 3 starts with 10 moves, and the shuffle has not taken one.
		Assert.Contains("score 0  stars 0 (1000/10000/20000)  moves 10", s[2]);
		// The shuffle leaves no match standing (nothing scored) and waits for the player.
		Assert.Contains("(WaitingForUserInput)", s[2]);
		// The new board has a move: the hint shows it.
		Assert.Contains("hint ", s[3]);
	}
}
