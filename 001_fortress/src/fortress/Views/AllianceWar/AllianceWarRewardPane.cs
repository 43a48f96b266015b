/*
 * Shows the alliance war reward and lets the player claim it. The first Show hides both content
 * blocks and requests reward data. The reply comes back through OnReqWarRewardData, which fills
 * the labels and the alliance bonus grid in InitReward. It then starts ResetLayout to refit the
 * background, table, collider and scroll view. The AwardState setter picks which block is visible,
 * and the claim reply sets it again.
 */
#region library
using System.Collections;
using System.Collections.Generic;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using fortress.Views.Common;
using JsonFx.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using RewardData = fortress.Models.AllianceWar.AlliWarDataClass.RewardData;
using ItemRewardData = fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData;
#endregion

namespace fortress.Views.AllianceWar
{
	public class AllianceWarRewardPane : AllianceWarPaneBase
	{
		/// <summary>
		/// Holds the last notClaimed RewardData as JSON so it can be shown again once a reply says
		/// haveClaimed.
		/// </summary>
		private const string AWARD_SAVE_KEY = "AlliRewardSave";

		public static readonly string ResPath =
			"Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/Reward/AllianceWarRewardPane";
		
		public NGUIScrollViewExt scrollview;
		
		public UITable uiTable;
		
		//For default layout
		public BoxCollider collider;
		/// <summary>
		/// Makes only the first Show send the reward request.
		/// </summary>
		private bool isRewardInit;

		//For reward 
		public UILabel privateHonorLab;
		public UILabel convertedAPLab;
		public UISprite allianceBonusBg;
		public Transform allianceBonusGridTf;
		public UIGrid allianceBonusGrid;
		public UISprite additionalBonusBg;
		public Transform additionalBonusGridTf;
		public UIGrid additionalBonusGrid;
		public GameObject awardDetailGo;
		public GameObject noAwardHintGo;
		public UILabel noAwardHintLab;
		public UIButton claimBtn;
		public UILabel haveClaimHintLab;
		
		RewardData.AwardState mAwardState;
		/// <summary>
		/// Setting the state also switches the view. Calculating and noAward show the hint block
		/// with a localized message. NotClaimed and haveClaimed show the details and toggle between
		/// the claim button and the claimed label.
		/// </summary>
		public RewardData.AwardState AwardState
		{
			get { return mAwardState; }
			private set
			{
				mAwardState = value;
				switch (mAwardState)
				{
				case RewardData.AwardState.calculating:
					NGUITools.SetActive(noAwardHintGo, true);
					NGUITools.SetActive(awardDetailGo, false);
					noAwardHintLab.text = NGUIMediator.GetLocalizedString("Allw.NotRecieved");
					break;
				case RewardData.AwardState.noAward:
					NGUITools.SetActive(noAwardHintGo, true);
					NGUITools.SetActive(awardDetailGo, false);
					noAwardHintLab.text = NGUIMediator.GetLocalizedString("Allw.NoReward");
					break;
				case RewardData.AwardState.notClaimed:
					NGUITools.SetActive(noAwardHintGo, false);
					NGUITools.SetActive(awardDetailGo, true);
					NGUITools.SetActive(claimBtn.gameObject, true);
					haveClaimHintLab.enabled = false;
					break;
				case RewardData.AwardState.haveClaimed:
					NGUITools.SetActive(noAwardHintGo, false);
					NGUITools.SetActive(awardDetailGo, true);
					NGUITools.SetActive(claimBtn.gameObject, false);
					haveClaimHintLab.enabled = true;
					break;
				}
			}
		}

		public override bool RegisterUIHandler()
		{
			if (!base.RegisterUIHandler()) return false;
			AllianceWarController.Instance.UIEvtManager.onReqWarRewardData += OnReqWarRewardData;
			AllianceWarController.Instance.UIEvtManager.onReqClaimReward += OnReqClaimAward;
			return true;
		}

		public override bool UnRegisterUIHandler()
		{
			if (!base.UnRegisterUIHandler()) return false;
			AllianceWarController.Instance.UIEvtManager.onReqWarRewardData -= OnReqWarRewardData;
			AllianceWarController.Instance.UIEvtManager.onReqClaimReward -= OnReqClaimAward;
			return true;
		}

		void ReqWarRewardData()
		{
			AllianceWarController.Instance.ReqAllianceWarRewardData();
		}

		/// <summary>
		/// Calls the base Show rather than this class's Show, so this class's registration and
		/// first-request logic does not run again.
		/// </summary>
		void OnReqWarRewardData(RewardData data)
		{
			base.Show();
			InitReward(data);
		}
		
		void ReqClaimAward()
		{
			AllianceWarController.Instance.ReqClaimReward();
		}
		
		void OnReqClaimAward(bool isOk)
		{
			if (isOk)
			{
				AwardState = RewardData.AwardState.haveClaimed;
			}
			else
			{
				// A failed claim restores notClaimed, so the claim button shows again.
				AwardState = RewardData.AwardState.notClaimed;
			}
		}

		public override void Init()
		{
			base.Init();
			claimBtn.onClick = new List<EventDelegate>() { new EventDelegate(ReqClaimAward) };
		}
		
		/// <summary>
		/// If deserialization gives null, data becomes a new RewardData and false is returned, so
		/// the out value is never null.
		/// </summary>
		bool GetRewardDataFromLocal(out RewardData data)
		{
			string jsonData = PlayerPrefs.GetString(AWARD_SAVE_KEY);
			data = JsonReader.Deserialize<RewardData>(jsonData);
			if (data != null) return true;
			
			data = new RewardData(); 
			return false;
		}

