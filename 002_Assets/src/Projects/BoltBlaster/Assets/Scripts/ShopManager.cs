/*
 * Buys in-game items with saved coins and forwards real-money coin purchases and rewards to a
 * platform store. TryBuyItems checks the balance, grants the item through tryBuyItem and
 * fillPurchasedItem, then deducts the cost. When the device is online and authenticated, a server
 * request follows, and its reply in itemPurchased overwrites the saved coin count. Init sets the
 * shared store and re-raises its four events as static events.
 */
using System.Collections;
using Sweet.AdventureFramework.Store;
using UnityEngine;

public class ShopManager
{
	public enum PurchaseOutcome
	{
		SUCCESS,
		NOT_ENOUGH_COINS,
		ERROR
	}

	public enum TransactionState
	{
		SUCCESS,
		TRANSACTION_STARTED,
		NO_CONNECTION,
		TRANSACTION_FAILED
	}

	public delegate void ShopManagerEventHandler();

	/// <summary>
	/// Lazily created by Instance; all shared state here is static.
	/// </summary>
	private static ShopManager _instance;

	private static string baseUrl = "shop/";

	private static bool isInitialized;

	public static StoreFront store;

	public static event ShopManagerEventHandler OnCoinsPurchaseSuccess;

	public static event ShopManagerEventHandler OnCoinsPurchaseFail;

	public static event ShopManagerEventHandler OnCoinsRewardSuccess;

	public static event ShopManagerEventHandler OnCoinsRewardFail;

