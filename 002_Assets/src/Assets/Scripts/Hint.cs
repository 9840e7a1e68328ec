/*
 * Finds candidate moves on the match-3 board by trying, from every cell, a swap with each
 * neighbour where both tiles allow the move. A color bomb beside a colored tile, or two combo
 * objects side by side, count as a hint at once. Otherwise the two tiles are swapped in the shared
 * grid, Match3Grid.HasMatch checks the tile now at the cell, and the swap is undone. Each hint is
 * a list of tiles, and the result is empty when no move is found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Hint
{
    /// <summary>
    /// Tiles are swapped in place inside Match3Grid.Instance.grid and restored after each test, so
    /// the grid and its tiles' gridX and gridY match the real board again before the next check.
    /// Every cell tests all four sides, so the same pair can be reported from both of its tiles.
    /// </summary>
    public static List<List<M3BaseTile>> FindHints()
    {
        var hints = new List<List<M3BaseTile>>();
        var grid = Match3Grid.Instance.grid;
        for (int y = 0; y < Match3Grid.Instance.MaxY; y++)
        {
            for (int x = 0; x < Match3Grid.Instance.MaxX; x++)
            {
                // Left neighbour: both tiles must allow the move toward each other, and x > 0
                // keeps the index in range.
                if (x > 0 && grid[x][y].AllowSwitch(DragDirection.LEFT) && grid[x - 1][y].AllowSwitch(DragDirection.RIGHT))
                {
                    // A color bomb swapped with any tile that has a color counts as a move, so the
                    // pair itself is the hint.
                    if (grid[x][y].currentObject.IsComboObject() && grid[x][y].currentObject.SpecialObject == SpecialObjectType.ColorBomb && grid[x - 1][y].currentObject.color != M3Color.NONE)
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x - 1][y] };
                        hints.Add(hint);
                    } else if (grid[x][y].currentObject.IsComboObject() && grid[x - 1][y].currentObject.IsComboObject())
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x - 1][y] };
                        hints.Add(hint);
                    }
                    else
                    {
                        // Swaps the tiles and updates their gridX so that HasMatch sees the board
                        // as it would be after the move.
                        var t = grid[x][y];
                        grid[x][y] = grid[x - 1][y];
                        grid[x - 1][y] = t;
                        grid[x][y].gridX = x;
                        grid[x - 1][y].gridX = x - 1;
                        // Only the tile moved into (x, y) is tested, with the required length
                        // taken from the current game mode. The match the other tile would make is
                        // found when the loop reaches that neighbour and tests the reverse swap.
                        var match = Match3Grid.Instance.HasMatch(grid, grid[x][y], Match3Grid.Instance.currentGameMode.MIN_MATCHES(), true);
                        // The hint holds every matched tile, not just the swapped pair.
                        if (match.Count > 0) hints.Add(new List<M3BaseTile>(match));
                        // Swaps back and restores gridX so the next check starts from the real
                        // board.
                        t = grid[x][y];
                        grid[x][y] = grid[x - 1][y];
                        grid[x - 1][y] = t;
                        grid[x][y].gridX = x;
                        grid[x - 1][y].gridX = x - 1;
                    }
                }
                if (x < Match3Grid.Instance.MaxX - 1 && grid[x][y].AllowSwitch(DragDirection.RIGHT) && grid[x + 1][y].AllowSwitch(DragDirection.LEFT))
                {
                    if (grid[x][y].currentObject.IsComboObject() && grid[x][y].currentObject.SpecialObject == SpecialObjectType.ColorBomb && grid[x + 1][y].currentObject.color != M3Color.NONE)
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x + 1][y] };
                        hints.Add(hint);
                    }else if (grid[x][y].currentObject.IsComboObject() && grid[x + 1][y].currentObject.IsComboObject())
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x + 1][y] };
                        hints.Add(hint);
                    }
                    else
                    {
                        var t = grid[x][y];
                        grid[x][y] = grid[x + 1][y];
                        grid[x + 1][y] = t;
                        grid[x][y].gridX = x;
                        grid[x + 1][y].gridX = x + 1;
                        var match = Match3Grid.Instance.HasMatch(grid, grid[x][y], Match3Grid.Instance.currentGameMode.MIN_MATCHES(), true);
                        if (match.Count > 0) hints.Add(new List<M3BaseTile>(match));
                        t = grid[x][y];
                        grid[x][y] = grid[x + 1][y];
                        grid[x + 1][y] = t;
                        grid[x][y].gridX = x;
                        grid[x + 1][y].gridX = x + 1;
                    }
                }
                // Vertical checks: y - 1 pairs with DragDirection.UP and y + 1 with DOWN, and
                // gridY is updated instead of gridX.
                if (y > 0 && grid[x][y].AllowSwitch(DragDirection.UP) && grid[x][y - 1].AllowSwitch(DragDirection.DOWN))
                {
                    if (grid[x][y].currentObject.IsComboObject() && grid[x][y].currentObject.SpecialObject == SpecialObjectType.ColorBomb && grid[x][y - 1].currentObject.color != M3Color.NONE)
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x][y - 1] };
                        hints.Add(hint);
                    }
                    else if (grid[x][y].currentObject.IsComboObject() && grid[x][y - 1].currentObject.IsComboObject())
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x][y - 1] };
                        hints.Add(hint);
                    }
                    else
                    {
                        var t = grid[x][y];
                        grid[x][y] = grid[x][y - 1];
                        grid[x][y - 1] = t;
                        grid[x][y].gridY = y;
                        grid[x][y - 1].gridY = y - 1;
                        var match = Match3Grid.Instance.HasMatch(grid, grid[x][y], Match3Grid.Instance.currentGameMode.MIN_MATCHES(), true);
                        if (match.Count > 0) hints.Add(new List<M3BaseTile>(match));
                        t = grid[x][y];
                        grid[x][y] = grid[x][y - 1];
                        grid[x][y - 1] = t;
                        grid[x][y].gridY = y;
                        grid[x][y - 1].gridY = y - 1;
                    }
                }
                // The bound MaxY - 1 keeps y + 1 inside the grid.
                if (y < Match3Grid.Instance.MaxY - 1 && grid[x][y].AllowSwitch(DragDirection.DOWN) && grid[x][y + 1].AllowSwitch(DragDirection.UP))
                {
                    if (grid[x][y].currentObject.IsComboObject() && grid[x][y].currentObject.SpecialObject == SpecialObjectType.ColorBomb && grid[x][y + 1].currentObject.color != M3Color.NONE)
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x][y + 1] };
                        hints.Add(hint);
                    }
                    else if (grid[x][y].currentObject.IsComboObject() && grid[x][y + 1].currentObject.IsComboObject())
                    {
                        var hint = new List<M3BaseTile>() { grid[x][y], grid[x][y + 1] };
                        hints.Add(hint);
                    }
                    else
                    {
                        var t = grid[x][y];
                        grid[x][y] = grid[x][y + 1];
                        grid[x][y + 1] = t;
                        grid[x][y].gridY = y;
                        grid[x][y + 1].gridY = y + 1;
                        var match = Match3Grid.Instance.HasMatch(grid, grid[x][y], Match3Grid.Instance.currentGameMode.MIN_MATCHES(), true);
                        if (match.Count > 0) hints.Add(new List<M3BaseTile>(match));
                        t = grid[x][y];
                        grid[x][y] = grid[x][y + 1];
                        grid[x][y + 1] = t;
                        grid[x][y].gridY = y;
                        grid[x][y + 1].gridY = y + 1;
                    }
                }
            }
        }
        return hints;
    }
}
