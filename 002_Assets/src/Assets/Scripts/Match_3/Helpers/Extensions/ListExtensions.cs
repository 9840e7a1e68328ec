/*
 * List helpers: an in-place random shuffle, a grouping of tiles into rings by distance from an
 * origin tile, and a private key sort for tile dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ListExtensions
{
	/// <summary>
	/// In-place Fisher–Yates shuffle. Random.Range's int overload excludes its upper bound, so
	/// passing n + 1 lets index equal n and lets an element stay where it is.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		int n = list.Count;
		while (n > 1)
		{
			n--;
			int index = Random.Range(0, n + 1);
			T value = list[index];
			list[index] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Buckets tiles by Chebyshev distance 0 to 19 from origin and drops empty buckets, so a result
	/// index is not the distance. Distances 0, 2 and 3 come back at indices 0, 1 and 2.
	/// </summary>
	public static List<List<M3BaseTile>> GetFromOrigin(this List<M3BaseTile> list, M3BaseTile origin)
	{
		List<M3BaseTile>[] tilesByDistance = new List<M3BaseTile>[20];
		foreach (M3BaseTile item in list)
		{
			int dx = Mathf.Abs(item.gridX - origin.gridX);
			int dy = Mathf.Abs(item.gridY - origin.gridY);
			int distance = Mathf.Max(dx, dy);
			if (tilesByDistance[distance] == null)
			{
				tilesByDistance[distance] = new List<M3BaseTile>();
			}
			tilesByDistance[distance].Add(item);
		}
		return tilesByDistance.Where((List<M3BaseTile> r) => r != null).ToList();
	}

	private static Dictionary<int, List<M3BaseTile>> sortDictionary(Dictionary<int, List<M3BaseTile>> members)
	{
		List<KeyValuePair<int, List<M3BaseTile>>> list = members.ToList();
		list.Sort((KeyValuePair<int, List<M3BaseTile>> firstPair, KeyValuePair<int, List<M3BaseTile>> nextPair) => firstPair.Key.CompareTo(nextPair.Key));
		return list.ToDictionary((KeyValuePair<int, List<M3BaseTile>> keyItem) => keyItem.Key, (KeyValuePair<int, List<M3BaseTile>> valueItem) => valueItem.Value);
	}
}
