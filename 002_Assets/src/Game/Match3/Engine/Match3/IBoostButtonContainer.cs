/// <summary>
/// Handles a click on a boost button container and returns a bool.
/// </summary>
public interface IBoostButtonContainer
{
	bool OnClick();
}
