/*
 * Shows the failure popup at the end of a level and sells the player a "continue". Show fills the
 * header and description from the fail reason and the unfinished objectives, stores the continue
 * and retry callbacks, and prices the continue from CandyBanditGame.Instance.ContinueCount.
 * Continue either runs the continue callback at once (autoplay or forced), buys the product with
 * coins, shows a connection notice, or opens the coin shop and tries the purchase again once coins
 * arrive. purchaseInProgress blocks repeated taps across these asynchronous paths. A paid continue
 * waits for the coin count-up, runs the continue callback, gives gifts and closes without running
 * retry; any other Close runs retry.
 */
using Assets.Account;
using Assets.WelnoNix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SampleClassLibrary;

public class UIGameFailedPanel : UIBasePopupMenu
{
    public UnityEngine.UI.Text Header;
    public UnityEngine.UI.Text Description;
    public UnityEngine.UI.Text ContinueButtonText;
    public UnityEngine.UI.Text PriceText;

    /// <summary>
    /// Set by Show and run on a paid or forced continue; Continue asserts it is set, so Show must
    /// run before any Continue call.
    /// </summary>
    private Action continueAction;
    /// <summary>
    /// Run by Close when the player gives up; CloseDelayed clears it first so that a paid continue
    /// does not also trigger a retry.
    /// </summary>
    private Action retryAction;
    public GameObject CoinsPanel;
    public UnityEngine.UI.Button ContinueButton;
    private GameObject loadingCanvas;
    /// <summary>
    /// True while a purchase is pending; Continue returns early while it is set. Show, the forced
    /// path, the offline branch, a failed purchase and OnCoinsPurchaseDone reset it.
    /// </summary>
    private bool purchaseInProgress;

    public void Show(FailGameReason failedReason, Action onContinue, Action onRetry, bool soClose = false)
    {
        this.purchaseInProgress = false;

        // Both texts stay hidden while they are rewritten below and are shown again only after the
        // so-close override.
        this.Header.gameObject.SetActive(false);
        this.Description.gameObject.SetActive(false);

        if (UIIngame.Instance.AvatarPanel.Ellie.gameObject.activeInHierarchy)
        {
            UIIngame.Instance.AvatarPanel.EllieAnimator.SetTrigger("Sad");
        }

        switch (failedReason)
        {
            case FailGameReason.OutOfMoves:
                this.Header.text = LocalizationManager.GetString("out_of_moves_header");


                // The loop keeps overwriting, so the last unfinished objective's text is the one
                // shown; if every objective is complete, Description keeps its earlier text.
                foreach (var objective in CandyBanditGame.Instance.GameSuccessObjectives)
                {
                    if (!objective.IsObjectiveComplete())
                    {
                        Description.text = objective.FailedDescription;
                    }
                }

                break;
            case FailGameReason.BanditEscaped:
                this.Header.text = LocalizationManager.GetString("bandit_escaped_header");
                this.Description.text = LocalizationManager.GetString("bandit_escaped_description");

                ContinueButtonText.text = LocalizationManager.GetString("minion_remove");
                break;
            default:
                SweetDebug.Assert(false, "unknown failed reason");
                break;
        }
        // Only out-of-moves failures get the so-close wording. Again the last objective that is
        // unfinished but close wins, and if none is close the description from the switch stays.
        if (soClose && failedReason != FailGameReason.BanditEscaped)
        {
            Header.text = LocalizationManager.GetString("so_close_header");

            foreach (var objective in CandyBanditGame.Instance.GameSuccessObjectives)
            {
                if (!objective.IsObjectiveComplete() && objective.IsCloseToCompleteObjective())
                {
                    Description.text = objective.FailedDescriptionSoClose;
                }
            }
        }

        this.Header.gameObject.SetActive(true);
        this.Description.gameObject.SetActive(true);

        this.continueAction = onContinue;
        this.retryAction = onRetry;

        // The forced path in Continue does not raise ContinueCount (only CloseDelayed does for
        // paid continues), so autoplay raises it here before continuing.
        if (InGameDebug.AutoPlay)
        {
            CandyBanditGame.Instance.ContinueCount += 1;
            this.Continue();
        }

        // The price follows ContinueCount through GetProduct, e.g. a count of 2 shows the cost of
        // ExtraMoveSecond.
        var product = this.GetProduct();
        PriceText.text = product.Cost.ToString();

        this.gameObject.SetActive(true);
    }

