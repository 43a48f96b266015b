/*
 * Shows the victory popup for a defeated alliance boss. OnPush reads a Hashtable holding
 * "allianceBoss" and "campaignType" and fills in the boss icon, the kill description and an
 * optional item reward. The icon is requested over the air with a load handle tagged with iconName
 * and this menu's name, and a later "res loaded" notification whose body matches iconName reloads
 * the texture. Pushing the popup turns off the CampaignMenu scroll list, and CloseMenu turns it
 * back on and opens that menu's result. Update drives the rotating light behind the popup.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;

[Serializable]
public class AllianceWinMenu: PopMenu, IEventHandler
{
	public ComposedUIObj componentScene;
	public Label flag;
	public RotateUI lightBG;
	public ImageNumber WoL;
	public Label labelBack;
	public Label descMark;
	
	public Label iconBack;
	public Label bossIcon;
	public Label descBack;
	public Label congrateLabel;
	public Label bossDescribtion;
	public Label winMark;
	
	public Label topMask;
	
	public ComposedUIObj ChanceReward_con;
	public Button CR_BG;
	public ItemPic CR_Icon;
	public Label CR_title;
	public Label CR_Icon_describle;
	public Label CR_describle;
	public Label reward_Des;
	
	private PVELevel _CurLevelItem;
	private int _CurRewardId;
	private Texture2D iconTex = null;
	private String bossName;	
	public Material matGray;
	public Color grayColor;
	private string iconName;
	private int campaignType;
	
	/// <summary>
	/// Sets up the fixed texts, the light rotation speed and the victory flag texture. grayColor is
	/// reset to opaque white here, replacing any serialized value.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		congrateLabel.txt = Data.getArString("AllianceBoss.Congratulation");
		reward_Des.txt = Data.getArString("AllianceBoss.WillReward");
		lightBG.InitSpeed(32, 1);
		flag.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/pve_victory");
		grayColor = new Color(1,1,1,1);
		btnClose.OnClick = new Action<object>(CloseMenu);
	}
	
	public override void OnPopOver ()
	{
		WoL.Clear();
	}
	
	private void loadOTACallback()
	{
		// Reloads by iconName, the boss icon stored in OnPush.
		iconTex = TextureMgr.instance().LoadTextureByOTA (iconName, "pve_Default", null);
		bossIcon.mystyle.normal.background = iconTex;
	}
	
	/// <summary>
	/// Only "res loaded" is handled, and only when the body names the current icon, so loads of
	/// other resources leave the boss icon alone.
	/// </summary>
	public override void handleNotification (string type, System.Object body)
	{
		switch (type) {
		case "res loaded":
			if (iconName == Global.GetString(body))
				loadOTACallback ();
			break;
		}
	}
	
	public override void OnPush (System.Object param)
	{
		base.OnPush (param);
		
		lightBG.Begin();
		Hashtable data = param as Hashtable;
		BossInfo boss=data["allianceBoss"] as BossInfo;
		// Without a boss the method stops here, after the light has started, and the labels keep
		// whatever an earlier push set.
		if(boss==null)
			return;
		campaignType = Global.INT32(data["campaignType"]);
		iconBack.mystyle.normal.background = PVEManager.instance().GetBackgroundTexture(campaignType);
		ResLoadHandles resLoadHandle = new ResLoadHandles();
		// The lowercased name is both the handle's message type and the key compared in
		// handleNotification, so the two must stay identical.
		iconName = boss.icon.ToLower();
		resLoadHandle.MsgType = iconName;
		resLoadHandle.SetCallBackMenu ("AllianceWinMenu");
		iconTex = TextureMgr.instance().LoadTextureByOTA(iconName, "pve_Default",resLoadHandle);
		bossIcon.mystyle.normal.background = iconTex;
		bossName=Data.getArString(boss.name);
		bossDescribtion.txt=String.Format(Data.getArString("AllianceBoss.BossKilled"),boss.level,bossName);
		
		_CurRewardId = Global.INT32(boss.goodRewards);
		// A reward id of zero means no item reward, so the reward icon is hidden and its texts
		// cleared.
		if(_CurRewardId!=0){
			CR_Icon.SetVisible(true);
			CR_Icon.SetId(_CurRewardId);
			CR_Icon_describle.txt = Data.getArString("itemName.i"+_CurRewardId);
			CR_describle.txt = Data.getArString("itemDesc.i"+_CurRewardId);
		}else{
			CR_Icon.SetVisible(false);
			CR_Icon_describle.txt = "";
			CR_describle.txt = "";
		}
		WoL.SetVisible(true);
		WoL.Init("you   win");
		// The scroll list stays off while this popup is open; CloseMenu re-enables it.
		CampaignMenu menu = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if(menu != null)
			menu.EnableScrollist(false);
	}
	
	public override int Draw ()
	{
		if(!visible)
			return -1;
		// While disabled, only repaint events are drawn, so the popup stays visible but ignores
		// input.
		if(disabled&&Event.current.type!=EventType.repaint)
			return 0;
			
		DrawMask();
		
		Color oldColor = GUI.color;
		Matrix4x4 old = GUI.matrix;
		// The scale is put in front of the current matrix, so m_scale resizes everything drawn
		// below; both the matrix and the colour are restored before returning.
		Matrix4x4 mat = Matrix4x4.Scale(new Vector3(m_scale,m_scale,1));
		GUI.matrix = mat * old;
		GUI.color = m_color;
		
		// The light and componentScene are drawn outside the group, so they use screen coordinates
		// rather than coordinates offset by rect.
		lightBG.Draw();
		GUI.BeginGroup(rect);
			DrawBackground();
			DrawTitle();
			iconBack.Draw();

			topMask.Draw();
			frameLabel.Draw();
			DrawItem();
			btnClose.Draw();
		GUI.EndGroup();
		
		componentScene.Draw();
		
		GUI.color = oldColor;
		GUI.matrix = old;
		return -1;
	}
	
	public override void DrawItem ()
	{
		// The boss icon is drawn with the gray material and grayColor rather than through its
		// label style.
		bossIcon.DrawTex (bossIcon.rect, iconTex, matGray, grayColor);
		descBack.Draw();
		congrateLabel.Draw();
		bossDescribtion.Draw();
		winMark.Draw();
		descMark.Draw();
		
		ChanceReward_con.Draw();
	}
	
	public virtual void CloseMenu (System.Object param)
	{
		MenuMgr.instance.PopMenu(string.Empty);
		
		CampaignMenu menu = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if(menu != null){
			menu.EnableScrollist(true);
			menu.OpenResult();
		}
	}
	
	/// <summary>
	/// Draws the mask tinted half-transparent black, then restores the previous GUI colour.
	/// </summary>
	public override void DrawMask ()
	{
		Color oldColor = GUI.color;
		GUI.color=new Color(0,0,0,0.5f);
		mask.Draw();
		GUI.color = oldColor;
	}
	
	public override void Update ()
	{
		lightBG.Update();
	}
}
