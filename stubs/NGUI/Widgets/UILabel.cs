// Stand-in for the widget UI plug-in: UILabel, a text widget. No font is drawn: the printed size is
// measured at half the font size per character and the font size per line.
using UnityEngine;

public class UILabel : UIWidget {
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    string mText = "";
    int mFontSize = 16;
    FontStyle mFontStyle = FontStyle.Normal;
    Overflow mOverflow = Overflow.ShrinkContent;

    public int maxLineCount;
    public bool supportEncoding = true;
    public Font trueTypeFont;

    public string text {
        get => mText;
        set {
            value = value ?? "";
            if (mText == value) return;
            mText = value;
            Fit();
        }
    }
    public int fontSize { get => mFontSize; set { mFontSize = Mathf.Max(value, 0); Fit(); } }
    public FontStyle fontStyle { get => mFontStyle; set => mFontStyle = value; }
    public Overflow overflowMethod { get => mOverflow; set { mOverflow = value; Fit(); } }
    // The text as printed: markup in [brackets] (colours, [b], [-]) is left out.
    public string processedText => supportEncoding ? StripSymbols(mText) : mText;

    public Vector2 printedSize {
        get {
            var lines = processedText.Split('\n');
            int n = maxLineCount > 0 ? Mathf.Min(lines.Length, maxLineCount) : lines.Length;
            int longest = 0;
            for (int i = 0; i < n; i++) longest = Mathf.Max(longest, lines[i].Length);
            return new Vector2(longest * mFontSize * 0.5f, n * mFontSize);
        }
    }

    // A label that resizes to its text takes its printed size.
    void Fit() {
        var size = printedSize;
        if (mOverflow == Overflow.ResizeFreely) SetDimensions(Mathf.CeilToInt(size.x), Mathf.CeilToInt(size.y));
        else if (mOverflow == Overflow.ResizeHeight) SetDimensions(mWidth, Mathf.CeilToInt(size.y));
    }

    static string StripSymbols(string s) {
        var sb = new System.Text.StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++) {
            if (s[i] == '[') {
                int end = s.IndexOf(']', i + 1);
                if (end > i && IsSymbol(s.Substring(i + 1, end - i - 1))) { i = end; continue; }
            }
            sb.Append(s[i]);
        }
        return sb.ToString();
    }
    static bool IsSymbol(string s) {
        if (s == "-" || s == "b" || s == "/b" || s == "i" || s == "/i" || s == "u" || s == "/u" || s == "s" || s == "/s" || s == "sub" || s == "/sub" || s == "sup" || s == "/sup" || s == "c" || s == "/c" || s == "/url") return true;
        if (s.StartsWith("url=")) return true;
        if (s.Length != 6 && s.Length != 8) return false;
        foreach (var ch in s) if (!System.Uri.IsHexDigit(ch)) return false;
        return true;
    }
}
