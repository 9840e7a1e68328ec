/*
 * Drives the player program through semicolon-separated command scripts and checks the text it
 * prints. The tests cover the bakery, daily bonus, settings, Google Play sign-in, hidden treasure,
 * debug panel, back key, level ingredients, asking friends for ingredients and the rate prompt.
 * Each test prepares a data folder and passes it with its script to PlayerRun.Run. The folder
 * either comes from a short first run whose saved JSON files are then rewritten through
 * Saved.Edit, or is written outright by PlayerAtLevel. Many assertions search only the part of the
 * output after a given command or scene marker, so text printed earlier cannot satisfy them.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>A player's saved state (the server's file, the player's prefs), changed as the game would have left it.</summary>
static class Saved
{
	/// <summary>
	/// Reads the whole file, lets the caller change the parsed tree in place, then writes it back
	/// over the same file. The file must exist and hold valid JSON, or reading or parsing throws
	/// before anything is written.
	/// </summary>
	public static void Edit(string file, System.Action<JsonNode> edit)
	{
		JsonNode node = JsonNode.Parse(File.ReadAllText(file));
		edit(node);
		// The file is replaced with compact JSON, and keys the edit did not touch are written back
		// as they were parsed.
		File.WriteAllText(file, node.ToJsonString());
	}
}

public class CraftingTests
{

	/// <summary>A player who has reached level 14 with three sugar bowls, the coin gift already taken.</summary>
	static string PlayerAtTheBakery(string firstRecipeDone = null)
	{
		// When firstRecipeDone is given, it becomes the Finish time of recipe 1002, written as a
		// JSON string. With null, both recipe slots get a null Finish, so neither is in the oven.
		string data = PlayerRun.NewDataFolder();
		// A short first run leaves the server and prefs files that the two edits below read and
		// rewrite.
		PlayerRun.Run("wait 6", data);
		Saved.Edit(Path.Combine(data, "server.json"), s =>
		{
			// Only the first user in the list is changed, the one the first run created.
			JsonNode user = s["Users"][0];
			user["CurrentLevel"] = 14;
			// Boost key 152 holds the ingredient count; here it gives the three sugar bowls the
			// summary names.
			user["Boosts"]["152"] = 3;
			// The two recipe slots, the first one put in the oven long ago when a time is given.
			user["Recipes"] = JsonNode.Parse("[{\"Id\":1002,\"Type\":1,\"Finish\":" + (firstRecipeDone == null ? "null" : "\"" + firstRecipeDone + "\"") + "},{\"Id\":1003,\"Type\":2,\"Finish\":null}]");
			// NextId is set to 1004, one past the two recipe ids 1002 and 1003 written above.
			s["NextId"] = 1004;
		});
		Saved.Edit(Path.Combine(data, "PlayerPrefs.json"), p => p["Ints"]["HaveGottenSeed"] = 1);
		return data;
	}

	[Fact]
	public void ARecipeStartsWithItsIngredientsAndFinishesEarlyForCoins()
	{
		// Three sugar bowls are dragged onto Bowl1 one at a time. The second screen then shows the
		// bowl's timer and price, and clicking the bowl pays to finish the recipe early.
		string output = PlayerRun.Run(FacebookWorld.Connect
			+ "click BakeryIcon;wait 2;screen;"
			+ "click SugarBowl OnDrag;click Bowl1 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl1 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl1 OnDrop;wait 3;screen;"
			+ "click Bowl1 OnClick;wait 3;screen", PlayerAtTheBakery());
		Assert.Contains("[SecondaryMechanicCanvas(Clone)]\n  SugarBowlAmount: 3", output);
		// CraftRecipie must report recipe 1002 starting with 3600 seconds left. That is 60:00, so
		// after the few seconds of waits the timer reads between 00:59:50 and 00:59:59, and only
		// the prefix 00:59:5 is matched.
		Assert.Contains("[server] 200 /Crafting/CraftRecipie/ {\"RecipieId\":1002,\"TimeLeftUntilFinished\":3600}", output);
		Assert.Contains("Bowl1TimeLeft: 00:59:5", output);
		Assert.Contains("Bowl1PriceText: 5", output);
		// FinishRecipieV2 is matched only up to its Coins value. That value is 15 here against 20
		// in the collect test below, a gap equal to the price text of 5.
		Assert.Contains("[server] 200 /Crafting/FinishRecipieV2/ {\"Coins\":15", output);
		Assert.Contains("Description: Recipe complete: +2 Moves!", output);
		// Both ways of ending a recipe are expected to grant boost 7 with amount 2, alongside the
		// +2 Moves description.
		Assert.Contains("{\"BoostId\":7,\"Amount\":2}", output);
	}

	[Fact]
	public void ARecipeWhoseTimeIsUpIsCollectedWhenTheBakeryOpens()
	{
		// The Finish time given lies in the past, so the recipe is already done when the bakery
		// opens. CollectRecipie is expected without any click on the bowl.
		string output = PlayerRun.Run(FacebookWorld.Connect + "click BakeryIcon;wait 3;screen", PlayerAtTheBakery("2020-01-01T00:00:00Z"));
		Assert.Contains("[server] 200 /Crafting/CollectRecipie/ {\"Coins\":20", output);
		Assert.Contains("Description: Recipe complete: +2 Moves!", output);
		Assert.Contains("{\"BoostId\":7,\"Amount\":2}", output);
	}

	[Fact]
	public void ABowlStartsNothingWithoutAllItsIngredients()
	{
		// Bowl 2 needs two cherries as well: three sugar bowls and a cherry the player lacks start nothing.
		string output = PlayerRun.Run(FacebookWorld.Connect
			+ "click BakeryIcon;wait 2;click Cherry OnDrag;click Bowl2 OnDrop;"
			+ "click SugarBowl OnDrag;click Bowl2 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl2 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl2 OnDrop;wait 3;screen", PlayerAtTheBakery());
		// The drops are accepted with a sound, but neither the craft call nor a Bowl2 timer may
		// appear anywhere in the output.
		Assert.Contains("sound: bakery_ingrediense-to-bowl", output);
		Assert.DoesNotContain("CraftRecipie", output);
		Assert.DoesNotContain("Bowl2TimeLeft", output);
	}

	[Fact]
	public void TheBakeryIsLockedBeforeLevel14AndAsksForFacebookWithoutIt()
	{
		// This run gets no prepared folder, so it plays as a player below level 14: the plain icon
		// is absent and only the locked icon responds.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click BakeryIcon;click BakeryIconLocked;wait 1;screen");
		Assert.Contains("no such object on screen: BakeryIcon", output);
		Assert.Contains("[SecondaryMechanicLockedCanvas(Clone)]", output);

		// This run uses a level-14 player but never connects to Facebook, so opening the bakery
		// shows the connection prompt instead of the bakery canvas.
		output = PlayerRun.Run(PlayerRun.ToTheMap + "click BakeryIcon;wait 2;screen", PlayerAtTheBakery());
		Assert.DoesNotContain("[SecondaryMechanicCanvas(Clone)]", output);
		Assert.Contains("[ConnectionInfoCanvas(Clone)]", output);
	}
}

public class ExtrasTests
{

	[Fact]
	public void TheDailyBonusIsClaimedOnceAndNotAgainTheSameDay()
	{
		string data = PlayerRun.NewDataFolder();
		// Both runs share one folder. The first spins, claims and closes the bonus; the second
		// starts from the saved state and must report the claimed day and show no spin button.
		string first = PlayerRun.Run("wait 15;click SpinButton;wait 1;click SpinButton;wait 8;screen;click SpinButton;wait 2", data);
		Assert.Contains("[server] 200 /User/ClaimDailyBonus/ {\"Day\":1,\"DailyBonus\":0}", first);
		Assert.Contains("SpinButton: Claim", first);
		Assert.Contains("WonText: You won", first);
		string second = PlayerRun.Run("wait 15;screen", data);
		Assert.Contains("\"DailyBonus\":0", second);
		Assert.DoesNotContain("SpinButton", second);
	}

	[Fact]
	public void SoundMusicAndNotificationSettingsAreKeptAcrossARestart()
	{
		string data = PlayerRun.NewDataFolder();
		// Each toggle is clicked once from its on state, turning sound, music and notifications
		// off. The second run on the same folder must print no checkmark, no sound line and no
		// scheduled notification, showing that all three were saved.
		string first = PlayerRun.Run(PlayerRun.ToTheMap + "click SettingsButton;wait 1;screen;click SoundToggle;click MusicToggle;click NotificationToggle;wait 1", data);
		Assert.Contains("SoundCheckmark: Sound on", first);
		Assert.Contains("sound: music_worldmap", first);
		Assert.Contains("Notification scheduled", first);
		string second = PlayerRun.Run("wait 15;click DailyBonusCloseButton;wait 1;click SettingsButton;wait 1;screen", data);
		Assert.Contains("[SettingsCanvas(Clone)]", second);
		Assert.DoesNotContain("Checkmark", second);
		Assert.DoesNotContain("sound: ", second);
		Assert.DoesNotContain("Notification scheduled", second);
	}

	[Fact]
	public void GooglePlaySignsInFromTheSettingsThenShowsTheAchievementsReported()
	{
		// The first Google Play click, while signed out, signs in and reports the Facebook-connect
		// achievement. After settings are reopened, the same button reads Achievements and opens
		// the list with the one achievement reported.
		string output = PlayerRun.Run(FacebookWorld.Connect
			+ "click SettingsButton;wait 1;screen;click GooglePlay;wait 2;click SettingsButton;wait 1.5;screen;click GooglePlay");
		Assert.Contains("GooglePlay: Connect to Game Center", output);
		Assert.Contains("Social: achievement dev_achievement_facebookconnect progress 100", output);
		Assert.Contains("reported achievement FacebookConnect True", output);
		Assert.Contains("GooglePlay: Achievements", output);
		Assert.Contains("Social: achievements UI (1 reported)", output);
	}

	[Fact]
	public void TheHiddenTreasureOfTheBossLevelIsBoughtAndItsPrizesClaimed()
	{
		string data = PlayerRun.NewDataFolder();
		PlayerRun.Run("wait 6", data);
		// What the boss level leaves when its current level is won.
		Saved.Edit(Path.Combine(data, "PlayerPrefs.json"), p => p["Ints"]["hiddenTreasureTrigger"] = 12);
		// The trigger pref written above is picked up by this second run, which buys the treasure,
		// waits for it, then claims the prizes.
		string output = PlayerRun.Run("wait 3;screen;click TreasureBuyButton;wait 15;screen;click TreasureClaimButton;wait 3;screen", data);
		Assert.Contains("sound: special_treasure-chest", output);
		Assert.Contains("TreasureCost: 10", output);
		Assert.Contains("TreasureSlot1Text: x10", output);
		Assert.Contains("late upload WIN_BOOST : 22", output);
		// Only the last screen, taken after the claim, is searched, so the cost shown before
		// buying cannot satisfy the check.
		Assert.DoesNotContain("TreasureCost", output.Substring(output.LastIndexOf("== scene")));
	}

	[Fact]
	public void TheDebugPanelSwitchesTheLevelOnTheBoard()
	{
		// DebugNextLevel is clicked once before the debug panel is open, which must print that no
		// such object is on screen. After DebugButton opens the panel, the second click switches
		// the board to level 2.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton1;wait 1;click PlayButton;wait 3;click DebugNextLevel;click DebugButton;click DebugNextLevel;wait 3;screen");
		Assert.Contains("no such object on screen: DebugNextLevel", output);
		Assert.Contains("Metrics: level_started 2", output);
		Assert.Contains("LevelText: Level 2", output);
	}

	[Fact]
	public void TheBackKeyOnTheMapOpensTheQuitPopupButNotOverAnotherPopup()
	{
		string output = PlayerRun.Run("wait 15;key escape;wait 3;screen;" + "click DailyBonusCloseButton;wait 1;click ConnectToFacebookCanvas(Clone) Close;wait 1;key escape;wait 3;screen");
		// The first escape comes while the daily bonus popup is still open and leaves the world
		// scene in place. After both popups are closed, the second escape opens the quit canvas in
		// the main menu scene. Splitting at the last scene marker keeps each check to its own
		// screen.
		int second = output.LastIndexOf("== scene");
		Assert.Contains("== scene WorldScene", output.Substring(0, second));
		Assert.Contains("== scene MainMenu", output.Substring(second));
		Assert.Contains("[QuitCanvas]", output.Substring(second));
	}
}

/// <summary>Ingredients collected in levels: the ingredient box, its count on the board, the reward at the end.</summary>
public class IngredientTests
{
	/// <summary>A player who has finished the levels before this one (the gem seed taken), with these device prefs (the Facebook promo seen).</summary>
	public static string PlayerAtLevel(int level, string prefs = ",\"ConnectToFacebookPromoHasShown\":1", string strings = "")
	{
		string data = PlayerRun.NewDataFolder();
		string now = System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
		// Every earlier level gets score 3000 and 3 stars, and CurrentLevel is level - 1. For
		// example, PlayerAtLevel(13) writes entries "1" through "12" with CurrentLevel 12, while
		// level 1 gives an empty range and an empty Levels object.
		string levels = string.Join(",", Enumerable.Range(1, level - 1).Select(l => "\"" + l + "\":{\"Highscore\":3000,\"Stars\":3}"));
		// LifeTime and LastClaim are both set to the current UTC time in ISO form with a trailing
		// Z.
		File.WriteAllText(Path.Combine(data, "server.json"), "{\"Users\":[{\"UserId\":1001,\"Token\":\"t1\",\"DeviceId\":\"dev1\",\"CurrentLevel\":" + (level - 1)
			+ ",\"LifeTime\":\"" + now + "\",\"LastClaim\":\"" + now + "\",\"DailyBonusDay\":1,\"Levels\":{" + levels + "}}]}");
		// prefs and strings are pasted straight after the first key of Ints and Strings, so any
		// non-empty value must start with a comma. The empty string leaves
		// ConnectToFacebookPromoHasShown unset.
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"HaveGottenSeed\":1" + prefs + "},\"Strings\":{\"MobileId\":\"dev1\",\"UserId\":\"1001\"" + strings + "}}");
		return data;
	}

	const string PlayLevel13 = "wait 12;click LevelButton13;wait 1;click PlayButton;wait 3;";
	// Level 13's tutorial asks for the one swap that matches its ingredient box; a tap closes the dialog that follows.
	const string CollectTheBox = "swipe 0 0 right;swipe 5 2 down;wait 2;screen;click TutorialDialogTop;wait 1;";

	[Fact]
	public void TheBoxOfLevel13IsCollectedByTheAskedMatchRewardedAtTheWinAndNotTaughtAgain()
	{
		string output = PlayerRun.Run(PlayLevel13 + "screen;" + CollectTheBox + "click DebugButton;click DebugFinish;wait 30;screen;click Retry;wait 1;click PlayButton;wait 4;screen", PlayerAtLevel(13));
		// Splitting at the scene marker leaves the text before the first screen in element 0, so
		// screens[1] is the first screen taken, right after the level starts.
		string[] screens = output.Split("== scene");
		Assert.Contains("Text: Match next to an ingredient to collect it!", screens[1]);
		Assert.DoesNotContain("IngredientsCollected", screens[1]);
		Assert.Contains("IngredientsCollected: 1", screens[2]);
		Assert.Contains("Text: Your ingredients show up here.", screens[2]);
		// The sugar bowl (level 13's ingredient) is added at the win.
		Assert.Contains("Header: Level 13 complete!", screens[3]);
		Assert.Contains("[server] 200 /lateupload/UpdateBoosts/ {\"BoostId\":152,\"Amount\":1}", output);
		// Played again in the same session, the level is on its cool-down: no tutorial, nothing collected yet.
		Assert.Contains("LevelText: Level 13", screens[4]);
		Assert.DoesNotContain("Match next to an ingredient", screens[4]);
		Assert.DoesNotContain("IngredientsCollected", screens[4]);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void AfterLevel13TheBakeryTeachesABoosterBakedFromTheGivenIngredientsThenUsedOnLevel14()
	{
		const string Drop = "click SugarBowl OnDrag;click Bowl1 OnDrop;wait 1;";
		// With empty prefs the Facebook promo appears on the map, and the script answers it with
		// Connect, which the bakery requires.
		string output = PlayerRun.Run("wait 12;click ConnectToFacebookCanvas(Clone) Connect;wait 3;" + PlayLevel13 + CollectTheBox + "click DebugButton;click DebugFinish;wait 30;click Next;wait 8;screen;"
			+ "click BakeryIcon;wait 3;click BakeryTutorialDialog;wait 1;click BakeryTutorialDialog;wait 1;" + Drop + Drop + Drop + "wait 2;screen;click Bowl1 OnClick;wait 3;screen;"
			+ "click RecipeCompleteCanvas(Clone) Close;wait 3;click BoostButton3;wait 1;screen;click PlayButton;wait 4;screen", PlayerAtLevel(13, ""));
		Assert.Contains("Text: Welcome to the bakery! Bake boosters here.", output);
		Assert.Contains("Text: Baking takes a while. Come back when it's done!", output);
		Assert.Contains("Bowl1PriceText: 0", output);
		Assert.Contains("Description: Recipe complete: Rainbow Candy!", output);
		Assert.Contains("Text: Now tap Play and try it out!", output);
		// The boost list must show the third booster already switched on, and starting the level
		// uploads its use as USE_BOOST 6.
		Assert.Contains("boosts: TwoExtraMoves CherryBomb ColorBomb(on)", output);
		Assert.Contains("late upload USE_BOOST : 6", output);
		Assert.Contains("LevelText: Level 14", output.Substring(output.LastIndexOf("== scene")));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void LeavingTheLevelWarnsOfTheIngredientAndLosesIt()
	{
		string output = PlayerRun.Run(PlayLevel13 + CollectTheBox + "click PauseButton;wait 1;click PauseCanvas(Clone) ShowExitMenu;wait 1;screen;click ExitCanvas(Clone) Confirm;wait 6;screen", PlayerAtLevel(13));
		Assert.Contains("IngredientsNoticeText: You have collected 1 ingredient.", output);
		Assert.Contains("IngredientsNoticeInfo: If you quit now, you lose it.", output);
		Assert.Contains("== scene WorldScene", output.Substring(output.IndexOf("> click ExitCanvas(Clone) Confirm")));
		// No upload naming boost 152 may appear, since quitting loses the collected ingredient.
		Assert.DoesNotContain("BoostId=152", output);
	}

	[Fact]
	public void BoxesFallingOnLevel14AreCountedAndReachTheBakery()
	{
		// Level 14 drops boxes in its middle column; the ninth move wins. Which ingredient a box holds is drawn.
		string output = PlayerRun.Run("wait 12;click ConnectToFacebookCanvas(Clone) Connect;wait 3;click LevelButton14;wait 1;click PlayButton;wait 3;"
			+ "swipe 6 1 down;swipe 3 4 right;swipe 5 0 down;swipe 4 1 down;swipe 1 1 right;swipe 1 1 down;swipe 1 1 right;swipe 3 0 down;wait 2;screen;swipe 1 1 down;wait 30;"
			+ "click Next;wait 8;click NewBoosterUnlockedCanvas(Clone) Close;wait 1;click BakeryIcon;wait 3;screen", PlayerAtLevel(14, ""));
		Assert.Contains("IngredientsCollected: 1", output);
		Assert.Contains("Metrics: level_complete 14", output);
		// The ingredient a box holds is drawn, so the upload may name any of boosts 150, 151 or
		// 152. The bakery line is matched against any of the three ingredient names.
		Assert.Matches("200 /lateupload/UpdateBoosts/ \\{\"BoostId\":15[012],\"Amount\":1\\}", output);
		Assert.Matches("\\[SecondaryMechanicCanvas\\(Clone\\)\\]\n  (Cherry|ChocolateBar|SugarBowl)Amount: 1\n", output);
		Assert.DoesNotContain("Exception", output);
	}
}

/// <summary>Asking friends who play for an ingredient the bakery lacks.</summary>
public class AskForIngredientTests
{
	[Fact]
	public void AFriendWhoPlaysIsAskedForTheMissingCherryButNotForSugarBowlsInStock()
	{
		string data = FacebookWorld.DataWith(FacebookWorld.Friends);
		PlayerRun.Run("wait 6", data);
		// The player signs up at connect and takes id 1100 from NextId. The edit therefore looks
		// that id up among all users, since the entries ahead of it are the friends.
		Saved.Edit(Path.Combine(data, "server.json"), s =>
		{
			foreach (JsonNode user in s["Users"].AsArray())
			{
				if ((int)user["UserId"] == 1100)
				{
					user["CurrentLevel"] = 14;
					user["Boosts"]["152"] = 3;
				}
			}
		});
		Saved.Edit(Path.Combine(data, "PlayerPrefs.json"), p => p["Ints"]["HaveGottenSeed"] = 1);
		// Sugar bowls are in stock, so their ask button opens nothing. The cherry is missing, so
		// its button opens the ask canvas for Cherry.
		string output = PlayerRun.Run(FacebookWorld.Connect + "wait 9;click BakeryIcon;wait 3;click SugarBowlAskFriend;wait 1;screen;click CherryAskFriend;wait 1;screen;"
			+ "click AskButton;wait 1;click FriendItem(Clone);click AskButton;wait 2;screen", data);
		string[] screens = output.Split("== scene");
		Assert.DoesNotContain("AskFriendsForIngredientCanvas", screens[1]);
		// Only the friends who play are offered, none chosen at first: Ask then sends nothing.
		Assert.Contains("AskedIngredient: Cherry", screens[2]);
		Assert.Contains("friend [ ] Anna Baker", screens[2]);
		Assert.Contains("friend [ ] Ben Sugar", screens[2]);
		Assert.DoesNotContain("Clara", screens[2]);
		// Only the text before a friend is chosen is searched, so the request sent afterwards
		// cannot satisfy the check.
		Assert.DoesNotContain("FB.AppRequest", output.Substring(0, output.IndexOf("> click FriendItem(Clone)")));
		Assert.Contains("FB.AppRequest to 100000000000002: Can you send me a Cherry for my bakery?", output);
		// First throws if no SendRequest line was printed, failing the test there. Otherwise the
		// line must name friend user 1050 and gift type 151.
		string request = output.Split('\n').First(l => l.StartsWith("[server] POST /Social/SendRequest/"));
		Assert.Contains("Recipient=1050", request);
		Assert.Contains("GiftType=151", request);
		Assert.DoesNotContain("AskFriendsForIngredientCanvas", screens[3]);
		Assert.DoesNotContain("Exception", output);
	}
}

/// <summary>The rate-us prompt after a won level from 16 on, once the device's uses, events and days are enough.</summary>
public class RateUsTests
{
	// Nine starts and nine won levels from 16 on, the first start four days ago: this start and the next such win are the tenth.
	static string DueForRating(int level) => IngredientTests.PlayerAtLevel(level, ",\"ConnectToFacebookPromoHasShown\":1,\"UniRateUses\":9,\"UniRateEvents\":9",
		",\"UniRateFirstUse\":\"" + System.DateTime.Now.AddDays(-4).Ticks + "\"");

	/// <summary>
	/// Waits out the start, plays the level, finishes it through the debug panel, waits for the
	/// result, presses Next and takes a screen.
	/// </summary>
	static string WinLevel(int level) => "wait 12;click LevelButton" + level + ";wait 1;click PlayButton;wait 3;click DebugButton;click DebugFinish;wait 30;click Next;wait 2;screen;";

	[Fact]
	public void WinningLevel16PromptsForARatingThatOpensTheStore()
	{
		string output = PlayerRun.Run(WinLevel(16) + "click RateButton;wait 6;screen", DueForRating(16));
		Assert.Contains("[RateUsPanel(Clone)]", output);
		Assert.Contains("UniRate: open store market://details?id=com.norsano.candybandit", output);
		Assert.Contains("== scene WorldScene", output.Substring(output.IndexOf("> click RateButton")));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ALevelBefore16DoesNotCountTowardsThePrompt()
	{
		// Level 14 is won with both counters already at nine. The panel must not show, and the
		// saved UniRateEvents must still read 9, meaning the win was not counted. Spaces are
		// removed so the check holds however the prefs file is formatted.
		string data = DueForRating(14);
		string output = PlayerRun.Run(WinLevel(14) + "wait 4;screen", data);
		Assert.Contains("== scene WorldScene", output.Substring(output.IndexOf("> click Next")));
		Assert.DoesNotContain("RateUsPanel", output);
		Assert.Contains("\"UniRateEvents\":9", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")).Replace(" ", ""));
	}

	[Fact]
	public void DontAskAgainIsKeptWhenThePromptIsClosed()
	{
		string data = DueForRating(16);
		// Don't-ask-again is ticked before closing, and the saved prefs must then hold
		// UniRateDeclined 1.
		string output = PlayerRun.Run(WinLevel(16) + "click DontAskAgain;click CloseButton;wait 6;screen", data);
		Assert.Contains("[RateUsPanel(Clone)]", output);
		Assert.Contains("== scene WorldScene", output.Substring(output.IndexOf("> click CloseButton")));
		Assert.Contains("\"UniRateDeclined\":1", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")).Replace(" ", ""));
	}
}
