/*
 * Hosts the tabbed info screen for a merge and hands the WorldMergeData it receives to each tab
 * content pane. Closing it, by button or back key, pops this pane and pushes the main merge menu
 * with the same data.
 */
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;

namespace fortress.WorldMerge
{
	public class WorldMergeInfoPane : NGUIMenuPane
	{
		[SerializeField] private TabViewController tabView;
		private WorldMergeData data;
		
		public override void Init ()
		{
			base.Init ();
			InitMenuHeadInfo(NGUIMediator.GetLocalizedString("WorldMerge.MainTile"));
			RegistHideEndEvt((pane)=>OnClose(pane));
		}
		
		protected override void OnInitWithData (object obj)
		{
			data = obj as WorldMergeData;
			OnDataLoad();
		}
		
		private void OnDataLoad()
		{
			// Every tab pane gets the same data object; each content pane is cast to NGUIMenuPane
			// before being initialised.
			foreach(NGUIPaneBase subPane in tabView.contentPanes)
			{
				(subPane as NGUIMenuPane).InitWithObject(data);
			}
		}
		
		private void OnClose(NGUIPaneBase pane)
		{
			
		}
		
		public void OnClickCloseButton()
		{
			// Pop comes before push, so the main menu replaces this pane rather than stacking on
			// it.
			MenuMgrCS.getInstance ().PopNGUIMenuPane ();
			MenuMgrCS.getInstance ().PushNGUIMenuPane(NGUIMenuPaneName.WorldMergeMainMenu, data);
		}
		
		public override bool OnBackButton ()
		{
			OnClickCloseButton();
			return true;
		}
	}
}
