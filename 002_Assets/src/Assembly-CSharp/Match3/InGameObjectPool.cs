/*
 * Keeps inactive copies of chosen prefabs, keyed by prefab name, for reuse. Init is a coroutine
 * that builds 50 copies per prefab through GameLibrary, one prefab per frame. Getting takes a
 * pooled copy if any remain and instantiates otherwise. DestroyObject returns any object whose
 * name maps to a key, so a pool can grow past 50.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameObjectPool : MonoBehaviour
{
	public List<GameObject> PooledObjects;

	public static InGameObjectPool Instance;

	private readonly Dictionary<string, List<GameObject>> objectPool = new Dictionary<string, List<GameObject>>();

	private void Awake()
	{
		Instance = this;
	}

	public IEnumerator Init()
	{
		foreach (GameObject pooledObject in PooledObjects)
		{
			objectPool.Add(pooledObject.name, new List<GameObject>(50));
			for (int i = 0; i < 50; i++)
			{
				GameObject gameObject = Object.Instantiate(GameLibrary.Instance.GameObjects[pooledObject.name]);
				gameObject.SetActive(value: false);
				gameObject.transform.SetParent(base.gameObject.transform);
				objectPool[pooledObject.name].Add(gameObject);
			}
			yield return null;
		}
	}

	public GameObject GetFromPoolOrInstantiate(GameObject gameObject, Vector3 pos, Quaternion rotation)
	{
		if (objectPool.ContainsKey(gameObject.name) && objectPool[gameObject.name].Count > 0)
		{
			GameObject result = objectPool[gameObject.name][0];
			objectPool[gameObject.name].RemoveAt(0);
			result.transform.SetPositionAndRotation(pos, rotation);
			result.SetActive(value: true);
			return result;
		}
		return Object.Instantiate(gameObject, pos, rotation);
	}

	public void DestroyObject(GameObject gameObject)
	{
		// Unity names copies "Name(Clone)", so removing that suffix gives the prefab key. Pooled
		// objects must implement IPoolableObject so they can be reset.
		string key = gameObject.name.Replace("(Clone)", string.Empty);
		if (objectPool.ContainsKey(key))
		{
			gameObject.SetActive(value: false);
			IPoolableObject poolable = gameObject.GetInterface<IPoolableObject>();
			poolable.Reset();
			objectPool[key].Add(gameObject);
		}
		else
		{
			Object.Destroy(gameObject);
		}
	}
}
