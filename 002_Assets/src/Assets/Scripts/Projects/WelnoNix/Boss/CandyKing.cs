/*
 * Holds the boss character's alert and confusion particles and lets other code hook its attack and
 * lantern-move calls. Start hides both particles, and DoAttack and MoveLantern invoke their
 * callbacks only when one has been assigned.
 */
using System;
using UnityEngine;

public class CandyKing : MonoBehaviour
{
	public GameObject AlertedParticle;
	public GameObject ConfusedParticle;
	public Transform AttackParticlePosition;
	/// <summary>
	/// Assigned from outside; while null, the matching call does nothing.
	/// </summary>
	public Action AttackAction;
	public Action MoveLanternAction;

	public Animator anim;

	public void Start()
	{
		ToggleExclamation(false);
		ToggleQuestion(false);
	}

	public void ToggleExclamation(bool state)
	{
		AlertedParticle.SetActive(state);
	}

	public void ToggleQuestion(bool state)
	{
		ConfusedParticle.SetActive(state);
	}

	public void DoAttack()
	{
		if (AttackAction != null)
		{
			AttackAction();
		}
	}

	public void DisableHit()
	{
	}

	public void MoveLantern()
	{
		Debug.Log("move lantern");
		if (MoveLanternAction != null)
		{
			MoveLanternAction();
		}
	}

}
