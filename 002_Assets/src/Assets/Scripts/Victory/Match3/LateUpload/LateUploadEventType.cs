/// <summary>
/// Event codes for deferred uploads. The numeric values are explicit and must be kept.
/// </summary>
public enum LateUploadEventType {

  USE_COINS = 203,

  WIN_BOOST = 300,
  USE_BOOST = 301,
  UNLOCK_HEAD = 401,
  UNLOCK_BODY = 402,
  UNLOCK_EXTRA = 403,
}
