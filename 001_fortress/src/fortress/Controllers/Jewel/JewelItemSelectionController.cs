using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using fortress.Models.Jewel.GDS;
using fortress.Models.Jewel;
using fortress.Views.Common;
using fortress.Views.Jewel.Subviews;
using fortress.Views.Jewel.Widgets;
using fortress.Views.Jewel.WidgetControllers;
using fortress.Views.Jewel.Models;
using fortress.Views.Jewel;

namespace fortress.Controllers.Jewel {
    /// <summary>
    /// Keeps the jewel scroll list in step with the container model, one item per jewel id in
    /// itemMap, and notifies the FSM of changes.
    /// </summary>
    public class JewelItemSelectionController : MonoBehaviour, IJewelContainerModelObserver {

        [SerializeField]
        protected NGUIScrollView scrollView;
        [SerializeField]
        protected JewelModelProviderBase modelProvider;
        [SerializeField]
        protected PlayMakerFSM fsm;

        protected IJewelContainerModel model;

        private IDictionary<int, ItemSelectScrollViewItem> itemMap = new Dictionary<int, ItemSelectScrollViewItem>();

        #region IJewelContainerModelObserver implementation

        public void OnAddJewelUserData (JewelUserData newData)
        {
            JewelData jewelData = newData.data;
            if (jewelData != null) {

                fortress.Views.Jewel.Models.JewelViewObject jewelViewObject = new JewelViewObject();
                jewelViewObject.jewelData = jewelData;
                jewelViewObject.count = newData.count;

                GameObject selectableItem = scrollView.AddItem(jewelViewObject);
                ItemSelectScrollViewItem item = selectableItem.GetComponent<ItemSelectScrollViewItem>();
                if (item != null) {
                    // Keyed by jewel id, so a second add for the same id replaces the mapping
                    // while the older scroll item stays in the list.
                    itemMap[jewelData.id] = item;
                }

                PlayMakerFSM fsm = selectableItem.GetComponent<PlayMakerFSM>();
                if (fsm != null) {
                    FsmGameObject receiver = fsm.FsmVariables.FindFsmGameObject("EventReceiver");
                    if (receiver != null) {
                        receiver.Value = gameObject;
                    }
                    // Added new element. if it's max level, Playmaker should enter max level state
                    if (JewelCommonLogic.IsJewelMaxLevel(jewelData)) {
                        // Max-level jewels cannot be combined further, so their item FSM switches
                        // to that state right away.
                        fsm.SendEvent("OnMaxLevel");
                    }
                }
            }
        }

        public void OnUpdateJewelUserData(JewelUserData newUserData) {
            ItemSelectScrollViewItem item = null;
            itemMap.TryGetValue(newUserData.data.id, out item);
            
            if (item == null) {
                // An update for an id that is not yet shown is treated as an add.
                OnAddJewelUserData(newUserData);
            } else {
                // notify the itemdata and view that count has been updated
                JewelViewObject viewObject = item.itemData as JewelViewObject;
                if (viewObject != null) {
                    viewObject.count = newUserData.count;
                    scrollView.UpdateItem(viewObject, item);
                }

                // Push event to notify item has been updated. in this event 
                // state, playmaker should automatically update selected item
                // if currently selected item(s) is/are updated.
                fsm.SendEvent("OnItemUpdatedByModel");
            }
        }

        public void OnDestoryJewelUserData(int jewelId) {
            ItemSelectScrollViewItem itemWidget = null;
            itemMap.TryGetValue(jewelId, out itemWidget);
            if (itemWidget != null) {
                // Push event to notify item has been removed. in this event 
                // state, playmaker should automatically remove selected item
                // if currently selected item(s) is/are updated.
                fsm.SendEvent("OnItemRemovedByModel");
                // The entry stays in itemMap, so a later update for this id finds the removed
                // widget instead of adding a new one.
                scrollView.RemoveItem(itemWidget);
            }
        }

        #endregion

        #region As a MonoBehaviour

        private void Start () {
            // Overrides any fsm set in the inspector with the FSM on this object.
            fsm = GetComponent<PlayMakerFSM>();
            if (modelProvider != null) {
                model = modelProvider.GetJewelContainerModel();
                if (model != null) {
                    model.RegisterObserver(this);
                    // after registered as observer, add all existing elements
                    foreach (JewelUserData item in model.GetJewelUserDataList()) {
                        OnAddJewelUserData(item);
                    }
                }
                // once filled data for all items, let the view reposition all the elements
                scrollView.Reposition();
            }
        }

        private void OnDestroy() {
            itemMap.Clear();
            if (model != null) {
                model.RemoveObserver(this);
            }
        }

        #endregion
    }
}
