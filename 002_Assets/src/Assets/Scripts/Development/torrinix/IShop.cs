/*
 * Store contract: coin balance, affordability checks, and asynchronous purchases and rewards that
 * report a ShopResult through callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sweet.AdventureFramework.Store;

public interface IShop
{
	int CoinAmount { get; }
	bool CanAfford(IProduct product);
	void BuyProduct(IProduct product, Action<ShopResult> callback);
	void BuyCoins(CoinPack coinPack, Action<ShopResult> callback);
	void GetReward(int amount, Action<ShopResult> callback);
	List<CoinPack> GetAvailableCoinPacks();
	bool PurchaseInProgress { get; }
	void TimeoutPurchase();
}
