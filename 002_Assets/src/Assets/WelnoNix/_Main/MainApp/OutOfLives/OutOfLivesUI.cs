/*
 * Runs the popup shown when the player has no lives, in the world map or the match-3 scene. Update
 * closes it on its own once lives come back (full lives on the world map, at least one in a match)
 * and refreshes the countdown. Refill buys the refill product, or opens the coin shop and then
 * buys it after the gem count-up ends. CloseAndShowNext sends the player on to the pre-level popup
 * or the retry screen for the level kept in the static currentLevelNumber. Other handlers log in
 * to Facebook or open the ask-friends popup.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Assets.Account;
using System.Collections.Generic;
using AdventureFramework;
using ES2Types;

public class OutOfLivesUI : WorldPopupBase {

    /// <summary>
    /// Static, so it carries across popup instances and the parameterless Show reuses the last
    /// level.
    /// </summary>
    private static int currentLevelNumber;

    public GameObject AskFriendsButton;
    public GameObject ConnectToFacebookButton;

    public Text PriceText;
    public Text LifeCounter;
    public RectTransform MainPanelTransform;

    public GameObject CoinsPanel;

    private bool isAnimating;
    /// <summary>
    /// Set by CloseAndShowNext so Update stops calling it again on later frames; reset by Show.
    /// </summary>
    private bool isClosing;

    /// <summary>
    /// Only TryBuyLife creates this; OnPurchaseDone destroys it whenever it is set.
    /// </summary>
    private UnityEngine.Object loadingCanvas;
    private bool loggingIn;

    void Update()
    {
        if (!isClosing)
        {
            if (Application.loadedLevelName == "WorldScene")
            {
                if (Account.Instance.User.HasMaxLives())
                {
                    CloseAndShowNext();
                }
            }
            else if (Application.loadedLevelName == "Match3Scene")
            {
                if (Account.Instance.User.Lives > 0)
                {
                    CloseAndShowNext();
                }
            }
        }
        // Formats minutes and seconds to two digits each, e.g. 4 min 7 s gives "04:07".
        LifeCounter.text = string.Format("{0:D2}:{1:D2}", Account.Instance.User.GetTimeToNextLife().Minutes, Account.Instance.User.GetTimeToNextLife().Seconds);
    }
    public bool Show()
    {
        Show(OutOfLivesUI.currentLevelNumber);
        return true;
    }

    /// <summary>
    /// Scene-specific setup runs first; the buttons, price, animation and stored level are set only
    /// when base.Show returns true, so otherwise currentLevelNumber keeps its old value.
    /// </summary>
    public void Show(int levelNumber)
    {
        isClosing = false;

        if (Application.loadedLevelName == "WorldScene")
        {
            transform.SetParent(WorldMapUI.Instance.transform);
            CoinsPanel.SetActive(false);
        }
        else
        {
            CoinsPanel.SetActive(true);
        }

        if (base.Show())
        {
            // The ask-friends button appears when Facebook is enabled or connected; otherwise the
            // connect button takes its place.
            if (Account.Instance.Facebook.IsEnabled || Account.Instance.Facebook.IsConnected)
            {
                AskFriendsButton.SetActive(true);
                ConnectToFacebookButton.SetActive(false);
            }
            else
            {
                ConnectToFacebookButton.SetActive(true);
                AskFriendsButton.SetActive(false);
            }

            PriceText.text = CandyBanditProducts.RefillLives.Cost + ""; 
            gameObject.SetActive(true);
            GetComponent<Animator>().Play("menu_in");
            currentLevelNumber = levelNumber;
        }
    }

    public int GetCurrentLevelNumber()
    {
        return currentLevelNumber;
    }

    public override void Close()
    {
        GetComponent<Animator>().Play("menu_out");

        // In a match, closing returns to the world map unless RestartPauseMenu is set.
        if (Application.loadedLevelName == "Match3Scene" && !CandyBanditGame.Instance.RestartPauseMenu) {
            AsyncLevelLoader.Instance.LoadLevel("WorldScene");
        }
    }

    public void OnAnimationRemove() {
        // Resets the panel's horizontal offset and keeps its y before hiding.
        MainPanelTransform.anchoredPosition = new Vector2(0, MainPanelTransform.anchoredPosition.y);
        Hide();
    }

    public void Refill()
    {
        // Ignored while a purchase is running or when the user already has 5 or more lives.
        if (isAnimating || Account.Instance.User.Lives >= 5)
            return;

        isAnimating = true;
        TryBuyLife();
    }

    private void OnPurchaseDone(ShopResult result)
    {
        if (result == ShopResult.Success)
        {
            // Adds 5 lives on success; any other result shows the not-connected popup.
            Account.Instance.User.AddLife(5);
            CloseAndShowNext();
        }
        else
        {
            GameObject connectionMenu = (GameObject)GameObject.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectionInfo = connectionMenu.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected);
        }

        if(loadingCanvas) {
            Destroy(loadingCanvas);
        }

        isAnimating = false;
		
    }
    /// <summary>
    /// With a positive level stored, the world map closes this popup and opens the pre-level popup
    /// for that level, and a match opens the retry screen and hides this popup without Close, so no
    /// scene load starts. With no positive level it just closes.
    /// </summary>
    private void CloseAndShowNext()
    {
        if (OutOfLivesUI.currentLevelNumber > 0)
        {
            isClosing = true;
            if (Application.loadedLevelName == "WorldScene")
            {
                Close();
                WorldMapUI.Instance.PreLevelUI.Show(OutOfLivesUI.currentLevelNumber);
            }
            else if (Application.loadedLevelName == "Match3Scene")
            {
                UIIngame.Instance.RetryUI.Show(true);
                this.Hide();
            }
        }
        else
        {
            isClosing = true;
            Close();
        }
        isAnimating = false;
    }

    /// <summary>
    /// Callback from the coin shop; the refill purchase waits until the gem count-up has ended.
    /// </summary>
    private void OnCoinsPurchaseDone() {
        StartCoroutine(WaitForGemAnimation());
    }


    /// <summary>
    /// Waits for the gem animation to end and then buys the lives
    /// </summary>
    /// <returns>Waits one frame and then waits until gem animation is finished</returns>
    IEnumerator WaitForGemAnimation() {
        //Wait for a frame so the animation can start
        yield return null;
        while (BuyCoinsPopup.IsCountingUp) {
            yield return null;
        }

        // If the coins bought still do not cover the refill, nothing more happens.
        if (Account.Instance.Shop.CanAfford(CandyBanditProducts.RefillLives))
        {
            Account.Instance.Shop.BuyProduct(CandyBanditProducts.RefillLives, OnPurchaseDone);
        }
    }

	/// <summary>
	/// Buys at once when affordable, showing a loading canvas. If not, it shows the not-connected
	/// popup when offline or not authenticated, and otherwise opens the coin shop for this scene.
	/// </summary>
	private void TryBuyLife()
    {      
		if (Account.Instance.Shop.CanAfford(CandyBanditProducts.RefillLives)) {
            loadingCanvas = UnityEngine.Object.Instantiate(Resources.Load("LoadingCanvas"));
            Account.Instance.Shop.BuyProduct(CandyBanditProducts.RefillLives, OnPurchaseDone);
        }
        else {
            isAnimating = false;
            if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated) {
                GameObject connectionMenu = (GameObject)GameObject.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
                ConnectionInfo connectionInfo = connectionMenu.GetComponent<ConnectionInfo>();
                connectionInfo.Show(ConnectionType.NotConnected);
            }
            else {
                if (Application.loadedLevelName == "WorldScene")
                {
                    WorldMapUI.Instance.ShowBuyCoinsPopup(OnCoinsPurchaseDone);
                }
                else
                {
                    UIIngame.Instance.ShowBuyCoinsPopup(CoinsPanel,OnCoinsPurchaseDone);
				}
            }
        }
    }

    public void AskFriends()
    {
        // Starts a Facebook login only when online, enabled, not yet connected and no login is
        // already running.
        if ( Application.internetReachability != NetworkReachability.NotReachable
            && Account.Instance.Facebook.IsEnabled
            && !Account.Instance.Facebook.IsConnected
            && !loggingIn)
        {
            loggingIn = true;
            FacebookWrapper.Init();
            StartCoroutine(RunFacebookLoginSuccess());
        }

        // Checked right after the login starts, so a press that begins a login still sees the user
        // as not connected.
        if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated || !Account.Instance.Facebook.IsConnected) {
            GameObject connectionMenu = (GameObject)GameObject.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectionInfo = connectionMenu.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected);
        }
        else { 
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("popups/AskFriendsForLifeCanvas"));
			CBPopupStack.Instance.Push(obj);
		}
    }

    /// <summary>
    /// Waits up to about 5 seconds of frame time for the login, then forces init completion whether
    /// or not it succeeded, and allows another login.
    /// </summary>
    IEnumerator RunFacebookLoginSuccess()
    {
        float timeout = 5.0f;
        while (!FB.IsLoggedIn && timeout > 0)
        {
            timeout -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        FacebookWrapper.ForceInitComplete();
        loggingIn = false;
    }

    public void ConnectToFacebook()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            GameObject connectionMenu = (GameObject)GameObject.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectionInfo = connectionMenu.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected);
        }
        else
        {
            // Subscribes before connecting so the button swap in OnUserInfoLoaded runs once friend
            // info has loaded.
            AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone += OnUserInfoLoaded;
            Account.Instance.Facebook.Connect();
        }

    }

    void OnUserInfoLoaded()
    {
        if (Account.Instance.Facebook.IsEnabled || Account.Instance.Facebook.IsConnected)
        {
            AskFriendsButton.SetActive(true);
            ConnectToFacebookButton.SetActive(false);
        }

        // Unsubscribes itself, so each Connect triggers one update.
        AdventureFrameworkGrandWizard.Instance.FriendInfoLoadingDone -= OnUserInfoLoaded;
    }
}
