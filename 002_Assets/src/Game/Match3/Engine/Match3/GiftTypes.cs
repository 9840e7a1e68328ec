/// <summary>
/// Gift kinds with explicit numeric codes from 1 to 5.
/// </summary>
public enum GiftTypes {
  FlowerDust = 1,
  Lives = 2,
  ExtraMoves = 3,
  Body = 4,
  Head = 5
}
