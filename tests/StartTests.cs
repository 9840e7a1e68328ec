/*
 * Starts the player with only screens and waits, and checks the sign-in and loading calls it
 * prints on the way to the world map. The second test runs the player twice on one data folder and
 * checks that the account is kept.
 */
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheStartSignsInLoadsTheUserAndGoesOnToTheWorldMap()
	{
		string output = PlayerRun.Run("screen;wait 5;screen");
		Assert.Contains("== scene loadScreen", output);
		Assert.Contains("[server] 200 /User/AuthenticateMobileUser/", output);
		Assert.Contains("[server] 200 /User/GetUserInfo/", output);
		Assert.Contains("[server] 200 /level/GetLevelStats/", output);
		Assert.Contains("== scene WorldScene", output);
	}

	[Fact]
	public void ASecondStartSignsInAsTheSamePlayer()
	{
		string data = PlayerRun.NewDataFolder();
		string first = PlayerRun.Run("wait 1", data);
		string second = PlayerRun.Run("wait 1", data);
		// Both runs print their user as JSON, and this reads the first UserId in each output.
		var user = new Regex("\"UserId\":(\\d+)");
		Assert.Equal(user.Match(first).Groups[1].Value, user.Match(second).Groups[1].Value);
		Assert.Equal("1001", user.Match(second).Groups[1].Value);
		// The second run must send the token that the first run received.
		Assert.Contains("Token=" + new Regex("\"Token\":\"(\\w+)\"").Match(first).Groups[1].Value, second);
	}
}
