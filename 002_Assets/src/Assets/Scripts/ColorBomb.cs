/*
 * Color bomb combo piece that, when destructed, fires a ray at every grid object of one color.
 * Destruct marks the bomb and starts BlastObjectsCoroutine. The coroutine raises GridActions while
 * the rays fly and then destroys the bomb's GameObject instead of pooling it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ColorBomb : M3BaseObject
{
    private bool isBlasting = false;
    private M3BaseObject hitBy;

    public override bool IsComboObject()
    {
        return true;
    }

    public override SpecialObjectType SpecialObject
    {
        get
        {
            return SpecialObjectType.ColorBomb;
        }
    }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed)
            return null;

        // Set before the coroutine starts, so a second hit during the blast returns null.
        thisisdestroyed = true;

		ScoreManager.Instance.ComboCandyTriggered ();

        // With no hitting color, the level's color generator picks one.
        if (hitByColor == M3Color.NONE)
        {
            hitByColor = Match3Grid.Instance.currentGame.GetGenerator().GetNext();
        }

        StartCoroutine(BlastObjectsCoroutine(hitByColor));

        return this;
    }

    private IEnumerator BlastObjectsCoroutine(M3Color hitByColor)
    {
        isAnimating = true;
        yield return new WaitForSeconds(0.2f);

        List<M3BaseTile> tiles = FindObjectsToDestruct(hitByColor);
        GameObject effectPrefab = GameLibrary.Instance.GameObjects[ComboHelper.GetColorBombRayFromColor(hitByColor)];

        Match3Grid.Instance.GridActions++;

        // Rays are staggered by 0.05, so six targets take 0.2 + 6 × 0.05 + 0.15 = 0.65 before the
        // bomb is removed. Objects without a tile and the bomb's own tile are skipped.
        foreach (M3BaseTile tile in tiles)
        {
            if (tile == null || tile == currentTile) continue;
            GameObject ray = (GameObject)Instantiate(effectPrefab, transform.position + Vector3.back * 5, Quaternion.identity);
            EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, tile.transform.position + Vector3.back * 5, 0.2f, tile, ComboHelper.OnNormalComboRayFinished);

            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.15f);
        Match3Grid.Instance.GridActions--;
        isAnimating = false;
        Destroy(gameObject);
    }

    private List<M3BaseTile> FindObjectsToDestruct(M3Color color)
    {
		// GetComponentsInChildren skips inactive objects by default, so deactivated pooled pieces
		// are not targeted.
		IEnumerable<M3BaseObject> objectsWithColor = Match3Grid.Instance.objectContainer.GetComponentsInChildren<M3BaseObject>().Where (x => x.color == color);
		return objectsWithColor.Select (o => o.currentTile).ToList ();     
    }
}
