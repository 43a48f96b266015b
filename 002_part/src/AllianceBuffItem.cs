/*
 * One row in the alliance buff list. It shows icon, title, effect text, level and a countdown for
 * temporary buffs, and forwards clicks with its data to ItemClick. Shared alliance data decides
 * whether a lock is shown and whether the icon is greyed.
 */
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class AllianceBuffItem : FullClickItem
{
	public Label level;
	public Label timer;
	public Button btnRight;

	public SimpleLabel sl_lock;
	
	private int orglevel;
	private bool enable;
	private AllianceBuffInfo data;
	public UnityEngine.Material GrayMat;
	public ICallable ItemClick;
	
	public override void Update()
	{
		base.Update();
		if (data.IsTemp && data.Seconds > 0)
		{
			timer.txt = string.Format("{0}", fortress.Global.timeFormatStr(data.Seconds));
			timer.SetVisible(true);
		}
		else
		{
			timer.txt = string.Empty;
			timer.SetVisible(false);
		}
	}
	
	public virtual void SetData(AllianceBuffInfo param)
	{
		data = (AllianceBuffInfo )param;
		ResetDisplay();
	}
	
	
	/// <summary>
	/// The lock shows when upgrade requirements are unmet, and a level 0 buff uses the gray
	/// material on its icon.
	/// </summary>
	private void  ResetDisplay()
	{
		icon.useTile = true ;
		icon.tile.spt = TextureMgr.instance().DefaultSpt();
		icon.tile.name = string.Format("alliancebuff_{0}", data.Name);
		sl_lock.SetVisible(!IsRequirementsOK());
		
		orglevel = data.Lvl;
		enable = data.Enable;
		title.txt = fortress.Data.getArString(string.Format("AllianceBuff.{0}_Title", data.Name));
		if (data.Lvl == 0)
			description.txt = fortress.Data.getArString(string.Format("AllianceBuff.{0}_Desc", data.Name));
		else
			description.txt = string.Format(fortress.Data.getArString(string.Format("AllianceBuff.{0}_Detail", data.Name)), 
											data.EffectTips[0], data.EffectTips[1]);
		if (data.IsTemp)
			timer.SetVisible(true);
		else
			timer.SetVisible(false);
		
		level.txt = string.Format("{0}/{1}", data.Lvl, data.FullLvl);
		
		btnDefault.OnClick = 
			new System.Action<object>(onClick);
		btnRight.OnClick = new System.Action<object>(onClick);
		// The right-hand button is hidden on Android, where the full-row button still handles the
		// click.
		btnRight.SetVisible(Application.platform != RuntimePlatform.Android);
		
		if (data.Lvl <= 0)
			icon.Mat = this.GrayMat;
		else
			icon.Mat = null;
	}
	
	/// <summary>
	/// The clicked buff is passed as the single argument so the receiver can open its detail view.
	/// </summary>
	protected virtual void onClick(object param)
	{ 
		if (ItemClick != null)
			ItemClick.Call(new object[]{data});
	}
	
	/// <summary>
	/// Re-reads the same data object, which server callbacks update in place, and redraws the row.
	/// </summary>
	public virtual void Sync()
	{
		orglevel = data.Lvl;
		enable = data.Enable;
		level.txt = string.Format("{0}/{1}", data.Lvl, data.FullLvl);
		ResetDisplay();
	}
	
	
	/// <summary>
	/// Unlike the detail view's check, a buff at full level counts as met, so maxed buffs never
	/// show the lock.
	/// </summary>
	private bool IsRequirementsOK()
	{
		if (data.Lvl >= data.FullLvl)
			return true;
		if (data.UpReqAlLvl > 0)
		{
			if (AllianceExtInfo.instance().Level < data.UpReqAlLvl)
				return false;
		}
		if (data.UpReqBuffs != null)
		{
			if (AllianceExtInfo.AllianceBuffs == null)
				return false;
			foreach (var key in data.UpReqBuffs.Keys)
			{
				string type = (string)key;
				if (!AllianceExtInfo.AllianceBuffs.ContainsKey(type) 
					|| AllianceExtInfo.AllianceBuffs[type].Lvl < data.UpReqBuffs[type] )
				return false;
			}
		}
		return true;
	}
	public override int Draw()
	{
		base.Draw();
		GUI.BeginGroup(this.rect);
		title.Draw();
		description.Draw();
		icon.Draw();
		level.Draw();
		timer.Draw();
		btnRight.Draw();
		sl_lock.Draw();
		GUI.EndGroup();
		
		return 0;
	}
}
