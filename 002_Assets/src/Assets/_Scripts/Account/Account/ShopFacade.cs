/*
 * Implements the shop on top of ShopManager and the locally stored coin balance. Item purchases
 * are settled on the device: BuyProduct deducts the cost from the "Coins" preference, logs the
 * spend and reports success before returning. Coin packs and rewards are asynchronous: the request
 * goes to ShopManager, and its success or failure events, subscribed in the constructor, clear the
 * pending flag and call the stored callback. The pending flag lets only one coin purchase or
 * reward run at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sweet.AdventureFramework.Store;
using Sweet.AdventureFramework.Backend;
using Sweet.AdventureFramework.Backend.Models;
using Newtonsoft.Json;
using AdventureFrameworkDataContract;
using InfinityCode;
using AdventureFrameworkDataContract.Config;

class ShopFacade : IShop
{
    private Action<ShopResult> purchaseCoinsCallback;

    private Action<ShopResult> rewardCoinsCallback;
    
    public ShopFacade()
    {
        ShopManager.OnCoinsPurchaseSuccess += this.OnCoinPurchaseSuccess;
        ShopManager.OnCoinsPurchaseFail += this.OnCoinPurchaseFailed;
        ShopManager.OnCoinsRewardSuccess += this.OnCoinRewardSuccess;
        ShopManager.OnCoinsRewardFail += this.OnCoinRewardFailed;
    }

    #region ItemShop
    public bool CanAfford(IProduct product)
    {
        return ShopManager.Instance.CheckIfCanAfford(product.Cost);
    }

    private bool pendingPurchase;

    private Action<ShopResult> onPurchaseCompleteCallback;
    
    private bool purchaseInProgress;

    private IProduct currentProduct;

    public void BuyProduct(IProduct product, Action<ShopResult> callback)
    {
        if (this.purchaseInProgress)
        {
            return;
        }
        this.currentProduct = product;
        this.onPurchaseCompleteCallback = callback;
        this.purchaseInProgress = true;
        tryBuyItem (product);

    }

    private void tryBuyItem(IProduct product)
    {
        // Both flags are cleared here, so this also ends any coin purchase or reward still marked
        // pending.
        this.purchaseInProgress = false;
        this.pendingPurchase = false;
        LateUploadManager.LogEvent(LateUploadEventType.USE_COINS, product.Cost.ToString(), string.Empty);
        // The balance is reduced without a check, so 30 coins and a cost of 50 stores -20;
        // CanAfford is the separate check against ShopManager.
        UserPrefs.SetInt("Coins", UserPrefs.GetInt("Coins", 0) - product.Cost);
        // The in-memory user record mirrors the stored balance only when the framework and its
        // user exist.
        if (AdventureFrameworkGrandWizard.Instance != null && AdventureFrameworkGrandWizard.Instance.user != null)
        {
            AdventureFrameworkGrandWizard.Instance.user.Coins = UserPrefs.GetInt("Coins", 0);
        }
        MetricsManager.ShopConfirmWindow(this.currentProduct.ItemID.ToString(), true, this.currentProduct.Cost);
        this.onPurchaseCompleteCallback(ShopResult.Success);
    }

    /// <summary>
    /// Handles a server purchase response: an empty body, a status other than 200, or a
    /// ResponseValue of 0 or less is a failure. Otherwise the server's Coins value replaces both
    /// the user record and the stored balance.
    /// </summary>
    void purchaseComplete(HTTP.Request request)
    {
        this.purchaseInProgress = false;
        if (request.response == null || string.IsNullOrEmpty(request.response.Text))
        {
            this.onPurchaseCompleteCallback(ShopResult.Failed);
            return;
        }

        if (request.response.status != 200)
        {
            this.onPurchaseCompleteCallback(ShopResult.Failed);
            return;
        }

        JSONObject json = new JSONObject(request.response.Text);
        int responseValue = (int)json["ResponseValue"].n;
        if (responseValue <= 0)
        {
            this.onPurchaseCompleteCallback(ShopResult.Failed);
            return;
        }

        AdventureFrameworkGrandWizard.Instance.user.Coins = (int)json["Coins"].n;
        UserPrefs.SetInt("Coins", AdventureFrameworkGrandWizard.Instance.user.Coins);
        if (this.currentProduct != null)
        {
            MetricsManager.ShopConfirmWindow(this.currentProduct.ItemID.ToString(), true, this.currentProduct.Cost);
        }
        
        this.currentProduct = null;
        this.onPurchaseCompleteCallback(ShopResult.Success);
    }
    #endregion

    #region CoinShop
    public List<CoinPack> GetAvailableCoinPacks()
    {
        // Sorts StoreFront.CoinPacks in place by ascending CoinAmount and returns that same list,
        // so packs of 500, 100 and 1000 come back as 100, 500, 1000 and the shared list stays
        // reordered.
        StoreFront.CoinPacks.Sort((CoinPack firstPair, CoinPack nextPair) =>
        {
            return firstPair.CoinAmount.CompareTo(nextPair.CoinAmount);
        });
        return StoreFront.CoinPacks;
    }

    public void GetReward(int amount, Action<ShopResult> callback)
    {
        // Rewards and coin purchases share one flag, so either request fails at once while the
        // other is pending.
        if (this.pendingPurchase)
        {
            callback(ShopResult.Failed);
            return;
        }
        this.pendingPurchase = true;
        this.rewardCoinsCallback = callback;
        ShopManager.GetReward(amount);
    }
    
    public void BuyCoins(CoinPack coinPack, Action<ShopResult> callback)
    {
        if (this.pendingPurchase)
        {
            callback(ShopResult.Failed);
            return;
        }
        this.pendingPurchase = true;
        this.purchaseCoinsCallback = callback;
        ShopManager.PurchaseCoins(coinPack.CoinAmount);
    }

    /// <summary>
    /// ShopManager's events carry no request id, so the outcome goes to whichever callback the
    /// latest BuyCoins stored.
    /// </summary>
    private void OnCoinPurchaseSuccess()
    {
        this.pendingPurchase = false;
        this.purchaseCoinsCallback(ShopResult.Success);
    }

    private void OnCoinPurchaseFailed()
    {
        this.pendingPurchase = false;
        this.purchaseCoinsCallback(ShopResult.Failed);
    }
    private void OnCoinRewardSuccess()
    {
        this.pendingPurchase = false;
        this.rewardCoinsCallback(ShopResult.Success);
    }

    private void OnCoinRewardFailed()
    {
        this.pendingPurchase = false;
        this.rewardCoinsCallback(ShopResult.Failed);
    }
    #endregion
    #region Currency
    public int CoinAmount
    {
        // The balance is read from the "Coins" preference on each access, not from the user
        // record.
        get { return UserPrefs.GetInt("Coins", 0); }
    }

    public bool PurchaseInProgress
    {
        get { return this.pendingPurchase; }
    }

    public void TimeoutPurchase()
    {
        // Only the flag is cleared; the stored callbacks stay, so a late ShopManager event still
        // calls them.
        this.pendingPurchase = false;
    }

    #endregion
}
