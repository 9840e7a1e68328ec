/// <summary>
/// The scores a level needs for its first, second and third star.
/// </summary>
public class StarScore
{
	/// <summary>
	/// Each threshold stays 0 until it is assigned.
	/// </summary>
	public int First;
	public int Second;
	public int Third;
}
