using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace fortress {
/// <summary>
/// Shared helpers of the game: readers of server values (a HashObject is read through its Value;
/// boxed numbers, numeric text and null, which reads as 0, false or ""), the keys and values of a
/// table, number, time and colour formatting, and the screen scale of the immediate-mode menus.
/// </summary>
[Serializable]
public class Global {
    /// <summary>
    /// Prefix of the keys of a server list: element i sits under "a" + i, e.g. pic["a0"].
    /// </summary>
    public const string ap = "a";
    public const string _c0 = ap;
    public const string ENG = ap;
    public const string ARRAY_KEY_PREFIX = ap;
    /// <summary>Resource lists and the resource names ("ResourceName.a1") use the same prefix.</summary>
    public const string RESOURCES = ap;
    public const string RESOURCE_PREFIX = ap;

    // The immediate-mode menus are laid out on a 640x960 canvas.
    private const float GUI_WIDTH = 640f;
    private const float GUI_HEIGHT = 960f;
    // Keyboard height in canvas units, the same one the chat menu reports in the editor.
    private const float KEYBOARD_HEIGHT = 200f;
    private const string TYPE_PREFIX = "Assembly-UnityScript.";

    public Global() {
    }

    public static void Log(object message) {
        Debug.Log(message);
    }

    /// <summary>The Value of a HashObject, anything else as it is.</summary>
    public static object getValue(object obj) {
        HashObject ho = obj as HashObject;
        return ho != null ? ho.Value : obj;
    }

    /// <summary>
    /// Whole numbers are truncated, e.g. 2.9 and "2.9" give 2; text that is not a number and
    /// null give 0.
    /// </summary>
    public static long INT64(object obj) {
        object v = getValue(obj);
        if (v == null) {
            return 0;
        }
        if (v is bool) {
            return (bool)v ? 1 : 0;
        }
        string s = v as string;
        if (s != null) {
            long l;
            if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) {
                return l;
            }
            return (long)DOUBLE(s);
        }
        if (v is float || v is double || v is decimal) {
            return (long)Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }
        return Convert.ToInt64(v, CultureInfo.InvariantCulture);
    }

    public static int INT32(object obj) {
        return unchecked((int)INT64(obj));
    }

    /// <summary>Text that is not a number and null give 0.</summary>
    public static double DOUBLE(object obj) {
        object v = getValue(obj);
        if (v == null) {
            return 0;
        }
        if (v is bool) {
            return (bool)v ? 1 : 0;
        }
        string s = v as string;
        if (s != null) {
            double d;
            return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
        return Convert.ToDouble(v, CultureInfo.InvariantCulture);
    }

    public static double DOULBE64(object obj) {
        return DOUBLE(obj);
    }

    public static float FLOAT(object obj) {
        return (float)DOUBLE(obj);
    }

    /// <summary>
    /// true/false (also as text), a number or numeric text is true when not 0, other text when
    /// not empty, any other object (a table) as a script's condition is; null is false.
    /// </summary>
    public static bool ToBool(object obj) {
        object v = getValue(obj);
        if (v == null) {
            return false;
        }
        if (v is bool) {
            return (bool)v;
        }
        string s = v as string;
        if (s != null) {
            bool b;
            double d;
            if (bool.TryParse(s.Trim(), out b)) {
                return b;
            }
            if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
                return d != 0;
            }
            return s.Length > 0;
        }
        if (!(v is IConvertible)) {
            return true;
        }
        return DOUBLE(v) != 0;
    }

    public static int Bool2INT(bool b) {
        return b ? 1 : 0;
    }

    /// <summary>The value as text; null gives "".</summary>
    public static string GetString(object obj) {
        object v = getValue(obj);
        return v == null ? string.Empty : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The object's own text: a HashObject gives its value, or its table as JSON; null gives "".
    /// </summary>
    public static string ToString(object obj) {
        if (obj == null) {
            return string.Empty;
        }
        return obj is HashObject ? obj.ToString() : Convert.ToString(obj, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Seconds of a server time: a number or numeric text (unix time, a duration or a time with a
    /// fraction, e.g. "1400000000.25"); null and other text give 0.
    /// </summary>
    public static double parseTime(object obj) {
        return DOUBLE(obj);
    }

    /// <summary>Only the digits of the text, e.g. "1,2a3" gives "123"; null gives "".</summary>
    public static string FilterStringToNumberStr(string text) {
        StringBuilder sb = new StringBuilder();
        if (text != null) {
            foreach (char c in text) {
                if (c >= '0' && c <= '9') {
                    sb.Append(c);
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Keys of a HashObject or Hashtable in key order (see KeyOrder); null or anything else gives an
    /// empty array.
    /// </summary>
    public static UnityScript.Lang.Array GetObjectKeys(object inObj) {
        Hashtable table = TableOf(inObj);
        return table == null ? new UnityScript.Lang.Array() : new UnityScript.Lang.Array((IEnumerable)SortedKeys(table));
    }

    public static List<string> GetHashObjectKeys(HashObject ho) {
        List<string> keys = new List<string>();
        if (ho != null) {
            foreach (object key in SortedKeys(ho.Table)) {
                keys.Add(key.ToString());
            }
        }
        return keys;
    }

    /// <summary>
    /// Values of a HashObject's children (the child HashObjects) or of a Hashtable, in key order,
    /// so a server list comes back in index order; null, or anything that is not a table, gives
    /// null.
    /// </summary>
    public static object[] GetObjectValues(object inObj) {
        Hashtable table = TableOf(inObj);
        if (table == null) {
            return null;
        }
        List<object> keys = SortedKeys(table);
        object[] values = new object[keys.Count];
        for (int i = 0; i < keys.Count; i++) {
            values[i] = table[keys[i]];
        }
        return values;
    }

    /// <summary>A deep copy: the value and a copy of every child; null gives null.</summary>
    public static HashObject CopyHashObject(HashObject src) {
        if (src == null) {
            return null;
        }
        HashObject copy = new HashObject();
        copy.Value = src.Value;
        foreach (DictionaryEntry entry in src.Table) {
            copy[entry.Key.ToString()] = CopyHashObject(entry.Value as HashObject);
        }
        return copy;
    }

    public static int IndexOf(int[] array, int value) {
        return Array.IndexOf(array, value);
    }

    /// <summary>
    /// Replaces up to length characters from index (fewer if the text ends first) with the
    /// replacement, e.g. ("ui_12_3", 6, 3, "1") gives "ui_12_1".
    /// </summary>
    public static string ReplaceAt(string text, int index, int length, string replacement) {
        int end = Math.Min(text.Length, index + length);
        return text.Substring(0, index) + replacement + text.Substring(end);
    }

    /// <summary>
    /// The longest start of the text whose width fits maxLength, an ASCII character counting 1
    /// and any other character 2, e.g. ("ab漢字", 5) gives "ab漢".
    /// </summary>
    public static string TrimStringByAsciiLength(string text, int maxLength) {
        int width = 0;
        for (int i = 0; i < text.Length; i++) {
            width += text[i] < 128 ? 1 : 2;
            if (width > maxLength) {
                return text.Substring(0, i);
            }
        }
        return text;
    }

    /// <summary>Thousands separated by commas, e.g. 1234567 gives "1,234,567".</summary>
    public static string NumFormat(long num) {
        return num.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Shortened with one decimal and k, m or b from 1000 up, e.g. 999 gives "999" and 12345
    /// gives "12.3k" (the game's number shortening, Assets.Script.Common.Utility).
    /// </summary>
    public static string NumSimlify(long num) {
        return global::Assets.Script.Common.Utility.NumberSimlify(num);
    }

    /// <summary>Shortened like NumSimlify, but whole units only, e.g. 12345 gives "12k".</summary>
    public static string NumSimlify2(long num) {
        if (num < 1000L) {
            return num.ToString(CultureInfo.InvariantCulture);
        }
        if (num < 1000000L) {
            return num / 1000L + "k";
        }
        if (num < 1000000000L) {
            return num / 1000000L + "m";
        }
        return num / 1000000000L + "b";
    }

    /// <summary>
    /// In full with separators while the number has at most maxDigits digits, shortened above,
    /// e.g. (12345, 4) gives "12.3k" and (1234, 4) gives "1,234".
    /// </summary>
    public static string NumFormatSimlify(long num, int maxDigits) {
        return Math.Abs(num).ToString(CultureInfo.InvariantCulture).Length <= maxDigits ? NumFormat(num) : NumSimlify(num);
    }

    /// <summary>In full below a million, shortened from a million up, e.g. "999,999" and "1.5m".</summary>
    public static string NumOnlyToMillion(long num) {
        return num < 1000000L ? NumFormat(num) : NumSimlify(num);
    }

    /// <summary>
    /// A countdown as hh:mm:ss, with the days in front from one day up: 3725 gives "01:02:05",
    /// 90061 gives "1d 01:01:01". Time past its end (below 0) shows as 0.
    /// </summary>
    public static string timeFormatStr(long seconds) {
        return Clock(seconds, true, false);
    }

    /// <summary>hh:mm:ss with all the hours, e.g. 90061 gives "25:01:01".</summary>
    public static string timeFormatStrPlus(long seconds) {
        return Clock(seconds, false, false);
    }

    /// <summary>
    /// Like timeFormatStr but the hours are left out while they are 0 (3725 gives "01:02:05", 305
    /// gives "05:05"); without showDays the hours are not split into days (90061 gives
    /// "25:01:01").
    /// </summary>
    public static string timeFormatShortStr(long seconds, bool showDays) {
        return Clock(seconds, showDays, true);
    }

    /// <summary>
    /// Units of the largest parts, e.g. 314 gives "5m14s" and 90061 gives "1d1h1m" (the game's
    /// short time text, Assets.Script.Common.Utility).
    /// </summary>
    public static string timeFormatStrShort(long seconds) {
        return global::Assets.Script.Common.Utility.TimeformatStr(Math.Max(seconds, 0L));
    }

    /// <summary>mm:ss with all the minutes, e.g. 3725 gives "62:05".</summary>
    public static string timeMMSSStr(long seconds) {
        seconds = Math.Max(seconds, 0L);
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>Local date and time of a unix time, 12-hour clock: "2014-05-06 01:02:03 PM".</summary>
    public static string DateTime(long unixTime) {
        return LocalTime(unixTime).ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
    }

    /// <summary>Local date and time of a unix time, 24-hour clock: "2014-05-06 13:02:03".</summary>
    public static string DateTime24(long unixTime) {
        return LocalTime(unixTime).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>Local time of day of a unix time, without the date: "13:02:03".</summary>
    public static string timeFormatExceptDate(long unixTime) {
        return LocalTime(unixTime).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>A colour from 0-255 parts, opaque.</summary>
    public static Color RGB(float r, float g, float b) {
        return new Color(r / 255f, g / 255f, b / 255f, 1f);
    }

    public static Color ARGB(float a, float r, float g, float b) {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>A colour from hex text "0xAARRGGBB", e.g. "0xFFFB3C48".</summary>
    public static Color ARGB(string hex) {
        if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
            hex = hex.Substring(2);
        }
        uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return ARGB(argb >> 24, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
    }

    /// <summary>The colour as rich-text hex "rrggbbaa", e.g. opaque red gives "ff0000ff".</summary>
    public static string ColorToHex(Color c) {
        return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
    }

    /// <summary>The rect with its position moved from its centre to its top-left corner.</summary>
    public static Rect CalculateLeftTopFromCenter(Rect rect) {
        return new Rect(rect.x - rect.width / 2f, rect.y - rect.height / 2f, rect.width, rect.height);
    }

    /// <summary>A rect on the 640x960 menu canvas in screen pixels.</summary>
    public static Rect UnitySizeToReal(Rect rect) {
        float sx = Screen.width / GUI_WIDTH;
        float sy = Screen.height / GUI_HEIGHT;
        return new Rect(rect.x * sx, rect.y * sy, rect.width * sx, rect.height * sy);
    }

    /// <summary>Scales the immediate-mode GUI so the 640x960 menu canvas fills the screen.</summary>
    public static void setGUIMatrix() {
        GUI.matrix = Matrix4x4.Scale(new Vector3(Screen.width / GUI_WIDTH, Screen.height / GUI_HEIGHT, 1f));
    }

    /// <summary>The step, in canvas units, that moves the chat bar over the keyboard in maxStep steps.</summary>
    public static float CalculateKeyboardSpeed(int maxStep) {
        return KEYBOARD_HEIGHT / maxStep;
    }

    /// <summary>The chat socket's request for the details of the player who applied to join.</summary>
    public static Hashtable AllianceApplyInfo(int userId, int type) {
        Hashtable msg = new Hashtable();
        msg["cmd"] = "allianceApplyInfo";
        msg["userId"] = userId;
        msg["type"] = type;
        return msg;
    }

    /// <summary>
    /// The game class named "Assembly-UnityScript.Name": all the game's classes are in this one
    /// assembly. Null when there is no such class.
    /// </summary>
    public static Type GetType(string typeName) {
        if (typeName.StartsWith(TYPE_PREFIX, StringComparison.Ordinal)) {
            typeName = typeName.Substring(TYPE_PREFIX.Length);
        }
        return typeof(Global).Assembly.GetType(typeName);
    }

    private static Hashtable TableOf(object obj) {
        HashObject ho = obj as HashObject;
        return ho != null ? ho.Table : obj as Hashtable;
    }

    /// <summary>
    /// Keys in natural order: runs of digits compare as numbers, so "a2" comes before "a10" and
    /// "9" before "10".
    /// </summary>
    private static List<object> SortedKeys(Hashtable table) {
        List<object> keys = new List<object>();
        foreach (object key in table.Keys) {
            keys.Add(key);
        }
        keys.Sort((x, y) => KeyOrder(x.ToString(), y.ToString()));
        return keys;
    }

    private static int KeyOrder(string x, string y) {
        int i = 0, j = 0;
        while (i < x.Length && j < y.Length) {
            if (char.IsDigit(x[i]) && char.IsDigit(y[j])) {
                int si = i, sj = j;
                while (i < x.Length && char.IsDigit(x[i])) i++;
                while (j < y.Length && char.IsDigit(y[j])) j++;
                string dx = x.Substring(si, i - si).TrimStart('0');
                string dy = y.Substring(sj, j - sj).TrimStart('0');
                int c = dx.Length != dy.Length ? dx.Length - dy.Length : string.CompareOrdinal(dx, dy);
                if (c != 0) {
                    return c;
                }
            } else {
                if (x[i] != y[j]) {
                    return x[i] - y[j];
                }
                i++;
                j++;
            }
        }
        return (x.Length - i) - (y.Length - j);
    }

    private static string Clock(long seconds, bool splitDays, bool dropZeroHours) {
        seconds = Math.Max(seconds, 0L);
        long days = splitDays ? seconds / 86400 : 0;
        long hours = (seconds - days * 86400) / 3600;
        string mmss = string.Format("{0:00}:{1:00}", seconds % 3600 / 60, seconds % 60);
        string text = dropZeroHours && days == 0 && hours == 0 ? mmss : string.Format("{0:00}:{1}", hours, mmss);
        return days > 0 ? days + "d " + text : text;
    }

    private static System.DateTime LocalTime(long unixTime) {
        return DateTimeOffset.FromUnixTimeSeconds(unixTime).ToLocalTime().DateTime;
    }

    private static int Byte(float part) {
        return Mathf.Clamp(Mathf.RoundToInt(part * 255f), 0, 255);
    }
}
}
