using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>A player's saved state (the server's file, the player's prefs), changed as the game would have left it.</summary>
static class Saved
{
	public static void Edit(string file, System.Action<JsonNode> edit)
	{
		JsonNode node = JsonNode.Parse(File.ReadAllText(file));
		edit(node);
		File.WriteAllText(file, node.ToJsonString());
	}
}

public class CraftingTests
{

	/// <summary>A player who has reached level 14 with three sugar bowls, the coin gift already taken.</summary>
	static string PlayerAtTheBakery(string firstRecipeDone = null)
	{
		string data = PlayerRun.NewDataFolder();
		PlayerRun.Run("wait 6", data);
		Saved.Edit(Path.Combine(data, "server.json"), s =>
		{
			JsonNode user = s["Users"][0];
			user["CurrentLevel"] = 14;
			user["Boosts"]["152"] = 3;
			// The two recipe slots, the first one put in the oven long ago when a time is given.
			user["Recipes"] = JsonNode.Parse("[{\"Id\":1002,\"Type\":1,\"Finish\":" + (firstRecipeDone == null ? "null" : "\"" + firstRecipeDone + "\"") + "},{\"Id\":1003,\"Type\":2,\"Finish\":null}]");
			s["NextId"] = 1004;
		});
		Saved.Edit(Path.Combine(data, "PlayerPrefs.json"), p => p["Ints"]["HaveGottenSeed"] = 1);
		return data;
	}

	[Fact]
	public void ARecipeStartsWithItsIngredientsAndFinishesEarlyForCoins()
	{
		string output = PlayerRun.Run(FacebookWorld.ToThePromo + "click ConnectToFacebookCanvas(Clone) Connect;wait 3;"
			+ "click BakeryIcon;wait 2;screen;"
			+ "click SugarBowl OnDrag;click Bowl1 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl1 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl1 OnDrop;wait 3;screen;"
			+ "click Bowl1 OnClick;wait 3;screen", PlayerAtTheBakery());
		Assert.Contains("[SecondaryMechanicCanvas(Clone)]\n  SugarBowlAmount: 3", output);
		Assert.Contains("[server] 200 /Crafting/CraftRecipie/ {\"RecipieId\":1002,\"TimeLeftUntilFinished\":3600}", output);
		Assert.Contains("Bowl1TimeLeft: 00:59:5", output);
		Assert.Contains("Bowl1PriceText: 5", output);
		Assert.Contains("[server] 200 /Crafting/FinishRecipieV2/ {\"Coins\":15", output);
		Assert.Contains("Description: Recipe complete: +2 Moves!", output);
		Assert.Contains("{\"BoostId\":7,\"Amount\":2}", output);
	}

	[Fact]
	public void ARecipeWhoseTimeIsUpIsCollectedWhenTheBakeryOpens()
	{
		string output = PlayerRun.Run(FacebookWorld.ToThePromo + "click ConnectToFacebookCanvas(Clone) Connect;wait 3;click BakeryIcon;wait 3;screen", PlayerAtTheBakery("2020-01-01T00:00:00Z"));
		Assert.Contains("[server] 200 /Crafting/CollectRecipie/ {\"Coins\":20", output);
		Assert.Contains("Description: Recipe complete: +2 Moves!", output);
		Assert.Contains("{\"BoostId\":7,\"Amount\":2}", output);
	}

	[Fact]
	public void ABowlStartsNothingWithoutAllItsIngredients()
	{
		// Bowl 2 needs two cherries as well: three sugar bowls and a cherry the player lacks start nothing.
		string output = PlayerRun.Run(FacebookWorld.ToThePromo + "click ConnectToFacebookCanvas(Clone) Connect;wait 3;"
			+ "click BakeryIcon;wait 2;click Cherry OnDrag;click Bowl2 OnDrop;"
			+ "click SugarBowl OnDrag;click Bowl2 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl2 OnDrop;wait 1;click SugarBowl OnDrag;click Bowl2 OnDrop;wait 3;screen", PlayerAtTheBakery());
		Assert.Contains("sound: bakery_ingrediense-to-bowl", output);
		Assert.DoesNotContain("CraftRecipie", output);
		Assert.DoesNotContain("Bowl2TimeLeft", output);
	}

	[Fact]
	public void TheBakeryIsLockedBeforeLevel14AndAsksForFacebookWithoutIt()
	{
		string output = PlayerRun.Run(FacebookWorld.ToThePromo + "click ConnectToFacebookCanvas(Clone) Close;wait 1;click BakeryIcon;click BakeryIconLocked;wait 1;screen");
		Assert.Contains("no such object on screen: BakeryIcon", output);
		Assert.Contains("[SecondaryMechanicLockedCanvas(Clone)]", output);

		output = PlayerRun.Run(FacebookWorld.ToThePromo + "click ConnectToFacebookCanvas(Clone) Close;wait 1;click BakeryIcon;wait 2;screen", PlayerAtTheBakery());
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
		string output = PlayerRun.Run("wait 15;click DailyBonusCloseButton;wait 1;click ConnectToFacebookCanvas(Clone) Connect;wait 3;"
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
		string output = PlayerRun.Run("wait 3;screen;click TreasureBuyButton;wait 15;screen;click TreasureClaimButton;wait 3;screen", data);
		Assert.Contains("sound: special_treasure-chest", output);
		Assert.Contains("TreasureCost: 10", output);
		Assert.Contains("TreasureSlot1Text: x10", output);
		Assert.Contains("late upload WIN_BOOST : 22", output);
		Assert.DoesNotContain("TreasureCost", output.Substring(output.LastIndexOf("== scene")));
	}

	[Fact]
	public void TheDebugPanelSwitchesTheLevelOnTheBoard()
	{
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton1;wait 1;click PlayButton;wait 3;click DebugNextLevel;click DebugButton;click DebugNextLevel;wait 3;screen");
		Assert.Contains("no such object on screen: DebugNextLevel", output);
		Assert.Contains("Metrics: level_started 2", output);
		Assert.Contains("LevelText: Level 2", output);
	}

	[Fact]
	public void TheBackKeyOnTheMapOpensTheQuitPopupButNotOverAnotherPopup()
	{
		string output = PlayerRun.Run("wait 15;key escape;wait 3;screen;" + "click DailyBonusCloseButton;wait 1;click ConnectToFacebookCanvas(Clone) Close;wait 1;key escape;wait 3;screen");
		int second = output.LastIndexOf("== scene");
		Assert.Contains("== scene WorldScene", output.Substring(0, second));
		Assert.Contains("== scene MainMenu", output.Substring(second));
		Assert.Contains("[QuitCanvas]", output.Substring(second));
	}
}
