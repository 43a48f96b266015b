/*
 * Static helpers for loosely typed values, Unix time formatting, IMGUI text measuring and
 * clipping, and string and hash utilities. The To* converters first unwrap a HashObject to its
 * Value and return a default (0, empty or false) for null. GUIClipToWidth calls GUICalcWidth
 * repeatedly to shorten a string until it fits a width.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// 工具类。
/// </summary>
public static class Util
{
    /// <summary>
    /// When true, FormatUnixTime converts its result to local time; otherwise the time is shown as
    /// UTC.
    /// </summary>
    private static bool UsingLocalTime = false; // 当前时区转换

    /// <summary>
    /// 字符串转数字
    /// </summary>
    public static double ToDouble(string str)
    {
        double result;
        // A failed parse leaves result at 0, so null or non-numeric input returns 0.0.
        double.TryParse(str, out result);
        return result;
    }
    /// <summary>
    /// 转换Int32
    /// </summary>
    public static int ToInt32(object obj)
    {
        var hashObject = obj as HashObject;
        if (hashObject != null) obj = hashObject.Value;
        // Other values go through Convert.ToInt32, which rounds halves to even (2.5 gives 2) and
        // throws on non-numeric strings.
        if (obj == null) return 0;
        else return Convert.ToInt32(obj);
    }
    /// <summary>
    /// 转换Int64
    /// </summary>
    public static Int64 ToInt64(object obj)
    {
        var hashObject = obj as HashObject;
        if (hashObject != null) obj = hashObject.Value;
        if (obj == null) return 0L;

        var str = obj as string;
        if (str != null)
        {
            Int64 result;
            // Strings that are not plain integers fall back to double parsing with truncation, so
            // "12.9" gives 12 and "1e3" gives 1000. Non-numeric text throws.
            if (!Int64.TryParse(str, out result))
                result = (Int64)(double.Parse(str));
            return result;
        }
        else return Convert.ToInt64(obj);
    }
    /// <summary>
    /// 转换String
    /// </summary>
    public static string ToString(object obj)
    {
        var hashObject = obj as HashObject;
        if (hashObject != null) obj = hashObject.Value;
        if (obj == null) return string.Empty;
        else return obj.ToString();
    }
    /// <summary>
    /// 转换Bool
    /// </summary>
    public static bool ToBool(object obj)
    {
        var hashObject = obj as HashObject;
        if (hashObject != null) obj = (obj as HashObject).Value;
        if (obj == null) return false;

        bool result;
        if (obj is string)
        {
            // "true" and "false" are accepted in any case. Other strings are read as integers
            // where non-zero means true, so "2" gives true, and any other text throws.
            if (!Boolean.TryParse(obj as string, out result))
                result = !(Convert.ToInt32(obj) == 0);
        }
        else result = Convert.ToBoolean(obj);
        return result;
    }

    /// <summary>
    /// 格式化UNIX时间格式
    /// </summary>
    public static string FormatUnixTime(long UnixTime, string Format)
    {
        // Seconds are added to the 1970 epoch, so 3600 formats as "01:00" with HH:mm while
        // UsingLocalTime is false.
        var dt = new System.DateTime(1970, 1, 1);
        dt = dt.AddSeconds(UnixTime);

        if (UsingLocalTime)
        {
            dt = dt.ToLocalTime();
        }

        return dt.ToString(Format);
    }

    /// <summary>
    /// 格式化UNIX时间格式
    /// </summary>
    public static string FormatUnixTimeHMM(long UnixTime)
    {
        // h:mm is a 12-hour clock with no AM/PM marker, so 13:05 shows as 1:05.
        return FormatUnixTime(UnixTime, "h:mm");
    }

    /// <summary>
    /// 格式化UNIX时间格式
    /// </summary>
    public static string FormatUnixTimeHHMM(long UnixTime)
    {
        return FormatUnixTime(UnixTime, "HH:mm");
    }


    /// <summary>
    /// GUI相关
    /// </summary>
    public static float GUICalcWidth(GUIStyle Style, GUIContent Content) {
        float min, max;
        Style.CalcMinMaxWidth(Content, out min, out max);
        return max;
    }

    public static float GUICalcWidth(GUIStyle Style, string Text) {
        float min, max;
        Style.CalcMinMaxWidth(new GUIContent(Text), out min, out max);
        return max;
    }

    /// <summary>
    /// 根据长度裁剪文本，超出使用"..."表示
    /// </summary>
    public static string GUIClipToWidth(GUIStyle Style, string Text, float Width) {
        // A non-positive width or empty text gives an empty string.
        if (Width <= float.Epsilon || string.IsNullOrEmpty(Text))
            return string.Empty;

        GUIContent content = new GUIContent(Text);
        // startIndex is a prefix length known to fit, with width startWidth, and endIndex is one
        // known to be too wide, with width endWidth. The loop narrows the gap between them.
        int startIndex = 0;
        float startWidth = 0.0F;
        int endIndex = Text.Length;
        float endWidth = GUICalcWidth(Style, content);
        // Text that already fits skips the loop and is returned whole. Otherwise the loop ends
        // only through a break.
        while (endWidth - Width > float.Epsilon) {
            // 计算宽度
            int charToRemove = Math.Max((int)((endWidth - Width) * (endIndex - startIndex) / (endWidth - startWidth)), 1);
            int nextEndIndex = endIndex - charToRemove;
            // Trying the known-fitting prefix again would make no progress.
            if (nextEndIndex == startIndex) ++nextEndIndex;
            content.text = Text.Substring(0, nextEndIndex);
            float nextWidth = GUICalcWidth(Style, content);
            if (Math.Abs(nextWidth - Width) < float.Epsilon) {
                Text = content.text;
                break;
            }
            else if (nextWidth < Width) {
                startWidth = nextWidth;
                startIndex = nextEndIndex;
            }
            else {
                endWidth = nextWidth;
                endIndex = nextEndIndex;
                Text = content.text;
            }
            // Adjacent bounds mean startIndex characters is the longest fitting prefix, and both
            // branches below return exactly that prefix.
            if (startIndex + 1 == endIndex) {
                Text = content.text;
                if (nextEndIndex == startIndex) {
                    Text = content.text;
                } else {
                    Text = Text.Substring(0, startIndex);
                }
                break;
            }
        }
        return Text;
    }

    /// <summary>
    /// 字符串处理。
    /// </summary>

    /// <summary>
    /// 获取String类型的参数
    /// 
    /// errorMsg:要解析的字符串
    /// paramName：参数名称
    /// Dim:结束符号(以Dim为结束符号)
    /// </summary>
    public static string GetStringParam(string errorMsg, string paramName, string Dim)
    {
        // Returns the text between the first occurrence of paramName and the next Dim after it, or
        // to the end of the string. For example, ("code=42;x=1", "code=", ";") gives "42". A
        // missing name gives an empty string.
        var beginIndex = errorMsg.IndexOf(paramName);
        if (beginIndex < 0) return string.Empty;
        beginIndex += paramName.Length;

        var endIndex = errorMsg.IndexOf(Dim, beginIndex);
        if (endIndex < 0) endIndex = errorMsg.Length;

        return errorMsg.Substring(beginIndex, endIndex - beginIndex);
    }

    /// <summary>
    /// 判断某字符串是否以另外一个字符串开头
    /// </summary>
    /// <param name="orial">原字符串</param>
    /// <param name="input">用于判断的字符串</param>
    /// <returns></returns>
    public static bool StartWith(string orial, string input)
    {
        return orial.StartsWith(input);
    }

    /// <summary>
    /// 对字符串按照分割符进行分割，然后去除所有的空字符串创建数组。
    /// </summary>
    /// <param name="source">被分割的字符串。</param>
    /// <param name="sep">分割符。</param>
    /// <returns>分割后的字符串数组。</returns>
    public static string[] GetStrings(string source, string[] sep)
    {
        return source.Split(sep, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// MD5加密
    /// </summary>
    public static string getMD5Hash(string input)
    {
        // Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two lowercase hex
        // digits, giving 32 characters.
        var md5 = new MD5CryptoServiceProvider();
        var bs = Encoding.UTF8.GetBytes(input);
        bs = md5.ComputeHash(bs);
        var s = new StringBuilder();
        for (int i = 0; i < bs.Length; ++i)
        {
            s.Append(bs[i].ToString("x2").ToLower());
        }
        return s.ToString();
    }

    /// <summary>
    /// Whether the enum type has a member of the value, e.g. a theme number from the server.
    /// </summary>
    public static bool CheckEnumContainsValue(Type enumType, int value)
    {
        // Enum.IsDefined throws if enumType is not an enum or its underlying type is not Int32.
        return Enum.IsDefined(enumType, value);
    }
}
