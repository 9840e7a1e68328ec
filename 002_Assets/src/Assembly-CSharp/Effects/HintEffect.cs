/*
 * Builds the hint for a possible move. It picks which board tiles to animate, traces the outline
 * of the tiles that would form the match, and spawns a HintEffectObject that runs a marker around
 * that outline. BuildHintEffect drives the flow: for hints of more than two tiles it first calls
 * FindSwapTileAndMoveTile. It then calls BuildEdgeList to turn each outer tile side into a
 * directed edge, and SortEdgeList to chain those edges into one loop. Neighbours and tile size
 * come from the shared Match3Grid instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class HintEffect
{
	/// <summary>
	/// Clears animatedObjects, refills it with each object it starts animating, and returns the
	/// instantiated effect object.
	/// </summary>
	public static GameObject BuildHintEffect(List<M3BaseTile> tiles, List<M3BaseObject> animatedObjects)
	{
		animatedObjects.Clear();
		List<Vector2[]> edges = new List<Vector2[]>();
		List<Vector2[]> sortedEdges = null;
		// Two tiles mean a direct swap: the outline covers both tiles, and each one bounces 0.1
		// toward the other. Grid Y grows downward on screen, so the tile with the smaller gridY
		// bounces with a negative y offset.
		if (tiles.Count == 2)
		{
			BuildEdgeList(tiles, edges);
			sortedEdges = SortEdgeList(edges);
			if (tiles[0].gridX - tiles[1].gridX < 0)
			{
				tiles[0].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0.1f, 0f, 0f));
				tiles[1].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(-0.1f, 0f, 0f));
			}
			else if (tiles[0].gridX - tiles[1].gridX > 0)
			{
				tiles[0].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(-0.1f, 0f, 0f));
				tiles[1].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0.1f, 0f, 0f));
			}
			else if (tiles[0].gridY - tiles[1].gridY < 0)
			{
				tiles[0].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0f, -0.1f, 0f));
				tiles[1].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0f, 0.1f, 0f));
			}
			else if (tiles[0].gridY - tiles[1].gridY > 0)
			{
				tiles[0].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0f, 0.1f, 0f));
				tiles[1].currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0f, -0.1f, 0f));
			}
			animatedObjects.Add(tiles[0].currentObject);
			animatedObjects.Add(tiles[1].currentObject);
		}
		else
		{
			// Otherwise one tile is out of line. The outline is drawn around the shape after the
			// move, with swapTile in place of moveTile, and moveTile bounces 0.3 toward swapTile.
			FindSwapTileAndMoveTile(tiles, out var swapTile, out var moveTile);
			List<M3BaseTile> hintTiles = new List<M3BaseTile>(tiles);
			hintTiles.Add(swapTile);
			hintTiles.Remove(moveTile);
			BuildEdgeList(hintTiles, edges);
			sortedEdges = SortEdgeList(edges);
			if (moveTile.gridX - swapTile.gridX < 0)
			{
				moveTile.currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0.3f, 0f, 0f));
			}
			else if (moveTile.gridX - swapTile.gridX > 0)
			{
				moveTile.currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(-0.3f, 0f, 0f));
			}
			else if (moveTile.gridY - swapTile.gridY < 0)
			{
				moveTile.currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0f, -0.3f, 0f));
			}
			else if (moveTile.gridY - swapTile.gridY > 0)
			{
				moveTile.currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintBounce, new Vector3(0f, 0.3f, 0f));
			}
			// Leaving out swapTile leaves the input tiles other than moveTile, and those wiggle.
			// moveTile is added last so that animatedObjects holds every object set moving.
			List<M3BaseTile> wiggledTiles = hintTiles.Where((M3BaseTile t) => t != swapTile).ToList();
			foreach (M3BaseTile item in wiggledTiles)
			{
				item.currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintWiggle);
				animatedObjects.Add(item.currentObject);
			}
			animatedObjects.Add(moveTile.currentObject);
		}
		// The prefab is loaded by resource name, and Set receives the chained edge loop.
		GameObject obj = Object.Instantiate(Resources.Load("HintEffectObject")) as GameObject;
		HintEffectObject component = obj.GetComponent<HintEffectObject>();
		component.Set(sortedEdges);
		return obj;
	}

	/// <summary>
	/// Chooses the move that lines up the most tiles. Only tiles with no neighbour in the set are
	/// candidates. For each neighbour of a candidate that also touches another set tile, it counts
	/// the other set tiles sharing that neighbour's row or column. Example: with set
	/// (0,0),(1,0),(2,1) and neighbour (2,0) of (2,1), sameRow is 2, so moveTile is (2,1) and
	/// swapTile is (2,0). Because the comparison is strict, ties keep the first pair found. Both
	/// outputs stay null if no candidate qualifies.
	/// </summary>
	private static void FindSwapTileAndMoveTile(List<M3BaseTile> tiles, out M3BaseTile swapTile, out M3BaseTile moveTile)
	{
		swapTile = null;
		moveTile = null;
		int longestLine = 0;
		foreach (M3BaseTile tile in tiles)
		{
			if (GridExtensions.GetNeighbours(Match3Grid.Instance.grid, tile).Any(tiles.Contains))
			{
				continue;
			}
			foreach (M3BaseTile neighbour in GridExtensions.GetNeighbours(Match3Grid.Instance.grid, tile))
			{
				foreach (M3BaseTile neighbour2 in GridExtensions.GetNeighbours(Match3Grid.Instance.grid, neighbour))
				{
					if (neighbour2 == tile || !tiles.Contains(neighbour2))
					{
						continue;
					}
					int sameRow = 0;
					int sameColumn = 0;
					foreach (M3BaseTile item in tiles)
					{
						if (!(item == tile))
						{
							if (item.gridX == neighbour.gridX)
							{
								sameColumn++;
							}
							if (item.gridY == neighbour.gridY)
							{
								sameRow++;
							}
						}
					}
					if (sameRow > longestLine || sameColumn > longestLine)
					{
						longestLine = Mathf.Max(sameRow, sameColumn);
						moveTile = tile;
						swapTile = neighbour;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds one directed edge for each tile side with no set tile beyond it, so sides shared by two
	/// set tiles drop out. The top runs left to right, the right side top to bottom, the bottom
	/// right to left and the left side bottom to top, so consecutive outline edges meet end to
	/// start. Example: one tile at (0,0) with TileSize 1 gives four edges around the square from
	/// (-0.5,-0.5) to (0.5,0.5).
	/// </summary>
	private static void BuildEdgeList(List<M3BaseTile> tiles, List<Vector2[]> edgeList)
	{
		float tileSize = Match3Grid.Instance.TileSize;
		float halfTileSize = tileSize / 2f;
		foreach (M3BaseTile t in tiles)
		{
			// A tile at gridY + 1 lies below on screen, so this edge is the lower side.
			if (!tiles.Any((M3BaseTile t1) => t1.gridY == t.gridY + 1 && t1.gridX == t.gridX))
			{
				Vector3 position = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position.x + halfTileSize, position.y - halfTileSize),
					new Vector2(position.x - halfTileSize, position.y - halfTileSize)
				});
			}
			if (!tiles.Any((M3BaseTile t1) => t1.gridY == t.gridY - 1 && t1.gridX == t.gridX))
			{
				Vector3 position2 = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position2.x - halfTileSize, position2.y + halfTileSize),
					new Vector2(position2.x + halfTileSize, position2.y + halfTileSize)
				});
			}
			if (!tiles.Any((M3BaseTile t1) => t1.gridX == t.gridX - 1 && t1.gridY == t.gridY))
			{
				Vector3 position3 = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position3.x - halfTileSize, position3.y - halfTileSize),
					new Vector2(position3.x - halfTileSize, position3.y + halfTileSize)
				});
			}
			if (!tiles.Any((M3BaseTile t1) => t1.gridX == t.gridX + 1 && t1.gridY == t.gridY))
			{
				Vector3 position4 = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position4.x + halfTileSize, position4.y + halfTileSize),
					new Vector2(position4.x + halfTileSize, position4.y - halfTileSize)
				});
			}
		}
	}

	/// <summary>
	/// Chains the edges by repeatedly taking the one whose start equals the current end, compared
	/// with exact float equality. It removes edges from the list passed in and needs at least one
	/// edge. First throws if no remaining edge continues the chain. Example: two side-by-side tiles
	/// give 6 edges; the first is taken, then the loop runs 5 times.
	/// </summary>
	private static List<Vector2[]> SortEdgeList(List<Vector2[]> edgeList)
	{
		List<Vector2[]> sortedEdges = new List<Vector2[]>();
		Vector2[] currentEdge = edgeList[0];
		edgeList.Remove(currentEdge);
		sortedEdges.Add(currentEdge);
		int count = edgeList.Count;
		for (int i = 0; i < count; i++)
		{
			Vector2[] nextEdge = edgeList.First((Vector2[] e) => e[0].x == currentEdge[1].x && e[0].y == currentEdge[1].y);
			sortedEdges.Add(nextEdge);
			edgeList.Remove(nextEdge);
			currentEdge = nextEdge;
		}
		return sortedEdges;
	}
}
