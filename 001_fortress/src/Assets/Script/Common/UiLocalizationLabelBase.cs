/*
 * On Start, a component beside a UILabel writes its serialized Key into the label text.
 * ResetForCurrentLanguage can be called again later to reapply it.
 */
using UnityEngine;

namespace Assets.Script.Common
{
    [RequireComponent(typeof(UILabel))]
    public class UiLocalizationLabelBase : MonoBehaviour
    {
        [SerializeField]
        protected string Key;
        private UILabel _uiLabel;
        protected virtual UILabel UiLabel
        {
            // The label is looked up on first use and cached.
            get { return _uiLabel ?? (_uiLabel = GetComponent<UILabel>()); }
        }

        public delegate string GetTextDelegate(string key);

        public void ResetForCurrentLanguage()
        {
            UiLabel.text = Key;
        }

        protected virtual void Start()
        {
            ResetForCurrentLanguage();
        }

    }
}
