using UnityEngine;

/// <summary>
/// NGUILocalize's setters as calls on the label: the label's NGUILocalize (on it or below it)
/// takes the value; false when it has none.
/// </summary>
public static class NGUILocalizeExtension
{
    public static bool TrySetLocalizeSuffix(this UILabel label, string suffix)
    {
        return NGUILocalize.TrySetLocalizeSuffix(label, suffix);
    }

    public static bool TrySetContentSuffix(this UILabel label, string suffix)
    {
        return NGUILocalize.TrySetContentSuffix(label, suffix);
    }

    public static bool TrySetLocalizeParameters(this UILabel label, params string[] parameters)
    {
        return NGUILocalize.TrySetLocalizeParameters(label, parameters);
    }
}
