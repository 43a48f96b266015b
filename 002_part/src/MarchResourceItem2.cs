/*
 * A list row that binds either a Barracks.TroopInfo or a ResourceVO and keeps a slider, a numeric
 * text field and a name label showing the same selected amount. SetRowData sets the icon, labels
 * and slider range from the bound object. Slider moves, each edit and finished input all go
 * through valueChangedFunc, which writes selectNum back into the bound object and reports
 * ITEM_ACTION to handlerDelegate. Init wires the text-field callbacks and calls slider.Init(100),
 * and SetRowData re-initialises the slider from the data. Going over the slider limit fades a red
 * frame in and out.
 */
using UnityEngine;
using System.Collections;
using System;
using fortress;

[Serializable]
public class MarchResourceItem2 : ListItem
{
	public Texture2D texture_line;
	public Label    l_img;
	public Label    l_name;
	
	public InputText input_number;	
	public Slider    slider;
	public Label l_min;
	public Label l_max;
	
	public Label residueTip;
	public Label residue;
	public Label actionTip;
    public Label redFrame;
	
	/// <summary>
	/// Prefix for the max label; cleared by Init and SetRowData, then set only for resource rows.
	/// </summary>
	public string formatMax;
	
	/// <summary>
	/// True while ShowRedFrame runs, so repeated over-limit events don't start a second fade.
	/// </summary>
	private bool isShowRedFrame = false;

    /// <summary>
    /// Action name sent to handlerDelegate on value changes; SetRowData picks it by data type.
    /// </summary>
    protected string    ITEM_ACTION = string.Empty;
	
	/// <summary>
	/// Bound row object whose selectNum is written back whenever the value changes.
	/// </summary>
	public object data = null;
    public Color redFrameColor = Color.red;
    [System.NonSerializedAttribute]
    static public int currentMarchType = 0;
    protected string tname = string.Empty;

	
	/// <summary>
	/// Lets the limit follow the current selection when it is higher, e.g. selectNum 120 with limit
	/// 100 sets 120, so the limit never sits below the selection. Resource rows are left alone.
	/// </summary>
	public virtual void UpdateTroopLimit()
	{
		Barracks.TroopInfo info = data as Barracks.TroopInfo;
		if(info != null)
		{
			if(info.selectNum > info.limit)
				slider.SetLimit(info.selectNum);
			else
				slider.SetLimit(info.limit);
		}
	}

	public override int Draw()
	{
		// Child positions are relative to rect from here until EndGroup.
		GUI.BeginGroup(rect);
		
		drawTexture(texture_line, 0, 140, 550, 17);
		l_img.Draw();		
		l_name.Draw();
		
		input_number.Draw();
		slider.Draw();
		l_min.Draw();
		l_max.Draw();
		
		// Donation labels may be absent, so each is null-checked.
		foreach(Label item in (new Label[]{residueTip, residue, actionTip}))
		{
			if(item != null) item.Draw();	
		}

        if(redFrame != null && redFrame.visible)
        {
            // Only the frame is tinted; the colour is reset so later GUI calls draw untinted.
            GUI.color = redFrameColor;
            redFrame.Draw();
            GUI.color = Color.white;
        }
		
		GUI.EndGroup();
		return 0;
	}

	public override void Init()
	{
		input_number.type = TouchScreenKeyboardType.NumberPad;
		input_number.filterInputFunc = handlerFilterInputFunc;
		input_number.inputDoneFunc   = handlerInputDoneFunc;
		input_number.startInput      = handlerStartInputFunc;
		input_number.endInput        = handlerEndInputFunc;		
		input_number.Init();
		
		formatMax = string.Empty;
		slider.Init(100);

        if (redFrame != null) redFrame.SetVisible(false);
	}

