/// <summary>
/// Objects that can be pooled must restore their state through Reset.
/// </summary>
public interface IPoolableObject
{
	void Reset();
}
