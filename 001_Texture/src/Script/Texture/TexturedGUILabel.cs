/*
 * Declares a serializable Unity component whose constructor and overridable Main method do
 * nothing.
 */
using System;
using UnityEngine;
[Serializable]
public class TexturedGUILabel : MonoBehaviour
{
    public TexturedGUILabel()
    {
    }

    public virtual void Main()
    {
    }
}
