using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ListExtensions
{
	public static void Shuffle<T>(this IList<T> list)
	{
		int num = list.Count;
		while (num > 1)
		{
			num--;
			int index = Random.Range(0, num + 1);
			T value = list[index];
			list[index] = list[num];
			list[num] = value;
		}
	}

	public static List<List<M3BaseTile>> GetFromOrigin(this List<M3BaseTile> list, M3BaseTile origin)
	{
		List<M3BaseTile>[] array = new List<M3BaseTile>[20];
		foreach (M3BaseTile item in list)
		{
			int num = Mathf.Abs(item.gridX - origin.gridX);
			int num2 = Mathf.Abs(item.gridY - origin.gridY);
			int num3 = Mathf.Max(num, num2);
			if (array[num3] == null)
			{
				array[num3] = new List<M3BaseTile>();
			}
			array[num3].Add(item);
		}
		return array.Where((List<M3BaseTile> r) => r != null).ToList();
	}

	private static Dictionary<int, List<M3BaseTile>> sortDictionary(Dictionary<int, List<M3BaseTile>> members)
	{
		List<KeyValuePair<int, List<M3BaseTile>>> list = members.ToList();
		list.Sort((KeyValuePair<int, List<M3BaseTile>> firstPair, KeyValuePair<int, List<M3BaseTile>> nextPair) => firstPair.Key.CompareTo(nextPair.Key));
		return list.ToDictionary((KeyValuePair<int, List<M3BaseTile>> keyItem) => keyItem.Key, (KeyValuePair<int, List<M3BaseTile>> valueItem) => valueItem.Value);
	}
}