		void SaveRewardDataToLocal(RewardData data)
		{
			string jsonData = JsonWriter.Serialize(data);
			PlayerPrefs.SetString(AWARD_SAVE_KEY, jsonData);
		}
		
		void InitReward(RewardData data)
		{
			// Applied before the early return so the calculating hint still shows.
			AwardState = data.awardState;
			if (data.awardState == RewardData.AwardState.calculating) return;
			// For haveClaimed, the reply's data is replaced by the cached copy, or by a new
			// RewardData when nothing is cached.
			if (data.awardState == RewardData.AwardState.haveClaimed)
			{
				if (!GetRewardDataFromLocal(out data))
				{
				}
			}
			else if (data.awardState == RewardData.AwardState.notClaimed)
			{
				SaveRewardDataToLocal(data);
			}
			
			privateHonorLab.text = data.totalHonor.ToString();
			convertedAPLab.text = data.convertedAP.ToString();
			InitAllianceBonus(data.allianceBonus);
			// Layout runs in a coroutine because the grid's bounds are measured only after a short
			// delay.
			CoHelper.Instance.StartCo(ResetLayout());
		}

		void InitAllianceBonus(ItemRewardData[] data)
		{
			//clear
			var childCount = allianceBonusGridTf.childCount;
			for (int i = childCount - 1; i >= 0; i--)
			{
				var child = allianceBonusGridTf.GetChild(i);
				// Detaching removes the child from the grid at once. Destroy takes effect later in
				// the frame, so without this Reposition would still place the child.
				child.parent = null;
				Destroy(child.gameObject);
			}

			for (int i = 0; i < data.Length; i++)
			{
				var itemIcon = NGUIItem.CreateNGUIItem(allianceBonusGridTf, ItemAlliRewardLong.ResPath) as ItemAlliRewardLong;
				NGUITools.SetActive(itemIcon.gameObject, true);
				itemIcon.Init(data[i]);
			}
			allianceBonusGrid.Reposition();
		}
		
		void InitAdditionalBonus(ItemRewardData[] data)
		{
			//clear
			var childCount = additionalBonusGridTf.childCount;
			for (int i = 1; i < childCount; i++)
			{
				var child = additionalBonusGridTf.GetChild(i);
				child.parent = null;
				Destroy(child.gameObject);
			}

			for (int i = 0; i < data.Length; i++)
			{
				var itemIcon = NGUIItem.CreateNGUIItem(additionalBonusGridTf, ItemAlliRewardLong.ResPath) as ItemAlliRewardLong;
				NGUITools.SetActive(itemIcon.gameObject, true);
				itemIcon.Init(data[i]);
			}
			additionalBonusGrid.Reposition();
		}
		
		/// <summary>
		/// Order matters here. The bonus background gets its height first so the outer table
		/// repositions around it. The collider and scroll view are then fitted to the result.
		/// </summary>
		IEnumerator ResetLayout()
		{
			yield return CoHelper.Instance.StartCo(ResizeAllianceBonusBg());
			// Stops if the pane was destroyed during the wait.
			if (transform == null) yield break;
			ResetContentTable();
			ResizeCollider();
			scrollview.ResetPosition();
		}
		
		IEnumerator ResizeAllianceBonusBg()
		{
			yield return new WaitForSeconds(0.1f);
			if (allianceBonusGridTf == null) yield break;
			var bound = NGUIMath.CalculateRelativeWidgetBounds(allianceBonusGridTf);
			if (allianceBonusGridTf.childCount > 0)
			{
				allianceBonusBg.enabled = true;
				// Rounded-up content height plus a 12-unit margin. For example, bounds of 250.3
				// give 251 + 12 = 263.
				allianceBonusBg.height = Mathf.CeilToInt(bound.size.y) + 12;
			}
			else
			{
				allianceBonusBg.enabled = false;
			}
		}
		
		IEnumerator ResizeAdditionBonusBg()
		{
			yield return new WaitForSeconds(0.1f);
			if (additionalBonusGridTf == null) yield break;
			
			var bound = NGUIMath.CalculateRelativeWidgetBounds(additionalBonusGridTf);
			if (additionalBonusGridTf.childCount > 0)
			{
				additionalBonusBg.enabled = true;
				additionalBonusBg.height = Mathf.CeilToInt(bound.size.y) + 18;
			}
			else
			{
				additionalBonusBg.enabled = false;
			}
		}


		void ResetContentTable()
		{
			uiTable.Reposition();
		}

		void ResizeCollider()
		{
			var size = NGUIMath.CalculateRelativeWidgetBounds(transform).size.y;
			var cent = collider.center;
			// Moves the center down by half the growth so the top edge stays put. Center 0 and
			// height 400 with content 600 give center -100 and height 600, with the top edge at
			// 200 both times.
			cent.y -= (size - collider.size.y) / 2;
			collider.center = cent;
			collider.size = new Vector3(622, size, 1);
		}

		void InitDefaultLayout()
		{
			NGUITools.SetActive(awardDetailGo, false);
			NGUITools.SetActive(noAwardHintGo, false);
		}
		
		public override void Show()
		{
			RegisterUIHandler();

			if (!isRewardInit)
			{
				InitDefaultLayout();
				ReqWarRewardData();
				isRewardInit = true;
			}
			base.Show();
			
		}

	}
}
