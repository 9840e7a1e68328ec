/*
 * Checks lives, refills and coin purchases by running the player on a prepared folder with two
 * levels won, 20 coins and five lives. PlayAndLeave spends a life by starting level 3 and quitting
 * it, so repeating it counts the lives down. Counting level_started lines shows how many levels
 * really began. The last test instead calls the program's Main in this process with console input
 * and output redirected, so the pay-next setting made in the test reaches the purchase.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LivesStoreTests
{
	// Level 3 started from the map (a life spent) and left through the pause menu; level 1's tutorial keeps the pause button off.
	public const string PlayAndLeave = "click LevelButton3;wait 1;click PlayButton;wait 3;click PauseButton;wait 1;" +
		"click PauseCanvas(Clone) ShowExitMenu;wait 1;click ExitCanvas(Clone) Confirm;wait 6;";

	/// <summary>A player who has won levels 1 and 2, with 20 coins and five lives.</summary>
	public static string Player(string otherUsers = "") => BoostersTests.Reached(2, 20, otherUsers: otherUsers);

	[Fact]
	public void StartingALevelSpendsALifeAndWaitingBringsOneBack()
	{
		// Lives start at 5 and drop to 4 after one play, with the next life 19 minutes and some
		// seconds away. The second play leaves 3, and waiting 1200 seconds, twenty minutes, brings
		// one back to 4 with the timer again at 19:xx.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LifePanelButton;wait 1;screen;" + PlayAndLeave + "screen;" + PlayAndLeave + "wait 1200;screen", Player());
		string[] screens = PlayerRun.Screens(output);
		// Full lives: the life panel's button does nothing.
		Assert.Contains("Lives: 5", screens[0]);
		Assert.Contains("NextLife:  Full", screens[0]);
		Assert.DoesNotContain("RefillPrice", screens[0]);
		Assert.Contains("Lives: 4", screens[1]);
		Assert.Matches(new Regex(@"NextLife: 19:\d\d"), screens[1]);
		// The full-lives notification is scheduled when a life is spent.
		Assert.Matches(new Regex("Notification scheduled for .*: Your lives are full again"), output);
		// Two spent, one back after twenty minutes of play.
		Assert.Equal(2, Regex.Matches(output, "level_started").Count);
		Assert.Contains("Lives: 4", screens[2]);
		Assert.Matches(new Regex(@"NextLife: 19:\d\d"), screens[2]);
	}

	[Fact]
	public void TheCoinsPopupListsThePacksAndAPurchaseAnswersUnpaidWithNoCoinsAdded()
	{
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click CoinsButton;wait 1;screen;click FirstTimeOfferCanvas(Clone) Close True;wait 2;screen;" +
			"click CoinPack(Clone) Buy;wait 2;screen");
		string[] screens = PlayerRun.Screens(output);
		Assert.Contains("Offer: First purchase: double coins!", screens[0]);
		Assert.Contains("HeaderText: Bonus Coins", screens[1]);
		Assert.Contains("Price: 0.99 USD", screens[1]);
		Assert.Contains("Price: 39.99 USD", screens[1]);
		Assert.Contains("Amount: <color=yellow>x</color>510", screens[1]);
		Assert.Contains("Buying :candybandit.coins.510", output);
		Assert.Contains("Google billing: purchase of candybandit.coins.510 not paid", output);
		Assert.DoesNotContain("/shop/PurchaseCoins", output);
		Assert.Contains("Coins: 20", screens[2]);
	}
}

public class LivesStoreRuleTests
{
	const string PlayAndLeave = LivesStoreTests.PlayAndLeave;
	// The life panel (lives not full) opens the out-of-lives popup; its refill button buys full lives.
	const string Refill = "click LifePanelButton;wait 1;click RefillButton;wait 2;";

	[Fact]
	public void WithNoLivesALevelDoesNotStartAndOutOfLivesOpens()
	{
		// Five plays spend all five lives. A sixth click on level 3 must stay on the world map
		// with the refill offer at 9 coins and no pre-level screen, and there must be only five
		// level_started lines.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + string.Concat(Enumerable.Repeat(PlayAndLeave, 5)) + "click LevelButton3;wait 3;screen", LivesStoreTests.Player());
		string last = PlayerRun.Screens(output).Last();
		Assert.StartsWith("WorldScene", last);
		Assert.Contains("Lives: 0", last);
		Assert.Contains("RefillPrice: 9", last);
		Assert.DoesNotContain("prelevel:", last);
		Assert.Equal(5, Regex.Matches(output, "level_started").Count);
	}

	[Fact]
	public void InALevelWithNoLivesARestartOpensOutOfLivesAndARefillOffersTheLevelAgain()
	{
		// Four plays leave one life, and the fifth start spends it. Restarting from the pause menu
		// then finds no lives and opens the refill offer inside the level scene. After the refill
		// the pre-level screen shows again, while level_started still counts five.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + string.Concat(Enumerable.Repeat(PlayAndLeave, 4)) + "click LevelButton3;wait 1;click PlayButton;wait 3;" +
			"click PauseButton;wait 1;click PauseCanvas(Clone) ShowRestartMenu;wait 1;click RestartCanvas(Clone) Restart;wait 2;screen;click RefillButton;wait 2;screen", LivesStoreTests.Player());
		string[] screens = PlayerRun.Screens(output);
		Assert.StartsWith("Match3Scene", screens[0]);
		Assert.Contains("RefillPrice: 9", screens[0]);
		Assert.Contains("Coins: 20", screens[0]);
		Assert.Contains("prelevel: stars 0/3", screens[1]);
		Assert.DoesNotContain("RefillPrice", screens[1]);
		Assert.Equal(5, Regex.Matches(output, "level_started").Count);
	}

	[Fact]
	public void AskingFriendsForALifeNeedsFacebookThenSendsLifeRequests()
	{
		// The playing friends are appended after a comma to the player's user list. The first Ask
		// click, before connecting, finds no button. After connecting through the out-of-lives
		// popup, asking sends an app request and a SendRequest with gift type 2.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + PlayAndLeave + "click LifePanelButton;wait 1;click AskFriendsButton;click ConnectToFacebookButton;wait 3;" +
			"click AskFriendsButton;wait 2;screen;click AskFriendsForLifeCanvas(Clone) Ask;wait 3", LivesStoreTests.Player("," + FacebookWorld.FriendsWhoPlay));
		// Not connected: the ask button is hidden, the connect button shows.
		Assert.Contains("no such object on screen: AskFriendsButton", output);
		Assert.Contains("POST /User/AuthenticateFacebookMobileUser/", output);
		Assert.Contains("[AskFriendsForLifeCanvas(Clone)]", PlayerRun.Screens(output)[0]);
		Assert.Contains("FB.AppRequest to 100000000000002", output);
		Assert.Matches(new Regex(@"POST /Social/SendRequest/ .*GiftType=2\b"), output);
	}

	[Fact]
	public void ARefillFillsTheLivesUpToTheMaxForNineCoinsAndTooFewCoinsOfferTheStore()
	{
		// Five lives added to four stop at five.
		string[] screens = PlayerRun.Screens(PlayerRun.Run(PlayerRun.ToTheMap + PlayAndLeave + Refill + "screen;" + PlayAndLeave + Refill + "screen;" + PlayAndLeave + Refill + "screen", LivesStoreTests.Player()));
		// 20 coins minus 9 leaves 11, with lives back at 5, and a second refill leaves 2. With 2
		// coins the third refill cannot pay, so lives stay at 4 and the coin store opens with its
		// first-purchase offer.
		Assert.Contains("Lives: 5", screens[0]);
		Assert.Contains("Coins: 11", screens[0]);
		Assert.Contains("Lives: 5", screens[1]);
		Assert.Contains("Coins: 2", screens[1]);
		Assert.Contains("Lives: 4", screens[2]);
		Assert.Contains("Coins: 2", screens[2]);
		Assert.Contains("Offer: First purchase: double coins!", screens[2]);
	}

	[Fact]
	public void CoinsSpentReachTheServerAtTheNextSignIn()
	{
		string data = LivesStoreTests.Player();
		// The refill is made in a first run. The second run on the same folder must upload the 9
		// coins spent and show 11 coins.
		PlayerRun.Run(PlayerRun.ToTheMap + PlayAndLeave + Refill, data);
		string output = PlayerRun.Run("wait 15;screen", data);
		Assert.Matches(new Regex(@"POST /lateupload/ConsumeCoins/ .*Amount=9\b"), output);
		Assert.Contains("Coins: 11", PlayerRun.Screens(output)[0]);
	}

	[Fact]
	public void UnlimitedLifeTimeSpendsNoLife()
	{
		// Unlimited life time as the hidden treasure's prize gives it (LifeManager.SetUnlimitedLifeMinutes).
		string[] screens = PlayerRun.Screens(PlayerRun.Run(PlayerRun.ToTheMap + "click AdventureFrameworkGrandWizard SetUnlimitedLifeMinutes 30;" + PlayAndLeave + "screen", LivesStoreTests.Player()));
		// With 30 unlimited minutes set, the play spends no life, and the timer shows the
		// unlimited time left, at 29:xx.
		Assert.Contains("Lives: 5", screens[0]);
		Assert.Matches(new Regex(@"NextLife: 29:\d\d"), screens[0]);
	}
}

public class PaidPurchaseTests
{
	// The billing stand-in answers unpaid; only this test's own call, in the test's process, lets the next purchase pay.
	[Fact]
	public void APurchaseThatPaysIsVerifiedByTheServerAndItsCoinsAdded()
	{
		GoogleIAB.TestPaysNext();
		// Semicolons become line breaks so each command arrives as its own input line, and the
		// script ends with quit so Main returns.
		var input = new StringReader((PlayerRun.ToTheMap + "click CoinsButton;wait 1;click FirstTimeOfferCanvas(Clone) Close True;wait 2;" +
			"click CoinPack(Clone) Buy;wait 5;screen;quit").Replace(";", "\n"));
		var output = new StringWriter();
		// The current console reader and writer are kept and restored in finally, even if Main
		// throws, so later tests print to the usual console again.
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		Console.SetIn(input);
		Console.SetOut(output);
		try
		{
			Player.Program.Main(new[] { "--data", PlayerRun.NewDataFolder() });
		}
		finally
		{
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		string text = output.ToString();
		Assert.Contains("[server] 200 /shop/PurchaseCoinsGoogle/", text);
		Assert.Contains("coin_pack_purchased", text);
		Assert.Contains("Coins: 530", text);
	}
}
