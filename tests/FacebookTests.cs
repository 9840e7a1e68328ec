/*
 * Writes server state files holding Facebook friends who already play, then checks connecting,
 * inviting, gifting, accepting lives, new-friend rewards, disconnecting and passing a friend's
 * score. FacebookWorld supplies the script prefixes and a JSON fragment of playing users. DataWith
 * wraps a fragment in braces and writes it as server.json in a new data folder before any run.
 * Tests add users, requests or gifts by string replacement or concatenation on that fragment, run
 * a script through PlayerRun.Run, then check the printed output. Effects on the server side are
 * checked in the state file read back after the run.
 */
using System.IO;
using Xunit;

/// <summary>Facebook: the friends of the stand-in's local player (Sam Player, 100000000000001) who play are players
/// of the server stand-in written into its state file (server.json in the data folder) before the start.</summary>
public static class FacebookWorld
{
	/// <summary>
	/// Waits out the game's start and closes the daily bonus popup, leaving the Facebook promo on
	/// screen.
	/// </summary>
	public const string ToThePromo = "wait 15;click DailyBonusCloseButton;wait 1;";
	/// <summary>
	/// Answers that promo with Connect and waits for sign-in; most tests in this file begin their
	/// script with this prefix.
	/// </summary>
	public const string Connect = ToThePromo + "click ConnectToFacebookCanvas(Clone) Connect;wait 3;";

	// Anna (level 3 done, 90000 on level 1) and Ben play; Clara, David and Eva do not. The new player gets id 1100.
	public const string FriendsWhoPlay = "{\"UserId\":1050,\"Token\":\"t-anna\",\"FacebookId\":\"100000000000002\",\"Name\":\"Anna Baker\",\"CurrentLevel\":3,\"Levels\":{\"1\":{\"Highscore\":90000,\"Stars\":3}}},"
		+ "{\"UserId\":1051,\"Token\":\"t-ben\",\"FacebookId\":\"100000000000003\",\"Name\":\"Ben Sugar\"}";
	/// <summary>
	/// This is a bare list of members, not a complete object: DataWith adds the outer braces. Tests
	/// splice extra users in by replacing the text that opens the Users array.
	/// </summary>
	public const string Friends = "\"NextId\":1100,\"Users\":[" + FriendsWhoPlay + "]";

	/// <summary>
	/// state becomes the whole server file once wrapped in braces, so it must be a valid object
	/// body without braces of its own.
	/// </summary>
	public static string DataWith(string state)
	{
		string data = PlayerRun.NewDataFolder();
		File.WriteAllText(Path.Combine(data, "server.json"), "{" + state + "}");
		return data;
	}
}

public class FacebookConnectTests
{
	[Fact]
	public void ConnectingFromTheMapSignsInThroughFacebookAndShowsTheFriendsWhoPlay()
	{
		// The friend list gives the level each player is on. User 1050, with CurrentLevel 3, shows
		// at level 4, and user 1051, with no CurrentLevel, shows at level 1.
		string output = PlayerRun.Run(FacebookWorld.Connect + "screen;click LevelButton1;wait 2;screen", FacebookWorld.DataWith(FacebookWorld.Friends));
		Assert.Contains("POST /User/AuthenticateFacebookMobileUser/", output);
		Assert.Contains("FacebookId=100000000000001", output);
		Assert.Contains("FriendsId=100000000000006", output);
		Assert.Contains("facebook: Sam Player (100000000000001)  friends 5  playing: Anna Baker at level 4, Ben Sugar at level 1", output);
		Assert.Contains("level 4 friend pictures 1: Anna Baker", output);
		// The level info lists Anna's score on level 1.
		Assert.Contains("Score: 90000", output);
		Assert.Contains("Name: Anna Bak.", output);
	}
}

public class FacebookFriendsTests
{
	[Fact]
	public void AnInviteGoesOnlyToTheFriendsChosen()
	{
		string output = PlayerRun.Run(FacebookWorld.Connect + "click LevelButton1;wait 2;click InviteFriends(Clone) InviteFriendsCanvas;wait 1;screen;"
			+ "click InviteFriendsCanvas(Clone) Invite;wait 1;click FriendItem(Clone);click InviteFriendsCanvas(Clone) Invite;wait 2",
			FacebookWorld.DataWith(FacebookWorld.Friends));
		// Only friends who do not play are offered, none chosen at first: Invite then sends nothing.
		Assert.Contains("friend [ ] Clara Toffee", output);
		Assert.DoesNotContain("friend [ ] Anna Baker", output);
		// Invite is pressed once with nobody chosen and again after one friend item is clicked.
		// Splitting at that click means the first half must hold no app request and the second
		// must hold one, followed by an UnlockHead upload.
		string[] parts = output.Split("> click FriendItem(Clone)");
		Assert.DoesNotContain("FB.AppRequest", parts[0]);
		Assert.Contains("FB.AppRequest to 100000000000004: ", parts[1]);
		Assert.Contains("POST /lateupload/UnlockHead/", parts[1]);
	}

