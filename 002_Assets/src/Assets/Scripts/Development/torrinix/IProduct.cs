/// <summary>
/// Read-only description of a store item: price, id, icon source, category and quantity.
/// </summary>
public interface IProduct
{
	string Name { get; }
	string Description { get; }
	int Cost { get; }
	int ItemID { get; }
	bool IsUnique { get; }
	string IconPath { get; }
	bool IconIsResource { get; }
	int Category { get; }
	int Quantity { get; }
}
