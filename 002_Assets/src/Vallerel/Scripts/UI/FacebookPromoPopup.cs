/*
 * Popup offering to connect a Facebook account: opening it stores a preference key, so HasShown
 * stays true across sessions, and Connect either starts the Facebook connection or shows a notice
 * when offline or not authenticated.
 */
using UnityEngine;

public class FacebookPromoPopup : UIBasePopupMenu
{
	public static bool HideUntilNextSession = false;
	
	public void Connect()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable || AdventureFrameworkGrandWizard.Instance.IsAuthenticated == false)
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo ci = go.GetComponent<ConnectionInfo>();
            ci.Show(ConnectionType.NotConnected, false, string.Empty);
			// Also set on failure, so the promo stays hidden for the rest of the session.
			HideUntilNextSession = true;
		}
		else
		{
			//do facebook stuff
			Assets.Account.Account.Instance.Facebook.Connect();
			Close();
		}
	}
	
	public void Start()
	{
		HideUntilNextSession = true;
		
		UserPrefs.SetInt("ConnectToFacebookPromoHasShown", 1);
		UserPrefs.Save();
	}
	
	public static bool HasShown()
	{
		// Only the key's presence counts, not its value.
		return UserPrefs.HasKey("ConnectToFacebookPromoHasShown");
	}
}
