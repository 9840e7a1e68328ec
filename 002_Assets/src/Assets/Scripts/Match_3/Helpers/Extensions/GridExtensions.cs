/*
 * Grid queries and placement helpers over a tile array indexed grid[x][y], with bounds taken from
 * Match3Grid.Instance.MaxX and MaxY. The query methods gather rows, columns, diagonals and
 * neighbourhoods into new lists, clipped at the grid edges. The placement methods write a tile
 * into a slot, set its grid coordinates, parent it under the shared tiles container and position
 * it. ReplaceTile and AppendTile clear the slot first because PlaceTile asserts that it is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GridExtensions
{
	/// <summary>
	/// Collects row y from Match3Grid.Instance.grid, skipping column ignoreX when it is given.
	/// </summary>
	public static List<M3BaseTile> GetXTiles(this M3BaseTile[][] grid, int y, int? ignoreX = null)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		for (int i = 0; i < Match3Grid.Instance.MaxX; i++)
		{
			if (!ignoreX.HasValue || i != ignoreX.Value)
			{
				list.Add(Match3Grid.Instance.grid[i][y]);
			}
		}
		return list;
	}

	public static List<M3BaseTile> GetYTiles(this M3BaseTile[][] grid, int x, int? ignoreY = null)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		for (int i = 0; i < Match3Grid.Instance.MaxY; i++)
		{
			if (!ignoreY.HasValue || i != ignoreY.Value)
			{
				list.Add(Match3Grid.Instance.grid[x][i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Walks the four diagonal rays outward from (x,y), moving one row further per column step. On
	/// a 5x5 grid, (2,2) yields (1,3),(1,1),(0,4),(0,0),(3,3),(3,1),(4,4),(4,0).
	/// </summary>
	public static List<M3BaseTile> GetDiagonals(this M3BaseTile[][] grid, int x, int y)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		int upperY = y + 1;
		int lowerY = y - 1;
		for (int leftX = x - 1; leftX >= 0; leftX--)
		{
			if (upperY < Match3Grid.Instance.MaxY)
			{
				list.Add(grid[leftX][upperY]);
			}
			if (lowerY >= 0)
			{
				list.Add(grid[leftX][lowerY]);
			}
			upperY++;
			lowerY--;
		}
		upperY = y + 1;
		lowerY = y - 1;
		for (int i = x + 1; i < Match3Grid.Instance.MaxX; i++)
		{
			if (upperY < Match3Grid.Instance.MaxY)
			{
				list.Add(grid[i][upperY]);
			}
			if (lowerY >= 0)
			{
				list.Add(grid[i][lowerY]);
			}
			upperY++;
			lowerY--;
		}
		return list;
	}

	public static List<M3BaseTile> GetSurroundingDiagonals(this M3BaseTile[][] grid, int x, int y)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		if (x > 0 && y > 0)
		{
			list.Add(grid[x - 1][y - 1]);
		}
		if (x < Match3Grid.Instance.MaxX - 1 && y < Match3Grid.Instance.MaxY - 1)
		{
			list.Add(grid[x + 1][y + 1]);
		}
		if (x > 0 && y < Match3Grid.Instance.MaxY - 1)
		{
			list.Add(grid[x - 1][y + 1]);
		}
		if (x < Match3Grid.Instance.MaxX - 1 && y > 0)
		{
			list.Add(grid[x + 1][y - 1]);
		}
		return list;
	}

	public static List<M3BaseTile> GetSurroundingXAndYTiles(this M3BaseTile[][] grid, int x, int y)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		list.AddRange(grid.GetSurroundingXTiles(x, y));
		list.AddRange(grid.GetSurroundingYTiles(x, y));
		return list;
	}

	/// <summary>
	/// Returns the tiles at y+1 and then y-1 in column x, when they lie inside the grid.
	/// </summary>
	public static List<M3BaseTile> GetSurroundingXTiles(this M3BaseTile[][] grid, int x, int y)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		if (y < Match3Grid.Instance.MaxY - 1)
		{
			list.Add(grid[x][y + 1]);
		}
		if (y > 0)
		{
			list.Add(grid[x][y - 1]);
		}
		return list;
	}

	/// <summary>
	/// Returns the tiles at x-1 and then x+1 in row y, when they lie inside the grid.
	/// </summary>
	public static List<M3BaseTile> GetSurroundingYTiles(this M3BaseTile[][] grid, int x, int y)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		if (x > 0)
		{
			list.Add(grid[x - 1][y]);
		}
		if (x < Match3Grid.Instance.MaxX - 1)
		{
			list.Add(grid[x + 1][y]);
		}
		return list;
	}

	/// <summary>
	/// Adds columns x-1 to x+1 and rows y-1 to y+1, so each tile where a column and a row cross
	/// appears twice, including (x,y) itself.
	/// </summary>
	public static List<M3BaseTile> GetXAndYTilesThreeTilesWide(this M3BaseTile[][] grid, int x, int y)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		for (int i = 0; i < Match3Grid.Instance.MaxY; i++)
		{
			list.Add(Match3Grid.Instance.grid[x][i]);
		}
		if (x < Match3Grid.Instance.MaxX - 1)
		{
			for (int j = 0; j < Match3Grid.Instance.MaxY; j++)
			{
				list.Add(Match3Grid.Instance.grid[x + 1][j]);
			}
		}
		if (x > 0)
		{
			for (int k = 0; k < Match3Grid.Instance.MaxY; k++)
			{
				list.Add(Match3Grid.Instance.grid[x - 1][k]);
			}
		}
		for (int l = 0; l < Match3Grid.Instance.MaxX; l++)
		{
			list.Add(Match3Grid.Instance.grid[l][y]);
		}
		if (y < Match3Grid.Instance.MaxY - 1)
		{
			for (int m = 0; m < Match3Grid.Instance.MaxX; m++)
			{
				list.Add(Match3Grid.Instance.grid[m][y + 1]);
			}
		}
		if (y > 0)
		{
			for (int n = 0; n < Match3Grid.Instance.MaxX; n++)
			{
				list.Add(Match3Grid.Instance.grid[n][y - 1]);
			}
		}
		return list;
	}

	public static List<M3BaseTile> ToTileList(this M3BaseTile[][] grid)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		for (int i = 0; i < Match3Grid.Instance.MaxX; i++)
		{
			for (int j = 0; j < Match3Grid.Instance.MaxY; j++)
			{
				list.Add(grid[i][j]);
			}
		}
		return list;
	}

	/// <summary>
	/// Bounds come from the array lengths rather than MaxX and MaxY. Results are returned in the
	/// order left, right, below, above, up to four tiles.
	/// </summary>
	public static List<M3BaseTile> GetNeighbours(this M3BaseTile[][] grid, M3BaseTile tile)
	{
		List<M3BaseTile> list = new List<M3BaseTile>(4);
		for (int i = tile.gridX - 1; i < tile.gridX + 2; i += 2)
		{
			if (i >= 0 && i < grid.Length)
			{
				list.Add(grid[i][tile.gridY]);
			}
		}
		for (int j = tile.gridY - 1; j < tile.gridY + 2; j += 2)
		{
			if (j >= 0 && j < grid[tile.gridX].Length)
			{
				list.Add(grid[tile.gridX][j]);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns every tile within Chebyshev distance range of t except t itself, scanned row by row.
	/// With range 1, corner (0,0) gives (1,0),(0,1),(1,1).
	/// </summary>
	public static List<M3BaseTile> GetSurroundingTiles(this M3BaseTile[][] grid, M3BaseTile t, int range = 1)
	{
		List<M3BaseTile> list = new List<M3BaseTile>();
		for (int i = t.gridY - range; i <= t.gridY + range; i++)
		{
			if (i < 0 || i >= Match3Grid.Instance.MaxY)
			{
				continue;
			}
			for (int j = t.gridX - range; j <= t.gridX + range; j++)
			{
				if (i != t.gridY || j != t.gridX)
				{
					if (j >= 0 && j < Match3Grid.Instance.MaxX)
					{
						list.Add(grid[j][i]);
					}
				}
			}
		}
		return list;
	}

	public static void PlaceTile(this M3BaseTile[][] grid, M3BaseTile tile, int x, int y)
	{
		// The slot must be empty, so callers that overwrite a slot set it to null first.
		SweetDebug.Assert(grid[x][y] == null, string.Empty);
		grid[x][y] = tile;
		tile.SetGridPosition(x, y);
		tile.transform.parent = Match3Grid.Instance.tilesContainer.transform;
		tile.transform.localPosition = Match3Grid.Instance.GetPositionFromGrid(x, y) + new Vector3(0f, 0f, 0.5f);
	}

	public static void ReplaceTile(this M3BaseTile[][] grid, M3BaseTile tile, int x, int y)
	{
		M3BaseTile m3BaseTile = grid[x][y];
		// The old tile's underlying tile, if it has one, is carried over before the old object is
		// destroyed.
		if (m3BaseTile.UnderlyingTile != null)
		{
			tile.UnderlyingTile = m3BaseTile.UnderlyingTile;
		}
		Object.Destroy(m3BaseTile.gameObject);
		grid[x][y] = null;
		grid.PlaceTile(tile, x, y);
	}

	public static void AppendTile(this M3BaseTile[][] grid, M3BaseTile tile, int x, int y)
	{
		M3BaseTile m3BaseTile = grid[x][y];
		// An object sitting on the old tile moves to the new tile only when the new tile has none,
		// and the object's back-reference is updated to match.
		if (m3BaseTile != null && tile.currentObject == null && m3BaseTile.currentObject != null)
		{
			tile.currentObject = m3BaseTile.currentObject;
			tile.currentObject.currentTile = tile;
		}
		if (m3BaseTile != null)
		{
			// The old tile stays in the scene as UnderlyingTile, pushed 0.1 further along z. An
			// empty slot gives a null UnderlyingTile.
			m3BaseTile.transform.localPosition += new Vector3(0f, 0f, 0.1f);
		}
		tile.UnderlyingTile = m3BaseTile;
		grid[x][y] = null;
		grid.PlaceTile(tile, x, y);
	}
}