    public void Continue()
    {
        this.Continue(false);
    }

    /// <summary>
    /// forceContinue skips the shop and charges nothing, and it also skips the gifts and the
    /// ContinueCount increment that CloseDelayed does.
    /// </summary>
    public void Continue(bool forceContinue)
    {
        if (this.purchaseInProgress)
        {
            return;
        }

        this.purchaseInProgress = true;

        SweetDebug.Assert(this.continueAction != null, "continue action is null");

        // In autoplay or when forced always succeed
        if (InGameDebug.AutoPlay || forceContinue)
        {
            this.continueAction();
            this.gameObject.SetActive(false);
            this.purchaseInProgress = false;
            return;
        }

        // GetProduct is read again for the purchase; it returns the same product as long as
        // ContinueCount does not change in between.
        if (Account.Instance.Shop.CanAfford(this.GetProduct()))
        {
            // Covers the screen while the shop works; OnPurchaseDone destroys it.
            this.loadingCanvas = (GameObject)Instantiate(Resources.Load("LoadingCanvas"));
            Account.Instance.Shop.BuyProduct(this.GetProduct(), this.OnPurchaseDone);
        }
        else
        {
            // Without a network or authentication no coins can be bought, so only the notice is
            // shown and the guard is released so the player can tap again.
            if (Application.internetReachability == NetworkReachability.NotReachable ||
                        !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
            {
                GameObject connectionInfoPrefabInstance = this.OpenPopup("popups/ConnectionInfoCanvas");
                var connectionInfo =  connectionInfoPrefabInstance.GetComponent<ConnectionInfo>();
                connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
                this.purchaseInProgress = false;
            }
            else
            {
                // The guard stays set while the coin shop is open; OnCoinsPurchaseDone releases it
                // or starts the purchase.
                UIIngame.Instance.ShowBuyCoinsPopup(this.CoinsPanel, this.OnCoinsPurchaseDone);
            }
        }


    }

    /// <summary>
    /// Disables the continue button first so it cannot be tapped during the closing animation.
    /// </summary>
    public override void Close()
    {
        this.ContinueButton.interactable = false;
        if (this.retryAction != null)
        {
            this.retryAction();
        }

        base.Close();
    }

    /// <summary>
    /// Every result other than Success is treated as a connection failure. On success the guard
    /// stays set, so taps are still ignored until the panel closes.
    /// </summary>
    private void OnPurchaseDone(ShopResult result)
    {
        if (this.loadingCanvas)
        {
            Destroy(this.loadingCanvas);
        }

        if (result == ShopResult.Success)
        {
            this.StartCoroutine(this.CloseDelayed());
        }
        else
        {
            this.purchaseInProgress = false;

			GameObject connectionInfoPrefabInstance = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            var connectionInfo = connectionInfoPrefabInstance.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
        }
    }

    /// <summary>
    /// Waits until BuyCoinsPopup.IsCountingUp turns false and then another 0.4 s before resuming
    /// play. AddPurchaseGifts reads ContinueCount before it is incremented, e.g. at count 2 the
    /// player pays ExtraMoveSecond, gets a cherry bomb, and the count becomes 3.
    /// </summary>
    private IEnumerator CloseDelayed()
    {
        while (BuyCoinsPopup.IsCountingUp)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.4f);

        this.continueAction();

        this.AddPurchaseGifts();

        CandyBanditGame.Instance.ContinueCount += 1;

        //animate front ellie 
        if (UIIngame.Instance.AvatarPanel.Ellie.gameObject.activeInHierarchy)
        {
            UIIngame.Instance.AvatarPanel.EllieAnimator.SetTrigger("Idle");
        }
        // Close would otherwise run the retry callback after a successful continue.
        this.retryAction = null;
        this.Close();
    }

