/*
 * Shows the popup announcing that the player beat a friend on the current level. Init registers
 * the popup on the popup stack, fills the portraits and localized texts, plays the intro animation
 * and starts a coroutine that keeps Share disabled for the first 1.5 seconds. Share posts a link
 * to the Facebook feed, or shows a connection notice when offline or not linked; a successful post
 * closes the popup. Close pops the stack and triggers the exit animation, whose event
 * OnAnimationRemove runs the caller's finish action and destroys the popup. The isAnimating flag
 * makes Close and Share ignore presses once closing has begun.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Assets.WelnoNix;

public class FriendBeaten : FacebookFriendImage
{
	public Image PlayerPortrait;
	public Image FriendPortrait;
	public Text HeaderText;
	public Text Text;
	public Animator BeatFriendAnimator;
	public Button CloseButton;
	public Button ShareButton;
	public GameObject FacebookIcon;
	public Text ShareText;	
	
	private Action finishAction;
	private string beatenFriendName;
	private UserLevelScore playerInfo;
	private UserLevelScore beatenFriendInfo;
	
	/// <summary>
	/// Set once Close starts, so later Close or Share presses return early and the exit runs only
	/// once.
	/// </summary>
	private bool isAnimating;
	
	/// <summary>
	/// Loading overlay shown while a feed post is pending; PostCallback destroys it.
	/// </summary>
	private GameObject _loadCanvas;
	
	public void Init(UserLevelScore player, UserLevelScore beatenFriend, Action finishAction)
	{
		CBPopupStack.Instance.Push(this.gameObject);
		
		playerInfo = player;
		beatenFriendInfo = beatenFriend;
		
		// Names longer than nine characters keep their first eight plus a dot, e.g. a ten-letter
		// name becomes eight letters and "."; a name of exactly nine stays whole.
		string tempName = beatenFriend.Username.Length > 9 ? beatenFriend.Username.Substring(0, 8) + "." : beatenFriend.Username;
		beatenFriendName = tempName;
		
		// Must run before the body text is formatted below, because for friends without a Facebook
		// id whose name starts with "player" it replaces beatenFriendName with a localized name.
		SetUpImage(player, beatenFriend);
	
		// The connected text is the default; it is swapped, and the Facebook icon hidden, when the
		// account is not linked.
		ShareText.text = LocalizationManager.GetString("beate_friend_sharetext_connected");
		if (!Assets.Account.Account.Instance.Facebook.IsConnected)
		{
			FacebookIcon.SetActive(false);
			ShareText.text = LocalizationManager.GetString("beate_friend_sharetext_not_connected");
		}
			
		HeaderText.text = LocalizationManager.GetString("beate_friend_header");
		Text.text = LocalizationManager.GetFormattedString("beate_friend_text" , beatenFriendName, GameSceneProperties.CurrentLevel);
		
		this.finishAction = finishAction;
		BeatFriendAnimator.Play("friendbeaten_in");
		isAnimating = false;
		
		CloseButton.enabled = true;
		// Close is usable at once; only Share waits for the intro.
		StartCoroutine(EnableButtonsWhileAnimationIsPlaying());
	}
	
	//Enables buttons after animation is done
	IEnumerator EnableButtonsWhileAnimationIsPlaying()
    {
		ShareButton.enabled = false;
		
		CBAudioManager.Instance.PlaySound("booster_5newmoves", 0, 0.5f);
		yield return new WaitForSeconds(0.1f);
		CBAudioManager.Instance.PlaySound("ingame_bridge-into-place", 0, 0.5f);
		
        // Share comes back 1.5 seconds after Init in total, 0.1 plus 1.4.
        yield return new WaitForSeconds(1.4f);
		ShareButton.enabled = true;
    }
	
	private void SetUpImage(UserLevelScore player, UserLevelScore beatenFriend)
	{
		//Player
		if (!string.IsNullOrEmpty(player.FacebookId))
		{	
			// The portrait arrives later through OnPlayerTextureLoaded; the fallback sprite is set
			// only when there is no Facebook id.
			SetImage(player.FacebookId, OnPlayerTextureLoaded, false);
		}
		else
		{
			Sprite elliePortrait = GameLibrary.Instance.Sprites["ElliePortrait"];
			
			PlayerPortrait.sprite = elliePortrait;
			PlayerPortrait.type = Image.Type.Simple;
		}
		
		//Beaten friend
		if (!string.IsNullOrEmpty(beatenFriendInfo.FacebookId))
		{	
			SetImage(beatenFriendInfo.FacebookId, OnBeatenFriendTextureLoaded, false);
		}
		else
		{
			Sprite friendPortrait = GameLibrary.Instance.Sprites[LoadFakeFriendImage(beatenFriend.Username)];
			
			FriendPortrait.sprite = friendPortrait;	
			FriendPortrait.type = Image.Type.Simple;
			
			// This check ignores case while the switch in LoadFakeFriendImage matches exactly, so
			// "Player1" gets the ElliePortrait fallback but still a localized name; the raw
			// username is the localization key.
			if (beatenFriend.Username.ToLower().StartsWith("player"))
			{
				beatenFriendName = LocalizationManager.GetString(beatenFriend.Username);
			}
		}
	}
	
	//Fires on Close button
	void Close(FBResult result)
	{
		Close();
	}
	
	public void Close()
	{
		if (isAnimating)
			return;
		
		CBPopupStack.Instance.Pop();
		BeatFriendAnimator.SetTrigger("Close");
		isAnimating = true;
	}
	
	//Animation event - called in "menu_out" animation
	public void OnAnimationRemove()
	{
		// Runs from the exit animation, so the caller's finish action fires only after the popup
		// has animated out; the object is destroyed right after.
		finishAction.Invoke();
		Destroy(this.gameObject);
	}
	
	//Fires on Share Button
	public void Share()
	{
		if (isAnimating)
			return;
		
		CBAudioManager.Instance.PlaySound("booster_5newmoves", 0, 0.5f);
		
		// Posting needs both network reachability and a linked Facebook account; if either is
		// missing the not-connected notice appears instead.
		if (Application.internetReachability != NetworkReachability.NotReachable && Assets.Account.Account.Instance.Facebook.IsConnected) 
		{
			FacebookWrapper.PostLinkToFeed(
				AdventureSettings.FacebookAppURL, //uri
				LocalizationManager.GetString("facebook_beat_friend_linkName"), //linkName
				LocalizationManager.GetFormattedString("facebook_beat_friend_linkCaption", beatenFriendName), //linkCaption
				LocalizationManager.GetFormattedString("facebook_beat_friend_linkDescription", beatenFriendName, GameSceneProperties.CurrentLevel), //linkDescription
				AdventureSettings.ImagePath + "beatafriend.png", //picture
				PostCallback); //callback
			// Share is disabled so a pending post is not sent twice.
			ShareButton.enabled = false;
			_loadCanvas = (GameObject)Instantiate(Resources.Load<GameObject>("LoadingCanvas"));
		}
		else 
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
			ConnectionInfo ci = go.GetComponent<ConnectionInfo>();
			ci.Show(ConnectionType.NotConnected, false, string.Empty);
		}
	}
	
	void PostCallback(FBResult result)
	{
		// Unity's implicit bool check also treats an already destroyed overlay as absent.
		if (_loadCanvas)
			Destroy(_loadCanvas);
		
		// Any non-empty error string counts as failure and shows the connection notice; only
		// success closes the popup.
		if (!string.IsNullOrEmpty(result.Error))
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
			ConnectionInfo ci = go.GetComponent<ConnectionInfo>();
			ci.Show(ConnectionType.NotConnected, false, string.Empty);
		}
		else
		{
			Close();
		}
	}
	
	void OnPlayerTextureLoaded(Texture2D texture)
	{
		try 
		{
			// The sprite covers the whole texture with its pivot at the bottom-left corner; any
			// failure, such as a missing texture, is only logged.
			Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			
			PlayerPortrait.sprite = s;
		} 
		catch 
		{
			Debug.LogWarning("can't set facebook image");
		}
	}
	
	void OnBeatenFriendTextureLoaded(Texture2D texture)
	{
		try 
		{
			Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			
			FriendPortrait.sprite = s;
		} 
		catch 
		{
			Debug.LogWarning("can't set facebook image");
		}
	}
	
	string LoadFakeFriendImage(string name)
	{
		string filename = string.Empty;
		
		// player1 to player5 map to Friend_1 to Friend_5; any other name falls back to
		// ElliePortrait, the same sprite the player gets without a Facebook id.
		switch (name) 
		{
		case "player1":
			filename = "Friend_1";
			break;
		
		case "player2":
			filename = "Friend_2";
			break;
		
		case "player3":
			filename = "Friend_3";
			break;
		
		case "player4":
			filename = "Friend_4";
			break;
		
		case "player5":
			filename = "Friend_5";
			break;

		default:
			filename = "ElliePortrait";
			break;
		}
		
		return filename;
	}
}
