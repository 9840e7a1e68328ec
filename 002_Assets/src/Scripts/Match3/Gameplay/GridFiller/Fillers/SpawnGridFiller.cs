/*
 * Fills every empty tile that allows objects where it stands, going column by column and from row
 * 0 downward. It uses the tile's scheduled object when there is one and otherwise takes a new
 * object from the generator, and it returns true when at least one tile was filled.
 */
using System.Collections.Generic;

// This is a standard grid filler. He will fill all empty AND spawnable tiles with objects from the level generator
class SpawnGridFiller : IM3GridFiller
    {
        public bool Fill(Match3Grid match3Grid, M3ObjectGenerator generator)
        {
             List<M3BaseTile> movedTiles = new List<M3BaseTile>();
        
            for (int x = 0; x < Match3Grid.Instance.grid.Length; x++)
            {
                for (int y = 0; y < Match3Grid.Instance.grid[x].Length; y++)
                {
                    if (!Match3Grid.Instance.grid[x][y].AllowsObjects())
                        continue;
                
                if (Match3Grid.Instance.grid[x][y].currentObject == null) {
                    if (Match3Grid.Instance.grid[x][y].scheduledToSpawn==null) { 
                    Match3Grid.Instance.AssignTile(Match3Grid.Instance.grid[x][y], generator.GetNextObject(M3Color.NONE), AssignAction.SPAWN);
                }
                    else {
                                    Match3Grid.Instance.AssignTile(Match3Grid.Instance.grid[x][y], Match3Grid.Instance.grid[x][y].scheduledToSpawn, AssignAction.SPAWN);
                                    // The scheduled object is cleared once assigned so that it is
                                    // not spawned again on a later fill.
                                    Match3Grid.Instance.grid[x][y].scheduledToSpawn = null;
                                }
                        movedTiles.Add(Match3Grid.Instance.grid[x][y]);
                    }

            }

        }
            return movedTiles.Count > 0;
    }
    }
