/// <summary>
/// Ingredient kinds with explicit codes 150–152 and None as 0.
/// </summary>
public enum Ingredient {
  None = 0,
  ChocolateBar = 150,
  Cherry = 151,
  SugarBowl = 152,
}
