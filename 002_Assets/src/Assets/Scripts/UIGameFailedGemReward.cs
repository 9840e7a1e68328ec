/*
 * Offers a continue for gems after a failed level. Show stores the continue and retry callbacks,
 * plays the avatar's sad animation if it is visible, and claims at once in autoplay. Claim refuses
 * re-entry while purchaseInProgress is set. Autoplay or a forced continue runs the continue
 * callback directly; with no connection or authentication, a connection-info popup opens;
 * otherwise the shop is asked for the reward. On success, the popup waits for any coin count-up to
 * finish, then continues, clears the retry callback and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

using Assets.Account;

public class UIGameFailedGemReward : UIBasePopupMenu {
	
	public Text Header;
	public Text Description;
	public Text ContinueButtonText;
	
	private Action continueAction;
	private Action retryAction;
	
	public GameObject CoinsPanel;
	public Button ContinueButton;
	
	private GameObject loadingCanvas;
	private bool purchaseInProgress;
	
	public void Show(Action onContinue, Action onRetry)
	{
		purchaseInProgress = false;
		
		Header.gameObject.SetActive(false);
		Description.gameObject.SetActive(false);
		
		if (UIIngame.Instance.AvatarPanel.Ellie.gameObject.activeInHierarchy)
		{
			UIIngame.Instance.AvatarPanel.EllieAnimator.SetTrigger("Sad");
		}
		
		Header.gameObject.SetActive(true);
		Description.gameObject.SetActive(true);
		
		continueAction = onContinue;
		retryAction = onRetry;
		
		if (InGameDebug.AutoPlay)
		{
			//this is a dirty fix, since the continue button calls 'ContinueCount++' not in the Claim() method
			//so in the autoplay we also have to increment it to avoid an infinite loop
			CandyBanditGame.Instance.ContinueCount++;
			Claim();
		}
		
		gameObject.SetActive(true);
	}
	
	public void Claim()
	{
		Claim(false);
	}
	public void Claim(bool forceContinue)
	{
		// The flag is cleared again after a direct continue, after a connection failure and after
		// a failed purchase.
		if (purchaseInProgress)
			return;
			
		purchaseInProgress = true;
		SweetDebug.Assert(continueAction != null, "continue action is null");
		
		if (InGameDebug.AutoPlay || forceContinue)
		{
			continueAction();
			gameObject.SetActive(false);
			
			purchaseInProgress = false;
			return;
		}
			
		if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
		{
			GameObject obj = OpenPopup("popups/ConnectionInfoCanvas");
			
			ConnectionInfo info = obj.GetComponent<ConnectionInfo>();
			info.Show(ConnectionType.NotConnected);
			
			purchaseInProgress = false;
			return;
		}
		
		Account.Instance.Shop.GetReward(25, OnPurchaseDone);
		CloseDelayed();
	}
	
	public override void Close()
	{
		// The button is disabled before the callbacks run, so it cannot be pressed again while the
		// popup closes.
		ContinueButton.interactable = false;
		
		//close this popup, the game restart (retryAction = close Popup) is called in IGameCallback
		if (retryAction != null)
			retryAction();
		
		base.Close();
	}
	
	private void OnPurchaseDone(ShopResult result)
	{
		if (loadingCanvas)
			Destroy(loadingCanvas);
			
		if (result == ShopResult.Success)
		{
			StartCoroutine(CloseDelayed());
		}
		else
		{
			purchaseInProgress = false;
			
			GameObject obj = (GameObject) Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
			
			ConnectionInfo info = obj.GetComponent<ConnectionInfo>();
			info.Show(ConnectionType.NotConnected);
		}
	}
	
	private IEnumerator CloseDelayed()
	{
		while (BuyCoinsPopup.IsCountingUp)
			yield return null;
			
		yield return new WaitForSeconds(0.4f);
		
		continueAction();
		// Clearing retryAction first keeps the overridden Close from also running the retry path
		// after continuing.
		retryAction = null;
		Close();
	}
}
