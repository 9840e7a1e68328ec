/// <summary>
/// States of the match-three grid, from waiting for input through resolving, shuffling, pausing and
/// booster use.
/// </summary>
public enum Match3GridState {
  None,
  WaitingForUserInput,
  ResolvingUserInput,
  ResolvingComputerInput,
  Resolved,
  Shuffle,
  Paused,
  BoosterUsed
}
