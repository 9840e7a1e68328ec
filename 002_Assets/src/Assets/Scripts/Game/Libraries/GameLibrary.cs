/*
 * Lazily created singleton that turns its inspector-filled arrays of game objects, sprites and
 * popups into dictionaries keyed by name. The first access to Instance loads the "GameLibrary"
 * prefab from Resources, builds the lookups in Init and keeps the object across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLibrary : MonoBehaviour {
	private static GameLibrary inst;
	public GameObject[] GameObjectArray;

	public Sprite[] SpriteArray;

	public GameObject[] PopupArray;

	public Dictionary<string, Sprite> Sprites;
	public Dictionary<string, GameObject> GameObjects;
	public Dictionary<string, GameObject> Popups;
	public static GameLibrary Instance
	{
		get
		{
			if(inst == null)
			{
				inst = ((GameObject)Instantiate(Resources.Load<GameObject>("GameLibrary"))).GetComponent<GameLibrary>();
				inst.Init();
				DontDestroyOnLoad(inst);
			}
			return inst;
		}
	}

	void Init () {
		Sprites = new Dictionary<string, Sprite>();
		GameObjects = new Dictionary<string, GameObject>();
		Popups = new Dictionary<string, GameObject>();
		foreach(GameObject go in GameObjectArray)
		{
			// Null slots are skipped; two entries with the same name make Dictionary.Add throw.
			if(go == null)
				continue;
			GameObjects.Add(go.name, go);
		}
		foreach(Sprite sprite in SpriteArray)
		{
			if(sprite == null)
				continue;
			Sprites.Add(sprite.name, sprite);
		}
		foreach(GameObject popup in PopupArray)
		{
			if(popup == null)
				continue;
			Popups.Add(popup.name, popup);
		}
	}
}
