/*
 * Shows one mount slot in a knight's info panel from a MountBatReport. SetUIData picks one of two
 * layouts: an empty slot with a placeholder, or a filled slot with the mount's icon, name, rarity
 * colour, satisfaction and bonus values looked up through MountGDS. Both layouts only set text,
 * colour and visibility on the shared labels. Draw then renders every label, and each label's own
 * visibility decides what actually appears, so SetUIData must run before the first Draw.
 */
using fortress;
using fortress.DataClasses;
using fortress.DataClasses.Mount;
using System;
using UnityEngine;

/// <summary>
/// 武将信息面板坐骑道具
/// </summary>
	
[Serializable]
public class KnightInfoMountItem : UIObject {
	/// <summary>
	/// 坐骑说明文字
	/// </summary>
	public Label titleLab;
	/// <summary>
	/// 立绘框背景
	/// </summary>
	public Label titleBgLab;
	/// <summary>
	/// 坐骑icon
	/// </summary>
	public Label mountIconLab;
	/// <summary>
	/// 坐骑满意度
	/// </summary>
	public Label fullDegreeLab;
	/// <summary>
	/// 坐骑攻击加成
	/// </summary>
	public Label attackAddLab;
	/// <summary>
	/// 坐骑生命加成
	/// </summary>
	public Label lifeAddLab;
	/// <summary>
	/// 坐骑速度加成
	/// </summary>
	public Label speedAddLab;
	/// <summary>
	/// 坐骑负重加成
	/// </summary>
	public Label loadAddLab;
	/// <summary>
	/// 兵力加成
	/// </summary>
	public Label troopLimitAddLab;
	
   //属性icon
	public Label attackIconLab;	//攻击icon
	public Label lifeIconLab;		//血量icon
	public Label speedIconLab;		//速度icon
	public Label loadIconLab;		//负重icon
	public Label troopLimitIconLab;		//兵力icon
	
	/// <summary>
	/// 坐骑装备背景icon
	/// </summary>
	public Label mountIconBgLab;
	/// <summary>
	/// 坐骑插入icon
	/// </summary>
	public Label mountSlotIconLab;


	/// <summary>
	/// 武将穿戴道具界面数据结构
	/// </summary>
	[Serializable]
	public class UIData {
		/// <summary>
		/// 坐骑类型id
		/// </summary>
		public int mountTypeId;
		/// <summary>
		/// 坐骑等级
		/// </summary>
		public int mountLev;
		/// <summary>
		/// 坐骑满意度
		/// </summary>
		public int fullDegree;
		
	}

	public virtual void SetUIData (MountBatReport data)
	{
		// A missing report or a non-positive mountId (for example 0) counts as no mount, so the
		// empty-slot layout is shown.
		if (data == null || data.mountId <= 0) {
			InitNullUI ();
		} else {
			InitUI(data);
		}
	}

	/// <summary>
	/// Shows the slot background and insert icon and hides everything that only makes sense for an
	/// equipped mount. Label texts are left as they were.
	/// </summary>
	private void InitNullUI(){
		titleLab.txt = fortress.Data.getArString("Mount.NoMountDesc");
		titleLab.SetTextColor(Color.white);
		//设置装备背景和装备插入图标为可见
		mountIconBgLab.SetVisible(true);
		mountSlotIconLab.SetVisible(true);
		mountIconLab.SetVisible(false);
		//满意度设置为不可见
		fullDegreeLab.SetVisible(false);
		
		//攻，血，速度，负重，兵力加成文本为不可见
		attackAddLab.SetVisible(false);	
		lifeAddLab.SetVisible(false);
		speedAddLab.SetVisible(false);
		loadAddLab.SetVisible(false);
		troopLimitAddLab.SetVisible(false);
		
		//攻，血，速度，负重，兵力加成图标为不可见
		attackIconLab.SetVisible(false);	
		lifeIconLab.SetVisible(false);
		speedIconLab.SetVisible(false);
		loadIconLab.SetVisible(false);
		troopLimitIconLab.SetVisible(false);
	}
	
