/*
 * Fills an NGUI label, input placeholder or sprite name with localized text. A string key,
 * optionally swapped through a map chosen by mapKey and extended by a key suffix, is looked up
 * through NGUIMediator, formatted with parameters, given constant and runtime content suffixes,
 * and written through the value setter. Every public setter re-runs this whole pass at once, and
 * the static Try helpers locate the component so callers can change one input without a direct
 * reference.
 */
using UnityEngine;
using System;
using System.Linq;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class NGUILocalize : MonoBehaviour
{
    [SerializeField]
    protected string stringKey;
    [SerializeField]
    protected bool isOverrideLabelColor;
    [SerializeField]
    protected NGUILocalizeText[] keyToStringKeyMap;
    [SerializeField]
    protected string constContentSuffix;

    private bool mStarted;
    private string[] _parameters;
    public string[] parameters
    {
        get { return _parameters; }
        set
        {
            _parameters = value;
            OnLocalize();
        }
    }
    private string _stringKeySuffix = string.Empty;
    public string stringKeySuffix
    {
        get { return _stringKeySuffix; }
        set
        {
            _stringKeySuffix = value;
            OnLocalize();
        }
    }
    private string _mapKey = string.Empty;
    public string mapKey
    {
        get { return _mapKey; }
        set
        {
            _mapKey = value;
            OnLocalize();
        }
    }
    private string _mutableContentSuffix = string.Empty;
    public string mutableContentSuffix
    {
        get { return _mutableContentSuffix; }
        set
        {
            _mutableContentSuffix = value;
            OnLocalize();
        }
    }

    /// <summary>
    /// Write-only sink for the finished text, and null or empty strings are ignored. On a label
    /// that belongs to a UIInput in its parents the text becomes the input's placeholder, otherwise
    /// the label text; on a sprite it becomes the sprite name and the sprite is resized to its
    /// pixel size.
    /// </summary>
    public string value
    {
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                var w = GetComponent<UIWidget>();
                var lbl = w as UILabel;
                var sprite = w as UISprite;
                if (lbl != null)
                {
                    var inputField = NGUITools.FindInParents<UIInput>(lbl.gameObject);
                    if (inputField != null && inputField.label == lbl)
                    {
                        inputField.defaultText = value;
                    }
                    else
                    {
                        lbl.text = value;
                    }
                }
                else if (sprite != null)
                {
                    sprite.spriteName = value;
                    sprite.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Looks on the component's own GameObject first and falls back to the first NGUILocalize found
    /// among its children; returns false when the component is null or none is found. The three
    /// helpers below search the same way.
    /// </summary>
    public static bool TrySetLocalizeParameters(Component component, params string[] parameters)
    {
        if (component != null)
        {
            NGUILocalize nguiLocalizeComponent = component.GetComponent<NGUILocalize>();
            if (nguiLocalizeComponent == null)
            {
                nguiLocalizeComponent = component.GetComponentInChildren<NGUILocalize>();
            }
            if (nguiLocalizeComponent != null)
            {
                nguiLocalizeComponent.parameters = parameters;
                return true;
            }
        }
        return false;
    }

    public static bool TrySetLocalizeMapKey(Component component, string mapKey)
    {
        if (component != null)
        {
            NGUILocalize nguiLocalizeComponent = component.GetComponent<NGUILocalize>();
            if (nguiLocalizeComponent == null)
            {
                nguiLocalizeComponent = component.GetComponentInChildren<NGUILocalize>();
            }
            if (nguiLocalizeComponent != null)
            {
                nguiLocalizeComponent.mapKey = mapKey;
                return true;
            }
        }
        return false;
    }

    public static bool TrySetLocalizeSuffix(Component component, string suffix)
    {
        if (component != null)
        {
            NGUILocalize nguiLocalizeComponent = component.GetComponent<NGUILocalize>();
            if (nguiLocalizeComponent == null)
            {
                nguiLocalizeComponent = component.GetComponentInChildren<NGUILocalize>();
            }
            if (nguiLocalizeComponent != null)
            {
                nguiLocalizeComponent.stringKeySuffix = suffix;
                return true;
            }
        }
        return false;
    }

    public static bool TrySetContentSuffix(Component component, string suffix)
    {
        if (component != null)
        {
            NGUILocalize nguiLocalizeComponent = component.GetComponent<NGUILocalize>();
            if (nguiLocalizeComponent == null)
            {
                nguiLocalizeComponent = component.GetComponentInChildren<NGUILocalize>();
            }
            if (nguiLocalizeComponent != null)
            {
                nguiLocalizeComponent.mutableContentSuffix = suffix;
                return true;
            }
        }
        return false;
    }

    void OnEnable()
    {
        // OnEnable fires before Start, so the flag leaves the first localization to Start and lets
        // only later re-enables refresh the text.
        if (mStarted) OnLocalize();
    }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    void OnLocalize()
    {
        Color color = new Color();
        bool isMapOverride = false;

        if (!string.IsNullOrEmpty(mapKey))
        {
            var pairs = keyToStringKeyMap.Where(keyValuePair => keyValuePair.Key == mapKey);
            foreach (var pair in pairs)
            {
                // The mapped key overwrites the serialized stringKey, so it stays in effect after
                // mapKey is cleared.
                stringKey = pair.Value;
                color = pair.Color;
                isMapOverride = true;
                break;
            }
        }

        if (string.IsNullOrEmpty(stringKey))
        {
            // With no key, the label's current text is taken as the key and stored, so later
            // passes reuse it rather than the localized output.
            UILabel label = GetComponent<UILabel>();
            if (label != null)
            {
                stringKey = label.text;
            }
        }

        string localKey = stringKey;
        if (!string.IsNullOrEmpty(stringKeySuffix))
        {
            // For example key ITEM_NAME with suffix _2 looks up ITEM_NAME_2, while the stored key
            // stays unchanged.
            localKey += stringKeySuffix;
        }

        if (!string.IsNullOrEmpty(localKey))
        {
            string content = NGUIMediator.GetLocalizedString(localKey);
            if (parameters != null && parameters.Length > 0)
            {
                // With parameters {"5"}, "Level {0}" becomes "Level 5"; a malformed format or an
                // index beyond the parameters throws, which is logged and the unformatted text is
                // kept.
                try
                {
                    content = string.Format(content, parameters);
                }
                catch
                {
                    Debug.LogWarning("text parse error");
                }
            }

            if (!string.IsNullOrEmpty(constContentSuffix))
            {
                content += constContentSuffix;
            }

            if (!string.IsNullOrEmpty(mutableContentSuffix))
            {
                content += mutableContentSuffix;
            }

            // Turns the two-character sequence backslash-n in the text data into real line breaks.
            value = content.Replace(@"\n", "\n");

            // The colour is applied only when a map entry matched, so the zero-initialized default
            // colour is never written.
            if (isMapOverride && isOverrideLabelColor)
            {
                UIWidget w = GetComponent<UIWidget>();
                UILabel lbl = w as UILabel;
                if (lbl != null)
                {
                    lbl.color = color;
                }
            }
        }
    }
}

[Serializable]
public class NGUILocalizeText
{
    public string Key;
    public string Value;
    public Color32 Color;
}