	[Fact]
	public void AGiftSentToAFriendWhoAskedForHelpReachesTheServer()
	{
		// An open request from user 1050 to the new player 1100 makes the gifting item offer a
		// send. Sending must store a gift going the other way, from 1100 to 1050.
		string data = FacebookWorld.DataWith(FacebookWorld.Friends + ",\"Requests\":[{\"GiftId\":900,\"From\":1050,\"To\":1100,\"GiftType\":2,\"GiftValue\":1}]");
		string output = PlayerRun.Run(FacebookWorld.Connect + "click GiftingPanel;wait 1;screen;click GiftingItem(Clone) Send;wait 2", data);
		Assert.Contains("gift item: Anna Bak. needs your help!  [send]", output);
		Assert.Contains("FB.AppRequest to 100000000000002", output);
		Assert.Contains("200 /Social/SendGift/", output);
		// Spaces and line breaks are stripped so the substring check works whether the state file
		// is indented or not.
		string state = File.ReadAllText(Path.Combine(data, "server.json")).Replace(" ", "").Replace("\n", "").Replace("\r", "");
		Assert.Contains("\"From\":1100,\"To\":1050,\"GiftType\":2,\"GiftValue\":1", state);
	}

	[Fact]
	public void GiftsSentToTwoFriendsWhoAskedForHelpBothReachTheServer()
	{
		// One item holds both requests; the second gift goes out after the first friend's app request is done.
		string data = FacebookWorld.DataWith(FacebookWorld.Friends + ",\"Requests\":[{\"GiftId\":900,\"From\":1050,\"To\":1100,\"GiftType\":2,\"GiftValue\":1},"
			+ "{\"GiftId\":901,\"From\":1051,\"To\":1100,\"GiftType\":2,\"GiftValue\":1}]");
		// One Send click answers both requests. The app request to the second friend and both
		// stored gifts must appear. No AcceptGift call may appear, since nothing was received.
		string output = PlayerRun.Run(FacebookWorld.Connect + "click GiftingPanel;wait 1;click GiftingItem(Clone) Send;wait 3", data);
		Assert.Contains("FB.AppRequest to 100000000000003: Send", output);
		Assert.DoesNotContain("/Social/AcceptGift/", output);
		string state = File.ReadAllText(Path.Combine(data, "server.json")).Replace(" ", "").Replace("\n", "").Replace("\r", "");
		Assert.Contains("\"From\":1100,\"To\":1050,\"GiftType\":2,\"GiftValue\":1", state);
		Assert.Contains("\"From\":1100,\"To\":1051,\"GiftType\":2,\"GiftValue\":1", state);
	}

	[Fact]
	public void AnAcceptedLifeFromAFriendArrives()
	{
		// Sam already plays with 3 lives, the last one lost just now; Anna sent him a life.
		string sam = "{\"UserId\":1040,\"Token\":\"t-sam\",\"FacebookId\":\"100000000000001\",\"Name\":\"Sam Player\",\"Lives\":3,\"LifeTime\":\"" + System.DateTime.UtcNow.ToString("o") + "\"},";
		// The gift is addressed to 1040, the account spliced in at the front of Users, and
		// accepting it must raise Lives from 3 to 4.
		string data = FacebookWorld.DataWith(FacebookWorld.Friends.Replace("\"Users\":[", "\"Users\":[" + sam) + ",\"Gifts\":[{\"GiftId\":901,\"From\":1050,\"To\":1040,\"GiftType\":2,\"GiftValue\":1}]");
		string output = PlayerRun.Run(FacebookWorld.Connect + "click GiftingPanel;wait 1;screen;click GiftingItem(Clone) Accept;wait 2", data);
		Assert.Contains("gift item: Anna Bak. sent you a gift!  [accept]", output);
		Assert.Contains("200 /Social/AcceptGift/ {\"GiftId\":901,\"GiftType\":2,\"GiftValue\":1}", output);
		// Only output after the Accept click is searched, so lives printed before it cannot match.
		Assert.Contains("\"Lives\":4", output.Substring(output.IndexOf("> click GiftingItem(Clone) Accept")));
	}

