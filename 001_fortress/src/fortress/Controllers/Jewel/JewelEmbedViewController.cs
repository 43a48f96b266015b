/*
 * PlayMaker state actions and a MonoBehaviour controller drive the jewel-embedding screen. Each of
 * the three FsmStateAction classes runs once in OnEnter and then calls Finish so the state can
 * move on. Two of them inspect the selected widget or scroll item and fire one FSM event; the
 * combine action asks the jewel combine model to combine instead. JewelEmbedViewController
 * registers itself with the socket model from the provider in Awake, caches the gear view object,
 * and hands both to the view and the socket controller. Socket handlers forward embed, remove and
 * unlock requests to the model, model callbacks refresh the view, and the observer is removed in
 * OnDestroy.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using fortress.Models.Gear;
using fortress.Models.Jewel;
using fortress.Models.Jewel.GDS;
using fortress.Views.Common;
using fortress.Views.Jewel;
using fortress.Views.Jewel.Widgets;

namespace fortress.Controllers.Jewel {
    [ActionCategory( "SELSAREN/Jewel" )]
    [Tooltip( "Get the status of selected socket." )]
    public class JewelEmbedGetSocketStatus : FsmStateAction {
        /// <summary>
        /// Must hold a GameObject carrying an EmbedSocketWidget; a GameObject without one ends the
        /// action with no event sent.
        /// </summary>
        public FsmGameObject selectedItem;
        public FsmEvent canUnlock;
        public FsmEvent canEmbed;
        public FsmEvent canRemove;

        /// <summary>
        /// These free variants fire instead of canRemove and canUnlock when the computed expense is
        /// zero or less.
        /// </summary>
        public FsmEvent canRemoveFree;
        public FsmEvent canUnlockFree;

        #region implemented abstract members of FsmStateAction

        public override void OnEnter() {
            if ( selectedItem != null && selectedItem.Value != null ) {
                // An empty variable sends no event and falls through to Finish below.
                EmbedSocketWidget embedSocketItem = selectedItem.Value.GetComponent< EmbedSocketWidget >();
                if ( embedSocketItem != null ) {
                    switch ( embedSocketItem.socketState ) {
                    case JewelSocketWidget.SocketState.Embed:
                        // Removal cost is looked up by the jewel value stored in the socket, while
                        // the unlock cost below is looked up by the socket index. For example, an
                        // expense of 0 sends canRemoveFree and an expense of 30 sends canRemove.
                        if ( JewelCommonLogic.GetRemoveConsumerExpense( embedSocketItem.socketValue ) > 0 ) {
                            Fsm.Event( canRemove );
                        } else {
                            Fsm.Event( canRemoveFree );
                        }
                        break;
                    case JewelSocketWidget.SocketState.Empty:
                        Fsm.Event( canEmbed );
                        break;
                    case JewelSocketWidget.SocketState.Locked:
                        if ( JewelCommonLogic.GetUnlockConsumerExpense( embedSocketItem.socketIndex ) > 0 ) {
                            Fsm.Event( canUnlock );
                        } else {
                            Fsm.Event( canUnlockFree );
                        }
                        break;
                    // Any other socket state sends no event, and the action still finishes.
                    default:
                        break;
                    }
                }
            }

            // Finish runs on every path, so the state never stays in this action.
            Finish();
        }

        #endregion
    }

    [ActionCategory( "SELSAREN/Jewel" )]
    [Tooltip( "Check the jewel selected can be upgraded." )]
    public class JewelCanUpgradeAction : FsmStateAction {
        public FsmGameObject selectedItem;
        public FsmEvent isTrue;
        public FsmEvent isFalse;

        #region implemented abstract members of FsmStateAction

        public override void OnEnter() {
            // A null variable value and a GameObject without a JewelScrollViewItem are both
            // treated as not upgradeable and send isFalse.
            JewelScrollViewItem jewelItem = selectedItem.Value == null ? null : selectedItem.Value.GetComponent< JewelScrollViewItem >();
            if ( jewelItem == null || !JewelCommonLogic.CanJewelBeUpgraded( jewelItem.viewObject ) ) {
                Fsm.Event( isFalse );
            } else {
                Fsm.Event( isTrue );
            }

            Finish();
        }

        #endregion
    }

    [ ActionCategory( "SELSAREN/Jewel" ) ]
    public class JewelRequestCombineAction : FsmStateAction {
        public FsmObject scrollViewItem;
        public FsmInt combineCount;
        #region implemented abstract members of FsmStateAction

        public override void OnEnter() {
            // The owner or one of its ancestors must hold a JewelModelProviderBase, and
            // scrollViewItem must hold a JewelScrollViewItem. If either is missing, the lines
            // below throw a NullReferenceException.
            var jewelModelProviderBase = Owner.GetComponentInParent< JewelModelProviderBase >();
            IJewelCombineModel jewelCombineModel = jewelModelProviderBase.GetJewelCombineModel();
            var jewelItem = scrollViewItem.Value as JewelScrollViewItem;
            jewelCombineModel.OnJewelCombine( jewelItem.viewObject.jewelData, combineCount.Value );

            Finish();
        }

        #endregion
    }
		

    /// <summary>
    /// Acts as an observer of the socket model. The view, the provider and the socket controller
    /// come from serialized fields, and Awake tolerates any of them being unassigned.
    /// </summary>
    public class JewelEmbedViewController : MonoBehaviour, IJewelSocketModelObserver {
        [SerializeField]
        protected JewelEmbedView view;
        [SerializeField]
        protected JewelModelProviderBase modelProvider;
        protected IJewelSocketModel jewelSocketModel;
        protected IGearViewObjectModel gearModel;

        /// <summary>
        /// Cached once in Awake and read by the socket handlers for the gear id and its slot array;
        /// OnGearSocketInfoChanged replaces its jewelSlotsInfo.
        /// </summary>
        private GearViewObject gearViewObject;

        [SerializeField]
        protected EmbedSocketsController socketController;

        public readonly bool FalseValue = false;
        public readonly bool TrueValue = true;

        #region IGearModelObserver implementation

        public virtual GearViewObject GetGearViewObject() {
            return gearModel == null ? null : gearModel.GetGearViewObject();
        }

        public int playerRunesCount {
            get {
                return jewelSocketModel.GetPlayerRuneCount();
            }
        }

        public int playerDrillsCount {
            get {
                return jewelSocketModel.GetPlayerDrillCount();
            }
        }

        #endregion

        private void Awake() {
            // The controller registers before the gear view object is read, so model callbacks
            // reach it from the start. Without a provider, both models stay null and
            // GetGearViewObject returns null.
            if ( modelProvider != null ) {
                jewelSocketModel = modelProvider.GetJewelSocketModel();
                if ( jewelSocketModel != null ) {
                    jewelSocketModel.RegisterObserver( this );
                }

                gearModel = modelProvider.GetGearViewObjectModel();
            }

            gearViewObject = GetGearViewObject();
            if ( view != null ) {
                view.InitWithGearViewObject( gearViewObject );
            }
            if ( socketController != null ) {
                socketController.Init( jewelSocketModel, gearViewObject );
            }
        }

        /// <summary>
        /// Passes a freshly fetched gear view object to the view on each enable, but leaves the
        /// cached gearViewObject field as Awake set it.
        /// </summary>
        private void OnEnable() {
            if ( view != null ) {
                view.InitWithGearViewObject( GetGearViewObject() );
            }
        }

        /// <summary>
        /// Matches the registration in Awake so the model stops calling back into a destroyed
        /// controller.
        /// </summary>
        private void OnDestroy() {
            if ( jewelSocketModel != null ) {
                jewelSocketModel.RemoveObserver( this );
            }
        }

        #region IJewelSocketModelObserver implementation

        /// <summary>
        /// Each cancel callback only redraws the sockets; the socket id is not used.
        /// </summary>
        public void OnEmbedCanceled( int sockedId ) {
            view.RefreshJewelSockets();
        }

        public void OnRemoveCanceled( int sockedId ) {
            view.RefreshJewelSockets();
        }

        public void OnUnlockCanceled( int sockedId ) {
            view.RefreshJewelSockets();
        }

        public void OnGearSocketInfoChanged( int gearId, int[] socketInfo ) {
            // Updates only when the change belongs to the gear being shown. The new slot array is
            // stored before both view refreshes read it.
            if ( gearViewObject.id == gearId ) {
                gearViewObject.jewelSlotsInfo = socketInfo;
                view.RefreshBrief();
                view.RefreshJewelSockets();
            }
        }

        #endregion

        #region IJewelConsumerModelObserver Members

        public void OnConsumerCountUpdate( int itemId, int currentCount ) {
        }

        #endregion

        #region IJewelMithrilModelObserver Members

        public void OnMithrilCountUpdate( long currentCount ) {
        }

        #endregion

        #region Socket Event Handler

        public void OnEmbedJewel( int socketIndex, NGUIScrollViewItem item ) {
            JewelEmbedScrollViewItem jewelItem = item as JewelEmbedScrollViewItem;
            if ( jewelItem != null ) {
                // The button goes back to Normal before the embed request, which undoes the Cancel
                // status set in OnJewelSelect.
                jewelItem.SetButtonStatus( JewelEmbedScrollViewItem.ButtonStatus.Normal );
                Debug.Log( socketIndex + " On Embed " + jewelItem.viewObject.jewelData.id );
                if ( jewelItem.viewObject != null && gearViewObject != null ) {
                    jewelSocketModel.EmbedJewelInSocket( gearViewObject.id, socketIndex, jewelItem.viewObject.jewelData.id );
                }
            }
        }

        public void OnRemoveJewel( int socketIndex, bool useMithril ) {
            Debug.Log( socketIndex + " On Remove " + useMithril );
            if ( gearViewObject != null ) {
                //Get jewel id by socket index;
                int jewelId = gearViewObject.jewelSlotsInfo[socketIndex];
                // socketIndex must be within jewelSlotsInfo. The remove request is sent only when
                // the slot value resolves to jewel data; otherwise nothing happens.
                JewelData jewelData = JewelGDS.Instance().GetJewelData( jewelId );
                if ( jewelData != null ) {
                    jewelSocketModel.RemoveJewelFromSocket( gearViewObject.id, socketIndex, useMithril );
                }
            }
        }

        public void OnUnlockSocket( int socketIndex, bool useMithril ) {
            Debug.Log( socketIndex + " On Unlock " + useMithril );
            if ( gearViewObject != null ) {
                int socketValue = gearViewObject.jewelSlotsInfo[socketIndex];
                // GetHashCode on an enum value returns its underlying integer, so this compares
                // the stored slot value with the Locked state's value. Unlock is requested only
                // for slots in that state.
                if ( socketValue == Constant.JewelSocketState.Locked.GetHashCode() ) {
                    jewelSocketModel.UnlockJewelSocket( gearViewObject.id, socketIndex, useMithril );
                }
            }
        }

        #endregion

        #region Scroll View Item Event Handler

        public void OnJewelSelect( NGUIScrollViewItem item ) {
            JewelEmbedScrollViewItem jewelItem = item as JewelEmbedScrollViewItem;
            if ( jewelItem != null ) {
                // Selecting a jewel switches its button to Cancel; OnJewelWillCancel and
                // OnEmbedJewel switch it back to Normal.
                jewelItem.SetButtonStatus( JewelEmbedScrollViewItem.ButtonStatus.Cancel );
            }
        }

        public void OnJewelWillCancel( NGUIScrollViewItem item ) {
            JewelEmbedScrollViewItem jewelItem = item as JewelEmbedScrollViewItem;
            if ( jewelItem != null ) {
                jewelItem.SetButtonStatus( JewelEmbedScrollViewItem.ButtonStatus.Normal );
            }
        }

        #endregion
    }
}
