/*
 * Resolves sprite names and texture types to NGUI atlases and assigns them to UISprites, falling
 * back to a default icon when a sprite cannot be found. Atlases are loaded on first request,
 * either from Resources or from an asset bundle through OTAManager, and then cached by atlas name.
 * SetSpriteImage searches every known atlas for a name, while the TextureType overloads go
 * straight to the one atlas mapped to that type. GreySprite and UnGreySprite swap a sprite between
 * an atlas and a cached grey copy, matching them by the atlas's GameObject name.
 */
using System.Collections.Generic;
using fortress;
using OTA;
using UnityEngine;

public class IconSpriteManager : SingletonMonoBehaviour<IconSpriteManager>
{
    /// <summary>
    /// Every atlas name the manager can load, with its load method; names missing here make
    /// GetUIAtlasByName fail, and SetSpriteImage probes exactly these keys.
    /// </summary>
    private Dictionary<string, ResType> mAtlasResType = new Dictionary<string, ResType>
    {
        {"background", ResType.ResourcesLoad},
        {"icons", ResType.ResourcesLoad},
        {"gear", ResType.ResourcesLoad},
        {"icon_building", ResType.ResourcesLoad},
        {"race", ResType.ResourcesLoad},
        {"wheel_game", ResType.ResourcesLoad},
        {"generalSkill", ResType.ResourcesLoad},
        {"icons_unit", ResType.ResourcesLoad},
        {"offer_tool", ResType.ResourcesLoad},
        {"icons_mount", ResType.ResourcesLoad},

        //Asset bundle
        {"icon_chest", ResType.AssetBundleLoad},
        {"Glory_Icons", ResType.AssetBundleLoad},
        {"Offer_Bg", ResType.AssetBundleLoad},
        {"MemGame_Icons", ResType.AssetBundleLoad},
    };

    /// <summary>
    /// Resources.Load paths for the ResourcesLoad atlases; a ResourcesLoad name with no entry here
    /// makes GetUIAtlasByName return false.
    /// </summary>
    private Dictionary<string, string> mAtlasResPath = new Dictionary<string, string>
    {
        {"background", "Atlas/background"},
        {"icons", "Atlas/icons"},
        {"gear", "Atlas/gear"},
        {"icon_building", "Atlas/icon_building"},
        {"race", "Atlas/race"},
        {"wheel_game", "Atlas/wheel_game"},
        {"generalSkill", "NGUIAtalas/GeneralSkill"},
        {"icons_unit", "Atlas/icons_unit"},
        {"icons_mount", "Atlas/icons_mount"},
        {"offer_tool", "Atlas/offer_tool"},
    };

    private Dictionary<string, string> mAtlasAssetBundle = new Dictionary<string, string>
    {
        {"icon_chest", "Atlas_icon_chest" },
        {"Glory_Icons", "Atlas_Glory_Icons" },
        {"Offer_Bg", "Atlas_Offer_Bg" },
        {"MemGame_Icons", "Atlas_MemGame_Icons" },
    };

	/// <summary>
	/// Several types can share one atlas, e.g. ICON_ITEM and ICON_ELSE both resolve to "icons"; a
	/// type not listed makes GetAtlas return null and the TextureType SetIconSprite fall back to
	/// the default icon.
	/// </summary>
	private Dictionary<TextureType, string> mTexType2AtlasName = new Dictionary<TextureType, string> 
	{
		{TextureType.ICON_RESEARCH, "icon_building"}, 
		{TextureType.ICON_GENERAL, "background"},
		{TextureType.ICON_UNIT, "icons_unit"},
		{TextureType.ICON_ITEM, "icons"},
		{TextureType.ICON_ELSE, "icons"},
		{TextureType.ICON_KNIGHTSKILL, "generalSkill"},
		{TextureType.GLORY_ICONS, "Glory_Icons"},
		{TextureType.OFFER_BG, "Offer_Bg"},
        {TextureType.OFFER_TOOL, "offer_tool"},
        {TextureType.ICON_CHEST, "icon_chest"},
        {TextureType.MEMGAME_ICON, "MemGame_Icons"},
        {TextureType.ICON_MOUNT, "icons_mount"},
	};

	/// <summary>
	/// Loaded atlases keyed by base atlas name; only GetUIAtlasByName adds to it, so every atlas is
	/// loaded once.
	/// </summary>
	private Dictionary<string, UIAtlas> mAtlasDic = new Dictionary<string, UIAtlas>();
	/// <summary>
	/// Grey copies keyed by the same base name as mAtlasDic, filled only by GetGreyUIAtlasByName.
	/// </summary>
	private Dictionary<string, UIAtlas> mGreyAtlasDic = new Dictionary<string, UIAtlas>();

	/// <summary>
	/// Searches all atlases for the name; if none has it, the sprite shows "icon_default" from the
	/// ICON_ITEM atlas.
	/// </summary>
	public void SetIconSprite(UISprite sp, string spriteName)
	{
		bool haveSprite = SetSpriteImage(sp, spriteName);
        if (!haveSprite)
        {
            sp.atlas = GetAtlas(TextureType.ICON_ITEM);
            sp.spriteName = "icon_default";
        }
	}

