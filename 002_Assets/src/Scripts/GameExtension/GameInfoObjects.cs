/// <summary>
/// Kinds of game-end information: won, over or out of time.
/// </summary>
public enum GameInfoType { GameWon, GameOver, OutOfTime };
