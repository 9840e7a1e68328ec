/// <summary>
/// Tile colours, with WILDCARD fixed at 100, and a spawn entry pairing a colour with a chance.
/// </summary>
public enum M3Color
{
	NONE,
	RED,
	BLUE, 
	YELLOW, 
	GREEN, 
	ORANGE, 
	PURPLE,
	WILDCARD = 100,
}

public struct M3ObjectSpawn
{
	public M3Color color;
	public int chance;

}
