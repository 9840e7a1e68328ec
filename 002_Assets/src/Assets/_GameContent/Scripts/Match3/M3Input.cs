/*
 * Turns mouse or touch input on the match-3 board into tile swaps, either by dragging a tile past
 * a direction threshold or by tapping two adjacent tiles in turn. Update finds the pressed tile
 * with GetClosestTile and measures the drag from the stored start point. On release, a short drag
 * counts as a tap, which setUpTappedTile and CheckForNeighbour turn into a highlight or a swap
 * through Match3Grid.SwipeTile. LockDownGrid can limit which tiles may be picked and which
 * direction each may be swiped, until UnlockGrid clears it.
 */
using UnityEngine;
using System;
using System.Linq;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class M3Input : MonoBehaviour
{
	/// <summary>
	/// Largest world-space distance from the pointer to the nearest tile centre that still counts
	/// as a hit; GetClosestTile compares it squared.
	/// </summary>
	private const float MAX_RANGE = 3.5f;

	/// <summary>
	/// Screen position of the last press, the origin every drag delta is measured from.
	/// </summary>
	private float dragStartX;
	private float dragStartY;

	bool isDragging = false;
	M3BaseTile selectedTile;
	/// <summary>
	/// Tile picked by an earlier tap and shown highlighted; a later tap on an orthogonal neighbour
	/// swipes it toward that neighbour.
	/// </summary>
	M3BaseTile tappedTile;
	GameObject highlightInstance;
	GameObject highlightTileObj;

	public bool ShowHighlight { get; set; }

	/// <summary>
	/// To be used for specific levels where swiping should be limited or in other specific cases.
	/// </summary>
	[HideInInspector]
	public bool isLockedDown = false;
	/// <summary>
	/// Tile found under the last press; the lock-down direction check compares against it, and it
	/// equals selectedTile whenever a drag started.
	/// </summary>
	M3BaseTile closestTile;
	[HideInInspector]
	public M3BaseTile allowedTileOne;
	M3BaseTile allowedTileTwo;
	DragDirection allowedDragDirectionOne;
	DragDirection allowedDragDirectionTwo;

	// Use this for initialization
	void Awake()
	{
		highlightTileObj = (GameObject)Resources.Load("effects/TileHighlight");
		ShowHighlight = true;
	}

	/// <summary>
	/// Screen-pixel length of the current drag, reset on each press; on release it decides whether
	/// the gesture was a tap.
	/// </summary>
	private float _curDragDist = 0;
	
	void Update()
	{
		// While a popup is open or the grid refuses input, nothing is processed this frame, a
		// release included.
		if (CBPopupStack.Instance.IsPopupOpen)
		{
			return;
		}

		if (!Match3Grid.Instance.UserInputAllowed())
		{
			return;
		}
	
		if (Input.GetButtonUp("Fire1") && isDragging)
		{
			// Tap threshold is half the screen distance between the centres of cells (0,0) and
			// (1,0); with cells 80 pixels apart, a release after moving under 40 pixels is a tap.
			float minDistTreshold = Mathf.Abs(Camera.main.WorldToScreenPoint(Match3Grid.Instance.GetPositionFromGrid(0,0)).x - Camera.main.WorldToScreenPoint(Match3Grid.Instance.GetPositionFromGrid(1,0)).x)  / 2.0f;

			if(_curDragDist < minDistTreshold) // Tick selection
			{
				if(selectedTile) selectedTile.OnMouseUpAsButton();
				
				setUpTappedTile(selectedTile);
				selectedTile = null;
			}
			
			isDragging = false;
		}
		
		if (Input.GetButtonDown("Fire1"))
		{
			_curDragDist = 0;
			
			dragStartX = Input.mousePosition.x;
			dragStartY = Input.mousePosition.y;

			// The lookup runs before the boost check so an active boost receives the tile, even a
			// null one from a press off the board.
			closestTile = GetClosestTile(Input.mousePosition);

			// Handel Boost - early return
			if (CBBoostManager.Instance.BoostModeIsActive)
			{
				CBBoostManager.Instance.HandelBoost(closestTile);
				isDragging = false;
				return;
			}

			if (closestTile == null)
			{
				return;
			}

			// Down locked input
			if (!isLockedDown || 
                isLockedDown && allowedTileOne == closestTile ||   
                isLockedDown && allowedTileTwo == closestTile)  
			{
                // Under lock-down a drag only starts on one of the allowed tiles; presses
                // elsewhere leave isDragging false.
                isDragging = true;
                selectedTile = closestTile;
            }
		}


		// This also runs on the press frame, where the delta is zero and the threshold check
		// returns at once; a held drag keeps resetting the hint timer.
		if (isDragging && selectedTile != null)
		{
			Match3Grid.Instance.hintTimer = 0;

			Vector2 dragStartPos = new Vector2(dragStartX, dragStartY);
			Vector2 fingerPos = Input.mousePosition;
			
			Vector2 delta = fingerPos - dragStartPos;

			_curDragDist = delta.magnitude;

			// Same cell spacing divided by 2.2 instead of 2: with cells 88 pixels apart it is 40
			// against 44 for a tap, so a 40 to 44 pixel drag that never locks a direction is still
			// a tap on release.
			float tileTransThreshold = Mathf.Abs(Camera.main.WorldToScreenPoint(Match3Grid.Instance.GetPositionFromGrid(0,0)).x - Camera.main.WorldToScreenPoint(Match3Grid.Instance.GetPositionFromGrid(1,0)).x) / 2.2f;

			if(_curDragDist < tileTransThreshold)
				return;

			// diagonal thingie
			float diagonalDelta = Mathf.Abs(Mathf.Abs(delta.x-delta.y)/Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y)));
			// The ratio is |dx-dy| over the larger axis; after folding values above 1 it is 1 for
			// a pure horizontal or vertical drag and 0 for an exact diagonal, e.g. (30,-30) gives
			// 2 and folds to 0, while (30,10) gives 0.67.
			if(diagonalDelta > 1f)
			{
				diagonalDelta = 2f-diagonalDelta;
			}

			// Required straightness falls as the drag lengthens: over 0.6 at the threshold, over
			// 0.3 at twice it; (30,10) with threshold 30 has length 31.6, needs over 0.57 and
			// passes with 0.67.
			bool directionLocked = diagonalDelta > 0.6f/(_curDragDist/tileTransThreshold); // [0,50...1] * [1...2]

			// An unlocked drag stays live and is tested again next frame.
			if(!directionLocked)
				return;

			DragDirection d;
			
			// The larger axis picks the direction; a tie goes to the vertical branch, and negative
			// screen y means DOWN.
			if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
			{
				if (delta.x < 0)
					d = DragDirection.LEFT;
				else
					d = DragDirection.RIGHT;
			}
			else
			{
				if (delta.y < 0)
					d = DragDirection.DOWN;
				else
					d = DragDirection.UP;
			}

			if (d != DragDirection.NONE)
			{
				// Any swipe, allowed or not, ends the drag and drops the tap highlight and tapped
				// tile.
				Destroy(highlightInstance);
				tappedTile = null;
				isDragging = false;

				// Down locked input
				if (!isLockedDown || (isLockedDown && allowedDragDirectionOne == d && closestTile == allowedTileOne) ||              
					                 (isLockedDown && allowedDragDirectionTwo == d && closestTile == allowedTileTwo))               
                {
                    // Under lock-down the direction must be the one paired with the tile that was
                    // pressed.
                    Match3Grid.Instance.SwipeTile(selectedTile, d);
                }
			}
		}
	}

	/// <summary>
	/// With a tile already tapped, an orthogonal neighbour swaps them and tapping the same tile
	/// clears the selection; otherwise the new tile is highlighted if it holds an object and
	/// ShowHighlight is on, and only then replaces tappedTile.
	/// </summary>
	private void setUpTappedTile(M3BaseTile selectedTile)
	{
		// Check for neighbour
		bool hasNeighbour = false;
		
		Destroy(highlightInstance);
		
		if (tappedTile != null)
		{
			hasNeighbour = CheckForNeighbour(selectedTile);
		}
		
		if (selectedTile == tappedTile)
		{
			Destroy(highlightInstance);
			tappedTile = null;
			return;
		}
		
		if (!hasNeighbour)
		{
			if (selectedTile.currentObject == null)
			{
				return;	
			}
			
			if (ShowHighlight)
			{
				tappedTile = selectedTile;
				highlightInstance = Instantiate(highlightTileObj, tappedTile.transform.position, Quaternion.identity) as GameObject;
				// Only z changes, setting the highlight's local depth to 0.1 while keeping the
				// tile's x and y.
				highlightInstance.transform.localPosition = new Vector3(highlightInstance.transform.localPosition.x, highlightInstance.transform.localPosition.y, 0.1f);
			}
		}
	}

	/// <summary>
	/// Swipes the earlier tapped tile toward the new one when they share a row or column and differ
	/// by one; a gridY one larger is DOWN, e.g. tapped (3,4) then (3,5) swipes (3,4) DOWN.
	/// Non-adjacent tiles return false without acting.
	/// </summary>
	private bool CheckForNeighbour(M3BaseTile selectedTile)
	{
		DragDirection direction = DragDirection.NONE;
		
		if (selectedTile.gridX == tappedTile.gridX + 1 && selectedTile.gridY == tappedTile.gridY)
		{
			direction = DragDirection.RIGHT;
			MakeSwitch(tappedTile, direction);
			return true;
		}
		else if (selectedTile.gridX == tappedTile.gridX - 1 && selectedTile.gridY == tappedTile.gridY)
		{
			direction = DragDirection.LEFT;
			MakeSwitch(tappedTile, direction);
			return true;
		}
		else if (selectedTile.gridY == tappedTile.gridY + 1 && selectedTile.gridX == tappedTile.gridX)
		{
			direction = DragDirection.DOWN;
			MakeSwitch(tappedTile, direction);
			return true;
		}
		else if (selectedTile.gridY == tappedTile.gridY - 1 && selectedTile.gridX == tappedTile.gridX)
		{
			direction = DragDirection.UP;
			MakeSwitch(tappedTile, direction);
			return true;
		}
		
		return false;
	}

	private void MakeSwitch(M3BaseTile tile, DragDirection direction)
	{
		Match3Grid.Instance.SwipeTile(tile, direction);
		tappedTile = null;
	}

	/// <summary>
	/// The board rectangle reaches 0.45 of a tile past the outer cell centres; points outside it
	/// return null, and points inside become an index from their fraction across the rectangle.
	/// </summary>
	private M3BaseTile GetClosestTile(Vector2 mousePos)
	{
		float tilesize = Match3Grid.Instance.TileSize;
		
		var map = Match3Grid.Instance.grid;
		
		Vector2 topLeft = Match3Grid.Instance.GetPositionFromGrid(0, 0) + new Vector3(-tilesize * 0.45f, tilesize * 0.45f);
        Vector2 bottomRight = Match3Grid.Instance.GetPositionFromGrid(map.Length - 1, map[0].Length - 1) + new Vector3(tilesize * 0.45f, -tilesize * 0.45f);

        Vector2 worldPos = Camera.main.ScreenToWorldPoint(mousePos);

        if (worldPos.x > bottomRight.x || worldPos.x < topLeft.x ||
            worldPos.y > topLeft.y || worldPos.y < bottomRight.y)
        {
            return null;
        }

        // With 8 columns, a point a quarter of the way across gives 8 × 0.25 = 2; at the far edge
        // it gives 8, which the clamp turns into 7.
        var x = Mathf.RoundToInt(map.Length * Mathf.InverseLerp(topLeft.x, bottomRight.x, worldPos.x));
        var y = Mathf.RoundToInt(map[0].Length * Mathf.InverseLerp(topLeft.y, bottomRight.y, worldPos.y));

        x = Mathf.Clamp(x, 0, map.Length - 1);
        y = Mathf.Clamp(y, 0, map[0].Length - 1);

		M3BaseTile closestTile = map[x][y];
        M3BaseTile bestTarget = closestTile;
		float closestDistanceSqr = Vector2.SqrMagnitude(worldPos - (Vector2)Match3Grid.Instance.GetPositionFromTile(closestTile) );
	
		
        // The scaled estimate can miss by a cell, so the surrounding tiles are compared by squared
        // distance and the nearest one kept.
        foreach (M3BaseTile potentialTarget in map.GetSurroundingTiles(closestTile, 1))
        {
			float dSqr = Vector2.SqrMagnitude(worldPos - (Vector2)Match3Grid.Instance.GetPositionFromTile(potentialTarget));
            if (dSqr < closestDistanceSqr)
            {
                closestDistanceSqr = dSqr;
                bestTarget = potentialTarget;
            }
        }
		
		// A hit farther than MAX_RANGE from every checked centre also cancels any drag.
		if(closestDistanceSqr  > MAX_RANGE*MAX_RANGE)
		{
			isDragging = false;
			return null;
		}
		
        return  bestTarget;
	}

	/// <summary>
	/// The second tile and direction only overwrite earlier values when passed, so leaving them out
	/// keeps whatever a previous call set.
	/// </summary>
	public void LockDownGrid(M3BaseTile allowedTileOne, DragDirection allowedDragDirectionOne, M3BaseTile allowedTileTwo = null, DragDirection allowedDragDirectionTwo = DragDirection.NONE)
	{
		isLockedDown = true;
		this.allowedTileOne = allowedTileOne;

		if (allowedTileTwo != null)
		{
			this.allowedTileTwo = allowedTileTwo;
		}

		this.allowedDragDirectionOne = allowedDragDirectionOne;
		if (allowedDragDirectionTwo != DragDirection.NONE)
		{
			this.allowedDragDirectionTwo = allowedDragDirectionTwo;
		}
	}

	/// <summary>
	/// Clears all lock-down state, so any tile and any direction are accepted again.
	/// </summary>
	public void UnlockGrid()
	{
		isLockedDown = false;
		allowedTileOne = null;
		allowedTileTwo = null;
		allowedDragDirectionOne = DragDirection.NONE;
		allowedDragDirectionTwo = DragDirection.NONE;
	}
}
