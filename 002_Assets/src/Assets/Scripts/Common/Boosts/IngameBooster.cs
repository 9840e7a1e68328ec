/// <summary>
/// Pairs a boost type with an amount as two public fields.
/// </summary>
public class IngameBooster
{
	public IngameBoosts BoostType;
	public int Amount;
}