    /// <summary>
    /// Runs after the coin shop popup finishes. If the player can now pay, it buys right away
    /// without a loading canvas; otherwise the panel simply waits for another tap.
    /// </summary>
    private void OnCoinsPurchaseDone()
    {
        this.purchaseInProgress = false;
        if (Account.Instance.Shop.CanAfford(this.GetProduct()))
        {
            this.purchaseInProgress = true;
            Account.Instance.Shop.BuyProduct(this.GetProduct(), this.OnPurchaseDone);
        }
    }


    /// <summary>
    /// Continues 1, 2 and 3 map to their own products; any other count, including 4 and above, uses
    /// ExtraMoveFourth.
    /// </summary>
    private IProduct GetProduct()
    {
        switch (CandyBanditGame.Instance.ContinueCount)
        {
            case 1:
                return CandyBanditProducts.ExtraMoveFirst;
            case 2:
                return CandyBanditProducts.ExtraMoveSecond;
            case 3:
                return CandyBanditProducts.ExtraMoveThird;
            default:
                return CandyBanditProducts.ExtraMoveFourth;
        }
    }

    /// <summary>
    /// Count 1 gives nothing, count 2 adds a cherry bomb, and every other count adds a cherry bomb
    /// plus one Tap boost.
    /// </summary>
    private void AddPurchaseGifts()
    {
        switch (CandyBanditGame.Instance.ContinueCount)
        {
            case 1:
                break;
            case 2:
                Match3Grid.Instance.StartCoroutine(this.AddCherryBomb());
                break;
            default:
                Match3Grid.Instance.StartCoroutine(this.AddCherryBomb());
                Account.Instance.User.AddBoost(IngameBoosts.Tap.Id(), BoosterUpdateCallback, 1);
                break;
                
        }
    }

    /// <summary>
    /// The success flag is ignored; the boost UI is refreshed and highlighted either way.
    /// </summary>
    private void BoosterUpdateCallback(bool succsess)
    {
        UIIngame.Instance.UIBoosts.UpdateAllBoostAmount();
        UIIngame.Instance.UIBoosts.SparkleTapBooster();
    }
    
    /// <summary>
    /// Pauses the grid for 0.55 s, then turns a random ordinary tile into an "Exploding" object of
    /// the same colour. Random.Range with ints excludes the upper bound, so the index stays inside
    /// the list; if no ordinary object exists, ElementAt(0) on the empty list throws.
    /// </summary>
    private IEnumerator AddCherryBomb()
    {
        var grid = Match3Grid.Instance;
        grid.PauseGame();
        
        yield return new WaitForSeconds(0.55f);
        grid.UnPauseGame();

        var objects = grid.objectContainer.GetComponentsInChildren<M3BaseObject>().ToList();
        var normalObjects =
            objects.Where(o => o.SpecialObject == SpecialObjectType.NONE).Select(o => o.currentTile).ToList();
        var tile = normalObjects.ElementAt(UnityEngine.Random.Range(0, normalObjects.Count));

        var exploding = CandyBanditGame.Instance.GetGenerator().GetObject("Exploding");

        // Vector3.back * 7 places the star burst in front of the tile along the z axis.
        var firstTeleport =
            Instantiate(Resources.Load<GameObject>("effects/StarBurst"),
                tile.transform.position + Vector3.back * 7f, Quaternion.identity);

        // The colour is copied before the old object is finished, so the spawned bomb matches what
        // it replaces.
        exploding.color = tile.currentObject.color;

        tile.currentObject.DestructionFinished();

        grid.AssignTile(tile, exploding, AssignAction.SPAWN, 0.5f);
    }
}
