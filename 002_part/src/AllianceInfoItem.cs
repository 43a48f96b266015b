/*
 * Renders one row of an alliance list in one of two modes, a regular alliance row or a glory
 * ranking row. SetRowData picks the mode from the data's gloryValueFlag and fills the labels
 * through the matching private setter. It then calls adjustUiPosition to move, resize and show or
 * hide labels for that mode. Draw paints the row, and both buttons forward clicks with the stored
 * AllianceVO to the handler delegate.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using fortress;

//联盟列表或者战力榜行条目
[Serializable]
public class AllianceInfoItem : FullClickItem {
		
		public Label l_index;
		public Label l_aname;
		public Label l_owner;
		public Label l_num;
		public Label l_might;
		public Label l_icon;
		public Label l_castle;
		/// <summary>
		/// Holds the buff text for glory rows; adjustUiPosition shows it only in glory mode.
		/// </summary>
		public Label gloryBuff;
		/// <summary>
		/// 是否是战力榜联盟条目
		/// </summary>
		public bool isGloryDataFlag = false;
		public Label l_level;
		
		/// <summary>
		/// Row data kept by the setters so onClick can pass it to the handler.
		/// </summary>
		protected AllianceVO avo;
		
		/// <summary>
		/// Inside the group, label rects are relative to the row rect. The default button is drawn
		/// first so the labels paint over it.
		/// </summary>
		public override int Draw() {
				GUI.BeginGroup(rect);
				DrawDefaultBtn();
				line.Draw();
				btnSelect.Draw();
				l_index.Draw();
				l_aname.Draw();
				l_owner.Draw();
				// The member count is skipped in glory rows because SetGloryRowData never fills
				// l_num.
				if(!isGloryDataFlag){
					l_num.Draw();	
				}
				l_might.Draw();
				l_icon.Draw();
				l_level.Draw();
				gloryBuff.Draw();
				GUI.EndGroup();
				return 0;
		}
		
		/// <summary>
		/// Positions are absolute and rewritten on every SetRowData, so a row reused in the other
		/// mode gets the right layout. Glory mode enlarges the icon to 50x50 and hides level and
		/// castle.
		/// </summary>
		public virtual void adjustUiPosition()
		{
				if (isGloryDataFlag) {
						l_index.rect.x = 41.5f;
						l_aname.rect.x = 256;
						l_owner.rect.x = 256;
						l_might.rect.x = 330;
						l_icon.rect.x = 84;
						l_icon.rect.y = 4.5f;
						l_icon.rect.width = 50;
						l_icon.rect.height = 50;
						l_level.SetVisible(false);
						l_castle.SetVisible(false);
						l_index.rect.y=10;
						gloryBuff.SetVisible(true);
				} else {
						l_index.rect.x = 50;
						l_aname.rect.x = 136;
						l_owner.rect.x = 136;
						l_might.rect.x =335;
						l_icon.rect.x = 15;
						l_icon.rect.y = 25;
						l_icon.rect.width = 30;
						l_icon.rect.height = 30;
						l_index.rect.y=20;
						gloryBuff.SetVisible(false);
						l_level.SetVisible(true);
						l_castle.SetVisible(true);
				}
		}
		
		public override void SetRowData(object data)
		{
				Init();
				// The data must be an AllianceVO; any other type casts to null, and reading its
				// flag throws.
				AllianceVO allianceVo = data as AllianceVO;
				if (allianceVo.gloryValueFlag) {
						isGloryDataFlag = true;
						SetGloryRowData (data);
				} else {
						isGloryDataFlag = false;
						SetAllianceRowData(data);
				}
				// Layout runs last because it reads the flag set just above.
				adjustUiPosition ();
		}

		/// <summary>
		/// 设置战力榜条目数据
		/// </summary>
		/// <param name="data">Data.</param>
		private void SetGloryRowData(object data)
		{
				btnDefault.OnClick = onClick;
				btnSelect.OnClick = onClick;
				avo = data as AllianceVO;
				l_aname.txt = avo.name;
				l_owner.txt = avo.leaderName;
				l_might.txt = string.Empty + fortress.Global.NumFormat(avo.glory);
				// A ranking of 0 leaves the index blank, while ranking 3 shows "3".
				if(avo.ranking != 0){
						l_index.txt = string.Empty + avo.ranking;
				} else {
						l_index.txt = string.Empty;
				}
				if(TextureMgr.instance().IsTileExist(avo.gloryIcon)){
						l_icon.TileName = avo.gloryIcon;
						l_icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(avo.gloryIcon);
						l_icon.useTile = true;
				}else{
						// The background is cleared so a reused row does not keep an icon from
						// earlier data.
						l_icon.mystyle.normal.background = null;
						l_icon.useTile = false;
				}
				
				// Buff types 1 to 7 each map to a gear attribute string. For example, value "5"
				// with type 1 gives "+5%" followed by the localized attack text. A type outside 1
				// to 7 with a non-empty value leaves gloryBuff.txt unchanged.
				if(!string.IsNullOrEmpty(avo.gloryBuffValue) && avo.gloryBuffType != 0){
						if(avo.gloryBuffType == 3){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeAtkdebuff"));
						}else if(avo.gloryBuffType == 1){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeAttack"));
						}else if(avo.gloryBuffType == 4){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeLifdebuff"));
						}else if(avo.gloryBuffType == 2){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeLife"));
						}else if(avo.gloryBuffType == 5){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeLoad"));
						}else if (avo.gloryBuffType == 6){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeSpeed"));
						}else if(avo.gloryBuffType == 7){
								gloryBuff.txt = string.Format("+{0}% {1}",avo.gloryBuffValue , fortress.Data.getArString("Gear.EquipmentAttributeTroopLimit"));
						}
				} else {
						gloryBuff.txt = string.Empty;
				}
				// The select button is shown only when running on iPhone.
				btnSelect.SetVisible(Application.platform==RuntimePlatform.IPhonePlayer);
		}

		/// <summary>
		/// 设置联盟条目数据
		/// </summary>
		/// <param name="data">Data.</param>
		private void SetAllianceRowData(object data){
				Init();
				btnDefault.OnClick = onClick;
				btnSelect.OnClick = onClick;
				avo = data as AllianceVO;
				l_aname.txt = avo.name;
				l_owner.txt = avo.leaderName;
				l_num.txt = string.Empty + avo.membersCount;
				l_might.txt = fortress.Global.NumFormat(avo.might);
				l_index.txt = string.Empty + avo.topIndex;
				l_level.txt = string.Empty + avo.level;
				btnSelect.SetVisible(Application.platform==RuntimePlatform.IPhonePlayer);
				// This mode uses a texture, not a tile: a satisfactory icon if the alliance can be
				// joined, otherwise an unsatisfactory icon.
				l_icon.useTile = false;
				if (avo.CanJoin())
						l_icon.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/icon/icon_satisfactory");
				else
						l_icon.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/icon/icon_unsatisfactory");

				// The castle is dimmed to 0.3 alpha when both coordinates are 0, and shown fully
				// otherwise.
				l_castle.alpha = 0.3f;
				if (avo.coordX != 0 || avo.coordY != 0) {
						l_castle.alpha = 1.0f;
				}
		}
		
		/// <summary>
		/// Ignores obj and sends "alliance_item_next" with the current row's data. Nothing happens
		/// when no handler is set.
		/// </summary>
		void onClick(System.Object obj)
		{
				if(handlerDelegate != null){
						handlerDelegate.handleItemAction("alliance_item_next",avo);
				}	
		}
}
