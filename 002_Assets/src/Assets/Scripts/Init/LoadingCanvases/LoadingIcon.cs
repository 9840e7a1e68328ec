/*
 * Spins the icon about the z axis at 1000 degrees per second, independent of frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIcon : MonoBehaviour
{
	public Image Icon;

	private Vector3 axis = new Vector3(0f, 0f, 1f);

	private float rotationAmount = 1000f;

	private void Update()
	{
		Icon.transform.Rotate(axis, Time.deltaTime * rotationAmount);
	}
}
