/*
 * Shows a reward count read from user prefs, asks the shop to grant it, and on success animates
 * gem trails from the claim button to a target button. The flow is Show, which stores the callback
 * and loads the count; then RewardGems, RewardComplete, DoCollectGems and one DoOneTrail per
 * trail. SetButton supplies the target that the trails fly to and whose text they increase, so it
 * is needed before a reward completes. The flyingEffects list tracks live trails, isAnimating
 * holds off Close, and BuyCoinsPopup.IsCountingUp stays true from success until the last trail
 * lands.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Assets.Account;
using ES2Types;

public class NewFriendsUI : UIBasePopupMenu
{
    public Text text;

    private System.Action purchaseCompleteCallback;
    public GameObject claimButton;
    private int coins;

    private List<GameObject> flyingEffects = new List<GameObject>();

    public bool isAnimating = false;
    private GameObject callbackButton;

    public void SetCoins()
    {
        coins = UserPrefs.GetInt("NewFriends");
        text.text = coins.ToString();
    }

    public void Show(Action callback)
    {
        this.purchaseCompleteCallback = callback;
        SetCoins();
    }

    public void RewardGems()
    {
        Account.Instance.Shop.GetReward(coins, RewardComplete);
    }

    /// <summary>
    /// Any result other than Failed counts as success here.
    /// </summary>
    public void RewardComplete(ShopResult result)
    {
        if (result == ShopResult.Failed)
        {
            GameObject connectionMenu = (GameObject)GameObject.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectionInfo = connectionMenu.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected);
            return;
        }

        Account.Instance.User.NoNewFriends();
        // Set before the callback runs so code it triggers sees the count-up as in progress;
        // DoCollectGems clears it once every trail is gone.
        BuyCoinsPopup.IsCountingUp = true;
        CBAudioManager.Instance.PlaySound("general_recieving-gems");

        if (this.purchaseCompleteCallback != null)
        {
            this.purchaseCompleteCallback();
        }
        Vector3 claimPosition = claimButton.transform.position;
        StartCoroutine(DoCollectGems(coins, claimPosition));
    }

    IEnumerator DoCollectGems(int pack, Vector3 startPos)
    {
        isAnimating = true;
        yield return null;

        // Splits the pack into trails of about five each, e.g. pack 12 gives ceil(2.4) = 3 trails
        // of 12 / 3 = 4 gems.
        int amount = Mathf.CeilToInt(((float)(pack) / (float)5));
        int gemsPerHit = pack / amount;
        var trailPrefab = Resources.Load<GameObject>("effects/GemTrail");

        for (int i = 0; i < amount; i++)
        {
            StartCoroutine(DoOneTrail(startPos, trailPrefab, gemsPerHit));
            yield return new WaitForSeconds(0.15f);
        }

        // Each trail removes itself from flyingEffects on arrival, so this waits for the last one
        // before closing.
        while (flyingEffects.Count > 0)
        {
            yield return null;
        }

        BuyCoinsPopup.IsCountingUp = false; ;
        isAnimating = false;
        base.Close();
    }

    private IEnumerator DoOneTrail(Vector3 startPos, GameObject trailPrefab, int gemsToAdd)
    {
        startPos -= Vector3.forward * 6;
        var fx = (GameObject)GameObject.Instantiate(trailPrefab, startPos, Quaternion.identity);
        fx.transform.SetParent(transform.parent);
        fx.transform.SetAsLastSibling();
        flyingEffects.Add(fx);
        CBAudioManager.Instance.PlaySound("ingame_boss-teleport", 0.02f, 0.5f);

        Vector3 endPos = callbackButton.transform.position - Vector3.forward * 6;
        // A random offset of up to 2.3 units from the midpoint bends each trail differently.
        Vector3 controlPos = Vector3.Lerp(startPos, endPos, 0.5f) + (Vector3)UnityEngine.Random.insideUnitCircle * 2.3f;
        float t = 0;
        while (t < 1)
        {
            // Advancing at 1.6 per second makes a flight last about 0.625 s.
            t += Time.deltaTime * 1.6f;
            // Eases t so that l runs from 0 at the start to 1 at the end, slow at first and faster
            // near the target.
            float l = 1f - Mathf.Sin((Mathf.PI / 2) * (1 - t));

            // Quadratic Bezier through startPos, controlPos and endPos, evaluated at the eased l.
            Vector3 pos = ((float)Math.Pow(1 - l, 2) * startPos) + (2 * l * (1 - l) * controlPos) + ((float)Math.Pow(l, 2) * endPos);
            fx.transform.position = pos;
            yield return null;
        }

        flyingEffects.Remove(fx);
        Destroy(fx);

        var anim = callbackButton.GetComponentInChildren<Animator>();
        var text = callbackButton.GetComponentInChildren<Text>();
        // Parses the target's current text as an integer and adds this trail's share, so the count
        // rises trail by trail.
        text.text = (int.Parse(text.text) + gemsToAdd) + "";
        if (anim)
        {
            anim.SetTrigger("Highlighted");
        }
    }



    /// <summary>
    /// Does nothing while a shop purchase is pending or gems are flying; setting isAnimating makes
    /// later calls return early too.
    /// </summary>
    public override void Close()
    {
        if (Account.Instance.Shop.PurchaseInProgress)
            return;

        if (isAnimating)
            return;

        isAnimating = true;
        if (this.purchaseCompleteCallback != null)
        {
            this.purchaseCompleteCallback();
        }
        base.Close();
    }

    /// <summary>
    /// Re-enables the target button and destroys any trails still in flight before the base removal
    /// runs.
    /// </summary>
    public override void OnAnimationRemove()
    {
        if (callbackButton)
        {
            callbackButton.GetComponentInChildren<Button>().interactable = true;
        }
        foreach (var item in flyingEffects)
        {
            Destroy(item);
        }
        flyingEffects.Clear();
        base.OnAnimationRemove();
    }

    public void SetButton(GameObject button)
    {
        callbackButton = button;
    }
}
