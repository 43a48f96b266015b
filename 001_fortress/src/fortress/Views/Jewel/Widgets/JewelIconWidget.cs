    /*
     * Shows a jewel icon either as up to three stacked NGUI widget layers or as a lock widget.
     * Init looks up a scheme by category and level in a serialized scheme list. It then copies
     * each layer's color, sprite name and scale onto the matching widget, while InitLocked hides
     * the layers and shows the lock. Each frame, any change to the public alpha field is pushed to
     * the root widget, so alpha can be changed by writing the field as well as through SetAlpha.
     */
    using UnityEngine;
    using fortress.Models;
    using fortress.Models.Jewel;

namespace fortress.Views.Jewel.Widgets
{
    public class JewelIconWidget : MonoBehaviour
    {
        public enum IconLayer
        {
            Front,
            Middle,
            Back,
        }

        /// <summary>
        /// Replaced on each Init that has a scheme list; otherwise it keeps the last scheme
        /// applied.
        /// </summary>
        public JewelIconScheme iconScheme { get; private set; }

        [SerializeField]
        protected UIWidget front;
        [SerializeField]
        protected UIWidget middle;
        [SerializeField]
        protected UIWidget back;
        [SerializeField]
        protected UIWidget locked;

        [SerializeField]
        protected JewelIconSchemeList schemeList;
        
        public float alpha = 1.0f;
        /// <summary>
        /// Last alpha pushed to the root widget.
        /// </summary>
        private float savedAlpha = 1.0f;

        [SerializeField]
        protected UIWidget iconRootWidget;

        public void InitWithJewelData(JewelData jewelData)
        {
            // Null jewel data leaves the icon exactly as it was, neither unlocked nor restyled.
            if (jewelData != null)
            {
                Init(jewelData.category, jewelData.level); 
            }
        }

        public void InitLocked()
        {
            ToggleLock(true);
        }

        /// <summary>
        /// True shows the lock and hides the three layers, false does the reverse; unassigned
        /// widgets are skipped.
        /// </summary>
        void ToggleLock(bool enable)
        {
            if (locked != null)
            {
                NGUITools.SetActive(locked.gameObject, enable);
            }
            
            if (front != null) NGUITools.SetActive(front.gameObject, !enable);
            if (middle != null) NGUITools.SetActive(middle.gameObject, !enable);
            if (back != null) NGUITools.SetActive(back.gameObject, !enable);
        }
        
        public void Init(int category, int level)
        {
            // Unlocking comes first, so the layers reappear even when schemeList is missing and no
            // scheme gets applied.
            ToggleLock(false);
            
            if (schemeList != null)
            {
                this.iconScheme = schemeList.GetSchema(category, level);

                if (front != null) ApplySchemeToWidget(this.front, this.iconScheme, IconLayer.Front);
                if (middle != null) ApplySchemeToWidget(this.middle, this.iconScheme, IconLayer.Middle);
                if (back != null) ApplySchemeToWidget(this.back, this.iconScheme, IconLayer.Back);
            }
        }
        
        void ApplySchemeToWidget(UIWidget widget, JewelIconScheme scheme, IconLayer layer)
        {
            // Color and sprite name are set only on UISprite widgets; any other widget gets just
            // the scale.
            var sprite = widget as UISprite;

            if (sprite != null)
            {
                switch (layer)
                {
                    case IconLayer.Back:
                        widget.color = scheme.backColor;
                        sprite.spriteName = scheme.iconNameBack;
                        break;
                    case IconLayer.Middle:
                        widget.color = scheme.middleColor;
                        sprite.spriteName = scheme.iconNameMiddle;
                        break;
                    case IconLayer.Front:
                        widget.color = scheme.frontColor;
                        sprite.spriteName = scheme.iconNameFront;
                        break;
                }
            
                
            }
            // Z stays 1, so a scheme scale of 0.5 halves only width and height.
            widget.transform.localScale = new Vector3(scheme.scale, scheme.scale, 1.0f);
        }

        // Update is called once per frame
        void Update()
        {
            UpdateAlpha();
        }
        
        void UpdateAlpha()
        {
            // A change such as 1 to 0.5 triggers one SetAlpha, after which savedAlpha matches and
            // later frames do nothing.
            if (alpha != savedAlpha)
            {
                SetAlpha(alpha);
            }
        }

        void Awake()
        {
            // Falls back to a UIWidget on this same GameObject.
            if (iconRootWidget == null)
            {
                iconRootWidget = GetComponent<UIWidget>();
            }
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
            if (iconRootWidget != null)
            {
                iconRootWidget.alpha = alpha;
            }
            // Recording the value stops UpdateAlpha from reapplying it every frame.
            savedAlpha = alpha;
            
        }
    }
}
