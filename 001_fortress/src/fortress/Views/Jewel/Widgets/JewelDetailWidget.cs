/*
 * Shows one jewel's name, level, might, icon and effect texts. After every refresh it raises
 * onRefreshedView so other components can add to the view. Data comes through InitWithJewelData,
 * either directly or from a scroll item's JewelViewObject, and Start refreshes once more with
 * whatever is set. Subclasses change the display by overriding DoRefreshView. With no jewel set,
 * the labels stay as they are but the event still fires.
 */
using System;
using UnityEngine;
using fortress.Models.Jewel;
using fortress.Views.Common;
using fortress.Views.Jewel.Models;
using fortress.Views.Jewel.Widgets;
using fortress.Views.Jewel.WidgetControllers;

namespace fortress.Views.Jewel.Widgets
{
	public class JewelDetailWidget : MonoBehaviour {

		public event Action onRefreshedView = null;

		[SerializeField]
		protected UILabel name;
		[SerializeField]
		protected UILabel level;
		[SerializeField]
		protected UILabel might;
		[SerializeField]
		protected JewelIconWidget icon;
		[SerializeField]
		protected NGUIWidgetArray attributes;

		public JewelData viewObject {
			get;
			protected set;
		}
		
		public void InitWithScrollViewItem(NGUIScrollViewItem svi){
			// A null item, or one holding no JewelViewObject, leaves the current jewel and view
			// unchanged.
			if(svi!=null){
				JewelViewObject viewObject = svi.itemData as JewelViewObject;
				if(viewObject!=null){
					InitWithJewelData(viewObject.jewelData);
				}
			}
		}


		public void InitWithJewelData(JewelData viewObject){
			this.viewObject = viewObject;
			RefreshView();
		}

		protected void RefreshView(){
			DoRefreshView();
			// The event fires after DoRefreshView, so listeners see the viewObject the widget has
			// just shown.
			if(onRefreshedView!=null){
				onRefreshedView.Invoke();
			}
		}

		// Use this for initialization
		void Start () {
			RefreshView();
		}
		
		protected virtual void DoRefreshView () {
			if(viewObject!=null){
				NGUILocalize.TrySetLocalizeSuffix(name, Convert.ToString(viewObject.id));
				if(level!=null){
					level.text = Convert.ToString(viewObject.level);
				}
				if(might!=null){
					might.text = Convert.ToString(viewObject.might);
				}
				if(icon!=null){
					icon.InitWithJewelData(viewObject);
				}
				if(attributes!=null){
					JewelEffect[] effects = viewObject.effects;
					// Attribute labels show effects from index 1 on, skipping effects[0]; with 4
					// effects the first 3 labels are filled and the rest cleared.
					for (int i = 0; i < attributes.allElements.Length; i++) {
						var label = attributes.allElements[i] as UILabel;
						if(label != null){
							label.text = i < (effects.Length-1) ? JewelCommonLogic.GetEffectString(effects[i + 1]) : string.Empty;
						}
					}
				}
			}
		}
	}
}
