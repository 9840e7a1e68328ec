using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The game modes, each from the world map of a player who has finished the levels before it: the data folder holds
/// that player's server state and device prefs before the start, as a returning player's device and account would.
/// </summary>
public class ModesTests
{

	/// <summary>
	/// The first screen comes right after Play, so boards[0] is always the level's board before any
	/// of the test's moves.
	/// </summary>
	static string Play(int level, string commands)
	{
		return PlayerRun.Run("wait 12;click LevelButton" + level + ";wait 1;click PlayButton;wait 3;screen;" + commands, PlayerRun.AtLevel(level));
	}

	/// <summary>The rows of each board printed, in order.</summary>
	static string[] Boards(string output)
	{
		// A board is its header, then rows that each begin with a space, up to the next "score "
		// line; the lazy match keeps one board from running into the next. Each row in the group
		// keeps its line break.
		return Regex.Matches(output, @"board \d+x\d+ \(\w+\)\n((?: .*\n)+?)score ").Select(m => m.Groups[1].Value).ToArray();
	}

	/// <summary>The token at column x, row y of a board.</summary>
	static string Cell(string board, int x, int y)
	{
		// Rows are split on line breaks and cells on runs of spaces, so the leading indent adds no
		// empty cell: in "  O   B   OL", x 2 is "OL". An index past the board throws.
		return board.Split('\n')[y].Split(' ', StringSplitOptions.RemoveEmptyEntries)[x];
	}

