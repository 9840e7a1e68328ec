/*
 * Shows one boost's name, description, image and price in a popup and buys it through the account
 * shop. Buy blocks repeat presses with isBuying and isAnimating and shows a loading canvas that a
 * 15-second coroutine removes if nothing else has. When coins run short, it opens a buy-coins
 * popup whose callback retries the purchase. A successful purchase grants the boost, and
 * ActivateAfterRefreshed then activates the matching in-game booster or pre-level container and
 * closes. In the world scene the pre-level UI is hidden on Show and shown again after 0.35 s on
 * close.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Account = Assets.Account.Account;

public class BoostInfoUI : UIBasePopupMenu
{
	public Text BoostName;
	public Text DescriptionText;
	public Image Image;
	public Text Amount;
	public GameObject coinsInfo;
	public GameObject numInfo;

	private PreLevelBoostContainer justBoughtPreGameBooster;
	private IngameBoosts boost;
	private bool destroyOnBuy;
	private GameObject buyCoinsPopup;
	private UnityEngine.Object loadingCanvas;
	private bool isBuying;
	private bool isAnimating;

	override public GameObject OpenPopup(string resourceName, OnCloseEventDelegate onCloseDelegate = null)
	{
		GameObject popup = base.OpenPopup(resourceName, onCloseDelegate);

		return popup;
	}

	public void Show(IngameBoosts boost)
	{
		// Cleared on each Show; CloseWithoutAnimation reads it to decide whether to destroy now or
		// after the removal animation.
		hasRunAnimationRemove = false;
		BoostName.text = boost.Name();
		DescriptionText.text = boost.DescriptionUnlocked();
		Amount.text = GetProductPrice(boost);
		this.boost = boost;

		ShowRightImage();
		// Pre-level boosts hide the count badge; id 20 shows 1 because OnPurchaseComplete grants
		// only one of that id.
		if (!CBBoostManager.Instance.IsIngameBoost(boost))
		{
			numInfo.SetActive(false);
		}
		else if (boost.Id() == 20)
		{
			numInfo.GetComponentInChildren<Text>().text = (1).ToString();
		}

		// The coins display is shown only outside the world scene, where the pre-level UI is
		// hidden while this popup is up.
		if (Application.loadedLevelName == "WorldScene")
		{
			coinsInfo.SetActive(false);
			WorldMapUI.Instance.PreLevelUI.Hide();
		}
		else
		{
			coinsInfo.SetActive(true);
		}
	}

	public override void Close()
	{
		if (Application.loadedLevelName == "WorldScene")
		{
			WorldMapUI.Instance.PreLevelUI.ShowDelayed(0.35f);
		}
		base.Close();
	}

	private void ShowRightImage()
	{
		Image.sprite = GameLibrary.Instance.Sprites[boost.ImagePathUnlocked()];
	}

	private string GetProductPrice(IngameBoosts boost)
	{
		return boost.Product().Cost.ToString();
	}

	public void Buy()
	{
		if (isBuying)
		{
			return;
		}
		if (isAnimating)
		{
			return;
		}

		isBuying = true;
		isAnimating = true;

		// The loading canvas is removed by ActivateAfterRefreshed, by the failure branch of
		// OnPurchaseComplete, or by the timeout, whichever comes first.
		if (Account.Instance.Shop.CanAfford(boost.Product()))
		{
			loadingCanvas = Instantiate(Resources.Load("LoadingCanvas"));
			StartCoroutine(PurhcaseTimout());
			Account.Instance.Shop.BuyProduct(boost.Product(), OnPurchaseComplete);
		}
		else
		{
			// Both flags are cleared before the buy-coins or connection popup opens, so the player
			// can press Buy again afterwards.
			isBuying = false;
			isAnimating = false;

			// The connection check runs before the coins popup, so an offline or unauthenticated
			// player gets the connection notice instead.
			if (Application.internetReachability == NetworkReachability.NotReachable
				|| !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
			{
				GameObject popupObj = OpenPopup("popups/ConnectionInfoCanvas");
				ConnectionInfo popup = popupObj.GetComponent<ConnectionInfo>();
				popup.Show(ConnectionType.NotConnected);
				return;
			}

			// not enough coins
			if (Application.loadedLevelName == "WorldScene")
			{
				// destroyOnBuy makes Update close this popup once the buy-coins popup has been
				// destroyed, because a destroyed Unity object compares equal to null.
				buyCoinsPopup = WorldMapUI.Instance.ShowBuyCoinsPopup(OnCoinsPurchaseDone);
				PlayCloseAnimation();
				destroyOnBuy = true;
			}
			else
			{
				UIIngame.Instance.ShowBuyCoinsPopup(coinsInfo, OnCoinsPurchaseDone);
			}
		}
	}

	// fail safe in case purchase hangs
	private IEnumerator PurhcaseTimout()
	{
		yield return new WaitForSeconds(15f);

		if (loadingCanvas)
		{
			Destroy(loadingCanvas);
		}
	}

	/// <summary>
	/// Polled every frame, since the world-scene buy-coins popup gives no close callback here.
	/// </summary>
	void Update()
	{
		if (destroyOnBuy)
		{
			if (buyCoinsPopup == null)
			{
				CloseWithoutAnimation();
			}
		}
	}

	/// <summary>
	/// Retries the purchase only if the coins now cover the price; otherwise isAnimating stays
	/// false so Buy can run again.
	/// </summary>
	private void OnCoinsPurchaseDone()
	{
		isAnimating = false;
		if (Account.Instance.Shop.CanAfford(boost.Product()))
		{
			Account.Instance.Shop.BuyProduct(boost.Product(), OnPurchaseComplete);
			isAnimating = true;
		}
	}

	private void OnPurchaseComplete(ShopResult result)
	{
		// Cleared whatever the result, so Buy can run again after a failure.
		isBuying = false;

		if (result == ShopResult.Success)
		{
			if (CandyBanditGame.Instance != null)
			{
				CandyBanditGame.Instance.ContinueCount++;
			}

			// Example: an in-game boost with id 5 grants 3, id 20 grants 1, and any pre-level
			// boost grants 1.
			int BoostCount = 1;
			if (CBBoostManager.Instance.IsIngameBoost(boost) && boost.Id() != 20)
			{
				BoostCount = 3;
			}

			BoostManager.AddBoost(BoostCount, boost.Id());
			// For pre-level boosts, the first container in the world-map pre-level UI or the
			// in-game retry UI holding this boost is deactivated and kept for
			// ActivatePreLevelBooster.
			if (!CBBoostManager.Instance.IsIngameBoost(boost))
			{
				var preLevelUI = Application.loadedLevelName == "WorldScene" ? WorldMapUI.Instance.PreLevelUI : UIIngame.Instance.RetryUI;

				foreach (var i in preLevelUI.Boosts)
				{
					if (i.IngameBoost == boost)
					{
						i.TemporaryDeactivate();
						justBoughtPreGameBooster = i;
						break;
					}
				}
			}
			ActivateAfterRefreshed(true);
		}
		else
		{

			if (loadingCanvas)
			{
				Destroy(loadingCanvas);
			}

			isAnimating = false;
			// Instantiated directly from Resources rather than through OpenPopup.
			GameObject popupObj = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
			ConnectionInfo popup = popupObj.GetComponent<ConnectionInfo>();
			popup.Show(ConnectionType.NotConnected);
		}
	}

	/// <summary>
	/// Waits until the coin count-up has finished, then 0.4 s more, before closing with animation.
	/// </summary>
	private IEnumerator CloseDelayed()
	{
		while (BuyCoinsPopup.IsCountingUp)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.4f);
		Close();
	}

	private void ActivateAfterRefreshed(bool success)
	{

		if (loadingCanvas)
		{
			Destroy(loadingCanvas);
		}


		if (CBBoostManager.Instance.IsIngameBoost(boost))
		{
			// Only the first UIBooster in the scene whose IngameBoost matches is activated.
			var activeBoostsUI = FindObjectsOfType<UIBooster>();
			foreach (var activeBoost in activeBoostsUI)
			{
				if (activeBoost.IngameBoost == boost)
				{
					StartCoroutine(ActivateDelayed(activeBoost));

					break;
				}
			}
		}
		else
		{
			StartCoroutine(ActivatePreLevelBooster(boost));
		}

		// destroyOnBuy is set only on the world-scene path where coins had to be bought first.
		if (destroyOnBuy)
		{
			CloseWithoutAnimation();
		}
		else
		{
			StartCoroutine(CloseDelayed());
		}

	}

	public override void CloseWithoutAnimation()
	{
		if (Application.loadedLevelName == "WorldScene")
		{
			WorldMapUI.Instance.PreLevelUI.ShowDelayed(0.35f);
		}
		// If the removal animation has not run yet, destruction is deferred by setting
		// shouldDestroyAfterAnimation instead of closing now.
		if (!hasRunAnimationRemove)
		{
			shouldDestroyAfterAnimation = true;
		}
		else
		{
			base.CloseWithoutAnimation();
		}
	}

	private IEnumerator ActivateDelayed(UIBooster boostItem)
	{
		// Waits one frame before activating the booster and closing.
		yield return null;
		boostItem.Activate(boost);
		CloseWithoutAnimation();
	}

	private IEnumerator ActivatePreLevelBooster(IngameBoosts boost)
	{
		// After 0.1 s it activates the container found in OnPurchaseComplete, then clears the
		// reference so a later purchase starts without one.
		yield return new WaitForSeconds(.1f);
		if (justBoughtPreGameBooster != null)
		{
			justBoughtPreGameBooster.Activate();
			justBoughtPreGameBooster = null;
		}
	}
}
