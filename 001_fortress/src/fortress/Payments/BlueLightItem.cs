/*
 * Scroll-view row that sums up the player's recharge reward progress, read by SetData from the
 * blueLight block of the game seed. SetData also stores the level and chest id. OpenDetail fetches
 * every level setting through the payment offer object. It turns them into a ChestInfo dictionary
 * keyed by level and opens the BlueLightDetail pane at the stored level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using fortress.Views.Common;
using Models.Payments;
using UnityEngine;
using fortress.Models.OfferTool;

namespace fortress.Payments
{
	public class BlueLightItem : NGUIScrollViewItem
	{
		
		[SerializeField] 
		private UISlider slider;
		[SerializeField]
		private UILabel chestTxt;
		[SerializeField]
		private UILabel lv;
		[SerializeField]
		private UILabel jinduTxt;
		private int chestId;
		private int lvNum;
		private Int64 maxProgress;
		private Int64 currentProgress;
		private IPaymentOffer paymentOffer;
		/// <summary>
		/// Created on first use by reflection, as in BeginnerOfferCs; it stays null if the type is
		/// not found.
		/// </summary>
		private IPaymentOffer PaymentOfferObject {			
			get { 
				if (paymentOffer == null) {
					Type type = Global.GetType ("Assembly-UnityScript.PaymentOfferJsImpl");
					if (type != null) {
						object obj = Activator.CreateInstance (type);
						
						if (obj != null) {
							this.paymentOffer = (IPaymentOffer)obj;
						}
					}
				}
				
				return paymentOffer; 
			}
		}
		#region implemented abstract members of NGUIScrollViewItem
		
		protected override void OnDataChanged ()
		{
		}
		
		public override int CompareTo (NGUIScrollViewItem other)
		{
			return 0;
		}

		#endregion

		/// <summary>
		/// Does nothing if the game seed or its blueLight entry is missing. The shown level is the
		/// stored level plus one, capped at 11: stored 3 shows Lv4, and stored 11 shows Lv11.
		/// </summary>
		public void SetData(){
			var result = GUICommon.Instance.GetGameSeed  ();
			if (result != null) {
				var blueLight = result ["blueLight"];
				if (blueLight != null) {
					BlueLightVo vo = new BlueLightVo ();
					vo.currentValue = Global.INT32 (blueLight ["cur"]);
					vo.maxValue = Global.INT32 (blueLight ["max"]);
					vo.level = Global.INT32 (blueLight ["level"]);
					lvNum = vo.level;
					int lv = vo.level + 1;
					if(lvNum == 11) {
						lv = 11;
					}
					// For example, max 1000 and cur 250 show 750 still to go, and the slider gets
					// 250 / 1000 = 0.25.
					long value = vo.maxValue - vo.currentValue;
					jinduTxt.text =  Data.getArString ("paymentLabel.gems2go",new KArray(value.ToString())) + " - " + NGUIMediator.GetLocalizedString ("paymentLabel.gems2go_apd3");
					float current = Global.FLOAT (vo.currentValue + String.Empty); 
					float max = Global.FLOAT (vo.maxValue + String.Empty); 
					slider.sliderValue = current/max;
					String maxValueText = "[e1ed51][i]" + vo.maxValue + "[/i][-]";
					chestTxt.text = String.Format(NGUIMediator.GetLocalizedString ("RechargeReward.Text"),maxValueText);
					this.lv.text = NGUIMediator.GetLocalizedString ("Common.Lv") + lv;
					maxProgress = vo.maxValue;
					currentProgress = vo.currentValue;
					chestId = Global.INT32 (blueLight ["chestId"]);
				}
			}
		}

		/// <summary>
		/// The callback gets the server result, and the detail pane opens only when ok is true.
		/// </summary>
		public void OpenDetail(){
			PaymentOfferObject.ShowBlueLightDetail (delegate(HashObject result) {
				bool ok = Global.ToBool(result ["ok"].Value);
				if(ok){
					var dic = InitAllBlueLightDatas(result["blueLightSetting"].Table);
					List<object>datas = new List<object>();
					// The order matters: BlueLightDetail.OnInitWithData reads index 0 as the level
					// and index 1 as the dictionary.
					datas.Add(lvNum);
					datas.Add(dic);
					MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.BlueLightDetail, datas);
				}
			});
		}

		/// <summary>
		/// Reads the entries keyed Global.ap plus an index from 0 to Count - 1, and keys the result
		/// by each entry's lv. A repeated lv makes Dictionary.Add throw.
		/// </summary>
		private Dictionary <int,ChestInfo> InitAllBlueLightDatas(Hashtable bls){
			Dictionary <int,ChestInfo> dic = new Dictionary<int, ChestInfo>();
			for (int i=0;i<bls.Count;i++) {
				HashObject o = bls[Global.ap + i] as HashObject;
				ChestInfo vo = new ChestInfo();
				int lv = Global.INT32(o["lv"]);
				vo.maxProgress = Global.INT64(o["max"]);
				vo.id = Global.INT32(o["chestId"]);
				vo.isClaimed = Global.ToBool(o["claimed"]);
				vo.currentProgress = Global.INT64(o["cur"]);
				vo.lv = lv;
				dic.Add(vo.lv , vo);
			}
			return dic;
		}

		private Dictionary <int,ChestInfo> FindChestDetail(){
			HashObject inf = Datas.instance ().chestlist () ["i" + chestId];
			ChestInfo chest;
			Dictionary <int,ChestInfo> results = new  Dictionary <int,ChestInfo>();
			if (inf != null) {
				List<string> keys = Global.GetHashObjectKeys (inf) as List<string>;
				foreach (string key in keys) {
					chest = new ChestInfo ();
					char[] splitDot = "i".ToCharArray ();
					int itemid = key.IndexOf ('i') == 0 ? Global.INT32 (key.Split (splitDot [0]) [1]) : Global.INT32 (key);
					if (results.ContainsKey (itemid)) {
						results [itemid].num++;
					} else {
						chest.id = itemid;
						chest.num = Global.INT32 (inf [key]);
						results.Add (chest.id, chest);
					}
				}
			}
			return results;
		}
	}
}
