/*
 * Forwards Unity mouse events from this object's collider to the assigned Graphics.
 */
using UnityEngine;

public class LevelButtonGraphicsButtonRelay : MonoBehaviour {

	public LevelButtonGraphics Graphics;

	void OnMouseDown()
	{
		Graphics.MouseDown();
	}

	void OnMouseExit()
	{
		Graphics.MouseExit();
    }

    void OnMouseEnter()
    {
        Graphics.MouseEnter();
    }

    /// <summary>
    /// Unity raises this only if the press began on this same collider.
    /// </summary>
    void OnMouseUpAsButton()
    {
        Graphics.MouseUpAsButton();
    }
}
