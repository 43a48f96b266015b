/*
 * Holds one shared font and a set of per-category size and colour rules for immediate-mode GUI
 * text styles. Init loads the font once from a platform-chosen asset path. SetStyleFont then
 * applies that font and a size to a GUIStyle. GetFontType turns config strings into the FontType
 * categories that SetStyleFont switches on. GetColorByType and SetStyleTextColor map FontColor
 * values to fixed RGB colours, and Init must run before SetStyleFont or styles receive a null
 * font.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FontMgr
{
    /// <summary>
    /// The single font that SetStyleFont assigns to every style; it stays null until Init has run.
    /// </summary>
    static Font _font = null;
    /// <summary>
    /// Set by Init once loading is attempted; together with language it decides whether a later
    /// Init call returns early.
    /// </summary>
    static bool inited = false;
    static string language = null;
    static AssetBundle m_fontAsset;

    static Dictionary<string, int> kj;
    /// <summary>
    /// Maps a text key to a FontType with an exact, case-sensitive match. Any unmatched string,
    /// including null, falls through to Font_Default.
    /// </summary>
    public static FontType GetFontType(string typeStr)
    {

        switch (typeStr)
        {
            case "font_small":
                return FontType.Font_Small;
            case "font_small_bold":
                return FontType.Font_Small;
            case "font_middle":
                return FontType.Font_Middl;
            case "font_middle_bold":
                return FontType.Font_Middl_Bold;
            case "font_big":
                return FontType.Font_Big;
            case "font_big_bold":
                return FontType.Font_Big_Bold;
            default:
                return FontType.Font_Default;
        }

    }
    public static void Init()
    {
        // Skips reloading only when Init has already run and the stored language string equals the
        // current system language name.
        if (inited && language == Application.systemLanguage.ToString())
        {
            return;
        }

        // The asset path depends only on the platform, Android or not. Because of the as-cast, the
        // result becomes null instead of throwing if the loaded object is not a Font.
        if(UnityEngine.Application.platform==RuntimePlatform.Android)
        {
            _font = fortress.TextureMgrCS.instance().LoadTexture("Font/DroidSansFallback") as Font;
        }
        else
        {
            _font =   fortress.TextureMgrCS.instance().LoadTexture("Font/Treb_English_20") as Font;
        }


        

        // The flag is set whatever the load returned, so later calls rely only on the language
        // comparison above to decide whether to reload.
        inited = true;
    }

    /// <summary>
    /// Assigns the shared font, then a size that depends on type and platform. Off Android each
    /// size is two points larger than on Android: for example, Font_Middl gives 25 elsewhere and 23
    /// on Android, and Font_Big gives 28 and 26. Every branch sets fontStyle to Normal.
    /// </summary>
    public static void SetStyleFont(GUIStyle style, FontType type)
    {
        // The font is written before the switch, so every type, including unlisted ones, gets the
        // shared font even when it is null.
        style.font = _font;
        switch (type)
        {
            // Min_16 yields 18 off Android and 16 on Android; the next cases step up the same way,
            // with Min_17 at 19/17 and Min at 20/18.
            case FontType.Font_Min_16:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 18;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 16;
                    style.fontStyle = FontStyle.Normal;
                    // stretchHeight is set only in Android branches, so on other platforms the
                    // style keeps whatever value it already had.
                    style.stretchHeight = true;
                }
                break;

            case FontType.Font_Min_17:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 19;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 17;
                    style.fontStyle = FontStyle.Normal;
                    style.stretchHeight = true;
                }
                break;


            case FontType.Font_Min:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 20;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 18;
                    style.fontStyle = FontStyle.Normal;
                    style.stretchHeight = true;
                }
                break;
            // Small_Bold matches the default size pair, 21/19.
            case FontType.Font_Small_Bold:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 21;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 19;
                    style.fontStyle = FontStyle.Normal;
                    style.stretchHeight = true;
                }
                break;

            case FontType.Font_Middl:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 25;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 23;
                    style.fontStyle = FontStyle.Normal;
                    style.stretchHeight = true;
                }
                break;
            // Middl_Bold uses the same values as Middl, 25/23.
            case FontType.Font_Middl_Bold:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 25;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 23;
                    style.fontStyle = FontStyle.Normal;
                    style.stretchHeight = true;
                }
                break;
            case FontType.Font_Big:
            if (UnityEngine.Application.platform != RuntimePlatform.Android)
            {
                style.fontSize = 28;
                style.fontStyle = FontStyle.Normal;
            }
            else
            {
                style.fontSize = 26;
                style.fontStyle = FontStyle.Normal;
                style.stretchHeight = true;
            }
            break;
            // Big_Bold uses the same values as Big, 28/26.
            case FontType.Font_Big_Bold:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontSize = 28;
                    style.fontStyle = FontStyle.Normal;
                }
                else
                {
                    style.fontSize = 26;
                    style.fontStyle = FontStyle.Normal;
                    style.stretchHeight = true;
                }
                break;
            // Covers Font_Default and any FontType not listed above, giving 21 off Android and 19
            // on Android.
            default:
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    style.fontStyle = FontStyle.Normal;
                    style.fontSize = 21;
                }
                else
                {
                    style.fontStyle = FontStyle.Normal;
                    style.fontSize = 19;
                    style.stretchHeight = true;
                }
                break;
        }

    }

    /// <summary>
    /// Returns a fixed colour for each FontColor, built from three 0–255 channel values through
    /// Constant.ColorValue.ToRGBA. Several entries share a value, such as OneLvTabNormal and
    /// TwoLvTabNormal, or Description_Dark and TabNormal_Light.
    /// </summary>
    public static Color GetColorByType(FontColor colorType)
    {
        switch (colorType)
        {
            case FontColor.Description_Dark:
                return Constant.ColorValue.ToRGBA(207, 169, 114);

            case FontColor.Title:
                return Constant.ColorValue.ToRGBA(235, 208, 168);

            case FontColor.OneLvTabDown:
                return Constant.ColorValue.ToRGBA(255, 255, 255);

            case FontColor.OneLvTabNormal:
                return Constant.ColorValue.ToRGBA(33, 11, 3);

            case FontColor.TwoLvTabDown:
                return Constant.ColorValue.ToRGBA(249, 237, 145);

            case FontColor.TwoLvTabNormal:
                return Constant.ColorValue.ToRGBA(33, 11, 3);

            case FontColor.Red:
                return Constant.ColorValue.ToRGBA(243, 20, 62);

            case FontColor.Yellow:
                return Constant.ColorValue.ToRGBA(234, 146, 3);

            case FontColor.Blue:
                return Constant.ColorValue.ToRGBA(55, 210, 255);

            case FontColor.SmallTitle:
                return Constant.ColorValue.ToRGBA(129, 81, 28);
            
            case FontColor.Description_Light:
                return Constant.ColorValue.ToRGBA(153, 108, 51);        

            case FontColor.Grey:
                return Constant.ColorValue.ToRGBA(156, 156, 156);

            case FontColor.Button_White:
                return Constant.ColorValue.ToRGBA(255, 255, 255);

            case FontColor.Green:
                return Constant.ColorValue.ToRGBA(33, 255, 12);

            case FontColor.DarkGreen:
                return Constant.ColorValue.ToRGBA(0, 139, 39);

            case FontColor.TabNormal_Light:
                return Constant.ColorValue.ToRGBA(207,169,114);
                
            case FontColor.Milk_White:
                return Constant.ColorValue.ToRGBA(247,233,211);
                
            case FontColor.Dark_Red:
                return Constant.ColorValue.ToRGBA(114,0,0);
                
            case FontColor.Pure_Green:
                return Constant.ColorValue.ToRGBA(0,255,0);
                
            case FontColor.Light_Yellow:
                return Constant.ColorValue.ToRGBA(254,223,161);
                
            case FontColor.Sale_Gray:
                return Constant.ColorValue.ToRGBA(181,181,181);
                
			case FontColor.Purple:
				return Constant.ColorValue.ToRGBA(223,69,219);
                
            // END and any value without its own case all return the same fallback colour.
            case FontColor.END:
            default:
                return Constant.ColorValue.ToRGBA(255, 80, 223);

        }
    }

    /// <summary>
    /// Writes the colour into the state object that is passed in. GUIStyleState is a reference
    /// type, so the change is seen through the GUIStyle that owns it, for example its normal or
    /// hover state.
    /// </summary>
    public static void SetStyleTextColor(GUIStyleState stylestate, FontColor colorType)
    {
        stylestate.textColor = GetColorByType(colorType);
    }
}
