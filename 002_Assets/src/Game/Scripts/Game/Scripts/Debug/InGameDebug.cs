using System.Collections.Generic;
using UnityEngine;

// Debug switches of a development build: the level list that DebugGUI steps through, and the auto-play bot flag
// that lets end-of-level popups close by themselves.
public class InGameDebug : MonoBehaviour
{
	private const string LevelLocation = "JSON/zip/level";

	public static bool AutoPlay;
	public static int curIndex;

	private static InGameDebug instance;

	public List<int> levelIndices = new List<int>();
	public int maxLevel;

	public static InGameDebug Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<InGameDebug>();
			}
			if (instance == null)
			{
				instance = new GameObject("InGameDebug").AddComponent<InGameDebug>();
			}
			return instance;
		}
	}

	// Every level the game holds, unless the scene set the list.
	private void Awake()
	{
		if (levelIndices.Count == 0)
		{
			for (int level = 1; Resources.Load(LevelLocation + level) != null; level++)
			{
				levelIndices.Add(level);
			}
		}
		maxLevel = levelIndices.Count;
	}
}
