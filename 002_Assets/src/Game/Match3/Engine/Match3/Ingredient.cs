public enum Ingredient {
  ChocolateBar = 150,
  Cherry = 151,
  SugarBowl = 152,
}
