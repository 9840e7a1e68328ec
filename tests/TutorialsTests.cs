using Xunit;

public class TutorialsTests
{
	const string ToLevelOne = "wait 15;click DailyBonusCloseButton;wait 1;click ConnectToFacebookCanvas(Clone) Close;wait 1;click LevelButton1;wait 1;click PlayButton;wait 3;";
	const string TutorialSwipes = "swipe 4 4 up;swipe 0 3 right;swipe 1 3 down;swipe 0 5 right;swipe 5 3 up;swipe 5 4 up;";

	/// <summary>The screens printed, in order (the text after each "== scene").</summary>
	static string[] Screens(string output)
	{
		string[] parts = output.Split("== scene ");
		return parts[1..];
	}

	[Fact]
	public void ANewPlayerPlaysTheFirstLevelsTutorialToItsEndAndThenWinsTheLevel()
	{
		string[] s = Screens(PlayerRun.Run(ToLevelOne + "screen;swipe 4 4 up;screen;swipe 0 3 right;swipe 1 3 down;swipe 0 5 right;swipe 5 3 up;swipe 5 4 up;screen;"
			+ "wait 2;click TutorialDialogTop;wait 1;screen;swipe 5 4 left;wait 30;screen"));
		Assert.Equal(5, s.Length);
		Assert.Contains("Text: Swap two candies to make a row of three.", s[0]);
		Assert.Contains("moves 20", s[0]);
		Assert.Contains("SwipeArrow: swipe 4 4 up", s[0]);
		Assert.Contains("Text: Great! Now make another match.", s[1]);
		Assert.Contains("SwipeArrow: swipe 0 3 right", s[1]);
		Assert.Contains("moves 19", s[1]);
		Assert.Contains("Text: You've got it! Now finish the level.", s[2]);
		Assert.Contains("(Paused)", s[2]);
		Assert.Contains("moves 14", s[2]);
		Assert.DoesNotContain("You've got it!", s[3]);
		Assert.Contains("(WaitingForUserInput)", s[3]);
		Assert.Contains("Header: Level 1 complete!", s[4]);
	}

	[Fact]
	public void DuringATutorialOnlyTheAskedSwapIsTakenAndADialogWaitsASecondBeforeATapClosesIt()
	{
		string[] s = Screens(PlayerRun.Run(ToLevelOne + "swipe 0 3 right;screen;" + TutorialSwipes + "click TutorialDialogTop;screen"));
		// The swap the first state does not ask for is refused: no move spent, the same board, the same dialog.
		Assert.Contains("Text: Swap two candies to make a row of three.", s[0]);
		Assert.Contains("moves 20", s[0]);
		Assert.Contains("  G   Y   B   R   Y   R   B", s[0]);
		// A tap right after the last dialog shows does not close it.
		Assert.Contains("Text: You've got it! Now finish the level.", s[1]);
		Assert.Contains("(Paused)", s[1]);
	}

	[Fact]
	public void TheSecondLevelsTutorialShowsTheTargetsThenAsksForItsSwap()
	{
		string[] s = Screens(PlayerRun.Run(ToLevelOne + TutorialSwipes + "wait 2;click TutorialDialogTop;wait 1;swipe 5 4 left;wait 30;click Next;wait 8;click PlayButton;wait 3;screen;"
			+ "wait 2;click TutorialDialogTopRight;wait 1;swipe 5 3 up;screen;swipe 2 2 up;screen;wait 2;click TutorialDialogTopRight;wait 1;screen"));
		Assert.Contains("LevelText: Level 2", s[0]);
		Assert.Contains("Text: These are the candies you need this time.", s[0]);
		Assert.Contains("(Paused)", s[0]);
		// Tapped away, the dialog gives way to the swap it asks for; another swap is refused.
		Assert.Contains("Text: Match five in a row to make a rainbow candy!", s[1]);
		Assert.Contains("moves 18", s[1]);
		Assert.Contains("SwipeArrow: swipe 2 2 up", s[1]);
		Assert.Contains("Text: Great! Keep collecting the candies you need.", s[2]);
		Assert.Contains("collect blue 9, yellow 12", s[2]);
		Assert.DoesNotContain("Great! Keep collecting", s[3]);
		Assert.Contains("(WaitingForUserInput)", s[3]);
	}
}
