using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One fall of an object from Position to Target, speeding up to MaxFallSpeed (tiles per second)
/// and passing through the teleports on its way.
/// </summary>
public class GravityEvent : MoveEvent
{
	public static float FallSpeedIncreaseRate = 55f;
	public static float MaxFallSpeed = 44f;

	public Vector3 Position;
	public Vector3 Target;
	public float Delay;
	public float SecondaryDelay;
	public float FallSpeed;
	public float Rotation;
	public GravityEvent QueuedGravityEvent;
	public List<TeleportIn> Teleports = new List<TeleportIn>();

	private Vector3 start;
	private bool started;
	private bool landed;

	public void SetTeleport(TeleportIn teleport)
	{
		Teleports.Add(teleport);
	}

	public Vector3 GetDirection()
	{
		Vector3 direction = Target - (started ? start : Position);
		return direction.sqrMagnitude > 0f ? direction.normalized : -Vector3.up;
	}

	public bool HasLanded()
	{
		return landed;
	}

	public void Update(bool ignoreDelay)
	{
		if (landed || !Obj)
		{
			return;
		}

		if (!ignoreDelay && (Delay > 0f || SecondaryDelay > 0f))
		{
			if (Delay > 0f) Delay -= Time.deltaTime;
			else SecondaryDelay -= Time.deltaTime;
			return;
		}

		if (!started)
		{
			started = true;
			start = Position;
		}

		Match3Grid grid = Match3Grid.Instance;
		FallSpeed = Mathf.Min(FallSpeed + FallSpeedIncreaseRate * Time.deltaTime, MaxFallSpeed);
		float step = FallSpeed * grid.TileSize * Time.deltaTime;

		while (true)
		{
			// Falls into the next teleport first, then on to the target
			Vector3 goal = Teleports.Count > 0 ? grid.GetPositionFromTile(Teleports[0]) : Target;
			Vector3 way = goal - Position;
			float distance = way.magnitude;
			if (distance > step)
			{
				Position += way * (step / distance);
				break;
			}

			Position = goal;
			step -= distance;
			if (Teleports.Count == 0)
			{
				landed = true;
				break;
			}

			// Comes out of the teleport's exit, entering it from above
			start = Position = grid.GetPositionFromTile(Teleports[0].GetOutPosition()) + Vector3.up * grid.TileSize;
			Teleports.RemoveAt(0);
		}

		Obj.transform.position = Position;
	}
}
