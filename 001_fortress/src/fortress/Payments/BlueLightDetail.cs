/*
 * Menu pane that pages through recharge reward levels. It receives the starting level and a
 * dictionary of ChestInfo keyed by level. For the selected level it shows the chest name, progress
 * bar, remaining amount and claimed state. It then fills the scroll list with that chest's
 * contents from the chest table. The four page methods change currentLv and currentPage together
 * and redraw through InitBlueLightData.
 */
using System;
using System.Collections.Generic;
using fortress.Models.OfferTool;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Payments
{
	public class BlueLightDetail : NGUIMenuPane
	{
		private const int MINLEVEL = 1;
		private const int MAXLEVEL = 11;

		[SerializeField] 
		private NGUIScrollView list;
		[SerializeField] 
		private UILabel page;
		[SerializeField] 
		private UILabel chestName;
		[SerializeField] 
		private UILabel lv;
		[SerializeField] 
		private UITexture check;
		[SerializeField] 
		private UILabel desc;
		[SerializeField] 
		private UILabel desc2;
		[SerializeField] 
		private UITexture firstPage;
		[SerializeField] 
		private UITexture previousPage;
		[SerializeField] 
		private UITexture backPage;
		[SerializeField] 
		private UITexture lastPage;
		[SerializeField] 
		private UISlider slider;
		[SerializeField] 
		private UILabel jinduTxt;
		/// <summary>
		/// currentLv is the dictionary key that gets looked up; currentPage is the number shown out
		/// of 11. A page of -1 means not yet set, so the first draw takes the page from the level
		/// data.
		/// </summary>
		private int currentLv;
		private int currentPage = -1;

		private Dictionary <int,ChestInfo> allDatas;

		#region implemented abstract members of NGUIMenuPane


		/// <summary>
		/// param must be a List&lt;object&gt; with the int level at index 0 and the
		/// Dictionary&lt;int, ChestInfo&gt; at index 1, as built by BlueLightItem.OpenDetail.
		/// </summary>
		protected override void OnInitWithData (object param)
		{
			List<object> datas = param as List<object>;
			currentLv = (int)datas [0];
			allDatas = datas[1] as Dictionary<int, ChestInfo>;
			InitBlueLightData();
		}


		private void InitBlueLightData(){
			if(allDatas.Count > 0){ 
				var currentData = allDatas[currentLv];
				chestName.text = NGUIMediator.GetLocalizedString ("itemName.i" + currentData.id);
				NGUITools.SetActive (check.gameObject, currentData.isClaimed);
				int lvNow = currentData.lv;
				// The shown level is one above the stored level, except at MAXLEVEL: stored 4
				// shows Lv5, and stored 11 shows Lv11.
				if(currentData.lv != MAXLEVEL) lvNow = currentData.lv+1;
				if(currentPage == -1) currentPage = lvNow;
				lv.text = NGUIMediator.GetLocalizedString ("Common.Lv")+lvNow;
				// Progress still missing. For example, max 500 and current 120 leave 380.
				long value = currentData.maxProgress -currentData.currentProgress;
				desc.text = String.Format(NGUIMediator.GetLocalizedString ("RechargeReward.Text"),currentData.maxProgress);
				jinduTxt.text = String.Format(NGUIMediator.GetLocalizedString("paymentLabel.gems2go"),value) + " - " + NGUIMediator.GetLocalizedString ("paymentLabel.gems2go_apd3");
				NGUITools.SetActive (desc2.gameObject, currentData.isClaimed);
				page.text = currentPage + "/11";
				// Values reach the slider as a 0 to 1 fraction; for example, 120 / 500 gives 0.24.
				float current = Global.FLOAT (currentData.currentProgress + String.Empty); 
				float max = Global.FLOAT (currentData.maxProgress + String.Empty); 
				slider.sliderValue = current/max;
				InitListDatas(currentData.id);
			}
		}
		#endregion

		/// <summary>
		/// Keys like "i123" are split on "i" to get id 123; other keys are parsed as plain numbers.
		/// A new id takes its count from the entry, while a repeated id only adds 1.
		/// </summary>
		private void  InitListDatas(int chestId){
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
			int position = 1;
			// The list is cleared first so rows from the previous page do not pile up. Rows get
			// 1-based positions, which the list items use for alternating backgrounds.
			list.Clear ();
			foreach (var item in results.Values) {
				item.position = position;
				position++;
				list.AddAndReset(item);
			}
		}

		public void CloseWindow(){
			MenuMgrCS.getInstance().PopNGUIMenuPane();
		}

		//首页
		public void GotoFirstPage(){
			// Jumps to page 1 with level key 0.
			if(currentPage>1){
				currentLv = 0;
				currentPage = 1;
				InitBlueLightData ();
			}
		}
		//上一页
		public void GotoPreviousPage(){
			if(currentPage>1) {
				if(currentLv == MAXLEVEL) currentLv = 10;
				currentLv = currentLv - 1;
				currentPage -- ;
				InitBlueLightData ();
			}
		}
		//下一页
		public void GotoBackPage(){
			if(currentPage < MAXLEVEL){
				if(currentLv == 9) currentLv = 10;
				currentLv = currentLv +1;
				currentPage ++;
				InitBlueLightData ();
			}
		}
		// 尾页
		public void GotoLastPage(){
			// Jumps to the last page, using MAXLEVEL as both the key and the page number.
			if(currentPage < MAXLEVEL){
				currentLv = MAXLEVEL;
				currentPage  = MAXLEVEL;
				InitBlueLightData ();
			}
		}

	}
}
