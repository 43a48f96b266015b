using UnityEngine;
using System;
using System.Collections;
/// <summary>
/// 2d Image Element.
/// </summary>
#pragma warning disable
[Serializable]
public class SELSARENSprite {
    [HideInInspector]
    [SerializeField]
    public Texture2D texture = null;

    //属性模块，每个键值为名称，内容是rect
    protected Hashtable cachedModuleUV;

    /// <summary>
    /// 贴图宽
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected int _width;

    /// <summary>
    /// 贴图高
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected int _height;

    /// <summary>
    /// The texture edge which will be trimed away when texture is drawing.
    /// Because that by default, unity requires you to leave 1 pixel's spaces between each tiles 
    /// to avoid pixel jumping of the edge of the tiles when using `MinMapFilter`
    /// </summary>
    [SerializeField]
    protected int _border = 0;


	[SerializeField]
	private UIAtlas _atlas;
    
    /// <summary>
    /// A private parameterless constructor leaves cachedModuleUV null, so GetModuleUV on such an
    /// instance throws.
    /// </summary>
    SELSARENSprite()
    {
    }

    /// <summary>
    /// 传入图集创建2d图像对象
    /// </summary>
    /// <param name="atlas"></param>
    public SELSARENSprite(UIAtlas atlas)
    {
		this._atlas = atlas;
		if (this._atlas != null)
        {
			this.texture = (Texture2D)atlas.texture;
            this._width = texture.width;
            this._height = texture.height;
        }
        else
        {
			// Without an atlas the default icon is loaded; if that resource is missing, reading
			// texture.width throws.
			this.texture = Resources.Load("Textures/UI/icon/icon_default") as Texture2D;
			this._width = texture.width;
            this._height = texture.height;
        }
        this.cachedModuleUV = new Hashtable();
    }

    /// <summary>
    /// 传入图片生成2d图像对象
    /// </summary>
    /// <param name="image"></param>
    public SELSARENSprite(Texture2D image)
    {
        this.texture = image;
        this._width = image.width;
        this._height = image.height;
        this.cachedModuleUV = new Hashtable();
    }

    /// <summary>
    /// 图集宽度
    /// </summary>
    public int width
    {
        get
        {
            return this._width;
        }
    }

    /// <summary>
    /// 图集高度
    /// </summary>
    public int height
    {
        get
        {
            return this._height;
        }
    }

    /// <summary>
    /// 边缘渲染裁剪
    /// </summary>
    public int border
    {
        get
        {
            return this._border;
        }
        set
        {
            this._border = value;
        }
    }

    /// <summary>
    /// 图像对象，从图集图片或默认设置获取
    /// </summary>
    public Texture2D Image
    {
        get
        {
            return this.texture;
        }
    }

	public UIAtlas atlas {
		get {
			return this._atlas;
		}
	}


    /// <summary>
    /// 绘制一个模块
    /// </summary>
    /// <param name="moduleName">属性模块</param>
    /// <param name="position">绘制位置</param>
    public virtual void Draw(string moduleName, Rect position)
    {
        this.Draw(moduleName, position, false);
    }

    /// <summary>
    /// 边缘裁剪
    /// </summary>
    [Obsolete]
    public int edge
    {
        get
        {
            return this._border;
        }
        set
        {
            this._border = value;
        }
    }

    public virtual void Draw(string moduleName, Rect position, bool useGraphics)
    {
        this.Draw(moduleName, position, useGraphics, null);
    }

    public virtual void Draw(string moduleName, Rect position, bool useGraphics, Material mat)
    {
        if (IsNone()) return;

        if (string.IsNullOrEmpty(moduleName)) { return; }


        

        // Drawing happens only during Repaint, so calls in other IMGUI events do nothing and do
        // not consume input.
        if (Event.current.type != EventType.Repaint || Image == null 
            || (_atlas != null && (moduleName == null  || moduleName == string.Empty)))
            return;

        Rect r;
        bool drawWholeTexture = false;

        
        if (_atlas != null)
        {
            UISpriteData spriteData = _atlas.GetSprite(moduleName);
            
            if (spriteData == null)
            {
                this.DrawDefaultImage(position);
                return;
            }
            // The border is trimmed on every side; for example a 64x32 sprite with border 1 draws
            // its inner 62x30 region.
            r = new Rect(spriteData.x+border, spriteData.y+border, spriteData.width - (border << 1), spriteData.height - (border << 1));

        }
        else if(!Application.isPlaying)
        { 
            r = position;
        }
        else
        {
            r = new Rect(0f, 0f, width - 2*border, height - 2*border);
            drawWholeTexture = true;
        }

        

        if (!useGraphics)
        {
            
            if (drawWholeTexture)
            {
                GUI.DrawTexture(position, Image);
                return;
            }
            float u0 = r.x ;
            float v0 = r.y ;
            // The scale maps the source region onto position. The whole texture is drawn shifted
            // inside a clipping group so only that region shows; the extra 1 pixel covers rounding
            // seams.
            float uvw = (1f * position.width) / r.width;
            float uvh = (1f * position.height) / r.height;

            GUI.BeginGroup(new Rect(position.x, position.y,position.width,position.height));
            GUI.DrawTexture(new Rect(-u0 * uvw, -v0 * uvh,
                                                    Image.width * uvw  + 1,
                                                    Image.height * uvh + 1), Image);
            GUI.EndGroup();
            
            
           
        }
        else
        {
            //compute UV
            r = NGUIMath.ConvertToTexCoords(r, Image.width, Image.height);

            if (mat == null)
            {
                Graphics.DrawTexture(position, Image, r, 0, 0, 0, 0, null);
            }
            else
            {
                // This sets the caller's material texture, a change that stays after the call.
                mat.mainTexture = this.texture;
                Graphics.DrawTexture(position, texture, r, 0, 0, 0, 0, mat);
            }
        }
    }

