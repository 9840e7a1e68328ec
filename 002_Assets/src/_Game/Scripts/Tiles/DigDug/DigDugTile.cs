/*
 * Spreads a fill through chains of these tiles, one tile at a time. Each frame, a tile that is
 * neither connected nor filling gathers its surrounding tiles. It can also reach them through
 * teleports and through tiles that sit on top of another of these tiles. If a neighbour is already
 * connected, Connect plays a straight or corner animation, waits FILL_TIME and marks the tile
 * connected. If a neighbour is only filling, MaybePrefill starts a corner early when a diagonal
 * tile on the same side is already connected. Each filling tile keeps GridActions raised by one
 * until it connects, and then clears HasDoneMatchCheck.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

internal class DigDugTile : M3BaseTile
{

	[System.Flags]
	enum NeighbourConnection
	{
		None = 0,
		Up = 1 << 0,
		Left = 1 << 1,
		Down = 1 << 2,
		Right = 1 << 3,
	}

	[System.Flags]
	enum DiagonalConnection
	{
		None = 0,
		UpLeft = 1 << 0,
		DownLeft = 1 << 1,
		DownRight = 1 << 2,
		UpRight = 1 << 3,
	}

	/// <summary>
	/// Seconds a normal fill takes. It is also the shortest gap allowed between two fill sounds.
	/// </summary>
	private const float FILL_TIME = 0.2f;

	public bool IsConnected;
	public bool IsFilling;
	public bool IsEndTile;
	public bool IsStartTile;
	public GameObject DiagonalAnimation;
	public GameObject StraightAnimation;
	public Animator EndAnimator;

	/// <summary>
	/// Static, so the sound throttle is shared by every tile of this type.
	/// </summary>
	private static float lastPlayTime = 0f;
	/// <summary>
	/// Keeps GridActions from being raised more than once for this tile. Without it, Update, which
	/// can start MaybePrefill again on later frames, would add one each time.
	/// </summary>
	private bool waitingForFill = false;



	public override void SetGridPosition(int x, int y)
	{
		// A tile placed with nothing beneath it gets a standard tile underneath before its own
		// position is set.
		if (UnderlyingTile == null)
		{
			SpawnInfo spawn = new SpawnInfo
			{
				prefab = "standard",
				x = x,
				y = y
			};
			this.UnderlyingTile = M3BaseTile.CreateTile(spawn);
			PlaceUnderlying(this.UnderlyingTile, x, y);
		}
		base.SetGridPosition(x, y);
	}

	private List<M3BaseTile> FindNeighbours()
	{

		List<M3BaseTile> neighbours = Match3Grid.Instance.grid.GetSurroundingXAndYTiles(this.gridX, this.gridY);

		// When this tile lies under a TeleportOut, the tile one row above the linked entrance also
		// counts as a neighbour, even though it is not adjacent on the grid.
		if (IsUnderlying)
		{
			var curTile = Match3Grid.Instance.grid[gridX][gridY];
			if (curTile is TeleportOut)
			{
				TeleportOut t = curTile as TeleportOut;
				neighbours.Add(t.GetTeleportNeighbour());
			}
		}
		// TeleportOut neighbours are swapped for the tile beneath them, so a tile of this type
		// under a teleport exit can still be reached.
		List<M3BaseTile> teleports = neighbours.Where(n => n is TeleportOut).ToList();
		foreach (var t in teleports)
		{
			neighbours.Remove(t);
			neighbours.Add(t.UnderlyingTile);
		}

		// Covering tiles stay in the list, and the tile of this type beneath each one is appended.
		// The OfType calls in Update then ignore the covers.
		List<M3BaseTile> underlyings = neighbours.Where(t => !(t is DigDugTile) && t.UnderlyingTile is DigDugTile).Select(t => t.UnderlyingTile).ToList();
		neighbours.AddRange(underlyings);

		return neighbours;
	}

	private List<M3BaseTile> FindDiagonals()
	{
		List<M3BaseTile> diagonals = Match3Grid.Instance.grid.GetDiagonals(this.gridX, this.gridY);
		List<M3BaseTile> neighbours = diagonals.Where(t => !(t is DigDugTile) && t.UnderlyingTile is DigDugTile).Select(t => t.UnderlyingTile).ToList();
		diagonals.AddRange(neighbours);
		return diagonals;
	}

	private static void PlayFillSound()
	{
		// Skips the sound if another tile played it less than FILL_TIME ago. Example: a play at
		// 1.00 s blocks a call at 1.15 s, because 1.00 > 1.15 - 0.2.
		if (lastPlayTime > Time.time - FILL_TIME)
		{
			return;
		}
		lastPlayTime = Time.time;
		CBAudioManager.Instance.PlaySound("ingame_slush", 0.09f, 0.5f);
	}

	public override void Update()
	{
		// Tiles lying under other tiles stay idle unless the cover is a TeleportOut. Those are
		// reached only through FindNeighbours.
		if (IsUnderlying && !(Match3Grid.Instance.grid[gridX][gridY] is TeleportOut))
		{
			return;
		}
		if (!IsConnected && !IsFilling)
		{
			List<M3BaseTile> neighbours = FindNeighbours();
			List<M3BaseTile> diagonals = FindDiagonals();
			// A connected neighbour takes priority over a filling one. IsFilling is set at once,
			// so later frames skip this tile while Connect runs.
			if (neighbours.OfType<DigDugTile>().Count(t => t.IsConnected) > 0)
			{
				if (!waitingForFill)
				{
					waitingForFill = true;
					Match3Grid.Instance.GridActions += 1;
				}
				IsFilling = true;
				NeighbourConnection n = GetNeighbourConnections(neighbours.OfType<DigDugTile>().Where(t => t.IsConnected).ToList());
				StartCoroutine(Connect(n));
			}
			else if (neighbours.OfType<DigDugTile>().Count(t => t.IsFilling) > 0)
			{
				if (!waitingForFill)
				{
					waitingForFill = true;
					Match3Grid.Instance.GridActions += 1;
				}
				NeighbourConnection n = GetNeighbourConnections(neighbours.OfType<DigDugTile>().Where(t => t.IsFilling).ToList());
				DiagonalConnection d = GetDiagonalConnections(diagonals.OfType<DigDugTile>().Where(t => t.IsConnected).ToList());
				// MaybePrefill sets IsFilling only when a corner matches. If none matches, this
				// branch runs again on the next frame.
				StartCoroutine(MaybePrefill(n, d));
			}
		}
	}

	IEnumerator Connect(NeighbourConnection info)
	{
		if (IsEndTile && EndAnimator != null)
		{
			EndAnimator.SetTrigger("Fill");
		}
		// Corner pairs are tested before single sides, so Up|Left|Down picks the Up+Left corner at
		// 90°. Up|Down matches no corner and falls through to the Up straight. Rotate adds to the
		// object's current rotation.
		if ((info & NeighbourConnection.Up) != 0 && (info & NeighbourConnection.Left) != 0)
		{
			DiagonalAnimation.transform.Rotate(0f, 0f, 90);
			DiagonalAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Left) != 0 && (info & NeighbourConnection.Down) != 0)
		{
			DiagonalAnimation.transform.Rotate(0f, 0f, 180);
			DiagonalAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Down) != 0 && (info & NeighbourConnection.Right) != 0)
		{
			DiagonalAnimation.transform.Rotate(0f, 0f, -90);
			DiagonalAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Right) != 0 && (info & NeighbourConnection.Up) != 0)
		{
			DiagonalAnimation.transform.Rotate(0f, 0f, 0);
			DiagonalAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Up) != 0)
		{
			StraightAnimation.transform.Rotate(0f, 0f, -90f);
			StraightAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Left) != 0)
		{
			StraightAnimation.transform.Rotate(0f, 0f, 0);
			StraightAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Down) != 0)
		{
			StraightAnimation.transform.Rotate(0f, 0f, 90f);
			StraightAnimation.SetActive(true);
		}
		else if ((info & NeighbourConnection.Right) != 0)
		{
			StraightAnimation.transform.Rotate(0f, 0f, 180f);
			StraightAnimation.SetActive(true);
		}

		PlayFillSound();
		yield return new WaitForSeconds(FILL_TIME);

		IsConnected = true;

		if (IsEndTile)
		{
			FeedbackManager.Instance.ShowDigDugConnectedFeedback(transform.position);
			UIIngame.Instance.UIDigDugPanel.UpdateTilesLeft();
		}

		// Pairs with the increment made in Update through waitingForFill.
		Match3Grid.Instance.GridActions--;
		Match3Grid.Instance.HasDoneMatchCheck = false;
	}

	IEnumerator MaybePrefill(NeighbourConnection neighbourInfo, DiagonalConnection diagonalInfo)
	{
		if (IsEndTile && EndAnimator != null)
		{
			EndAnimator.SetTrigger("Fill");
		}
		// Each branch pairs a filling side with the connected diagonal that shares that side.
		// Example: filling on the Left with UpLeft connected gives the same 90° corner as Up+Left
		// in Connect.
		if ((neighbourInfo & NeighbourConnection.Up) != 0 && (diagonalInfo & DiagonalConnection.UpLeft) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, 90);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Left) != 0 && (diagonalInfo & DiagonalConnection.UpLeft) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, 90);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Left) != 0 && (diagonalInfo & DiagonalConnection.DownLeft) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, 180);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Down) != 0 && (diagonalInfo & DiagonalConnection.DownLeft) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, 180);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Down) != 0 && (diagonalInfo & DiagonalConnection.DownRight) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, -90);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Right) != 0 && (diagonalInfo & DiagonalConnection.DownRight) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, -90);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Right) != 0 && (diagonalInfo & DiagonalConnection.UpRight) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, 0);
			DiagonalAnimation.SetActive(true);
		}
		else if ((neighbourInfo & NeighbourConnection.Up) != 0 && (diagonalInfo & DiagonalConnection.UpRight) != 0)
		{
			IsFilling = true;
			DiagonalAnimation.transform.Rotate(0f, 0f, 0);
			DiagonalAnimation.SetActive(true);
		}

		if (IsFilling)
		{	
			yield return new WaitForSeconds(0.4f);
			IsConnected = true;

			if (IsEndTile)
			{
				FeedbackManager.Instance.ShowDigDugConnectedFeedback(transform.position);
				UIIngame.Instance.UIDigDugPanel.UpdateTilesLeft();
			}

			Match3Grid.Instance.GridActions--;
			Match3Grid.Instance.HasDoneMatchCheck = false;
		}
		else
		{
			// Leaves IsFilling false and GridActions still raised, so Update retries this tile
			// later.
			yield return null;
		}
	}

	private NeighbourConnection GetNeighbourConnections(List<DigDugTile> tiles)
	{
		NeighbourConnection info = NeighbourConnection.None;
		// gridY - 1 is treated as Up and gridX - 1 as Left.
		if (tiles.Any(t => t.gridX == gridX && t.gridY == gridY - 1))
		{
			info |= NeighbourConnection.Up;
		}
		if (tiles.Any(t => t.gridX == gridX - 1 && t.gridY == gridY))
		{
			info |= NeighbourConnection.Left;
		}
		if (tiles.Any(t => t.gridX == gridX && t.gridY == gridY + 1))
		{
			info |= NeighbourConnection.Down;
		}
		if (tiles.Any(t => t.gridX == gridX + 1 && t.gridY == gridY))
		{
			info |= NeighbourConnection.Right;
		}

		// A neighbour reached only through a teleport has no adjacent coordinates. It yields None,
		// which falls back to Up so a straight animation still plays.
		if (info == NeighbourConnection.None)
		{
			info = NeighbourConnection.Up;
		}
		return info;
	}

	private DiagonalConnection GetDiagonalConnections(List<DigDugTile> tiles)
	{
		DiagonalConnection info = DiagonalConnection.None;
		if (tiles.Any(t => t.gridX == gridX - 1 && t.gridY == gridY - 1))
		{
			info |= DiagonalConnection.UpLeft;
		}
		if (tiles.Any(t => t.gridX == gridX - 1 && t.gridY == gridY + 1))
		{
			info |= DiagonalConnection.DownLeft;
		}
		if (tiles.Any(t => t.gridX == gridX + 1 && t.gridY == gridY + 1))
		{
			info |= DiagonalConnection.DownRight;
		}
		if (tiles.Any(t => t.gridX == gridX + 1 && t.gridY == gridY - 1))
		{
			info |= DiagonalConnection.UpRight;
		}
		return info;
	}
}
