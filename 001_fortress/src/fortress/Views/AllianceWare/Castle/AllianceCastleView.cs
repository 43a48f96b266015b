/*
 * Drives the alliance castle screen from an AllianceCastleViewObject. InitWithViewObject stores
 * the object and derives a main state, Build when no castle exists yet and Donate otherwise, plus
 * a sub-state. It joins their names into keys such as BuildReady that select the active objects,
 * the status text and whether the matching button is enabled, then fills level widgets, name,
 * coordinates, experience and the upgrade requirement list. The build and donate popups are filled
 * later, on demand, from the stored object, so InitWithViewObject must run before InitCastlePopup
 * or RefreshDonatePopup.
 */
using UnityEngine;
using System;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using fortress.Views.AllianceWare.Castle.VO;
using fortress.Views.AllianceWare.Castle.Widgets;

namespace fortress.Views.AllianceWare.Castle
{
	public class AllianceCastleView : MonoBehaviour
	{

		/// <summary>
		/// Member names double as keys for activeByState, the tab label and statusReadyLabel, so
		/// renaming one changes those keys.
		/// </summary>
		private enum CastleViewState
		{
			Build,
			Donate,
		}

		/// <summary>
		/// Names are appended to the main state name to form keys, so renaming a member changes the
		/// keys looked up for it.
		/// </summary>
		private enum CastleSubViewState
		{
			Unqualified,
			Unauthorized,
			Unsatisfied,
			Ready,
			MaxLevel,
		}

		[SerializeField]
		private NGUIActiveObjectsByState activeByState;

		[SerializeField]
		private AllianceCastleLevelInfoWidget[] currentLevelInfo;

		[SerializeField]
		private AllianceCastleLevelInfoWidget[] nextLevelInfo;

		[SerializeField]
		private UILabel castleName;

		[SerializeField]
		private UILabel castleCoordinate;

		[SerializeField]
		private UILabel expLabel;

		[SerializeField]
		private UISlider expBar;

		[SerializeField]
		private TabViewController tabView;

		[SerializeField]
		private UILabel statusLabel;

		[SerializeField]
		private UILabel statusReadyLabel;

		[SerializeField]
		private UIButton buildButton;

		[SerializeField]
		private UIButton donateButton;

		[SerializeField]
		private NGUIScrollView requireScrollView;

		[SerializeField]
		private NGUIScrollView mapTileScrollView;

		[SerializeField]
		private BuildPopView buildPopView;

		[SerializeField]
		private DonatePopView donatePopView;

		[SerializeField]
		private UISprite castleIconSprite;
		
		/// <summary>
		/// Set by InitWithViewObject and read by the popup methods.
		/// </summary>
		private AllianceCastleViewObject viewObject;
		
		private static readonly string CASTLE_ICON_SPRITE_NAME = "allianceCastle";
		
		/// <summary>
		/// Last requirement object shown; it is compared by reference to skip rebuilding the list.
		/// </summary>
		private UpgradeRequireViewObject cachedUpgradeVO;

		/// <summary>
		/// Inits the view, usually run when whole view init
		/// </summary>
		/// <param name="_viewObject">_view object.</param>
		public void InitWithViewObject (AllianceCastleViewObject _viewObject)
		{
			viewObject = _viewObject;

			CastleViewState viewState;
			var viewSubState = GetViewState(_viewObject, out viewState);
			RefreshViewByState (viewState, viewSubState);

			foreach (var widget in this.currentLevelInfo)
			{
				widget.Init (_viewObject.currentCastleInfo);
			}

			foreach (var widget in this.nextLevelInfo)
			{
				widget.Init (_viewObject.nextCastleInfo);
			}

			this.RefreshCastleBasicInfo (_viewObject);
			this.RefreshRequireScrollView (_viewObject.upgradeRequire);

			if (tabView != null)
			{
				// The selected tab's text is localized with the plain state name, Build or Donate.
				NGUILocalize.TrySetLocalizeMapKey(tabView.curSelectTab, viewState.ToString());
			}

			if(castleIconSprite != null)
			{
				// With no castle built yet, the icon uses level 1.
				int castleLevel = 1;
				if(viewObject.currentCastleInfo != null){
					castleLevel = viewObject.currentCastleInfo.level;
				}
				
				castleIconSprite.spriteName = GetCastleSpriteNameByLevel(castleLevel);
			}
		}
		
		private string GetCastleSpriteNameByLevel(int castleLevel){
			// Integer division groups levels in threes: levels 1 to 3 give allianceCastle1, 4 to 6
			// give allianceCastle2, and level 7 gives allianceCastle3.
			castleLevel = (castleLevel + 2) / 3;
			return CASTLE_ICON_SPRITE_NAME + castleLevel;
		}

		/// <summary>
		/// Refreshs the view by state. including status hint & button state
		/// </summary>
		/// <param name="state">State.</param>
		private void RefreshViewByState (CastleViewState state, CastleSubViewState subState)
		{
			// For example Donate with MaxLevel gives DonateMaxLevel, used both as the
			// activeByState key and as the status localization key.
			var key = state.ToString () + subState.ToString ();
			var button = (state == CastleViewState.Build) ? buildButton : donateButton;

			this.activeByState.SetState (key);

			// Unqualified has no case, so it leaves the status text and the button's enabled state
			// as they were.
			switch (subState)
			{
			case CastleSubViewState.Unauthorized:
			case CastleSubViewState.Unsatisfied:
			case CastleSubViewState.MaxLevel:
				// LOCKED
				NGUILocalize.TrySetLocalizeMapKey (statusLabel, key);
				button.isEnabled = false;
				break;
			case CastleSubViewState.Ready:
				// UNLOCKED
				NGUILocalize.TrySetLocalizeMapKey (statusLabel, key);
				button.isEnabled = true;
				break;
			}
			// statusReadyLabel always shows the main state, whatever the sub-state.
			NGUILocalize.TrySetLocalizeMapKey (statusReadyLabel, state.ToString ());
		}

