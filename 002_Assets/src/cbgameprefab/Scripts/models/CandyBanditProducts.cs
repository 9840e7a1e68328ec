using CandyBandit;

// The game's coin products. Boosters carry their boost id (BoosterExtensions.Id) and the amount a purchase gives
// (BoostInfoUI: 3 of an in-game booster, 1 otherwise); the other ids are the server's item ids (ProductID).
public static class CandyBanditProducts
{
	private const int Boosters = 1, Lives = 2, Moves = 3, Bakery = 4;

	public static readonly CandyBanditProduct BoosterTap = new CandyBanditProduct(22, 9, 3, "booster_tap", Boosters, "tap");
	public static readonly CandyBanditProduct BoosterSwap = new CandyBanditProduct(21, 10, 3, "booster_swap", Boosters, "swap");
	public static readonly CandyBanditProduct BoosterCross = new CandyBanditProduct(23, 12, 3, "booster_cross", Boosters, "cross");
	public static readonly CandyBanditProduct BoosterColorBomb = new CandyBanditProduct(6, 12, 1, "booster_colorBomb", Boosters, "Rainbow");
	public static readonly CandyBanditProduct BoosterCherryBomb = new CandyBanditProduct(5, 10, 1, "booster_cherryBomb", Boosters, "cherrybomb");
	public static readonly CandyBanditProduct BoosterTwoExtraMoves = new CandyBanditProduct(7, 6, 1, "booster_2moves", Boosters, "2moves");

	// Five more moves when a level is lost, dearer at each continue.
	public static readonly CandyBanditProduct ExtraMoveFirst = new CandyBanditProduct((int)ProductID.Consumable_Extra_Moves, 5, 5, "booster_5moves", Moves, "5moves");
	public static readonly CandyBanditProduct ExtraMoveSecond = new CandyBanditProduct((int)ProductID.Consumable_Two_Nuts, 10, 5, "booster_5moves", Moves, "5moves");
	public static readonly CandyBanditProduct ExtraMoveThird = new CandyBanditProduct((int)ProductID.Consumable_Two_Balls, 15, 5, "booster_5moves", Moves, "5moves");
	public static readonly CandyBanditProduct ExtraMoveFourth = new CandyBanditProduct((int)ProductID.Consumable_Bigbucket, 20, 5, "booster_5moves", Moves, "5moves");

	public static readonly CandyBanditProduct RefillLives = new CandyBanditProduct((int)ProductID.Consumable_FullLives, 9, 5, "refill_lives", Lives, "lives");

	// Finish a baking recipe now (the server's FinishRecipieV2 cost: 5 for recipe 1, 10 for the others).
	public static readonly CandyBanditProduct FinishRecipe1 = new CandyBanditProduct(41, 5, 1, "finish_recipe", Bakery, "bakery");
	public static readonly CandyBanditProduct FinishRecipe2 = new CandyBanditProduct(42, 10, 1, "finish_recipe", Bakery, "bakery");
}
