// Popup to ask Facebook friends who play for a life (popups/AskFriendsForLifeCanvas, opened by OutOfLivesUI.AskFriends):
// the ingredient popup's friend list and request, with the life's message and gift type.
internal class AskFriendsForLifeUI : AskFriendsForIngredientUI
{
	protected override string Message()
	{
		return LocalizationManager.GetString("facebook_ask_life_message");
	}

	protected override int GiftType()
	{
		return (int)GiftTypes.Lives;
	}
}
