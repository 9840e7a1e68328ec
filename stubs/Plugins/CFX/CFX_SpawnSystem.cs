// Stand-in for Cartoon FX's CFX_SpawnSystem: pools effect objects by name; an object the game has deactivated is handed out again.
using System.Collections.Generic;
using UnityEngine;

public static class CFX_SpawnSystem
{
	static readonly Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

	// The prefab is the Resources prefab of that name (or under "effects/"); an effect without one is a bare object of that name.
	public static GameObject GetNextObject(string name, bool activate = true)
	{
		return GetNextObject(name, null, activate);
	}

	public static GameObject GetNextObject(GameObject prefab, bool activate = true)
	{
		return GetNextObject(prefab.name, prefab, activate);
	}

	static GameObject GetNextObject(string name, GameObject prefab, bool activate)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(name, out pool))
			pools[name] = pool = new List<GameObject>();
		pool.RemoveAll(o => o == null);
		GameObject next = pool.Find(o => !o.activeSelf);
		if (next == null)
		{
			prefab = prefab ?? Resources.Load<GameObject>(name) ?? Resources.Load<GameObject>("effects/" + name);
			next = prefab != null ? Object.Instantiate(prefab) : new GameObject(name);
			pool.Add(next);
		}
		next.SetActive(activate);
		return next;
	}
}
