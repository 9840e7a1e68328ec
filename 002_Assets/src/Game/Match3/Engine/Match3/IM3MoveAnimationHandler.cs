/// <summary>
/// Animates an object from one tile to another. The duration defaults to 0.5.
/// </summary>
public interface IM3MoveAnimationHandler
{
	void Move(M3BaseObject o, M3BaseTile fromTile, M3BaseTile toTile, AssignAction action, float duration = 0.5f);
}
