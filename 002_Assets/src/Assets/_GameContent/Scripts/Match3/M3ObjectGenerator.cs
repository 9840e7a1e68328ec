/*
 * Creates board objects from prefab names and draws spawn colours by weight. The constructor can
 * seed Unity's global random generator and fills spawnList with each colour repeated by its
 * chance, so GetNext favours heavier colours; AddColor and RemoveColor shift those weights later.
 * GetObject resolves random names, takes an instance from InGameObjectPool when present or
 * instantiates one, parents it under the grid's object container and colours it afterwards when
 * setRandomColor asks for it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class M3ObjectGenerator
{
    public const string objectLocation = "objects/";
    /// <summary>
    /// One entry per unit of weight: red with chance 3 and blue with 1 give four entries and red on
    /// 3 of 4 draws.
    /// </summary>
    private List<M3Color> spawnList = new List<M3Color>();
    /// <summary>
    /// Set while a prefab name is resolved and cleared once the new object is coloured, so it only
    /// carries between steps of one GetObject call.
    /// </summary>
    private bool setRandomColor = false;

    public M3ObjectGenerator(int? seed, params M3ObjectSpawn[] s)
    {
        if (s == null || s.Length <= 1)
            throw new System.Exception("You need to specify at least 2 colors to generate");

        // UnityEngine.Random is global, so every later Random call in the game follows this seed.
        if (seed.HasValue)
            UnityEngine.Random.seed = seed.Value;

        foreach (M3ObjectSpawn si in s)
        {
            for (int j = 0; j < si.chance; j++)
            {
                spawnList.Add(si.color);
            }
        }
    }

    public M3BaseObject GetObject(string prefab)
    {
        // The "special/" prefix is removed so the name matches the GameLibrary key.
        if (prefab.Contains("special/"))
        {
            prefab = prefab.Replace("special/", String.Empty);
        }

        if (prefab == "random_special_candy")
	    {
		    prefab = CreateRandomSpecialCandy();
	    }

        if (prefab == "random_candy_bag")
        {
            prefab = "CandyBag";
            setRandomColor = true;
        }

        if (!GameLibrary.Instance.GameObjects.ContainsKey(prefab))
        {
            Debug.LogError("prefab not found: " + prefab);
        }

        GameObject newEntity = null;
        
        if (InGameObjectPool.Instance != null)
        {
            newEntity = InGameObjectPool.Instance.GetFromPoolOrInstantiate(
                GameLibrary.Instance.GameObjects[prefab],
                Vector3.zero, Quaternion.identity);
        }
        else
        {
            newEntity = UnityEngine.GameObject.Instantiate(GameLibrary.Instance.GameObjects[prefab],
                Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
        }

        M3BaseObject obj = newEntity.GetComponent<M3BaseObject>();
        obj.transform.parent = Match3Grid.Instance.objectContainer.transform;
        
        if (setRandomColor)
        {
            obj.color = SetRandomColorToObject();
            setRandomColor = false;
        }

        return obj;
    }
    
    /// <summary>
    /// Returns the component on the stored library object; no instance is created.
    /// </summary>
    public M3BaseObject PeekObject(string prefab)
    {
        if (prefab.Contains("special/"))
        {
            prefab = prefab.Replace("special/", String.Empty);
        }
        
        if (!GameLibrary.Instance.GameObjects.ContainsKey(prefab))
        {
            Debug.LogError("prefab not found: " + prefab);
        }

        var newEntity = GameLibrary.Instance.GameObjects[prefab];

        M3BaseObject obj = newEntity.GetComponent<M3BaseObject>();

        return obj;
    }

    public M3Color GetNext()
    {
        return spawnList[UnityEngine.Random.Range(0, spawnList.Count)];
    }

    public void AddColor(int num, M3Color color)
    {
        for (int i = 0; i < num; i++)
        {
            spawnList.Add(color);
        }
    }

    /// <summary>
    /// Removes up to num copies and stops early once none remain.
    /// </summary>
    public void RemoveColor(int num, M3Color color)
    {
        for (int i = 0; i < num; i++)
        {
            if (!spawnList.Contains(color))
                break;

            spawnList.Remove(color);
        }
    }
    
    private string CreateRandomSpecialCandy()
    {
        string[] bombs = new string[]
        {
            "ColorBomb",
            "HorizontalBlast",
            "Exploding",
            "XBlast",
            "VerticalBlast"
        };

        var randomBombIndex = UnityEngine.Random.Range(0, bombs.Length);
        var objectname = bombs[randomBombIndex];

        if (objectname != "ColorBomb")
        {
            setRandomColor = true;
        }

        return objectname;
    }

    private M3Color SetRandomColorToObject()
    {
        // The integer Range excludes its upper bound, so this yields 1 to 6.
        var randomColor = UnityEngine.Random.Range(1, 7);
        return (M3Color)randomColor;
    }
}
