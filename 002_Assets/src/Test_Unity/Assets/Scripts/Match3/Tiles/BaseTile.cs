/*
 * Decides which edge, corner and notch sprites a grid cell shows, based on which neighbouring
 * cells need a border. SetGridPosition stores the cell coordinates and picks a checkerboard
 * background. SetBorders then reads gridX/gridY and the shared Match3Grid.Instance.grid to turn on
 * straight edges and outer corners. SetCorners reads the edge states that SetBorders left behind,
 * so it only gives the intended result when called after it. ShouldBorderToTile is the one test
 * all of them use to decide whether a neighbour needs a border.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseTile : M3BaseTile {
    public GameObject Tlc;
    public GameObject Trc;
    public GameObject Blc;
    public GameObject Brc;
    public GameObject Top;
    public GameObject Bottom;
    public GameObject Left;
    public GameObject Right;
    /// <summary>
    /// Inner-corner pieces: SetCorners turns these on, and may later swap a pair of them for a U or
    /// hole piece.
    /// </summary>
    public GameObject LeftTrx;
    public GameObject TopBrx;
    public GameObject BottomTlx;
    public GameObject RightBlx;

    public GameObject BackgroundWhite;
    public GameObject BackgroundBlack;

    /// <summary>
    /// Shown by SetCorners when both diagonals on one side are open but the cell two steps away is
    /// not open or lies off the grid.
    /// </summary>
    public GameObject TopU;
    public GameObject RightU;
    public GameObject BottomU;
    public GameObject LeftU;

    /// <summary>
    /// Shown by SetCorners instead of the U piece when the cell two steps away is an open play
    /// cell.
    /// </summary>
    public GameObject TopHole;
    public GameObject RightHole;
    public GameObject BottomHole;
    public GameObject LeftHole;

    /// <summary>
    /// When set, both backgrounds stay hidden whatever the position.
    /// </summary>
    public bool HideBackground;

    public override void SetGridPosition(int x, int y) {
        if (HideBackground) {
            BackgroundWhite.SetActive(false);
            BackgroundBlack.SetActive(false);
        }
        else {
            // Checkerboard: (2,3) sums to 5, which is odd, so the dark background shows; (2,2)
            // gets the light one.
            bool isLight = (x + y) % 2 == 0;
            BackgroundWhite.SetActive(isLight);
            BackgroundBlack.SetActive(!isLight);
        }
        
        // Stored after the background is set; SetBorders and SetCorners read these instead of
        // taking parameters.
        gridX = x;
        gridY = y;
    }

    public void SetBorders() {
        int x = gridX;
        int y = gridY;

        // The grid is indexed [x][y], with y growing toward the side drawn by the Bottom pieces.
        M3BaseTile[][] grid = Match3Grid.Instance.grid;

        // The left grid edge counts as a bordering neighbour, and the short-circuit means grid[x -
        // 1] is only read when x > 0.
        if (x <= 0 || ShouldBorderToTile(grid[x - 1][y])) {
            bool cornerFound = false;
            if (y == 0 || ShouldBorderToTile(grid[x][y - 1])) {
                Tlc.SetActive(true);
                Left.SetActive(true);
                Top.SetActive(true);
                cornerFound = true;
            }

            // The then-branch is empty on purpose: the bottom-left corner is drawn in the else
            // branch, that is, on the last row or when the cell below needs a border.
            if (y < Match3Grid.Instance.MaxY - 1 && !ShouldBorderToTile(grid[x][y + 1])) {
            }
            else {
                cornerFound = true;
                Blc.SetActive(true);
                Left.SetActive(true);
                Bottom.SetActive(true);
            }

            // With neither corner drawn, only the straight left edge shows.
            if (!cornerFound) {
                Left.SetActive(true);
            }
        }

        // Mirrors the left-side logic, with the grid edge at MaxX - 1.
        if (x >= Match3Grid.Instance.MaxX - 1 || ShouldBorderToTile(grid[x + 1][y])) {
            bool cornerFound = false;
            if (y == 0 || ShouldBorderToTile(grid[x][y - 1])) {
                Trc.SetActive(true);
                Right.SetActive(true);
                Top.SetActive(true);
                cornerFound = true;
            }

            if (y < Match3Grid.Instance.MaxY - 1 && !ShouldBorderToTile(grid[x][y + 1])) {
            }
            else {
                Brc.SetActive(true);
                Right.SetActive(true);
                Bottom.SetActive(true);
                cornerFound = true;
            }

            if (!cornerFound) {
                Right.SetActive(true);
            }
        }

        // Adds a plain top edge only when no top corner is already shown.
        if ((y == 0 || ShouldBorderToTile(grid[x][y - 1])) && !(Trc.activeSelf || Tlc.activeSelf)) {
            Top.SetActive(true);
        }


        if ((y >= Match3Grid.Instance.MaxY - 1 || ShouldBorderToTile(grid[x][y + 1])) && !(Brc.activeSelf || Blc.activeSelf)) {
            Bottom.SetActive(true);
        }
    }

    /// <summary>
    /// For each open diagonal neighbour, clears the two straight edges meeting there and may mark
    /// an inner corner. When both diagonals on one side are open and the inner piece between them
    /// is on, that side becomes a hole or a U instead.
    /// </summary>
    public void SetCorners() {
        bool topBorder = false;
        bool rightBorder = false;
        bool bottomBorder = false;
        bool leftBorder = false;

        M3BaseTile[][] grid = Match3Grid.Instance.grid;
        List<M3BaseTile> surroundingTiles = grid.GetSurroundingTiles(this);

        foreach (var tile in surroundingTiles) {
            // Only open play cells matter here; neighbours that need a border are skipped.
            if (ShouldBorderToTile(tile)) continue;
            //LeftCorner
            if (tile.gridX == gridX - 1 && tile.gridY == gridY - 1) {
                // Left.activeSelf is read before the lines below clear it, so this check must stay
                // first.
                if (Left.activeSelf) {
                    LeftTrx.SetActive(true);
                }

                topBorder = true;
                Left.SetActive(false);
                Top.SetActive(false);
            }

            //Top Corner
            if (tile.gridX == gridX + 1 && tile.gridY == gridY - 1) {
                // The inner piece needs the cell straight above to be a bordering one.
                if (ShouldBorderToTile(grid[gridX][gridY - 1]) && !ShouldBorderToTile(tile)) {
                    TopBrx.SetActive(true);
                }

                rightBorder = true;
                Right.SetActive(false);
                Top.SetActive(false);
            }

            //RightCorner
            if (tile.gridX == gridX + 1 && tile.gridY == gridY + 1) {
                if (ShouldBorderToTile(grid[gridX + 1][gridY]) && !ShouldBorderToTile(tile)) {
                    RightBlx.SetActive(true);
                }
                bottomBorder = true;
                Right.SetActive(false);
                Bottom.SetActive(false);
            }

            //Bottom Corner
            if (tile.gridX == gridX - 1 && tile.gridY == gridY + 1) {
                if (ShouldBorderToTile(grid[gridX][gridY + 1]) && !ShouldBorderToTile(tile)) {
                    BottomTlx.SetActive(true);
                }

                leftBorder = true;
                Left.SetActive(false);
                Bottom.SetActive(false);
            }
        }

        //Bottom
        if (bottomBorder && leftBorder && BottomTlx.activeSelf) {
            // Example: for a tile at (3,4) with MaxY 8, 4 < 6, so grid[3][6] is checked: if it is
            // open the hole shows, otherwise the U. On rows 6 and 7 the result is always U.
            if ((gridY < Match3Grid.Instance.MaxY - 2 && !ShouldBorderToTile(grid[gridX][gridY + 2]))) {
                BottomHole.SetActive(true);
            }
            else {
                BottomU.SetActive(true);
            }

            BottomTlx.SetActive(false);
        }

        //Corner
        if (bottomBorder && rightBorder && RightBlx.activeSelf) {
            if ((gridX < Match3Grid.Instance.MaxX - 2 && !ShouldBorderToTile(grid[gridX + 2][gridY]))) {
                RightHole.SetActive(true);
            }
            else {
                RightU.SetActive(true);
            }

            RightBlx.SetActive(false);
        }

        //Top
        if (rightBorder && topBorder && TopBrx.activeSelf) {
            // Only checked when gridY is 3 or more; on rows 0 to 2 the result is always U.
            if ((gridY > 2 && !ShouldBorderToTile(grid[gridX][gridY - 2]))) {
                TopHole.SetActive(true);
            }
            else {
                TopU.SetActive(true);
            }

            TopBrx.SetActive(false);
        }

        //Left
        if (topBorder && leftBorder && LeftTrx.activeSelf) {
            if ((gridX > 2 && !ShouldBorderToTile(grid[gridX - 2][gridY]))) {
                LeftHole.SetActive(true);
            }
            else {
                LeftU.SetActive(true);
            }

            LeftTrx.SetActive(false);
        }
    }

    /// <summary>
    /// A neighbour needs a border when it does not take objects, lets objects fall through, or is a
    /// SpawnPointTile or TeleportIn. ForceNoBorder overrides all of these. The argument's fields
    /// are read, so it must not be null.
    /// </summary>
    protected bool ShouldBorderToTile(M3BaseTile tile) {
        if (tile.ForceNoBorder) {
            return false;
        }
        return !tile.allowObjects || tile.allowObjectFallThrough || tile is SpawnPointTile || tile is TeleportIn;
    }
}
