/*
 * Creates a friend selector limited to friends who play when the popup wakes, shows the
 * ingredient's localized name after SetIngredient, and on Ask sends one gift request to the ticked
 * friends. Message and GiftType are the parts a subclass overrides; the base versions read the
 * ingredient stored by SetIngredient.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Popup to ask Facebook friends who play for an ingredient the player lacks (opened by SecondaryMechanicUI.AskFriends).
internal class AskFriendsForIngredientUI : UIBasePopupMenu
{
	public FriendSelectorUI FriendSelectorPrefab;
	public Transform FriendSelectorContainer;
	public Text IngredientText;

	private FriendSelectorUI friendSelector;
	private Ingredient ingredient;
	/// <summary>
	/// Set by the first Ask that has friends and never reset here, so further presses send nothing.
	/// </summary>
	private bool requestSent;

	public override void Awake()
	{
		friendSelector = (FriendSelectorUI)Instantiate(FriendSelectorPrefab);
		friendSelector.transform.SetParent(FriendSelectorContainer);
		friendSelector.transform.localPosition = Vector3.zero;
		friendSelector.transform.localScale = Vector3.one;
		friendSelector.Init(null, true, true);
		friendSelector.FilterPlayingFriends();
		friendSelector.HideFilter();
		base.Awake();
	}

	public void SetIngredient(Ingredient ingredient)
	{
		this.ingredient = ingredient;
		if (IngredientText != null)
		{
			IngredientText.text = LocalizationManager.GetString(IngredientKey());
		}
	}

	public void Ask()
	{
		List<FacebookFriend> friends = friendSelector.GetSelectedFriends();
		if (requestSent || friends.Count == 0)
		{
			return;
		}
		requestSent = true;
		// The popup closes once the request answers, whether it succeeded or not.
		Assets.Account.Account.Instance.Gifting.SendGiftRequests(friends, Message(), GiftType(), success => Close());
	}

	protected virtual string Message()
	{
		return LocalizationManager.GetFormattedString("facebook_ask_ingredient_message", LocalizationManager.GetString(IngredientKey()));
	}

	protected virtual int GiftType()
	{
		return (int)ingredient;
	}

	private string IngredientKey()
	{
		switch (ingredient)
		{
			case Ingredient.ChocolateBar: return "ingredient_chocolate_name";
			case Ingredient.Cherry: return "ingredient_cherry_name";
			// Any other value, SugarBowl among them, gets the sugar bowl name.
			default: return "ingredient_sugarbowl_name";
		}
	}
}
