/*
 * Blends an Animator parameter by how high the object sits in the main camera's view, easing
 * toward the target value.
 */
using UnityEngine;

public class WorldText : MonoBehaviour {

	float prev;
	private Animator _anim;

	// Use this for initialization
	void Start () {
		_anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		float pos = Camera.main.WorldToViewportPoint (transform.position).y;
		// The range is reversed: viewport y of 0.85 or more maps to 0, and 0.7 or less maps to 1,
		// so 0.775 gives 0.5.
		pos = Mathf.InverseLerp (0.85f, 0.7f, pos);
		// The value rises at rate 1.9 and falls at rate 3.
		float speed = pos > prev ? 1.9f : 3;
		prev = Mathf.Lerp (prev, pos, speed * Time.deltaTime);
		_anim.SetFloat ("Blend", Mathf.Clamp01(prev));
	}

	void OnEnable ()
	{
		prev = Mathf.Clamp01 (Camera.main.WorldToViewportPoint (transform.position).y);
	}
}
