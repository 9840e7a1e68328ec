/*
 * The exit of a teleport pair, placed over a standard tile that it creates. Its "link" settings
 * give the coordinates of the entrance tile.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class TeleportOut : M3BaseTile, ISettingsObject
{

	public int InXPosition;
	public int InYPosition;

	public override void SetGridPosition(int x, int y)
	{
		if (UnderlyingTile == null)
		{
			UnderlyingTile = CreateStandard(x, y);
			PlaceUnderlying(UnderlyingTile, x, y);
		}
		base.SetGridPosition(x, y);
	}

	public TeleportIn GetInTeleport()
	{
		return Match3Grid.Instance.grid[InXPosition][InYPosition] as TeleportIn;
	}

	public M3BaseTile GetTeleportNeighbour()
	{
		// Needs InYPosition ≥ 1. DigDugTile treats this tile as adjacent to whatever lies under
		// the exit.
		return Match3Grid.Instance.grid[InXPosition][InYPosition - 1];
	}

	public void DeserializeSettings(JObject settings)
	{
		InXPosition = settings["link"].Value<int>("x");
		InYPosition = settings["link"].Value<int>("y");
	}

}