    protected virtual void DrawDefaultImage(Rect position)
    {
		Texture2D defaultImage = Resources.Load("Textures/UI/icon/icon_default") as Texture2D;
        GUI.DrawTexture(position, defaultImage);
    }

    /// <summary>
    /// 查看指定模块是否存在
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public virtual bool IsModuleExist(string name)
    {
        if (_atlas != null)
        {
            if (_atlas.GetSprite(name) != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取指定模块的属性rect
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public virtual Rect GetModuleRect(string name)
    {
        if (_atlas != null)
        {
            UISpriteData sprite = _atlas.GetSprite(name);
            if (sprite != null)
            {

                //属性存放值 x,y,w,h
                return new Rect(sprite.x, sprite.y, sprite.width, sprite.height);
            }
            else
            {
                
                // An all-zero rect means the sprite does not exist, and GetModuleUV relies on
                // that.
                return new Rect(0, 0, 0, 0);
            }
        }
        else
        {
            
            return new Rect(0, 0, width, height);
        }
    }

    /// <summary>
    /// 获取绝对路径下的属性Rect
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public virtual Rect GetAbsolutiveSourceRect(string name)
    {
        if (border == 0) return GetModuleRect(name);
        // The border is doubled because it is trimmed from both opposite edges.
        int doubleBorder = border << 1;
        if (_atlas != null)
        {
            UISpriteData sprite = _atlas.GetSprite(name);
            if (sprite != null)
            {
                //属性存放值 x,y,w,h
                return new Rect(sprite.x + border, sprite.y + border, sprite.width - doubleBorder, sprite.height - doubleBorder);
            }
            else
            {
                //模块不存在
                return new Rect(0, 0, 0, 0);
            }
        }
        else
        {
            return new Rect(0, 0, width - doubleBorder, height - doubleBorder);
        }
    }


    /// <summary>
    /// 获取指定模块的属性UV值
    /// </summary>
    /// <param name="moduleName"></param>
    /// <returns></returns>
    public virtual Rect GetModuleUV(string moduleName)
    {
        // UVs are cached by name forever. Changing border or the atlas later does not refresh
        // cached entries, and missing names are never cached.
        if (cachedModuleUV[moduleName] == null)
        {
            Rect rect = GetModuleRect(moduleName);
            // Missing modules return an all-zero rect, which also covers a sprite placed at 0,0
            // with zero size.
            if (rect.x == 0 && rect.y == 0 && rect.width == 0 && rect.height == 0)
                return rect;

            float x = rect.x / width + 1f *edge / width;
            // V is flipped because texture UV origin is bottom-left while atlas rects count from
            // the top. edge is the same value as border, so the trim is applied here to the
            // untrimmed rect from GetModuleRect.
            float y = (height - rect.y - rect.height) / height + 1f*edge / height;
            float w = rect.width / width - 2f*edge/width;
            float h = rect.height / height - 2f*edge/height;
            cachedModuleUV[moduleName] = new Rect(x, y, w, h);
        }


        return (Rect)cachedModuleUV[moduleName];
        
    }


    /// <summary>
    /// 是否初始化完成，即包含有texture，
    /// </summary>
    /// <returns></returns>
    public virtual bool IsNone()
    {
        // True for textureless or zero-size sprites; Draw returns early on these.
        return  this.width == 0 || this.height == 0 || Image == null ;
    }

    public Rect GetTileRect(string name)
    {
        return GetModuleRect(name);
    }

    /// <summary>
    /// 查看指定模块是否存在
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsTileExist(string name)
    {
        return IsModuleExist(name);
    }

    /// <summary>
    /// 获得相同图片下某个模块相对的Rect矩形
    /// </summary>
    /// <param name="tileName"></param>
    /// <returns></returns>
    public Rect GetRelativeSourceRect(string tileName)
    {
        return GetModuleUV(tileName);
    }

    /// <summary>
    /// 图片贴图
    /// </summary>
    /// <returns></returns>
    public Texture2D getImage()
    {
        return Image;
    }

    /// <summary>
    /// 创建一个KOMSprite对象
    /// </summary>
    /// <param name="image">图源</param>
    /// <param name="data">xml文件</param>
    /// <returns></returns>
    [Obsolete]
    public static SELSARENSprite CreatSprite(Texture2D image, TextAsset data)
    {
        return new SELSARENSprite(image);
    }
}
#pragma warning restore
