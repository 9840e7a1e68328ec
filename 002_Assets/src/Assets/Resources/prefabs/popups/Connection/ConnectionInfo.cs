/*
 * Popup that tells the player about the connection or Facebook status. Show fills in the texts and
 * visible buttons for a ConnectionType, keeps at most one shown popup per type, and sets the
 * static connectionInfo flag that Close clears. When online, Ok asks the framework to repair
 * authentication for an invalid token. ConnectToFacebook either opens a NotConnected popup or
 * starts the Facebook connection and closes.
 */
using Assets.Account;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ConnectionInfo : UIBasePopupMenu
{
	public Text HeaderText;
	public Text DescriptionText;

	public GameObject OkFBButton;
	public GameObject OkButton;
	public GameObject ConnectToFacebookButton;
	public GameObject CloseButton;

    public ConnectionType Type;

    private bool connectOnClose;

    /// <summary>
    /// True from a Show call until a Close call, and shared by all instances.
    /// </summary>
    public static bool connectionInfo;

	public void Show(ConnectionType connectionType, bool facebookLoggin = false, string debugPrefix = "")
	{
        connectionInfo = true;

        // only allow one of this popup
        ConnectionInfo[] infos = FindObjectsOfType<ConnectionInfo>().Where(c => c.Type == connectionType).ToArray();
	    // If any active ConnectionInfo already reports this type, only this component is destroyed
	    // and nothing else is set up.
	    if (infos.Length > 0)
	    {
	        Destroy(this);
	        return;
	    }
		
        Type = connectionType;
		// position is overridden by the ui animation
		transform.position = new Vector3(transform.position.x, transform.position.y, -200);

        // Example: NeedFacebook shows only the Connect and Close buttons; any other type shows
        // OkFB when facebookLoggin is true, and Ok otherwise.
        OkFBButton.SetActive(facebookLoggin  && connectionType != ConnectionType.NeedFacebook);
        OkButton.SetActive(!facebookLoggin  && connectionType != ConnectionType.NeedFacebook);
        ConnectToFacebookButton.SetActive(connectionType == ConnectionType.NeedFacebook);
        CloseButton.SetActive(connectionType == ConnectionType.NeedFacebook);

		switch (connectionType) 
		{
		case ConnectionType.Connected:

            // Connected sets connectOnClose and closes at once, so Close takes the FacebookOk
            // branch instead of the base close.
            connectOnClose = true;

			HeaderText.text = LocalizationManager.GetString("connection_connected_header");
			DescriptionText.text = LocalizationManager.GetString("connection_connected_description");
            Close();

			break;
		case ConnectionType.NotConnected:
			// debugPrefix is put in front of the header only for NotConnected.
			HeaderText.text = debugPrefix + LocalizationManager.GetString("connection_notConnected_header");
			DescriptionText.text = LocalizationManager.GetString("connection_notConnected_description");
			break;
        case ConnectionType.NeedFacebook:
            HeaderText.text = LocalizationManager.GetString("connection_need_facebook_header");
            DescriptionText.text = LocalizationManager.GetString("connection_need_facebook_description");
            break;
		case ConnectionType.InvalidToken:
			HeaderText.text = LocalizationManager.GetString("connection_invalid_token_header");
			DescriptionText.text = LocalizationManager.GetString("connection_invalid_token_description");
			break;
		default:
			break;
		}

		gameObject.SetActive(true);
	}

	public void Ok()
	{	
		// FixAuthenticationIssue is requested only for InvalidToken when some network is
		// reachable; Close runs in every case.
		if (Type == ConnectionType.InvalidToken && Application.internetReachability != NetworkReachability.NotReachable)
		{
			AdventureFrameworkGrandWizard.Instance.FixAuthenticationIssue();
        }

        Close();
    }

	public void FacebookOk()
	{
    }

    public override void Close()
    {		
        connectionInfo = false;

        if (connectOnClose)
        {
            FacebookOk();
        }
        else
        {
            base.Close();
        }
    }

    public void ConnectToFacebook()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            GameObject connectionInfo = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo info = connectionInfo.GetComponent<ConnectionInfo>();
			info.Show(ConnectionType.NotConnected, false, "");
        }
        else
        {
            Account.Instance.Facebook.Connect();
            Close();
        }
    }
}
