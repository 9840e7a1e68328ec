// Who speaks in a tutorial dialog (UITutorialDialog shows that character).
public enum TutorialAvatarImages
{
	/// <summary>
	/// Members number from 0 in this order, so reordering them changes each value.
	/// </summary>
	Marshall,
	Ellie,
	CandyKing
}
