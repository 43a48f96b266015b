// Stand-in for the widget UI plug-in: UISprite (a widget showing one sprite of an atlas), UIAtlas and UISpriteData.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget {
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

    UIAtlas mAtlas;
    string mSpriteName = "";
    float mFillAmount = 1f;
    public Type type = Type.Simple;

    public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }
    public string spriteName { get => mSpriteName; set => mSpriteName = value ?? ""; }
    public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
    public override Texture mainTexture { get => mAtlas != null ? mAtlas.texture : null; set { } }
    public override Material material { get => mAtlas != null ? mAtlas.spriteMaterial : null; set { } }

    public UISpriteData GetAtlasSprite() => mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;

    // Takes the sprite's size in pixels.
    public override void MakePixelPerfect() {
        base.MakePixelPerfect();
        var sp = GetAtlasSprite();
        if (sp != null && (type == Type.Simple || type == Type.Filled)) SetDimensions(sp.width + sp.paddingLeft + sp.paddingRight, sp.height + sp.paddingTop + sp.paddingBottom);
    }
}

// One sprite of an atlas: its rectangle in the atlas texture (pixels, from the top left) and padding.
public class UISpriteData {
    public string name = "Sprite";
    public int x, y, width, height;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour {
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public Texture texture => spriteMaterial != null ? spriteMaterial.mainTexture : null;

    public UISpriteData GetSprite(string name) {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (var s in spriteList) if (s != null && s.name == name) return s;
        return null;
    }
    public BetterList<string> GetListOfSprites() {
        var list = new BetterList<string>();
        foreach (var s in spriteList) if (s != null) list.Add(s.name);
        return list;
    }
}
