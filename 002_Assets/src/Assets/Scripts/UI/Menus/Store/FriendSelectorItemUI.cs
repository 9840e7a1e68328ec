using UnityEngine;
using UnityEngine.UI;

// One friend in a friend selector: name, picture and a check box to choose the friend.
public class FriendSelectorItemUI : FacebookFriendImage
{
	public Toggle Checkbox;
	public Text Name;
	public Image Picture;

	public FacebookFriend Friend { get; private set; }

	public bool IsInvitable
	{
		get { return Friend != null && Friend.IsInvitable; }
	}

	public void Set(FacebookFriend friend)
	{
		Friend = friend;
		if (Name != null)
		{
			Name.text = friend.Name;
		}
	}

	public void LoadImage()
	{
		SetImage(Friend.FacebookId, OnImageLoaded, Friend.IsInvitable, Friend.PictureURL);
	}

	private void OnImageLoaded(Texture2D texture)
	{
		if (Picture != null && texture != null)
		{
			Picture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		}
	}
}
