using Newtonsoft.Json.Linq;

/// <summary>
/// A tile or object that the level places on a grid cell: its prefab's name, the cell and its settings.
/// </summary>
public class SpawnInfo
{
	public string prefab;
	public int x;
	public int y;
	/// <summary>
	/// Settings and prefab stay null, and x and y stay 0, until assigned.
	/// </summary>
	public JObject Settings;
}
