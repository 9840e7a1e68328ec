// The Facebook part of the scene table: the world map's friend pictures prefab and its gifts panel; and what the
// screen shows of Facebook: the signed-in player and friends, friends on the map, friend lists and gift items.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void Facebook(string scene)
		{
			if (scene != "WorldScene")
			{
				return;
			}
			GameObject.Find("WorldContainer").GetComponent<WorldContainer>().FriendWorldImagePrefab = Resources.Load<GameObject>("WorldFacebookImage");
			var panel = Obj("GiftingPanel", GameObject.Find("WorldMapUI")).AddComponent<GiftingPanel>();
			panel.Notify = Obj("Notify", panel.gameObject);
			panel.Notify.AddComponent<Animator>();
			panel.notifyText = Obj("GiftsCount", panel.Notify).AddComponent<Text>();
			Wire(panel.gameObject, panel.Open);
		}

		public static void DescribeFacebook(StringBuilder sb)
		{
			if (FB.IsLoggedIn && AdventureFrameworkGrandWizard.Instance != null)
			{
				UserDetails user = AdventureFrameworkGrandWizard.Instance.user;
				sb.AppendLine("facebook: " + user.Name + " (" + user.FacebookId + ")  friends " + FacebookWrapper.Friends.Count
					+ "  playing: " + string.Join(", ", AdventureFrameworkGrandWizard.Instance.Friends.Select(f => f.Name + " at level " + (f.CurrentLevel + 1))));
			}
			foreach (LevelButton button in Object.FindObjectsOfType<LevelButton>().OrderBy(b => b.LevelNumber))
			{
				int pictures = button.GetComponentsInChildren<WorldFacebookImage>().Length;
				if (pictures > 0)
				{
					var names = Assets.Account.Account.Instance.Facebook.GetFacebookIDsOnLevel(button.LevelNumber).Select(id => FacebookWrapper.Friends[id]);
					sb.AppendLine("level " + button.LevelNumber + " friend pictures " + pictures + ": " + string.Join(", ", names));
				}
			}
			foreach (FriendSelectorItemUI item in Object.FindObjectsOfType<FriendSelectorItemUI>().Where(i => i.gameObject.activeInHierarchy && i.Friend != null))
			{
				sb.AppendLine("friend " + (item.Checkbox.isOn ? "[x] " : "[ ] ") + item.Friend.Name);
			}
			foreach (GiftingItemUI item in Object.FindObjectsOfType<GiftingItemUI>().Where(i => i.gameObject.activeInHierarchy))
			{
				sb.AppendLine("gift item: " + item.Text.text + (item.SendGiftButton.gameObject.activeSelf ? "  [send]" : "") + (item.AcceptGiftButton.gameObject.activeSelf ? "  [accept]" : ""));
			}
		}
	}
}
