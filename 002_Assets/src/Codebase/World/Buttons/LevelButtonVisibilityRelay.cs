/*
 * Passes renderer visibility changes to LevelButtonGraphics, which shows or hides the button
 * visuals.
 */
using UnityEngine;

public class LevelButtonVisibilityRelay : MonoBehaviour {
	public LevelButtonGraphics Graphics;

	void OnBecameVisible()
	{
		Graphics.BecameVisible();
	}

	void OnBecameInvisible()
	{
		Graphics.BecameInvisible();
	}
}
