/*
 * One slot row in a siege list, either empty or holding a troop. Awake builds the general icon
 * inside the filled block and routes recall clicks to recallDelegation with the troop from the
 * last Init. Init and InitEmpty set Index, then IsEmpty, then SiegeState, and this order matters.
 * The IsEmpty setter resets IsMyTroop to false, and the SiegeState setter reads IsMyTroop to
 * decide how the recall button and the not-my-troop marker appear.
 */
using System;
using fortress.Models.AllianceWar;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;
using UnityEngine;
using fortress.Views.Common;
using SiegeTroopData = fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData;
using SiegeState = fortress.Models.AllianceWar.AlliWarDataClass.SiegeState;

namespace fortress.Views.AllianceWar
{
	public class ItemAllianceSiege : NGUIItem
	{
		public static readonly string ResPath =
			"Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/Siege/ItemAllianceSiege";

		public UILabel indexLab;
		public UILabel playerNameLab;
		public UILabel troopNumLab;
		public NGUITextureButton recallBtn;
		public Action<SiegeTroopData> recallDelegation;
		
		public GameObject generalIconPrefab;
		private GeneralIconWidget mGeneralIconCom;

		public GameObject emptyGo;
		public GameObject notEmptyGo;
		public GameObject notMyTroopGo;
		public GameObject marchingHintGo;
		//Temporary data
		private SiegeTroopData mTroopData;
		
		void OnRecallBtn()
		{
			// Does nothing when no handler is attached.
			if (recallDelegation != null)
				recallDelegation(mTroopData);
		}

		void Awake()
		{
			var generalIconGo = NGUITools.AddChild(notEmptyGo, generalIconPrefab);
			generalIconGo.transform.localPosition = new Vector3(-162, -14, 0);
			generalIconGo.transform.localScale = new Vector3(0.86f, 0.86f, 1);
			mGeneralIconCom = generalIconGo.GetComponent<GeneralIconWidget>();
			recallBtn.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(OnRecallBtn) };
		}

		private int mIndex;
		public int Index
		{
			get { return mIndex; }
			private set
			{
				mIndex = value;
				indexLab.text = mIndex.ToString();
			}
		}

		//Empty or not empty
		private bool mIsEmpty = true;
		public bool IsEmpty
		{
			get { return mIsEmpty; }
			set
			{
				mIsEmpty = value;
				// Any slot change clears ownership, so Init must set IsMyTroop after this to mark
				// the player's own troop.
				IsMyTroop = false;
				if (mIsEmpty)
				{
					NGUITools.SetActive(emptyGo, true);
					NGUITools.SetActive(notEmptyGo, false);
					// Two fixed colors set the index label apart for empty and filled slots.
					indexLab.color = new Color(0.47843137f, 0.40392157f, 0.34901962f, 1);
				}
				else
				{
					NGUITools.SetActive(emptyGo, false);
					NGUITools.SetActive(notEmptyGo, true);
					indexLab.color = new Color(0.90588236f, 0.6f, 0.34901962f, 1);
					
				}
			}
		}
		
		//My troop
		private bool mIsMyTroop;
		public bool IsMyTroop
		{
			get { return mIsMyTroop; }
			set
			{
				mIsMyTroop = value;
				if (value)
				{
					NGUITools.SetActive(recallBtn.gameObject, true);
					NGUITools.SetActive(notMyTroopGo, false);
				}
				else
				{
					NGUITools.SetActive(recallBtn.gameObject, false);
					NGUITools.SetActive(notMyTroopGo, true);
				}
			}
		}

		//Siege state
		private SiegeState mSiegeState = SiegeState.InValid;
		/// <summary>
		/// Applies the state on top of what IsMyTroop already set. During Sieging the owner's
		/// recall button is clickable, and after SiegingEnd it stays visible but disabled. While
		/// SiegeMarching, both the button and the marker are hidden and only the marching hint
		/// shows.
		/// </summary>
		public SiegeState SiegeState
		{
			get { return mSiegeState; }
			private set
			{
				mSiegeState = value;
				switch (mSiegeState)
				{	
					case SiegeState.Sieging:
						if (IsMyTroop)
						{
							NGUITools.SetActive(recallBtn.gameObject, true);
							recallBtn.isEnabled = true;
							NGUITools.SetActive(notMyTroopGo, false);
						}
						else
						{
							NGUITools.SetActive(recallBtn.gameObject, false);
							NGUITools.SetActive(notMyTroopGo, true);
						}
						NGUITools.SetActive(marchingHintGo, false);
						break;
					case SiegeState.SiegingEnd:
						if (IsMyTroop)
						{
							NGUITools.SetActive(recallBtn.gameObject, true);
							recallBtn.isEnabled = false;
							NGUITools.SetActive(notMyTroopGo, false);
						}
						else
						{
							NGUITools.SetActive(recallBtn.gameObject, false);
							NGUITools.SetActive(notMyTroopGo, true);
						}
						NGUITools.SetActive(marchingHintGo, false);
						break;
					case SiegeState.SiegeMarching:
						if (IsMyTroop)
						{
							NGUITools.SetActive(recallBtn.gameObject, false);
							NGUITools.SetActive(notMyTroopGo, false);
						}
						else
						{
							NGUITools.SetActive(recallBtn.gameObject, false);
							NGUITools.SetActive(notMyTroopGo, false);
						}
						NGUITools.SetActive(marchingHintGo, true);
						break;
						
					// Other states, including the initial InValid, show the owner's recall button
					// disabled. A non-owner row is left as the IsMyTroop setter left it.
					default:
						if (IsMyTroop)
						{
							NGUITools.SetActive(recallBtn.gameObject, true);
							recallBtn.isEnabled = false;
						}
						NGUITools.SetActive(marchingHintGo, false);
						break;
				}
				
			}
		}

		private string mPlayerName;
		public string PlayerName
		{
			get { return mPlayerName; }
			// Stores the name and writes it to the label in one assignment.
			set { playerNameLab.text = mPlayerName = value; }
		}
		
		public int PlayerId { get; private set; }
		
		//For big map town hint icon
		public int KnightId { get; private set; }

		private void InitGeneralIcon(SiegeTroopData troop)
		{
			GeneralIconViewObject viewObj = new GeneralIconViewObject();
			viewObj.generalId = troop.knightName;
			viewObj.cityId = troop.cityOrder;
			viewObj.race = troop.raceId;
			mGeneralIconCom.Init(viewObj);
			// Kept for OnRecallBtn, which passes it to recallDelegation.
			mTroopData = troop;
		}
		
		public void Init(int index, SiegeTroopData troop, SiegeState siegeState)
		{
			Index = index;
			IsEmpty = false;

			InitGeneralIcon(troop);
			PlayerName = troop.playerName;
			PlayerId = troop.playerId;
			KnightId = troop.knightId;
			troopNumLab.text = troop.troopAmount.ToString();
			// A troop counts as the player's own when its playerId equals the current player's
			// Tvuid.
			IsMyTroop = SELSARENPlayer.CurrentPlayer.Tvuid == PlayerId;
			SiegeState = siegeState;
		}

		public void InitEmpty(int index, SiegeState siegeState)
		{
			Index = index;
			IsEmpty = true;
			// Only the index and state are set here; the filled block stays hidden because IsEmpty
			// is true.
			SiegeState = siegeState;
		}
	}
}
