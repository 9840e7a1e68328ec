/*
 * Base for pieces whose sprite follows their M3Color. SetColor applies the first DifferentColors
 * entry that matches and leaves the sprite unchanged when none does.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorSwitchableObject : M3BaseObject
{
    public SpriteRenderer SpriteRenderer;
    public List<ColorInfo> DifferentColors;

    public virtual void SetColor(M3Color color)
    {
        foreach (ColorInfo info in DifferentColors)
        {
            if (color != info.ObjectColor) continue;
            SpriteRenderer.sprite = info.Sprite;
            break;
        }
    }
}

[System.Serializable]
public class ColorInfo
{
    public M3Color ObjectColor;
    public Sprite Sprite;
}
