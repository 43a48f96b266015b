/*
 * A socket widget for the embed screen that adds a socket index, a jewel effect and an attribute
 * display to JewelSocketWidget. A value change fires an FSM event named after the socket state.
 * RefreshView sets the localized label and the attribute line from the effect. For embedded
 * sockets it also sets the jewel icon.
 */
using System;
using UnityEngine;
using fortress.Models.Gear;
using fortress.Models.Jewel;
using fortress.Views.Common;
using fortress.Views.Gear.Views;
using fortress.Views.Jewel;

namespace fortress.Views.Jewel.Widgets {
    public class EmbedSocketWidget : JewelSocketWidget {

        #region Var define

        [SerializeField]
        private GearAttributeWidget attributeWidget;
        [SerializeField]
        private PlayMakerFSM fsm;

        #endregion

        #region Property

        public int socketIndex { get; set; }

        public JewelEffect effect { get; set; }

        #endregion

        #region Family method

        protected override void OnValueChanged() {
            if (fsm != null) {
                // The event name is "OnSet" followed by the state name; for example, state Embed
                // fires "OnSetEmbed", so the FSM needs an event with that name.
                fsm.SendEvent("OnSet" + socketState.ToString());
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// A selected locked socket shows the Cancel key. Every other case shows the key for the
        /// state derived from socketValue.
        /// </summary>
        public void SetSelectedStatus(bool selected) {
            if (selected && socketState == SocketState.Locked) {
                NGUILocalize.TrySetLocalizeMapKey(this, "Cancel");
            } else {
                NGUILocalize.TrySetLocalizeMapKey(this, GetStateFromValue(socketValue).ToString());
            }
        }

        #endregion

        #region Private method

        protected override void RefreshView() {
            NGUILocalize.TrySetLocalizeMapKey(this, socketState.ToString());

            if (attributeWidget != null && effect != null) {
                // The cast relies on effectType values lining up with GearAttributeType.
                attributeWidget.attributeType = (GearViewObject.GearAttributeType)effect.effectType;
                attributeWidget.attributeValue = Convert.ToString(effect.value);
            }

            if (icon != null && JewelCommonLogic.IsJewelSocketEmbeded(socketValue)) {
                int cateId, itemId;
                // Splits socketValue into the category id and item id the icon needs.
                JewelCommonLogic.GetJewelIconValue(socketValue, out cateId, out itemId);
                icon.Init(cateId, itemId);
            }
        }

        #endregion
    }
}
