/*
 * Builds one row of the gifting list from a batch of gifts. Set reads the first entry to choose
 * the row type. A "needs help" row gets a send button and a "sent you a gift" row gets an accept
 * button. Set also clones up to three friend portraits from the ImageItem template and picks the
 * icon sprite. Send and Accept hand the whole stored batch to the account gifting service. They
 * share the parent GiftingUI's IsSendingGift flag, so only one request runs at a time.
 * OnActionComplete clears that flag, hides the row and refreshes user data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class GiftingItemUI : MonoBehaviour
{
    public Image Icon;
    public Text Text;
    public Button AcceptGiftButton;
    public Button SendGiftButton;
    public Transform ImageContainer;

    /// <summary>
    /// Template for the portrait clones; Set hides it only after the clones exist, so the clones
    /// are copied while it is still active.
    /// </summary>
    public GiftingFriendUser ImageItem;

    /// <summary>
    /// The batch given to the last non-empty Set call; Send and Accept pass it on whole.
    /// </summary>
    private List<GiftInfo> giftInfoList;

    public void Set(List<GiftInfo> giftInfos)
    {
        // An empty batch leaves the row untouched, with giftInfoList still unset.
        if (giftInfos.Count == 0)
        {
            return;
        }

        giftInfoList = giftInfos;
        if (giftInfos[0].RequestType == RequestType.Request)
        {
            // Only the first gift's sender names the row; if that friend is not found, the whole
            // row is hidden.
            FacebookFriend friend = Assets.Account.Account.Instance.Facebook.GetFriend(giftInfos[0].From);

            if (friend == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Names over nine characters keep their first eight plus a dot, e.g. "ABCDEFGHIJ"
            // becomes "ABCDEFGH."; a nine-character name stays whole.
            string name = friend.Name.Length > 9 ? friend.Name.Substring(0, 8) + "." : friend.Name;

            if (giftInfos.Count == 1)
            {
                string str = LocalizationManager.GetFormattedString("gifting_gift_item_need_help_singular", new object[] { name });
                Text.text = str;
            }
            else
            {
                // The second argument counts the other senders, e.g. three gifts show the first
                // name and 2.
                string str = LocalizationManager.GetFormattedString("gifting_gift_item_need_help_plural", new object[] { name, giftInfos.Count - 1 });
                Text.text = str;
            }

            SendGiftButton.gameObject.SetActive(true);
            AcceptGiftButton.gameObject.SetActive(false);
        }
        else
        {
            FacebookFriend friend = Assets.Account.Account.Instance.Facebook.GetFriend(giftInfos[0].From);

            if (friend == null)
            {
                gameObject.SetActive(false);
                return;
            }

            string name = friend.Name.Length > 9 ? friend.Name.Substring(0, 8) + "." : friend.Name;
            if (giftInfos.Count == 1)
            {
                string str = LocalizationManager.GetFormattedString("gifting_gift_item_sent_gift_singular", new object[] { name });
                Text.text = str;
            }
            else
            {
                string str = LocalizationManager.GetFormattedString("gifting_gift_item_sent_gift_plural", new object[] { name, giftInfos.Count - 1 });
                Text.text = str;
            }

            SendGiftButton.gameObject.SetActive(false);
            AcceptGiftButton.gameObject.SetActive(true);
        }

        for (int i = 0; i < giftInfos.Count; i++)
        {
            // Caps the portraits at indexes 0 to 2.
            if (i > 2)
            {
                break;
            }
            FacebookFriend friend = Assets.Account.Account.Instance.Facebook.GetFriend(giftInfos[i].From);
            if (friend == null)
            {
                continue;
            }

            GiftingFriendUser item = (GiftingFriendUser)Instantiate(ImageItem);
            item.transform.SetParent(ImageContainer);
            item.transform.localScale = Vector3.one;
            RectTransform t = item.GetComponent<RectTransform>();
            // The offset uses the gift index, so portraits sit at x 0, 70 and 140; an unknown
            // sender skipped above leaves its slot empty.
            t.anchoredPosition = new Vector3(i * 70, 0);
            item.Set(friend.FacebookId);
        }
        ImageItem.gameObject.SetActive(false);

        // GiftingUI groups rows by gift type, so the first entry stands for the batch.
        SetIcon((CBGiftType)giftInfos[0].GiftType);
    }

    private void SetIcon(CBGiftType type)
    {
        string icon = string.Empty;
        switch (type)
        {
            case CBGiftType.Life:
                icon = "HeartIcon";
                break;

            case CBGiftType.Cherry:
                icon = "ingredients_sprits";
                break;

            case CBGiftType.SugarBowl:
                icon = "ingredients_sugar";
                break;

            case CBGiftType.ChocolateBar:
                icon = "ingredients_bar";
                break;

            // Any type not listed falls back to this sprite name; every name here must be a key in
            // GameLibrary's sprite table.
            default:
                icon = "Tempart_6";
                break;
        }

        Sprite s = GameLibrary.Instance.Sprites[icon];
        Icon.sprite = s;
    }

    private void OnImageLoaded(Texture2D texture)
    {
    }

    public void Send()
    {
        GiftingUI gifting = GetComponentInParent<GiftingUI>();
        // The flag lives on the parent popup, so a pending send or accept on any row blocks the
        // other rows until OnActionComplete.
        if (gifting.IsSendingGift)
        {
            return;
        }
        gifting.IsSendingGift = true;

        string str = LocalizationManager.GetString("gifting_send_gift");
        Assets.Account.Account.Instance.Gifting.SendGifts(giftInfoList, str, OnActionComplete);
    }

    public void Accept()
    {
        GiftingUI gifting = GetComponentInParent<GiftingUI>();
        if (gifting.IsSendingGift)
        {
            return;
        }
        gifting.IsSendingGift = true;

        string str = LocalizationManager.GetString("gifting_send_gift");
        Assets.Account.Account.Instance.Gifting.AcceptGifts(giftInfoList, str, OnActionComplete);
    }

    private void OnActionComplete(bool success)
    {
        // Runs on success and failure alike: the flag is released and the row hidden either way.
        GiftingUI gifting = GetComponentInParent<GiftingUI>();
        gifting.IsSendingGift = false;

        gameObject.SetActive(false);

        // Reloads the user and boosters so the counters reflect the completed action.
        Assets.Account.Account.Instance.User.RefreshFromServer();
        Assets.Account.Account.Instance.User.RefreshBoosters();
    }
}
