/*
 * Ties the store front to Google Play in-app billing. The constructor subscribes to billing
 * events, starts billing and requests product details. Inventory results fill in each matching
 * coin pack's display price, numeric price and currency. A successful purchase goes to the server
 * through the base class, which later calls FinishPurchaseHook to consume the product so it can be
 * bought again. CanMakePurchase also waits for the billing-supported event, and Dispose detaches
 * the handlers and unbinds the service.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Sweet.AdventureFramework.Store
{
    public class AndroidStore : StoreFront
    {
        /// <summary>
        /// Initialization of IAB requires the Public Key - see
        /// documentation for more info:
        /// https://developer.android.com/google/play/billing/billing_integrate.html
        /// </summary>
        private const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        /// <summary>
        /// Stays false until the billing-supported event arrives, so CanMakePurchase returns false
        /// before then.
        /// </summary>
        private bool billingIsSupported;

        /// <summary>
        /// Identifier of the last purchase started; the consume calls use it because the failure
        /// event carries only an error text.
        /// </summary>
        private string pendingPurchaseItemId;

        /// <summary>
        /// Set once a query returns at least one product; later queries are then skipped.
        /// </summary>
        private bool hasLoadedInventory = false;

        public AndroidStore()
        {
            // Listen to the billing events
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += PurchaseOnConsume;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;

            // Init google iab billing
            GoogleIAB.init(PublicKey);

            // The result of this query arrives later through the query-succeeded event.
            QueryInventory();
        }

        public void QueryInventory()
        {
            if (hasLoadedInventory)
            {
                return;
            }

            Debug.Log("query android inventory");
            GoogleIAB.queryInventory(ProductIdentifiers);
        }

        /// <summary>
        /// Each call re-queries until product info has arrived, then simply returns true.
        /// </summary>
        public override bool HasLoadedCoinInfo()
        {
            QueryInventory();
            return hasLoadedInventory;
        }

        public override string[] ProductIdentifiers
        {
            get
            {
                return CoinPacks.Select(pack => pack.Identifier).ToArray();
            }
        }

        protected override string Network
        {
            get
            {
                return "Google";
            }
        }

        void OnBillingSupported()
        {
            billingIsSupported = true;
        }

        void OnBillingNotSupported(string error)
        {
            billingIsSupported = false;
            Debug.Log("AndroidStore: Billing not supported: \"" + error + "\"");
        }

        public override bool CanMakePurchase()
        {
            return base.CanMakePurchase() && billingIsSupported;
        }

        protected override void MakePlatformPurchase(CoinPack coinPack)
        {
            pendingPurchaseItemId = coinPack.Identifier;
            Debug.Log("Buying :" + pendingPurchaseItemId);
            GoogleIAB.purchaseProduct(pendingPurchaseItemId);
        }

        void OnPurchaseSucceeded(GooglePurchase purchase)
        {
            Debug.Log(string.Format("google purchase succeded - productId: {0}, orderId: {1}", purchase.productId, purchase.orderId));

            PurchaseCoins(purchase.productId, purchase.orderId, purchase.purchaseToken);
        }

        void OnPurchaseFailed(string error)
        {
            Debug.Log("OnPurchaseFailed: " + error);
			// The pending product is consumed on failure as well, and then the failure is reported
			// through the base class events.
			GoogleIAB.consumeProduct(pendingPurchaseItemId);
            PurchaseFailed();
        }

        protected override void FinishPurchaseHook(string transactionId)
        {
            // Consume purchased coins - Non consumable items can omit this step

            GoogleIAB.consumeProduct(pendingPurchaseItemId);
            // Cleared once the consume request has been made.
            pendingPurchaseItemId = null;
        }

        void OnConsumePurchaseSucceeded(GooglePurchase purchase)
        {
        }

        protected override void MakeRewardTransaction(CoinPack coinPack)
        {
            GetReward(coinPack.Identifier, string.Empty, string.Empty);
        }

        void OnConsumePurchaseFailed(string error)
        {
            Debug.Log("AndroidStore: Consume failed: \"" + error + "\"");
        }

        void PurchaseOnConsume(GooglePurchase purchase)
        {
        }

        void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> info)
        {
            // An empty product list leaves the flag false, so HasLoadedCoinInfo keeps querying.
            if (info.Count > 0)
            {
                hasLoadedInventory = true;
            }

            foreach (GoogleSkuInfo item in info)
            {
                Debug.Log("item = " + item);

                // Products whose id matches no coin pack identifier are skipped.
                var pack = CoinPacks.FirstOrDefault(p => p.Identifier == item.productId);

                if (pack == null) {
                    continue;
                }

                double price = 0;
                pack.FormattedPrice = item.price;

                // Parses with a cloned culture that uses '.' as its decimal separator, after
                // turning commas into dots, so "0,99" and "0.99" both give 0.99.
                System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo )System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
				culture.NumberFormat.NumberDecimalSeparator = ".";

				if (double.TryParse(item.price.Replace(',', '.'),
                    System.Globalization.NumberStyles.Float,
                    culture,
                    out price))
                {
                    pack.Price = price;
                }
                else {
                    // try again  with help of somewhat decent approach to remove bad characters;
                    string numbersText = new string(item.price.Where(itemc => Char.IsDigit(itemc) || itemc == '.' || itemc == ',').ToArray());
	                    
					numbersText = numbersText.Replace(',', '.');
                    
                    double.TryParse(numbersText,
                                   System.Globalization.NumberStyles.Float,
                                   culture,
                                   out price);
                    // TryParse sets price to 0 when it fails, so a price text that can't be read
                    // is stored as 0.
                    pack.Price = price;
                }

                pack.Currency = item.priceCurrencyCode;
            }
        }

        public override void Dispose()
        {
            // Remove all event handlers
            GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;

            // Unbind the service
            GoogleIAB.unbindService();
        }
    }
}
