/*
 * Holds the ratios of the live screen size to a 640×960 reference for scaling UI. Both ratios stay
 * 0 until Init is called; for example, a 1280×1920 screen gives 2 and 2.
 */
using UnityEngine;
/// <summary>
/// 大部分UI运算需要实时屏幕大小来进行，
/// 所以：
/// 1、取消原KOMSprite中属性按比例缩放运算
/// 2、PopMessage的比例比较运算将置于此类
/// 3、左上角的技能按钮运算到此类中即可，rect传入方式有变动
/// 4、默认属性的EventTouch事件源按比例来实时运算
/// </summary>
public class UIConstants
{
    public static float horizRatio;
    public static float vertRatio;
    public static int SCREEN_WIDTH = 640;
    public static int SCREEN_HEIGHT = 960;
    public UIConstants()
    {
    }

    public static void Init()
    {
        horizRatio = Screen.width / 640f;
        vertRatio = Screen.height / 960f;
    }
}
