/*
 * Moves an indestructible bandit one step along a bridge each time the grid settles, then sends it
 * off the table once it reaches the furthest registered bridge column. Start subscribes
 * OnGridStable to the grid's GridStable event, and each call runs Move. Move picks a neighbouring
 * bridge tile, swaps the bandit with that tile's object and clears the grid's HasDoneMatchCheck,
 * so the next step waits for another match check. The tile being left is kept in BridgeHelper so
 * the bandit does not step back. When gridX reaches BridgeHelper.LastXPosition, the bandit
 * unsubscribes, runs 20 units along x, and only then calls the base destruction.
 */
using System.Collections;
using UnityEngine;

internal class FriendlyBandit : M3BaseObject
{
    public Animator MarshallAnimator;
    public override SpecialObjectType SpecialObject { get { return SpecialObjectType.Indestructible; } }

    public override bool IsDestructable()
    {
        return false;
    }

    /// <summary>
    /// Set by FindDestinationTile and kept between moves; when no neighbour qualifies, it keeps its
    /// last value.
    /// </summary>
    private M3BaseTile destinationTile;

    public bool Thisisdestroyed
    {
        get { return thisisdestroyed; }
        set { thisisdestroyed = value; }
    }

    public void Start()
    {
        Match3Grid.Instance.GridStable += OnGridStable;
    }

    private void OnGridStable()
    {
        Move();
    }

    private void Move()
    {
        // LastXPosition is the highest column registered in BridgeHelper; while it still holds its
        // initial -1, every column passes this check.
        if (currentTile.gridX >= BridgeHelper.LastXPosition)
        {
            StartCoroutine(RunAwayFromTable());
            return;
        }
        if (!Match3Grid.Instance.HasDoneMatchCheck) return;
        FindDestinationTile();
        // Only a BridgeTile, or a tile lying over one, lets the bandit move; a neighbour chosen
        // only for being an UnfinishedBridgeTile ends this turn, and the check runs again on the
        // next GridStable.
        bool obstructed = destinationTile is BridgeTile || destinationTile.UnderlyingTile is BridgeTile;
        if (!obstructed) return;

        M3BaseObject temp = destinationTile.currentObject;
        // Stored before the swap so that the next FindDestinationTile skips the tile the bandit is
        // leaving.
        BridgeHelper.FriendlyBanditPreviousTile = currentTile;
        //Run and play sound
        StartCoroutine(RunForAShortWhile());
        
        // The two drags swap places: the destination's object goes to the bandit's tile and the
        // bandit goes to the destination, both over 0.5 seconds.
        Match3Grid.Instance.AssignTile(currentTile, temp, AssignAction.DRAG, 0.5f);
        Match3Grid.Instance.AssignTile(destinationTile, this, AssignAction.DRAG, 0.5f);
        CBAudioManager.Instance.PlaySound("ingame_bandit-moving", currentTile.gameObject.transform, 0, 0.5f, 0.15f);
        // Cleared so that Move returns early at the HasDoneMatchCheck test until the grid reports
        // another match check, giving one step per check.
        Match3Grid.Instance.HasDoneMatchCheck = false;
    }

    /// <summary>
    /// Tests the neighbours in the order x+1, x-1, y+1, y-1, and each hit overwrites
    /// destinationTile, so the last qualifying one wins. For example, with bridge tiles at both x+1
    /// and y-1, the bandit heads to y-1. A neighbour qualifies if it is inside the grid, is not the
    /// previous tile, and is a BridgeTile, an UnfinishedBridgeTile, or lies over a BridgeTile.
    /// </summary>
    private void FindDestinationTile()
    {
        if (currentTile.gridX + 1 <= Match3Grid.Instance.MaxX - 1 && BridgeHelper.FriendlyBanditPreviousTile != Match3Grid.Instance.grid[currentTile.gridX + 1][currentTile.gridY])
        { if (Match3Grid.Instance.grid[currentTile.gridX + 1][currentTile.gridY] is UnfinishedBridgeTile || Match3Grid.Instance.grid[currentTile.gridX + 1][currentTile.gridY] is BridgeTile || Match3Grid.Instance.grid[currentTile.gridX + 1][currentTile.gridY].UnderlyingTile is BridgeTile) destinationTile = Match3Grid.Instance.grid[currentTile.gridX + 1][currentTile.gridY]; }
        if (currentTile.gridX - 1 >= 0 && BridgeHelper.FriendlyBanditPreviousTile != Match3Grid.Instance.grid[currentTile.gridX - 1][currentTile.gridY])
        { if (Match3Grid.Instance.grid[currentTile.gridX - 1][currentTile.gridY] is UnfinishedBridgeTile || Match3Grid.Instance.grid[currentTile.gridX - 1][currentTile.gridY] is BridgeTile || Match3Grid.Instance.grid[currentTile.gridX - 1][currentTile.gridY].UnderlyingTile is BridgeTile) destinationTile = Match3Grid.Instance.grid[currentTile.gridX - 1][currentTile.gridY]; }
        if (currentTile.gridY + 1 <= Match3Grid.Instance.MaxY - 1 && BridgeHelper.FriendlyBanditPreviousTile != Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY + 1])
        { if (Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY + 1] is UnfinishedBridgeTile || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY + 1] is BridgeTile || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY + 1].UnderlyingTile is BridgeTile) destinationTile = Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY + 1]; }
        if (currentTile.gridY - 1 >= 0 && BridgeHelper.FriendlyBanditPreviousTile != Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY - 1])
        { if (Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY - 1] is UnfinishedBridgeTile || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY - 1] is BridgeTile || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY - 1].UnderlyingTile is BridgeTile) destinationTile = Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY - 1]; }
    }

    /// <summary>
    /// Hits do nothing and return null, so the bandit stays on the board; only CallBaseDestruct, at
    /// the end of RunAwayFromTable, removes it.
    /// </summary>
    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        //nothing
        return null;
    }

    public override void DestructionFinished()
    {
        //nothing
    }

    #region Run
    private IEnumerator RunForAShortWhile()
    {
        MarshallAnimator.SetBool("Run", true);
        yield return new WaitForSeconds(0.4f);
        MarshallAnimator.SetBool("Run", false);
    }

    private IEnumerator RunAwayFromTable()
    {
        // Unsubscribing first stops later GridStable events from calling Move while the bandit is
        // leaving.
        Match3Grid.Instance.GridStable -= OnGridStable;

        MarshallAnimator.SetTrigger("Flip");

        yield return new WaitForSeconds(1);

        MarshallAnimator.SetBool("Run", true);

        Vector3 from = transform.localPosition;
        // Slides 20 local units along x over 1.5 seconds, one Lerp step per frame.
        Vector3 to = transform.localPosition + new Vector3(20, 0, 0);
        float elapsedTime = 0.0f;
        float time = 1.5f;
        while (elapsedTime < time)
        {
            transform.localPosition = Vector3.Lerp(from, to, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        CallBaseDestruct();
    }

    private void CallBaseDestruct()
    {
        // Reaches the inherited Destruct, which this class's own override turns into a no-op.
        base.Destruct(M3Color.NONE, 0);
    }
    #endregion
}
