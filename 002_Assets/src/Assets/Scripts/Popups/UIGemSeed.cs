/*
 * A popup that grants free gems. RewardGems asks the shop for a reward. RewardComplete either
 * shows a connection notice and closes, or records the seed, runs the completion callback and
 * flies gem trails from the claim button to the button passed to SetButton, raising that button's
 * displayed number as each trail lands. SetButton must be called before a reward succeeds, because
 * the trails read callbackButton. Close is refused while a shop purchase, this reward, the
 * animation or a coin count-up is running.
 */
using Assets.Account;
using Assets.WelnoNix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGemSeed : UIBasePopupMenu
{
    /// <summary>
    /// Set whenever the popup is shown, rewarded or closed; nothing in this class clears it.
    /// </summary>
    public static bool HideUntilNextSession = false;

    public Text text;
    public GameObject claimButton;
    /// <summary>
    /// The number animated in DoCollectGems; the shop request in RewardGems always asks for 25
    /// whatever this holds.
    /// </summary>
    private int coins = 25;
    private System.Action purchaseCompleteCallback;
    public bool isAnimating = false;
    private bool buying = false;
    private GameObject callbackButton;
    private List<GameObject> flyingEffects = new List<GameObject>();

    public void SetCoins(int c)
    {
        this.coins = c;
        this.text.text = c.ToString();
    }

    public void Show(System.Action callback)
    {
        HideUntilNextSession = true;
        this.purchaseCompleteCallback = callback;
    }

    public void RewardGems()
    {
        this.buying = true;
        // buying blocks Close until RewardComplete clears it.
        Account.Instance.Shop.GetReward(25, RewardComplete);
    }

    public void RewardComplete(ShopResult result)
    {
        HideUntilNextSession = true;

        if (result == ShopResult.Failed)
        {
            GameObject connectionInfoPrefabInstance = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            var connectionInfo = connectionInfoPrefabInstance.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            buying = false;
            base.Close();
        }
        else
        {
            Account.Instance.User.HaveGottenSeed(1);
            buying = false;
            // Holds other count-up waiters, such as the failure panel's CloseDelayed, until all
            // trails have landed.
            BuyCoinsPopup.IsCountingUp = true;
            CBAudioManager.Instance.PlaySound("general_recieving-gems", 0f, 0.5f);
            if (purchaseCompleteCallback != null)
            {
                this.purchaseCompleteCallback();
            }

            Vector3 startPos = this.claimButton.transform.position;
            StartCoroutine(DoCollectGems(coins, startPos));
        }
    }

    /// <summary>
    /// Splits the pack into ceil(pack / 5) trails of pack / amount gems each, using integer
    /// division. 25 gives 5 trails of 5; 23 gives 5 trails of 4, adding 20 to the label; 0 gives 0
    /// trails and the division throws.
    /// </summary>
    IEnumerator DoCollectGems(int pack, Vector3 startPos)
    {
        this.isAnimating = true;
        yield return null;

        int amount = Mathf.CeilToInt(pack / 5f);
        int gemsPerHit = pack / amount;

        GameObject trailPrefab = Resources.Load<GameObject>("effects/GemTrail");

        for (int i = 0; i < amount; i++)
        {
            StartCoroutine(DoOneTrail(startPos, trailPrefab, gemsPerHit));
            yield return new WaitForSeconds(0.15f);
        }

        // Each DoOneTrail removes its effect when it lands, so this waits for the last trail
        // before closing.
        while (flyingEffects.Count > 0)
        {
            yield return null;
        }

        BuyCoinsPopup.IsCountingUp = false;

        this.isAnimating = false;
        // base.Close is called directly, so the completion callback is not run a second time by
        // this class's Close.
        base.Close();
    }

    private IEnumerator DoOneTrail(Vector3 startPos, GameObject trailPrefab, int gemsToAdd)
    {
        // Moves the start point 6 units toward negative z, so the trail draws in front of the UI.
        startPos -= Vector3.forward * 6;
        GameObject fx = (GameObject)GameObject.Instantiate(trailPrefab, startPos, Quaternion.identity);
        fx.transform.SetParent(this.transform.parent);
        fx.transform.SetAsLastSibling();
        flyingEffects.Add(fx);
        CBAudioManager.Instance.PlaySound("ingame_boss-teleport", 0.02f, 0.5f);

        Vector3 endPos = callbackButton.transform.position - Vector3.forward * 6;
        // The control point of a quadratic Bezier curve is the midpoint shifted by up to 2.3 units
        // in x and y, so each trail takes its own arc.
        Vector3 controlPos = Vector3.Lerp(startPos, endPos, 0.5f) + (Vector3)Random.insideUnitCircle * 2.3f;
        float t = 0f;
        while (t < 1f)
        {
            // At 1.6 per second a trail takes about 0.625 s; the easing 1 - sin((1 - t)·π/2)
            // starts slowly and speeds up toward the end.
            t += Time.deltaTime * 1.6f;
            float x = 1f - Mathf.Sin((1f - t) * Mathf.PI / 2f);
            Vector3 pos = (1 - x) * (1 - x) * startPos + 2f * x * (1 - x) * controlPos + x * x * endPos;
            fx.transform.position = pos;
            yield return null;
        }

        flyingEffects.Remove(fx);
        Destroy(fx);
        var anim = callbackButton.GetComponentInChildren<Animator>();
        var text = callbackButton.GetComponentInChildren<Text>();

        // The button label must hold a plain integer, or int.Parse throws.
        text.text = ((int.Parse(text.text) + gemsToAdd) + "");


        if (anim)
        {
            anim.SetTrigger("Highlighted");
        }
    }

    public override void Close()
    {
        HideUntilNextSession = true;
        if (Account.Instance.Shop.PurchaseInProgress || (isAnimating || buying || BuyCoinsPopup.IsCountingUp))
        {
            return;
        }
        // Blocks further Close calls while the closing animation runs.
        isAnimating = true;


        if (this.purchaseCompleteCallback != null)
        {
            this.purchaseCompleteCallback();
        }

        base.Close();
    }

    /// <summary>
    /// Enables the target button's Button again and destroys any trails still flying before the
    /// base removal runs.
    /// </summary>
    public override void OnAnimationRemove()
    {
        if (callbackButton)
        {
            callbackButton.GetComponentInChildren<Button>().interactable = true;
        }

        foreach (var effect in this.flyingEffects)
        {
            Destroy(effect);
        }
        this.flyingEffects.Clear();

        base.OnAnimationRemove();
    }

    public void SetButton(GameObject button)
    {
        this.callbackButton = button;
    }
}
