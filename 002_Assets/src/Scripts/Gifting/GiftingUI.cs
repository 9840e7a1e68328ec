/*
 * Popup listing the player's gifts and help requests. Awake first runs the connection check, which
 * shows a notice and closes the popup when offline. Otherwise it pushes the popup on the popup
 * stack, groups gifts by request type and gift type, and spawns one GiftingItemUI row per group.
 * With no gifts it shows the invite prompt instead. Rows use IsSendingGift to serialise their
 * actions, and Close notifies the GiftingPanel set through SetCallbackPanel so the badge is
 * recalculated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gifting;

internal class GiftingUI : UIBasePopupMenu
{
    public GameObject GiftingItem;
    public Transform GiftsContainer;
    /// <summary>
    /// Busy flag shared by all rows; a row sets it before a send or accept and clears it in its
    /// completion callback.
    /// </summary>
    public bool IsSendingGift;
    public GameObject InviteFriendsButton;
    public GameObject NoMessagesText;

    private GiftingPanel callback;
    /// <summary>
    /// Set in Close so OpenInviteFriendsCanvas cannot open another canvas once closing has begun.
    /// </summary>
    private bool isClosing;
    
    private void Awake()
    {
        if (NoConnection())
        {
            // The popup is already closed inside NoConnection and is never pushed onto the stack.
            return;
        }

        CBPopupStack.Instance.Push(gameObject);
        InviteFriendsButton.SetActive(false);
        NoMessagesText.SetActive(false);
        List<GiftInfo> items = Assets.Account.Account.Instance.Gifting.GetGifts();

        if (items.Count > 0)
        {
            // Each key pairs request type with gift type, e.g. two life requests and one life gift
            // give two groups and two rows.
            List<IGrouping<Pair<RequestType, int>, GiftInfo>> groups = items.GroupBy(item => new Pair<RequestType, int>(item.RequestType, item.GiftType)).ToList();
            int c = 0;

            RectTransform t = GiftsContainer.GetComponent<RectTransform>();

            // Container height grows by 130 per row, e.g. four groups give 550 by 520.
            t.sizeDelta = new Vector2(550, groups.Count * 130);

            foreach (var group in groups)
            {
                GameObject s = (GameObject)Instantiate(GiftingItem, Vector3.zero, Quaternion.identity);

                s.transform.SetParent(GiftsContainer);
                s.transform.localScale = Vector3.one;

                GiftingItemUI uiItem = s.GetComponent<GiftingItemUI>();

                uiItem.Set(group.ToList());
                c++;
            }
        }
        else
        {
            InviteFriendsButton.SetActive(true);
            NoMessagesText.SetActive(true);
        }

        // The row template stays hidden once clones exist, and also when there are no gifts.
        GiftingItem.gameObject.SetActive(false);
    }
    
    private bool NoConnection()
    {
        if (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated ||
            Application.internetReachability == NetworkReachability.NotReachable ||
            !Assets.Account.Account.Instance.Facebook.IsConnected)
        {
            GameObject popup = (GameObject) Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connection = popup.GetComponent<ConnectionInfo>();
            
            // A missing Facebook connection takes precedence over the other two causes.
            if (!Assets.Account.Account.Instance.Facebook.IsConnected)
            {
                connection.Show(ConnectionType.NeedFacebook);
            }
            else
            {
                connection.Show(ConnectionType.NotConnected);
            }

            base.Close();
            return true;
        }

        return false;
    }

    public void SetCallbackPanel(GiftingPanel panel)
    {
        callback = panel;
    }

    public void SendGifts(List<GiftInfo> giftInfos)
    {
        GameObject popup = OpenPopup("popups/SendGiftsCanvas");
        SendGiftsUI sendGiftsUI = popup.GetComponent<SendGiftsUI>();
        sendGiftsUI.Set(giftInfos);
    }
    
    public void OpenInviteFriendsCanvas()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || !Assets.Account.Account.Instance.Facebook.IsConnected)
        {
            GameObject popup = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connection = popup.GetComponent<ConnectionInfo>();

            connection.Show(ConnectionType.NotConnected);
            return;
        }

        if (isClosing)
        {
            return;
        }

        Instantiate(Resources.Load("popups/InviteFriendsCanvas"));
        Close();
    }

    public override void Close()
    {
        isClosing = true;
        // Unity's object check, false once the panel is destroyed; clearing the reference makes
        // the badge update run at most once per popup.
        if (callback)
        {
            callback.OnRequestShouldBeCalculated();
            callback = null;
        }
        base.Close();
    }
}
