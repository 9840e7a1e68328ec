/*
 * Blocker over a "DigDug" tile that loses one health point per hit or match and shows a sprite for
 * its remaining health. When health drops below 1 it plays a destroy animation, then removes
 * itself from the grid and updates the DigDug panel's count of tiles left.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


public class DigDugBlocker : M3BaseTile, ISettingsObject {

    public const int JELLY_MAX_HEALTH = 4;
    public int HealthPoints;

    public SpriteRenderer Graphics;

    private bool isDestroyed;

    public GameObject HitParticle;

    public M3AnimationTrigger DamageAnimation;

    public Sprite[] SpritesInHPOrder;

    public override void SetGridPosition(int x, int y) {
        if (this.UnderlyingTile == null) {
            SpawnInfo info = new SpawnInfo();
            info.x = x;
            info.y = y;
            info.prefab = "DigDug";
            this.UnderlyingTile = M3BaseTile.CreateTile(info);
            M3BaseTile.PlaceUnderlying(UnderlyingTile, x, y);
        }
        base.SetGridPosition(x, y);
        SetHp();
    }

    private void SetHp() {
        // The index is HealthPoints - 1, clamped to 0..3: 4 gives 3 and 1 gives 0, and
        // out-of-range values clamp, so SpritesInHPOrder needs at least four entries.
        Graphics.sprite = SpritesInHPOrder[Mathf.Clamp(HealthPoints-1, 0, JELLY_MAX_HEALTH-1)];
    }

    public override M3BaseObject OnHit(M3Color hitByColor, float scoreModifier = 1) {
        Damaged();
        return base.OnHit(hitByColor, scoreModifier);
    }

    public override M3BaseObject OnMatch(DragDirection lastDirection, List<M3BaseTile> matches) {
        Damaged();
        return base.OnMatch(lastDirection, matches);
    }

    private void Damaged() {
        // Once destruction has started, further hits and matches no longer lower health.
        if (isDestroyed) return;
        HealthPoints--;
        SetHp();
        HitParticle.SetActive(true);
        if (HealthPoints < 1) {
            DamageAnimation.TriggerName = "destroy";
            DamageAnimation.StartAnimation(this.gameObject, null, OnDestroyFinished);
            isDestroyed = true;
        }
        else {
            DamageAnimation.TriggerName = "damage";
            DamageAnimation.StartAnimation(this.gameObject, null, OnDamageAnimationFinished);
        }
        // The integer Random.Range excludes its maximum, so the sound suffix is 1 to 4.
        CBAudioManager.Instance.PlaySound("ingame_waffle-crushed_" + UnityEngine.Random.Range(1, 5), transform.position, 0f, 0.5f, 0f, false, 128);
    }

    private void OnDamageAnimationFinished() {
    }

    private void OnDestroyFinished() {
        Match3Grid.Instance.TileRemoved(this, UnderlyingTile);
        // The tile below is no longer flagged as underlying once the blocker is gone.
        UnderlyingTile.IsUnderlying = false;
        GameObject.Destroy(this.gameObject);
        UIIngame.Instance.UIDigDugPanel.UpdateTilesLeft();
    }

    public void DeserializeSettings(JObject settings) {
        JToken hp;
        // A missing "health" key defaults to JELLY_MAX_HEALTH, which is 4.
        HealthPoints = settings.TryGetValue("health", out hp) ? hp.Value<int>() : JELLY_MAX_HEALTH;
    }
}
