/*
 * Drives the world-map button for the secondary mechanic. Start shows the locked or unlocked icon,
 * depending on the player's level, and begins a notification check that waits until
 * SecondaryMechanicManager has loaded. Open refuses while a popup is open or map scrolling is
 * locked. It shows connection info when the player is offline or unauthenticated (outside the
 * tutorial) or when the manager is not loaded yet. Otherwise it opens the mechanic's canvas and
 * hides the badge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Story.Snippet;
using Candy.UI.Popups;
using Assets.Account;
using Assets.Story.Message;

public class SecondaryMechanicPanel : MonoBehaviour
{
    public Transform Notification;
    public Text NotificationText;
    public GameObject Pointer;
    public GameObject IconPlaceHolder;
    public GameObject IconPlaceHolderLocked;

    private GameObject lockedCanvas;
    

    void Start ()
    {
        // The player counts as locked below level 14: level 13 is locked, level 14 is not.
        var playerLocked = Account.Instance.User.CurrentLevel < 14;
        
        IconPlaceHolder.SetActive(!playerLocked);
        IconPlaceHolderLocked.SetActive(playerLocked);
        
        NotificationText.text = "!";
        Notification.gameObject.SetActive(false);
        ShouldShowNotificationIcon();
    }

    public void ShouldShowNotificationIcon()
    {
        StartCoroutine(ShouldShowNotificationIconDelay());
    }

    private IEnumerator ShouldShowNotificationIconDelay()
    {
        // Polls once per frame; if IsLoaded never becomes true, the coroutine keeps waiting.
        while(!SecondaryMechanicManager.Instance.IsLoaded) {
            yield return null;
        }

        // Finished recipes always show the badge. Otherwise the badge is only switched on, by the
        // ingredient check, when it is not already active. This path never hides it.
        if(SecondaryMechanicManager.Instance.FinishedRecipiesCount > 0) {
            Notification.gameObject.SetActive(true);
            yield break;
        }
        if(!Notification.gameObject.activeSelf) {
            Notification.gameObject.SetActive(SecondaryMechanicManager.Instance.RecipeHasEnoughIngridients());
        } 
    }

    public void OpenLockedPopup() 
    {
        if (WorldMediator.Instance.WorldScrollLocked) {
            return;
        }

        // The cached canvas is created only once. A destroyed instance compares equal to null in
        // Unity, so it would be loaded again.
        if (lockedCanvas == null) {
            lockedCanvas = (GameObject)Instantiate(Resources.Load("popups/SecondaryMechanicLockedCanvas"));
        }
    }
    
    public void Open()
    {
        if(CBPopupStack.Instance.IsPopupOpen) {   
            return;
        }

        if (WorldMediator.Instance.WorldScrollLocked) {
            return;
        }

        if(Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated) {
            // During the secondary mechanic tutorial, the offline and authentication check is
            // skipped.
            if(!TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying) {
                var connectionInfoCanvas = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
                var connectionInfo =  connectionInfoCanvas.GetComponent<ConnectionInfo>();
                connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
                return;
            }
        }

        // If the manager has not loaded, a sync is requested and the player gets the connection
        // message; a later tap opens the canvas once loading is done.
        if(!SecondaryMechanicManager.Instance.IsLoaded && !TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying) {
            SecondaryMechanicManager.Instance.Sync();
            var connectionInfoCanvas = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            var connectionInfo =  connectionInfoCanvas.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            return;
        }

        Instantiate(Resources.Load("popups/SecondaryMechanicCanvas"));
        Notification.gameObject.SetActive(false);
    }
}
