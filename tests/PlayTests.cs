/*
 * Runs level 3 in the player process and checks what a swap costs and scores, the win and loss
 * panels, the pause menu, the idle hint and a colour bomb, all from the printed screens. Each test
 * reaches the level through ToLevelThree on a fresh data folder, so no state carries between
 * tests. Several tests split the output on the Match3Scene header, where piece 0 is the text
 * printed before the first screen.
 */
using Xunit;

public class PlayTests
{
	// A new player on the map opens level 1, then the development build's debug panel switches to level 3 (a
	// collect-candy level with no tutorial: 7x7, 10 moves, 15 red to collect).
	const string ToLevelThree = PlayerRun.ToTheMap +
		"click LevelButton1;wait 1;click PlayButton;wait 3;click DebugButton;click DebugGUI OnBtnChangeLevel 2;wait 4;";

	[Fact]
	public void ALegalSwapMatchesScoresAndCostsAMoveAnIllegalOneCostsNothing()
	{
		string output = PlayerRun.Run(ToLevelThree + "screen;swipe 0 6 right;screen;swipe 2 0 down;screen");
		string[] screens = output.Split("== scene Match3Scene");
		// Three screen commands give four pieces, so screens[1] is the board before any swap.
		Assert.Equal(4, screens.Length);
		Assert.Contains("score 0  stars 0 (1000/10000/20000)  moves 10", screens[1]);
		// The swap at 0,6 is refused: score and moves are unchanged. The swap at 2,0 takes a move
		// and scores 170.
		Assert.Contains("score 0  stars 0 (1000/10000/20000)  moves 10", screens[2]);
		Assert.Contains("score 170  stars 0 (1000/10000/20000)  moves 9", screens[3]);
		Assert.Matches(@"\n  [A-Z]   G\|  ", screens[3]);
	}

	[Fact]
	public void WinningALevelShowsTheSuccessPanelUploadsTheScoreAndTheMapShowsItsStars()
	{
		// Four swaps win the level. The screen after Next shows the map with level 3 at 2 stars
		// and level 4 as the current level.
		string output = PlayerRun.Run(ToLevelThree + "swipe 3 3 right;swipe 4 1 down;swipe 4 4 down;swipe 4 3 right;wait 20;screen;click Next;wait 13;screen");
		Assert.Contains("Header: Level 3 complete!", output);
		Assert.Contains("score 17300  stars 2", output);
		Assert.Contains("[server] POST /level/UpdateLevelScore/", output);
		Assert.Contains("level 3  stars 2  open", output);
		Assert.Contains("level 4  stars 0  current", output);
		Assert.Contains("avatar at level 4", output);
	}

	[Fact]
	public void OutOfMovesOpensTheFailedPanelsAndTheBackKeyGoesOnToTheEnding()
	{
		// The debug panel leaves one move, so the swap at 2,0 ends the level. The last assert
		// checks that a lost level uploads no score.
		string output = PlayerRun.Run(ToLevelThree + "click DebugButton;click DebugGUI OnBtnOneMove;swipe 2 0 down;wait 12;screen;key escape;wait 1;screen");
		Assert.Contains("[GameFailedRetryCanvas(Clone)]", output);
		Assert.Contains("Header: Out of moves!", output);
		Assert.Contains("HeaderLabel: Level 3 failed", output);
		Assert.DoesNotContain("[server] POST /level/UpdateLevelScore/", output);
	}

	[Fact]
	public void TheBackKeyDuringPlayOpensThePauseMenu()
	{
		string output = PlayerRun.Run(ToLevelThree + "key escape;wait 1;screen");
		Assert.Contains("[PauseCanvas(Clone)]", output);
		Assert.Contains("board 7x7 (Paused)", output);
	}

	[Fact]
	public void AHintShowsAMoveOnlyAfterTheIdleTime()
	{
		// The screen at 3 seconds has no hint. The screen at 8 seconds has one.
		string output = PlayerRun.Run(ToLevelThree + "wait 3;screen;wait 5;screen");
		string[] screens = output.Split("== scene Match3Scene");
		Assert.DoesNotContain("hint ", screens[1]);
		Assert.Contains("hint 4,4 4,5 3,3", screens[2]);
	}

	[Fact]
	public void FiveInARowMakesAColourBombThatClearsTheColourItIsSwappedWith()
	{
		string output = PlayerRun.Run(ToLevelThree + "swipe 3 3 right;swipe 2 2 down;screen;swipe 4 1 left;screen");
		string[] screens = output.Split("== scene Match3Scene");
		// After two swaps the .@ token stands in this row, and 8 reds are left to collect.
		Assert.Contains("  Y   Y   O   R   .@  O   Y", screens[1]);
		Assert.Contains("collect red 8", screens[1]);
		// The third swap, at 4,1, brings the reds down to 2 and the moves to 7.
		Assert.Contains("collect red 2", screens[2]);
		Assert.Contains("moves 7", screens[2]);
	}
}
