/*
 * Loads textures, prefabs, text and UI atlases from Resources, falling back to over-the-air asset
 * bundles when an atlas is not packaged locally. A scene object named TextureMgr carries the
 * component, and instance() finds it and runs Init once, which picks the cache folder, builds the
 * main atlases, loads two background textures and resets the download counters. Other atlases are
 * built lazily on first request and kept in fields until Init or ClearLakeTownBuildingSpt drops
 * them. FetchSpriteByImageName and IsTileExist search these atlases in a fixed order, so a name
 * present in two atlases resolves to the earlier one.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using OTA;
using UnityEngine;

namespace fortress
{
    public class TextureMgrCS : MonoBehaviour
    {
        public TextureMgrCS()
        {
        }

        /// <summary>
        /// Folder prefixes, each ending in '/', indexed by TextureType in LoadLocalTexture; several
        /// entries repeat, so different kinds can share one folder.
        /// </summary>
        private static string[] LocalPath = new string[] { "Textures/UI/fte/", "Textures/UI/fte/", "font/",
			"Textures/UI/report/", "Textures/UI/animation/build_animation/", "Textures/UI/map/", "Textures/UI/background/", "Textures/UI/icon_item/", "Textures/UI/icon_else/", "Textures/building/",
			"Textures/UI/icon_item/", "Textures/UI/icon_item/", "Textures/UI/icon_item/", "Textures/UI/icon_item/", "Textures/UI/load/", 
			"Textures/UI/map/", "Textures/UI/decoration/"
		};
        /// <summary>
        /// Cached component found by instance(); stays null while no TextureMgr object exists, so
        /// each call searches again.
        /// </summary>
        private static TextureMgrCS _instance;
        /// <summary>
        /// Cache root set by Init and used by CacheAssetBundle; it stays null until Init runs.
        /// </summary>
        protected String applicationDataPath;
        /// <summary>
        /// downloadQuant, finished and fakeFinished are compared only in MVPDownloadFin, and Init
        /// sets all three to zero.
        /// </summary>
        protected int downloadQuant;
        protected int finished;
        protected int fakeFinished;
        /// <summary>
        /// Atlas wrappers: the units, background, building, icon, gear, jewel, skill and mounts
        /// atlases are built in Init, while chest, glory, offer, wheel, lake town and memory game
        /// atlases are built on first use by their getters.
        /// </summary>
        protected SELSARENSprite unitsSpt = null;
        protected SELSARENSprite backgroundSpt = null;
        protected SELSARENSprite gearSpt = null;
        protected SELSARENSprite iconSpt = null;
        protected SELSARENSprite chestSpt = null;
        protected SELSARENSprite wheelTablesSpt = null;
        protected SELSARENSprite buildingSpt = null;
        protected SELSARENSprite lakeTownBuildingSpt = null;
        protected SELSARENSprite generalSpt = null;
        protected SELSARENSprite jewelSpt = null;
        protected SELSARENSprite jewelSptSmall = null;
        protected SELSARENSprite glorySpt = null;
        protected SELSARENSprite generalSkill = null;
        protected SELSARENSprite offerSpt = null;
        protected SELSARENSprite offerToolSpt = null;
        protected SELSARENSprite memGameSpt = null;
        protected SELSARENSprite mountsSpt = null;

        /// <summary>
        /// Single-texture sprites for two background images, returned by name from
        /// FetchSpriteByImageName without searching the atlases.
        /// </summary>
        protected SELSARENSprite bgWoodSpt;
        protected SELSARENSprite bgPaperSpt;

        //! @brief 获取TextureMgr的单例。  
        public static TextureMgrCS instance()
        {
            // Init runs only when the component is first found, so later calls reuse the cached
            // atlases; if the object or component is missing, null is returned and the next call
            // tries again.
            if (TextureMgrCS._instance == null)
            {
                GameObject mgr = GameObject.Find("TextureMgr");
                if (mgr != null)
                {
                    TextureMgrCS._instance = (TextureMgrCS)mgr.GetComponent("TextureMgr");
                }
                if (TextureMgrCS._instance != null)
                {
                    TextureMgrCS._instance.Init();
                }
            }
            return TextureMgrCS._instance;
        }

        /// <summary>
        /// Writes the downloaded bytes to applicationDataPath/file, replacing any existing file,
        /// then passes the full path to the native layer to keep it; Init must have run first so
        /// the path has a root.
        /// </summary>
        void CacheAssetBundle(string file, WWW download)
        {
            String path = this.applicationDataPath + "/" + file;
            FileStream cache = new FileStream(path, FileMode.Create);
            cache.Write(download.bytes, 0, download.bytes.Length);
            cache.Close();
            NativeCaller.getInstance().PermanentCacheFiles(path);
        }

        /// <summary>
        /// The icon atlas also serves activities, defaults, other icons, items, research and unit
        /// UI, so those accessors return the same object.
        /// </summary>
        public virtual SELSARENSprite ActivitySpt()
        {
            return iconSpt;
        }

        public virtual SELSARENSprite BackgroundSpt()
        {
            return backgroundSpt;
        }

        public virtual SELSARENSprite BuildingSpt()
        {
            return buildingSpt;
        }

        public virtual SELSARENSprite DefaultSpt()
        {
            return iconSpt;
        }

        public virtual SELSARENSprite ElseIconSpt()
        {
            return iconSpt;
        }

        public virtual SELSARENSprite GearSpt()
        {
            return gearSpt;
        }

        /// <summary>
        /// Returns the background atlas, the same object as BackgroundSpt and ReportSpt.
        /// </summary>
        public virtual SELSARENSprite GeneralSpt()
        {
            return backgroundSpt;
        }

        public virtual SELSARENSprite ItemSpt()
        {
            return iconSpt;
        }

        public virtual SELSARENSprite ReportSpt()
        {
            return backgroundSpt;
        }

        //技能背景图片
        public virtual SELSARENSprite GeneralSkillSpt()
        {
            return generalSkill;
        }

        //宝石
        public virtual SELSARENSprite JewelSpt()
        {
            return jewelSpt;
        }
        public virtual SELSARENSprite JewelSptSmall()
        {
            return jewelSptSmall;
        }

        public virtual SELSARENSprite ResearchSpt()
        {
            return iconSpt;
        }

        // 宝箱
        public virtual SELSARENSprite ChestSpt()
        {
            // A null result from CreateSprite leaves the field null, so each later call tries to
            // load the atlas again.
            if (chestSpt == null)
            {
                chestSpt = CreateSprite("Atlas/icon_chest");
            }
            return chestSpt;
        }

        public virtual SELSARENSprite GlorySpt()
        {
            if (glorySpt == null)
            {
                glorySpt = CreateSprite("Atlas/Glory_Icons");
            }
            return glorySpt;
        }

        // 好感度礼物
        public virtual SELSARENSprite OfferSpt()
        {
            if (offerSpt == null)
            {
                offerSpt = CreateSprite("Atlas/Offer_Bg");
            }
            return offerSpt;
        }
        public virtual SELSARENSprite OfferToolSpt()
        {
            if (offerToolSpt == null)
            {
                offerToolSpt = CreateSprite("Atlas/offer_tool");
            }
            return offerToolSpt;
        }

        public virtual SELSARENSprite WheelTablesSpt()
        {
            if (wheelTablesSpt == null)
            {
                wheelTablesSpt = CreateSprite("Atlas/wheel_game_tables");
            };
            return wheelTablesSpt;
        }

        public virtual SELSARENSprite LakeTownBuildingSpt()
        {
            if (lakeTownBuildingSpt == null)
            {
                // The path does not start with "LakeTown", so GetOTAName maps its bundle to
                // "Prefabs_LakeTown_icon_laketown_building.unity3d" rather than
                // "LakeTown.unity3d".
                lakeTownBuildingSpt = CreateSprite("Prefabs/LakeTown/icon_laketown_building");
            }
            return lakeTownBuildingSpt;
        }

        public virtual SELSARENSprite MemGameSpt()
        {
            if (memGameSpt == null)
            {
                memGameSpt = CreateSprite("Atlas/MemGame_Icons");
            }
            return memGameSpt;
        }

        /// <summary>
        /// Drops only the reference; the next LakeTownBuildingSpt call builds a new sprite from
        /// Resources or the bundle.
        /// </summary>
        public virtual void ClearLakeTownBuildingSpt()
        {
            lakeTownBuildingSpt = null;
        }

        public virtual SELSARENSprite UnitSpt()
        {

            return unitsSpt;
        }

        public virtual SELSARENSprite MountsSpt()
        {
            return mountsSpt;
        }

        public virtual SELSARENSprite UnitUISpt()
        {
            return iconSpt;
        }

        /// <summary>
        /// Returns the first atlas that contains img, or the icon atlas when none does, so callers
        /// get a non-null result whenever the icon atlas loaded, even for unknown names.
        /// </summary>
        public virtual SELSARENSprite FetchSpriteByImageName(String img)
        {
            /// 背景使用
            if (img.Equals("ui_bg_wood"))
            {
                return bgWoodSpt;
            }
            else if (img.Equals("ui_paper_bottom"))
            {
                return bgPaperSpt;
            }

            // Building this array calls the lazy getters, so the first search loads every lazy
            // atlas; order sets priority when a name exists in more than one atlas.
            SELSARENSprite[] spts = { iconSpt, backgroundSpt, buildingSpt, gearSpt, ChestSpt(), WheelTablesSpt(),
							 jewelSpt,jewelSptSmall,generalSkill,  LakeTownBuildingSpt(), GlorySpt(), unitsSpt, OfferSpt(), OfferToolSpt() , MemGameSpt() ,MountsSpt()};
       
            foreach (SELSARENSprite spt in spts)
            {
                if (spt != null)
                {
                    if (spt.IsModuleExist(img))
                    {
                        return spt;
                    }
                }
            }
            return DefaultSpt();
        }

        public virtual bool IsTileExist(String img)
        {
            // Same search as FetchSpriteByImageName but yields only whether a match exists; it
            // does not check the lake town atlas or the two background images.
            SELSARENSprite[] spts = { iconSpt, backgroundSpt, buildingSpt, gearSpt, ChestSpt(), WheelTablesSpt(),
							 jewelSpt, generalSkill,  jewelSptSmall, GlorySpt(), unitsSpt, OfferSpt(), OfferToolSpt() , MemGameSpt() , MountsSpt()};
        
            foreach (SELSARENSprite spt in spts)
            {
                if (spt != null)
                {
                    if (spt.IsModuleExist(img))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual Tile GetGearIcon(String name)
        {
            // Only the name is filled in; no atlas lookup happens here.
            Tile tile = new Tile();
            tile.name = name;
            return tile;
        }

        public virtual void Init()
        {
            // iOS and Android use the temporary cache folder, every other platform the persistent
            // data folder.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                this.applicationDataPath = Application.temporaryCachePath;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                this.applicationDataPath = Application.temporaryCachePath;
            }
            else
            {
                this.applicationDataPath = Application.persistentDataPath;
            }

            // Each border is set directly on the result, so these eagerly built atlases must load:
            // a null from CreateSprite makes Init throw here.
            this.iconSpt = CreateSprite("Atlas/icons");
            this.iconSpt.border = 0;

            this.unitsSpt = CreateSprite("Atlas/icons_unit");
            this.unitsSpt.border = 0;

            this.buildingSpt = CreateSprite("Atlas/icon_building");
            this.buildingSpt.border = 1;

            this.backgroundSpt = CreateSprite("Atlas/background");
            this.backgroundSpt.border = 2;

            this.mountsSpt = CreateSprite("Atlas/icons_mount");
            this.mountsSpt.border = 1;

            // Clearing the lazy fields makes a repeated Init reload them on next use instead of
            // keeping old atlases.
            chestSpt = null;
            glorySpt = null;
            offerSpt = null;
            offerToolSpt = null;
            wheelTablesSpt = null;
            lakeTownBuildingSpt = null;
            memGameSpt = null;

            // These two images are wrapped as standalone sprites rather than atlas modules; the
            // background matches in FetchSpriteByImageName depend on them.
            Texture2D bgWood = LoadTexture("Textures/UI/background/ui_bg_wood") as Texture2D;
            this.bgWoodSpt = SELSARENSprite.CreatSprite(bgWood, null);

            Texture2D bgPaper = LoadTexture("Textures/UI/background/ui_paper_bottom") as Texture2D;
            this.bgPaperSpt = SELSARENSprite.CreatSprite(bgPaper, null);

            this.gearSpt = CreateSprite("Atlas/gear");
            this.gearSpt.border = 2;

            this.jewelSpt = CreateSprite("NGUIAtalas/jewelNewIcon");
            this.jewelSpt.border = 0;
            //小图标
            this.jewelSptSmall = CreateSprite("NGUIAtalas/jewelNewIconSmall");
            this.jewelSptSmall.border = 0;


            this.generalSkill = CreateSprite("NGUIAtalas/GeneralSkill");
            this.generalSkill.border = 0;

            // With all three counters at zero, MVPDownloadFin returns true right after Init.
            downloadQuant = 0;
            finished = 0;
            fakeFinished = 0;
        }

        /// <summary>
        /// Creates the sprite.
        /// </summary>
        /// <returns>The sprite.</returns>
        /// <param name="atlasPath">Atlas path.</param>
        public virtual SELSARENSprite CreateSprite(String atlasPath)
        {
            /// 先找默认路径的
            /// 找不到的话从热更新里面找
            GameObject atlasObj = (GameObject)Resources.Load(atlasPath, typeof(GameObject));
            if (atlasObj == null)
            {
                // The second argument is passed as true; the bundle name comes from GetOTAName, so
                // "Atlas/icons" looks in "Atlas_icons.unity3d".
                UnityEngine.AssetBundle bundle = OTAManager.Instance().GetAssetBundle(GetOTAName(atlasPath), true);
                if (bundle != null)
                {
                    // Inside the bundle the asset is looked up by the last path segment only, for
                    // example "icons" from "Atlas/icons".
                    atlasObj = (GameObject)bundle.Load(atlasPath.Substring(atlasPath.LastIndexOf('/') + 1), typeof(GameObject));
                }
            }

            if (null != atlasObj)
            {
                // Wraps the UIAtlas component of the loaded object; the wrapper is built whenever
                // the object was found, whether or not it carries the component.
                return new SELSARENSprite(atlasObj.GetComponent<UIAtlas>());
            }
            else
            {
                return null;
            }
        }

        //武将动画
        public virtual UnityEngine.GameObject loadAnimationSprite(string _spriteName, string _spriteType)
        {
            // Appends the player's race id, so name "castle" with race 2 becomes "castle_2" before
            // the type folder is prefixed.
            string _name = _spriteName + "_" + Data.Instance().getRaceId();
            return loadAnimationSpriteIgnoreRace(_name, _spriteType);
        }

        //地图动画
        public virtual UnityEngine.GameObject loadAnimationSpriteIgnoreRace(string _spriteName, string _spriteType)
        {
            // The type is a folder prefix ending in '/', for example "BuildingSprites/" +
            // "castle_2"; when that is missing, "BuildingSprites/X" is used whatever the type was.
            string _fullPath = _spriteType + _spriteName;
            UnityEngine.Object res = Resources.Load(_fullPath);
            if (res == null)
            {
                res = Resources.Load("BuildingSprites/X");
            }

            return res as UnityEngine.GameObject;
        }

        public virtual Texture2D loadBuildingTextureFromSprite(string name)
        {
            Texture2D tex = null;
            // Resolves through the race-specific name, so the prefab loaded is
            // BuildingSprites/name_race or the fallback.
            GameObject city = this.loadAnimationSprite(name, "BuildingSprites/");
            if (null != city)
            {
                // The prefab is instantiated to read the main texture of its first child's
                // renderer material, then destroyed; the prefab must have a child with a renderer
                // or this line throws.
                city = (GameObject)GameObject.Instantiate(city);
                tex = city.transform.GetChild(0).renderer.material.mainTexture as Texture2D;
                GameObject.Destroy(city);
                city = null;
            }
            return tex;
        }
        public virtual UnityEngine.Object LoadLocalTexture(string name, TextureType type)
        {
            // The enum value indexes LocalPath, so TextureType order must match the array. A newer
            // kind past its end has no folder of its own: the texture is loaded from Textures/.
            return Resources.Load(((int)type < LocalPath.Length ? LocalPath[(int)type] : "Textures/") + name);
        }
        public virtual object LoadPrefab(string name)
        {
            return Resources.Load("Prefabs/" + name);
        }

        public virtual TextAsset LoadText(String name, String type)
        {

            // The type is a folder prefix joined directly to the name; a missing asset gives null.
            return (TextAsset)Resources.Load(type + name, typeof(TextAsset));
        }
        public virtual UnityEngine.Object LoadTexture(String path)
        {
            return Resources.Load(path);
        }

        public virtual Texture2D LoadTexture(String name, String type)
        {
            Texture2D tex = null;
            // Only the BUILDING path gets the race suffix, so "farm" with race 1 loads "farm_1"
            // from that folder.
            if (type == TexturePath.BUILDING)
            {
                name = name + "_" + Data.Instance().getRaceId();

            }

            tex = (Texture2D)Resources.Load(type + name, typeof(Texture2D));

            // Any missing texture falls back to the shared default icon, so this overload returns
            // null only if that default is also missing.
            if (null == tex)
            {
                tex = (Texture2D)Resources.Load("Textures/UI/icon/icon_default", typeof(Texture2D));
            }
            return tex;
        }

        public string GetOTAName(String type)
        {
            // Every path beginning with "LakeTown" shares one bundle; others become one bundle per
            // path with slashes turned into underscores.
            if (type.StartsWith("LakeTown"))
            {
                return "LakeTown.unity3d";
            }
            else
            {
                string OtaName = type + ".unity3d";
                //设计文件夹在OTA下有很多相同路径的子文件夹,
                //为区分路径.这里要缓存成文件夹_.分隔符就像这样
                //Prefabs\\Items.unity3d 就可能变成了 Prefabs_Items.unity3d
                return OtaName.Replace("/", "_");
            }
        }

        public virtual Texture2D LoadTexture(String name, TextureType type)
        {
            switch (type)
            {
                // LOAD and DECORATION use fixed folders here; every other kind goes through
                // LocalPath.
                case TextureType.LOAD:
                    {
                        return Resources.Load("Textures/UI/LOAD/" + name) as Texture2D;
                    }
                case TextureType.DECORATION:
                    {
                        return Resources.Load("Textures/UI/decoration/" + name) as Texture2D;
                    }
                default: return LoadLocalTexture(name, type) as Texture2D;
            }
        }

        public virtual Texture2D LoadTextureByRace(String name, TextureType type)
        {
            // "hero" with race 3 becomes "hero_3" before the kind's folder is applied.
            name = name + "_" + Data.Instance().getRaceId();
            return LoadTexture(name, type);
        }

        /// <summary>
        /// 图片下载完成？
        /// </summary>
        public virtual bool MVPDownloadFin()
        {
            // True when real plus counted-as-done downloads equal the expected total.
            return finished + fakeFinished == downloadQuant;
        }

        /// <summary>
        /// 卸载未用的资源.来优化内存占用
        /// </summary>
        public virtual void unloadUnusedAssets()
        {
            // Asks Unity to release assets no longer referenced; fields here still hold the
            // atlases, so they are not freed by this call.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Loads the texture by OTA.
        /// </summary>
        /// <returns>The texture by OTA.</returns>
        /// <param name="texName">Tex name.</param>
        /// <param name="defaultName">Default name.</param>
        /// <param name="handle">Handle.</param>
        public Texture2D LoadTextureByOTA(string texName, string defaultName, IMsgHandler handle)
        {
            
            OTAManager otaMgr = OTAManager.Instance();

            string assName = texName + ".unity3d";
            // The handler is passed to the OTA manager with the request; when no bundle comes
            // back, the default image is loaded from the PVE folder instead.
            AssetBundle assBundle = otaMgr.GetAssetBundleWithHandle(assName,handle);
            if(null == assBundle)
            {
                return LoadTexture(defaultName, TexturePath.PVE);
            }

            // The bundle's main asset is cast to Texture2D, so each texture bundle must have a
            // texture as its main asset.
            return (Texture2D)assBundle.mainAsset;
        }
			
        // This loads an asset bundle; don't set other attributes on the texture.
        public Texture2D LoadTextureByOTA(string texName)
        {
            OTAManager otaMgr = OTAManager.Instance();
            string assName = texName + ".unity3d";
            // Requests the bundle, then asks for it right away; when GetAssetBundle returns none
            // at that point the result is null with no default image.
            otaMgr.StartLoadOrDownloadAssetBundle(assName, -1, false, false);
            AssetBundle assBundle = otaMgr.GetAssetBundle(assName,true);
            if(null == assBundle)
            {
                return null;
            }
            return (Texture2D)assBundle.mainAsset;
        }
        
        /// <summary>
        /// The path is a prefix joined directly to the language code, so "Textures/UI/title_"
        /// becomes "Textures/UI/title_ko" for Korean.
        /// </summary>
        public virtual Texture2D LoadTextureByLanguage(string path)
        {
            Texture2D tex = null;
            string languageCode = Datas.instance().getGameLanguageAb();
            switch (languageCode)
            {
                case "ko":
                case "zt":
                case "zs":
                case "ru":
                    {
                        tex = (Texture2D)Resources.Load(path + languageCode, typeof(Texture2D));
                    }
                    break;
                // Any language outside the four listed uses the "en" variant; a missing asset
                // returns null with no further fallback.
                default:
                    {
                        tex = (Texture2D)Resources.Load(path + "en", typeof(Texture2D));
                    }
                    break;
            }
            return tex;
        }

        //将使用到的战术兵种图标强制更换成第一等级，防止二等三等的战术兵种图标无法显示。
        public string FixIconNameForTactics(string iconName)
        {
            // The pattern is not anchored, so it matches anywhere in the name, while the scan
            // below uses the first two underscores in the whole string.
            if(Regex.IsMatch(iconName, @"ui_\d+_\d+"))
            {
                int[] index = new int[2];
                int indexIndex = 0;
                // Records the positions of the first two underscores; for "ui_12_3" these are 2
                // and 5.
                for(int i = 0; i < iconName.Length; i++)
                {
                    if(iconName[i] == '_')
                    {
                        index[indexIndex] = i;
                        indexIndex++;
                        if(indexIndex >= index.Length)
                        {
                            break;
                        }
                    }
                }
                // Takes the text between the two underscores, "12" in that example; for
                // "icon_ui_12_3" it is "ui", parsing fails and the name is returned unchanged.
                string troopIndex = iconName.Substring(index[0] + 1, index[1] - index[0] - 1);
                int troopIndexInt = 0;
                if(int.TryParse(troopIndex, out troopIndexInt) && SingletonMonoBehaviour<GUICommon>.Instance.IsTacticsTroop(troopIndexInt))
                {
                    // For a tactics troop, Global.ReplaceAt gets the position after the second
                    // underscore and the length from the second underscore to the end, with "1" as
                    // the replacement text.
                    iconName = Global.ReplaceAt(iconName, index[1] + 1, iconName.Length - index[1], "1");
                }
            }
            return iconName;
        }
    }
}