		/// <summary>
		/// Inits the castle level popup, usually run when open the build/upgrade popup
		/// </summary>
		public void InitCastlePopup()
		{
			if(mapTileScrollView != null)
			{
				mapTileScrollView.Clear();
				// The list is cleared and rebuilt on each call, and every new item's click is
				// routed to OnMapTileClick; viewObject.mapTiles must not be null.
				foreach (var vo in viewObject.mapTiles)
				{
					var item = mapTileScrollView.AddItem(vo);
					var tileItem = item.GetComponent<GameCommonWidgets.MapTileListItem>();
					if(tileItem != null)
					{
						tileItem.onClicked += OnMapTileClick;
					}
				}
				if(buildPopView != null)
				{
					// Lets the popup show either the tile list or its no-tile placeholder.
					buildPopView.SetHasMapTiles(viewObject.mapTiles.Count > 0);
				}
			}
		}
		private void OnMapTileClick(MapTileViewObject obj)
		{
			// The chosen tile is stored on the popup before its build page slides in.
			buildPopView.selectMapTile = obj;
			buildPopView.PushBuildPage();
		}
		
		/// <summary>
		/// Pops the castle pop view, deprecated (abandoned)
		/// </summary>
		public void PopCastlePopView()
		{
		}

		#region  private methods
		
		/// <summary>
		/// Refreshes the castle basic info, usually run when AllianceCastleView Inited
		/// </summary>
		/// <param name="_viewObject">_view object.</param>
		private void RefreshCastleBasicInfo (AllianceCastleViewObject _viewObject)
		{
			//城堡
			this.castleName.text = _viewObject.cityName;

			this.castleCoordinate.TrySetLocalizeParameters (
				Convert.ToString (_viewObject.coordX),
				Convert.ToString (_viewObject.coordY)
			);

			//RefreshExp
			this.expLabel.TrySetLocalizeParameters (
				NGUIMediator.GetFormatedNumber (_viewObject.currentExp),
				NGUIMediator.GetFormatedNumber (_viewObject.levelupExp)
			);
			// Both sides are cast to float to avoid integer division: 250 of 1000 fills a quarter
			// of the bar.
			this.expBar.value = (float)_viewObject.currentExp / (float)_viewObject.levelupExp;

		}

		/// <summary>
		/// Refreshs the require items scroll view. usually run when AllianceCastleView Inited
		/// </summary>
		/// <param name="vo">Vo.</param>
		private void RefreshRequireScrollView (UpgradeRequireViewObject vo)
		{
			// Passing the same object again does nothing; the cache is updated even when vo or the
			// scroll view is null.
			if (this.cachedUpgradeVO == vo)
			{
				return;
			}

			this.cachedUpgradeVO = vo;

			if (this.requireScrollView != null && vo != null)
			{
				requireScrollView.Clear ();
				foreach (var require in vo.requireList)
				{
					requireScrollView.AddItem (require);
				}
			}
		}

		/// <summary>
		/// Gets the state of the view by viewObject
		/// </summary>
		/// <returns>The view state.</returns>
		/// <param name="_viewObject">_view object.</param>
		/// <param name="state">State.</param>
		private static CastleSubViewState GetViewState (AllianceCastleViewObject _viewObject, out CastleViewState state)
		{
			// No current castle means none is built yet, so Build applies; its checks run in order
			// (qualification, then permission, then requirements) and the first failure decides.
			if (_viewObject.currentCastleInfo == null)
			{
				//建造状态
				state = CastleViewState.Build;
				if (!_viewObject.qualified)
				{
					return CastleSubViewState.Unqualified;
				}
				else if (!_viewObject.allowToBuild)
				{
					return CastleSubViewState.Unauthorized;
				}
				else if (!_viewObject.upgradeRequire.satisfyAll)
				{
					return CastleSubViewState.Unsatisfied;
				}
				else
				{
					return CastleSubViewState.Ready;
				}
			}
			else
			{
				//捐献状态
				state = CastleViewState.Donate;
				// Donate never yields Unqualified or Unauthorized. Unsatisfied needs both unmet
				// requirements and a bundle covering the remaining experience: levelupExp 1000,
				// currentExp 900 and a bundle of 100 gives 100 >= 100. This check runs before the
				// max-level check.
				if (!_viewObject.upgradeRequire.satisfyAll 
				    && _viewObject.donateBundleCount >= _viewObject.levelupExp - _viewObject.currentExp)
				{
					return CastleSubViewState.Unsatisfied;
				}
				else if (_viewObject.nextCastleInfo == null) 
				{
					// No next level info means the castle is already at its top level.
					return CastleSubViewState.MaxLevel;
				}
				else
				{
					return CastleSubViewState.Ready;
				}

			}
		}
		
		/// <summary>
		/// Refreshs the donate popup, usually run when popping donate popup 
		/// </summary>
		public void RefreshDonatePopup()
		{
			if(donatePopView != null)
			{
				// Uses the stored view object, so the popup shows the counts from the last
				// InitWithViewObject.
				this.donatePopView.Init(viewObject);
			}
		}


		public void PopDonatePopup()
		{
			donatePopView.Hide ();
		}

		#endregion

	}
}
