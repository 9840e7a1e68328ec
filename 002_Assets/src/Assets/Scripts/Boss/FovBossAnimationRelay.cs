/*
 * Teleports the FOVBoss on this object or a parent via SetNewPosition.
 */
using UnityEngine;

public class FovBossAnimationRelay : MonoBehaviour {
	public void DoTeleport()
	{
		GetComponentInParent<FOVBoss>().SetNewPosition();
	}
}