	public static ShopManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ShopManager();
			}
			return _instance;
		}
	}

	public TransactionState TryBuyCoins(int amount, double cost)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return TransactionState.NO_CONNECTION;
		}
		return TransactionState.TRANSACTION_STARTED;
	}

	/// <summary>
	/// Reads the saved balance, defaulting to 0: with 50 coins a cost of 50 passes and a cost of 51
	/// fails.
	/// </summary>
	public bool CheckIfCanAfford(int cost)
	{
		return UserPrefs.GetInt("Coins", 0) >= cost;
	}

	public PurchaseOutcome TryBuyItems(IProduct item)
	{
		if (!CheckIfCanAfford(item.Cost))
		{
			return PurchaseOutcome.NOT_ENOUGH_COINS;
		}
		bool flag = false;
		string text = ((ProductID)item.ItemID).ToString();
		// Only item IDs 30, 34 and 300 to 303 are handled; any other ID leaves flag false and
		// returns ERROR without touching coins.
		if (item.ItemID == 30)
		{
			flag = tryBuyItem(ProductID.Consumable_Lives);
		}
		else if (item.ItemID == 34)
		{
			flag = tryBuyItem(ProductID.Consumable_FullLives);
		}
		else if (item.ItemID == 300 || item.ItemID == 301 || item.ItemID == 302 || item.ItemID == 303)
		{
			flag = tryBuyItem((ProductID)item.ItemID);
		}
		if (flag)
		{
			// Spends made offline or while unauthenticated are also logged through
			// LateUploadManager with the cost; in both branches the cost is subtracted from the
			// saved balance.
			if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
			{
				LateUploadManager.LogEvent(LateUploadEventType.USE_COINS, item.Cost.ToString(), string.Empty);
				UserPrefs.SetInt("Coins", UserPrefs.GetInt("Coins", 0) - item.Cost);
			}
			else
			{
				UserPrefs.SetInt("Coins", UserPrefs.GetInt("Coins", 0) - item.Cost);
			}
			return PurchaseOutcome.SUCCESS;
		}
		return PurchaseOutcome.ERROR;
	}

	private bool tryBuyItem(ProductID id)
	{
		Hashtable hashtable = new Hashtable(2);
		hashtable.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		hashtable.Add("ItemId", (int)id);
		// The item is granted locally in both branches before any request is sent, so callers get
		// true whatever the server answers.
		if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
		{
			fillPurchasedItem(id);
			return true;
		}
		fillPurchasedItem(id);
		HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "PurchaseItem/", hashtable);
		request.maximumRetryCount = 2;
		request.Send(itemPurchased, 15000);
		return true;
	}

	private static void fillPurchasedItem(ProductID item)
	{
		switch (item)
		{
		// These products get no local grant here; only the two life products call LifeManager,
		// adding 5 or 1.
		case ProductID.Consumable_Bigbucket:
		case ProductID.Consumable_Guide:
		case ProductID.Consumable_Extra_Moves:
		case ProductID.Consumable_Two_Nuts:
		case ProductID.Consumable_Two_Balls:
			break;
		case ProductID.Consumable_FullLives:
			LifeManager.Instance.AddLife(5, false);
			break;
		case ProductID.Consumable_Lives:
			LifeManager.Instance.AddLife(1, false);
			break;
		}
	}

	private static void itemPurchased(HTTP.Request request)
	{
		// A null or empty reply leaves the coins untouched.
		if (request.response == null || string.IsNullOrEmpty(request.response.Text))
		{
			return;
		}
		JSONObject jSONObject = new JSONObject(request.response.Text);
		AdventureFrameworkGrandWizard.Instance.user.Coins = (int)jSONObject["Coins"].n;
		UserPrefs.SetInt("Coins", AdventureFrameworkGrandWizard.Instance.user.Coins);
		int num = (int)jSONObject["ResponseValue"].n;
		// A ResponseValue of 0 or less grants nothing; a positive value is cast to ProductID and
		// granted.
		if (num <= 0)
		{
			return;
		}
		ProductID item = (ProductID)num;
		fillPurchasedItem(item);
	}

	public static void Init()
	{
		// isInitialized is never reset, so only the first call sets up a store and subscribes
		// handlers.
		if (!isInitialized)
		{
			// A store already assigned to the public field is kept instead of creating an
			// AndroidStore.
			if (store == null)
			{
				store = new AndroidStore();
			}
			store.OnCoinsPurchaseSuccess += OnCoinsStorePurchaseSuccess;
			store.OnCoinsPurchaseFail += OnCoinsStorePurchaseFail;
			store.OnRewardTransactionSuccess += OnCoinsStoreRewardSuccess;
			store.OnRewardTransactionFail += OnCoinsStoreRewardFail;
			isInitialized = true;
		}
	}

	public static bool CanPurchase()
	{
		return store.CanMakePurchase();
	}

	public static void PurchaseCoins(int amount)
	{
		store.PurchaseCoins(amount);
	}

	public static void GetReward(int amount)
	{
		store.GetReward(amount);
	}

	public static void OnCoinsStorePurchaseSuccess()
	{
		// Checking for subscribers avoids invoking a null delegate; the other three forwarders do
		// the same.
		if (ShopManager.OnCoinsPurchaseSuccess != null)
		{
			ShopManager.OnCoinsPurchaseSuccess();
		}
	}

	public static void OnCoinsStorePurchaseFail()
	{
		if (ShopManager.OnCoinsPurchaseFail != null)
		{
			ShopManager.OnCoinsPurchaseFail();
		}
	}

	public static void OnCoinsStoreRewardSuccess()
	{
		if (ShopManager.OnCoinsRewardSuccess != null)
		{
			ShopManager.OnCoinsRewardSuccess();
		}
	}

	public static void OnCoinsStoreRewardFail()
	{
		if (ShopManager.OnCoinsRewardFail != null)
		{
			ShopManager.OnCoinsRewardFail();
		}
	}

	public static void RefreshProductList()
	{
		store.RefreshProductList();
	}

	/// <summary>
	/// After this, CanPurchase, PurchaseCoins, GetReward and RefreshProductList dereference a null
	/// store until it is set again.
	/// </summary>
	public static void Dispose()
	{
		store.Dispose();
		store = null;
	}
}
