// Stand-in for the widget UI plug-in: UITextList, a label that shows the last lines added to it (a chat or log).
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour {
    public UILabel textLabel;
    public int paragraphHistory = 100;
    readonly List<string> mParagraphs = new List<string>();

    public void Add(string text) {
        mParagraphs.Add(text ?? "");
        while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
        if (textLabel == null) textLabel = GetComponent<UILabel>();
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
    }
    public void Clear() {
        mParagraphs.Clear();
        if (textLabel != null) textLabel.text = "";
    }
}
