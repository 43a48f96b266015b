/*
 * Detail panel for one research technology. Init clones the requirement panel and routes all four
 * action buttons through buttonHandler by their clickParam strings. updateData takes a TechVO,
 * fills texts, icon and requirements, and computes the instant-research gem price. It then picks a
 * status container: another city researching, this or another tech in the queue, requirements met,
 * buyable missing resources at player level 4 or more, or requirements not met. Draw shows the
 * chosen container plus the live remaining time while this tech is queued. Clear destroys the
 * cloned requirement panel, so Init must run again before drawing.
 */
using UnityEngine;
using System;
using fortress;

[Serializable]
public class TechnologyContent : UIObject {
	public Button btn_back;

	public Label l_title;
	public Label l_icon;
	public Label l_description;
	
	public ComposedUIObj status_con1;
	public Button btn_research;
	
	public Label l_cm_time;

	public ComposedUIObj status_con2;
	public Button btn_cancel;
	public Button btn_speedup;
	public Button btn_instantResearch;
	public Label l_up_status;
	public Label l_up_time;

	public Label l_price;
	
	public ComposedUIObj status_con3;
	public Label l_notmet;
	public Label l_bg;
	
	public ComposedUIObj status_con4;
	public Label l_instanttip;
	
	/// <summary>
	/// These strings are the clickParam values that buttonHandler compares against.
	/// </summary>
	[System.NonSerialized]
	public static string ACTION_RESEARCH = "research";

	[System.NonSerialized]
	public static string ACTION_CANCEL = "cancel";

	[System.NonSerialized]
	public static string ACTION_SPEEDUP = "speed_up";

	[System.NonSerialized]
	public static string ACTION_INSTANT = "Instant";

	[System.NonSerialized]
	public static string ACTION_BUYINSTANT = "BuyInstant";
	
	/// <summary>
	/// Template only; Init instantiates the owned copy in requirecon, which Clear destroys.
	/// </summary>
	public RequireContent clone_requirecon;
	protected RequireContent requirecon;

	/// <summary>
	/// Null until updateData chooses a container; Draw skips it while null.
	/// </summary>
	public ComposedUIObj cur_statuc_con;
	
	public Boo.Lang.ICallable f_click_callBack;
	protected UnityScript.Lang.Array requirements;
	
	protected TechVO tvo;
	protected bool req_ok;
	
	public Label crossIcon;

	/// <summary>
	/// Gem price last shown by calculateGems; buttonHandler sends it with the instant research
	/// request.
	/// </summary>
	private int sumdiscount = 0;

	public override void Awake()
	{
		base.Awake();
		Init();
	}
	
