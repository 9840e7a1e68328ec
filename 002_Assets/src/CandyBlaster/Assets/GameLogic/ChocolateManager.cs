/*
 * Tracks how many chocolate tiles are on the board and spreads chocolate after each move in which
 * none was removed. RoundComplete clears the per-turn removal flag and MoveComplete runs the
 * spread check, so the flag covers a single move. The spread picks a random start cell, scans the
 * grid with wrap-around and turns the first non-chocolate tile that touches chocolate into a new
 * chocolate tile.
 */
using UnityEngine;
using Assets.Framework.Json;
using Newtonsoft.Json;

public class ChocolateManager : MonoBehaviour {

    private static ChocolateManager instance;
    int numberOfActiveChocolates = 0;
    private bool removedOneThisTurn;

    public static ChocolateManager Instance
    {
        get
        {
            if (!instance)
            {
                GameObject chocolateManager = new GameObject("ChocolateManager");
                instance = chocolateManager.AddComponent<ChocolateManager>();
            }
            return instance;
        }
    }

    public void Awake() {
        Match3Grid.Instance.RoundComplete += OnNewMove;
        Match3Grid.Instance.MoveComplete += OnMoveComplete;
    }

    public void ChocolateAdded () {
        numberOfActiveChocolates++;
    }

    public void ChocolateRemoved () {
        numberOfActiveChocolates--;
        UIIngame.Instance.UIChocoPanel.UpdateChocolatesLeft (numberOfActiveChocolates);
        removedOneThisTurn = true;
    }
    public int GetNumChocolatesLeft() {
        return numberOfActiveChocolates;
    }

    public bool AllChocolateGone () {
        // A count of zero or below counts as all chocolate gone.
        return numberOfActiveChocolates < 1;
    }

    public bool WasChocolateRemovedThisTurn () {
        return removedOneThisTurn;
    }

    public void OnNewMove() {
        removedOneThisTurn = false;
    }

    public void OnMoveComplete () {
        if (!removedOneThisTurn) {
            var grid = Match3Grid.Instance.grid;
            // Starts at a random row and column and wraps past the last index, so each cell is
            // visited once; with 3 rows and start row 2, the order is 2, 0, 1.
            int startRow = Random.Range (0, grid.Length);
            int i = startRow;
            bool hasAdded = false;
            do {               
                int startColumn = Random.Range (0, grid[i].Length);
                int j = startColumn;
                do {                    
                    var tile = grid [i] [j];
                    // Uses an exact type comparison, so only tiles whose runtime type is ChocoTile
                    // count as chocolate.
                    if (tile.GetType () != typeof(ChocoTile)) {
                        foreach (var neighbour in grid.GetNeighbours (tile)) {
                            if (neighbour == null) {
                                continue;
                            }
                            if (neighbour.GetType () == typeof(ChocoTile)) {
                                int x = tile.gridX;
                                int y = tile.gridY;
                                // Only one tile spreads per move; if no cell borders chocolate,
                                // nothing is added.
                                grid.AppendTile (M3BaseTile.CreateTile (new SpawnInfo { prefab = "chocolate", x=x, y=y}), x, y);
                                hasAdded = true;
                                break;
                            }
                        }
                        if (hasAdded) {
                            break;
                        }
                    }
                    j++;
                    if (j >= grid [i].Length) {
                        j = 0;
                    }
                } while (j != startColumn);
                if (hasAdded) {
                    break;
                }
                i++;
                if (i >= grid.Length) {
                    i = 0;
                }
            } while (i != startRow);
        }
    }
}