    /// <summary>
    /// Same search as SetIconSprite, but the fallback is sprite "i10005" in the chest atlas.
    /// </summary>
    public void SetChestIcon(UISprite sp, string spriteName)
    {
        bool haveSprite = SetSpriteImage(sp, spriteName);
        if (!haveSprite)
        {
            sp.atlas = GetAtlas(TextureType.ICON_CHEST);
            sp.spriteName = "i10005";
        }
    }

    /// <summary>
    /// Returns true at the first atlas, in mAtlasResType enumeration, that holds the sprite; each
    /// atlas probed on the way is loaded and cached, so a miss loads all of them.
    /// </summary>
    private bool SetSpriteImage(UISprite sp, string spriteName)
    {
        // The tactics fix is applied before the search, so the fixed name is also what gets
        // assigned to the sprite.
        spriteName = TextureMgrCS.instance().FixIconNameForTactics(spriteName);
        bool findSprite = false;
        foreach (KeyValuePair<string, ResType> pair in mAtlasResType)
        {
            UIAtlas atlas;
            if (GetUIAtlasByName(pair.Key, out atlas) && atlas.GetSprite(spriteName) != null)
            {
                sp.atlas = atlas;
                sp.spriteName = spriteName;
                findSprite = true;
                break;
            }
        }
        return findSprite;
    }

    /// <summary>
    /// Loading happens as a side effect: asking about an atlas that was not yet loaded loads and
    /// caches it.
    /// </summary>
    public bool IsAtlasExist(string atlasName, string spriteName)
    {
        UIAtlas atlas;
        bool find = false;
        if (GetUIAtlasByName(atlasName, out atlas) && atlas.GetSprite(spriteName) != null)
        {
            find = true;
        }
        return find;
    }

	public void SetIconSprite(UISprite sp, TextureType texType, string spriteName)
	{
		// Only unit names get the tactics fix here; other types use the name as given.
		if (texType == TextureType.ICON_UNIT)
			spriteName = TextureMgrCS.instance().FixIconNameForTactics(spriteName);

		string atlasName;
		bool find = false;
		UIAtlas atlas;

		// Short-circuits: an unmapped type or an atlas that fails to load skips the sprite check
		// and lands in the fallback below.
		if (GetAtlasNameByTexType(texType, out atlasName) && GetUIAtlasByName(atlasName, out atlas) && atlas.GetSprite(spriteName) != null)
		{
			sp.atlas = atlas;
			sp.spriteName = spriteName;
			find = true;
		}

		if (!find)
		{
			sp.atlas = GetAtlas(TextureType.ICON_ITEM);
			sp.spriteName = "icon_default";
		}
	}

	public void SetIconSprite(UISprite sp, TextureType texType, int id)
	{
		SetIconSprite(sp, texType, id, 0, 0);
	}

    public void SetIconSprite(UISprite sp, TextureType texType, int id, int raceId)
    {
        SetIconSprite(sp, texType, id, 0, raceId);
    }

	/// <summary>
	/// Builds the sprite name from the ids, e.g. ICON_RESEARCH id 42 gives "timg_42", ICON_UNIT id
	/// 3 race 2 gives "ui_3_2", ICON_ELSE or MEMGAME_ICON id 42 gives "i42"; any other type leaves
	/// the sprite unchanged.
	/// </summary>
	public void SetIconSprite(UISprite sp, TextureType texType, int id, int level, int raceId)
	{
        switch (texType)
        {
            case TextureType.ICON_RESEARCH:
                SetIconSprite(sp, texType, "timg_" + id);
                break;
            case TextureType.ICON_UNIT:
                SetIconSprite(sp, texType, string.Format("ui_{0}_{1}", id, raceId));
                break;
            case TextureType.ICON_ELSE:
			case TextureType.MEMGAME_ICON:
				SetIconSprite(sp, texType, string.Format("i{0}", id));
				break;
		}
	}

	/// <summary>
	/// Returns null when the type is unmapped or its atlas cannot be loaded, so callers assigning
	/// the result may set a null atlas.
	/// </summary>
	public UIAtlas GetAtlas(TextureType texType)
	{
		string atlasName;
		UIAtlas atlas;
		if (GetAtlasNameByTexType(texType, out atlasName) && GetUIAtlasByName(atlasName, out atlas))
		{
			return atlas;
		}
		return null;
	}

	/// <summary>
	/// Strips the last 7 characters when the name contains "Clone", e.g. "icons(Clone)" (12 chars)
	/// becomes "icons", so instantiated atlas names map back to their dictionary keys.
	/// </summary>
	private string FixAtlasName(string atlasName)
	{
		// if clone atlas
		if (atlasName.Contains("Clone"))
		{
			atlasName = atlasName.Substring(0, atlasName.Length - 7);
		}
		return atlasName;
	}