	public override void Init() 
	{
		requirecon = (RequireContent)GameObject.Instantiate(clone_requirecon);
		requirecon.rect.y = 285;

		btn_research.clickParam = TechnologyContent.ACTION_RESEARCH;
		btn_speedup.clickParam = TechnologyContent.ACTION_SPEEDUP;
		btn_cancel.clickParam = TechnologyContent.ACTION_CANCEL;
		btn_instantResearch.clickParam = TechnologyContent.ACTION_INSTANT;
		// All four buttons share one delegate; buttonHandler dispatches on each button's
		// clickParam.
		btn_research.OnClick = btn_cancel.OnClick = btn_speedup.OnClick = btn_instantResearch.OnClick = new Action<object>(delegate(object param) {
 			buttonHandler(param);
		});
		
		btn_cancel.txt = Data.getArString("Common.Cancel");
		btn_speedup.txt = Data.getArString("Common.Speedup");
		btn_research.txt = Data.getArString("Common.Research");
		btn_instantResearch.txt = Data.getArString("OpenAcademy.InstantResearch");

		requirecon.Init();

		l_up_status.SetVisible(false);
		btn_cancel.SetVisible(false);
		l_icon.useTile = true;
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		btn_back.Draw();
		l_title.Draw();
		l_icon.Draw();
		l_description.Draw();

		// queueStatus is set only when this tech heads the research queue, so the remaining-time
		// text is rebuilt every Draw only in that case.
		if(tvo != null && tvo.queueStatus != null)
		{
			l_up_time.txt = Data.getArString("Common.TimeRemining")+Global.timeFormatStr(tvo.queueStatus.timeRemaining);
		}

		if(cur_statuc_con)
			cur_statuc_con.Draw();
		
		requirecon.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void Update()
	{
		requirecon.Update();
	}
	
	public virtual void updateData(object param) 
	{
		// The back button is rebound on every update and forwards to f_click_callBack through
		// onClick.
		btn_back.OnClick = new Action<object>(delegate(object param_1) { 			
			onClick(param_1);
		});

		// A falsy param keeps the previously shown tvo, so updateData(null) refreshes the current
		// tech. With no tech yet, it returns after only rebinding the back button.
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(param))
			tvo = param as TechVO;
		
		if(tvo == null)
			return;
		
		requirements = Research.instance().getTechnologyRequirements(tvo);
		requirecon.showRequire(requirements);
		tvo.need_time = Research.getResearchAloneTime(tvo.tid, tvo.level);
		
		l_description.txt = tvo.description;
		l_title.txt = tvo.name + " (" +Data.getArString("Common.Lv")+ tvo.level +")";
		l_cm_time.txt = Data.getArString("Common.Time")+":"+ Global.timeFormatStr(tvo.need_time);

		l_icon.tile.spt = TextureMgr.instance().ResearchSpt();
		l_icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting(tvo.texturePath, TextureType.MAIN_MENU);
		
		req_ok = requirecon.req_ok;
		// Price without any resource cost (count 0); the buy branch below recomputes it with the
		// missing resources.
		calculateGems(tvo.tid, tvo.level, 0);
		
		btn_instantResearch.txt = Data.getArString("OpenAcademy.InstantResearch");
		// The requirement panel is hidden from level 10 upward.
		requirecon.SetVisible((tvo.level < 10 ));

		int curCityId = GameMain.instance().getCurCityId();
		Research.ResearchQueueElement ele = Research.instance().getItemAtQueue(0, curCityId) as Research.ResearchQueueElement;
		bool otherCityIsResearching = Research.instance().otherCityIsResearching(tvo.tid);

		// Cleared first so a stale queue entry is never drawn when this tech is no longer at the
		// queue head.
		tvo.queueStatus = null;
		
		// The branch order sets the priority: another city researching, then the queue head, then
		// met requirements, then buying missing resources, else not met.
		if(otherCityIsResearching)
		{
			cur_statuc_con = status_con3;
			setStatusConData(5);
		}
		else if(ele != null)
		{
			if(ele.id == tvo.tid)
			{
				cur_statuc_con = status_con2;
				tvo.queueStatus = ele;
				setStatusConData(2);
			}
			else
			{
				cur_statuc_con = status_con3;
				setStatusConData(4);				
			}
		}
		else if(req_ok)
		{
			cur_statuc_con = status_con1;
			btn_research.rect.x = 100;
			// Instant research and its price appear only for player level 4 and above.
			if(Player.getInstance().playerVO.level >= 4)
			{
				btn_instantResearch.SetVisible(true);
				l_price.SetVisible(true);
				btn_instantResearch.clickParam = ACTION_INSTANT;
			}
			else
			{
				btn_instantResearch.SetVisible(false);
				l_price.SetVisible(false);
			}
			
			l_cm_time.rect.x = btn_research.rect.x;
			l_price.rect.x = btn_instantResearch.rect.x;
			setStatusConData(1);
		}
		else if(requirecon.CanBuy() && Player.getInstance().playerVO.level >= 4)
		{
			btn_research.rect.x = 100;
			btn_instantResearch.clickParam = ACTION_BUYINSTANT;
			btn_instantResearch.txt = Data.getArString("ModalBuild.InstantUpgrade");
			btn_instantResearch.SetVisible(true);
			l_price.SetVisible(true);
			
			l_cm_time.rect.x = btn_research.rect.x;
			l_price.rect.x = btn_instantResearch.rect.x;
			
			calculateGems(tvo.tid, tvo.level, requirecon.TotalResourceNeed());
			l_instanttip.txt = Data.getArString("ModalBuild.InstantDesc");
			cur_statuc_con = status_con4;
		}
		else
		{
			btn_instantResearch.SetVisible(false);
			l_price.SetVisible(false);
			cur_statuc_con = status_con3;
			setStatusConData(3);
		}
		setCrossIconVisible();
	}	
	