	private void InitUI(MountBatReport data){
		mountIconLab.useTile = true;
		// The tile needs the mounts sprite sheet before TileName is assigned below.
		mountIconLab.tile.spt = TextureMgrCS.instance ().MountsSpt();
		
		// The config row depends on both id and level; a null result falls to the default-icon
		// branch.
		var mountGDS = MountGDS.Instance.GetMountGDS(data.mountId,data.level);
		if(mountGDS != null){
			mountIconLab.TileName =mountGDS.iconPic;
			// The localisation key is built from the id, so mountId 3 gives "MountName.M3".
			titleLab.txt = fortress.Data.getArString(string.Format("MountName.M{0}",data.mountId));
			titleLab.SetTextColor(MountContants.GetRareLvColor(mountGDS.rare));
			//攻击力
			if(mountGDS.attack > 0){
				attackAddLab.txt = string.Format("+{0}%",mountGDS.attack);
				attackAddLab.SetVisible(true);
				attackIconLab.SetVisible(true);
			} else {
				attackAddLab.SetVisible(false);
				attackIconLab.SetVisible(false);
			}
			//生命
			if(mountGDS.life > 0){
				lifeAddLab.txt = string.Format("+{0}%",mountGDS.life);
				lifeAddLab.SetVisible(true);
				lifeIconLab.SetVisible(true);
			} else {
				lifeAddLab.SetVisible(false);
				lifeIconLab.SetVisible(false);
			}
			//速度
			if(mountGDS.speed > 0){
				speedAddLab.txt = string.Format("+{0}%",mountGDS.speed);
				speedAddLab.SetVisible(true);
				speedIconLab.SetVisible(true);
			}else {
				speedAddLab.SetVisible(false);
				speedIconLab.SetVisible(false);
			}
			//负重
			if(mountGDS.load > 0){
				loadAddLab.txt = string.Format("+{0}%",mountGDS.load);
				loadAddLab.SetVisible(true);
				loadIconLab.SetVisible(true);
			} else {
				loadAddLab.SetVisible(false);
				loadIconLab.SetVisible(false);
			}			
			//兵力
			if(mountGDS.limit > 0) {
				// Troop limit is a flat amount, not a percentage, so 200 is shown as "+200" with
				// no percent sign.
				troopLimitAddLab.txt = string.Format("+{0}",mountGDS.limit);
				troopLimitAddLab.SetVisible(true);
				troopLimitIconLab.SetVisible(true);
			} else {
				troopLimitAddLab.SetVisible(false);
				troopLimitIconLab.SetVisible(false);
			}
		} else {
			// When the lookup fails, the placeholder icon and zeroed texts are set, but every
			// bonus row stays hidden.
			mountIconLab.TileName = "icon_default";						
			titleLab.txt = string.Empty;
			titleLab.SetTextColor(Color.white);

			attackAddLab.txt = "+0%";
			lifeAddLab.txt = "+0%";
			speedAddLab.txt = "+0%";
			loadAddLab.txt = "+0%";
			troopLimitAddLab.txt = "+0";
			
			//攻，血，速度，负重，兵力加成文本为不可见
			attackAddLab.SetVisible(false);	
			attackIconLab.SetVisible(false);
			lifeAddLab.SetVisible(false);
			lifeIconLab.SetVisible(false);
			speedAddLab.SetVisible(false);
			speedIconLab.SetVisible(false);
			loadAddLab.SetVisible(false);
			loadIconLab.SetVisible(false);
			troopLimitAddLab.SetVisible(false);
			troopLimitIconLab.SetVisible(false);
		}
		
		// Runs whether or not the lookup succeeded, so the satisfaction text and the bonus text
		// colours are always refreshed.
		SetFullDegree(data.fullDegree);
		
		//设置装备背景和装备插入图标为不可见
		mountIconLab.SetVisible(true);
		fullDegreeLab.SetVisible(true);
		mountIconBgLab.SetVisible(false);
		mountSlotIconLab.SetVisible(false);
		
	} 
	
	/// <summary>
	/// 设置满意度
	/// </summary>
	/// <param name="fullDegree"></param>
	private void SetFullDegree(int fullDegree){
		fullDegreeLab.txt = fortress.Data.getArString("Mount.MountFullBar") + ": " + fullDegree + "%";
		// Bonus texts turn black when MountContants reports the buff as active for this
		// satisfaction value, and grey otherwise. A value of 80 produces the text "<label>: 80%".
		Color labTextColor = MountContants.IsMountBuffActive(fullDegree) ? Color.black : Color.gray ;
		attackAddLab.SetTextColor(labTextColor);
		lifeAddLab.SetTextColor(labTextColor);
		speedAddLab.SetTextColor(labTextColor);
		loadAddLab.SetTextColor(labTextColor);
		troopLimitAddLab.SetTextColor(labTextColor);
	}
	
	public override int Draw ()
	{
		if(!this.visible) {
			return 0;
		}
		prot_calcScreenRect();
		// Inside the group, the child labels' rects are relative to this item's rect.
		GUI.BeginGroup(this.rect);
		titleBgLab.Draw ();
		titleLab.Draw ();
		// The slot background and insert icon are drawn before the mount icon, so the icon paints
		// over them when both are visible.
		mountIconBgLab.Draw();
		mountSlotIconLab.Draw();
		mountIconLab.Draw();
		fullDegreeLab.Draw();
		attackAddLab.Draw();
		lifeAddLab.Draw();
		speedAddLab.Draw();
		loadAddLab.Draw();
		troopLimitAddLab.Draw();
		//属性图标
		attackIconLab.Draw();
		lifeIconLab.Draw();
		speedIconLab.Draw();
		loadIconLab.Draw();
		troopLimitIconLab.Draw();
		GUI.EndGroup();
		return 0;
	}
	
}
