/*
 * Reward popup that shows a coin amount and animates it into another button. SetCoins and
 * SetButton must be called before RewardComplete, which plays a sound, runs the purchase callback
 * and starts DoCollectGems. That coroutine launches a series of flying trails. Each trail adds its
 * share to the target button's text on arrival. The coroutine then waits for all trails to land
 * and closes through base.Close. The overridden Close refuses while a purchase or animation is
 * running, and OnAnimationRemove re-enables the target button and destroys any leftover trails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class InviteFriendsUILimitedTnx : UIBasePopupMenu {

    public Text text;
    public GameObject claimButton;
    public bool isAnimating = false;

    private Action purchaseCompleteCallback;
    private int coins;
    private GameObject callbackButton;
    /// <summary>
    /// Trails still in flight; DoCollectGems waits until this list is empty.
    /// </summary>
    private List<GameObject> flyingEffects = new List<GameObject>();

    public void SetCoins(int c)
    {
        coins = c;
        text.text = c.ToString();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void RewardComplete()
    {
        BuyCoinsPopup.IsCountingUp = true;

        CBAudioManager.Instance.PlaySound("general_recieving-gems", 0f, 0.5f);
        if (purchaseCompleteCallback != null)
        {
            purchaseCompleteCallback.Invoke();
        }

        Vector3 pos = claimButton.transform.position;
        StartCoroutine(DoCollectGems(coins, pos));
        
    }

    IEnumerator DoCollectGems(int pack, Vector3 startPos)
    {
        isAnimating = true;
        yield return null;

        // One trail per five coins rounded up, each carrying an equal integer share, e.g. 12 coins
        // give 3 trails of 4.
        int amount = Mathf.CeilToInt(pack / 5f);
        int gemsPerHit = pack / amount;

        GameObject trailPrefab = Resources.Load<GameObject>("effects/GemTrail");
        for (int i = 0; i < amount; i++)
        {
            StartCoroutine(DoOneTrail(startPos, trailPrefab, gemsPerHit));
            yield return new WaitForSeconds(0.15f);
        }

        // Closing waits until every trail has landed.
        while (flyingEffects.Count > 0)
        {
            yield return null;
        }

        BuyCoinsPopup.IsCountingUp = false;
        isAnimating = false;

        // Calls base.Close directly, since the override would refuse while isAnimating is true.
        base.Close();
    }

    IEnumerator DoOneTrail(Vector3 startPos, GameObject trailPrefab, int gemsToAdd)
    {
        // Moves the effect six units along negative z, the same offset applied to the end point.
        startPos -= Vector3.forward*6;
        GameObject fx = (GameObject)Instantiate(trailPrefab, startPos, Quaternion.identity);
        // Parented beside the popup and placed last in order, so the trail draws above it.
        fx.transform.SetParent(transform.parent);
        fx.transform.SetAsLastSibling();
        flyingEffects.Add(fx);


        CBAudioManager.Instance.PlaySound("ingame_boss-teleport", 0.02f, 0.5f);
        Vector3 endPos = callbackButton.transform.position - Vector3.forward*6;
        // The control point sits at the midpoint plus a random offset of up to 2.3 units, so each
        // trail curves differently.
        Vector3 controlPos = Vector3.Lerp(startPos, endPos, 0.5f) + (Vector3)UnityEngine.Random.insideUnitCircle * 2.3f;

        float t = 0;
        while (t < 1)
        {
            // A speed of 1.6 per second makes a flight last about 0.625 seconds.
            t += Time.deltaTime * 1.6f;
            // Ease-in: l is 0 at t 0 and 1 at t 1, rising slowly at first.
            float l = 1 - Mathf.Sin((1-t) * Mathf.PI * 0.5f);
            // Quadratic Bézier through the start, control and end points.
            Vector3 pos = (1 - l) * (1 - l) * startPos + 2 * l * (1 - l) * controlPos + l * l * endPos;
            fx.transform.position = pos;
            yield return null;
        }
        flyingEffects.Remove(fx);
        Destroy(fx);

        Animator anim = callbackButton.GetComponentInChildren<Animator>();
        Text text = callbackButton.GetComponentInChildren<Text>();
        // Expects the button text to be an integer followed by the coin icon character, e.g. "100"
        // plus the icon becomes "104" plus the icon after a trail carrying 4.
        text.text = (int.Parse(text.text.TrimEnd((char)CBIcons.coin)) + gemsToAdd).ToString() + (char)CBIcons.coin;
        if (anim)
        {
            anim.SetTrigger("Highlighted");
        }

        
    }

    public override void Close()
    {
        // Setting isAnimating next also blocks a second Close.
        if (Assets.Account.Account.Instance.Shop.PurchaseInProgress || isAnimating)
        {
            return;
        }

        isAnimating = true;
        if (purchaseCompleteCallback != null)
        {
            purchaseCompleteCallback.Invoke();
        }
        base.Close();
    }

    public override void OnAnimationRemove()
    {
        if (callbackButton)
        {
            // Makes the target button's Button clickable again.
            callbackButton.GetComponentInChildren<Button>().interactable = true;
        }
        foreach (var fxObj in flyingEffects)
        {
            Destroy(fxObj);
        }
        flyingEffects.Clear();

        base.OnAnimationRemove();
    }

    public void SetButton(GameObject button)
    {
        callbackButton = button;
    }
}
