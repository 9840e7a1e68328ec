/*
 * Runs the hidden-treasure chest popup. Open looks up the level's Treasure and shows its price.
 * Buy either pays at once or sends the player to the coin shop, and the popup resumes later
 * through OnCoinsPurchaseDone and UnHide. FinishBuy deducts coins and starts DoBuyAnimation, which
 * rolls the random rewards, reveals each one through DoOneItem and a TreasureItemContainer slot,
 * and stores them in toClaim. ClaimAll then grants the stored rewards through Claim and closes.
 * The flags isBuying, isAnimating and isClosing keep purchase, reveal and closing from
 * overlapping, and CBPopupStack is pushed on each show and popped on each hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Account;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class HiddenTreasurePopup : MonoBehaviour
{
    /// <summary>
    /// Treasure for the level passed to Open. DoBuyAnimation reads its counts and booster pools, so
    /// Open must run before any purchase.
    /// </summary>
    private Treasure currentTreasure;
    public Text CostText;
    public Animator ChestAnimator;
    public GameObject ItemContainerPrefab;
    public GameObject ClaimButton;
    public GameObject BuyButton;
    public GameObject CloseButton;
    public Camera ChestCamera;
    public GameObject InfoText;
    /// <summary>
    /// Reward slots, filled in order through curSlot. The free-slot math in DoBuyAnimation is 5
    /// minus the slots already used, so the code relies on there being five.
    /// </summary>
    public TreasureItemContainer[] Slots;
    /// <summary>
    /// Rewards rolled by the last DoBuyAnimation, keyed by item and holding its amount. It stays
    /// null until that coroutine finishes, and ClaimAll reads it.
    /// </summary>
    private Dictionary<TreasureItem, int> toClaim;
    /// <summary>
    /// Price that is shown and used for the affordability checks; equals Treasure.Cost.
    /// </summary>
    private int fakeCost;
    /// <summary>
    /// Coins actually taken, which is Cost minus Gems. With Cost 100 and Gems 20, the player needs
    /// 100 coins but loses 80.
    /// </summary>
    private int actualCost;
    /// <summary>
    /// Coin shop popup returned by WorldMapUI when the chest is unaffordable. Update watches it to
    /// clear isHiding.
    /// </summary>
    private GameObject buyCoinsPopup;
    /// <summary>
    /// Set while this popup is hidden behind the coin shop. Update clears it once that shop is gone
    /// or inactive, and UnHide clears it too.
    /// </summary>
    private bool isHiding;
    /// <summary>
    /// Suffix 1, 2 or 3 for the sound names built in DoBuyAnimation and DoOneItem. WrapSoundIndex
    /// cycles it.
    /// </summary>
    int soundIndex = 1;
    /// <summary>
    /// Guards FinishBuy against a second charge and blocks Close. FinishBuy sets it and
    /// DoBuyAnimation clears it near its end.
    /// </summary>
    private bool isBuying;
    public bool isClosing;
    public bool isAnimating;

    void Update()
    {
        // Unity's overloaded bool treats a destroyed object as false, so a destroyed or an
        // inactive coin shop both end the hidden state.
        if (!buyCoinsPopup || !buyCoinsPopup.activeSelf)
        {
            if (isHiding)
            {
                isHiding = false;
            }
        }
    }
    /// <summary>
    /// Shows the popup for a level: it registers on the popup stack, hides every slot frame, and
    /// fills in the cost fields from that level's Treasure.
    /// </summary>
    public void Open(int levelNumber)
    {
        // Hide and DoClose pop this entry again.
        CBPopupStack.Instance.Push(gameObject);
        CBAudioManager.Instance.PlaySound("special_treasure-chest", 0f, 0.5f);
        gameObject.SetActive(true);
        // Slot frames start hidden and are enabled one by one as DoBuyAnimation reveals the
        // rewards.
        foreach (var slot in Slots)
        {
            slot.transform.parent.gameObject.SetActive(false);
        }
        
        currentTreasure = HiddenTreasureManager.GetTreasureForLevel(levelNumber);
        // The gem share of the price is not charged. FinishBuy deducts only this difference and
        // passes the rest to CoinsPanel.
        actualCost = currentTreasure.Cost - currentTreasure.Gems;
        fakeCost = currentTreasure.Cost;
        CostText.text = fakeCost.ToString();

    }

    /// <summary>
    /// Handler for the buy button. It checks the full shown price rather than actualCost, so the
    /// player needs fakeCost coins even though fewer are taken.
    /// </summary>
    public void Buy()
    {
        if (ShopManager.Instance.CheckIfCanAfford(fakeCost))
        {
            FinishBuy();
        }
        else
        {
            // OnCoinsPurchaseDone is handed to the shop as a callback and brings this popup back
            // through UnHide.
            buyCoinsPopup = WorldMapUI.Instance.ShowBuyCoinsPopup(OnCoinsPurchaseDone);
            // Plays the close animation and pops the stack, but keeps the object and
            // currentTreasure alive so the purchase can go on later.
            Hide();
        }
    }
    void Hide()
    {
        isHiding = true;
        GetComponent<Animator>().SetTrigger("Close");
        CBPopupStack.Instance.Pop();

    }
    /// <summary>
    /// Charges the coins and starts the reveal. Both Buy and UnHide can reach it, so isBuying makes
    /// any further call do nothing until the animation resets it.
    /// </summary>
    void FinishBuy()
    {
        if(isBuying)
            return;
        isBuying = true;
        // Coins are read and written directly in UserPrefs, with 0 used when no value is stored.
        UserPrefs.SetInt("Coins", UserPrefs.GetInt("Coins", 0) - actualCost);
        LateUploadManager.LogEvent(LateUploadEventType.USE_COINS, string.Empty + actualCost,
            string.Empty);
        // Passes the gem share (fakeCost - actualCost, which equals Gems) to CoinsPanel. Claiming
        // the Gems reward later sets it back to 0.
        CoinsPanel.FakeSpentCoins = fakeCost - actualCost;
        StartCoroutine(DoBuyAnimation());
    }
    void OnCoinsPurchaseDone()
    {
        StartCoroutine(UnHide());
    }

    /// <summary>
    /// Brings the popup back after the coin shop. It waits one frame, then waits while
    /// BuyCoinsPopup is still counting up, then replays Show and re-pushes itself on the stack.
    /// After 0.87 s it retries the purchase only if fakeCost is now affordable; otherwise the popup
    /// stays open for the player to press Buy again.
    /// </summary>
    IEnumerator UnHide()
    {
        yield return null;
        while (BuyCoinsPopup.IsCountingUp)
        {
            yield return null;
        }
        GetComponent<Animator>().SetTrigger("Show");
        CBPopupStack.Instance.Push(gameObject);
        isHiding = false;
        yield return new WaitForSeconds(.87f);
        if (ShopManager.Instance.CheckIfCanAfford(fakeCost))
        {
            FinishBuy();
        }
    }

    /// <summary>
    /// Shrinks InfoText toward zero. t grows by 1.5 per second, so the loop ends after about 0.67
    /// s. Each step lerps from the current scale, so the shrink speeds up and reaches zero exactly
    /// when t hits 1.
    /// </summary>
    IEnumerator HideDescriptionText()
    {
        var t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime * 1.5f;
            InfoText.transform.localScale = Vector3.Lerp(InfoText.transform.localScale, Vector3.zero, t);
            yield return null;
        }
        InfoText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Cycles soundIndex through 1, 2, 3, 1 so that consecutive reveals use different sound
    /// variants.
    /// </summary>
    void WrapSoundIndex()
    {
        soundIndex ++;
        if (soundIndex > 3)
        {
            soundIndex = 1;
        }
    }
    /// <summary>
    /// Plays the chest opening, then reveals rewards in a fixed order: gems, unlimited life,
    /// in-game boosters, pre-game boosters, ingredients. Each reveal enables the next slot frame,
    /// waits for DoOneItem, and then shows the item in that slot. Only after all of them are
    /// toClaim set and the flags released, so ClaimAll and Close stay blocked until the sequence
    /// ends.
    /// </summary>
    IEnumerator DoBuyAnimation()
    {
        isAnimating = true;
        CBAudioManager.Instance.PlaySound("bakery_ingrediense-to-bowl", 0f, 0.5f);
        ChestAnimator.SetTrigger("Open");
        StartCoroutine(HideDescriptionText());
        ButtonHelper.RemoveButton(CloseButton);
        yield return new WaitForSeconds(.4f);
        CBAudioManager.Instance.PlaySound("ingame_cherry-loading", 0f, 0.5f);
        yield return new WaitForSeconds(.6f);
        CBAudioManager.Instance.PlaySound("ingame_candy-unlocked", 0f, 0.5f);
        ButtonHelper.RemoveButton(BuyButton);
        yield return new WaitForSeconds(1f);
        CBAudioManager.Instance.PlaySound("booster_5newmoves", 0f, 0.5f);
        yield return new WaitForSeconds(1f);
        CBAudioManager.Instance.PlaySound("ingame_bridge-into-place", 0f, 0.5f);
        yield return new WaitForSeconds(0.6f);
        // Index of the next free entry in Slots, advanced once per distinct reward shown.
        var curSlot = 0;
        Dictionary<TreasureItem, int> unlocks = new Dictionary<TreasureItem, int>();
        if (currentTreasure.Gems > 0)
        {
            unlocks.Add(TreasureItem.Gems, currentTreasure.Gems);
            var gems = LocalizationManager.GetString("gems");
            var text =  currentTreasure.Gems + " " + gems;
            Slots[curSlot].transform.parent.gameObject.SetActive(true);
            CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0f, 0.5f);
            // Waits for the whole floating reveal before the slot shows the same item with an
            // x-count.
            yield return StartCoroutine(DoOneItem(TreasureItem.Gems, text));
            Slots[curSlot].Show(TreasureItem.Gems, "x" + currentTreasure.Gems);
            CBAudioManager.Instance.PlaySound("ingame_star-added_" + soundIndex, 0f, 0.5f);
            WrapSoundIndex();
            curSlot++;
            yield return new WaitForSeconds(0.5f);
        }
        if (currentTreasure.UnlimitedLifeSeconds > 0)
        {
            unlocks.Add(TreasureItem.UnlimitedLife, currentTreasure.UnlimitedLifeSeconds);
            var text = LocalizationManager.GetString("unlimited_life_time");
            Slots[curSlot].transform.parent.gameObject.SetActive(true);
            CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0f, 0.5f);
            yield return StartCoroutine(DoOneItem(TreasureItem.UnlimitedLife, text));
            // Seconds are shown as whole hours: 7200 displays as x2, and anything under 3600
            // displays as x0.
            Slots[curSlot].Show(TreasureItem.UnlimitedLife, "x" + currentTreasure.UnlimitedLifeSeconds / 3600);
            CBAudioManager.Instance.PlaySound("ingame_star-added_" + soundIndex, 0f, 0.5f);
            WrapSoundIndex();
            curSlot++;
            yield return new WaitForSeconds(0.5f);
        }
        if (currentTreasure.RandomInGameBoosters > 0)
        {
            // Keeps one slot each for pre-game boosters and ingredients when those groups follow.
            // Example: after gems and life (curSlot 2), with both later groups present,
            // slotsAvailable is 1, so every in-game booster lands in a single slot.
            var slotsAvailable = 5 - curSlot;
            if (currentTreasure.RandomPreGameBoosters > 0)
            {
                slotsAvailable--;
            }
            if (currentTreasure.RandomIngredients > 0)
            {
                slotsAvailable--;
            }
            List<IngameBoosts> boosters = new List<IngameBoosts>();
            // The pool holds one random draw per free slot. It can contain repeats and never has
            // more distinct types than free slots, which keeps the foreach below inside Slots.
            for (int i = 0; i < slotsAvailable; i++)
            {
                 boosters.Add(currentTreasure.AvailableRandomInGameBoosters[UnityEngine.Random.Range(0, currentTreasure.AvailableRandomInGameBoosters.Count)]);
            }
            var remaining = currentTreasure.RandomInGameBoosters;
            Dictionary<IngameBoosts, int> boostersRewarded = new Dictionary<IngameBoosts, int>();
            // Each of the RandomInGameBoosters units goes to a random pool entry, and
            // boostersRewarded counts them per type. A type that appears twice in the pool is
            // simply twice as likely.
            while (remaining > 0)
            {
                var boost = boosters[UnityEngine.Random.Range(0, boosters.Count)];
                if (boostersRewarded.ContainsKey(boost))
                {
                    boostersRewarded[boost]++;
                }
                else
                {
                    boostersRewarded.Add(boost, 1);
                }
                remaining--;
            }
            foreach (var boosterReward in boostersRewarded)
            {
                TreasureItem item;
                string text;
                switch (boosterReward.Key)
                {
                    case IngameBoosts.Tap:
                        item = TreasureItem.Hammer;
                        text = "booster_tap_name";
                        break;
                    case IngameBoosts.ExtraMoves:
                        item = TreasureItem.ExtraMoves;
                        text = "booster_5moves_name";
                        break;
                    case IngameBoosts.Swap:
                        item = TreasureItem.Swap;
                        text = "booster_swap_name";
                        break;
                    case IngameBoosts.Cross:
                        item = TreasureItem.Cross;
                        text = "booster_cross_name";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Counts above one use the localization key with a _plural suffix.
                if (boosterReward.Value > 1)
                {
                    text = text + "_plural";
                }
                // The caption becomes the count plus the localized name, for example 3 followed by
                // the plural booster name.
                text = boosterReward.Value + " " + LocalizationManager.GetString(text);
                Slots[curSlot].transform.parent.gameObject.SetActive(true);
                unlocks.Add(item, boosterReward.Value);
                CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0f, 0.5f);
                yield return StartCoroutine(DoOneItem(item, text));
                Slots[curSlot].Show(item, "x" + boosterReward.Value);
                CBAudioManager.Instance.PlaySound("ingame_star-added_" + soundIndex, 0f, 0.5f);
                WrapSoundIndex();
                yield return new WaitForSeconds(0.5f);
                curSlot++;
            }
        }
        if (currentTreasure.RandomPreGameBoosters > 0)
        {
            // Uses the same slot budgeting as the in-game boosters, but reserves a slot only for
            // ingredients.
            var slotsAvailable = 5 - curSlot;
            if (currentTreasure.RandomIngredients > 0)
            {
                slotsAvailable--;
            }
            List<IngameBoosts> boosters = new List<IngameBoosts>();
            for (int i = 0; i < slotsAvailable; i++)
            {
                boosters.Add(currentTreasure.AvailableRandomPreGameBoosters[UnityEngine.Random.Range(0, currentTreasure.AvailableRandomPreGameBoosters.Count)]);
            }
            var remaining = currentTreasure.RandomPreGameBoosters;
            Dictionary<IngameBoosts, int> boostersRewarded = new Dictionary<IngameBoosts, int>();
            while (remaining > 0)
            {
                var boost = boosters[UnityEngine.Random.Range(0, boosters.Count)];
                if (boostersRewarded.ContainsKey(boost))
                {
                    boostersRewarded[boost]++;
                }
                else
                {
                    boostersRewarded.Add(boost, 1);
                }
                remaining--;
            }
            foreach (var boosterReward in boostersRewarded)
            {
                TreasureItem item;
                string text;
                switch (boosterReward.Key)
                {
                    case IngameBoosts.CherryBomb:
                        item = TreasureItem.CherryBomb;
                        text = "booster_cherryBomb_name";
                        break;
                    case IngameBoosts.ColorBomb:
                        item = TreasureItem.ColorBomb;
                        text = "booster_colorBomb_name";
                        break;
                    case IngameBoosts.TwoExtraMoves:
                        item = TreasureItem.TwoExtraMoves;
                        text = "booster_2moves_name";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (boosterReward.Value > 1)
                {
                    text = text + "_plural";
                }
                text = boosterReward.Value + " " + LocalizationManager.GetString(text);
                unlocks.Add(item, boosterReward.Value);
                Slots[curSlot].transform.parent.gameObject.SetActive(true);
                CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0f, 0.5f);
                yield return StartCoroutine(DoOneItem(item, text));
                Slots[curSlot].Show(item,"x" + boosterReward.Value);
                CBAudioManager.Instance.PlaySound("ingame_star-added_" + soundIndex, 0f, 0.5f);
                WrapSoundIndex();
                yield return new WaitForSeconds(0.5f);
                curSlot++;
            }
        }
        if (currentTreasure.RandomIngredients > 0)
        {
            // Ingredients fill every remaining slot. The pool gets one random ingredient per free
            // slot, and exactly that many units are handed out, so RandomIngredients only decides
            // whether this group appears.
            var remaining = 5 - curSlot;
            List<Ingredient> ingredients = new List<Ingredient>();
            var allIngredients = Enum.GetValues(typeof (Ingredient)) as Ingredient[];
            for (int i = 0; i < remaining; i++)
            {
                ingredients.Add(allIngredients[UnityEngine.Random.Range(1, allIngredients.Length)]); // [0] is Ingredient.None
            }
            Dictionary<Ingredient, int> ingredientsRewarded = new Dictionary<Ingredient, int>();
            while (remaining > 0)
            {
                var ingredient = ingredients[UnityEngine.Random.Range(0, ingredients.Count)];
                if (ingredientsRewarded.ContainsKey(ingredient))
                {
                    ingredientsRewarded[ingredient]++;
                }
                else
                {
                    ingredientsRewarded.Add(ingredient, 1);
                }
                remaining--;
            }
            // Ingredient types outside these three throw, as with the booster switches above.
            foreach (var ingredientRewarded in ingredientsRewarded)
            {
                TreasureItem item;
                string text;
                switch (ingredientRewarded.Key)
                {
                    case Ingredient.ChocolateBar:
                        item = TreasureItem.Chocolate;
                        text = "ingredient_chocolate_name";
                        break;
                    case Ingredient.Cherry:
                        item = TreasureItem.CandyJar;
                        text = "ingredient_cherry_name";
                        break;
                    case Ingredient.SugarBowl:
                        item = TreasureItem.SugarBowl;
                        text = "ingredient_sugarbowl_name";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (ingredientRewarded.Value > 1)
                {
                    text = text + "_plural";
                }
                text = ingredientRewarded.Value + " " + LocalizationManager.GetString(text);
                unlocks.Add(item, ingredientRewarded.Value);
                Slots[curSlot].transform.parent.gameObject.SetActive(true);
                CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0f, 0.5f);
                yield return StartCoroutine(DoOneItem(item, text));
                Slots[curSlot].Show(item, "x" + ingredientRewarded.Value);
                CBAudioManager.Instance.PlaySound("ingame_star-added_" + soundIndex, 0f, 0.5f);
                WrapSoundIndex();
                yield return new WaitForSeconds(0.5f);
                curSlot++;
            }
        }
        // The claim button appears and Close is unblocked before the closing sounds play, so the
        // player can claim while those sounds are still running.
        AllItemsCollected();
        toClaim = unlocks;
        isAnimating = false;
        isBuying = false;
        yield return new WaitForSeconds(0.3f);
        CBAudioManager.Instance.PlaySound("ingame_moves-flyingout_1", 0f, 0.5f);
        yield return new WaitForSeconds(0.25f);
        CBAudioManager.Instance.PlaySound("ingame_moves-flyingout_2", 0f, 0.5f);
        yield return new WaitForSeconds(0.25f);
        CBAudioManager.Instance.PlaySound("ingame_moves-flyingout_3", 0f, 0.5f);
        yield return new WaitForSeconds(0.25f);
        CBAudioManager.Instance.PlaySound("ingame_shuffle", 0f, 0.5f);
        yield return new WaitForSeconds(0.05f);
        CBAudioManager.Instance.PlaySound("ingame_rainbow-laser-hit_1", 0f, 0.5f);
        yield return new WaitForSeconds(0.05f);
        CBAudioManager.Instance.PlaySound("ingame_rainbow-laser-hit_2", 0f, 0.5f);
    }

    /// <summary>
    /// Grants every stored reward, then removes the claim button and closes. Within this class the
    /// claim button is only activated in AllItemsCollected, which runs after toClaim's contents are
    /// complete.
    /// </summary>
    public void ClaimAll()
    {
        foreach (var i in toClaim)
        {
            Claim(i.Key,i.Value);
        }
        ButtonHelper.RemoveButton(ClaimButton);

        CBAudioManager.Instance.PlaySound("ingame_mind-blowing", 0f, 0.5f);
        CBAudioManager.Instance.PlaySound("booster_5newmoves", 0f, 0.5f);
        CBAudioManager.Instance.PlaySound("bakery_ingrediense-to-bowl", 0f, 0.5f);
        Close();
    }

    /// <summary>
    /// Maps each reward to its grant. Boosters go to the account by id, life seconds become whole
    /// minutes (3600 becomes 60), and ingredients go to SecondaryMechanicManager. Gems only resets
    /// the CoinsPanel.FakeSpentCoins value set in FinishBuy. An unlisted item throws.
    /// </summary>
    void Claim(TreasureItem key, int val)
    {
        switch (key)
        {
            case TreasureItem.Cross:
                Account.Instance.User.AddBoost(IngameBoosts.Cross.Id(), null, val);
                break;
            case TreasureItem.Swap:
                Account.Instance.User.AddBoost(IngameBoosts.Swap.Id(), null, val);
                break;
            case TreasureItem.ExtraMoves:
                Account.Instance.User.AddBoost(IngameBoosts.ExtraMoves.Id(), null, val);
                break;
            case TreasureItem.Hammer:
                Account.Instance.User.AddBoost(IngameBoosts.Tap.Id(), null, val);
                break;
            case TreasureItem.TwoExtraMoves:
                Account.Instance.User.AddBoost(IngameBoosts.TwoExtraMoves.Id(), null, val);
                break;
            case TreasureItem.ColorBomb:
                Account.Instance.User.AddBoost(IngameBoosts.ColorBomb.Id(), null, val);
                break;
            case TreasureItem.CherryBomb:
                Account.Instance.User.AddBoost(IngameBoosts.CherryBomb.Id(), null, val);
                break;
            case TreasureItem.Gems:
                CoinsPanel.FakeSpentCoins = 0;
                break;
            case TreasureItem.UnlimitedLife:
                LifeManager.Instance.SetUnlimitedLifeMinutes(val/60);
                break;
            case TreasureItem.Chocolate:
                SecondaryMechanicManager.AddIngredient(Ingredient.ChocolateBar, val);
                break;
            case TreasureItem.SugarBowl:
                SecondaryMechanicManager.AddIngredient(Ingredient.SugarBowl, val);
                break;
            case TreasureItem.CandyJar:
                SecondaryMechanicManager.AddIngredient(Ingredient.Cherry, val);
                break;
            default:
                throw new ArgumentOutOfRangeException("key");
        }
    }

    /// <summary>
    /// Spawns a copy of ItemContainerPrefab at the prefab's position under the same parent, shows
    /// the item and caption, and plays two sounds. It then waits until the copy is destroyed, so
    /// each reveal in DoBuyAnimation lasts at least 0.7 s plus however long the copy lives.
    /// </summary>
    IEnumerator DoOneItem(TreasureItem item, string text = "")
    {
        var inst =
            (GameObject)Instantiate(ItemContainerPrefab, ItemContainerPrefab.transform.position, ItemContainerPrefab.transform.rotation);
        inst.transform.parent = ItemContainerPrefab.transform.parent;
        var itemContainer = inst.GetComponent<TreasureItemContainer>();
        itemContainer.Show(item, text);
        yield return new WaitForSeconds(0.3f);
        CBAudioManager.Instance.PlaySound("ingame_double-rainbow-column_" + soundIndex, 0f, 0.5f);
        yield return new WaitForSeconds(0.4f);
        CBAudioManager.Instance.PlaySound("ingame_moves-flyingout_" + soundIndex, 0f, 0.5f);

        // Unity's overloaded bool turns false once the instance is destroyed, which ends the wait.
        while (itemContainer && itemContainer.gameObject)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Ignored while a purchase or reveal is in progress, or while a close is already running.
    /// </summary>
    public void Close()
    {
        if (isClosing || isBuying || isAnimating)
        {
            return;
        }
        StartCoroutine(DoClose());
    }

    /// <summary>
    /// Waits one second for the Close animation, then clears the world map flags, pops the popup
    /// stack and destroys the popup. isClosing is never cleared, because the object is gone
    /// afterwards.
    /// </summary>
    IEnumerator DoClose()
    {
        isClosing = true;
        GetComponent<Animator>().SetTrigger("Close");
        yield return new WaitForSeconds(1.0f);
        WorldMapUI.Instance.hiddenTreasureShowing = false;
        WorldMediator.Instance.WorldScrollLocked = false;
        CBPopupStack.Instance.Pop();
        Destroy(gameObject);
    }

    /// <summary>
    /// Closes the chest and shows the claim button. DoBuyAnimation calls it once every reward has
    /// been revealed.
    /// </summary>
    public void AllItemsCollected()
    {
        ChestAnimator.SetTrigger("Close");
        ClaimButton.SetActive(true);
    }
}
