/*
 * Starts the world map music track when the scene starts.
 */
using UnityEngine;

public class InitMusic : MonoBehaviour
{
	private void Start()
	{
		CBMusicManager.Instance.Play("music_worldmap", 0.2f, false, false, 0f);
	}
}
