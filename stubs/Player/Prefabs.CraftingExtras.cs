// The crafting and extras prefabs of the player stand-in: the settings popup, the bakery (SecondaryMechanicCanvas with
// its bowls, recipes and ingredients), the bakery's locked, ask-a-friend and recipe-complete popups; the prefab
// buttons' events (TapRelay); the rate-us popup (GameLibrary's RateUsPanel).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void CraftingExtras(Dictionary<string, Func<GameObject>> table)
		{
			table["SettingsCanvas"] = Settings;
			table["popups/SecondaryMechanicLockedCanvas"] = () => Closable(Popup<SecondaryMechanicLockedPopup>("SecondaryMechanicLockedCanvas"));
			table["popups/SecondaryMechanicCanvas"] = Bakery;
			table["popups/AskFriendsForIngredientCanvas"] = () =>
			{
				var ask = Popup<AskFriendsForIngredientUI>("AskFriendsForIngredientCanvas");
				ask.FriendSelectorPrefab = Resources.Load<GameObject>("FriendSelector").GetComponent<FriendSelectorUI>();
				ask.FriendSelectorContainer = Obj("FriendSelectorContainer", ask.gameObject).transform;
				ask.IngredientText = Obj("AskedIngredient", ask.gameObject).AddComponent<Text>();
				Tap(Obj("AskButton", ask.gameObject), ask, "Ask");
				return Closable(ask);
			};
			table["RateUsPanel"] = () =>
			{
				var rate = Popup<RateUsPanel>("RateUsPanel");
				rate.dontAskAgain = Obj("DontAskAgain", rate.gameObject).AddComponent<Toggle>();
				Tap(Obj("RateButton", rate.gameObject), rate, "Rate");
				return Closable(rate);
			};
			table["popups/RecipeCompleteCanvas"] = () =>
			{
				var done = Popup<RecipeCompleteUI>("RecipeCompleteCanvas");
				// Its closing clip lasts half a second: the bakery that the tutorial's close shuts after 0.2 s waits for it.
				done.Animator.Events = new[] { "menu_out:OnClipEnd" };
				done.gameObject.AddComponent<ClipEnd>();
				done.Description = Obj("Description", done.gameObject).AddComponent<Text>();
				return Closable(done);
			};
		}

		static GameObject Closable(UIBasePopupMenu menu)
		{
			Tap(Obj("CloseButton", menu.gameObject), menu, "Close");
			return menu.gameObject;
		}

		/// <summary>The bakery: the three ingredients (amounts, ask a friend), two bowls with their recipes, time left and price.</summary>
		static GameObject Bakery()
		{
			var ui = Popup<SecondaryMechanicUI>("SecondaryMechanicCanvas");
			GameObject go = ui.gameObject;
			var ingredients = new List<IngredientUI>();
			foreach (Ingredient kind in new[] { Ingredient.Cherry, Ingredient.ChocolateBar, Ingredient.SugarBowl })
			{
				var item = Obj(kind.ToString(), go);
				item.AddComponent<Image>();
				var ingredient = item.AddComponent<IngredientUI>();
				ingredient.IngredientEnum = (int)kind;
				ingredient.SecondaryMechanicUI = ui;
				ingredient.Amount = Obj(kind + "Amount", item).AddComponent<Text>();
				ingredient.AskFriendButton = Obj(kind + "AskFriend", item);
				Tap(ingredient.AskFriendButton, ingredient, "AskFriends");
				ingredient.MovableIngredient = HiddenChild(kind + "Moving", item);
				ingredients.Add(ingredient);
			}
			ui.Bowl1 = Bowl("Bowl1", ui, ingredients);
			ui.Bowl2 = Bowl("Bowl2", ui, ingredients);
			ui.recipeUI1 = ui.Bowl1.RecipeUI;
			ui.recipeUI2 = ui.Bowl2.RecipeUI;
			ui.TutorialDialog = Obj("BakeryTutorialDialog", go).AddComponent<UITutorialDialog>();
			ui.TutorialDialog.gameObject.AddComponent<ScreenTapRelay>();
			ui.TutorialDialog.gameObject.SetActive(false);
			return Closable(ui);
		}

		static IngredientBowlUI Bowl(string name, SecondaryMechanicUI ui, List<IngredientUI> ingredients)
		{
			var bowl = Obj(name, ui.gameObject).AddComponent<IngredientBowlUI>();
			bowl.SecondaryMechanicUI = ui;
			bowl.Ingredients = ingredients;
			var recipe = Obj(name + "Recipe", bowl.gameObject).AddComponent<RecipeUI>();
			recipe.CollectedIngredients = new List<Ingredient>();
			recipe.Sprites = new List<Sprite> { Resources.Load<Sprite>("Cherry"), Resources.Load<Sprite>("ChocolateBar"), Resources.Load<Sprite>("SugarBowl") };
			recipe.IngredientRow1 = Row(recipe, 1);
			recipe.IngredientRow2 = Row(recipe, 2);
			recipe.IngredientRow3 = Row(recipe, 3);
			bowl.RecipeUI = recipe;
			bowl.ProgressContainer = Obj(name + "Progress", bowl.gameObject);
			bowl.TimeLeft = Obj(name + "TimeLeft", bowl.ProgressContainer).AddComponent<Text>();
			bowl.PriceObject = Obj(name + "Price", bowl.gameObject);
			bowl.PriceText = Obj(name + "PriceText", bowl.PriceObject).AddComponent<Text>();
			return bowl;
		}

		static List<Image> Row(RecipeUI recipe, int n)
		{
			var row = new List<Image>();
			for (int i = 1; i <= 3; i++)
			{
				row.Add(Obj("Row" + n + "Item" + i, recipe.gameObject).AddComponent<Image>());
			}
			return row;
		}

		static GameObject Settings()
		{
			var menu = Popup<UISettingsMenu>("SettingsCanvas");
			GameObject go = menu.gameObject;
			menu.SoundToggle = Toggle("SoundToggle", menu, "ToggleSound");
			menu.MusicToggle = Toggle("MusicToggle", menu, "ToggleMusic");
			menu.NotificationToggle = Toggle("NotificationToggle", menu, "ToggleNotifications");
			menu.SoundCheckmarkV = Checkmark("Sound", menu.SoundToggle);
			menu.MusicCheckmarkV = Checkmark("Music", menu.MusicToggle);
			menu.NotificationSoundCheckmarkV = Checkmark("Notifications", menu.NotificationToggle);
			menu.SupportIDText = Obj("SupportID", go).AddComponent<Text>();
			menu.VersionText = Obj("Version", go).AddComponent<Text>();
			menu.ToggleGameCenterButtonText = Obj("GooglePlay", go).AddComponent<Text>();
			Tap(menu.ToggleGameCenterButtonText.gameObject, menu, "ToogleGameCenter");
			menu.FacebookConnectedPanel = HiddenChild("FacebookConnected", go);
			menu.FacebookNameText = Obj("FacebookName", menu.FacebookConnectedPanel).AddComponent<Text>();
			menu.FacebookDisconnectedPanel = HiddenChild("FacebookDisconnected", go);
			Tap(Obj("ConnectButton", menu.FacebookDisconnectedPanel), menu, "ConnectToFacebook");
			menu.GameCenterPanel = HiddenChild("GooglePlayPanel", go);
			menu.AuthenticationIssuePanel = HiddenChild("AuthenticationIssue", go);
			Tap(Obj("CloseButton", go), menu, "Close");
			return go;
		}

		static Toggle Toggle(string name, Component target, string method)
		{
			var toggle = Obj(name, target.gameObject).AddComponent<Toggle>();
			Tap(toggle.gameObject, target, method);
			return toggle;
		}

		/// <summary>A toggle's check mark, shown while the setting is on.</summary>
		static GameObject Checkmark(string setting, Toggle toggle)
		{
			var mark = Obj(setting + "Checkmark", toggle.gameObject).AddComponent<Text>();
			mark.text = setting + " on";
			return mark.gameObject;
		}

		/// <summary>A button or toggle of a prefab calling its component's method, as the prefab's event would.</summary>
		static void Tap(GameObject button, Component target, string method)
		{
			var relay = button.AddComponent<TapRelay>();
			relay.Target = target;
			relay.Method = method;
		}
	}

	/// <summary>A prefab button's event (its target and method, a toggle passing its state), wired when the copy wakes.</summary>
	public class TapRelay : MonoBehaviour
	{
		public Component Target;
		public string Method;

		void Awake()
		{
			Scenes.Wire(gameObject, () =>
			{
				Toggle toggle = GetComponent<Toggle>();
				Target.GetType().GetMethod(Method).Invoke(Target, toggle != null ? new object[] { toggle.isOn } : null);
			});
		}
	}

	/// <summary>A prefab's tutorial dialog: a tap on it is a tap anywhere on the screen, which is what the dialog waits for.</summary>
	public class ScreenTapRelay : MonoBehaviour
	{
		void Awake()
		{
			Scenes.Wire(gameObject, () =>
			{
				Engine.PointerDown(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
				Engine.Frame();
				Engine.PointerUp();
			});
		}
	}

	/// <summary>A popup's closing clip of half a second: its end then removes the popup.</summary>
	public class ClipEnd : MonoBehaviour
	{
		void OnClipEnd()
		{
			StartCoroutine(End());
		}

		System.Collections.IEnumerator End()
		{
			yield return new WaitForSeconds(0.5f);
			SendMessage("OnAnimationRemove");
		}
	}
}
