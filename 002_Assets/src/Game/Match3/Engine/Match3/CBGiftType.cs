/// <summary>
/// Gift kinds with explicit numeric codes, starting at 2.
/// </summary>
public enum CBGiftType {
  Life = 2,
  SugarBowl = 3,
  ChocolateBar = 4,
  Cherry = 5,
}
