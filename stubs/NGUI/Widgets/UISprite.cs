// Stand-in for the widget UI plug-in: UISprite (a widget showing one sprite of an atlas), UIAtlas and UISpriteData.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget {
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

    UIAtlas mAtlas;
    string mSpriteName = "";
    float mFillAmount = 1f;
    public Type type = Type.Simple;
    public FillDirection fillDirection = FillDirection.Radial360;
    public bool invert;

    public UIAtlas atlas { get => mAtlas; set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } } }
    public string spriteName { get => mSpriteName; set { value = value ?? ""; if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } } }
    public float fillAmount { get => mFillAmount; set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } } }
    public bool isValid => GetAtlasSprite() != null;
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

// One sprite of an atlas: its rectangle in the atlas texture (pixels, from the top left), border and padding.
public class UISpriteData {
    public string name = "Sprite";
    public int x, y, width, height;
    public int borderLeft, borderRight, borderTop, borderBottom;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour {
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public float pixelSize = 1f;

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
