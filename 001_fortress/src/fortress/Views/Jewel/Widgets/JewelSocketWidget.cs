/*
 * Shows one jewel socket as locked, empty or holding a jewel, all derived from a single int socket
 * value. Setting socketValue stores the value, recomputes socketState at once, raises a refresh
 * flag and calls the OnValueChanged hook for subclasses. Update then redraws on the next frame, so
 * several sets in one frame cost one redraw. JewelCommonLogic decodes the value.
 */
namespace fortress.Views.Jewel.Widgets
{
    using UnityEngine;

    public class JewelSocketWidget : MonoBehaviour
    {
        public enum SocketState
        {
            Empty,
            Locked,
            Embed,

            /// <summary>
            /// GetStateFromValue never returns Invalid; if socketState holds it, RefreshView
            /// matches no case and hides every part.
            /// </summary>
            Invalid,
        }

        [SerializeField]
        protected UIWidget lockedWidget;

        [SerializeField]
        protected UIWidget unlockedWidget;

        [SerializeField]
        protected JewelIconWidget icon;

        [SerializeField]
        protected bool hideUnlockedWhenEmpty;

        /// <summary>
        /// Set by the socketValue setter and cleared by Update after a redraw.
        /// </summary>
        protected bool refresh = false;

        private int _socketValue;

        public int socketValue
        {
            get
            {
                return _socketValue;
            }
            set
            {
                _socketValue = value;

                this.refresh = true;

                // The state is updated before OnValueChanged, so an override already sees the new
                // state.
                RefreshSocketState();

                OnValueChanged();
            }
        }

        public SocketState socketState { get; protected set; }

        public int jewelDataId { get; set; }


        void Start()
        {
        }

        void Update()
        {
            if (refresh)
            {
                RefreshView();
                refresh = false;
            }
        }

        public static SocketState GetStateFromValue(int value)
        {
            // lock state
            if (JewelCommonLogic.IsJewelSocketLocked(value))
            {
                return SocketState.Locked;
            }

            // empty state
            if (JewelCommonLogic.IsJewelSocketEmpty(value))
            {
                return SocketState.Empty;
            }

            return SocketState.Embed;
        }

        private void RefreshSocketState()
        {
            this.socketState = GetStateFromValue(socketValue);
        }

        protected virtual void OnValueChanged()
        {
        }

        protected virtual void RefreshView()
        {
            bool useLockedWidget = false;
            bool useUnlockedWidget = false;
            bool useIcon = false;

            // A state that matches no case leaves all three flags false, so the locked widget,
            // unlocked widget and icon are all hidden.
            switch (this.socketState)
            {
                case SocketState.Empty:
                    useUnlockedWidget = true;
                    break;

                case SocketState.Locked:
                    useLockedWidget = true;
                    break;

                case SocketState.Embed:
                    // With hideUnlockedWhenEmpty set, an embedded socket shows only the icon;
                    // otherwise the unlocked widget stays visible behind it.
                    useUnlockedWidget = !this.hideUnlockedWhenEmpty;
                    useIcon = true;
                    break;
            }

            if(lockedWidget != null)
            {
                lockedWidget.gameObject.SetActive(useLockedWidget);
            }

            if(unlockedWidget != null)
            {
                unlockedWidget.gameObject.SetActive(useUnlockedWidget);
            }

            if(icon != null)
            {
                icon.gameObject.SetActive(useIcon);
                if(useIcon)
                {
                    int category, level;
                    // Category and level are decoded from the socket value itself, not from
                    // jewelDataId.
                    JewelCommonLogic.GetJewelIconValue(this.socketValue, out category, out level);
                    icon.Init(category, level);
                }
            }
        }
    }
}
