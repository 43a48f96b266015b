/*
 * Extension methods on Material that read or overwrite only the alpha of a named colour property,
 * keeping its RGB.
 */
using UnityEngine;
public static class MaterialExtension
{
    /// <summary>
    /// 改变材质球的透明度
    /// </summary>
    /// <param name="material"></param>
    /// <param name="colorName">需要改变的属性名，如_TintColor, _Color</param>
    /// <param name="alpha">被设置的透明度，范围0.0~1.0</param>
    public static void SetAlpha(this Material material, string colorName, float alpha)
    {
        Color color = material.GetColor(colorName);
        // Color is a struct, so the changed copy must be written back with SetColor.
        color.a = alpha;
        material.SetColor(colorName, color);
    }

    public static float GetAlpha(this Material material, string colorName)
    {
        return (material.GetColor(colorName)).a;
    }
}
