/*
 * Build popup with two tweened pages, a map-tile selection list and a build page. Init registers a
 * hide-end callback that restores the tile page and hides the build page, so each opening starts
 * on tile selection. selectMapTile holds the tile chosen before PushBuildPage slides the build
 * page in.
 */
using UnityEngine;
using System;
using fortress.Views.Common;
using fortress.Views.CommonVO;

namespace fortress.Views.AllianceWare.Castle
{
	public class BuildPopView : NGUIPaneBase
	{

		[SerializeField]
		private UiTweenMoveRect tileSelect;
		
		[SerializeField]
		private UiTweenMoveRect buildPage;

		[SerializeField]
		private UIInput cityName;


		[SerializeField]
		private UIWidget noTileWidget;


		[SerializeField]
		private UILabel charLimit;


		public override void Init ()
		{
			base.Init ();
			this.RegistHideEndEvt(OnPaneClose);
		}
		
		private void Start(){
			if(charLimit != null){
				// Appends the maximum city-name length to the char-limit label.
				charLimit.TrySetContentSuffix(Convert.ToString(LocaleHelper.GetMaxNameLimit()));
			}
		}

		public MapTileViewObject selectMapTile {get;set;}

		public void SetHasMapTiles(bool has)
		{
			if(tileSelect != null)
			{
				// Exactly one of the tile list and the no-tile placeholder is shown.
				tileSelect.gameObject.SetActive(has);
			}
			if (noTileWidget != null) {
				noTileWidget.gameObject.SetActive(!has);
			}
		}

		public void PushBuildPage()
		{
			if(tileSelect != null)
			{
				tileSelect.MoveOut();
			}
			if(buildPage != null)
			{
				buildPage.MoveIn();
			}
		}
		
		public void PopBuildPage()
		{
			if(tileSelect != null)
			{
				tileSelect.MoveIn();
			}
			if(buildPage != null)
			{
				buildPage.MoveOut();
			}
		}

		private void OnPaneClose(NGUIPaneBase pane)
		{
			this.OnClose ();
		}
		
		public void OnClose()
		{
			this.tileSelect.gameObject.SetActive (true);
			this.buildPage.gameObject.SetActive(false);
		}
	}
}
