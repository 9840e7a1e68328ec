using Xunit;

public class StartTests
{
	[Fact]
	public void TheStartLoadsTheLoadScreenAndWakesTheWizard()
	{
		string output = PlayerRun.Run("wait 1;screen");
		Assert.Contains("== scene loadScreen", output);
		Assert.Contains("[server] POST /User/AuthenticateMobileUser/", output);
	}
}
