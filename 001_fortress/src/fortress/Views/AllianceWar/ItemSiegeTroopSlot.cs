/*
 * Displays one numbered slot of a siege troop list, either empty or holding a troop with its
 * general icon, owner name and troop count. Init and InitEmpty set properties in a fixed order
 * because each setter rewrites the same visibility flags. IsEmpty resets ownership, IsMyTroop
 * switches between the recall button and the not-my-troop marker, and SiegeState, set last,
 * refines that choice by siege phase. The recall button hands the stored SiegeTroopData to
 * whatever recallDelegation the owner has assigned.
 */
using System;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using static fortress.Models.AllianceWar.AlliWarDataClass;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;
using UnityEngine;

namespace fortress.Views.AllianceWar
{
    public class ItemSiegeTroopSlot : NGUIItem
    {
        public static readonly String ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/Siege/ItemSiegeTroopSlot";
        public UILabel indexLab;
        public UILabel playerNameLab;
        public UILabel troopNumLab;
        public NGUITextureButton recallBtn;
        public Action<SiegeTroopData> recallDelegation;
        public GameObject generalIconPrefab;
        private GeneralIconWidget mGeneralIconCom;
        public GameObject emptyGo;
        public GameObject notEmptyGo;
        public GameObject NotMyTroopGo;
        public GameObject marchingHintGo;

        private SiegeTroopData mTroopData;
        private int mIndex;
        private Boolean mIsMytroop;
        private String mPlayerName;


        /// <summary>
        /// Starts true, so a slot reports empty before InitEmpty or Init has run.
        /// </summary>
        private Boolean mIsEmpty = true;




        private SiegeState mSiegeState = SiegeState.InValid;

        void OnRecallBtn()
        {
            // Nothing happens when no handler is assigned.
            if (recallDelegation != null)
            {
                recallDelegation(mTroopData);
            }
        }
        void Awake()
        {
            // The icon prefab is cloned under notEmptyGo at a fixed offset and 0.86 scale, so it
            // is shown and hidden together with the non-empty content.
            GameObject iconParent = NGUITools.AddChild(notEmptyGo,generalIconPrefab);
            iconParent.transform.localPosition=new Vector3(-372,6,0);
            iconParent.transform.localScale=new Vector3(0.86f,0.86f,1);
            mGeneralIconCom = iconParent.GetComponent<GeneralIconWidget>();
            // Replaces any onClick handlers set in the prefab with the single recall handler.
            recallBtn.onClick=new System.Collections.Generic.List<EventDelegate>(){new EventDelegate(OnRecallBtn)};
        }

        public int Index
        {
            get { return mIndex; }
            private set
            {
                mIndex = value;
                indexLab.text = mIndex.ToString();
            }
        }

        public Boolean IsEmpty
        {
            get { return mIsEmpty; }
            set
            {
                mIsEmpty = value;
                // Ownership is cleared on every change, so a slot reused for another player's
                // troop does not keep an earlier recall button; Init sets the real value
                // afterwards.
                IsMyTroop = false;
                if (mIsEmpty)
                {
                    NGUITools.SetActive(emptyGo, true);
                    NGUITools.SetActive(notEmptyGo, false);
                    // Empty slots draw the index at about half alpha; the filled branch uses the
                    // same color at full alpha.
                    indexLab.color = new Color(0.827451f, 0.8039216f, 0.7294118f, 0.5019608f);
                }
                else
                {
                    NGUITools.SetActive(emptyGo, false);
                    NGUITools.SetActive(notEmptyGo, true);
                    indexLab.color = new Color(0.827451f, 0.8039216f, 0.7294118f, 1f);
                }
            }
        }

        public SiegeState SiegeState
        {
            set
            {
                mSiegeState = value;
                // Reads IsMyTroop, so ownership must already be set when this runs. States with no
                // case here, such as InValid, leave the visibility chosen by IsMyTroop untouched.
                // marchingHintGo is turned off only by the Sieging and SiegingEnd cases.
                switch (mSiegeState)
                {
                    case SiegeState.Sieging:
                        if (IsMyTroop)
                        {
                            NGUITools.SetActive(recallBtn.gameObject, true);
                            NGUITools.SetActive(NotMyTroopGo, false);
                            // While sieging the owner can recall; in SiegingEnd below, the same
                            // button stays visible but is disabled.
                            recallBtn.isEnabled =true;
                        }
                        else
                        {
                            NGUITools.SetActive(recallBtn.gameObject, false);
                            NGUITools.SetActive(NotMyTroopGo, true);
                        }
                        NGUITools.SetActive(marchingHintGo, false);
                        break;
                    case SiegeState.SiegingEnd:
                        if (IsMyTroop)
                        {
                            NGUITools.SetActive(recallBtn.gameObject, true);
                            NGUITools.SetActive(NotMyTroopGo, false);
                            recallBtn.isEnabled =false;
                        }
                        else
                        {
                            NGUITools.SetActive(recallBtn.gameObject, false);
                            NGUITools.SetActive(NotMyTroopGo, true);
                        }
                        NGUITools.SetActive(marchingHintGo, false);
                        break;
                    case SiegeState.SiegeMarching:
                        // While marching, neither the button nor the marker is shown, whoever owns
                        // the troop.
                        NGUITools.SetActive(recallBtn.gameObject, false);
                        NGUITools.SetActive(NotMyTroopGo, false);
                        NGUITools.SetActive(marchingHintGo, true);
                        break;
                }
            }
        }

        public Boolean IsMyTroop
        {
            get { return mIsMytroop; }
            private set
            {
                mIsMytroop = value;
                if (value)
                {
                    NGUITools.SetActive(recallBtn.gameObject, true);
                    NGUITools.SetActive(NotMyTroopGo, false);
                }
                else
                {
                    NGUITools.SetActive(recallBtn.gameObject, false);
                    NGUITools.SetActive(NotMyTroopGo, true);
                }
            }
        }

        public String PlayerName
        {
            get { return mPlayerName; }
            set { playerNameLab.text = mPlayerName = value; }
        }

        public int PlayerId { get; private set; }

        public int KnightId { get; private set; }

        private void InitGeneralIcon(SiegeTroopData troop)
        {
            GeneralIconViewObject gcv = new GeneralIconViewObject();
            
            // generalId is filled from knightName, not from knightId.
            gcv.generalId = troop.knightName;
            gcv.cityId = troop.cityOrder;
            gcv.race = troop.raceId;
            mGeneralIconCom.Init(gcv);
        }

        public void Init(int index, SiegeTroopData troop, SiegeState siegeState)
        {
            Index = index;
            IsEmpty = false;
            InitGeneralIcon(troop);
            mTroopData = troop;
            PlayerName = troop.playerName;
            PlayerId = troop.playerId;
            KnightId = troop.knightId;
            troopNumLab.text = troop.troopAmount.ToString();
            // Compared with the current player's Tvuid, so the recall button appears only on that
            // player's own troops.
            IsMyTroop = SELSARENPlayer.CurrentPlayer.Tvuid == PlayerId;
            // Set last because the setter depends on IsMyTroop from the line above.
            SiegeState = siegeState;
        }

        public void InitEmpty(int index, SiegeState siegeState)
        {
            Index = index;
            // IsEmpty forces IsMyTroop to false, so a later Sieging or SiegingEnd state shows
            // NotMyTroopGo rather than the button.
            IsEmpty = true;
            SiegeState = siegeState;
        }
    }
}
