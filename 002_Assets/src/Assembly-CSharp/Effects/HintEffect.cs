using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class HintEffect
{
	public static GameObject BuildHintEffect(List<M3BaseTile> tiles, List<M3BaseObject> animatedObjects)
	{
		animatedObjects.Clear();
		List<Vector2[]> list = new List<Vector2[]>();
		List<Vector2[]> list2 = null;
		if (tiles.Count == 2)
		{
			BuildEdgeList(tiles, list);
			list2 = SortEdgeList(list);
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
			FindSwapTileAndMoveTile(tiles, out var swapTile, out var moveTile);
			List<M3BaseTile> list3 = new List<M3BaseTile>(tiles);
			list3.Add(swapTile);
			list3.Remove(moveTile);
			BuildEdgeList(list3, list);
			list2 = SortEdgeList(list);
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
			List<M3BaseTile> list4 = list3.Where((M3BaseTile t) => t != swapTile).ToList();
			foreach (M3BaseTile item in list4)
			{
				item.currentObject.GraphicsAnimation(CandyAnimator.AnimationType.HintWiggle);
				animatedObjects.Add(item.currentObject);
			}
			animatedObjects.Add(moveTile.currentObject);
		}
		GameObject obj = Object.Instantiate(Resources.Load("HintEffectObject")) as GameObject;
		HintEffectObject component = obj.GetComponent<HintEffectObject>();
		component.Set(list2);
		return obj;
	}

	private static void FindSwapTileAndMoveTile(List<M3BaseTile> tiles, out M3BaseTile swapTile, out M3BaseTile moveTile)
	{
		swapTile = null;
		moveTile = null;
		int num = 0;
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
					int num2 = 0;
					int num3 = 0;
					foreach (M3BaseTile item in tiles)
					{
						if (!(item == tile))
						{
							if (item.gridX == neighbour.gridX)
							{
								num3++;
							}
							if (item.gridY == neighbour.gridY)
							{
								num2++;
							}
						}
					}
					if (num2 > num || num3 > num)
					{
						num = Mathf.Max(num2, num3);
						moveTile = tile;
						swapTile = neighbour;
					}
				}
			}
		}
	}

	private static void BuildEdgeList(List<M3BaseTile> tiles, List<Vector2[]> edgeList)
	{
		float tileSize = Match3Grid.Instance.TileSize;
		float num = tileSize / 2f;
		foreach (M3BaseTile t in tiles)
		{
			if (!tiles.Any((M3BaseTile t1) => t1.gridY == t.gridY + 1 && t1.gridX == t.gridX))
			{
				Vector3 position = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position.x + num, position.y - num),
					new Vector2(position.x - num, position.y - num)
				});
			}
			if (!tiles.Any((M3BaseTile t1) => t1.gridY == t.gridY - 1 && t1.gridX == t.gridX))
			{
				Vector3 position2 = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position2.x - num, position2.y + num),
					new Vector2(position2.x + num, position2.y + num)
				});
			}
			if (!tiles.Any((M3BaseTile t1) => t1.gridX == t.gridX - 1 && t1.gridY == t.gridY))
			{
				Vector3 position3 = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position3.x - num, position3.y - num),
					new Vector2(position3.x - num, position3.y + num)
				});
			}
			if (!tiles.Any((M3BaseTile t1) => t1.gridX == t.gridX + 1 && t1.gridY == t.gridY))
			{
				Vector3 position4 = t.gameObject.transform.position;
				edgeList.Add(new Vector2[2]
				{
					new Vector2(position4.x + num, position4.y + num),
					new Vector2(position4.x + num, position4.y - num)
				});
			}
		}
	}

	private static List<Vector2[]> SortEdgeList(List<Vector2[]> edgeList)
	{
		List<Vector2[]> list = new List<Vector2[]>();
		Vector2[] currentEdge = edgeList[0];
		edgeList.Remove(currentEdge);
		list.Add(currentEdge);
		int count = edgeList.Count;
		for (int i = 0; i < count; i++)
		{
			Vector2[] array = edgeList.First((Vector2[] e) => e[0].x == currentEdge[1].x && e[0].y == currentEdge[1].y);
			list.Add(array);
			edgeList.Remove(array);
			currentEdge = array;
		}
		return list;
	}
}
