namespace CandyBandit
{
	// Something the player buys with coins (IShop.BuyProduct takes the cost; the caller hands out what was bought).
	public class CandyBanditProduct : IProduct
	{
		public CandyBanditProduct(int itemId, int cost, int quantity, string name, int category, string iconPath)
		{
			ItemID = itemId;
			Cost = cost;
			Quantity = quantity;
			Name = name;
			Description = name + "_description";
			Category = category;
			IconPath = iconPath;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public int Cost { get; private set; }
		public int ItemID { get; private set; }
		public bool IsUnique { get { return false; } }
		public string IconPath { get; private set; }
		public bool IconIsResource { get { return false; } }
		public int Category { get; private set; }
		public int Quantity { get; private set; }
	}
}
