/*
 * The entrance of a teleport pair. It never holds objects, and its exit tile is looked up from the
 * "link" coordinates in its settings.
 */
using UnityEngine;
using Assets.Tiles;
using Newtonsoft.Json.Linq;

public class TeleportIn : M3BaseTile, ISettingsObject
{
	public int OutXPosition;
	public int OutYPosition;

	private bool firstSpawn;


	public override bool AllowsObjects()
	{
		return false;
	}

	public override bool AllowsObjects(M3BaseObject obj)
	{
		return false;
	}

	public M3BaseTile GetOutPosition()
	{
		return Match3Grid.Instance.grid[OutXPosition][OutYPosition];
	}

	public void DeserializeSettings(JObject settings)
	{
		OutXPosition = settings["link"].Value<int>("x");
		OutYPosition = settings["link"].Value<int>("y");
	}
}
