/*
 * Core match-three operations: initialisation, swapping tiles, finding hints, using boosts, and
 * access to the generator and grid filler.
 */
using System.Collections.Generic;

public interface IM3Game
{
	void InitGame();
	bool SwapTiles(M3BaseTile from, M3BaseTile to);
	List<List<M3BaseTile>> FindHints();
	void UseBoost(M3BaseTile tile, IngameBoosts boost);
	M3ObjectGenerator GetGenerator();
	IM3GridFiller GetGridFiller();
}
