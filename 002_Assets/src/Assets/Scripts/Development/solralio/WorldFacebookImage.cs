/*
 * Shows a friend's profile picture as a sprite on the world map, turned each frame to face the
 * main camera about its own x position. It can shift the image 0.35 units along x, either
 * instantly or over a fixed-step coroutine.
 */
using System.Collections;
using UnityEngine;

public class WorldFacebookImage : FacebookFriendImage {
	public SpriteRenderer Image;

	public void InitImage(Texture2D texture)
	{
		try
		{
			// Uses the whole texture, a centre pivot and 17 pixels per unit. Any exception leaves
			// the renderer as it was and only logs a warning.
			var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one / 2, 17f);
			Image.sprite = sprite;
			Image.gameObject.SetActive(true);
		}
		catch (System.Exception)
		{
			Debug.LogWarning("unable to set facebook image");
		}
	}

	void Update()
	{
		var lookAtPos = Camera.main.transform.position;
		// The look target keeps this object's own x, so the image turns only in the y–z plane.
		lookAtPos.x = transform.position.x;
		transform.LookAt(lookAtPos);
		base.Update();
	}

	public void MoveRight()
	{
		transform.position = new Vector3(transform.position.x + 0.35f, transform.position.y, transform.position.z);
	}

    public void MoveRightSmooth()
    {
        StartCoroutine(MoveFromTo(gameObject.transform, transform.position, new Vector3(transform.position.x + 0.35f, transform.position.y, transform.position.z), 0.5f));
    }

    public void MoveLeftSmooth()
    {
        StartCoroutine(MoveFromTo(gameObject.transform, transform.position, new Vector3(transform.position.x - 0.35f, transform.position.y, transform.position.z), 0.5f));
    }
    private IEnumerator MoveFromTo(Transform objectToMove, Vector3 a, Vector3 b, float speed)
    {
        // speed is in units per second. With 0.5, a distance of 0.35 and a fixed step of 0.02,
        // step ≈ 0.0286, which takes about 35 physics ticks (≈0.7 s). Vector3.Lerp clamps t, so
        // overshooting lands on b.
        float step = (speed / (a - b).magnitude) * Time.fixedDeltaTime;
        float t = 0;
        while (t <= 1.0f)
        {
            t += step;
            objectToMove.position = Vector3.Lerp(a, b, t);
            yield return new WaitForFixedUpdate();
        }
        objectToMove.position = b;
    }
}
