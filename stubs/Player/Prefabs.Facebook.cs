// The Facebook part of the prefab table: a friend's picture on the map, the invite entry of the high score list, the
// invite and gifting popups with their friend selector and gift items, the new-friends reward popup, the friend-beaten popup.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void Facebook(Dictionary<string, Func<GameObject>> table)
		{
			table["WorldFacebookImage"] = () =>
			{
				var image = Obj("WorldFacebookImage").AddComponent<WorldFacebookImage>();
				image.Image = Obj("Picture", image.gameObject).AddComponent<SpriteRenderer>();
				return image.gameObject;
			};
			table["popups/InviteFriends"] = () => Obj("InviteFriends").AddComponent<InviteFriend>().gameObject;
			table["FriendSelector"] = FriendSelector;
			table["popups/InviteFriendsCanvas"] = () =>
			{
				var invite = Popup<InviteFriendsUI>("InviteFriendsCanvas");
				invite.FriendSelectorPrefab = Resources.Load<GameObject>("FriendSelector").GetComponent<FriendSelectorUI>();
				invite.FriendSelectorContainer = Obj("FriendSelectorContainer", invite.gameObject).transform;
				return invite.gameObject;
			};
			table["popups/GiftingCanvas"] = GiftingCanvas;
			table["popups/NewFriends"] = () =>
			{
				var popup = Popup<NewFriendsUI>("NewFriends");
				popup.text = Obj("NewFriendsCoins", popup.gameObject).AddComponent<Text>();
				popup.claimButton = Obj("ClaimButton", popup.gameObject);
				return popup.gameObject;
			};
			table["effects/GemTrail"] = () => Obj("GemTrail");
			// The gift items' icons in the game's sprite library.
			Func<GameObject> library = table["GameLibrary"];
			table["GameLibrary"] = () =>
			{
				var go = library();
				var lib = go.GetComponent<GameLibrary>();
				var sprites = new List<Sprite>(lib.SpriteArray);
				foreach (string name in new[] { "HeartIcon", "ingredients_sprits", "ingredients_sugar", "ingredients_bar", "Tempart_6" })
				{
					sprites.Add(Resources.Load<Sprite>(name));
				}
				lib.SpriteArray = sprites.ToArray();
				lib.PopupArray = new List<GameObject>(lib.PopupArray) { FriendBeatenCanvas() }.ToArray();
				return go;
			};
		}

		/// <summary>The popup after a level where the player's score passed a friend's: both pictures, texts, Share and Close.</summary>
		static GameObject FriendBeatenCanvas()
		{
			var beaten = Obj("FriendBeatenCanvas").AddComponent<FriendBeaten>();
			beaten.gameObject.AddComponent<Canvas>();
			beaten.BeatFriendAnimator = beaten.gameObject.AddComponent<Animator>();
			beaten.BeatFriendAnimator.Events = new[] { "Close:OnAnimationRemove" };
			beaten.HeaderText = Obj("HeaderText", beaten.gameObject).AddComponent<Text>();
			beaten.Text = Obj("Text", beaten.gameObject).AddComponent<Text>();
			beaten.ShareText = Obj("ShareText", beaten.gameObject).AddComponent<Text>();
			beaten.PlayerPortrait = Obj("PlayerPortrait", beaten.gameObject).AddComponent<Image>();
			beaten.FriendPortrait = Obj("FriendPortrait", beaten.gameObject).AddComponent<Image>();
			beaten.CloseButton = Obj("CloseButton", beaten.gameObject).AddComponent<Button>();
			beaten.ShareButton = Obj("ShareButton", beaten.gameObject).AddComponent<Button>();
			beaten.FacebookIcon = Obj("FacebookIcon", beaten.gameObject);
			return beaten.gameObject;
		}

		/// <summary>The friend list with a check box for each friend (FriendItem, copied per friend), the filter tabs and "all".</summary>
		static GameObject FriendSelector()
		{
			var selector = Obj("FriendSelector").AddComponent<FriendSelectorUI>();
			selector.FriendContainer = Obj("FriendContainer", selector.gameObject).transform;
			var item = Obj("FriendItem", selector.gameObject).AddComponent<FriendSelectorItemUI>();
			item.Checkbox = item.gameObject.AddComponent<Toggle>();
			item.Name = Obj("Name", item.gameObject).AddComponent<Text>();
			selector.FriendItem = item;
			selector.FilterContainer = Obj("FilterContainer", selector.gameObject);
			selector.ToggleAllGameObject = Obj("ToggleAll", selector.FilterContainer).AddComponent<Toggle>();
			selector.CandyBanditFriendsButton = Obj("CandyBanditFriendsButton", selector.FilterContainer).AddComponent<Button>();
			selector.CandyBanditFriendsButton.gameObject.AddComponent<Image>();
			selector.AllFriendsButton = Obj("AllFriendsButton", selector.FilterContainer).AddComponent<Button>();
			selector.AllFriendsButton.gameObject.AddComponent<Image>();
			return selector.gameObject;
		}

		/// <summary>The gifts and requests popup: one GiftingItem (copied per group of gifts) with its accept and send buttons.</summary>
		static GameObject GiftingCanvas()
		{
			var gifting = Popup<GiftingUI>("GiftingCanvas");
			gifting.GiftsContainer = Obj("GiftsContainer", gifting.gameObject).transform;
			gifting.InviteFriendsButton = Obj("InviteFriendsButton", gifting.gameObject);
			gifting.NoMessagesText = Obj("NoMessagesText", gifting.gameObject);
			var item = Obj("GiftingItem", gifting.gameObject).AddComponent<GiftingItemUI>();
			item.Text = Obj("Text", item.gameObject).AddComponent<Text>();
			item.AcceptGiftButton = Obj("AcceptGiftButton", item.gameObject).AddComponent<Button>();
			item.SendGiftButton = Obj("SendGiftButton", item.gameObject).AddComponent<Button>();
			item.ImageContainer = Obj("ImageContainer", item.gameObject).transform;
			var picture = Obj("FriendPicture", item.gameObject);
			picture.AddComponent<Image>();
			item.ImageItem = picture.AddComponent<GiftingFriendUser>();
			gifting.GiftingItem = item.gameObject;
			return gifting.gameObject;
		}
	}
}
