/*
 * Draws a texture stretched to its rect. Setting texturePath loads the texture and resizes the
 * rect to the texture's size, and setWH can override either side afterwards.
 */
using System;
using UnityEngine;

[Serializable()]
public class SimpleTexture2D : UIElement
{
    protected Texture2D texture;

    public SimpleTexture2D()
    {
    }

    public override Int32 Draw()
    {
        if (texture != null)
        {
            GUI.DrawTexture(rect, texture);
        }
        return 0;
    }

    public virtual System.Object texturePath
    {
        set
        {
            // A failed load leaves texture null, so Draw paints nothing and the rect keeps its old
            // size.
            texture = TextureConfig.instance().LoadTextureByKey((string)value, TextureType.BACKGROUND);
            if (texture != null)
            {
                rect.width = texture.width;
                rect.height = texture.height;
            }
        }

    }

    public virtual void  setWH(Int32 w, Int32 h)
    {
        // A value of zero or less leaves that side unchanged.
        if (w > 0)
        {
            rect.width = w;
        }
        if (h > 0)
        {
            rect.height = h;
        }
    }
}
