using Xunit;

public class WorldMapTests
{
	[Fact]
	public void ANewPlayerSeesTheFirstWorldWithOnlyLevelOneOpen()
	{
		string output = PlayerRun.Run("wait 6;screen");
		Assert.Contains("== scene WorldScene", output);
		Assert.Contains("level 1  stars 0  current  CollectCandyMode", output);
		Assert.Contains("level 2  stars 0  locked", output);
		Assert.Contains("level 12  stars 0  locked  BossMode", output);
		Assert.Contains("avatar at level 1", output);
	}
}
