/*
 * Shows a confirmation popup that names the chosen source world and the merge's target world, and
 * raises OnConfirmOK when OnOk runs. Its data arrives through OnInitWithData as a
 * WorldSelectConfirmVO. The extra confirm label is shown only while the merge manager reports
 * ForceRedirect.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;

namespace fortress.WorldMerge
{
	public class SelectWorldConfirmPopup : NGUIMenuPane
	{
		private WorldSelectConfirmVO vo;
		
		[SerializeField] private UILabel labelTargetWorld;
		[SerializeField] private UILabel labelSourceWorld;
		[SerializeField] private UILabel labelConfirm;
		
		public event System.Action OnConfirmOK;
		
		public override void Init ()
		{
			base.Init ();
		}
		
		protected override void OnInitWithData (object obj)
		{
			base.OnInitWithData (obj);
			vo = obj as WorldSelectConfirmVO;
			// The target name is wrapped in NGUI colour tags and passed as a parameter to the
			// label's localized text.
			NGUILocalize.TrySetLocalizeParameters(labelTargetWorld, new string[] { "[00FF00]" + vo.targetWorldName +  "[-]" });
			labelSourceWorld.text = vo.sourceWorldName;
			
			if(WorldMergeMan.GetInstance().ForceRedirect)
			{
				labelConfirm.gameObject.SetActive(true);
			}
			else 
			{
				labelConfirm.gameObject.SetActive(false);
			}
		}
		
		public void OnOk()
		{
			if(OnConfirmOK != null)
				OnConfirmOK();
		}
		
		public override bool OnBackButton ()
		{
			return true;
		}
	}
}
