/*
 * Opens the invite-friends popup after checking connectivity, first closing the pre-level UI on
 * the world map, or the win or fail screen in the match scene.
 */
using UnityEngine;

public class InviteFriend : MonoBehaviour
{
  public void InviteFriendsCanvas()
  {
    if (NoConnection()) return;
    if (Application.loadedLevelName == "WorldScene")
      WorldMapUI.Instance.PreLevelUI.Hide();

    if (Application.loadedLevelName == "Match3Scene")
    {
      if (WorldMapProperites.DidLevelSucceed)
        UIIngame.Instance.LevelWonCanvas.SetActive(false);
      else
      {
        // Finds the fail screen by its instantiated clone name and closes it without invoking its
        // close callbacks.
        UIGameFailedEnding gameFailed = GameObject.Find("GameFailedEndingCanvas(Clone)").GetComponent<UIGameFailedEnding>();
        gameFailed.CloseNoInvoke();
      }
      WorldMapProperites.JustShownInviteFriends = true;
    }
    Instantiate(Resources.Load("popups/InviteFriendsCanvas"));
  }

  /// <summary>
  /// Returns true and shows a connection popup when the player is unauthenticated, offline or not
  /// connected to Facebook. The Facebook message takes precedence whenever Facebook is unconnected.
  /// </summary>
  bool NoConnection()
  {
    if (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated || Application.internetReachability == NetworkReachability.NotReachable || !Assets.Account.Account.Instance.Facebook.IsConnected)
    {
      GameObject conInfo = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
      ConnectionInfo conInfoScript = conInfo.GetComponent<ConnectionInfo>();
      if (!Assets.Account.Account.Instance.Facebook.IsConnected)
        conInfoScript.Show(ConnectionType.NeedFacebook, false, string.Empty);
      else
        conInfoScript.Show(ConnectionType.NotConnected, false, string.Empty);

      return true;
    }
    return false;
  }
}
