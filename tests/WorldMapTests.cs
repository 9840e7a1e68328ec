/*
 * Runs scripted command strings through PlayerRun.Run, with steps separated by semicolons, and
 * checks only whether given text appears in or is absent from the returned output, covering the
 * starting world map and clicks on open and locked level buttons.
 */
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

public class BeforeALevelTests
{

	[Fact]
	public void AnOpenLevelShowsItsInfoAndPlayLoadsTheBoardOfThatLevel()
	{
		// One run dumps the screen twice, so both the prelevel panel and the later Match3Scene
		// board must appear in this output.
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton1;wait 1;screen;click PlayButton;wait 3;screen");
		Assert.Contains("prelevel: stars 0/3  icons: CollectCandyIcons", output);
		Assert.Contains("Name: Anna", output);
		Assert.Contains("== scene Match3Scene", output);
		Assert.Contains("LevelText: Level 1", output);
		Assert.Contains("board 7x7", output);
	}

	[Fact]
	public void ALockedLevelDoesNotOpen()
	{
		string output = PlayerRun.Run(PlayerRun.ToTheMap + "click LevelButton2;wait 1;screen");
		// Only absence is checked, so no prelevel line and no switch to Match3Scene may appear.
		Assert.DoesNotContain("prelevel:", output);
		Assert.DoesNotContain("== scene Match3Scene", output);
	}
}
