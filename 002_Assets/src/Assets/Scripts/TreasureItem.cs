// What a hidden treasure can hold (HiddenTreasurePopup), one picture each in TreasureItemContainer.
public enum TreasureItem
{
	/// <summary>
	/// Values follow this order from 0, so inserting a member renumbers every later one.
	/// </summary>
	Cross,
	Swap,
	ExtraMoves,
	Hammer,
	TwoExtraMoves,
	ColorBomb,
	CherryBomb,
	Gems,
	UnlimitedLife,
	Chocolate,
	SugarBowl,
	CandyJar
}
