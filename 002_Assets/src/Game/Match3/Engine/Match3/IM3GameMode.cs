/*
 * A game mode configured from JSON settings that supplies minimum matches, the tile prefab and its
 * colours. The factory resolves a mode by identifier.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public interface IM3GameMode
{
	void InitGame(JObject settings);
	int MIN_MATCHES();
	string StandardTilePrefab { get; }
	List<M3Color> GetColors();
}

public interface IM3GameModeFactory
{
	IM3GameMode Get(string gameModeIndentifier);
}
