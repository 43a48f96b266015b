/*
 * Static bridge that routes NGUI helper code to the game's fortress data, number formatting and
 * global input control through one class.
 */
using UnityEngine;

public static class NGUIMediator
{
    public static string GetLocalizedString(string key)
    {
        return fortress.Data.getArString(key);
    }

    public static string GetFormatedNumber(long value)
    {
        return fortress.Global.NumFormat(value);
    }

    public static fortress.Views.Common.RenderQualityLevel GetRenderQualityLevel()
    {
        // A flag value of 0 selects HighLevel; any other value selects LowLevel.
        return fortress.Data.getISALLOW24FPS() == 0 ? fortress.Views.Common.RenderQualityLevel.HighLevel : fortress.Views.Common.RenderQualityLevel.LowLevel;
    }

    public static bool IsNGUIInputEnable
    {
        get { return NGUIInputGlobalCtrl.IsNGUIInputEnable; }
    }

    public static void EnableNGUIInput(bool enable)
    {
        NGUIInputGlobalCtrl.EnableNGUIInput(enable);
    }
}
