/// <summary>
/// Boss that scripts its first positions and punish spawns before handing over to the FOVBoss
/// logic. FindNextPosition and DoPunishAction each keep their own call counter. The first two
/// position calls pick fixed tile pairs, and the first two punish calls force fixed spawn tiles;
/// from the third call on, the base logic runs unchanged. Below level 20, the position counter
/// jumps to 10 so the base always chooses, the object container and light are hidden, and punish
/// actions are skipped.
/// </summary>
public class TutorialBoss : FOVBoss {
    private int positionTurn;
    private int punishTurn;

    protected override void FindNextPosition() {
        if(Match3Grid.Instance.currentLevel.LevelNumber < 20) {
            positionTurn = 10;
        }
        var grid = Match3Grid.Instance.grid;
        switch(positionTurn) {
            case 0:
                nextTileA = grid[7][4] as BossTile;
                nextTileB = grid[7][5] as BossTile;
                DetermineNextLookDirection(false, nextLookDirection, nextTileA, nextTileB);
                break;
            case 1:
                nextTileA = grid[7][2] as BossTile;
                nextTileB = grid[7][3] as BossTile;
                DetermineNextLookDirection(false, nextLookDirection, nextTileA, nextTileB);
                break;
            default:
                base.FindNextPosition();
                break;
        }

        if (Match3Grid.Instance.currentLevel.LevelNumber < 20) {
            ObjectContainer.gameObject.SetActive(false);
            Light.gameObject.SetActive(false);
        }

        positionTurn++;
    }

    protected override void DoPunishAction(M3BaseTile a, M3BaseTile b) {
        if(Match3Grid.Instance.currentLevel.LevelNumber < 20) {
            return;
        }
        var grid = Match3Grid.Instance.grid;
        switch(punishTurn) {
            case 0:
                overrideSpawnTile = grid[4][6];
                base.DoPunishAction(a, b);
                break;
            case 1:
                overrideSpawnTile = grid[6][1];
                base.DoPunishAction(a, b);
                break;
            default:
                base.DoPunishAction(a, b);
                break;
        }
        punishTurn++;
    }
}
