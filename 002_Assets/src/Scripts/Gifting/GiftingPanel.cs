/*
 * Drives the gifting button and its unread badge. Start subscribes to the gifting service's update
 * event, asks for a refresh and, one frame later, shows the badge if anything is unread. Every
 * later update and each focus change recomputes the badge, and OnDestroy drops the subscription.
 * Open checks popup, scroll and connection state, then either shows a connection notice or spawns
 * the gifting popup. That popup calls back through OnRequestShouldBeCalculated when it closes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GiftingPanel : MonoBehaviour
{
    public GameObject Notify;
    public Text notifyText;
    private Animator notifyAnimator;

    public float IdleTimer = 4;
    private bool loggingIn;

    private void OnApplicationFocus(bool focus)
    {
        // Runs on both gaining and losing focus, since the flag is not checked.
        Assets.Account.Account.Instance.Gifting.Refresh();
        Debug.Log("Refreshing on Focus");
    }

    private IEnumerator Start()
    {
        Assets.Account.Account.Instance.Gifting.OnGiftsUpdated += OnGiftsUpdated;
        Assets.Account.Account.Instance.Gifting.Refresh();

        Notify.SetActive(false);

        notifyAnimator = Notify.GetComponent<Animator>();

        // Defers the badge check by one frame after the refresh request.
        yield return null;

        if (Assets.Account.Account.Instance.Gifting.GetUnreadCount() > 0)
        {
            ShowNotifier();
        }
    }

    private void OnGiftsUpdated(object sender, EventArgs e)
    {
        Debug.Log("OnGiftsUpdated Invoked");
        OnRequestShouldBeCalculated();
    }

    public void OnRequestShouldBeCalculated()
    {
        if (Assets.Account.Account.Instance.Gifting.GetUnreadCount() > 0)
        {
            Debug.Log("ShowNotifier");
            ShowNotifier();
        }
        else
        {
            HideNotifier();
        }
    }

    public void Open()
    {
        if (CBPopupStack.Instance.IsPopupOpen)
        {
            return;
        }

        if (WorldMediator.Instance.WorldScrollLocked)
        {
            return;
        }

        // If Facebook is neither connected nor enabled, the player is asked to connect Facebook;
        // the next branch covers every other missing prerequisite with a generic offline notice.
        if (!Assets.Account.Account.Instance.Facebook.IsConnected && !Assets.Account.Account.Instance.Facebook.IsEnabled)
        {
            GameObject popup = (GameObject) Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connection = popup.GetComponent<ConnectionInfo>();
            connection.Show(ConnectionType.NeedFacebook);
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable || 
                 !AdventureFrameworkGrandWizard.Instance.IsAuthenticated ||
                 !Assets.Account.Account.Instance.Facebook.IsConnected ||
                 !IngameRequestManager.IsLoaded ||
                 !GiftManager.IsLoaded)
        {
            GameObject popup = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connection = popup.GetComponent<ConnectionInfo>();
            connection.Show(ConnectionType.NotConnected);
        }
        else
        {
            Assets.Account.Account.Instance.Gifting.Refresh();
            GameObject c = (GameObject)Instantiate(Resources.Load("popups/GiftingCanvas"));
            // Registers this panel so the popup's Close can recompute the badge.
            c.GetComponent<GiftingUI>().SetCallbackPanel(this);
        }
    }

    IEnumerator RunFacebookLoginSuccess()
    {
        float timeout = 5;
        // Polls each frame for up to about five seconds of frame time, then finishes init whether
        // or not login succeeded.
        while (!FB.IsLoggedIn && timeout > 0)
        {
            timeout -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        FacebookWrapper.ForceInitComplete();
        loggingIn = false;
    }

    private void ShowNotifier()
    {
        Notify.SetActive(true);
        // The badge shows the count as plain text, e.g. 3 unread gives "3".
        notifyText.text = Assets.Account.Account.Instance.Gifting.GetUnreadCount().ToString();
    }

    private void HideNotifier()
    {
        Notify.SetActive(false);
    }

    private void OnDestroy()
    {
        // Pairs with the subscription in Start so the service stops calling a destroyed panel.
        Assets.Account.Account.Instance.Gifting.OnGiftsUpdated -= OnGiftsUpdated;
    }
}
