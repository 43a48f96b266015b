/*
 * Drives one tab button: it swaps between a normal and a selected sprite, texture and label
 * colour, and raises clickAction when the user clicks a tab that is not already selected. The
 * normal sprite name and texture are not set in the inspector. They are captured the first time a
 * selection change is applied, before anything is swapped. Label colours come from FontMgr by tab
 * level unless useSelfTxtColor keeps the inspector colours.
 */
using System;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.Common
{
    public class TabViewBtnCtrl : MonoBehaviour
    {
        public event Action<TabViewBtnCtrl> clickAction;
        public bool isTopLevTab = true;
        public string selectedSprite;

        [NonSerialized]
        string mNormalSprite;
        [SerializeField]
        UISprite mSprite;
        [SerializeField]
        UILabel label;
        [SerializeField]
        bool useSelfTxtColor;
        [SerializeField]
        Color normalColor;
        [SerializeField]
        Color selectedColor;

        public Texture selectedTexture;
        [NonSerialized]
        Texture mNormalTexture;
        [SerializeField]
        UITexture mUITexture;

        void Awake()
        {
            // Awake overwrites the serialized sprite and texture references with whatever
            // components sit on this object, so either may end up null.
            mSprite = GetComponent<UISprite>();
            mUITexture = GetComponent<UITexture>();
            if (label == null)
            {
                label = GetComponentInChildren<UILabel>();
            }
            if (!useSelfTxtColor)
            {
                // Top-level tabs and second-level tabs use different theme colour pairs.
                if (isTopLevTab)
                {
                    normalColor = FontMgr.GetColorByType(FontColor.OneLvTabNormal);
                    selectedColor = FontMgr.GetColorByType(FontColor.OneLvTabDown);
                }
                else
                {
                    normalColor = FontMgr.GetColorByType(FontColor.TwoLvTabNormal);
                    selectedColor = FontMgr.GetColorByType(FontColor.TwoLvTabDown);
                }
            }
            if (label != null)
            {
                label.color = normalColor;
            }
        }

        bool mIsSelect;
        public bool IsSelect
        {
            get
            {
                return mIsSelect;
            }
            set
            {
                mIsSelect = value;
                // An empty selectedSprite or a null selectedTexture leaves the current image
                // unchanged, so a tab may change only its label colour.
                if (value)
                {
                    SetSprite(selectedSprite);
                    SetTexture(selectedTexture);
                    if (label != null)
                    {
                        label.color = selectedColor;
                    }
                }
                else
                {
                    SetSprite(mNormalSprite);
                    SetTexture(mNormalTexture);
                    if (label != null)
                    {
                        label.color = normalColor;
                    }
                }
            }
        }

        protected void SetSprite(string sp)
        {
            if (mSprite == null)
            {
                mSprite = GetComponent<UISprite>();
            }
            if (mSprite == null)
            {
                return;
            }
            // The current sprite name is recorded as the normal one on the first call, before the
            // swap below, so a later deselection can restore it.
            if (string.IsNullOrEmpty(mNormalSprite))
            {
                mNormalSprite = mSprite.spriteName;
            }
            if (!string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
            {
                mSprite.spriteName = sp;
            }
        }

        protected void SetTexture(Texture tex)
        {
            if (mUITexture == null)
            {
                mUITexture = GetComponent<UITexture>();
            }
            if (mUITexture == null)
            {
                return;
            }
            if (mNormalTexture == null)
            {
                mNormalTexture = mUITexture.mainTexture;
            }
            if (mUITexture != null && tex != null && mUITexture.mainTexture != tex)
                mUITexture.mainTexture = tex;
        }

        void OnClick()
        {
            // Reached through NGUI's OnClick message. Clicking the tab that is already selected
            // does nothing, while ForceClick below raises the event regardless.
            if (!IsSelect)
            {
                if (clickAction != null) clickAction(this);
            }
        }

        public void ForceClick()
        {
            if (clickAction != null) clickAction(this);
        }

        /// <summary>
        /// 设置背景大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetBgSize(int width, int height)
        {
            // Resizes the texture when there is one and falls back to the sprite otherwise.
            if (mUITexture != null)
            {
                mUITexture.width = width;
                mUITexture.height = height;
            }
            else if (mSprite != null)
            {
                mSprite.width = width;
                mSprite.height = height;
            }

        }

        /// <summary>
        /// 设置内容文字,只支持label类型的
        /// </summary>
        /// <param name="content"></param>
        public void SetLabelTxt(string content)
        {
            if (label != null)
            {
                label.text = content;
            }
        }

    }
}
