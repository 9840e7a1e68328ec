/// <summary>
/// A Facebook friend who can be invited: id, name and picture URL.
/// </summary>
public struct InvitableFriend
{
	public string Id;
	public string Name;
	public string PictureUrl;
}
