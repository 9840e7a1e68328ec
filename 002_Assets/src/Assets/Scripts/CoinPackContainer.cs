/*
 * Shows one coin pack in a coin shop: its coin count and price appear, it scales in with a tween
 * when enabled, and Buy passes the pack to a coin window coroutine. The success and fail panels
 * each run a two-step show-then-hide cycle. Each "done" event moves that cycle one step, and the
 * final step clears isPurchasing, the flag that blocks repeated Buy calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Coin pack container.
/// This us the script for each coin pack container
/// Represents 1 of the X amount of coin pack containers that lives on the coin shop
/// </summary>

public class CoinPackContainer : MonoBehaviour {

	public float tweenDelay = 0.1f;
	public int coins;
	public double cost;
	public string formattedPrice;
	public UILabel amountText;
	public UILabel priceText;
	public ICoinWindow coinWindow;
	public GameObject purchaseSuccessful;
	public GameObject purchasefail;
	/// <summary>
	/// Names the step the next success done event runs: "reverse" once the panel has been shown,
	/// "close" once it has been reversed.
	/// </summary>
	private string nextSuccessStep = string.Empty;
	private string nextFailStep = string.Empty;

	/// <summary>
	/// Buy returns early while this is true; in this class it is only ever set false, by the
	/// "close" steps.
	/// </summary>
	public bool isPurchasing;

	public void Setup() {
		amountText.text = string.Empty + coins + " coins";
		priceText.text = formattedPrice;
	}

	public void OnEnable() {
		// Starts at zero scale so the tween grows the entry from nothing; needs a TweenScale on
		// the same object, or the next line has no component to set.
		transform.localScale = new Vector3(0,0,0);

		TweenScale tween = GetComponent<TweenScale>();
		tween.delay = tweenDelay;
		tween.PlayForward();
	}

	public void Buy() {
		if(isPurchasing) return;
		StartCoroutine(coinWindow.Buy(this, coins, cost));
	}
    
	public void PurchaseSuccessful() {

		nextSuccessStep = "reverse";
		NGUITools.SetActive(purchaseSuccessful, true);
		foreach(UITweener t in purchaseSuccessful.GetComponentsInChildren<UITweener>()) {
			t.PlayForward();
		}
	}

	/// <summary>
	/// Each call advances the cycle by one step: after the forward tween it waits 1 s and plays the
	/// tweens in reverse; after the reverse it waits 0.25 s, hides the panel and resets to
	/// "reverse".
	/// </summary>
	public void PurchaseSucessDoneEvent() {
		StartCoroutine(runPurchaseDoneStep());
	}

	private IEnumerator runPurchaseDoneStep() {
		switch( nextSuccessStep ) {
		case "reverse":
			yield return new WaitForSeconds(1f);
			nextSuccessStep = "close";
			foreach(UITweener t in purchaseSuccessful.GetComponentsInChildren<UITweener>()) {
				t.PlayReverse();
			}
			break;
		case "close":
			yield return new WaitForSeconds(.25f);
			isPurchasing = false;
			nextSuccessStep = "reverse";
			
			NGUITools.SetActive(purchaseSuccessful, false);
			break;
		}
	}
	
	public void PurchaseFail() {

		nextFailStep = "reverse";
		NGUITools.SetActive(purchasefail, true);
		foreach(UITweener t in purchasefail.GetComponentsInChildren<UITweener>()) {
			t.PlayForward();
		}
    }

	public void PurchaseFailDoneEvent() {
		StartCoroutine(runPurchaseFailStep());
	}

    /// <summary>
    /// Same two-step cycle as the success path, applied to the fail panel with its own step field.
    /// </summary>
    private IEnumerator runPurchaseFailStep() {
        switch (nextFailStep)
        {
            case "reverse":
                yield return new WaitForSeconds(1f);
                nextFailStep = "close";
                foreach (UITweener t in purchasefail.GetComponentsInChildren<UITweener>())
                {
                    t.PlayReverse();
                }
                break;
            case "close":
                yield return new WaitForSeconds(.25f);
                isPurchasing = false;
                nextFailStep = "reverse";

                NGUITools.SetActive(purchasefail, false);
                break;
        }
    }
}
