/*
 * Destroys its GameObject once its particle system and all child systems are no longer alive.
 */
using UnityEngine;

public class DestroyWhenParticleFinished : MonoBehaviour
{
    private void Update()
    {
        if (!particleSystem.IsAlive(true))
        {
            Destroy(gameObject);
        }
    }
}
