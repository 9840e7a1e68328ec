/// <summary>
/// Reasons a match-three game can end in failure.
/// </summary>
public enum FailGameReason { OutOfMoves, BanditEscaped }
