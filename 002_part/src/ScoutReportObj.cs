/*
 * Renders one section of a scout report, chosen by which key the report hash contains. setData
 * must run before Draw. setData sets up the fonts, then calls initInfor, which fills the title and
 * either one text block or an icon grid, then sizes the object from that content. Most sections
 * become wrapped text in inforLabel. The resource section instead fills two parallel arrays of
 * icons and amounts, which Draw lays out in rows, and can add a castar line below. The g_ fields
 * carry this state from initInfor to setData and Draw.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class ScoutReportObj : UIObject {
	public Label divideLine;
	public Label titleLable;
	public Label inforLabel;
	public Texture2D bgPic;
	
	private int startX = 20;
	private int intervalPic = 10;
	private int picHeight = 110;
	private int numHeight = 48;
	/// <summary>
	/// Tiles per grid row: entry i goes to column i % 5 and row i / 5.
	/// </summary>
	private int numPicCol = 5;

	public GUIStyle mystyle;
	public FontType font = FontType.AdvancedStyle;
	
	/// <summary>
	/// Parallel to unitPicArray: entry i of each is the amount and icon of the same resource, and
	/// Draw reads both by the same index.
	/// </summary>
	private Array unitNumArray;
	private Array unitPicArray;
	private Texture castarImag;
	
	private string pathUnit = "ui_";
	private string pathRes = "icon_rec";
	
	private int g_chaHeight = 15;
	private int g_heightData;
	private int g_distanceTitleAndInfor = 5;
	private int g_txtWidth = 60;
	private int g_distanceColBetweenPics = 10;
	private int g_distanceRowBwtweenPics = 12;
	private int g_CastarHeight = 30;
	private int g_CastarWidth = 200;

	private bool g_isPic;
	private bool g_isCastar;
	private int g_countForText;
	
	private string g_title;
	private string g_txt;
		
	private int g_inforStartY;
	private int g_totalHeight;
	
	//castar value  from the scout seed
	private int g_castarValue;
	private int g_maxCastar;
	
	private bool g_castarPro;
	
	private string g_castarStr;
	private int g_castarStrWidth;
	private string g_castarTips;
	private GUIStyle castarTipsStyle;
		
	public override int Draw ()
	{
		GUI.BeginGroup(this.rect);
			this.divideLine.Draw();
			this.titleLable.Draw();
			if(this.g_isPic)
			{
				int startX;
				int startY;
				int endY;
				int tempEx = 0, tempEy = 0;

				for(int i = 0; i < this.unitNumArray.length; i++)
				{
					// Example with defaults, i = 6: column 1, row 1, so startX = 1*(110+12)+20 =
					// 142 and startY = 1*(110+48+12)+g_inforStartY = 170+g_inforStartY.
					startX = (i % this.numPicCol) * (this.picHeight + this.g_distanceRowBwtweenPics) + this.startX; 
					startY = (i / this.numPicCol) * (this.picHeight + this.numHeight + this.g_distanceRowBwtweenPics) + this.g_inforStartY; 
					endY = startY + this.picHeight;
					
					// The first tile's left edge, and a point 40 px below its icon, anchor the
					// castar line.
					if(i==0)
					{
						tempEx = startX;
						tempEy = endY + 40 ;	
					}
					
					(this.unitPicArray[i] as Tile).Draw(new Rect(startX, startY, this.picHeight, this.picHeight));
					GUI.Label(new Rect(startX, endY, this.picHeight ,this.numHeight), this.unitNumArray[i]+"", mystyle);
				}
				
				// Lays out the castar line: a 45x45 icon at the anchor, the count text 50 px to
				// its right, then the tip text right after the measured count width.
				if(this.g_isCastar)
				{
					GUI.Label(new Rect(tempEx + 50, tempEy + 10, this.g_castarStrWidth, this.g_CastarHeight), this.g_castarStr, mystyle);
					GUI.DrawTexture(new Rect(tempEx, tempEy, 45, 45), this.castarImag, ScaleMode.ScaleToFit, true, 1.0f);
					GUI.Label(new Rect(tempEx + 50 + this.g_castarStrWidth, tempEy + 10, this.g_CastarWidth, this.g_CastarHeight), this.g_castarTips, this.castarTipsStyle);
				}
				
			}else{
				this.inforLabel.Draw();
			}
		GUI.EndGroup();
		return 0;
	}
	
	/// <summary>
	/// mystyle colours the grid amounts and the castar count; the tip keeps its own colour.
	/// </summary>
	public virtual void setColor (Color _color){
		this.mystyle.normal.textColor = _color;
		this.titleLable.mystyle.normal.textColor = _color;
		this.inforLabel.mystyle.normal.textColor = _color;
	}

	public virtual void setData (object data)
	{
		// Fonts are set before initInfor because initInfor measures the castar string width with
		// mystyle.
		FontMgr.SetStyleFont(this.mystyle, this.font);
		this.mystyle.wordWrap = true;
		
		this.castarTipsStyle = new GUIStyle();
		FontMgr.SetStyleFont(this.castarTipsStyle, this.font);
		
		this.initInfor(data);
		this.titleLable.txt = this.g_title;	
				
		if(this.g_isPic)
			this.g_totalHeight = ((this.unitNumArray.length - 1) / this.numPicCol + 1) * (this.picHeight + this.numHeight + this.g_distanceRowBwtweenPics) + this.g_inforStartY;
		else{
			// The text height is measured at the label's width, so long or many-line text makes
			// the section taller.
			this.inforLabel.rect.height = this.mystyle.CalcHeight(new GUIContent(this.g_txt), this.inforLabel.rect.width);
			this.inforLabel.txt = this.g_txt;
			this.g_totalHeight = (int)(this.g_inforStartY + this.inforLabel.rect.height);
		}
		
		if(this.g_isCastar)
			this.g_totalHeight += this.g_CastarHeight;
		
		// The object's own height is updated, so callers can stack sections by rect height.
		this.rect.height = this.g_totalHeight;
	}
	
	/// <summary>
	/// Branches are tested in a fixed order and only the first key present is used, so a hash with
	/// both unts and frt shows troops only. The arrays, text, counter and pic flag are reset on
	/// each call.
	/// </summary>
	public virtual void initInfor (object data)
	{
		HashObject d = data as HashObject;
		object value;
		string key = null;
		int buildingType;
		// The language type from s0Race is used only for the building names below.
		int langType = fortress.Global.INT32(d["s0Race"]);
		
		Tile tilePic;
		this.unitNumArray = new Array();
		this.unitPicArray = new Array();
		Array keys = new Array();
		int levelNum = 0;
		
		g_isPic = false;
		g_countForText = 0;
		g_txt = "";
		this.g_inforStartY = (int)(this.divideLine.rect.height + this.titleLable.rect.height + this.g_distanceTitleAndInfor);
		
		if(d["unts"] != null )
		{
			this.g_isPic = false;
			this.g_title = fortress.Data.getArString("Common.Troops");
			keys = _Global.GetObjectKeys(d["unts"]) as Array;   // r1
			foreach(string objKey in keys)
			{
				// The digits after 'r' in each outer key give the level passed to getArString; the
				// digits after 'u' in each inner key give the unit type.
				levelNum = fortress.Global.INT32(objKey.Split("r"[0])[1]);   // 1
				foreach(DictionaryEntry _dict in d["unts"][objKey].Table)
				{
					value = (_dict.Value as HashObject).Value;
					key = _dict.Key as string;  // u21
					buildingType = fortress.Global.INT32(key.Split("u"[0])[1]);
					// Lines are dropped for empty or zero counts and for unit types Barracks does
					// not include; a null value passes this check.
					if(!isEmptyOrZero(value) && Barracks.instance().isIncludedUnit(buildingType))
					{
						g_txt += fortress.Data.getArString(levelNum, ("unitName.u" + buildingType) ) +":"+ value +  "\n";
						g_countForText += 1;
					}
				}
			}
		}
		else if(d["frt"]!= null )
		{
			keys = _Global.GetObjectKeys(d["frt"]) as Array;  // ["r1"]
			foreach(string objKey in keys)
			{
				levelNum = fortress.Global.INT32(objKey.Split("r"[0])[1]);
				this.g_title = fortress.Data.getArString("Common.Fortification");
				foreach(DictionaryEntry _dict in d["frt"][objKey].Table)
				{
					value = (_dict.Value as HashObject).Value;
					key = (string)_dict.Key;  // t11
					buildingType = fortress.Global.INT32((key.Split("t"[0]))[1]);
					// Only wall types that Walls includes add a line.
					if(Walls.instance().isIncludedUnit(buildingType))
						this.g_txt += fortress.Data.getArString(levelNum, ("fortName.f" + buildingType)) +": " + value + "\n";
						g_countForText += 1;
				}
			}
		}
		else if( d["lstlgn"]!= null)
		{
			this.g_title = fortress.Data.getArString("ModalMessagesViewReports.LastLogin");
			// lstlgn is treated as seconds and converted to milliseconds before formatting.
			this.g_txt = fortress.Global.timeFormatStr((long)fortress.Global.INT32(d["lstlgn"])*1000 );
			g_countForText += 1;
		}
		else if( d["knght"]!=null)
		{
			this.g_title = fortress.Data.getArString("ModalMessagesViewReports.KnightCombatLevel");
			this.g_txt = (string)d["knght"]["cbt"].Value;
			g_countForText += 1;
		}
		else if( d["pop"] != null || d["gld"]!= null || d["hap"]!= null)
		{
			this.g_title = fortress.Data.getArString("Common.CityOverview");
			// Lines appear in the order happiness, population, silver, each only when its key is
			// present.
			if(d["hap"] != null)
			{
				this.g_txt +=  fortress.Data.getArString("Common.Happiness") + ": " +d["hap"].Value + "\n";
				g_countForText += 1;
			}
			if(d["pop"] != null)
			{
				this.g_txt +=  fortress.Data.getArString("Common.Population") + ": " +d["pop"].Value + "\n";
				g_countForText += 1;
			}
			if(d["gld"] != null)
			{
				this.g_txt +=  fortress.Data.getArString("Common.Silver") + ": " +d["gld"].Value + "\n";
				g_countForText += 1;
			}
		}
		else if(d["blds"] != null)
		{
			this.g_title = fortress.Data.getArString("Common.Building") + " " +  fortress.Data.getArString("Common.Levels");
			
			foreach(DictionaryEntry _dict in d["blds"].Table)
			{
				key = (string)_dict.Key;
				buildingType = fortress.Global.INT32((key.Split("b"[0]))[1]);
				value = parseObject(_dict.Value as HashObject, buildingType);
				
				// Buildings with no localized name for langType are skipped.
				if(!string.IsNullOrEmpty(fortress.Data.getArString(langType, "buildingName.b"+buildingType))) {
					this.g_txt += fortress.Data.getArString(langType, "buildingName.b"+buildingType) + ": " + value + "\n";
					this.g_countForText += 1;
				}
			}
		}
		else if(d["resources"] != null)
		{
			this.g_title = fortress.Data.getArString("Common.Resource");
			foreach(DictionaryEntry _dict in d["resources"]["rsc"].Table)
			{
				value = (_dict.Value as HashObject).Value;
				key = (string)_dict.Key;
				buildingType = fortress.Global.INT32((key.Split("r"[0]))[1]);
				
				tilePic  = new Tile();
				tilePic.spt = TextureMgr.instance().ElseIconSpt();
				// The icon name is pathRes plus the digits after 'r' in the key, e.g. "r1" gives
				// "icon_rec1".
				tilePic.name = pathRes + buildingType;
				
				this.unitPicArray.push(tilePic);
				this.unitNumArray.push(value);
	
			}
			
			this.g_isPic = true;
			//if castar is switch on, will show the scout seed
			HashObject seedHash = GameMain.instance().getSeed();
			// The castar line is prepared only when the global seed's castarSwitch is on.
			if(fortress.Global.ToBool(seedHash["castar"]["castarSwitch"]))
			{
				g_castarValue = fortress.Global.INT32(d["resources"]["scoutCastar"]);
				g_maxCastar = fortress.Global.INT32(d["resources"]["scoutMaxCastar"]);
				g_castarPro = fortress.Global.ToBool(d["resources"]["isCastarPro"]);
				castarImag = TextureMgr.instance().LoadTexture("Textures/UI/decoration/castar_icon_mini") as Texture;
				
				this.g_isCastar = true;
				string tempCastarValue = "?";
				// A value of -1 or below shows "?" instead of a count.
				if(this.g_castarValue > -1){
					tempCastarValue = this.g_castarValue + "";
				}
				
				// The localized format receives the count as {0} and the maximum as {1}.
				this.g_castarStr = string.Format(fortress.Data.getArString("Steal.Logic_1"), tempCastarValue, this.g_maxCastar);
				this.g_castarStrWidth = (int)_Global.GUICalcWidth(this.mystyle, this.g_castarStr);
				// The pro flag picks a red tip; otherwise a green one.
				if(this.g_castarPro){
					this.castarTipsStyle.normal.textColor = new Color(1, 0, 0, 1);
					this.g_castarTips = fortress.Data.getArString("Steal.Logic_3");
				}
				else{
					this.castarTipsStyle.normal.textColor = new Color(0.2f, 0.8f, 0, 1);
					this.g_castarTips = fortress.Data.getArString("Steal.Logic_2");
				}
			}
		}
		else if(d["tch"]!= null)
		{
			this.g_title = fortress.Data.getArString("Common.Research") + "\n";
			foreach(DictionaryEntry _dict in d["tch"].Table)
			{
				value = (_dict.Value as HashObject).Value;
				key = (string)_dict.Key;
				buildingType = fortress.Global.INT32((key.Split("t"[0]))[1]);
				// Research entries with no localized tech name are skipped.
				if(!string.IsNullOrEmpty(fortress.Data.getArString("techName.t" + buildingType))) {
					this.g_txt += fortress.Data.getArString("techName.t" + buildingType) + ": " + value + "\n";
					g_countForText += 1;
				}
			}
		}
	
	}
	
	/// <summary>
	/// Returns true only for "", "0" or a numeric zero of the listed types; null, "00" and any
	/// other type return false.
	/// </summary>
	private static bool isEmptyOrZero(object value)
	{
		if(value == null)
			return false;
		string str = value as string;
		if(str != null)
			return str == "" || str == "0";
		if(value is int || value is long || value is short || value is byte || value is float || value is double || value is decimal)
			return System.Convert.ToDouble(value) == 0;
		return false;
	}
	
	/// <summary>
	/// Builds one text per entry: its real level is mapped to a prestige count and a GDS level, and
	/// the star name is placed in front once per prestige. E.g. prestige 2, level 5 gives the
	/// format "{1}{1}{0}", so two stars then 5. The parts are joined with ", ".
	/// </summary>
	private string parseObject(HashObject data, int buildingType)
	{
		string _starName = fortress.Data.getArString("Common.Star").Trim();
		int count = 0;
		Array strArr = new Array();
		foreach(DictionaryEntry _dict in data.Table)
		{
			// The enumerated entry itself is not read. Instead the key fortress.Global.ap plus the
			// running index (0, 1, ...) is looked up, so the entry count sets how many indexes are
			// read.
			int prosValue = fortress.Global.INT32( data[fortress.Global.ap + count].Value);
			HashObject hashData = GDS_Building.instance().getPrestigeDataFromRealLv(buildingType, prosValue);
			int prestigeNum = fortress.Global.INT32(hashData["prestige"]);
			int lvInGds    = fortress.Global.INT32(hashData["level"]);
			
			string scoutFormat = "{" + 0 + "}" ;
			for(int j = 0; j < prestigeNum; j ++)
				scoutFormat = "{1}" + scoutFormat;
			strArr.push(string.Format(scoutFormat, lvInGds, _starName));
					
			count += 1;
		}
		return strArr.join(", ");
	}
}
