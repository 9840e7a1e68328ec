using System.IO;
using Xunit;

public class BoostersTests
{
	const string PlayLevel3 = PlayerRun.ToTheMap + "click LevelButton3;wait 1;click PlayButton;wait 3;";

	/// <summary>
	/// A data folder of a player who has reached a level (the server's CurrentLevel is the last level won) with these
	/// coins and boosts (id: amount; 22 tap, 21 swap, 23 cross, 20 five moves, 6 colour bomb, 5 cherry bomb, 7 two moves).
	/// Tap unlocks at level 10, the pre-game boosters at 14. The first gem seed popup counts as seen. Other players of
	/// the server may follow (their user objects, each after a comma).
	/// </summary>
	public static string Reached(int levelWon, int coins, string boosts = "\"22\":3,\"20\":3,\"21\":3,\"23\":3,\"6\":1,\"5\":1,\"7\":1", string otherUsers = "")
	{
		string data = PlayerRun.NewDataFolder();
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"HaveGottenSeed\":1},\"Strings\":{\"MobileId\":\"tester\"}}");
		File.WriteAllText(Path.Combine(data, "server.json"), "{\"NextId\":1002,\"Users\":[{\"UserId\":1001,\"Token\":\"t\",\"DeviceId\":\"tester\",\"Coins\":" + coins
			+ ",\"Lives\":5,\"CurrentLevel\":" + levelWon + ",\"Boosts\":{" + boosts + "}}" + otherUsers + "]}");
		return data;
	}

	[Fact]
	public void ATapBoosterSmashesTheTappedCandyAndItsCountGoesDownOnTheAccount()
	{
		string output = PlayerRun.Run(PlayLevel3 + "screen;click Booster1;screen;swipe 3 3 up;screen;"
			+ "click PauseButton;wait 1;click PauseCanvas(Clone) ShowExitMenu;wait 1;click ExitCanvas(Clone) Confirm;wait 4", Reached(9, 20));
		Assert.Contains("boosters: Booster1 Tap 3  Booster2 Swap locked  Booster3 Cross locked  Booster4 ExtraMoves 3", output);
		Assert.Contains("boosters: Booster1 Tap 2(on)", output);
		// The green candy at 3,3 is smashed and its column falls; no move is spent.
		Assert.Contains("  B   B   R   G   O   O   G  ", output);
		Assert.Contains("  B   B   R   Y   O   O   G  ", output);
		Assert.Contains("score 30  stars 0 (1000/10000/20000)  moves 10", output);
		Assert.Contains("boosters: Booster1 Tap 2  Booster2", output);
		Assert.Contains("[server] 200 /lateupload/UpdateBoosts/ {\"BoostId\":22,\"Amount\":2}", output);
	}

	[Fact]
	public void ATapOffTheBoardPutsTheChosenBoosterBackUnspent()
	{
		string output = PlayerRun.Run(PlayLevel3 + "click Booster1;screen;swipe 3 12 up;screen", Reached(9, 20));
		Assert.Contains("boosters: Booster1 Tap 2(on)", output);
		Assert.DoesNotContain("USE_BOOST", output);
		Assert.Contains("score 0  stars 0 (1000/10000/20000)  moves 10", output);
		Assert.Contains("boosters: Booster1 Tap 3  Booster2", output);
	}

	[Fact]
	public void ABoosterAtZeroIsNotUsedButOffersToBuyItWithCoins()
	{
		string output = PlayerRun.Run(PlayLevel3 + "click Booster1;swipe 3 3 up;screen;click BoosterInfoCanvas(Clone) Buy;wait 1;screen;swipe 3 3 up;screen",
			Reached(9, 20, "\"22\":0,\"20\":3"));
		Assert.Contains("boosters: Booster1 Tap +  Booster2", output);
		Assert.Contains("BoostName: Hammer", output);
		Assert.Contains("Price: 9", output);
		Assert.Contains("score 0  stars 0", output);
		// Bought: 9 coins spent, three taps given, and the booster is chosen at once.
		Assert.Contains("late upload USE_COINS : 9", output);
		Assert.Contains("boosters: Booster1 Tap 2(on)", output);
		Assert.Contains("score 30  stars 0", output);
	}

	[Fact]
	public void ALockedBoosterTappedShowsWhatItIs()
	{
		string output = PlayerRun.Run(PlayLevel3 + "click Booster2;wait 1;screen", Reached(9, 20, "\"22\":3,\"20\":3"));
		Assert.DoesNotContain("error:", output);
		Assert.Contains("BoostName: Swap", output);
	}

	[Fact]
	public void WithTooFewCoinsNothingIsBought()
	{
		string output = PlayerRun.Run(PlayLevel3 + "click Booster1;click BoosterInfoCanvas(Clone) Buy;wait 1;screen", Reached(9, 5, "\"22\":0,\"20\":3"));
		Assert.Contains("Price: 9", output);
		Assert.DoesNotContain("USE_COINS", output);
		Assert.DoesNotContain("WIN_BOOST", output);
		Assert.Contains("boosters: Booster1 Tap +  Booster2", output);
	}

	[Fact]
	public void PreGameBoostersOpenFromLevel14AndAChosenOneIsSpentAndPlacedOnTheBoard()
	{
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton13;wait 1;click BoostButton3;screen;click CloseButton;wait 1;"
			+ "click LevelButton14;wait 1;click BoostButton3;screen;click PlayButton;wait 6;screen", Reached(13, 20));
		Assert.Contains("nothing happens on BoostButton3", output); // a slot without a booster is not interactable
		Assert.Contains("boosts: None None None", output);
		Assert.Contains("boosts: TwoExtraMoves CherryBomb ColorBomb(on)", output);
		Assert.Contains("late upload USE_BOOST : 6", output);
		// On level 14 the colour bomb lands beside a yellow candy (BoostHelper).
		Assert.Contains("  Y   R   Y   Y   G@  Y   Y  ", output);
		Assert.Contains("score 0  stars 0 (500/1500/3000)  moves 20", output);
	}

	[Fact]
	public void WinningALevelThatUnlocksABoosterShowsItAndGivesThree()
	{
		// Level 14 is won with its colour bomb swapped with the yellow candy beside it; the player reaches level 15.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton14;wait 1;screen;click BoostButton3;click PlayButton;wait 6;swipe 4 5 right;wait 30;screen;"
			+ "click Next;wait 6;screen", Reached(13, 20));
		Assert.Contains("Header: Level 14 complete!", output);
		// The cross booster unlocks at level 15 in A/B variant a, at 19 in variant b (a development build picks one).
		if (output.Contains("LevelText: Level 14.a"))
		{
			Assert.Contains("[NewBoosterUnlockedCanvas(Clone)]\n  DescriptionText: New booster: Cross Blast!", output.Replace("\r", ""));
			Assert.Contains("[server] 200 /lateupload/UpdateBoosts/ {\"BoostId\":23,\"Amount\":6}", output);
		}
		else
		{
			Assert.DoesNotContain("NewBoosterUnlockedCanvas", output);
		}
	}
}
