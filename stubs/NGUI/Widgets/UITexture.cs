// Stand-in for the widget UI plug-in: UITexture, a widget showing a whole texture (or the part uvRect names).
using UnityEngine;

public class UITexture : UIWidget {
    Texture mTexture;
    Shader mShader;
    Material mMaterial;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture { get => mTexture; set => mTexture = value; }
    public override Material material { get => mMaterial; set => mMaterial = value; }
    public Shader shader { get => mShader; set => mShader = value; }

    // Takes the texture's size in pixels (of the uvRect part).
    public override void MakePixelPerfect() {
        base.MakePixelPerfect();
        if (mTexture != null) SetDimensions(Mathf.RoundToInt(mTexture.width * uvRect.width), Mathf.RoundToInt(mTexture.height * uvRect.height));
    }
}
