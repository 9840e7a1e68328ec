/*
 * Collectible bag piece that shows its color's sprite. When removed, it plays a sound and spawns
 * the particle prefab listed for its color. The effect runs from Destruct, or from
 * DestructionFinished if the bag was never destructed; isCollected stops it from playing twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CandyBag : ColorSwitchableObject
{
    public const int CANDY_BAG_HOLDING_NUMBER = 5;

    [Serializable]
    public class ParticleInfo
    {
        public M3Color Color;
        public GameObject GameObject;
    }

    public  List<ParticleInfo> deathObjects;

    private bool isCollected;

    [HideInInspector]
    bool firstAssign = true;

    void Start()
    {
        SetColor(color);
    }

    public override void AssignedToTile()
    {
        if (firstAssign)
        {
            firstAssign = false;
        }
    }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed)
            return null;

        CBAudioManager.Instance.PlaySound("ingame_candybag", transform.position);

        // Only the first entry matching the bag's color spawns, 5 units along -z; with no matching
        // entry there are no particles.
        foreach (ParticleInfo info in deathObjects)
        {
            if (info.Color != color) continue;
            CFX_SpawnSystem.GetNextObject(info.GameObject, true).transform.position = transform.position - Vector3.forward * 5;
            break;
        }
        isCollected = true;

		// The base removal always uses NONE and score modifier 0, whatever the caller passed.
		M3BaseObject return_var = base.Destruct(M3Color.NONE, 0);
		return return_var;

    }

    public override void DestructionFinished()
    {
        if (!isCollected)
        {
            CBAudioManager.Instance.PlaySound("ingame_candybag", transform.position);

            foreach (ParticleInfo info in deathObjects)
            {
                if (info.Color != color) continue;
                CFX_SpawnSystem.GetNextObject(info.GameObject, true).transform.position = transform.position - Vector3.forward * 5;
                break;
            }
            isCollected = true;
        }

        base.DestructionFinished();
    }

}
