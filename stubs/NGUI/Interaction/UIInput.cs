// Stand-in for the widget UI plug-in: UIInput, a text field shown by its label. No keyboard: the host
// types through NGUIHost.Type (or a caller sets value).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour {
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name }
    public enum InputType { Standard, AutoCorrect, Password }

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public KeyboardType keyboardType = KeyboardType.Default;
    public Validation validation = Validation.None;
    public int characterLimit;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string mValue = "", mDefaultText = "";

    // The text without the characters the validation refuses, cut to the limit; a change calls onChange.
    public string value {
        get => mValue;
        set {
            var v = Validate(value ?? "");
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == mValue) return;
            mValue = v;
            UpdateLabel();
            EventDelegate.Execute(onChange);
        }
    }
    // Shown by the label while the value is empty.
    public string defaultText { get => mDefaultText; set { mDefaultText = value ?? ""; UpdateLabel(); } }

    public void Submit() => EventDelegate.Execute(onSubmit);

    void UpdateLabel() {
        if (label == null) return;
        label.text = mValue.Length == 0 ? mDefaultText : inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
    }

    public string Validate(string text) {
        if (validation == Validation.None) return text;
        var sb = new StringBuilder(text.Length);
        foreach (var ch in text) {
            bool ok;
            switch (validation) {
                case Validation.Integer: ok = char.IsDigit(ch) || (ch == '-' && sb.Length == 0); break;
                case Validation.Float: ok = char.IsDigit(ch) || (ch == '-' && sb.Length == 0) || (ch == '.' && sb.ToString().IndexOf('.') < 0); break;
                case Validation.Alphanumeric: ok = char.IsLetterOrDigit(ch); break;
                case Validation.Username: ok = char.IsLetterOrDigit(ch) || ch == '_'; break;
                default: ok = char.IsLetter(ch) || ch == ' ' || ch == '\''; break;
            }
            if (!ok) continue;
            sb.Append(validation == Validation.Username ? char.ToLowerInvariant(ch) : ch);
        }
        return sb.ToString();
    }
}
