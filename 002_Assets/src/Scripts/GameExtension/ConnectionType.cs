/// <summary>
/// Outcomes of a connection check.
/// </summary>
public enum ConnectionType {
  Connected,

  NotConnected,

  NeedFacebook,

  InvalidToken,
}
