// The server's item ids of what ShopManager buys with coins (30 one life, 34 full lives, 300-303 the rest).
public enum ProductID
{
	Consumable_Lives = 30,
	Consumable_FullLives = 34,
	Consumable_Extra_Moves = 300,
	Consumable_Two_Nuts = 301,
	Consumable_Two_Balls = 302,
	Consumable_Bigbucket = 303,
	Consumable_Guide = 304
}
