/*
 * Resolves texture keys into resource names and loads the matching textures through the TextureMgr
 * singleton. Most loaders pass the key through LoadTileNameFromSetting, which hands it to the
 * game's Data object, and then call TextureMgr.instance(). The building and fort loaders first
 * build their key from numbers. Tile-name helpers add a race suffix to a key or look up a
 * replacement in the image resource table. Callers reach the class through one shared instance
 * created on first use.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class TextureConfig
{
    private static TextureConfig singleton;

    /// <summary>
    /// The instance is created on the first call and the same object is returned on every later
    /// call.
    /// </summary>
    public static TextureConfig instance()
    {
        if (singleton == null)
            singleton = new TextureConfig();
        return singleton;
    }

	public virtual Texture2D LoadTextureByKey(string key, TextureType type)
    {
        string realKey = LoadTileNameFromSetting(key, type);
        return TextureMgr.instance().LoadTexture(realKey, type);
    }

	public virtual Texture2D LoadTextureByPath(string path, TextureType type)
    {
        // The key is resolved with the given type, but the one-argument LoadTexture overload
        // receives only the key. The `as` cast gives null when the result is not a Texture2D.
        string realKey = LoadTileNameFromSetting(path, type);
        return TextureMgr.instance().LoadTexture(realKey) as Texture2D;
    }

	public virtual Texture2D LoadLocalTextureByKey(string key, TextureType type)
    {
        string realKey = LoadTileNameFromSetting(key, type);
        return TextureMgr.instance().LoadLocalTexture(realKey, type) as Texture2D;
    }

	virtual public Texture2D LoadLocalRaceTexture(string key, int raceId)
	{
		// The race id is added directly, without LoadTileNameFromSetting: key "k" with raceId 2
		// loads "k_2" as a HERO_HEAD texture.
		string realKey = key + "_" + raceId.ToString();
		return TextureMgr.instance().LoadLocalTexture(realKey, TextureType.HERO_HEAD) as Texture2D;
	}

	public virtual Texture2D LoadBuildingTexture(int cityOrder, int buildingType, int textureLv)
    {
        // The key always starts with the literal "c1", whatever cityOrder is passed. For example,
        // buildingType 5 and textureLv 3 give "c1_5_3_1", which is then resolved as BUFF.
        cityOrder = 1;
        string key = "c1_" + buildingType + "_" + textureLv + "_" + "1";
        string realKey = LoadTileNameFromSetting(key, TextureType.BUFF);
		return TextureMgr.instance().LoadTexture(realKey, TextureType.BUFF);
    }

	public virtual Texture2D LoadBuildingTexture(int cityOrder, int buildingType, int textureLv, int sub)
    {
        cityOrder = 1;
		// Same as the three-argument overload, with sub appended: buildingType 5, textureLv 3, sub
		// 2 give "c1_5_3_1_2".
		string key = string.Format("c1_{0}_{1}_1_{2}", buildingType, textureLv, sub);
        string realKey = LoadTileNameFromSetting(key, TextureType.BUFF);
		return TextureMgr.instance().LoadTexture(realKey, TextureType.BUFF);
    }

	public virtual Texture2D LoadFortTexture(int cityOrder, int textureLv)
    {
        cityOrder = 1;
		// cityOrder is forced to 1 before it is used, so textureLv 4 always gives "f1_0_4_1".
		string key = "f" + cityOrder + "_0_" + textureLv + "_" + "1";
        string realKey = LoadTileNameFromSetting(key, TextureType.BUFF);
		return TextureMgr.instance().LoadTexture(realKey, TextureType.BUFF);
    }

	public virtual string InitTileName(String key, int raceId)
	{
		// The key gets the race suffix first. If the image resource table has an entry under that
		// name, the value at index Global.ap + 1 replaces it. The result always passes through
		// FixIconNameForTactics.
		string tileName =  key + "_" + raceId;
		HashObject imageResourceData = ((Data)Datas.instance()).imageResourceData();
		if((imageResourceData != null) && (imageResourceData[tileName] != null))
		{
			tileName = (string)imageResourceData[tileName][Global.ap + 1].Value;
		}
		
		return TextureMgrCS.instance().FixIconNameForTactics(tileName);
	}

	public virtual string LoadTileNameFromSetting(string key, TextureType type, int cityOrder)
    {
        string realKey = key;

		// Only TAVERNHERO and BUFF use cityOrder. With 99 the suffix is "_99"; otherwise it is the
		// player's race id, or "_3" when that id is zero or negative. For example, key "x" with
		// race 2 gives "x_2". Other types go to the two-argument overload and ignore cityOrder.
		if (type == TextureType.TAVERNHERO || type == TextureType.BUFF)
        {
            if (cityOrder == 99)
            {
                realKey = key + "_" + cityOrder;
            }
            else
            {
				if(((Data)Datas.instance()).getRaceId()<=0) {
					realKey = key + "_3";
				}else{
					realKey = key + "_" + ((Data)Datas.instance()).getRaceId();
				}
            }
        }
        else
        {
			realKey = LoadTileNameFromSetting(key, type);
        }

        return realKey;
    }

	public virtual string LoadTileNameFromSetting(string key, TextureType type)
    {
        return ((Data)Datas.instance()).LoadTileNameFromSetting(key, type);
    }

	/// <summary>
	/// Returns the manager's default sprite, whatever key and type are passed.
	/// </summary>
	public virtual SELSARENSprite GetSpriteFromSetting(string key, TextureType type)
	{
		HashObject hash = ((Data)Datas.instance()).imageResourceData();

        return TextureMgr.instance().DefaultSpt();
	}
}
