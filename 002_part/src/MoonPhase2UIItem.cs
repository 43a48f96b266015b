/*
 * Shows one moon rune event as a list row. SetRowData binds a MoonRuneItem, wires the select
 * button to pass that item to the handler, and builds a tinted copy of matColor from the item's
 * colorName. Update recomputes the item's timing on each call and chooses between a countdown and
 * a date range, also refreshing the owned count. Draw then renders the labels inside the row's
 * rect and paints texColor over the icon with the tinted material.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class MoonPhase2UIItem:ListItem
{
	
	public Label lname;
	public Label timeTxt;
	public Button btnView;
	public	Label owned;
	public	Label ownedNum;
	public	Label timeRemaining;
	public	Label openTime;
	
	private MoonRuneItem mdata;
	public Label line;
	public Material matColor;
	private Material m_mat;
	public Texture texColor;
	
	public static string[]	_colorNames =new string[]{"red", "pink", "dark_orange", "yellow", "green_yellow", "aquamarine", "deep_sky_blue", "roya_blue", "blue_violet", "white"};
	public static Color[]	_colors =new Color[]{new Color (1.0f,0.3529412f,0.3529412f), new Color (1.0f,0.6196079f,0.8313726f), new Color (0.9254902f,0.4509804f,0.1921569f), new Color (0.8666667f,0.8078432f,0.4705882f), new Color (0.3568628f,0.8666667f,0.4862745f), new Color (0.0f,0.6627451f,0.7215686f), new Color (0.3843137f,0.6941177f,1.0f), new Color (0.5137255f,0.5137255f,0.9764706f), new Color (0.6745098f,0.4862745f,1.0f), Color.white};
	
	public override void SetRowData(object _data)
	{
		mdata = _data as MoonRuneItem;
		// Non-MoonRuneItem or null data returns before any label or button is touched, so the row
		// keeps whatever it showed before.
		if(this.mdata == null)return;
		btnSelect.OnClick=OpenMap;
		
		// The tinted copy is made only once per row, on the first call where matColor is set, so
		// later calls keep the first item's color.
		if(m_mat==null && matColor!=null)
		{
			m_mat=new Material(matColor);
			Color c=ChooseColor(mdata.colorName);
			m_mat.SetColor("_Color", c);
		}
		
		lname.txt = Data.getArString("itemName.i"+mdata.id);
		
		btnSelect.changeToBlue();
		btnSelect.txt = Data.getArString("MoonRune.View");
		owned.txt = Data.getArString("Common.Owned");
		// Cleared here because Update fills it only in the countdown states.
		timeRemaining.txt = string.Empty;
		
	}
	
	/// <summary>
	/// Maps type 0–3 to RGBA in the 0–1 range by dividing byte values by 255; any other type gets
	/// the same value as type 0.
	/// </summary>
	private Vector4 GetColor(int _type)
	{
		switch (_type)
		{
		   case 0:
				return new Vector4(35.0f / 255.0f, 255.0f / 255.0f, 112.0f / 255.0f, 255.0f / 255.0f);
		   case 1:
				return new Vector4(55.0f / 255.0f, 210.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
		   case 2:
				return new Vector4(178.0f / 255.0f, 151.0f / 255.0f, 112.0f / 255.0f, 255.0f / 255.0f);
		   case 3:
				return new Vector4(200.0f / 255.0f, 200.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f);
		   default:
				return new Vector4(35.0f / 255.0f, 255.0f / 255.0f, 112.0f / 255.0f, 255.0f / 255.0f);
		 }
	}

    public virtual object GetData()
    {
        return this.mdata;
    }
	
	public override int Draw()
	{
		base.Draw();
		GUI.BeginGroup(rect);
		timeTxt.Draw();
		line.Draw();
		owned.Draw();
		ownedNum.Draw();
		timeRemaining.Draw();
		openTime.Draw();
		// m_mat exists only if matColor was set when SetRowData ran, so without it no color
		// overlay is drawn.
		if(texColor!=null && m_mat!=null)
		{
			Graphics.DrawTexture(icon.rect, texColor, m_mat);
		}
		GUI.EndGroup();
		return 0;
	}
	
	private void OpenMap()
	{
		handlerDelegate.handleItemAction("",mdata);
	}
	
	public override void  Update ()
	{
		if(this.mdata==null)return;
		
		mdata.CalculateTime();
		
        // Three states: started with none owned (grey, countdown), not yet started (grey, date
        // range), and started with some owned (blue, countdown).
        if (mdata.active==false)
        {
            btnSelect.changeToGrey();
            if (mdata.underTaking)
            {
                timeTxt.txt = Data.getArString("MoonRune.TimeLeft");
                timeRemaining.txt = Global.timeFormatStrShort(mdata.timeRemaining);
            }
            else
            {
                // Both arguments are empty strings; the dates go into openTime instead.
                timeTxt.txt = Data.getArString("MoonRune.Viewable", new string[]{"", ""});
                openTime.txt = mdata.staDate + " - " + mdata.endDate;
            }
        }
        else
        {
            btnSelect.changeToBlue();
            timeTxt.txt = Data.getArString("MoonRune.TimeLeft");
            timeRemaining.txt = Global.timeFormatStrShort(mdata.timeRemaining);
        }
		
		ownedNum.txt = MyItems.instance().countForItem(mdata.id).ToString();
	}
	
	/// <summary>
	/// Linear search pairing _colorNames[i] with _colors[i] over all 10 entries, e.g.
	/// "green_yellow" matches index 4; an unknown or null name falls back to white.
	/// </summary>
	public static Color ChooseColor(string colorName)
	{
		for(int i=0;i<10;++i)
		{
			if(colorName==_colorNames[i])
			{
				return _colors[i];
			}
		}
		return Color.white;
	}
}
