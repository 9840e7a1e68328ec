// The outcome of a purchase through IShop.
public enum ShopResult
{
	/// <summary>
	/// Success is 0 and so the enum's default: an unassigned ShopResult reads as Success.
	/// </summary>
	Success,
	Failed
}