	public virtual void ShowDonateTips(bool show, string format)
	{
		formatMax = format;
		if(residueTip != null)
		{
			residueTip.SetVisible(show);
			residueTip.txt = Data.getArString("AllianceDonation.ResourceRemained");
		}
		if(actionTip != null)
		{
			actionTip.SetVisible(show);
			actionTip.txt = Data.getArString("AllianceDonation.ResourceDonated");
		}
		
		if(residue != null)	residue.SetVisible(show);
		l_max.SetVisible(!show);
		l_min.SetVisible(!show);
	}

	public override void SetRowData(object obj)
	{
		l_min.txt = "0";		
		data = obj;
		slider.valueChangedFunc = new DelegateCallable(valueChangedFuncForSlider);
		slider.touchDownFunc    = new DelegateCallable(touchDownFunc);
		slider.overLimitFunc    = new DelegateCallable(overLimitFunc);
		formatMax = string.Empty;

		if((obj as Barracks.TroopInfo) != null)
		{
			Barracks.TroopInfo tinfo = obj as Barracks.TroopInfo;
			l_img.useTile = true;
			l_img.tile.spt = TextureMgr.instance().UnitSpt();
			l_img.tile.name = TextureConfig.instance().LoadTileNameFromSetting(tinfo.troopTexturePath, TextureType.BUILDING);
			tname = tinfo.troopName;
            // The shown amount is capped at owned, e.g. selectNum 50 with owned 30 shows 30.
            long owned = tinfo.owned, selectNum = tinfo.selectNum;
            selectNum = selectNum > owned ? owned : selectNum;
            updateName(selectNum);
			// formatMax is still empty for troops, so this reads as a space and the owned count.
			l_max.txt  = formatMax + " " + owned;
			slider.Init(owned);
			if(tinfo.selectNum > tinfo.limit)
				this.slider.SetLimit(tinfo.selectNum);
			else
				this.slider.SetLimit(tinfo.limit);
			
			ITEM_ACTION = "march_troop_select";
		}
		else if((obj as ResourceVO) != null)
		{
			l_img.useTile = true;
			l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
			l_img.tile.name = "icon_rec" + (data as ResourceVO).id;
			formatMax = Data.getArString("AllianceDonation.ResourceCanStillDonateToday");
			tname = (data as ResourceVO).name;
			updateName((data as ResourceVO).selectNum);
			// With a residue label the row shows the owned amount and the daily limit; without it
			// the max label shows only available.
			if(residue != null)
			{
				residue.txt = Global.NumSimlify((data as ResourceVO).owned);
				l_max.txt = formatMax + " " +  Global.NumSimlify((data as ResourceVO).limited);
			}
			else l_max.txt = (data as ResourceVO).available + "";
			
			slider.Init((data as ResourceVO).available);
			
			ITEM_ACTION = "march_resource_select";
		}
		
		if((obj as ResourceVO) != null)slider.SetCurValue((data as ResourceVO).selectNum);
		else slider.SetCurValue((long)(data as Barracks.TroopInfo).selectNum);
	}

    protected virtual void valueChangedFuncForSlider(long v)
	{
		valueChangedFunc(v);
		input_number.setKeyboardTxt("" + v);
	}

	protected virtual void valueChangedFunc(long v)
	{
		if(data != null)
		{
			if(data is Barracks.TroopInfo) (data as Barracks.TroopInfo).selectNum = (int)v;
			else if(data is ResourceVO) (data as ResourceVO).selectNum = v;
			
			updateName(v);
			// Residue shows what remains after taking v, e.g. owned 5000 and v 1200 gives 3800
			// before NumSimlify formatting.
			if(residue != null && data is ResourceVO) residue.txt = Global.NumSimlify((data as ResourceVO).owned - v);
		}
		
		if(handlerDelegate != null)
			handlerDelegate.handleItemAction(ITEM_ACTION, data);
	}

