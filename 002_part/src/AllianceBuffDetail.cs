/*
 * Shows one alliance buff in detail and lets alliance admins upgrade or activate it. setData fills
 * every label from an AllianceBuffInfo and decides which parts are visible, greyed or swapped out.
 * Upgrade and activate share one click handler that either posts to the server or offers a donate
 * dialog. Each server reply updates the shared buff table and alliance points, then calls setData
 * again to redraw. Update keeps the countdown current every frame, and Draw renders the fixed UI,
 * the activation row for temporary buffs, and the particle through a separate camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class AllianceBuffDetail : UIObject
{
	public Label title;
	public Button btnBack;
	public Label icon;
	
	public Label level;
	public Label des;
	public Label timer;
	
	public Label nextlvl;
	public Label nextlvlDes;
	public Label nextlvlUnderLine;
	
	public Label reqTip;
	public Label req1;
	public Label req2;
	public Label req3;
	
	public Label mask;
	public Label maxLevelTip;
	public Label upgradeCost;
	public Label upgradeAuth;
	
	public Label upgradeCostIcon;
	public Button btnUpgrade;
	
	public Label activeCost;
	public Label activeAuth;
	public Label activeIcon;
	public Button btnActive;
	
	/// <summary>
	/// Used both as the back button's click delegate and by DonateMore to leave this view, so it
	/// must be set before setData runs.
	/// </summary>
	public ICallable handleBack = null;
	/// <summary>
	/// The three arrays are rebuilt on every setData call; Draw iterates defaultUIs and activeUIs,
	/// so setData must run before the first Draw.
	/// </summary>
	private UIObject[] defaultUIs;
	private UIObject[] activeUIs;
	private UIObject[] nextLvlUIs;
	
	public GameObject levelUpParticle = null;
	public GameObject activeParticle = null;
	public Vector3 particlePosition;
	public Camera customCamera;
	public RenderTexture renderTex;
	public Material mat;
	public Rect renderTexRect;
	public string particleName;
	
	public ComposedUIObj detailCon;
	public Texture2D satisfied;
	public Texture2D unsatisfied;
	private AllianceBuffInfo allianceBuff = null;
	public AllianceExtInfo ext;
	
	/// <summary>
	/// Looks up the GameObject named "TestCamera" and takes its target texture, which Draw later
	/// blits to renderTexRect when a particle exists.
	/// </summary>
	public override void  Init()
	{
		base.Init();
		customCamera = ((GameObject.Find("TestCamera") as GameObject).GetComponent("Camera") as Camera);
		if (customCamera != null)
			renderTex = customCamera.targetTexture;
	}
	
	public override void  OnPopOver()
	{
		DestroyAnimation();
	}

	/// <summary>
	/// Later blocks override earlier ones: the admin check sets costs or "unauthorized" texts
	/// first, then max level swaps the detail container contents, then an already active temporary
	/// buff hides both costs, and unmet requirements grey the upgrade button last.
	/// </summary>
	public virtual void  setData(System.Object param)
	{
		ext = AllianceExtInfo.instance();
		allianceBuff = (param as AllianceBuffInfo);
		icon.useTile = true ;
		icon.tile.spt = TextureMgr.instance().DefaultSpt();
		// The tile name is built from the buff name, so every buff needs a matching sprite in the
		// default sprite sheet.
		icon.tile.name = string.Format("alliancebuff_{0}", allianceBuff.Name);
		
		defaultUIs = new SimpleUIObj[]{title, icon, level, des, timer, btnBack};
		detailCon.component = new SimpleUIObj[]{mask, upgradeCostIcon, nextlvl, nextlvlDes, nextlvlUnderLine, 
												 reqTip, req1, req2, req3, upgradeCost, 
												 btnUpgrade, upgradeAuth};
		detailCon.SetVisible(true);
		btnActive.SetVisible(true);
		activeCost.SetVisible(true);
		activeIcon.SetVisible(true);
		activeAuth.SetVisible(true);
		upgradeAuth.SetVisible(true);
		
		activeUIs = new SimpleUIObj[]{activeCost, activeIcon, btnActive, activeAuth};

		level.txt = string.Format("{0}/{1}", allianceBuff.Lvl, allianceBuff.FullLvl);
		maxLevelTip.txt = fortress.Data.getArString("AllianceBuff.ReachedMaxLevel");
		btnActive.txt = fortress.Data.getArString("AllianceBuff.Activate");
		btnUpgrade.txt = fortress.Data.getArString("AllianceBuff.Upgrade");
		// Title, description and next-level texts come from localized keys built from the buff
		// name; the detail text is a format string that takes the two effect values.
		title.txt = fortress.Data.getArString(string.Format("AllianceBuff.{0}_Title", allianceBuff.Name));
		if (allianceBuff.Lvl > 0)
			des.txt = string.Format(fortress.Data.getArString(string.Format("AllianceBuff.{0}_Detail", allianceBuff.Name)), 
										allianceBuff.EffectTips[0], allianceBuff.EffectTips[1]);
		else
			des.txt = fortress.Data.getArString(string.Format("AllianceBuff.{0}_Desc", allianceBuff.Name));
		
		nextlvl.txt = fortress.Data.getArString("AllianceBuff.NextLevel");
		nextlvlDes.txt = string.Format(fortress.Data.getArString(string.Format("AllianceBuff.{0}_Detail", allianceBuff.Name)), 
										allianceBuff.NextEffects[0], allianceBuff.NextEffects[1]);
	
		reqTip.txt = fortress.Data.getArString("AllianceBuff.Requirement") + ":";
		// Only a temporary buff with time left shows the countdown; Update repeats this check
		// every frame.
		if (allianceBuff.IsTemp && allianceBuff.Seconds > 0)
		{
			timer.txt = string.Format("{0}", fortress.Global.timeFormatStr(allianceBuff.Seconds));
			timer.SetVisible(true);
		}
		else
			timer.SetVisible(false);
		btnUpgrade.EnableBlueButton(true);
		btnActive.EnableBlueButton(true);
		btnUpgrade.SetVisible(true);
		// The activate button and its cost show only for temporary buffs, matching Draw, which
		// skips activeUIs for permanent ones.
		btnActive.SetVisible(allianceBuff.IsTemp);
		activeCost.SetVisible(allianceBuff.IsTemp);
		// A buff at level 0 cannot be activated, so its activate button is greyed even for admins.
		if (allianceBuff.Lvl <= 0)
			btnActive.EnableBlueButton(false);
		
		// Non-admins see the cost icons replaced by a notice on a textured background, and both
		// buttons are greyed.
		if (!Alliance.getInstance().myAlliance.isAdmin())
		{
			btnUpgrade.EnableBlueButton(false);
			btnActive.EnableBlueButton(false);
			activeAuth.txt = string.Format("<color=#ffffffff>{0}</color>", fortress.Data.getArString("AllianceBuff.UnauthorizedToActivate"));
			activeAuth.AutoHeight(5);

			activeAuth.mystyle.alignment = TextAnchor.MiddleCenter;
			activeAuth.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/square_red") as Texture2D;
			
			activeIcon.SetVisible(false);
			activeCost.SetVisible(false);
			upgradeCostIcon.SetVisible(false);
			upgradeCost.SetVisible(false);
			upgradeAuth.txt = string.Format("<color=#ffffffff>{0}</color>", fortress.Data.getArString("AllianceBuff.UnauthorizedToUpgrade"));
			upgradeAuth.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/square_red") as Texture2D;
			upgradeAuth.mystyle.alignment = TextAnchor.MiddleCenter;
			upgradeAuth.AutoHeight(5);
			
			activeAuth.SetVisible(true);
			upgradeAuth.SetVisible(true);
		}
		else
		{
			activeCost.txt = string.Format("{0}", fortress.Global.NumFormat(allianceBuff.ActiveCost), fortress.Data.getArString("Common.Cost"));
			upgradeCost.txt = string.Format("{0}", fortress.Global.NumFormat(allianceBuff.NextLvlCost), fortress.Data.getArString("Common.Cost"));
			// A cost above the alliance's spendable points gets a different color so the shortfall
			// is visible before clicking.
			if (allianceBuff.ActiveCost > ext.ExpendPoint)
				activeCost.txt = string.Format("<color=#ec2c08ff>{0}</color>", fortress.Global.NumFormat(allianceBuff.ActiveCost));
			if (allianceBuff.NextLvlCost > ext.ExpendPoint)
				upgradeCost.txt = string.Format("<color=#ec2c08ff>{0}</color>", fortress.Global.NumFormat(allianceBuff.NextLvlCost));
			activeCost.AutoWidth(5);
			// Right-aligns the cost inside the activate button with a 10 pixel margin, then puts
			// the icon just left of it. For example, a button at x 100 and width 200 with a cost
			// width of 60 puts the cost at 230 and the icon at 230 minus its width.
			activeCost.rect.x = btnActive.rect.x + btnActive.rect.width - activeCost.rect.width - 10;
			activeIcon.rect.x = activeCost.rect.x - activeIcon.rect.width;
			
			activeIcon.SetVisible(true);
			upgradeCostIcon.SetVisible(true);
			activeCost.SetVisible(true);
			upgradeCost.SetVisible(true);
			activeAuth.SetVisible(false);
			upgradeAuth.SetVisible(false);
		}
		
		// At full level the detail container holds only the max-level tip and underline, which
		// drops the next-level text, requirements and upgrade button.
		if (allianceBuff.Lvl >= allianceBuff.FullLvl)
			detailCon.component = new Label[]{this.maxLevelTip, this.nextlvlUnderLine};
		
		// While a temporary buff is running, it can be neither activated again nor upgraded, so
		// both costs give way to notices.
		if (allianceBuff.Enable && allianceBuff.IsTemp)
		{
			btnActive.EnableBlueButton(false);
			activeAuth.SetVisible(true);
			activeCost.SetVisible(false);
			activeIcon.SetVisible(false);
			activeAuth.txt = fortress.Data.getArString("AllianceBuff.CantActivateWhenActivated");
			btnUpgrade.EnableBlueButton(false);
			upgradeAuth.SetVisible(true);
			upgradeCost.SetVisible(false);
			upgradeCostIcon.SetVisible(false);
			upgradeAuth.txt = fortress.Data.getArString("AllianceBuff.CantUpgradeWhenActivated");
		}
		// A greyed button takes no click, so an upgrade with unmet requirements is not sent.
		if (!IsRequirementsOK())
			btnUpgrade.EnableBlueButton(false);
		
		// Requirement rows are laid out here as well; the heading is shown only if some
		// requirement exists.
		bool hasQualification = initRequestTips();
		reqTip.SetVisible(hasQualification);
		
		// One handler serves both buttons and tells them apart by clickParam. Enough points sends
		// the request at once; otherwise a fixed-layout confirm dialog offers DonateMore.
		btnUpgrade.OnClick = new System.Action<string>((operation)=>{
			string confirmStr = null;
			if (operation == "upgrade")
			{
				if (ext.ExpendPoint >= allianceBuff.NextLvlCost)
				{
					UpgradeBuff();
					return;
				}
				else
				{
					confirmStr = fortress.Data.getArString("Alliance.InsufficientAP_ToUpgradeAllianceBuff");
				}
			}
			else if (operation == "active")
			{
				if (ext.ExpendPoint >= allianceBuff.ActiveCost)
				{
					ActiveBuff();
					return;
				}
				else
				{
					confirmStr = fortress.Data.getArString("Alliance.InsufficientAP_ToActivateAllianceBuff");
				}
			}
			ConfirmDialog m = MenuMgr.getInstance().getConfirmDialog();
			m.setLayout(600, 380);
			m.setTitleY(60);
			m.setContentRect(70, 140, 0, 100);
			MenuMgr.getInstance().PushConfirmDialog(confirmStr, "", new AllianceCallable((args)=>{
				DonateMore();
				return null;	
			}), null);
			// The dialog is fetched before the push and configured after it, so cancelability and
			// button captions are set on the dialog already pushed.
			m.SetCancelAble(false);
			m.setButtonText(fortress.Data.getArString("Alliance.DonateMore"), fortress.Data.getArString("Common.Cancel_Button"));
		});
		btnUpgrade.clickParam = "upgrade";
		btnActive.OnClick = btnUpgrade.OnClick ;
		btnActive.clickParam = "active";
		btnBack.OnClick = handleBack as System.MulticastDelegate;
		// The activation row is drawn only for temporary buffs, so their detail container starts
		// lower (315) than for permanent ones (220).
		if (allianceBuff.IsTemp)
			detailCon.rect.y = 315;
		else
			detailCon.rect.y = 220;
	}
	
	/// <summary>
	/// Destroys any particle and rebuilds the whole view from the same buff object, which the
	/// server callbacks update in place.
	/// </summary>
	private void  ResetDisplay()
	{
		DestroyAnimation();
		setData(allianceBuff);
	} 
	
	/// <summary>
	/// Falls back to the "ringWaiting" particle if no name is set, creates the particle only once,
	/// and schedules ResetDisplay five seconds later through Unity's Invoke by method name.
	/// </summary>
	private void  ShowAnimation()
	{
		if (string.IsNullOrEmpty(particleName))
			particleName = "ringWaiting";
		if (levelUpParticle == null)
			levelUpParticle = ParticleMgr.GetInstance().CreateParticle(particleName, particlePosition);
		levelUpParticle.SetActiveRecursively(true);
		levelUpParticle.transform.position = particlePosition;
		this.Invoke("ResetDisplay", 5);
	}
	
	private void DestroyAnimation()
	{
		UnityEngine.Object.Destroy(levelUpParticle);
		levelUpParticle = null;
	}
	
	/// <summary>
	/// Closes the current menu, runs the back handler, then broadcasts a notification so another
	/// screen can open donations.
	/// </summary>
	private void DonateMore()
	{
		MenuMgr.getInstance().PopMenu("");
		handleBack.Call(new object[0]);
		MenuMgr.getInstance().sendNotification("alliace_donate_more", null);
	}
	
	/// <summary>
	/// Sends the buff type, the cost being spent and the current level; the points check repeats
	/// the one in the click handler before anything is sent.
	/// </summary>
	private void UpgradeBuff()
	{
		IDictionary postData = new System.Collections.Generic.Dictionary<string,string>();
		postData.Add("_ac", "upgrade");
		postData.Add("t", allianceBuff.Type + "");
		postData.Add("uap", allianceBuff.NextLvlCost + "");
		if (ext.ExpendPoint < allianceBuff.NextLvlCost)
			return;
		postData.Add("clevel", allianceBuff.Lvl + "");
		ICallable callback = new AllianceCallable((args) => {
			HashObject result = args[0] as HashObject;
			// The reply's buffRs data upgrades the shared entry for this buff name, and aep
			// replaces the local point balance before setData redraws.
			AllianceExtInfo.AllianceBuffs[allianceBuff.Name].Upgrade(result["data"]["buffRs"]);
			ext.ExpendPoint = fortress.Global.INT64(result["data"]["aep"]);
			setData(allianceBuff);
			// For the buff named "t7" two BuffAndAlert entries are refreshed as well.
			if ("t7" == allianceBuff.Name)
			{
				BuffAndAlert.instance().updateBuff(1, -1);
				BuffAndAlert.instance().updateBuff(0, -1);
			}
			MenuMgr.getInstance().sendNotification("alliance_buff_info_change", null);
			MenuMgr.instance.PushMessage(fortress.Data.getArString("Common.actionSucess"));
			return null;
		});
		UnityNet.AllianceBuff(postData, callback);
	}
	
	/// <summary>
	/// Same flow as UpgradeBuff but with the "enable" action, the activation cost and Active on the
	/// shared entry.
	/// </summary>
	private void ActiveBuff()
	{
		IDictionary postData = new System.Collections.Generic.Dictionary<string,string>();
		postData.Add("_ac", "enable");
		postData.Add("t", allianceBuff.Type + "");
		postData.Add("uap", allianceBuff.ActiveCost + "");
		if (ext.ExpendPoint < allianceBuff.ActiveCost)
			return;
		postData.Add("clevel", allianceBuff.Lvl + "");
		ICallable callback = new AllianceCallable((args) => {
			HashObject result = args[0] as HashObject;
			AllianceExtInfo.AllianceBuffs[allianceBuff.Name].Active(result["data"]["buffRs"]);
			ext.ExpendPoint = fortress.Global.INT64(result["data"]["aep"]);
			setData(allianceBuff);
			MenuMgr.getInstance().sendNotification("alliance_buff_info_change", null);
			MenuMgr.instance.PushMessage(fortress.Data.getArString("Common.actionSucess"));
			return null;
		});
		UnityNet.AllianceBuff(postData, callback);
	}

	/// <summary>
	/// The buttons are updated by hand, and the particle is pinned to particlePosition each frame.
	/// </summary>
	public override void Update()
	{
		btnActive.Update();
		btnUpgrade.Update();
		if (allianceBuff.IsTemp && allianceBuff.Seconds > 0)
		{
			timer.txt = string.Format("{0}", fortress.Global.timeFormatStr(allianceBuff.Seconds));
			timer.SetVisible(true);
		}
		else
			timer.SetVisible(false);

		if (levelUpParticle != null)
			levelUpParticle.transform.position = particlePosition;

	}
	
	/// <summary>
	/// req1 is reserved for the alliance-level requirement and buff requirements fill req2 onward
	/// in key order. Each row shows the met or unmet image, and the text color is the same in both
	/// cases.
	/// </summary>
	private bool initRequestTips()
	{
		Label[] reqs = new Label[]{req1,req2,req3};
		bool hasQualification = false; 
		req1.SetVisible(false);
		req2.SetVisible(false);
		req3.SetVisible(false);
		if (allianceBuff.UpReqAlLvl > 0)
		{
			hasQualification = true;
			reqs[0].SetVisible(true);
			if (ext.Level >= allianceBuff.UpReqAlLvl)
			{
				reqs[0].txt = string.Format("<color=#fbdb87ff>{0} {1}</color>", fortress.Data.getArString("Alliance.AllianceLevel"), allianceBuff.UpReqAlLvl);
				reqs[0].image = satisfied;
			}
			else
			{
				reqs[0].txt = string.Format("<color=#fbdb87ff>{0} {1}</color>", fortress.Data.getArString("Alliance.AllianceLevel"), allianceBuff.UpReqAlLvl);
				reqs[0].image = unsatisfied;
			}
		}

		if (allianceBuff.UpReqBuffs != null)
		{
			hasQualification = true;
			int index = 1;
			foreach (var key in allianceBuff.UpReqBuffs.Keys)
			{
				string type = key;
				string name = fortress.Data.getArString(string.Format("AllianceBuff.{0}_Title", type));
				string color = "fbdb87ff";
				reqs[index].image = unsatisfied;
				if (AllianceExtInfo.AllianceBuffs != null && AllianceExtInfo.AllianceBuffs.ContainsKey(type) 
												&& AllianceExtInfo.AllianceBuffs[type].Lvl >= allianceBuff.UpReqBuffs[type])
				{
					color = "fbdb87ff";
					reqs[index].image = satisfied;
				}
				reqs[index].SetVisible(true);
				reqs[index].txt = string.Format("<color=#{2}>{0} {3}{1}</color>", name, allianceBuff.UpReqBuffs[type],color, fortress.Data.getArString("Common.Lv"));
				index++;
			}
		}
		// Stacks the visible rows downward starting at the heading's y, each sized to its text.
		// For example, with the heading at 400 and a 30 pixel first row, the next visible row goes
		// to 430.
		int y = (int)reqTip.rect.y;
		foreach (var ui in reqs)
		{
			if (ui.isVisible())
			{
				ui.rect.y = y;
				ui.AutoHeight(8);
				y += (int)ui.rect.height;
			}
		}
		return hasQualification;
	}
	
	/// <summary>
	/// Draws inside this view's rect. The particle is rendered only on Repaint events, only when a
	/// camera was found and a particle exists.
	/// </summary>
	public override int Draw()
	{
		GUI.BeginGroup(this.rect);
		foreach (UIObject ui in defaultUIs)
			ui.Draw();
		
		if (allianceBuff.IsTemp)
		{
			foreach (UIObject ui in activeUIs)
				ui.Draw();
		}
		
		detailCon.Draw();
		if (Event.current.type.Equals(EventType.Repaint) && customCamera != null &&  levelUpParticle != null )
		{
			customCamera.Render();
			Graphics.DrawTexture(renderTexRect,  renderTex, mat);	
		}

		GUI.EndGroup();
		return 0;
	}
	
	/// <summary>
	/// Upgrade is allowed only if the alliance level and every required buff level are met. Having
	/// buff requirements but no loaded buff table counts as not met.
	/// </summary>
	private bool IsRequirementsOK()
	{
		if (allianceBuff.UpReqAlLvl > 0)
		{
			if (AllianceExtInfo.instance().Level < allianceBuff.UpReqAlLvl)
			return false;
		}
		if (allianceBuff.UpReqBuffs != null)
		{
			if (AllianceExtInfo.AllianceBuffs == null)
				return false;
			foreach (var key in allianceBuff.UpReqBuffs.Keys)
			{
				string type = key;
				if (!AllianceExtInfo.AllianceBuffs.ContainsKey(type) 
					|| AllianceExtInfo.AllianceBuffs[type].Lvl < allianceBuff.UpReqBuffs[type] )
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Wraps a delegate so lambdas can be passed where ICallable is expected, such as dialog and
/// network callbacks.
/// </summary>
internal class AllianceCallable : ICallable
{
	private System.Func<object[], object> body;
	
	public AllianceCallable(System.Func<object[], object> body)
	{
		this.body = body;
	}
	
	public object Call(object[] args)
	{
		return body(args);
	}
}
