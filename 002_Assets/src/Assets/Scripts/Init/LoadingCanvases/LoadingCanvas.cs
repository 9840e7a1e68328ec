/*
 * Holds inspector-set loading screens: a default set and ones for match-3 scenes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingCanvas : MonoBehaviour
{
	public GameObject[] DefaultLoadingScreen;

	public List<GameObject> Match3SceneLoadingScreens;
}