	/// <summary>How many cells of a board (or of a row of it) have a token matching the pattern.</summary>
	static int Cells(string board, string pattern)
	{
		// The pattern must match a whole token, and it is grouped so that an alternation stays
		// inside the anchors; @"\S+L" counts "OL" but not a bare "L".
		return board.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries).Count(t => Regex.IsMatch(t, "^(" + pattern + ")$"));
	}

	/// <summary>Each boss line below a board: the moves left, the boss's health and the cells its lanterns light.</summary>
	static (int moves, int health, string sees)[] Boss(string output)
	{
		// Only boss lines that come right after a moves line are taken, so the moves and health in
		// one entry come from the same screen.
		return Regex.Matches(output, @"moves (\d+)\nboss \w+ health (\d+)/\d+ .*sees (.*)\n")
			.Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), m.Groups[3].Value)).ToArray();
	}

	/// <summary>Each king line below a board: the candy king's last clip and its marks.</summary>
	static string[] King(string output)
	{
		// The clips are listed in the order the screens were printed.
		return Regex.Matches(output, @"\nking (.*)\n").Select(m => m.Groups[1].Value).ToArray();
	}

	[Fact]
	public void LocksOpenWhenTheirCandyIsMatchedAndTheLevelIsWonWhenNoneIsLeft()
	{
		string output = Play(6, "swipe 2 0 down;screen;swipe 0 0 right;screen;swipe 2 1 right");
		Assert.Contains("LocksLeft: x3", output);
		Assert.DoesNotContain("moves 19", output.Substring(0, output.IndexOf("> swipe 0 0 right")));
		string[] boards = Boards(output);
		Assert.Contains("  O   B   OL  OL  R   O   G", boards[1]);
		// Three locked candies are on the board after the first move, none of them opened yet.
		Assert.Equal(3, Cells(boards[1], @"\S+L"));
		// the oranges matched in the top row were the two locked ones: their locks open
		Assert.Contains("LocksLeft: x1", output);
		Assert.Equal(1, Cells(boards[2], @"\S+L"));
		// Row 0 is the top row.
		Assert.Equal(0, Cells(boards[2].Split('\n')[0], @"\S+L"));
		Assert.Contains("Metrics: level_complete 6", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void LocksLeftWhenTheMovesRunOutLoseTheLevelAndTheEndingCountsThem()
	{
		// The development build's debug panel leaves one move; it opens no lock.
		string output = Play(6, "click DebugButton;click DebugGUI OnBtnOneMove;swipe 3 6 up;wait 12;screen;click GameFailedRetryCanvas(Clone) Close;wait 3;screen");
		Assert.Contains("Metrics: level_failed 6", output);
		Assert.Contains("Description: Remove all locks", output);
		Assert.Contains("HeaderLabel: Level 6 failed", output);
		// The search starts only once the ending canvas opens, where the text is the number of
		// locks left; IndexOf gives -1 if the canvas never shows, and Substring then throws.
		Assert.Contains("  Text: 3", output.Substring(output.IndexOf("[GameFailedEndingCanvas(Clone)]")));
	}

	[Fact]
	public void ABlockerBrokenByItsThirdMatchLetsTheDigReachTheEndAndWins()
	{
		string output = Play(8, "swipe 2 0 down;swipe 3 2 right;screen;swipe 3 3 right;screen;wait 20;screen");
		string[] boards = Boards(output);
		Assert.Contains("  BS  R~  B~  BX3 Yd  Yd  RE", boards[0]);
		// two moves wear the wall down without breaking through: the dig stops at it
		Assert.Equal(7, Cells(boards[1], @"\S+X\d"));
		// Column 3, row 1 held BX3 at the start; two matches have left it at BX1.
		Assert.Equal("BX1", Cell(boards[1], 3, 1));
		// The second character of the end cell is "E" while the dig has not reached it and "e"
		// once it has.
		Assert.Equal("E", Cell(boards[1], 6, 3).Substring(1));
		// the third match breaks that blocker: the dig runs through it to the end
		Assert.Equal("~", Cell(boards[2], 3, 1).Substring(1));
		Assert.Equal("e", Cell(boards[2], 6, 3).Substring(1));
		// Seven blockers stand before the third match and six after it: only the one is broken.
		Assert.Equal(6, Cells(boards[2], @"\S+X\d"));
		Assert.Contains("Metrics: level_complete 8", output);
		Assert.Contains("Text: All the pipes are connected!", output);
		Assert.Contains("Header: Level 8 complete!", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TheWallStillStandingWhenTheMovesRunOutLosesTheDig()
	{
		// These swipes match only on level 8's seeded board, and they must leave the wall standing
		// when the moves run out.
		string output = Play(8, "swipe 0 1 right;swipe 1 0 down;swipe 0 4 right;swipe 1 2 down;swipe 1 5 down;swipe 0 4 right;swipe 3 0 right;swipe 4 2 down;"
			+ "swipe 3 0 right;swipe 5 2 down;swipe 5 4 down;swipe 4 0 right;swipe 4 3 right;swipe 4 3 right;swipe 2 3 right;wait 3;screen;click GameFailedRetryCanvas(Clone) Close;wait 2;screen");
		string[] boards = Boards(output);
		// the matches beside the wall wore two blockers down, none through: the right side was never reached
		Assert.Equal(7, Cells(boards[^1], @"\S+X\d"));
		// Of the seven blockers still standing, exactly two were worn down to 1 or 2.
		Assert.Equal(2, Cells(boards[^1], @"\S+X[12]"));
		Assert.Equal(20, Cells(boards[^1], @"\S+d"));
		Assert.Equal("E", Cell(boards[^1], 6, 3).Substring(1));
		Assert.Contains("Metrics: level_failed 8", output);
		Assert.Contains("Header: Out of moves!", output);
		Assert.Contains("Description: Not all the pipes are connected.", output);
		// LastIndexOf limits the check to the last screen, after the retry popup is closed.
		Assert.Contains("DigEndsLeft: 1", output.Substring(output.LastIndexOf("== scene")));
		Assert.Contains("HeaderLabel: Level 8 failed", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void MatchesBesideToffeeClearItCountingDownTheTargetAndTheLevelIsWonWhenNoneIsLeft()
	{
		string output = Play(9, "swipe 6 4 down;screen;swipe 0 3 down;swipe 0 3 down;swipe 5 5 down;swipe 5 5 right;swipe 5 4 right;swipe 4 3 right;swipe 3 2 down;swipe 1 5 right;screen;"
			+ "swipe 1 2 down;swipe 1 5 right;screen;wait 20;screen");
		string[] boards = Boards(output);
		Assert.Contains("  Y   R   .T2 .T2 .T2 B   B", boards[0]);
		Assert.Contains("numLeft: 3", output);
		Assert.Equal(".T2 .T2", Cell(boards[1], 2, 6) + " " + Cell(boards[1], 3, 6));
		Assert.Equal(2, Cells(boards[1], @"\.T\d"));
		Assert.Contains("numLeft: 2", output);
		// one toffee is left, down to its last layer; the last move's match beside it clears it
		Assert.Equal(1, Cells(boards[2], @"\.T1"));
		Assert.Equal(1, Cells(boards[2], @"\S*T\d"));
		Assert.Contains("numLeft: 1", output);
		Assert.Equal(0, Cells(boards[3], @"\S*T\d"));
		Assert.Contains("Metrics: level_complete 9", output);
		Assert.Contains("Text: All the toffee is gone!", output);
		Assert.Contains("Header: Level 9 complete!", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ToffeeLeftWhenTheMovesRunOutLosesTheLevel()
	{
		string output = Play(9, "swipe 6 4 down;swipe 5 4 right;swipe 6 3 down;swipe 2 2 down;swipe 2 5 right;swipe 2 2 right;swipe 0 3 down;swipe 0 4 down;swipe 2 2 down;swipe 1 4 right;"
			+ "swipe 0 2 right;swipe 0 4 right;swipe 0 2 right;swipe 5 3 right;swipe 0 2 down;swipe 3 3 down;swipe 2 2 right;swipe 2 3 down;swipe 2 4 down;swipe 0 0 right;screen");
		string[] boards = Boards(output);
		// Three two-layer toffees are on the board at the start.
		Assert.Equal(3, Cells(boards[0], @"\.T2"));
		Assert.Contains("Metrics: level_failed 9", output);
		Assert.Contains("Header: So close!", output);
		Assert.Contains("numLeft: 1", output);
		Assert.Equal(1, Cells(boards[^1], @"\.T\d"));
		Assert.Equal(1, Cells(boards[^1], @"\.T1"));
	}

	[Fact]
	public void CatchingEveryBanditWinsTheLevel()
	{
		string output = Play(11, "swipe 3 5 right;swipe 0 0 right;swipe 4 5 right;screen;swipe 1 2 right;screen");
		Assert.Contains("MinionsLeft: x1", output);
		Assert.Contains("MinionsLeft: x0", output);
		Assert.Contains("Metrics: level_complete 11", output);
		Assert.DoesNotContain("escaped", output);
	}

	[Fact]
	public void BanditsAreCaughtByMatchesAndOneThatClimbsOutLosesTheLevel()
	{
		string output = Play(11, "swipe 3 5 right;screen;swipe 0 0 right;swipe 1 2 down;swipe 0 2 down;swipe 1 2 right;swipe 3 0 down;swipe 1 4 right;swipe 3 6 right;swipe 3 1 down;swipe 6 5 down;screen;"
			+ "swipe 0 0 down;screen");
		string[] boards = Boards(output);
		Assert.Contains("  Y   Rm  B   Bm  G   Ym  B", boards[0]);
		Assert.Contains("MinionsLeft: x3", output);
		// the blue bandit is caught by the first move's match: two are left, still in the bottom row
		Assert.Equal(2, Cells(boards[1], @"\wm\S*"));
		Assert.Contains("MinionsLeft: x2", output);
		// before the last move a bandit stands in the top row: with that move it climbs out
		Assert.NotEqual(0, Cells(boards[2].Split('\n')[0], @"\wm\S*"));
		Assert.Contains("Metrics: level_failed 11", output);
		Assert.Contains("Header: A bandit escaped!", output);
	}

	[Fact]
	public void TheBossLevelPlacesTheBossWithItsHealthAndDangerousColours()
	{
		string output = Play(12, "");
		Assert.Contains("board 8x7", output);
		Assert.Contains("boss TutorialBoss health 20/20  colours red blue  sees", output);
	}

	[Fact]
	public void TheLanternBossIsHurtByItsColoursAndLocksACandyWhenItSeesAMove()
	{
		string output = Play(16, "swipe 0 1 down;wait 3;screen");
		Assert.Contains("boss FOVBoss health 25/25  colours red blue  sees 6,2 5,2 4,2 3,2 2,2 1,2 0,2 6,3", output);
		Assert.Contains("boss FOVBoss health 22/25", output);
		// the candy king brought in on the avatar panel plays the attack whose clip locks the candy
		Assert.Equal(new[] { "Idle", "Attack" }, King(output));
		string[] boards = Boards(output);
		Assert.Equal(0, Cells(boards[0], @"\S+L"));
		Assert.Equal(1, Cells(boards[1], @"\S+L"));
	}

	[Fact]
	public void TheLanternBossIsBeatenByItsColoursAndMovesItsLanternEveryFiveMoves()
	{
		string output = Play(16, "swipe 0 1 down;swipe 2 5 down;swipe 3 3 right;swipe 4 0 down;screen;swipe 5 3 down;screen;swipe 4 1 down;wait 2;screen");
		var boss = Boss(output);
		// four moves: hurt, the lantern where it started; the fifth move moves it
		Assert.Equal((5, 13), (boss[1].moves, boss[1].health));
		Assert.Equal(boss[0].sees, boss[1].sees);
		// The fifth move leaves 4 moves, and the lantern now lights other cells.
		Assert.Equal(4, boss[2].moves);
		Assert.NotEqual(boss[0].sees, boss[2].sees);
		// the lantern moves at the end of the king's clip
		Assert.Equal("MoveLantern", King(output)[2]);
		Assert.Contains("move lantern", output);
		Assert.Equal(0, boss[^1].health);
		Assert.Contains("Metrics: level_complete 16", output);
	}

	[Fact]
	public void TheBossStillStandingWhenTheMovesRunOutLosesTheLevel()
	{
		string output = Play(16, "swipe 3 3 down;swipe 3 1 down;swipe 5 3 down;swipe 0 1 down;swipe 2 2 right;swipe 2 1 right;swipe 5 3 right;swipe 5 0 down;swipe 5 0 down;wait 2;screen;"
			+ "click GameFailedRetryCanvas(Clone) Close;wait 2;screen");
		Assert.Contains("Header: Out of moves!", output);
		Assert.Contains("Description: The boss is still standing.", output);
		// The last boss line, after the last move, shows no moves left and 14 health.
		Assert.Equal((0, 14), (Boss(output)[^1].moves, Boss(output)[^1].health));
		// the boss mode finds the king by name and has it gloat over the loss
		Assert.Contains("sound: boss_winning", output);
		Assert.EndsWith("  gloats", King(output)[^1]);
		Assert.Contains("HeaderLabel: Level 16 failed", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TheDoubleBossWatchesWithTwoLanterns()
	{
		string output = Play(20, "");
		Assert.Contains("boss DoubleFOVBoss health 8/8  colours yellow green  sees 1,4 2,4 3,4 4,4 5,4 6,4 1,5 2,5 3,5 4,5 5,5 6,5 1,2", output);
		Assert.Contains("  .K  G   R   B   R   R   B   .k", output);
	}

	[Fact]
	public void TheBanditBossSendsABanditFromASpawnerWhenItSeesAMove()
	{
		string output = Play(20, "swipe 2 2 right;wait 3;screen");
		string[] boards = Boards(output);
		Assert.Contains("  R   O   Ys  G   Y   Bs  O   O", boards[0]);
		// Two cells still carry "s", and one of them now holds a bandit, "ms".
		Assert.Equal(2, Cells(boards[1], @"\w\S*s"));
		Assert.Equal(1, Cells(boards[1], @"\wms"));
	}

	[Fact]
	public void TheDoubleBossIsBeatenByItsColours()
	{
		string output = Play(20, "swipe 4 7 right;swipe 2 5 down;screen;swipe 3 5 down");
		Assert.Contains("boss DoubleFOVBoss health 2/8", output);
		Assert.Contains("Metrics: level_complete 20", output);
	}

	[Fact]
	public void MatchesBesideChocolateClearItAndTheLevelIsWonWhenNoneIsLeft()
	{
		string output = Play(18, "swipe 1 0 down;screen;swipe 4 4 down;screen");
		Assert.Contains("  O   .C  O   G   R   B   Y", output);
		Assert.Contains("ChocolateLeft: x1", output);
		Assert.Contains("ChocolateLeft: x0", output);
		Assert.Contains("Metrics: level_complete 18", output);
	}

	[Fact]
	public void ChocolateSpreadsAfterEachMoveThatClearsNoneAndOutOfMovesTheLevelIsLost()
	{
		string output = Play(18, "swipe 3 3 down;screen;swipe 3 1 down;swipe 3 3 right;swipe 4 1 right;swipe 3 1 down;swipe 6 4 down;screen;"
			+ "click GameFailedRetryCanvas(Clone) Close;wait 2;screen");
		string[] boards = Boards(output);
		// two at the start, one more after each of the six moves
		Assert.Equal(2, Cells(boards[0], @"\.C"));
		Assert.Equal(3, Cells(boards[1], @"\.C"));
		Assert.Equal(8, Cells(boards[2], @"\.C"));
		Assert.Contains("Header: Out of moves!", output);
		Assert.Contains("Description: Remove all cotton candy", output);
		Assert.Contains("HeaderLabel: Level 18 failed", output);
	}

	[Fact]
	public void CandiesFallThroughATeleportAndASpawnPointDropsItsQueuedCandies()
	{
		string output = Play(22, "swipe 4 0 down;screen;swipe 0 4 up;screen");
		string[] boards = Boards(output);
		Assert.Contains("  B   Y   Y   B   B   .P  O", boards[0]);
		// the blues beside the spawn point were matched: below it the first of its queue, a red exploding candy
		Assert.Equal("R*", Cell(boards[1], 5, 1));
		// the move left the teleport's column alone; the next one matches the blue at its way out, beside two blues
		Assert.Contains("  G   B   B)  Y   R   Y   G", boards[1]);
		// the candy in its place can only have come through the teleport: the way in holds none
		Assert.Equal(".(", Cell(boards[2], 2, 3));
		// A colour letter, an optional mark, then ")" for the teleport's way out.
		Assert.Matches(@"^[RBYGOP]\S?\)$", Cell(boards[2], 2, 4));
	}

	[Fact]
	public void BridgePartsBroughtDownOverTheGapBuildTheBridgePieceByPieceAndTheWholeBridgeWinsTheLevel()
	{
		// the yellows under the first part are matched with the one swapped up from the bridge: the part comes down onto it
		string output = Play(23, "swipe 2 4 down;screen;swipe 1 4 right;screen;wait 20;screen");
		string[] boards = Boards(output);
		Assert.Contains("  B   .=  R   G   .=  R   R   .=  O", boards[0]);
		Assert.Contains("  Y   Y   R   O   O   B   G   Y   B", boards[0]);
		Assert.Contains("  Gb  Bb  Yb  Rb  Bb  Yb  .u  .u  .u", boards[0]);
		Assert.Equal(2, Cells(boards[1], @"\.="));
		Assert.Matches(@"^[RBYGOP]b$", Cell(boards[1], 6, 5));
		Assert.Equal(2, Cells(boards[1], @"\.u"));
		// the second move brings both parts left down over the gap: every piece is built, the bridge is whole
		Assert.Equal((0, 0), (Cells(boards[2], @"\.="), Cells(boards[2], @"\S*u")));
		// Row 5 is the bridge row; all nine of its cells carry "b" once the bridge is whole.
		Assert.Equal(9, Cells(boards[2].Split('\n')[5], @"[RBYGOP]b"));
		Assert.Contains("Metrics: level_complete 23", output);
		Assert.Contains("Header: Level 23 complete!", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void BridgePartsLeftWhenTheMovesRunOutLoseTheBridge()
	{
		// One move left (the debug panel), spent on reds beside no bridge part.
		string output = Play(23, "click DebugButton;click DebugGUI OnBtnOneMove;swipe 4 1 right;wait 12;screen;click GameFailedRetryCanvas(Clone) Close;wait 3;screen");
		Assert.Contains("Metrics: level_failed 23", output);
		Assert.Contains("Description: Only 3 bridge parts left!", output);
		Assert.Contains("HeaderLabel: Level 23 failed", output);
	}

	[Fact]
	public void TheDoubleBossStillStandingWhenTheMovesRunOutLosesTheLevel()
	{
		// One move left, spent on reds: not the boss's colours.
		string output = Play(20, "click DebugButton;click DebugGUI OnBtnOneMove;swipe 2 2 right;wait 12;screen;click GameFailedRetryCanvas(Clone) Close;wait 3;screen");
		Assert.Contains("Metrics: level_failed 20", output);
		Assert.Contains("Description: The boss is still standing.", output);
		Assert.Contains("boss DoubleFOVBoss health 7/8", output);
		Assert.Contains("HeaderLabel: Level 20 failed", output);
	}

	[Fact]
	public void TheTutorialBossIsBeatenByItsColoursAfterItsTutorial()
	{
		// The moves follow the tutorial's steps, with a dialog click before each one, and they
		// only work on level 12's seeded board.
		string output = Play(12, "wait 2;click TutorialDialogMiddleTop;wait 1;swipe 4 2 down;wait 3;wait 2;click TutorialDialogMiddle;wait 1;swipe 2 1 up;wait 3;"
			+ "wait 2;click TutorialDialogMiddle;wait 1;swipe 3 2 down;swipe 4 0 down;swipe 3 3 right;screen;swipe 1 4 right;wait 25;screen");
		Assert.Contains("boss TutorialBoss health 2/20", output);
		Assert.Contains("Metrics: level_complete 12", output);
		Assert.Contains("Header: Level 12 complete!", output);
	}
}

