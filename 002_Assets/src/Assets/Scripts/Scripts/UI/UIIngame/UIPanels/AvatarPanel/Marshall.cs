/*
 * Animates an avatar that moves back and forth between two corner waypoints on the avatar panel.
 * In the happy state it runs and does a random trick at intervals; in the sad state it walks
 * slowly. Show reads the state and waypoints from UIIngame's AvatarPanel and fetches the Animator,
 * so it must run before any movement. Movement coroutines chain: a leg ends either in
 * WayPointReached, which flips direction and starts the next leg, or in Tricking, which resumes
 * the interrupted leg.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Marshall : MonoBehaviour
{
	private MarshallStates marshallState;
	private MarshallWayPoints marshallWP;
	private Animator animator;
	private List<string> clipNames = new List<string> { "Flip", "Idle2" };
	/// <summary>
	/// Seconds until the next happy trick: 1 s at first, then 3, 4 or 5, because the integer
	/// Random.Range excludes its maximum.
	/// </summary>
	private float countDown = 1f;
	private bool doTrick;
	private bool atRightCorner;
	/// <summary>
	/// Seconds into the current leg; it is shared by the leg and trick coroutines.
	/// </summary>
	private float elapsedTime;
	/// <summary>
	/// Both speeds are leg durations in seconds, so a larger value moves more slowly.
	/// </summary>
	public float HappyMarshallSpeed = 2f;
	public float SadMarshallSpeed = 4f;
	/// <summary>
	/// Remaining duration of a leg that a trick interrupted; zero means no trick has happened in
	/// this leg.
	/// </summary>
	private float speedAfterTrick;
	private Vector3 LastPosition;

	public void Show()
	{
		marshallState = UIIngame.Instance.AvatarPanel.MarshallState;
		marshallWP = UIIngame.Instance.AvatarPanel.MarshallWayPoints.GetComponent<MarshallWayPoints>();
		transform.eulerAngles = Vector3.zero;
		transform.localPosition = ((marshallState != MarshallStates.Happy) ? marshallWP.LeftCornerSadMarshall.localPosition : marshallWP.LeftCornerHappyMarshall.localPosition);
		elapsedTime = 0f;
		atRightCorner = false;
		animator = GetComponent<Animator>();
		SetUpMarshallState();
	}

	private void SetUpMarshallState()
	{
		switch (marshallState)
		{
		default:
			break;
		case MarshallStates.Happy:
			HappyMarshall();
			break;
		case MarshallStates.Sad:
			SadMarshall();
			break;
		}
	}

	private void Update()
	{
		if (marshallState == MarshallStates.Happy)
		{
			if (countDown > 0f)
			{
				countDown -= Time.deltaTime;
				return;
			}
			doTrick = true;
			countDown = Random.Range(3, 6);
		}
		// Space also sets doTrick, but only RunToPosition checks it, so it takes effect during a
		// happy leg.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			doTrick = true;
		}
	}

	private void HappyMarshall()
	{
		StartCoroutine(RunToPosition(marshallWP.RightCornerHappyMarshall.transform.localPosition, HappyMarshallSpeed));
	}

	private IEnumerator RunToPosition(Vector3 to, float time)
	{
		animator.SetBool("Sad_Walk", value: false);
		animator.SetBool("Run", value: true);
		Vector3 from = transform.localPosition;
		// Interpolates from the position at the leg's start. It stops when time runs out or a
		// trick is requested.
		while (elapsedTime < time && !doTrick)
		{
			transform.localPosition = Vector3.Lerp(from, to, elapsedTime / time);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if (doTrick)
		{
			StartCoroutine(Tricking());
		}
		else
		{
			WayPointReached();
		}
	}

	private void WayPointReached()
	{
		if (!atRightCorner)
		{
			atRightCorner = true;
		}
		else
		{
			atRightCorner = false;
		}
		elapsedTime = 0f;
		speedAfterTrick = 0f;
		// Turns 180° about Y at the right corner so it faces the way it walks back.
		transform.eulerAngles = (atRightCorner ? new Vector3(0f, 180f, 0f) : Vector3.zero);
		Vector3 vector = Vector3.zero;
		if (marshallState == MarshallStates.Happy)
		{
			vector = ((!atRightCorner) ? marshallWP.RightCornerHappyMarshall.transform.localPosition : marshallWP.LeftCornerHappyMarshall.transform.localPosition);
			StartCoroutine(RunToPosition(vector, HappyMarshallSpeed));
		}
		if (marshallState == MarshallStates.Sad)
		{
			vector = ((!atRightCorner) ? marshallWP.RightCornerSadMarshall.transform.localPosition : marshallWP.LeftCornerSadMarshall.transform.localPosition);
			StartCoroutine(WalkToPosition(vector, SadMarshallSpeed));
		}
	}

	private IEnumerator Tricking()
	{
		// Picks Flip or Idle2 at random and holds for 2 s before resuming.
		string trickClip = clipNames[Random.Range(0, clipNames.Count)];
		animator.SetBool("Run", value: false);
		animator.SetTrigger(trickClip);
		yield return new WaitForSeconds(2f);
		doTrick = false;
		Vector3 to = (!atRightCorner) ? marshallWP.RightCornerHappyMarshall.transform.localPosition : marshallWP.LeftCornerHappyMarshall.transform.localPosition;
		// Example: with a duration of 2 and a trick after 0.5 s, the leg resumes from the current
		// position over 1.5 s. A second trick in the same leg subtracts from 1.5. WayPointReached
		// resets this to 0.
		if ((double)speedAfterTrick == 0.0)
		{
			speedAfterTrick = HappyMarshallSpeed;
		}
		speedAfterTrick -= elapsedTime;
		elapsedTime = 0f;
		StartCoroutine(RunToPosition(to, speedAfterTrick));
	}

	private void SadMarshall()
	{
		StartCoroutine(WalkToPosition(marshallWP.RightCornerSadMarshall.transform.localPosition, SadMarshallSpeed));
	}

	private IEnumerator WalkToPosition(Vector3 to, float time)
	{
		animator.SetBool("Run", value: false);
		animator.SetBool("Sad_Walk", value: true);
		Vector3 from = transform.localPosition;
		// No trick check, so a sad leg always runs to its end.
		while (elapsedTime < time)
		{
			transform.localPosition = Vector3.Lerp(from, to, elapsedTime / time);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		WayPointReached();
	}
}