	[Fact]
	public void FriendsWhoJoinedBringACoinReward()
	{
		// Sam already plays (two levels done) on another device; at connect Anna and Ben are new playing friends.
		string sam = "{\"UserId\":1040,\"Token\":\"t-sam\",\"FacebookId\":\"100000000000001\",\"Name\":\"Sam Player\",\"CurrentLevel\":2},";
		// After the new-friends popup appears, RewardGems must pay 20 coins through
		// RewardCoinsGoogle, and the coin count then reads 20.
		string output = PlayerRun.Run(FacebookWorld.Connect + "wait 9;screen;click NewFriends(Clone) RewardGems;wait 4;screen",
			FacebookWorld.DataWith(FacebookWorld.Friends.Replace("\"Users\":[", "\"Users\":[" + sam)));
		Assert.Contains("NewFriendsCoins: 20", output);
		Assert.Contains("200 /shop/RewardCoinsGoogle/ {\"Coins\":20,\"ResponseValue\":20", output);
		Assert.Contains("200 /lateupload/UpdateTexture/ {\"AvatarId\":0}", output);
		Assert.Contains("Coins: 20", output);
	}

	[Fact]
	public void WithoutFacebookTheGiftsPanelAsksToConnect()
	{
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click GiftingPanel;wait 1;screen");
		Assert.Contains("HeaderText: Facebook needed", output);
		Assert.DoesNotContain("[GiftingCanvas(Clone)]", output);
	}

	[Fact]
	public void DisconnectingUnlinksTheFacebookIdOnTheServer()
	{
		string data = FacebookWorld.DataWith(FacebookWorld.Friends);
		// The disconnect is sent by naming an object and its method in the script, not through a
		// button.
		string output = PlayerRun.Run(FacebookWorld.Connect + "click AdventureFrameworkGrandWizard SendDisconnectFacebookUser;wait 1", data);
		Assert.Contains("200 /User/DisconnectFacebookMobileUser/", output);
		string state = File.ReadAllText(Path.Combine(data, "server.json")).Replace(" ", "").Replace("\n", "").Replace("\r", "");
		// User 1100 must remain with its token, while the player's Facebook id may no longer
		// appear anywhere in the state.
		Assert.Contains("\"UserId\":1100,\"Token\"", state);
		Assert.DoesNotContain("100000000000001", state);
	}
}

public class FriendBeatenTests
{
	[Fact]
	public void PassingAFriendsScoreOnALevelShowsTheFriendBeatenPopupAndItsShare()
	{
		// Sam has finished levels 1 and 2; Anna scored 50 on level 3, which Sam then wins on its seeded board.
		string sam = "{\"UserId\":1040,\"Token\":\"t-sam\",\"FacebookId\":\"100000000000001\",\"Name\":\"Sam Player\",\"CurrentLevel\":2,\"Levels\":{\"1\":{\"Highscore\":3000,\"Stars\":1},\"2\":{\"Highscore\":4000,\"Stars\":2}}},";
		// The first replacement puts the player's account in front of the friends. The second
		// turns user 1050's level-1 score of 90000 into a level-3 score of 50, which the scripted
		// win must pass.
		string friends = FacebookWorld.Friends.Replace("\"Users\":[", "\"Users\":[" + sam).Replace("\"Levels\":{\"1\":{\"Highscore\":90000,\"Stars\":3}}", "\"Levels\":{\"3\":{\"Highscore\":50,\"Stars\":1}}");
		string output = PlayerRun.Run(FacebookWorld.Connect + "wait 9;click NewFriends(Clone) Close;wait 2;click LevelButton3;wait 2;click PlayButton;wait 4;"
			+ "swipe 3 3 right;swipe 4 1 down;swipe 4 4 down;swipe 4 3 right;wait 20;"
			+ "click Next;wait 2;screen;click FriendBeatenCanvas(Clone) Share;wait 2;screen", FacebookWorld.DataWith(friends));
		Assert.Contains("Text: You passed Anna Bak. on level 3!", output);
		Assert.Contains("FB.Feed: Candy Bandit", output);
		Assert.Contains("== scene WorldScene", output.Substring(output.IndexOf("> click FriendBeatenCanvas(Clone) Share")));
	}
}
