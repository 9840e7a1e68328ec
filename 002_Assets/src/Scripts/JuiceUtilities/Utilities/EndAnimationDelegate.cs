/// <summary>
/// Callback with no arguments, invoked when an animation ends.
/// </summary>
public delegate void EndAnimationDelegate();
