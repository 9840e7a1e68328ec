/*
 * Detaches the assigned particle object when this star is disabled.
 */
using UnityEngine;

public class EndGameStar : MonoBehaviour
{

    public GameObject Particles;
    void OnDisable()
    {
        // Unparented, it no longer follows this object's active state.
        Particles.transform.SetParent(null);
    }
}
