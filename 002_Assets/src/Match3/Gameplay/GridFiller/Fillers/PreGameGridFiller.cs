// This class is used to populate the grid on the level start only.
// Each spawned object is replaced until it forms no match, since matches on a new field would give awards outside the normal flow.
// Afterwards the grid is shuffled until at least one hint is available.
class PreGameGridFiller : IM3GridFiller
    {
        public bool Fill(Match3Grid match3Grid, M3ObjectGenerator generator)
        {

            // Walks Match3Grid.Instance rather than the match3Grid parameter, column by column,
            // filling every empty tile that accepts objects.
            for (int x = 0; x < Match3Grid.Instance.grid.Length; x++)
            {
                // Rows are visited from the highest index down to 0.
                for (int y = Match3Grid.Instance.grid[x].Length - 1; y >= 0; y--)
                {
                    if (Match3Grid.Instance.grid[x][y].AllowsObjects() && Match3Grid.Instance.grid[x][y].currentObject == null)
                    {
                        Match3Grid.Instance.AssignTile(Match3Grid.Instance.grid[x][y], generator.GetNextObject(M3Color.NONE), AssignAction.SPAWN);

                        while (Match3Grid.Instance.HasMatch(Match3Grid.Instance.grid, Match3Grid.Instance.grid[x][y] , Match3Grid.Instance.currentGameMode.MIN_MATCHES(), true).Count > 0)
                        {
                            // The rejected object is finished off before the tile gets a new one,
                            // so it does not linger beside its replacement.
                            Match3Grid.Instance.grid[x][y].currentObject.DestructionFinished();
                            Match3Grid.Instance.AssignTile(Match3Grid.Instance.grid[x][y], generator.GetNextObject(M3Color.NONE), AssignAction.SPAWN);
                        }
                    }
                }
            }
        
        // At most 101 shuffles run; the loop can stop with no hint on the grid.
        int iterations = 0;
           while (Hint.FindHints().Count < 1)
           {
            iterations++;
            Match3Grid.Instance.ShuffleGrid(true);

            if(iterations > 100) //if shuffling does not find any visible hint we stop trying
            {
                break;
            }
           }
           
           // This filler always reports false, whatever it placed.
           return false;
          
        }
    }
