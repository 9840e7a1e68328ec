/*
 * Drives a Facebook connect button. Connect shows a NotConnected ConnectionInfo popup when the
 * device is offline or the framework is not authenticated, and otherwise starts the account's
 * Facebook connection. A successful login hides the pre-level UI when the world scene is loaded.
 * Update deactivates the button's own object once the account reports Facebook as connected.
 */
using Assets.Account;
using Assets.Account.Facebook;
using UnityEngine;
using UnityEngine.UI;

public class ConnectToFacebook : MonoBehaviour
{
    public void Awake()
    {
        FacebookWrapper.OnFacebookLoginSuccess += OnFacebookLoginSuccess;
    }

    public void OnDestroy()
    {
        FacebookWrapper.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
    }

    public void Connect()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            GameObject connectionInfo = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo info = connectionInfo.GetComponent<ConnectionInfo>();
			info.Show(ConnectionType.NotConnected, false, AdventureFrameworkGrandWizard.Instance.AuthToken);
        }
        else
        {
            Account.Instance.Facebook.Connect();
        }
    }

    private void OnFacebookLoginSuccess()
    {
        if (Application.loadedLevelName == "WorldScene")
        {
            WorldMapUI.Instance.PreLevelUI.Hide();
        }
    }

    public void Update()
    {
        if (Account.Instance.Facebook.IsConnected && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
