/// <summary>
/// Swipe directions on the board, with NONE when there is no drag.
/// </summary>
public enum DragDirection
{
	NONE,
	LEFT,
	RIGHT, 
	UP, 
	DOWN
}

public enum AssignAction {
	SPAWN, 
	DRAG, 
	GRAVITY, 
	SHUFFLE, 
	DIAGONAL,
	NONE
}
