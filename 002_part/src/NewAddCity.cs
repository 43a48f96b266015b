/*
 * Builds the two pieces of the new-city flow: list rows for open plains, and the naming submenu
 * that sends the build request. Each PlainItem row stores one plain's id and coordinates, and
 * hands that id to CreatNewCity when clicked. SetCityName is pushed with a Hashtable holding
 * "city" (the city sequence) and "plainId". Its Create button checks the typed name and calls
 * UnityNet.BuildCity. On success it shows a restart prompt whose button restarts the game.
 */
using UnityEngine;
using System; 
using System.Collections;
using fortress;

[System.Serializable]
public class PlainItem : ListItem
{
	public Label labelTypeAndCoor; 
	public Label labelLevel; 
	public Label labelPosition;
	public Button arrow;
	
	private int g_id;
	private int g_xCoor;
	private int g_yCoor;
	private int g_level;
	private int g_type;
	
	/// <summary>
	/// Every row shows the same plain sprite; only the labels and the click target change per row.
	/// </summary>
	public override void Init() { 
		base.Init(); 
		string iconName = "w_50_1_1";
		icon.Background = TextureConfig.instance().LoadTextureByKey(iconName, TextureType.MAP_SPRITE);
	} 

	
	public override int Draw() { 
		GUI.BeginGroup( rect );
		btnSelect.Draw();
		labelTypeAndCoor.Draw();
		labelPosition.Draw();
		icon.Draw();
		arrow.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	/// <summary>
	/// Expects a Hashtable with "id", "xCoor", "yCoor" and "level" keys, each read through
	/// Global.INT32.
	/// </summary>
	public override void SetRowData(object _data) { 
		Hashtable data = _data as Hashtable;
		g_id = Global.INT32(data["id"]);
		g_xCoor = Global.INT32(data["xCoor"]);
		g_yCoor = Global.INT32(data["yCoor"]);
		g_level = Global.INT32(data["level"]);
		
		string plainName = null;
		plainName = Data.getArString("Common.Plain");
		
		labelTypeAndCoor.txt = plainName + "(" + Data.getArString("Common.Lv") + " " + data["level"] + ")";
		labelPosition.txt = "(" + g_xCoor + "," + g_yCoor + ")";
		// Puts the coordinate label 20 pixels after the measured text width of the type label, so
		// it follows text of any length; the width is read after the text is set.
		labelPosition.Left = (int)(labelTypeAndCoor.Region.x + labelTypeAndCoor.GetWidth() + 20) ;
		btnSelect.txt = string.Empty; 
		btnSelect.OnClick = new Action(()=>{
			CreatNewCity.Instance().SetCityName(g_id);
		});
		// The arrow shares the row button's handler, so both start naming for this plain's id.
		arrow.OnClick = 	btnSelect.OnClick;
	}
}

[System.Serializable]
public class SetCityName :SubMenu
{
	public Button btnCreat;
	public Label l_name;
	public Label cityDesc;
	public TextField nameTextfiled;
	public Label cityIcon;
	public Label line;
	
	public int citySequence=0 ;	
	public int plainId;
	
	public override void Init(ComposedMenu parent){
		base.Init(parent);
		
		btnCreat.txt =Data.getArString("Common.Create") ;
		btnCreat.OnClick =new Action(this.BuildCity);
		this.nameTextfiled.maxChar = LocaleHelper.GetMaxNameLimit();
		title.txt = Data.getArString("PlayerInfo.AddCityPopCityName");
		l_name.txt = Data.getArString("PlayerInfo.AddCityPopCityNameDesc");
	}
	
	public override void OnPush(object param){
		// Sequence 99 gets its own icon here, and different save handling in BuildSuccess.
		this.citySequence = Convert.ToInt32((param as Hashtable)["city"]);
		nameTextfiled.txt = "";
		if(this.citySequence != 99)
			cityIcon.Background = TextureMgr.instance().LoadTexture("city_mini",TexturePath.BUILDING);
		else
			cityIcon.Background = TextureMgr.instance().LoadTexture("city_mini_99",TextureType.OTHERICON);
		plainId = Global.INT32((param as Hashtable)["plainId"]);
		cityDesc.txt = Data.getArString("PlayerInfo.AddCityPopCityDesc");
	}
	
	public override void DrawItem(){
		btnBack.Draw();
		line.Draw();
		btnCreat.Draw();
		l_name.Draw();
		nameTextfiled.Draw();
		cityIcon.Draw();
		cityDesc.Draw();
	}


	/// <summary>
	/// The name is trimmed before the length check, so "  ab  " counts as 2 characters against
	/// LocaleHelper's min and max limits. A name that fails shows an error and sends no request.
	/// </summary>
	public virtual void BuildCity(){
		string cityName = nameTextfiled.txt;
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			// In the Unity editor the typed name is replaced by "City" plus the current unix time,
			// for example "City1700000000", so editor builds never need typing.
			cityName = string.Format("City{0}", GameMain.unixtime());
		}
		cityName = cityName.Trim();
		if(String.IsNullOrEmpty(cityName) 
		    || cityName.Length < LocaleHelper.GetMinNameLimit() || cityName.Length > LocaleHelper.GetMaxNameLimit())
		{
			ErrorMgr.instance().PushError("", Data.getArString("Error.NameNotAllowed"));
			return;
		}
		int fromCityId = GameMain.instance().getCurCityId() ;
		// The new city is requested from the current city's id, together with the plain id and
		// sequence stored by OnPush.
		UnityNet.BuildCity(fromCityId, plainId, cityName, citySequence, BuildSuccess, null);
	}
	
	
	public virtual void BuildSuccess(HashObject result)
	{
		//restart game
		Boo.Lang.ICallable restart = new DelegateCallable(new Action(delegate{
			GameMain.instance().restartGame();
		}));
		// Seed updates are cancelled before the restart prompt, because the game is expected to
		// restart.
		GameMain.instance().CancelUpdateSeed();			
		// The notice text key depends on the sequence, for example sequence 3 reads
		// "AdditionalCity.RestartNotif3".
		string descPath = "AdditionalCity.RestartNotif" + citySequence;
		if(citySequence == 99)
		{
			// Only for sequence 99, the new city id and order are saved locally and
			// ignoreSaveLevel is set before the restart.
			int cityId = Global.INT32(result["cityId"]);
			Debug.Log("cityId:" + cityId);
			Debug.Log("citySequence:" + citySequence);
			Datas.instance().saveCityId(cityId);
			Datas.instance().saveCityOrder(citySequence);
			GameMain.instance().ignoreSaveLevel = true;
		}
		ErrorMgr.instance().PushError("", Data.getArString(descPath), false, Data.getArString("AdditionalCity.Restart"), restart);
	}
}
