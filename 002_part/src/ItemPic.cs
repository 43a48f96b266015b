using UnityEngine;
using System;
using fortress;

	#if !UNITY_MAC
	[Serializable]
	public class ItemPic : UIObject {
		public Label[] elements;
		public LabelWithColor lblJewel;
		private LabelWithColor clonedJewelLabel;
		
		private int itemId;
		private int type;
		
		public static int ELSE_ICON = 1;
		public static int GEM_ICON = 2;
		public static int GEAR_ICON = 3;
		public static int SKILLBOOK_ICON = 4;
		public static int JEWEL_ICON = 5;
		
		protected MyItemLayout layout;

		public override void Init () {
			Label element = null;
			for (int i = 0; i < elements.Length; i++ ) {
				element = elements[i] as Label;
				element.Init();
			}
			if (lblJewel != null) {
				lblJewel.Init();
			}
		}

		public override int Draw () {
			GUI.BeginGroup (rect);
			if (layout != null) {
				layout.Draw ();				
			}
			GUI.EndGroup ();	
			
			return 0;		
		}
		
		public override void Draw (Rect des, Texture texture, Rect textureRect)
		{
			if (layout != null) {
				layout.Draw(des, texture, textureRect);
			}
		}
		
		void setType () {
			int cat = MyItems.GetItemCategory(itemId);
			if (MyItems.GetItemCategory(itemId) == MyItems.Category.Jewel) {
				type = JEWEL_ICON;
				layout = new JewelItemLayout();
				(layout as JewelItemLayout).lblJewel = lblJewel;
				layout.init(elements, itemId, rect);
			} else if (itemId >= 30100 && itemId <= 30999) {
				type = GEM_ICON;
				layout = new GemItemLayout();
				layout.init(elements, itemId, rect);
			} else if (GearGDSCS.IsGear(itemId)) {//道具類別
				type = GEAR_ICON;
				layout = new GearItemLayout();
				layout.init(elements, itemId, rect);
			} else if (itemId >= 5200 && itemId < 6000) { // 技能書道具類別
				type = SKILLBOOK_ICON;
				layout = new SkillItemLayout();
				layout.init(elements, itemId, rect);
			} else {
				type = ELSE_ICON;
				layout = new MyItemLayout();
				layout.init(elements, itemId, rect);
			}
		}
		
		public override void SetVisible(bool enable)
		{
			Label element = null;
			if (enable) {			
				if (layout != null) {
					layout.reset();	
				}				
			} else {
				for (int i = 0; i < elements.Length; i++ ) {
					element = elements[i] as Label;
					element.SetVisible(false);
				}
			}
		}
		
		public virtual void SetId (int _itemId) {	
			itemId = _itemId;
			if (_itemId > 0) {
				setType();
			} else {
				layout = null;
			}
		}
		
		public virtual void SetSize (Rect _rect) {
			rect = _rect;
			if (layout != null) {
				layout.setSize(rect);	
			}			
		}
	}

	[Serializable]
	public class JewelItemLayout : MyItemLayout {
		public LabelWithColor lblJewel;

		public override void setData() {
			if (null != lblJewel) {
				lblJewel.m_bLabelWithColor = true;
				lblJewel.SetVisible(true);
				lblJewel.rect = new Rect(0, 0, standardRect.width, standardRect.height);								
				var color = MyItems.GetJewelColor(id);
				lblJewel.SetColorableLabel(color);					
				var data = fortress.Models.Jewel.GDS.JewelGDS.Instance().GetJewelData(id);
				int category = 0;
				int level = 0;
				fortress.Views.Jewel.JewelCommonLogic.GetJewelIconValue(
					id, out category, out level
				);
				lblJewel.InitColor(category, level);					
				lblJewel.SetJewelBackName("Gem_bg");
			}
		}

		public override void Draw() {
			if (lblJewel != null) {
				lblJewel.Draw();
			}
		}
		
		public override void Draw(Rect des, Texture texture, Rect textureRect)
		{
			if (lblJewel != null) {
				lblJewel.Draw(des, texture, textureRect);
			}
		}
	}

	[Serializable]
	public class GemItemLayout : MyItemLayout {
		private int type;

		public GemItemLayout () {
			visibleElementsNum = 2;
		}

		public override void setData() {
			Label element = elements[0] as Label;
			element.useTile = true;
			element.tile.spt = TextureMgr.instance().ElseIconSpt();
			element.tile.name = getItemBg(id);
			
			element.rect = new Rect(0, 0, standardRect.width, standardRect.height);
			
			element = elements[1] as Label;
			element.useTile = true;
			element.rect = new Rect(0, 0, standardRect.width, standardRect.height);
			element.tile.spt = TextureMgr.instance().ElseIconSpt();
			element.tile.name = getItemMask(id);
		}

		string getItemBg (int itemId) {
			if (itemId >= 30100 && itemId <= 30199) 		return "b0_4";
			if (itemId >= 30200 && itemId <= 30299) 		return "a0_4";
			if (itemId >= 30300 && itemId <= 30399)     	return "c0_4";
			if (itemId >= 30500 && itemId <= 30599)     	return "b0_5";
			if (itemId >= 30400 && itemId <= 30499)         return "a0_5";
			if (itemId >= 30600 && itemId <= 30699)     	return "c0_5";
			if (itemId >= 30700 && itemId <= 30799)     	return "d0_4";
			return "item_default";
		}
		
		string getItemMask (int itemId) {
			int i = itemId % 10;
			return "crest_" + i;
		}
		
	}
	
	[Serializable]
	public class GearItemLayout : MyItemLayout {
		private int type;
		
		public GearItemLayout () {
			visibleElementsNum = 1;
		}
		
		public override void setData() {
			Label element = elements[0] as Label;
			element.useTile = true;
			element.tile.spt = TextureMgr.instance().BackgroundSpt();
			element.TileName = GearGDS.instance().GetPic(id);
			element.rect = new Rect(0, 0, standardRect.width, standardRect.height);
		}
	}

	[Serializable]
	public class SkillItemLayout : MyItemLayout {
		private int type;
		
		public SkillItemLayout () {
			visibleElementsNum = 1;
		}

		public override void setData() {
			Label element = elements[0] as Label;
			element.useTile = true;
			element.tile.spt = TextureMgr.instance().GeneralSkillSpt();
			element.tile.name = element.tile.name = MyItems.GetItemTileName(id);

			element.rect = new Rect(0, 0, standardRect.width, standardRect.height);
			
			element = elements[1] as Label;
			element.useTile = true;
			element.rect = new Rect(0, 0, standardRect.width, standardRect.height);
			element.tile.spt = TextureMgr.instance().GeneralSkillSpt();
			element.tile.name = getItemMask(id);
		}

		int GetIconRare (int itemID) {
			var enumerator = fortress.KnightSkillGDS.Instance.GetDataEnumerator();
			while (enumerator.MoveNext()) {
				int book = enumerator.Current.Value.skillBook;
				if (book == itemID) {
					return enumerator.Current.Value.rare;
				}
			}
			return 0;
		}
		
		string getItemMask (int itemId) {
			int rare = GetIconRare(itemId);
			string iconName = "Book_";
			switch (rare) {
			case 1:
				return iconName + "White";
			case 2: 
				return iconName + "Green";
			case 3: 
				return iconName + "Blue";
			case 4: 
				return iconName + "Purple";
			default:
				return iconName;
			}
		}
		
	}

#endif	
