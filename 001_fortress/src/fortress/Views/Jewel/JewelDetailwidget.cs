/*
 * Shows a jewel's name, level, might, icon and effect labels. Setting the data only marks the view
 * dirty, and Update redraws it once per frame and then raises onRefreshedView. Several assignments
 * in one frame therefore cost a single redraw.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Models.Jewel;
using System;

namespace fortress.Views.Jewel
{
	public class JewelDetailWidget : MonoBehaviour 
	{
		public JewelData viewObject{get;protected set;}
		
		public event Action onRefreshedView;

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

		public void InitWithScrollViewItem(NGUIScrollViewItem svi)
		{
			if(svi != null)
			{
				// Only items whose data is a JewelViewObject are shown; anything else is ignored.
				JewelViewObject data = svi.itemData as JewelViewObject;
				if(data != null)
				{
					InitWithJewelData(data.jewelData);
				}
			}
		}
		
		public void InitWithJewelData(JewelData viewObject)
		{
			this.viewObject = viewObject;
			RefreshView();
		}
		
		bool refresh = false;
		
		protected void RefreshView()
		{
			refresh = true;
		}

		void Start ()
		{
			// Runs a pending refresh already in Start, so data assigned before Start appears
			// before the first Update.
			Update();
		}
		
		void Update ()
		{
			if(refresh)
			{
				// The flag is cleared before drawing, so a refresh requested by an onRefreshedView
				// handler runs on the next frame.
				refresh = false;
				DoRefreshView();
				if(onRefreshedView != null)
				{
					onRefreshedView();
				}
			}
		}

		protected virtual void DoRefreshView()
		{
			if(viewObject != null)
			{
				// The name comes from a localization key suffixed with the jewel id, not from
				// stored text.
				NGUILocalize.TrySetLocalizeSuffix(name, System.Convert.ToString(viewObject.id));
				if(level != null)
				{
					level.text = System.Convert.ToString(viewObject.level);
				}
				if(might != null)
				{
					might.text = System.Convert.ToString(viewObject.might);
				}
				if(icon != null)
				{
					icon.InitWithJewelData(viewObject);
				}
				if(attributes != null)
				{
					JewelEffect[] jewelEffectArray = viewObject.effects;
					for(int i = 0; i < attributes.allElements.Length; ++i)
					{
						UILabel label = attributes.allElements[i] as UILabel;
						if(label != null)
						{
							// Label i shows effect i+1, so the first effect is never listed. For
							// example, 3 effects fill labels 0 and 1 with effects 1 and 2, and
							// every later label is cleared.
							label.text = i < jewelEffectArray.Length - 1 ? JewelCommonLogic.GetEffectString(jewelEffectArray[i + 1]) : string.Empty;
						}
					}
				}
			}
		}
	}
}
