using System.Collections;
using UnityEngine;

/// <summary>
/// Moves an object to the tile it was assigned to; spawned objects are placed at once.
/// </summary>
public class BaseAnimationHandler
{
	public void BasicMove(M3BaseObject o, M3BaseTile fromTile, M3BaseTile toTile, AssignAction action, float duration)
	{
		if (action == AssignAction.SPAWN || duration <= 0f)
		{
			o.transform.localPosition = Match3Grid.Instance.GetPositionFromTile(toTile);
			Arrive(o, toTile);
			return;
		}

		o.isAnimating = true;
		Match3Grid.Instance.StartCoroutine(MoveCoroutine(o, toTile, duration));
	}

	private static IEnumerator MoveCoroutine(M3BaseObject o, M3BaseTile toTile, float duration)
	{
		Vector3 from = o.transform.localPosition;
		Vector3 to = Match3Grid.Instance.GetPositionFromTile(toTile);

		for (float t = 0f; t < 1f; t += Time.deltaTime / duration)
		{
			o.transform.localPosition = Vector3.Lerp(from, to, t * (2f - t));
			yield return null;

			// Taken elsewhere or destroyed meanwhile: that move finishes it
			if (!o || o.currentTile != toTile)
			{
				yield break;
			}
		}

		o.transform.localPosition = to;
		Arrive(o, toTile);
	}

	private static void Arrive(M3BaseObject o, M3BaseTile toTile)
	{
		toTile.ObjectAssignedToTile(o);
		o.AssignedToTile();
		o.MoveFinished();
	}
}
