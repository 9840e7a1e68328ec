/*
 * Plays the sound named by SoundName through the shared CBAudioManager instance whenever PlaySound
 * is called.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour 
{
    public string SoundName = "general_general-click";

    public void PlaySound() 
    {
        CBAudioManager.Instance.PlaySound(SoundName, 0f, 0.5f);
    }    
}
