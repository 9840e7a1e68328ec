namespace Assets.CandyBoost
{
	// Named by using aliases in WorldMediator.cs; nothing in the game uses them (boosts are IngameBoosts ids).
	public class Boost
	{
	}

	public class Boosters
	{
	}
}
