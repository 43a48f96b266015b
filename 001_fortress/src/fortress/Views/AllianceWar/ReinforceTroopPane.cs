/*
 * Lists the players reinforcing the guild base. Show sets page 1 as the initial network request
 * and subscribes to the reinforcement reply. Each reply rebuilds the grid with one
 * ItemAllianceReinforce per entry, and a row's message button messages that player through the
 * controller.
 */
using System;
using UnityEngine;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
	public class ReinforceTroopPane:AllianceWarPaneBase
	{
		public NGUIScrollViewExt troopsScrollView;
		
		public UIGrid uiGrid;
		public Transform uiGridTf;
		public override bool RegisterUIHandler ()
		{
			if(base.RegisterUIHandler ()==false)
			{
				return false;
			}
			
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onReqReinforceTroops+=OnReqReinforceTroops;
			
			return true;
		}
		public override bool UnRegisterUIHandler ()
		{
			if(base.UnRegisterUIHandler()==false)
			{
				return false;
			}
			
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onReqReinforceTroops-=OnReqReinforceTroops;
			return true;
		}
		
		private void ReqReinforceTroops( Int32 page )
		{
			SingletonMonoBehaviour<AllianceWarController>.Instance.ReqEnforceTroops( page );
		}
		
		private void OnReqReinforceTroops( AlliWarDataClass.AlliReinForceData[] troops )
		{
			InitNetRequestEnd();
			Init( troops );
		}
		
		private void SendMsgToReinforcePlayer( ItemAllianceReinforce unit )
		{
			SingletonMonoBehaviour<AllianceWarController>.Instance.SendMsgToReinforcePlayer(unit.PlayerUsrId,unit.PlayerName);
		}
		
		public void Init( AlliWarDataClass.AlliReinForceData[] troopData )
		{
			// Children are detached before Destroy, which Unity defers to the end of the frame, so
			// the grid holds only the new rows; walking backwards keeps the remaining indices
			// valid while detaching.
			for( int i = uiGridTf.childCount-1; i >= 0; --i )
			{
				Transform childTf = uiGridTf.GetChild( i );
				childTf.parent = null;
				NGUITools.SetActive( childTf.gameObject, false );
				UnityEngine.Object.Destroy( childTf.gameObject);
			}
			for( int i = 0; i < troopData.Length; ++i )
			{
				ItemAllianceReinforce ia = NGUIItem.CreateNGUIItem(uiGridTf, ItemAllianceReinforce.ResPath) as ItemAllianceReinforce;
				NGUITools.SetActive( ia.gameObject, true );
				ia.messageDelegate = SendMsgToReinforcePlayer;
				ia.Init(troopData[i]);
			}
			// Scrolls back to the start after the rows are replaced.
			troopsScrollView.ResetPosition();
		}
		
		public override void Show ()
		{
			SetInitNetReqFunc(delegate() {
				ReqReinforceTroops(1);
			});
			RegisterUIHandler();
			
			base.Show();
		}
	}
}
