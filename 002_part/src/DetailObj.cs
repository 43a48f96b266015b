/*
 * Shows the detail page of a battle report inside a scroll view. setData takes a Hashtable whose
 * "header" and "data" entries are HashObjects, stores them and the report type, empties the scroll
 * view and calls renderDetail. renderDetail rebuilds every label's text and height from the "fght"
 * data: attacker rows from "s1" and defender rows from "s0". It then re-adds the widgets to the
 * scroll view in display order and lays them out. For some boss battles it also adds a button
 * whose handler posts a help request to alliance chat using the report's "lid".
 */
using System;
using UnityEngine;
using System.Collections;
using fortress;

[Serializable]
public class DetailObj	: UIObject
{
	public Label labelAttackerHeader;
	public Label labelAttackerTitle;
	public Label labelDefenderHeader;
	public Label labelDefenderTitle;
	public Label divideLine1;
	public Label divideLine2;
	public Label bgAttacker;
	public Label bgDefender;
	public Label titleAttackerTroop;
	public Label titleAttackerFought;
	public Label titleAttackerSurvive;
	public Label allianceWarAttackerSummary;
	public ComposedUIObj componentAttacker;
	public Label allianceWarDefenderSummary;
	public ComposedUIObj componentDefender;
	public ComposedUIObj componentARow;
	public ComposedUIObj componentDRow;
	public Label attackerKilled;
	public Label attackerSurvived;
	public Label attackerSurvivedRed;
	public Label defenderKilled;
	public Label defenderSurvived;
	public Label defenderSurvivedRed;
	public Label titleDefenderTroop;
	public Label titleDefenderFought;
	public Label titleDefenderSurvive;
	public Label contentAttacker;
	public Label contentDefender;
	public ScrollView scrollView;
	public Button btnHelp;
	
	
	/// <summary>
	/// Set by setData and read by renderDetail and ReqAllianceHelp; both assume setData has run.
	/// </summary>
	private HashObject g_header;
	private HashObject g_data;
	/// <summary>
	/// Smallest height, in pixels, given to each side's unit columns, so a short list still fills
	/// 105.
	/// </summary>
	public int g_defaultHeight=105;
	/// <summary>
	/// Written only when the header carries "reportType"; otherwise the value from the previous
	/// report is kept.
	/// </summary>
	private int g_marchStatus;
	public override void Init (
		)
	{
		labelAttackerHeader.Init();
		labelAttackerTitle.Init();
		labelDefenderHeader.Init();
		labelDefenderTitle.Init();
		divideLine1.Init();
		divideLine2.Init();
		bgAttacker.Init();
		bgDefender.Init();
		titleAttackerTroop.Init();
		titleAttackerFought.Init();
		titleAttackerSurvive.Init();
		titleDefenderTroop.Init();
		titleDefenderFought.Init();
		titleDefenderSurvive.Init();
		contentAttacker.Init();
		contentDefender.Init();
		attackerKilled.Init();
		attackerSurvived.Init();
		defenderKilled.Init();
		defenderSurvived.Init();
		scrollView.Init();
		btnHelp.Init();
		btnHelp.txt = Data.getArString("Common.InviteAlliance");
		btnHelp.changeToBlue();
		btnHelp.OnClick = new Action(ReqAllianceHelp);
		
	}
	
	/// <summary>
	/// Builds the chat text from "lid", then appends ":level:name" when the current alliance boss
	/// has both. The boss group is lid divided by 1000 in integer math, e.g. lid 12001 gives group
	/// 12. The text goes over the chat socket when that is enabled and initialised, and through
	/// ChatData otherwise. The button then turns grey.
	/// </summary>
	private void ReqAllianceHelp (
		)
	{
		bool bAllianceHelp=true;
		string Content = Global.GetString(g_data["lid"].Value);
		int nBossGroup=Global.INT32(g_data["lid"].Value)/1000;
		HashObject objHash_curBoss=PVEManager.instance().getCurAllianceBoss(nBossGroup);
		if(objHash_curBoss!=null && 
			objHash_curBoss["level"]!=null && 
			objHash_curBoss["name"]!=null)
		{
			Content +=  ":";
			Content +=  Global.GetString(objHash_curBoss["level"]);
			Content +=  ":";
			Content +=  Global.GetString(objHash_curBoss["name"]);
		}
		if(Data.bChatSocket && 
			SocketConnect.getInstance() != null &&
			SocketConnect.getInstance().m_bInitOK == bAllianceHelp)
			SocketConnect.getInstance().sendChatWithAddition("alliance",Content,"alliance_boss");
		else
			ChatData.getInstance().sendChatWithAddition("alliance",Content,"alliance_boss");
		btnHelp.changeToGrey();
	}
	
