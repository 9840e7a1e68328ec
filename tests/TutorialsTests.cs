/*
 * Plays each level's tutorial in the player process and checks, screen by screen, the dialog text,
 * the swipe arrow, board rows, targets and moves left. Levels past the second start from
 * PlayerRun.AtLevel folders, where every earlier level is won, so the map opens on that level with
 * nothing to close first. The first two levels start from a new player's map. The commands wait
 * two seconds before each tap on a dialog, because a sooner tap leaves it open. They also send
 * swaps the current step does not ask for, to show these are refused. The tests for levels 10, 19
 * and 33 then read PlayerPrefs.json to see the tutorial marked as shown.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class TutorialsTests
{
	/// <summary>
	/// A new player's way onto the map, then into level 1. The last wait gives the level time to
	/// open before the next command.
	/// </summary>
	const string ToLevelOne = PlayerRun.ToTheMap + "click LevelButton1;wait 1;click PlayButton;wait 3;";
	/// <summary>
	/// The six swaps level 1's tutorial asks for, in order. After the last one the closing dialog
	/// is shown and play is paused.
	/// </summary>
	const string TutorialSwipes = "swipe 4 4 up;swipe 0 3 right;swipe 1 3 down;swipe 0 5 right;swipe 5 3 up;swipe 5 4 up;";

	[Fact]
	public void ANewPlayerPlaysTheFirstLevelsTutorialToItsEndAndThenWinsTheLevel()
	{
		// The commands give five screens: before any swap, after the first asked swap, after the
		// other five, after the closing dialog is tapped, and after the winning swap.
		string[] s = PlayerRun.Screens(PlayerRun.Run(ToLevelOne + "screen;swipe 4 4 up;screen;swipe 0 3 right;swipe 1 3 down;swipe 0 5 right;swipe 5 3 up;swipe 5 4 up;screen;"
			+ "wait 2;click TutorialDialogTop;wait 1;screen;swipe 5 4 left;wait 30;screen"));
		Assert.Equal(5, s.Length);
		Assert.Contains("Text: Swap two candies to make a row of three.", s[0]);
		Assert.Contains("moves 20", s[0]);
		Assert.Contains("SwipeArrow: swipe 4 4 up", s[0]);
		Assert.Contains("Text: Great! Now make another match.", s[1]);
		Assert.Contains("SwipeArrow: swipe 0 3 right", s[1]);
		Assert.Contains("moves 19", s[1]);
		Assert.Contains("Text: You've got it! Now finish the level.", s[2]);
		// The six tutorial swaps took the moves from 20 to 14, and the board is paused under the
		// last dialog.
		Assert.Contains("(Paused)", s[2]);
		Assert.Contains("moves 14", s[2]);
		Assert.DoesNotContain("You've got it!", s[3]);
		// Once the dialog is tapped, play waits for input and the dialog is gone.
		Assert.Contains("(WaitingForUserInput)", s[3]);
		Assert.Contains("Header: Level 1 complete!", s[4]);
	}

	[Fact]
	public void DuringATutorialOnlyTheAskedSwapIsTakenAndADialogWaitsASecondBeforeATapClosesIt()
	{
		// Unlike the first test, the tap comes right after the last tutorial swipe, with no wait.
		string[] s = PlayerRun.Screens(PlayerRun.Run(ToLevelOne + "swipe 0 3 right;screen;" + TutorialSwipes + "click TutorialDialogTop;screen"));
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
		// This finishes level 1 as the first test does. After Next, the Play button starts level
		// 2, as the first screen's level text shows. The swap at 5,3 comes before the asked one at
		// 2,2 and is refused.
		string[] s = PlayerRun.Screens(PlayerRun.Run(ToLevelOne + TutorialSwipes + "wait 2;click TutorialDialogTop;wait 1;swipe 5 4 left;wait 30;click Next;wait 8;click PlayButton;wait 3;screen;"
			+ "wait 2;click TutorialDialogTopRight;wait 1;swipe 5 3 up;screen;swipe 2 2 up;screen;wait 2;click TutorialDialogTopRight;wait 1;screen"));
		Assert.Contains("LevelText: Level 2", s[0]);
		Assert.Contains("Text: These are the candies you need this time.", s[0]);
		Assert.Contains("(Paused)", s[0]);
		// Tapped away, the dialog gives way to the swap it asks for; another swap is refused.
		Assert.Contains("Text: Match five in a row to make a rainbow candy!", s[1]);
		Assert.Contains("moves 18", s[1]);
		Assert.Contains("SwipeArrow: swipe 2 2 up", s[1]);
		Assert.Contains("Text: Great! Keep collecting the candies you need.", s[2]);
		// The asked swap changes these counts; the screen after the closing tap shows play waiting
		// for input.
		Assert.Contains("collect blue 9, yellow 12", s[2]);
		Assert.DoesNotContain("Great! Keep collecting", s[3]);
		Assert.Contains("(WaitingForUserInput)", s[3]);
	}

	/// <summary>
	/// Opens a level from a returning player's map. It is only used with AtLevel folders, which
	/// have no daily bonus or promo due, so there is nothing to close after the 12 seconds of
	/// waiting.
	/// </summary>
	static string PlayLevel(int level)
	{
		return "wait 12;click LevelButton" + level + ";wait 1;click PlayButton;wait 3;";
	}

	[Fact]
	public void TheTenthLevelsTutorialGivesAHammerAsksForItAndOneSmashAndIsNotShownAgain()
	{
		// The data folder is kept so that the prefs file the player wrote can be read at the end.
		string data = PlayerRun.AtLevel(10);
		// The first swipe with the hammer, at 2,2, is refused. The one at 4,4 smashes the candy
		// pointed at. After the next dialog, one ordinary swap is made. Then the level is left
		// through the pause and exit menus and started again from the map.
		string output = PlayerRun.Run(PlayLevel(10) + "screen;wait 2;click TutorialDialogMiddleTop;wait 1;click Booster2;wait 1;swipe 2 2 up;screen;swipe 4 4 up;wait 2;screen;"
			+ "wait 2;click TutorialDialogMiddleTop;wait 1;swipe 5 4 up;wait 3;screen;"
			+ "click PauseButton;wait 1;click PauseCanvas(Clone) ShowExitMenu;wait 1;click ExitCanvas(Clone) Confirm;wait 4;click LevelButton10;wait 1;click PlayButton;wait 3;wait 3;screen", data);
		string[] s = PlayerRun.Screens(output);
		Assert.Contains("Text: Here's a hammer booster for you!", s[0]);
		Assert.Contains("late upload WIN_BOOST : 22", output);
		// Before the hammer is chosen, one is held: Booster2 shows 1, and the first and third
		// boosters show + and locked.
		Assert.Contains("boosters: Booster1 ExtraMoves +  Booster2 Tap 1  Booster3 Swap locked", s[0]);
		// The hammer chosen, only the candy the tutorial points at can be smashed.
		Assert.Contains("Text: Smash this candy!", s[1]);
		// Choosing the hammer takes it from the count and marks it on.
		Assert.Contains("Booster2 Tap 0(on)", s[1]);
		Assert.Contains("score 0  stars 0", s[1]);
		Assert.Contains("Text: Great! Use boosters when you get stuck.", s[2]);
		Assert.Contains("collect blue 19, green 20, purple 10", s[2]);
		// After the smash the moves still read 20. The ordinary swap after it takes them to 19.
		Assert.Contains("moves 20", s[2]);
		Assert.DoesNotContain("\n  Text: ", s[3]);
		Assert.Contains("moves 19", s[3]);
		// The shown flag is written to the device prefs, which is what keeps the tutorial off the
		// second play.
		Assert.Contains("\"Tutorial10HasBeenShown\":\"true\"", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
		// Played again, the level starts without it.
		Assert.Contains("LevelText: Level 10", s[4]);
		Assert.DoesNotContain("\n  Text: ", s[4]);
		Assert.Contains("(WaitingForUserInput)", s[4]);
	}

	[Fact]
	public void TheBridgeAndBossTutorialsAskForTheirTwoSwapsAndEndOnTheirPanels()
	{
		// Level 7: the first dialog is tapped, then each of the two swaps is made when its arrow
		// asks for it. After the second swap the counter dialog shows, and a tap ends the
		// tutorial.
		string[] s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(7) + "screen;wait 2;click TutorialDialogTop;wait 1;screen;swipe 6 3 down;wait 3;screen;swipe 2 3 down;wait 3;screen;wait 2;click TutorialDialogTopRight;wait 1;screen", PlayerRun.AtLevel(7)));
		Assert.Contains("Text: The bridge is broken! Help me build it.", s[0]);
		Assert.Contains("Text: Match below the bridge part to move it down.", s[1]);
		Assert.Contains("SwipeArrow: swipe 6 3 down", s[1]);
		Assert.Contains("Text: Once more, right here!", s[2]);
		Assert.Contains("SwipeArrow: swipe 2 3 down", s[2]);
		// The first asked swap took one move (19). The second swap takes another (18 on the next
		// screen).
		Assert.Contains("moves 19", s[2]);
		Assert.Contains("Text: This shows how many bridge parts are left.", s[3]);
		Assert.Contains("moves 18", s[3]);
		Assert.DoesNotContain("\n  Text: ", s[4]);
		Assert.Contains("(WaitingForUserInput)", s[4]);

		// Level 12's boss tutorial alternates dialogs and asked swaps. Each tap on a middle dialog
		// comes two seconds after the screen that shows it.
		s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(12) + "screen;wait 2;click TutorialDialogMiddleTop;wait 1;screen;swipe 4 2 down;wait 3;screen;wait 2;click TutorialDialogMiddle;wait 1;screen;"
			+ "swipe 2 1 up;wait 3;screen;wait 2;click TutorialDialogMiddle;wait 1;screen", PlayerRun.AtLevel(12)));
		Assert.Contains("Text: The bandit boss has my candy! Stop him!", s[0]);
		Assert.Contains("Text: Match his colors to hit him.", s[1]);
		Assert.Contains("SwipeArrow: swipe 4 2 down", s[1]);
		Assert.Contains("Text: Empty his health bar to win.", s[2]);
		// The first asked swap took the boss from 20 to 17 health, and the second one takes it to
		// 14. That is 3 for each of these swaps.
		Assert.Contains("boss TutorialBoss health 17/20", s[2]);
		Assert.Contains("Text: Make a match right here!", s[3]);
		Assert.Contains("SwipeArrow: swipe 2 1 up", s[3]);
		Assert.Contains("Text: Well done! Keep hitting him.", s[4]);
		Assert.Contains("boss TutorialBoss health 14/20", s[4]);
		// Two swaps leave 23 moves, and the tap after this dialog hands the level to the player.
		Assert.Contains("moves 23", s[4]);
		Assert.DoesNotContain("\n  Text: ", s[5]);
		Assert.Contains("(WaitingForUserInput)", s[5]);
	}

	[Fact]
	public void TheFourthAndFifthLevelsTutorialsMakeAStripedCandyAndCollectACandyBag()
	{
		// Level 4's tutorial opens straight on its swipe step, so the swap is sent with no dialog
		// tap before it. Only the second dialog is tapped.
		string[] s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(4) + "screen;swipe 4 2 down;wait 3;screen;wait 2;click TutorialDialogMiddle;wait 1;screen", PlayerRun.AtLevel(4)));
		Assert.Contains("Text: Match four in a row to make a striped candy!", s[0]);
		Assert.Contains("SwipeArrow: swipe 4 2 down", s[0]);
		Assert.Contains("  R$  O   B   G   Y   O   B", s[0]);
		Assert.Contains("Text: Collect the candies shown above to finish.", s[1]);
		// The row after the asked swap differs from the starting row, and the targets are shown as
		// the dialog speaks of them.
		Assert.Contains("  O   Y   Y   R|  G   B   O", s[1]);
		Assert.Contains("collect red 11, green 15", s[1]);
		Assert.DoesNotContain("\n  Text: ", s[2]);
		Assert.Contains("(WaitingForUserInput)", s[2]);

		// Level 5 also opens on its swipe step. The swap at 3,3 right is the one asked for, and
		// one dialog tap ends the tutorial.
		s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(5) + "screen;swipe 3 3 right;wait 3;screen;wait 2;click TutorialDialogMiddleTop;wait 1;screen", PlayerRun.AtLevel(5)));
		Assert.Contains("Text: A candy bag! Match it to collect five candies.", s[0]);
		Assert.Contains("SwipeArrow: swipe 3 3 right", s[0]);
		Assert.Contains("  O   Y   R   Y$  O   R   O", s[0]);
		// Two yellow candies and the yellow bag's five.
		Assert.Contains("Text: Each candy bag counts as five candies.", s[1]);
		Assert.Contains("collect yellow 13, orange 15", s[1]);
		Assert.DoesNotContain("\n  Text: ", s[2]);
		Assert.Contains("(WaitingForUserInput)", s[2]);
	}

	[Fact]
	public void TheFifteenthLevelsTutorialPointsAtTheGoalAsksForOneSwapAndLeavesTheRestToThePlayer()
	{
		// Level 15: the first dialog is tapped, then the swap at 2,2 is sent before the asked one
		// at 4,2 and is refused. The closing dialog is tapped, and a last swap at 1,1 is made in
		// normal play.
		string[] s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(15) + "screen;wait 2;click TutorialDialogMiddleTop;wait 1;swipe 2 2 right;screen;swipe 4 2 down;wait 3;screen;"
			+ "wait 2;click TutorialDialogMiddleTop;wait 1;screen;swipe 1 1 left;wait 3;screen", PlayerRun.AtLevel(15)));
		Assert.Contains("Text: Check the goal up here first.", s[0]);
		Assert.Contains("(Paused)", s[0]);
		// The swap it does not ask for is refused.
		Assert.Contains("Text: Make a match right here.", s[1]);
		Assert.Contains("SwipeArrow: swipe 4 2 down", s[1]);
		// The refused swap left this row and the 20 moves as they were.
		Assert.Contains("  R   R   B   R   Y   B   O", s[1]);
		Assert.Contains("moves 20", s[1]);
		Assert.Contains("Text: Great! Now reach the goal.", s[2]);
		Assert.Contains("collect yellow 27", s[2]);
		Assert.Contains("moves 19", s[2]);
		Assert.DoesNotContain("\n  Text: ", s[3]);
		Assert.Contains("(WaitingForUserInput)", s[3]);
		// The swap made after the tutorial is taken like any other and costs a move, down from 19.
		Assert.Contains("moves 18", s[4]);
	}

	[Fact]
	public void TheSeventeenthLevelsTutorialShowsItsItemAndPointerThenAsksForTwoSwapsInTurn()
	{
		// Level 17: two dialogs are tapped first, the second with the pointer. The swap at 2,2 is
		// sent early and refused, then the asked swaps at 5,0 and 2,2 follow in turn. Two more
		// dialog taps end the tutorial.
		string[] s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(17) + "screen;wait 2;click TutorialDialogTop;wait 1;screen;wait 2;click TutorialDialogTop;wait 1;swipe 2 2 up;screen;"
			+ "swipe 5 0 down;wait 3;screen;swipe 2 2 up;wait 3;screen;wait 2;click TutorialDialogTop;wait 1;screen;wait 2;click TutorialDialogTop;wait 1;screen", PlayerRun.AtLevel(17)));
		Assert.Contains("Text: Something sweet is hiding here!", s[0]);
		Assert.Contains("  O&  B   G   Y   R   O   R", s[0]);
		Assert.Contains("(Paused)", s[0]);
		// The pointer is not shown under the first dialog; it is shown under the second dialog and
		// again after the second swap.
		Assert.DoesNotContain("Pointer:", s[0]);
		Assert.Contains("Text: Bring it down to the bottom to collect it.", s[1]);
		Assert.Contains("Pointer: shown", s[1]);
		// The second swap asked for is refused while the first is asked for.
		Assert.Contains("Text: Match here to move it down.", s[2]);
		Assert.Contains("SwipeArrow: swipe 5 0 down", s[2]);
		Assert.DoesNotContain("Pointer:", s[2]);
		// The row is the same as on the first screen, so the early swap at 2,2 changed nothing.
		Assert.Contains("  O&  B   G   Y   R   O   R", s[2]);
		Assert.Contains("moves 20", s[2]);
		Assert.Contains("Text: Again, right here!", s[3]);
		Assert.Contains("SwipeArrow: swipe 2 2 up", s[3]);
		// After the first asked swap the row has changed and one move is gone.
		Assert.Contains("  O&  B   G   Y   Y   O   B", s[3]);
		Assert.Contains("collect red 17, green 20", s[3]);
		Assert.Contains("moves 19", s[3]);
		Assert.Contains("Text: Almost there!", s[4]);
		Assert.Contains("Pointer: shown", s[4]);
		Assert.Contains("(Paused)", s[4]);
		// Both asked swaps spent a move, from 20 to 18, and the board is paused under the next
		// dialog.
		Assert.Contains("moves 18", s[4]);
		Assert.Contains("Text: Great! Do the same with the others.", s[5]);
		Assert.DoesNotContain("Pointer:", s[5]);
		Assert.DoesNotContain("\n  Text: ", s[6]);
		Assert.Contains("(WaitingForUserInput)", s[6]);
	}

	[Fact]
	public void TheNineteenthLevelsTutorialGivesACrossBlastAndClearsTheRowAndColumnOfTheCandyItPointsAt()
	{
		// The data folder is kept so that PlayerPrefs.json can be read after the run.
		string data = PlayerRun.AtLevel(19);
		// Booster3 is chosen with no dialog tap before it. The swipe at 2,2 is sent before the tap
		// the tutorial points at, at 4,4.
		string output = PlayerRun.Run(PlayLevel(19) + "screen;wait 2;click Booster3;wait 1;screen;swipe 2 2 up;swipe 4 4 up;wait 3;screen;wait 2;click TutorialDialogMiddleTop;wait 1;screen", data);
		string[] s = PlayerRun.Screens(output);
		Assert.Contains("Text: Here's a Cross Blast booster for you!", s[0]);
		Assert.Contains("Booster3 Cross 1", s[0]);
		Assert.Contains("Text: Tap a candy to clear its row and column.", s[1]);
		// Choosing the booster takes the one held and marks it on.
		Assert.Contains("Booster3 Cross 0(on)", s[1]);
		// The tap elsewhere is refused; row 4 and column 4 go (seven blue, four green), no move spent.
		Assert.Contains("late upload USE_BOOST : 23", output);
		Assert.Contains("Text: Great! More boosters wait in the shop.", s[2]);
		Assert.Contains("collect blue 18, green 21", s[2]);
		Assert.Contains("moves 20", s[2]);
		Assert.DoesNotContain("\n  Text: ", s[3]);
		Assert.Contains("(WaitingForUserInput)", s[3]);
		Assert.Contains("\"Tutorial19HasBeenShown\":\"true\"", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
	}

	[Fact]
	public void TheTwentyFirstLevelsTutorialOpensTwoOfItsThreeLocksWithTheSwapsItAsksFor()
	{
		// Level 21: one dialog tap, then the two asked swaps in turn, then a tap on the closing
		// dialog.
		string[] s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(21) + "screen;wait 2;click TutorialDialogTop;wait 1;screen;swipe 5 2 left;wait 3;screen;swipe 1 0 right;wait 3;screen;"
			+ "wait 2;click TutorialDialogMiddleTop;wait 1;screen", PlayerRun.AtLevel(21)));
		Assert.Contains("Text: See these marked candies? Let's clear them.", s[0]);
		Assert.Contains("LocksLeft: x3", s[0]);
		Assert.Contains("  O   Y   OL  B   GL  B   Y", s[0]);
		Assert.Contains("Text: Make a match here.", s[1]);
		Assert.Contains("SwipeArrow: swipe 5 2 left", s[1]);
		Assert.Contains("Text: One more, right here!", s[2]);
		Assert.Contains("SwipeArrow: swipe 1 0 right", s[2]);
		// The first asked swap opened one of the three locks and spent one move.
		Assert.Contains("LocksLeft: x2", s[2]);
		Assert.Contains("moves 19", s[2]);
		Assert.Contains("Text: Great! Clear the rest to win.", s[3]);
		Assert.Contains("LocksLeft: x1", s[3]);
		Assert.Contains("  O   YL  Y   G   B   G   R", s[3]);
		// The second swap opens another lock and spends another move. One lock is left for the
		// player.
		Assert.Contains("moves 18", s[3]);
		Assert.DoesNotContain("\n  Text: ", s[4]);
		Assert.Contains("(WaitingForUserInput)", s[4]);
	}

	[Fact]
	public void TheTwentyFourthLevelsTutorialHitsThreeBlobsWithItsSwapsAndTheLastOneGrowsWhenLeftAlone()
	{
		// Level 24: each dialog tap is followed by its asked swap, and the third swap is asked for
		// with no tap between. After the closing dialog, a swap at 2,3 is made in normal play.
		string[] s = PlayerRun.Screens(PlayerRun.Run(PlayLevel(24) + "screen;wait 2;click TutorialDialogMiddleTop;wait 1;screen;swipe 4 4 left;wait 3;screen;wait 2;click TutorialDialogMiddleTop;wait 1;screen;"
			+ "swipe 3 5 left;wait 3;screen;swipe 5 6 down;wait 3;screen;wait 2;click TutorialDialogMiddleTop;wait 1;swipe 2 3 up;wait 3;screen", PlayerRun.AtLevel(24)));
		Assert.Contains("Text: A minion blob is blocking the way!", s[0]);
		Assert.Contains("ChocolateLeft: x4", s[0]);
		Assert.Contains("  B   B   G   .C  B   R   O", s[0]);
		Assert.Contains("Text: Match next to the blob to shrink it.", s[1]);
		Assert.Contains("SwipeArrow: swipe 4 4 left", s[1]);
		Assert.Contains("Text: It grows if you leave it alone. Hurry!", s[2]);
		// The first asked swap took the blobs from 4 to 3.
		Assert.Contains("ChocolateLeft: x3", s[2]);
		Assert.Contains("Text: Match here to hit it.", s[3]);
		Assert.Contains("SwipeArrow: swipe 3 5 left", s[3]);
		Assert.Contains("Text: Once more!", s[4]);
		Assert.Contains("SwipeArrow: swipe 5 6 down", s[4]);
		Assert.Contains("ChocolateLeft: x2", s[4]);
		// The second asked swap takes them to 2 and the third to 1, each spending a move: 18, then
		// 17.
		Assert.Contains("moves 18", s[4]);
		Assert.Contains("Text: Remove every blob to win.", s[5]);
		Assert.Contains("ChocolateLeft: x1", s[5]);
		Assert.Contains("moves 17", s[5]);
		// Then normal play: a swap that hits no blob, and the blob left grows upwards.
		Assert.DoesNotContain("\n  Text: ", s[6]);
		Assert.Contains("moves 16", s[6]);
		// The swap at 2,3 cleared no blob, so the blob left grows: this row now holds a .C token,
		// and the moves are down to 16.
		Assert.Contains("  .C  G   O   O   R   Y   G", s[6]);
		Assert.Contains("(WaitingForUserInput)", s[6]);
	}

	[Fact]
	public void TheTwentyEighthLevelsTutorialShowsTheGoalsAndTheTeleportsThenAsksForTwoSwapsInTurn()
	{
		// This test first screens the map, then opens level 28. It taps two dialogs and sends the
		// swap at 7,6 down before the asked one at 7,5 left. Then the asked swap at 7,6 down is
		// made, and a last tap closes the tutorial.
		string[] s = PlayerRun.Screens(PlayerRun.Run("wait 12;screen;click LevelButton28;wait 1;click PlayButton;wait 3;screen;wait 2;click TutorialDialogTop;wait 1;screen;wait 2;click TutorialDialogMiddle;wait 1;"
			+ "swipe 7 6 down;screen;swipe 7 5 left;wait 2;screen;swipe 7 6 down;wait 2;screen;wait 2;click TutorialDialogMiddleTop;wait 1;screen", PlayerRun.AtLevel(28)));
		// The third world's map: its twelve levels, the player's current one where the avatar stands.
		Assert.Contains("level 25  stars 3  open  CollectCandyMode", s[0]);
		// Levels before 28 are open with 3 stars from the AtLevel folder, 28 is current, and later
		// levels are locked.
		Assert.Contains("level 28  stars 0  current  CollectCandyMode", s[0]);
		Assert.Contains("level 36  stars 0  locked  CollectCandyMode", s[0]);
		Assert.Contains("avatar at level 28", s[0]);
		Assert.Contains("Text: New goals! Look at what to collect.", s[1]);
		Assert.Contains("board 8x8 (Paused)", s[1]);
		Assert.Contains("  .(  B   O   O   R   O   R   G", s[1]);
		Assert.Contains("Text: These count toward your goal.", s[2]);
		// The second swap is refused while the first is asked for.
		Assert.Contains("Text: Make a match right here.", s[3]);
		Assert.Contains("SwipeArrow: swipe 7 5 left", s[3]);
		Assert.Contains("  B   B   R   B   B   R   B   G", s[3]);
		Assert.Contains("moves 20", s[3]);
		Assert.Contains("Text: And one more here!", s[4]);
		Assert.Contains("SwipeArrow: swipe 7 6 down", s[4]);
		// After the first asked swap the targets read red 17, green 20. The second swap takes
		// green to 17 and leaves red at 17.
		Assert.Contains("collect red 17, green 20", s[4]);
		Assert.Contains("moves 19", s[4]);
		Assert.Contains("Text: Well done! Now finish the level.", s[5]);
		Assert.Contains("collect red 17, green 17", s[5]);
		Assert.Contains("moves 18", s[5]);
		// After the last tap no dialog text remains and play waits for input.
		Assert.DoesNotContain("\n  Text: ", s[6]);
		Assert.Contains("(WaitingForUserInput)", s[6]);
	}

	[Fact]
	public void TheThirtyThirdLevelsTutorialGivesASwapBoosterWhoseTwoTapsSwapWithoutAMatchAndIsNotShownAgain()
	{
		// The data folder is kept so that PlayerPrefs.json can be read after the run.
		string data = PlayerRun.AtLevel(33);
		// The booster is chosen with no dialog tap before it, and each of its taps is sent as a
		// swipe. After the closing dialog, the level is left through the pause and exit menus and
		// started again.
		string output = PlayerRun.Run(PlayLevel(33) + "screen;click Booster4;wait 1;screen;swipe 6 6 up;swipe 6 5 up;wait 1;screen;swipe 6 6 up;wait 2;screen;wait 2;click TutorialDialogMiddle;wait 1;screen;"
			+ "click PauseButton;wait 1;click PauseCanvas(Clone) ShowExitMenu;wait 1;click ExitCanvas(Clone) Confirm;wait 4;click LevelButton33;wait 1;click PlayButton;wait 3;wait 3;screen", data);
		string[] s = PlayerRun.Screens(output);
		Assert.Contains("Text: Here's a Swap booster for you!", s[0]);
		Assert.Contains("late upload WIN_BOOST : 21", output);
		Assert.Contains("Booster4 Swap 1", s[0]);
		Assert.Contains("Text: Tap the first candy to swap.", s[1]);
		Assert.Contains("Booster4 Swap 0(on)", s[1]);
		// Only the candy it points at is taken first.
		Assert.Contains("Text: Now tap the candy next to it.", s[2]);
		Assert.Contains("  O   B   B   G   Y   B   Y", s[2]);
		// The red and the yellow change places though no match comes of it; no move is spent.
		Assert.Contains("Text: Nice! A swap works even without a match.", s[3]);
		Assert.Contains("  O   B   B   G   Y   B   R", s[3]);
		Assert.Contains("  Y   G   G   B   G   R   Y", s[3]);
		// The booster's swap spent no move and scored nothing: the moves still read 20 and the
		// score 0.
		Assert.Contains("score 0  stars 0 (1500/4000/8000)  moves 20", s[3]);
		Assert.DoesNotContain("\n  Text: ", s[4]);
		Assert.Contains("(WaitingForUserInput)", s[4]);
		// The shown flag in the device prefs is what keeps the tutorial off the second play.
		Assert.Contains("\"Tutorial33HasBeenShown\":\"true\"", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
		// Played again, the level starts without it and gives no booster.
		Assert.Contains("LevelText: Level 33", s[5]);
		Assert.DoesNotContain("\n  Text: ", s[5]);
		// On the second play Booster4 shows + instead of a count, the same way Booster1 shows on
		// level 10's first screen.
		Assert.Contains("Booster4 Swap +", s[5]);
	}

	[Fact]
	public void TheSixtyFifthLevelsTutorialWaitsOverTheToffeeThenAsksForTheSwapThatBreaksALayer()
	{
		// This test screens the map, then opens level 65. The extra screen after two more seconds
		// shows the pause before the first dialog. The asked swap at 5,4 up comes after the second
		// dialog is tapped.
		string[] s = PlayerRun.Screens(PlayerRun.Run("wait 12;screen;click LevelButton65;wait 1;click PlayButton;wait 3;screen;wait 2;screen;wait 2;click TutorialDialogTop;wait 1;screen;"
			+ "swipe 5 4 up;wait 2;screen;wait 2;click TutorialDialogTop;wait 1;screen", PlayerRun.AtLevel(65)));
		Assert.Contains("level 65  stars 0  current  RemoveToffee", s[0]);
		Assert.Contains("avatar at level 65", s[0]);
		// Paused over the highlighted toffee a while before its first dialog.
		Assert.Contains("(Paused)", s[1]);
		Assert.DoesNotContain("\n  Text: ", s[1]);
		Assert.Contains("Text: Toffee has covered my candy! Match next to it to break it.", s[2]);
		Assert.Contains("Text: Make a match right here.", s[3]);
		Assert.Contains("SwipeArrow: swipe 5 4 up", s[3]);
		Assert.Contains("  R   Y   B   G   .T2 Y   B", s[3]);
		Assert.Contains("Text: Clear all the toffee to win!", s[4]);
		// The asked swap broke one layer of the toffee in this row, from .T2 to .T1, and spent a
		// move.
		Assert.Contains("  R   R   Y   B   .T1 O   B", s[4]);
		Assert.Contains("moves 19", s[4]);
		Assert.DoesNotContain("\n  Text: ", s[5]);
		// After the final tap the tutorial is over and play waits for input.
		Assert.Contains("(WaitingForUserInput)", s[5]);
	}
}
