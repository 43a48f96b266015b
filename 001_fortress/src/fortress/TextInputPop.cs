/*
 * Edits a string through the device's on-screen keyboard and returns it through a callback.
 * InitData stores the hint, the length limit and the callback, then opens the keyboard. Update
 * then polls the keyboard each frame, copies its truncated text into the label and the counter,
 * and closes the popup as done or cancelled. Empty text is shown as the hint, and the callback
 * fires only when the final text differs from the starting text.
 */
using System;
using fortress.Views.Common;
using UnityEngine;

namespace fortress
{
    public class TextInputPop : NGUIMenuPane
    {
        [SerializeField]
        GameObject bgGo;
        [SerializeField]
        UITexture contentBg;
        [SerializeField]
        UILabel contentLab;
        [SerializeField]
        UILabel limitLab;

        private const int DEF_HEIGHT = 196;
        private int mMaxTextLen = 100;

        private TouchScreenKeyboard keyboard;
        private bool mIsKBActive;
        private bool mIsKBDone;
        private bool mIsKBCancel;

        private string mHintTxt = string.Empty;
        private string mContent = string.Empty;
        private string mOriginContent = string.Empty;
        private Color TXT_COLOR = new Color(0.2f, 0.14117648f, 0.09411765f, 1f);
        private Color TXT_HINT_COLOR = new Color(0.48235294f, 0.3019608f, 0.09411765f, 1f);

        /// <summary>
        /// Setting the content also refreshes the label and the counter, e.g. 7 characters with a
        /// limit of 100 shows 7/100.
        /// </summary>
        private string Content
        {
            get
            {
                return mContent;
            }
            set
            {
                mContent = value;
                contentLab.text = mContent;
                limitLab.text = string.Format("{0}/{1}", mContent.Length, mMaxTextLen);
            }
        }

        private Action<string> mDoneAction;

        public override void Init()
        {
            base.Init();
            // Tapping outside the content finishes the edit as done, and tapping the content box
            // reopens the keyboard if it was closed.
            UIEventListener.Get(bgGo).onClick = (GameObject go) =>
            {
                OnInputDone();
            };

            UIEventListener.Get(contentBg.gameObject).onClick = (GameObject go) =>
            {
                OpenKeyBoard(Content);
            };
        }

        public void InitData(string hintTxt, string content, int maxTextLen, Action<string> doneAction)
        {
            mHintTxt = hintTxt;
            mMaxTextLen = maxTextLen;
            // The limit is stored before filtering so the starting text is cut to it. The original
            // is kept after cutting, so unchanged text does not count as an edit.
            mOriginContent = Content = FilterInput(content);
            if (Content == string.Empty)
            {
                Content = hintTxt;
            }
            OpenKeyBoard(Content);
            mDoneAction = doneAction;
        }

        void OnInputDone()
        {
            // The hint is shown in place of empty text, so it is read back as empty; text typed to
            // equal the hint is also treated as empty.
            if (Content == mHintTxt)
            {
                Content = string.Empty;
            }
            if (mDoneAction != null && Content != mOriginContent)
            {
                mDoneAction(Content);
            }
            CloseMenu();
        }

        void OnInputCancel()
        {
            Content = mOriginContent;
            CloseMenu();
        }

        public override void CloseMenu()
        {
            if (keyboard != null)
            {
                keyboard.active = false;
            }
            keyboard = null;
            mDoneAction = null;
            base.CloseMenu();
        }

        /// <summary>
        /// Turns null into an empty string and cuts longer text to the limit, e.g. a limit of 5
        /// turns abcdefg into abcde.
        /// </summary>
        private string FilterInput(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            if (text.Length > mMaxTextLen)
            {
                text = text.Substring(0, mMaxTextLen);
            }
            return text;
        }

        /// <summary>
        /// Each frame copies the keyboard text, truncated to the limit, back into the popup. Once
        /// the keyboard is inactive or gone, the popup finishes as done, or reverts if it was cancelled.
        /// </summary>
        void Update()
        {
            UpdateKeyBoard();
            // When the keyboard closes through done or cancel it is no longer active, so closing
            // normally takes the branches below.
            if (keyboard != null && mIsKBActive)
            {
                if (mIsKBActive)
                {
                    Content = FilterInput(keyboard.text);
                    // Writing the cut text back makes the keyboard drop any characters typed past
                    // the limit.
                    if (Content != keyboard.text)
                    {
                        keyboard.text = Content;
                    }
                }
                if (mIsKBDone)
                {
                    OnInputDone();
                }
                else if (mIsKBCancel)
                {
                    OnInputCancel();
                }
            }
            else if (mIsKBCancel)
            {
                OnInputCancel();
            }
            else
            {
                OnInputDone();
            }

        }

        void UpdateKeyBoard()
        {
            mIsKBActive = keyboard != null && keyboard.active;
            mIsKBDone = keyboard != null && keyboard.done;
            mIsKBCancel = keyboard != null && keyboard.wasCanceled;
        }

        void OpenKeyBoard(string text)
        {
            // The hint is blanked so the keyboard starts empty and shows the hint only as its
            // placeholder.
            if (text == mHintTxt)
            {
                text = string.Empty;
            }
            if (keyboard == null || !keyboard.active)
            {
                // Opens with the default layout, autocorrection on, single line, not secure and
                // not an alert. It opens only when no keyboard is active, so repeated taps reuse
                // the open one.
                keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, true, false, false, false, mHintTxt);
                TouchScreenKeyboard.hideInput = false;

            }
        }

        void SetKeyBoardTxt(string text)
        {
            if (keyboard != null)
            {
                keyboard.text = text;
            }
        }
    }
}
