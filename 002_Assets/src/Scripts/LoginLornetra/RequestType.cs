// A GiftInfo is a gift a friend sent, or a request a friend made (saved as its int value by GiftingFacade).
public enum RequestType
{
	Gift,
	Request
}