	/// <summary>
	/// Reads the research rate from shop_params, and a non-positive rate becomes 1. Only for 0 &lt;
	/// rate &lt; 1 are the full and discounted prices compared. When the full price is higher, both
	/// are shown with the discounted one in yellow, e.g. 100 and 80 give "100
	/// &lt;color=#fbfe0e&gt;80&lt;/color&gt;", and the cross icon is shown. Otherwise the single
	/// equal price is used. For rate 1 or more only the discounted formula is used.
	/// </summary>
	private void calculateGems(int techTypeId, int techLevel, long count)
	{
		HashObject seed = GameMain.instance().getSeed();
		float rate = (float)Global.DOUBLE(Global.getValue(seed["shop_params"]["buy_upgrade_rate_research"]) as string);
		if(rate <= 0)
			rate = 1;
		int discount = 0;
		sumdiscount = 0;
		
		if(rate > 0 && rate < 1)
		{
			discount = Research.instance().getInstantResearchGold(techTypeId, techLevel) + Utility.instance().CalResourceGems(count);
			sumdiscount = Research.instance().getInstantResearchGoldDiscount(techTypeId, techLevel) + Utility.instance().CalResourceToGems(count, rate);
			if(discount > sumdiscount)
			{	
				l_price.txt = string.Format("{0}  <color=#fbfe0e>{1}</color>", discount, sumdiscount+"");
				// Positions the cross from the label's right edge back by the drawn text width,
				// then shifted by the label image width.
				crossIcon.rect.x = l_price.rect.x + l_price.rect.width - l_price.GetWidth() + l_price.image.width;
				crossIcon.rect.y = l_price.rect.y;
				crossIcon.SetVisible(true);
			}
			else
			{
				sumdiscount = discount;
				l_price.txt = string.Format("{0}", sumdiscount);
				crossIcon.SetVisible(false);
			}
		}
		else
		{
			sumdiscount = Research.instance().getInstantResearchGoldDiscount(techTypeId, techLevel) + Utility.instance().CalResourceToGems(count, rate);
			l_price.txt = string.Format("{0}", sumdiscount);
			crossIcon.SetVisible(false);
		}
	}

	/// <summary>
	/// Can only hide the cross, when the price label is hidden; it never shows it.
	/// </summary>
	private void setCrossIconVisible()
	{
		if(crossIcon.isVisible())
			crossIcon.SetVisible(l_price.isVisible());
	}
	
	/// <summary>
	/// Index meanings: 1 needs no text, 2 currently researching, 3 top level at level 10 or
	/// requirements not met, 4 another research occupies the queue, 5 researching in another city.
	/// </summary>
	protected virtual void setStatusConData(int conIndex)
	{
		switch(conIndex)
		{
		case 1:
			break;
		case 2:
			l_up_status.txt = Data.getArString("OpenAcademy.CurrentlyResearching");
			break;
		case 3:
			if(tvo != null && tvo.level == 10)
				l_notmet.txt = Data.getArString("OpenAcademy.TopLevel");
			else
				l_notmet.txt = Data.getArString("OpenAcademy.ReqNotMet");
			break;
		case 4:
			l_notmet.txt = Data.getArString("OpenAcademy.ReseachAtOneTime");
			break;
		case 5:
			l_notmet.txt = Data.getArString("OpenAcademy.ReseachAtOtherCity");
			break;
		}
	}

	/// <summary>
	/// Cancel does nothing. Speed-up opens SpeedUpMenu with the current city's queue head. Both
	/// instant actions request the next level at the shown sumdiscount price, and the end sound
	/// plays after the callback.
	/// </summary>
	protected virtual void buttonHandler(object param)
	{
		if(object.Equals(param, TechnologyContent.ACTION_RESEARCH))
		{
			Research.instance().upgrade(tvo.tid, tvo.level+1);
		}
		else if(object.Equals(param, TechnologyContent.ACTION_CANCEL))
		{
			return;
		}
		else if(object.Equals(param, TechnologyContent.ACTION_SPEEDUP))
		{
			int curCityId = GameMain.instance().getCurCityId();
			Research.ResearchQueueElement ele = Research.instance().getItemAtQueue(0, curCityId) as Research.ResearchQueueElement;
			
			MenuMgr.instance.PushMenu("SpeedUpMenu", ele, "trans_pop");
		}
		else if(object.Equals(param, TechnologyContent.ACTION_INSTANT))
		{
			Research.instance().instantResearch(tvo.tid, tvo.level+1, new CallableHandler(playEndSound), 0, sumdiscount);
		}
		else if(object.Equals(param, TechnologyContent.ACTION_BUYINSTANT))
		{
			Research.instance().instantResearch(tvo.tid, (tvo.level+1), new CallableHandler(playEndSound), 0, sumdiscount);
		}
	}

	/// <summary>
	/// Invoke looks playSound up by name, so renaming playSound silently stops the sound; the 1.5 s
	/// delay runs on this component.
	/// </summary>
	private void playEndSound()
	{
		this.Invoke("playSound", 1.5f);		
	}

	private void playSound()
	{
		SoundMgr.instance().PlayEffect("end_construction", false);
	}

	/// <summary>
	/// The click argument is ignored; the callback is always called with an empty argument array.
	/// </summary>
	private void onClick(object param)
	{
		if(f_click_callBack != null)
			f_click_callBack.Call(new object[0]);
	}
	
	/// <summary>
	/// After Clear, requirecon is null, so Draw and Update would fail until Init runs again.
	/// </summary>
	public override void Clear()
	{
		requirecon.Clear();
		TryDestroy(requirecon);
		requirecon = null;
	}
}
