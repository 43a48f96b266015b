/*
 * Looks up colours configured in the inspector by key name. Awake copies the serialized array into
 * a dictionary, and the indexer reads from it, returning white for any unknown key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

[Serializable]
public class ColorWithKey
{
    public string keyName;
    public Color colorValue;
}

/// <summary>
/// 调色板，用于配置串型，作为界面中的颜色资源管理
/// </summary>
public class ColorPalette : MonoBehaviour
{
    [SerializeField] private ColorWithKey[] colorArray;

    private Dictionary<string, ColorWithKey> dictionary = new Dictionary<string,ColorWithKey>();

    private void Awake()
    {
        foreach (var colorWithKey in colorArray)
        {
            // A repeated key overwrites the earlier entry, so the last one in the array wins.
            dictionary[colorWithKey.keyName] = colorWithKey;
        }
    }

    public Color this[string key]
    {
        get
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key].colorValue;
            }
            return Color.white;
        }
    }

}
