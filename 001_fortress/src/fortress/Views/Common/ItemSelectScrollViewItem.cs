/*
 * Base class for rows of ItemScrollViewWidget: it holds a sprite, a button and two optional
 * highlight widgets. OnUIButtonClicked and OnUISpriteClicked forward the click to the callbacks
 * that ItemScrollViewWidget.AddItem assigns.
 */
using UnityEngine;

namespace fortress.Views.Common
{
    public abstract class ItemSelectScrollViewItem : NGUIScrollViewItem
    {
        [SerializeField]
        protected UISprite sprite;

        [SerializeField]
        protected UIButton button;

        /// <summary>
        /// Optional; SetHighlightActive does nothing when it is not assigned.
        /// </summary>
        [SerializeField]
        private UIWidget highlighted;

        /// <summary>
        /// Optional, like highlighted, and toggled separately from it.
        /// </summary>
        [SerializeField]
        private UIWidget detailHighlighted;

        public delegate void OnClicked(ItemSelectScrollViewItem item);

        public string spriteName
        {
            get { return sprite.spriteName; }
            set { sprite.spriteName = value; }
        }

        public OnClicked onButtonClicked { get; set; }

        public OnClicked onSpriteClicked { get; set; }

        public void SetHighlightActive(bool active)
        {
            if (highlighted != null)
            {
                highlighted.gameObject.SetActive(active);
            }
        }

        public void SetDetailHighlightActive(bool active)
        {
            if (detailHighlighted != null)
            {
                detailHighlighted.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Does nothing until onButtonClicked has been assigned.
        /// </summary>
        public void OnUIButtonClicked()
        {
            if (onButtonClicked != null)
            {
                onButtonClicked(this);
            }
        }

        /// <summary>
        /// Does nothing until onSpriteClicked has been assigned.
        /// </summary>
        public void OnUISpriteClicked()
        {
            if (onSpriteClicked != null)
            {
                onSpriteClicked(this);
            }
        }
    }
}
