/*
 * Shows the gem store popup. It makes sure the user is authenticated and coin info is loaded, then
 * builds one CoinPackUI row per available pack, using a bonus layout until a first purchase is
 * recorded. A successful purchase in a row calls PurchaseComplete, which fires the completion
 * callback and sends a series of gem trails from the row to the button given in SetButton. Each
 * landing trail adds to that button's number label, and the popup closes itself once the last
 * trail is gone. SetButton must be called before any purchase completes, because the trail code
 * reads callbackButton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Account;
using Sweet.AdventureFramework.Store;
using UnityEngine;
using UnityEngine.UI;

public class BuyCoinsPopup : UIBasePopupMenu
{
    public GameObject ProductContainer;
    public GameObject CoinPackPrefab;
    public Text HeaderText;
    public GameObject BonusText;
    public GameObject LoadingScreen;
	public GameObject CoinsPanel;

    /// <summary>
    /// Rows built by FillButtons or FillButtonsBonusGems, in reverse pack order; PurchaseComplete
    /// disables them all.
    /// </summary>
    List<CoinPackUI> coinPackUIS = new List<CoinPackUI>();
    /// <summary>
    /// Trails still in flight. DoCollectGems waits for this list to empty, and OnAnimationRemove
    /// destroys whatever is left.
    /// </summary>
    List<GameObject> flyingEffects = new List<GameObject>();

    Action purchaseCompleteCallback;

    /// <summary>
    /// Static, so other code can tell a count-up is running without a reference to this popup; true
    /// from PurchaseComplete until the last trail lands.
    /// </summary>
    public static bool IsCountingUp = false;

    GameObject callbackButton = null;
	/// <summary>
	/// Set while trails play or once a close has started; it blocks CoinPackUI.Buy and this class's
	/// Close override.
	/// </summary>
	public bool isAnimating = false;

    private void Start()
    { 
		// Authentication is started here but not awaited; FillButtons waits for it through
		// WaitForAuthenticate.
		if (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
		{
			AdventureFrameworkGrandWizard.Instance.AuthenticateUser(null, null);
		}	

        if (ShopManager.store.HasLoadedCoinInfo())
        {
            FillButtons();
        } else {
            // Coin info is not ready yet, so this retries once after 1.5 seconds and closes with a
            // connection message if it is still missing.
            StartCoroutine(downloadCurrencyInfo());
        }



        // A user with no recorded purchase, including one with no stored key, has the popup object
        // activated here.
        if (!bool.Parse(UserPrefs.GetString("HasBoughtGems", "false"))) {
            gameObject.SetActive(true);
        }
    }

    private void FillButtons()
    {
        if (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            StartCoroutine(WaitForAuthenticate());
            return;
        }
        // Until the first purchase is stored, the bonus layout replaces the normal one.
        if (!bool.Parse(UserPrefs.GetString("HasBoughtGems", "false")))
        {
            FillButtonsBonusGems();
            return;
        }

        

        HeaderText.text = LocalizationManager.GetString("coin_shop_title");
        

        List<CoinPack> packs = Account.Instance.Shop.GetAvailableCoinPacks();
        var length = packs.Count - 1;
        // Walks from the last pack to the first, placing each row (i - length) * 125 units from
        // the top; with 4 packs, pack 3 sits at y 0 and pack 0 at y -375.
        for (int i = length; i >= 0; --i) {
            var go = (GameObject)Instantiate(CoinPackPrefab, Vector3.zero, Quaternion.identity);
            // SetParent comes before SetUp so that CoinPackUI can find this popup with
            // GetComponentInParent.
            go.transform.SetParent(ProductContainer.transform);
            go.transform.localPosition = new Vector3(0, (i - length) * 125);
            go.transform.localScale = new Vector3(1, 1, 1);

            CoinPackUI ui = go.GetComponent<CoinPackUI>();
            coinPackUIS.Add(ui);
            ui.SetUp(packs[i]);
        }
        
    }

    IEnumerator WaitForAuthenticate()
    {
        float timeout = 2.0f;
        // Polls every 0.1 seconds until authenticated or until the timeout counter, reduced by the
        // frame time on each pass, reaches zero.
        while (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated && timeout > 0)
        {
            timeout -= Time.deltaTime;
            yield return new WaitForSeconds(0.1f);
        }

        if (AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            FillButtons();
        }
        else
        {
            GameObject infoObj = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectInfo = infoObj.GetComponent<ConnectionInfo>();
            connectInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            // base.Close skips this class's Close override, so the completion callback is not
            // invoked on this path.
            base.Close();
        }
    }

    private void FillButtonsBonusGems()
    {
        HeaderText.text = LocalizationManager.GetString("coin_shop_bonus_title");
        Vector3 pos = ProductContainer.transform.localPosition;
        // The bonus layout shifts the whole list 50 left and 130 down while BonusText is shown,
        // and uses 100-unit spacing with smaller rows.
        ProductContainer.transform.localPosition = new Vector3(pos.x - 50, pos.y - 130, pos.z);
        BonusText.SetActive(true);

        List<CoinPack> packs = Account.Instance.Shop.GetAvailableCoinPacks();
        var length = packs.Count - 1;
        for (int i = length; i >= 0; --i) {
            GameObject go = (GameObject)Instantiate(CoinPackPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(ProductContainer.transform);
            go.transform.localPosition = new Vector3(0, (i - length) * 100);
            go.transform.localScale = new Vector3(0.9f, 0.8f, 0.9f);

            CoinPackUI ui = go.GetComponent<CoinPackUI>();
            coinPackUIS.Add(ui);
            ui.SetUp(packs[i], true);
        }
    }

    IEnumerator downloadCurrencyInfo()
    {
        yield return new WaitForSeconds(1.5f);
        if (ShopManager.store.HasLoadedCoinInfo())
        {
            FillButtons();
        } else {
            GameObject infoObj = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectInfo = infoObj.GetComponent<ConnectionInfo>();
            connectInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            // Unlike WaitForAuthenticate, this goes through the Close override, which also invokes
            // the completion callback.
            Close();
        }
    } 

    public void PurchaseComplete(CoinPack pack, Vector3 startPos) {
        foreach(CoinPackUI ui in coinPackUIS) {
            ui.enabled = false;
        }

        IsCountingUp = true;

        // play sound
        CBAudioManager.Instance.PlaySound("general_recieving-gems", 0.0f, 0.5f);

        // The callback runs at the start of the animation; DoCollectGems later closes through
        // base.Close so it does not run a second time.
        if (purchaseCompleteCallback != null) {
            purchaseCompleteCallback();
        }

        StartCoroutine(DoCollectGems(pack, startPos));
    }

    IEnumerator DoCollectGems(CoinPack pack, Vector3 startPos) {
        isAnimating = true;

        yield return null;

        Debug.Log(callbackButton.GetComponentInChildren<Text>().text);

        int amount = 0;

        // The trail count grows with pack size: under 26 gems gives 5 trails, under 500 gives 10,
        // and anything larger gives 20.
        if (pack.CoinAmount < 26)
        {
                amount = 5;
        }
        else if (pack.CoinAmount < 500)
        {
            amount = 10;
        }
        else
        {
            amount = 20;
        }

        // Integer share per trail: a 260-gem pack makes 10 trails of 26 gems, and a 10-gem pack
        // makes 5 trails of 2.
        int gemsPerHit = pack.CoinAmount / amount;
        
        GameObject trailPrefab = Resources.Load<GameObject>("effects/GemTrail");
        for (int i = 0; i < amount; ++i) {
            StartCoroutine(DoOneTrail(startPos, trailPrefab, gemsPerHit));
            yield return new WaitForSeconds(0.15f);
        }

        // Each DoOneTrail removes its effect on landing, so an empty list means every trail has
        // arrived.
        while (flyingEffects.Count > 0) {
            yield return null;
        }

        IsCountingUp = false;
        isAnimating = false;
        base.Close();
    }

    IEnumerator DoOneTrail(Vector3 startPos, GameObject trailPrefab, int gemsToAdd) {
        // Both ends are moved 6 units along negative z, keeping the same depth offset from start
        // to end.
        startPos -= Vector3.forward * 6;

        GameObject fx = (GameObject)Instantiate(trailPrefab, startPos, Quaternion.identity);
        fx.transform.SetParent(transform.parent);
        fx.transform.SetAsLastSibling();
        flyingEffects.Add(fx);

        CBAudioManager.Instance.PlaySound("ingame_boss-teleport", 0.02f, 0.5f);

        Vector3 endPos = callbackButton.transform.position - Vector3.forward * 6;
        // The control point is the midpoint pushed by a random offset of up to 2.3 units in x and
        // y, so each trail bends differently.
        Vector3 controlPos = Vector3.Lerp(startPos, endPos, 0.5f) + (Vector3)UnityEngine.Random.insideUnitCircle * 2.3f;

        float t = 0;
        while (t < 1)
        {
            // t rises by 1.6 per second, so a trail flies for about 0.625 seconds.
            t += Time.deltaTime * 1.6f;

            // Ease-in mapping: l is 0 at t = 0 and 1 at t = 1, and its rate of change is zero at
            // the start, so the trail begins slowly and speeds up.
            float l = 1.0f - Mathf.Sin(1.570796f * (1.0f - t));

            // Quadratic Bezier from startPos to endPos bent toward controlPos; at l = 0.5 the
            // point is 0.25 start + 0.5 control + 0.25 end.
            Vector3 pos = ((1.0f - l) * (1.0f - l) * startPos) + (2.0f * l * (1.0f - l) * controlPos) + (l * l * endPos);
            fx.transform.position = pos;
            yield return null;
        }

        flyingEffects.Remove(fx);
        Destroy(fx);

        Animator anim = callbackButton.GetComponentInChildren<Animator>();
        Text text = callbackButton.GetComponentInChildren<Text>();

        // While the stored first-purchase flag still reads false, each landing adds double its
        // share.
        if (!bool.Parse(UserPrefs.GetString("HasBoughtGems", "false")))
        {
            gemsToAdd *= 2;
        }

        

        // The button label must hold a plain integer; each landing adds its share to the shown
        // number and fires the highlight trigger if an Animator exists.
        text.text = ((int.Parse(text.text) + gemsToAdd)) + string.Empty;
        if (anim)
        {
            anim.SetTrigger("Highlighted");
        }
    }

    public void SetPurchaseCompleteCallback(Action callback) {
        purchaseCompleteCallback = callback;
    }

    public void SetButton(GameObject button) {
        callbackButton = button;
        // The first Button under the object, inactive ones included, stays non-interactable until
        // OnAnimationRemove re-enables it.
        callbackButton.GetComponentsInChildren<Button>(true)[0].interactable = false;
    }

	public override void Close() {
		// Ignored while a store purchase is pending or trails are playing; setting isAnimating
		// then turns repeat calls into no-ops.
		if (Account.Instance.Shop.PurchaseInProgress || isAnimating) {
			return;
		}

		isAnimating = true;

		if (purchaseCompleteCallback != null) {
			purchaseCompleteCallback();
		}

		base.Close();
	}
        
    

	public override void OnAnimationRemove ()
	{
        // Undoes SetButton and removes any trails still in flight when the popup is taken down.
        if (callbackButton) {
            callbackButton.GetComponentInChildren<Button>().interactable = true;
        }
        foreach (GameObject fx in flyingEffects)
        {
            UnityEngine.Object.Destroy(fx);
        }
        flyingEffects.Clear();
		

		base.OnAnimationRemove ();
	}
        public void ShowCoinsPanel()
        {
            CoinsPanel.SetActive(true);
        }


}
