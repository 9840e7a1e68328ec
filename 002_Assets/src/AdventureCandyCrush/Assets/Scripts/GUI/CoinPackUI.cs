/*
 * Drives one row of the gem store. SetUp fills the row's image, amount, price and badges from a
 * CoinPack, and Buy starts a store purchase with a 15-second timeout while the popup's loading
 * screen is shown. On success, the row records the first purchase and hands off to
 * BuyCoinsPopup.PurchaseComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Account;
using Sweet.AdventureFramework.Store;
using UnityEngine;
using UnityEngine.UI;


class CoinPackUI : MonoBehaviour
{
    public int Id;
    public Image gemImage;
    public Text Price;
    public Text Amount;
    public CoinPack CoinPack;
    public Transform TrailFromPosition;

    public GameObject BestPrice;
    public GameObject Popular;
    public GameObject BonusGems;
    public Text BonusText;

    private BuyCoinsPopup parent;

    private UnityEngine.Object loadingCanvas;

    private Coroutine timeoutRoutine;


    void Awake()
    {
        BestPrice.SetActive(false);
        Popular.SetActive(false);
    }

    public void SetUp(CoinPack coinPack, bool bonusGems = false)
    {
        GetGemImage(coinPack);
        Amount.text = "<color=yellow>x</color>" + coinPack.CoinAmount.ToString();
        Price.text = coinPack.Price.ToString();

        // Pads a price that has one decimal digit, so 4.5 becomes "4.50"; a space and the currency
        // code are then appended.
        string[] prices = Price.text.Split('.');
        if (prices.Length > 1)
        {
            if (prices[1].Length == 1)
                Price.text = Price.text + "0";
        }

        Price.text = Price.text + " " + coinPack.Currency;
        
        CoinPack = coinPack;

        CheckForBestPrice();
        CheckForPopular();

        // Found through the hierarchy, so the row must already be parented under the popup when
        // SetUp runs.
        parent = GetComponentInParent<BuyCoinsPopup>();

        if (bonusGems)
        {
            SetUpBonusGems();
        }
    }



    private void GetGemImage(CoinPack coinPack)
    {
        int id;
        // Pack sizes 10, 55, 110, 260 and 510 pick sprites gems_1 to gems_5; any other size uses
        // gems_1.
        switch (coinPack.CoinAmount)
        {
            case 10:
                id = 1;
                break; 
            case 55:
                id = 2;
                break; 
            case 110:
                id = 3;
                break; 
            case 260:
                id = 4;
                break; 
            case 510:
                id = 5;
                break;
            default:
                id = 1;
                break;
        }

        gemImage.sprite = Resources.Load<Sprite>("Sprites/gems_" + id);


    }

    private void SetUpBonusGems()
    {        
        BonusText.text = "+" + CoinPack.CoinAmount.ToString() + "!";
        BonusGems.SetActive(true);
    }

    private void CheckForBestPrice()
    {
        if (CoinPack.CoinAmount == 510)
        {
            BestPrice.SetActive(true);
        }
    }
	
    private void CheckForPopular()
    {
        if (CoinPack.CoinAmount == 110)
        {
            Popular.SetActive(true);
        }
    }

    public void Buy()
    {
        // No new purchase starts while the popup is playing its gem trails or closing.
        if (parent.isAnimating)
        {
            return;
        }

        Account.Instance.Shop.BuyCoins(CoinPack, OnPurchaseDone);
        timeoutRoutine = StartCoroutine(TimeoutPurchase());

        parent.LoadingScreen.SetActive(true);
    }

    private IEnumerator TimeoutPurchase()
    {
        // After 15 seconds without a result, the store is told to time out and the loading screen
        // is hidden.
        yield return new WaitForSeconds(15);

        Account.Instance.Shop.TimeoutPurchase();
        parent.LoadingScreen.SetActive(false);
    }

    private void OnPurchaseDone(ShopResult result)
    {
        if (result == ShopResult.Failed) {
            parent.LoadingScreen.SetActive(false);
            return;
        }

        // On success the timeout is stopped, so it will not later hide the loading screen or time
        // out the store.
        if (timeoutRoutine != null)
            StopCoroutine(timeoutRoutine);

        // Saved before PurchaseComplete runs, so later first-purchase checks see the flag as set.
        UserPrefs.SetString("HasBoughtGems", "true");
        UserPrefs.Save();

        parent.LoadingScreen.SetActive(false);
        parent.PurchaseComplete(CoinPack, TrailFromPosition.transform.position);
    }
}