	protected virtual void touchDownFunc(bool down, Slider slider)
	{
		// Press and release are reported with this row, not data, as the payload.
		if(handlerDelegate != null)
			if(down) handlerDelegate.handleItemAction("TouchDownSlider", this);
			else handlerDelegate.handleItemAction("TouchUpSlider", this);
	}

	protected virtual void overLimitFunc(Slider slider)
	{
        // Checked here because ShowRedFrame uses redFrame directly.
        if (redFrame != null) StartCoroutine(ShowRedFrame());
	}

	protected virtual void updateName(long v)
	{
		l_name.txt = tname;
		input_number.txt = "" + v;
	}

	public override void SetScrollPos(int pos, int listHeight)
	{
		// Graphics drawing is on only when the row is fully visible: rect.y 300, height 80, pos
		// 250 and listHeight 120 give a bottom of 130, which is over 120, so it is turned off.
		if(l_img)
			if(rect.y - pos < 0 || rect.y + rect.height - pos > listHeight)
				l_img.drawTileByGraphics = false;
			else
				l_img.drawTileByGraphics = true;
	}
	
	/// <summary>
	/// Runs on each edit. It strips non-digits and clamps the value to 0..max, where max is limit
	/// for troops and available for resources. It then pushes the value to the slider and data, and
	/// returns the text to show, with 0 shown as an empty field. Typing 9999 with available 500
	/// gives 500.
	/// </summary>
	public virtual string handlerFilterInputFunc(string oldStr,  string newStr)
	{
		// Stays 0 for any other data type, which turns every entry into 0.
		long max = new long();
		if( data is Barracks.TroopInfo )
			max = Global.INT64((data as Barracks.TroopInfo).limit);
		else if( data is ResourceVO )
			max = Global.INT64((data as ResourceVO).available);

        string str = Global.FilterStringToNumberStr(newStr);
        long m = 0; 
        if(str == string.Empty) m = 0;
        else m = Global.INT64(str);
		m  = m >= 0L ? m : 0L;
		m  = m < max ? m : max;
		
		slider.SetCurValue(m);
		valueChangedFunc(m);
		
        return ((int)m == 0 ? string.Empty : "" + m);
	}

    public virtual void handlerStartInputFunc()
    {
        if (handlerDelegate != null)
        {
            handlerDelegate.handleItemAction("StartInputText", this);
        }
    }

    public virtual void handlerEndInputFunc()
    {
        if (handlerDelegate != null)
        {
            handlerDelegate.handleItemAction("EndInputText", this);
        }
    }

	/// <summary>
	/// Empty input resets to 0 and shows "0". Other input is parsed and returned unfiltered and
	/// unclamped.
	/// </summary>
	public virtual string handlerInputDoneFunc(string input)
	{
		string str = Global.FilterStringToNumberStr(input);
		string acceptedText;
		
		if(str == string.Empty)
		{
			slider.SetCurValue(0);
			valueChangedFunc(0L);
			acceptedText = "0";
		}
		else
		{
			slider.SetCurValue(Global.INT64(input));
			valueChangedFunc(Global.INT64(input));
			acceptedText = input;
		}
		
		return acceptedText;
	}

    /// <summary>
    /// Alpha rises 0.1 per frame, about 10 frames, holds 0.3 s, then falls 0.05 per frame, about 20
    /// frames, before the frame is hidden.
    /// </summary>
    protected virtual IEnumerator ShowRedFrame()
    {
        if (!isShowRedFrame)
        {
            isShowRedFrame = true;

            if (redFrame != null) redFrame.SetVisible(true);

            redFrame.alpha = 0;

            while (redFrame.alpha < 1)
            {
                redFrame.alpha = redFrame.alpha + 0.1f;
                yield return null;
            }

            yield return new WaitForSeconds(0.3f);

            while (redFrame.alpha > 0)
            {
                redFrame.alpha = redFrame.alpha - 0.05f;
                yield return null;
            }

            redFrame.SetVisible(false);
            isShowRedFrame = false;
        }
    }
	
}
