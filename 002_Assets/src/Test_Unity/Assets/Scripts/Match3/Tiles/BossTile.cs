/*
 * Grid tile linked to a boss: a hit stuns the boss while it is alive, and level settings choose
 * how its look direction is set.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BossTile : M3BaseTile, ISettingsObject {
    public enum LookDirectionDetermination
    {
        ForceLeft,
        ForceRight,
        ForceUp,
        ForceDown,
        Random,
        BestFit
    }

    public LookDirectionDetermination DirectionDetermination;
    public FOVBoss Boss;

    public bool First;

    public override M3BaseObject OnHit(M3Color hitByColor, float scoreModifier = 1) {
        if (Boss && Boss.CurrentHealth > 0) {
            Boss.Stun(this);
        }
        return null;
    }

    public void DeserializeSettings(JObject settings) {
        JToken dir;
        // A missing "lookDir" keeps the current value; the integer maps by enum order, so 5 gives
        // BestFit.
        if (settings.TryGetValue("lookDir", out dir)) {
            DirectionDetermination = (LookDirectionDetermination) (int)dir;
        }
    }
}
