/*
 * Plays a flipbook on a Label by swapping its style's normal background through a Texture2D array
 * at a fixed frame interval. One StartAnim overload expects the component and its textures to be
 * in place already and returns null otherwise; the other adds the component if needed and loads
 * the frames by name through TextureMgr. Update moves on one frame every timePerFrame seconds,
 * wrapping when looping, or else clearing the background and stopping the component.
 */
using System;

[Serializable]
public class TextureAnimation : IAnimation
{
    public bool usePrefixNaming;

    public string prefixName;

    public string typeName;

    public int frameCount;

    public UnityEngine.Texture2D[] textures;

    public float timePerFrame;

    private float currTiming;

    private int currIndex;

    private Label uiObject;

    public TextureAnimation()
    {
        usePrefixNaming = true;

        prefixName = String.Empty;

        typeName = String.Empty;

        frameCount = 8;

        // At 0.03 s per frame the flipbook runs at about 33 frames a second.
        timePerFrame = 0.03f;
    }

    public static TextureAnimation StartAnim(UIObject obj, bool isLoop, Boo.Lang.ICallable endDel)
    {
        TextureAnimation anim = (TextureAnimation)obj.gameObject.GetComponent(typeof(TextureAnimation));

        // With no existing component there are no frames to play, so this overload logs and
        // returns null instead of adding one.
        if (null == (UnityEngine.Object)anim)
        {
            UnityEngine.Debug.Log("Not support:TextureAnimation not on usePrefixNaming is not support in progam settings!!!");

            return null;
        }

        anim.PlayAnim(isLoop, endDel);

        return anim;
    }

    public static TextureAnimation StartAnim(UIObject obj, bool isLoop, string prefixName, string texTypeName, int frameCnt, Boo.Lang.ICallable endDel)
    {
        TextureAnimation anim = (TextureAnimation)obj.gameObject.GetComponent(typeof(TextureAnimation));

        if (null == (UnityEngine.Object)anim) anim = (TextureAnimation)obj.gameObject.AddComponent(typeof(TextureAnimation));

        anim.PlayAnim(isLoop, prefixName, texTypeName, frameCnt, endDel);

        return anim;
    }

    [Boo.Lang.DuckTyped()]
    public static object StopAnim(UIObject obj, bool destroy)
    {
        TextureAnimation anim = (TextureAnimation)obj.gameObject.GetComponent(typeof(TextureAnimation));

        if (null == (UnityEngine.Object)anim) return null;

        anim.StopAnim(destroy);

        return null;
    }

    private void UsingPrefixNameing(string prefixName, string texTypeName, int frameCnt)
    {
        usePrefixNaming = true;

        this.prefixName = prefixName;

        typeName = texTypeName;

        frameCount = frameCnt;

        textures = null;

        // Frames load as prefix_1 to prefix_N: prefix "fire" with frameCnt 3 loads fire_1, fire_2
        // and fire_3 of the given type.
        textures = new UnityEngine.Texture2D[frameCount];

        UnityEngine.Texture2D tex = null;

        for (int i = 0; i < frameCount; i++)
        {
            tex = TextureMgr.instance().LoadTexture(this.prefixName + "_" + (i + 1), typeName);

            textures[i] = tex;
        }
    }

    public override void PlayAnim(bool isLoop, Boo.Lang.ICallable endDel)
    {
        base.PlayAnim(isLoop, endDel);

        currIndex = 0;

        currTiming = 0;

        // A Label is needed on the same GameObject; without one, Update does nothing.
        uiObject = (Label)this.gameObject.GetComponent(typeof(Label));
    }

    public override void PlayAnim(bool isLoop, string prefixName, string texTypeName, int frameCnt, Boo.Lang.ICallable endDel)
    {
        base.PlayAnim(isLoop, endDel);

        currIndex = 0;

        currTiming = 0;

        uiObject = (Label)this.gameObject.GetComponent(typeof(Label));

        UsingPrefixNameing(prefixName, texTypeName, frameCnt);
    }

    public override void StopAnim(bool destroy)
    {
        base.StopAnim(destroy);
    }

    public override void Update()
    {
        if (isFinish) return;

        if (null == (UnityEngine.Object)uiObject) return;

        if (null == textures) return;

        currTiming += UnityEngine.Time.deltaTime;

        // The timer resets to zero instead of carrying the surplus, so each frame lasts at least
        // timePerFrame and a long frame moves ahead by only one image.
        if (currTiming < timePerFrame) return;

        currTiming = 0;

        currIndex++;

        if (currIndex < textures.Length)
        {
            uiObject.mystyle.normal.background = textures[currIndex];

            return;
        }

        if (isLoop)
        {
            currIndex = 0;

            uiObject.mystyle.normal.background = textures[currIndex];

            return;
        }

        // At the end of a run that does not loop, the background is cleared and the component is
        // stopped with destroy set to false.
        uiObject.mystyle.normal.background = null;

        this.StopAnim(false);
    }
}
