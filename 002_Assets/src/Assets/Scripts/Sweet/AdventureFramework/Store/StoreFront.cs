/*
 * Shared coin-shop logic: a static list of five coin packs, with default prices and currency taken
 * from localization strings, and an abstract store that subclasses bind to a platform.
 * PurchaseCoins(int) finds the pack, records it as pending and asks the subclass to buy. The
 * subclass then calls the three-argument PurchaseCoins, which posts to the server; CoinsPurchased
 * reads the reply, sets the user's coins, runs FinishPurchaseHook and raises the success or fail
 * event. Rewards take the same path through GetReward and CoinsRewarded. SweetStore has no
 * platform step and posts directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sweet.AdventureFramework.Store
{
    /// <summary>
    /// Data for one buyable pack; the price fields start from localization, and a platform store
    /// may overwrite them with live values.
    /// </summary>
    public class CoinPack {
        public int CoinAmount;
        public string FormattedPrice;
        public Double Price;
        public string Identifier;
        public string IdentifierIOS;
        public string Currency;
    }

    public abstract class StoreFront : IDisposable
    {
        private const string BaseUrl = "shop/";
        
        /// <summary>
        /// Static, so every store instance shares it, and price updates written by one store are
        /// seen by all.
        /// </summary>
        public static List<CoinPack> CoinPacks = new List<CoinPack>
        {
            new CoinPack{CoinAmount = 10, Price = GetPriceByCoinAmount(10), FormattedPrice = GetPriceByCoinAmount(10) + " " + GetCurrencyName(), Identifier = "candybandit.coins.10", IdentifierIOS = "com.norsano.candybandit.gempack1", Currency = GetCurrencyCode()},
            new CoinPack{CoinAmount = 55, Price = GetPriceByCoinAmount(55), FormattedPrice = GetPriceByCoinAmount(55) + " " + GetCurrencyName(), Identifier = "candybandit.coins.55", IdentifierIOS = "com.norsano.candybandit.gempack5", Currency = GetCurrencyCode()},
            new CoinPack{CoinAmount = 110, Price = GetPriceByCoinAmount(110), FormattedPrice = GetPriceByCoinAmount(110) + " " + GetCurrencyName(), Identifier = "candybandit.coins.110", IdentifierIOS = "com.norsano.candybandit.gempack2", Currency = GetCurrencyCode()},
            new CoinPack{CoinAmount = 260, Price = GetPriceByCoinAmount(260), FormattedPrice = GetPriceByCoinAmount(260) + " " + GetCurrencyName(), Identifier = "candybandit.coins.260", IdentifierIOS = "com.norsano.candybandit.gempack3", Currency = GetCurrencyCode()},
            new CoinPack{CoinAmount = 510, Price = GetPriceByCoinAmount(510), FormattedPrice = GetPriceByCoinAmount(510) + " " + GetCurrencyName(), Identifier = "candybandit.coins.510", IdentifierIOS = "com.norsano.candybandit.gempack4", Currency = GetCurrencyCode()},
        };

        /// <summary>
        /// Transaction id of the last request sent, shared by purchases and rewards; it is used
        /// only in the duplicate branch, which does not parse the reply.
        /// </summary>
        private string cachedTransactionId;
        protected bool hasLoadedCoinInfo = false;

        public delegate void StoreFrontEventHandler();

        public event StoreFrontEventHandler OnCoinsPurchaseSuccess;
        public event StoreFrontEventHandler OnCoinsPurchaseFail;
        
        public event StoreFrontEventHandler OnRewardTransactionSuccess;
        public event StoreFrontEventHandler OnRewardTransactionFail;

        // Pending purchase 
        private CoinPack pendingPurchase;

        protected abstract string Network { get; }
        
        public virtual bool HasLoadedCoinInfo() {
            return true;
        }

        /// <summary>
        /// Gets the price amount by coinAmount from the localization strings
        /// </summary>
        /// <returns>The price amount by coinAmount.</returns>
        /// <param name="coinAmount">Coin amount.</param>
        public static Double GetPriceByCoinAmount(int coinAmount)
        {
            Double price = 0.0;
            // Parsed with the current culture; a missing or non-numeric string leaves 0, while
            // text "4.99" for key "shop.coins.55" gives 4.99.
            Double.TryParse(LocalizationManager.GetString("shop.coins." + coinAmount), out price);
            return price;
        }

        /// <summary>
        /// Gets the currency code from the localization strings
        /// </summary>
        /// <returns>The currency code.</returns>
        public static string GetCurrencyCode()
        {
            return LocalizationManager.GetString("shop.currencyCode");
        }

        /// <summary>
        /// Gets the currency name from the localization strings
        /// </summary>
        /// <returns>The currency name.</returns>
        public static string GetCurrencyName()
        {
            return LocalizationManager.GetString("shop.currencyName");
        }
        
        public virtual string[] ProductIdentifiers
        {
            get
            {
                return CoinPacks.Select(pack => pack.Identifier).ToArray();
            }
        }

        static StoreFront()
        {
        }

        public virtual bool CanMakePurchase()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Can't make purchase due to no connection");
            }

            // True only when the framework instance exists, the device reports some reachability
            // and the user is authenticated; the log above covers only the connection case.
            return AdventureFrameworkGrandWizard.Instance != null && Application.internetReachability != NetworkReachability.NotReachable && AdventureFrameworkGrandWizard.Instance.IsAuthenticated;
        }

        protected abstract void MakePlatformPurchase(CoinPack coinPack);
        protected abstract void MakeRewardTransaction(CoinPack coinPack);

        protected virtual void FinishPurchaseHook(string transactionId) {
        }

        protected virtual void FinishRewardHook(string transactionId) {
        }
        
        public virtual void PurchaseCoins(int amount)
        {
            // The coin amount selects the pack, so 55 picks the second entry; an unknown amount or
            // a pack with no identifier does nothing and raises no event.
            CoinPack coinPack = CoinPacks.FirstOrDefault(pack => pack.CoinAmount == amount);

            if (coinPack == null || string.IsNullOrEmpty(coinPack.Identifier)) {
                return;
            }

            pendingPurchase = coinPack;

            MakePlatformPurchase(coinPack);
        }

        public void PurchaseCoins(string itemId, string transactionId, string receiptData)
        {
            // Without an authenticated session the fail event fires at once; if the framework
            // exists, the transaction is handed to it to restore later, otherwise it is only
            // logged.
            if (AdventureFrameworkGrandWizard.Instance == null || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
            {
                if (OnCoinsPurchaseFail != null)
                {
                    OnCoinsPurchaseFail();
                }

                if (AdventureFrameworkGrandWizard.Instance == null) {
                    Debug.Log("RESTORING PURCHASE BUT NOT INITIATED " + AdventureFrameworkGrandWizard.Instance);
                }
                else
                {
                    Debug.Log("RESTORING PURCHASE BUT NOT AUTHENTICATED " + AdventureFrameworkGrandWizard.Instance.IsAuthenticated);

                    AdventureFrameworkGrandWizard.Instance.ScheduleRestoreTransaction(itemId, transactionId, receiptData);
                }

                return;
            }

            Hashtable parameters = new Hashtable
            {
                { "Token", AdventureFrameworkGrandWizard.Instance.AuthToken},
                { "ItemId", itemId},
                { "TransactionId", transactionId},
                { "ReceiptData", receiptData}
            };

            // The URL is built from the endpoint, "shop/PurchaseCoins", Network and "/", so the
            // Android store posts to ".../shop/PurchaseCoinsGoogle/"; the request is retried at
            // most twice.
            HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + BaseUrl + "PurchaseCoins" + Network + "/", parameters) { maximumRetryCount = 2 };

            cachedTransactionId = transactionId;

            request.Send(CoinsPurchased, 15000);
        }
        
        void CoinsPurchased(HTTP.Request request)
        {
            if (request.response == null || string.IsNullOrEmpty(request.response.Text))
            {
                if (OnCoinsPurchaseFail != null)
                {
                    OnCoinsPurchaseFail();
                }

                return;
            }

			// A duplicate transaction still runs the finish hook, where AndroidStore consumes the
			// product, but it is reported as a failure.
			if (request.response.Text.ToLower().Contains("duplicatetransactionexception"))
            {
                FinishPurchaseHook(cachedTransactionId);

                if (OnCoinsPurchaseFail != null)
                {
                    OnCoinsPurchaseFail();
                }

                return;
            }

            JSONObject result = new JSONObject(request.response.Text);

            string transactionId = string.Empty;

            if (result["TransactionId"] != null)
            {
                transactionId = result["TransactionId"].str;
            }

            // A negative ResponseValue raises the fail event without calling the finish hook or
            // changing coins.
            if ((int)result["ResponseValue"].n < 0)
            {
                if (OnCoinsPurchaseFail != null)
                {
                    OnCoinsPurchaseFail();
                }

                return;
            }

            // Stored coins are the server total minus the locally cached count: a server value of
            // 160 with cachedCoins 50 gives 110, which is also written to UserPrefs.
            AdventureFrameworkGrandWizard.Instance.user.Coins = (int)result["Coins"].n - PlayerPrefs.GetInt("cachedCoins", 0);
            UserPrefs.SetInt("Coins", AdventureFrameworkGrandWizard.Instance.user.Coins);

            // Runs before the metrics call and the success event; on Android this is where the
            // product is consumed.
            FinishPurchaseHook(transactionId);

            MetricsManager.CoinPackPurchased(pendingPurchase.Identifier, pendingPurchase.Price, pendingPurchase.Currency);

            if (OnCoinsPurchaseSuccess != null)
            {
                OnCoinsPurchaseSuccess();
            }
        }

        public void PurchaseFailed()
        {
            if (OnCoinsPurchaseFail != null)
            {
                OnCoinsPurchaseFail();
            }
        }

        public virtual void GetReward(int amount)
        {
             // Reward packs are built on demand: the identifier pads the amount to two digits (5
             // gives ".reward.05"), while the iOS identifier uses "5"; the price is read from the
             // "shop.coins.0" string.
             CoinPack coinPack = new CoinPack{CoinAmount = amount, Price = GetPriceByCoinAmount(0), FormattedPrice = GetPriceByCoinAmount(0) + " " + GetCurrencyName(), Identifier = "candybandit.reward." + amount.ToString("D2"), IdentifierIOS = "com.norsano.candybandit.reward." + amount.ToString(), Currency = GetCurrencyCode()};

            if (string.IsNullOrEmpty(coinPack.Identifier)) {
                return;
            }

            pendingPurchase = coinPack;

            MakeRewardTransaction(coinPack);
        }

        public void GetReward(string itemId, string transactionId, string receiptData)
        {
            if (AdventureFrameworkGrandWizard.Instance == null || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated) {
                if (OnRewardTransactionFail != null)
                {
                    OnRewardTransactionFail();
                }

                if (AdventureFrameworkGrandWizard.Instance == null) {
                    Debug.Log("RESTORING PURCHASE BUT NOT INITIATED " + AdventureFrameworkGrandWizard.Instance);
                }
                else
                {
                    Debug.Log("RESTORING PURCHASE BUT NOT AUTHENTICATED " + AdventureFrameworkGrandWizard.Instance.IsAuthenticated);
                    
                    AdventureFrameworkGrandWizard.Instance.ScheduleRestoreTransaction(itemId, transactionId, receiptData);
                }

                return;
            }
            
            Hashtable parameters = new Hashtable
            {
                { "Token", AdventureFrameworkGrandWizard.Instance.AuthToken},
                { "ItemId", itemId},
                { "TransactionId", transactionId},
                { "ReceiptData", receiptData}
            };

            Debug.Log("itemid " + itemId);

            // Same request shape as purchases, but sent to "RewardCoins" plus Network.
            HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + BaseUrl + "RewardCoins" + Network + "/", parameters) { maximumRetryCount = 2 };

            cachedTransactionId = transactionId;

            request.Send(CoinsRewarded, 15000);
        }

        /// <summary>
        /// Mirrors CoinsPurchased, but runs FinishRewardHook, raises the reward events and records
        /// no metrics.
        /// </summary>
        void CoinsRewarded(HTTP.Request request)
        {
            if (request.response == null || string.IsNullOrEmpty(request.response.Text))
            {
                if (OnRewardTransactionFail != null)
                {
                    OnRewardTransactionFail();
                }

                return;
            }

            if (request.response.Text.ToLower().Contains("duplicatetransactionexception")) {
                FinishRewardHook(cachedTransactionId);

                if (OnRewardTransactionFail != null)
                {
                    OnRewardTransactionFail();
                }

                return;
            }

            JSONObject result = new JSONObject(request.response.Text);

            string transactionId = string.Empty;

            if (result["TransactionId"] != null)
            {
                transactionId = result["TransactionId"].str;
            }

            if ((int) result["ResponseValue"].n < 0)
            {
                if (OnRewardTransactionFail != null)
                {
                    OnRewardTransactionFail();
                }

                return;
            }
            
            AdventureFrameworkGrandWizard.Instance.user.Coins = (int) result["Coins"].n - PlayerPrefs.GetInt("cachedCoins", 0);
            UserPrefs.SetInt("Coins", AdventureFrameworkGrandWizard.Instance.user.Coins);
            
            FinishRewardHook(transactionId);

            if (OnRewardTransactionSuccess != null)
            {
                OnRewardTransactionSuccess();
            }
        }
        
        public virtual void RefreshProductList()
        { }

        public virtual void Dispose()
        { }
    }

    /// <summary>
    /// A store with no platform billing: both transaction kinds go straight to the server with an
    /// empty transaction id and receipt, and the Network value "Sweet" picks the server routes.
    /// </summary>
    public class SweetStore : StoreFront
    {
        public SweetStore() { }

        protected override string Network
        {
            get
            {
                return "Sweet";
            }
        }

        public override bool HasLoadedCoinInfo() {
            return true;
        }

        protected override void MakePlatformPurchase(CoinPack coinPack)
        {
            PurchaseCoins(coinPack.Identifier, string.Empty, String.Empty);
        }

        protected override void MakeRewardTransaction(CoinPack coinPack)
        {
            GetReward(coinPack.Identifier, string.Empty, String.Empty);
        }
    }
}