	public override int Draw (
		)
	{
		GUI.BeginGroup(rect);
		scrollView.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void Update (
		)
	{
		scrollView.Update();
	}
	
	public virtual void setData (
		object _data
		)
	{
		g_header = (_data as Hashtable)["header"] as HashObject;
		g_data = (_data as Hashtable)["data"] as HashObject;
		// Without this key g_marchStatus is not reset, so the winner check in renderDetail uses
		// the earlier report's status.
		if(g_header["reportType"]!=null)
			g_marchStatus = (Global.INT32(g_header["reportType"]));
		// Clearing first matters because renderDetail appends the widgets again on every call.
		scrollView.clearUIObject();
		scrollView.MoveToTop();
		renderDetail();
	}
	/// <summary>
	/// Returns the defender title text, which setData ignores.
	/// </summary>
	private string renderDetail (
		)
	{
		UnityScript.Lang.Array keys0 = _Global.GetObjectKeys(g_data["fght"]["s0"]);
		UnityScript.Lang.Array keys1 = _Global.GetObjectKeys(g_data["fght"]["s1"]);
		UnityScript.Lang.Array resultarr = new UnityScript.Lang.Array();
		int i=0;
		titleAttackerTroop.txt = Data.getArString("Common.Troops");
		titleAttackerFought.txt = Data.getArString("Common.Fought");
		titleAttackerSurvive.txt = Data.getArString("Common.Survived");
		titleDefenderTroop.txt = Data.getArString("Common.Troops");
		titleDefenderFought.txt = Data.getArString("Common.Fought");
		titleDefenderSurvive.txt = Data.getArString("Common.Survived");
		labelAttackerHeader.txt = (Data.getArString("Common.Attackers") as string).ToUpper();
		UnityScript.Lang.Array splitedArr=new UnityScript.Lang.Array();
		int[] attackstatusArr = new int[2];
		bool bpvetimeattack=false;
		String lid;
		bool bIsTimePeriodPVELevel;
		// A boss attack is a lid that is not a time-period level and whose last three characters
		// are "001", e.g. "12001". Substring needs a lid of at least three characters.
		if(g_data["lid"] != null)
		{
			lid = g_data["lid"].Value.ToString();			
			bIsTimePeriodPVELevel = PVEManager.instance().isTimePeriodLevel(Global.INT64(lid));
			if(!bIsTimePeriodPVELevel)
			{
				if(lid.Substring(lid.Length-3, 3) == "001")
					bpvetimeattack = true;
			}
		}
		
		// A named attacker shows as "(name)", with " - (x,y)" added unless this is a boss attack,
		// the x coordinate is missing, or the report is an alliance war. An unnamed attacker shows
		// the Enemy text in parentheses.
		if(g_header["atknm"] != null && !object.Equals(g_header["atknm"].Value, string.Empty))
		{
			attackstatusArr[0]=1;
			splitedArr.push("(");
			splitedArr.push(g_header["atknm"].Value);
			splitedArr.push(")");
			if(!bpvetimeattack && g_header["atkxcoord"] != null && g_header["atkxcoord"].Value!= null && g_data["awar"] == null)
				splitedArr.push(" - ("+g_header["atkxcoord"].Value+","+g_header["atkycoord"].Value+")");
		}
		else
		{
			attackstatusArr[0]=0;
			splitedArr.push("(");
			splitedArr.push(Data.getArString("Common.Enemy"));
			splitedArr.push(")");
		}
		resultarr.push( splitedArr.join(string.Empty));
		
		// The attacker is marked winner for winner 1 or 2, but only while the march status is
		// below 100.
		if((Global.INT32(g_data["winner"]) ==1 || Global.INT32(g_data["winner"]) ==2) && g_marchStatus < 100)
		{
			resultarr.push("- "+Data.getArString("Common.Winner") +"\n");
			attackstatusArr[1]=1;
		}
		else
		{
			resultarr.push( string.Empty+"\n");
			attackstatusArr[1]=0;
		}
		labelAttackerTitle.txt = resultarr.join(string.Empty);
		string key1;
		string unitkey1;
		int count0;
		int count1;
		// The four column strings all start with one newline and gain one line per unit, so line n
		// lines up across the name, fought and survived columns.
		string unitName ="\n";
		   string totalDef ="\n";
		   string remainDef ="\n";
		string remainDef_RedFlag="\n";
		UnityScript.Lang.Array keys10=new UnityScript.Lang.Array();	
		for(int j=0;j<keys1.length;j++)
		{
			// The group key with its "r" removed is passed as the first argument of every name
			// lookup in that group.
			int celeb0= Global.INT32(Convert.ToString(keys1[j]).Replace("r",string.Empty));
			keys10 = _Global.GetObjectKeys(g_data["fght"]["s1"][Convert.ToString(keys1[j])]);
			for(int k=0;k<keys10.length;k++)
			{
				key1 = Convert.ToString(keys10[k]);
				count0 = Global.INT32(g_data["fght"]["s1"][Convert.ToString(keys1[j])][key1][Global.ap+"0"]);
				// Units that started with zero are left out of all four columns.
				if(count0==0)
				{
					continue;
				}
				// The first character of the unit key is dropped. Walls.isIncludedUnit then picks
				// a "fortName.f" or "unitName.u" lookup.
				unitkey1 = key1.Substring(1, key1.Length-1);
				if(Walls.instance().isIncludedUnit(Global.INT32(unitkey1)))
					unitName+=Data.getArString(celeb0, "fortName.f"+unitkey1) + "\n";
				else
					unitName+=Data.getArString(celeb0, "unitName.u"+unitkey1) + "\n";
				totalDef+=(count0).ToString() + "\n";
				count1 =Global.INT32(g_data["fght"]["s1"][Convert.ToString(keys1[j])][key1][Global.ap+"1"]);
				// Each unit's survivor count goes into exactly one column: the plain one when
				// nothing was lost, the red one otherwise, with a blank line in the other. E.g.
				// 100 fought and 60 left puts 60 in the red column.
				if(count0 == count1){
					remainDef+=(count1).ToString()+"\n";
					remainDef_RedFlag+="\n";
				}else{
					remainDef_RedFlag+=(count1).ToString()+"\n";
					remainDef+= "\n";
				}
			}
		}
		// The height is measured from the names at width 350 and raised to g_defaultHeight if
		// smaller. It is then applied to every column and the container so they stay the same
		// height.
		int height0 =(int) contentAttacker.mystyle.CalcHeight(new GUIContent (unitName), 350);
		if(height0 < g_defaultHeight)
			height0 = g_defaultHeight;
		contentAttacker.txt = unitName;
		contentAttacker.rect.height = height0;
		attackerKilled.txt = totalDef;
		attackerKilled.rect.height = height0;
		attackerSurvived.txt = remainDef;
		attackerSurvived.rect.height = height0;
		attackerSurvivedRed.txt = remainDef_RedFlag;
		attackerSurvivedRed.rect.height = height0;
		componentAttacker.rect.height = height0;
		//Alliance War
		if(g_data["awar"]!=null)
		{
			// "wall_hp" entry 0 is the maximum and entry 1 is what remains. The loss shown is the
			// difference, e.g. 5000 - 3200 = 1800. When both are zero a separate text is shown
			// instead.
			int HP=Global.INT32(g_data["awar"]["wall_hp"][Global.ap+1]);
			int max_HP = Global.INT32(g_data["awar"]["wall_hp"][Global.ap+0]);
			allianceWarAttackerSummary.txt = Data.getArString("Battlerecord.destroy");
			allianceWarAttackerSummary.SetVisible(true);
			
			string summaryNumber = string.Format(Data.getArString("Battlepop.citywalllost"),(max_HP-HP));
			if ((max_HP == 0) && (HP == 0))
				summaryNumber = Data.getArString("Battlerecord.citywallzero");
				
			allianceWarDefenderSummary.txt = summaryNumber;
			allianceWarDefenderSummary.SetVisible(true);
		}
		else
		{
			allianceWarAttackerSummary.SetVisible(false);
			allianceWarDefenderSummary.SetVisible(false);
		}

		// Widgets are added in the order they appear on screen; AutoLayout at the end stacks them.
		scrollView.addUIObject(labelAttackerHeader);
		scrollView.addUIObject(labelAttackerTitle);
		scrollView.addUIObject(allianceWarAttackerSummary);
		scrollView.addUIObject(componentARow);
		scrollView.addUIObject(componentAttacker);
		scrollView.addUIObject(divideLine1);
		
		labelDefenderHeader.txt = (Data.getArString("Common.Defenders") as string).ToUpper();
		resultarr.clear();
		bool isMonsterExceptLast=false;
		bool isIndunSubject=false;
		// In a boss attack the defender title is the attack-again text when winner is 0 or 2;
		// otherwise it is blank. isIndunSubject needs header "battle" equal to 1.
		if(bpvetimeattack)
		{
			if(g_header!=null && g_header["battle"]!=null && Global.INT32(g_header["battle"]) == 1)
				isIndunSubject = true;
			if(g_data["winner"]!=null && (Global.INT32(g_data["winner"])==0 || Global.INT32(g_data["winner"])==2))
			{
				resultarr.push(Data.getArString("AllianceBoss.AttackAgain")+"\n");
				isMonsterExceptLast=true;
			}
			else
				resultarr.push("\n");
		}
		else
		{
			// Outside boss attacks the defender name is read directly, and " - Winner" is added
			// when winner is 0.
			resultarr.push(g_header["defnm"].Value );
			if(g_data["winner"]!=null &&  Global.INT32(g_data["winner"])==0)
				resultarr.push( " - "+Data.getArString("Common.Winner")+"\n");
			else
				resultarr.push("\n");
		}
		labelDefenderTitle.txt = resultarr.join(string.Empty);
		unitName ="\n";
		totalDef ="\n";
		remainDef ="\n";
		remainDef_RedFlag="\n";
		UnityScript.Lang.Array keys00c=new UnityScript.Lang.Array();
		// A report type above 100 shows "???" in place of the defender's units.
		if(g_header["reportType"]!=null && Global.INT32(g_header["reportType"]) > 100)
		{
			unitName +="???";
			totalDef+="???";
			remainDef+="???"+"\n";
			remainDef_RedFlag+="\n";
		}
		else
		{
			for(int j=0;j<keys0.length;j++)
			{
				int celeb0= Global.INT32(Convert.ToString(keys0[j]).Replace("r",string.Empty));
				keys00c = _Global.GetObjectKeys(g_data["fght"]["s0"][Convert.ToString(keys0[j])]);
				UnityScript.Lang.Array heightArr=new UnityScript.Lang.Array();
				int height00=0;
				for(i=0;i<keys00c.length;i++)
				{
					key1 = Convert.ToString(keys00c[i]);
					count0 = Global.INT32(g_data["fght"]["s0"][Convert.ToString(keys0[j])][key1][Global.ap+"0"]);
					if(count0==0)
					{
						continue;
					}
					unitkey1 = key1.Substring(1, key1.Length-1);						
					if(Walls.instance().isIncludedUnit(Global.INT32(unitkey1)))
						unitName+=Data.getArString(celeb0, "fortName.f"+unitkey1) + "\n";
					else
						unitName+=Data.getArString(celeb0, "unitName.u"+unitkey1) + "\n";
					totalDef+=(count0).ToString() + "\n";
					count1 =Global.INT32(g_data["fght"]["s0"][Convert.ToString(keys0[j])][key1][Global.ap+"1"]);
					if(count0 == count1){
						remainDef+=(count1).ToString()+"\n";
						remainDef_RedFlag+="\n";
					}else{
						remainDef_RedFlag+=(count1).ToString()+"\n";
						remainDef+= "\n";
					}					
				}
				// A blank line closes each defender group, so groups are separated in every
				// column.
				unitName+="\n";
				totalDef+=string.Empty+"\n";
				remainDef+=string.Empty+"\n";
				remainDef_RedFlag+=string.Empty+"\n";
				height00=(int) contentDefender.mystyle.CalcHeight(new GUIContent (unitName), 350);
				heightArr.Add(height00);
				titleDefenderFought.txt = Data.getArString("Common.Fought");
				titleDefenderSurvive.SetVisible(true);
			}
		}
		int height1 =(int) contentDefender.mystyle.CalcHeight(new GUIContent (unitName), 350);
		if(height1 < g_defaultHeight)
			height1 = g_defaultHeight;
		// The boss help case uses a fixed height of 215 for the defender columns, and only in that
		// case is the help button added below.
		if( bpvetimeattack && isMonsterExceptLast && isIndunSubject )
			height1 = 215;
		
		contentDefender.rect.height = height1;
		contentDefender.txt = unitName;
		defenderKilled.rect.height = height1;
		defenderKilled.txt = totalDef;
		defenderSurvived.rect.height = height1;
		defenderSurvived.txt = remainDef;
		defenderSurvivedRed.rect.height = height1;
		defenderSurvivedRed.txt = remainDef_RedFlag;
		
		
		componentDefender.rect.height = height1;
		scrollView.addUIObject(labelDefenderHeader);
		scrollView.addUIObject(labelDefenderTitle);
		scrollView.addUIObject(allianceWarDefenderSummary);
		scrollView.addUIObject(componentDRow);		
		scrollView.addUIObject(componentDefender);
		scrollView.addUIObject(divideLine2);
		if( bpvetimeattack && isMonsterExceptLast && isIndunSubject )
			scrollView.addUIObject(btnHelp);
		scrollView.AutoLayout();
		return resultarr.join(string.Empty);
	}
}