    /// <summary>
    /// E.g. "icon_chest" gives "Atlas_icon_chest.unity3d"; any '/' in the type is turned into '_'.
    /// </summary>
    public string GetOTAName(string type)
    {
        string name = "Atlas_" + type + ".unity3d";
        return name.Replace("/", "_");
    }

	/// <summary>
	/// Cache first, then load by ResType; a successful load is added to mAtlasDic so the next call
	/// returns from the cache.
	/// </summary>
	private bool GetUIAtlasByName(string name, out UIAtlas atlas)
	{
        name = FixAtlasName(name);
		if (mAtlasDic.TryGetValue(name, out atlas))
			return true;

        ResType type;
        if (mAtlasResType.TryGetValue(name, out type))
        {
            if (type == ResType.ResourcesLoad)
            {
                string path;
                if (mAtlasResPath.TryGetValue(name, out path))
                {
                    // A missing prefab returns false without caching, so the load is retried on
                    // each later call.
                    GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
                    if (prefab == null)
                    {
                        return false;
                    }
                    // The atlas is instantiated under this manager and given the base name, so a
                    // sprite's atlas.name later resolves back to this key in GreySprite and
                    // UnGreySprite.
                    GameObject atlasObject = NGUITools.AddChild(gameObject, prefab);
                    atlasObject.name = FixAtlasName(name);
                    if (atlasObject == null)
                    {
                        return false;
                    }

                    atlas = atlasObject.GetComponent<UIAtlas>();
                    if( atlas == null )
                    {
                        return false;
                    }

                    mAtlasDic.Add(name, atlas);
                    return true;
                }
            }
            else if (type == ResType.AssetBundleLoad)
            {
                GameObject prefab = null;
                // The bundle file name comes from GetOTAName, e.g. "Glory_Icons" opens
                // "Atlas_Glory_Icons.unity3d".
                AssetBundle bundle = OTAManager.Instance().GetAssetBundle(GetOTAName(name), true);
                if(bundle != null)
                {
                    // The asset name is the part after the last '/', which is the whole name when
                    // there is no slash.
                    prefab = bundle.Load(name.Substring(name.LastIndexOf('/') + 1), typeof(GameObject)) as GameObject;
                }
                if(prefab != null)
                {
                    atlas = prefab.GetComponent<UIAtlas>();
                }
                if (atlas == null)
                {
                    return false;
                }
                mAtlasDic.Add(name, atlas);
                return true;
            }
        }
        else
        {
            return false;
        }
		return false;
	}

	private bool GetAtlasNameByTexType(TextureType texType, out string atlasName)
	{
		return mTexType2AtlasName.TryGetValue(texType, out atlasName);
	}

	/// <summary>
	/// Builds a grey twin of an atlas on first use: loads the normal atlas, clones it and gives the
	/// clone a grey material, then caches it.
	/// </summary>
	private bool GetGreyUIAtlasByName(string name, out UIAtlas greyAtlas)
	{
		name = FixAtlasName(name);
		greyAtlas = null;
		if (mGreyAtlasDic.TryGetValue(name, out greyAtlas))
		{
			return true;
		}
		UIAtlas atlas;
		if (GetUIAtlasByName(name, out atlas))
		{
			// The clone is named with the base name, so a greyed sprite's atlas.name still finds
			// both the grey and the normal entries.
			GameObject greyAtlasObject = NGUITools.AddChild(gameObject, atlas.gameObject);
			greyAtlasObject.name = FixAtlasName(name);
			greyAtlas = greyAtlasObject.GetComponent<UIAtlas>();

			if (greyAtlas == null)
			{
				return false;
			}
			
			// The material is copied before the shader swap, so the normal atlas keeps its own
			// material and shader.
			Material mat = Object.Instantiate(atlas.spriteMaterial) as Material;
			mat.shader = Shader.Find("Custom/GrayShader");
			greyAtlas.spriteMaterial = mat;

			mGreyAtlasDic.Add(name, greyAtlas);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the sprite's current atlas name; if no grey atlas can be built the sprite is left as it
	/// is.
	/// </summary>
	public void GreySprite(UISprite sprite)
	{
		string atlasName = sprite.atlas.name;
		UIAtlas greyAtlas;
		if (GetGreyUIAtlasByName(atlasName, out greyAtlas))
		{
			sprite.atlas = greyAtlas;
		}
	}

	/// <summary>
	/// Works on a greyed sprite because the grey clone carries the base atlas name, which
	/// GetUIAtlasByName maps back to the normal atlas.
	/// </summary>
	public void UnGreySprite(UISprite sprite)
	{
		string atlasName = sprite.atlas.name;
		UIAtlas atlas;
		if (GetUIAtlasByName(atlasName, out atlas))
		{
			sprite.atlas = atlas;
		}
	}

    /// <summary>
    /// Selects the loading branch in GetUIAtlasByName; ResourcesLoad uses mAtlasResPath,
    /// AssetBundleLoad uses OTAManager.
    /// </summary>
    private enum ResType
    {
        ResourcesLoad = 0,
        AssetBundleLoad,
    }
}
