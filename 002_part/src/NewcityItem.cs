/*
 * Draws one row of the multi-city list, shown in the "Cities" menu, and sets its look and click
 * action from a City's state. SetRowData chooses among four states: alive cities enter on click,
 * locked or not-yet-creatable cities open PlayerInfo's requirement view, creatable cities push
 * CreatNewCity, and any other state shows a "coming soon" label. UpdateData runs repeatedly to
 * count down an incoming city's unlock time and to blink the flash icon, using the Cities menu's
 * flashtimeBase as a shared clock.
 */
using UnityEngine;
using System;
using fortress;

[System.Serializable]
public class NewcityItem : ListItem
{
	public Label number;
	public Label cityIcon;
	public Label stateIcon;
	public Label stateIcon2;
	public City cityInfo;
	public Label flashIcon;
	public Label l_coming;


	/// <summary>
	/// Holds the flashtimeBase value from the last blink; SetRowData resets it from the Cities menu
	/// when that menu exists.
	/// </summary>
	private double flashTime =0.5f;


	public override void Init(){
		number.useTile=true;
		number.drawTileByGraphics=true;
		number.Sprite = TextureMgr.instance().ElseIconSpt();

		cityIcon.Background = TextureConfig.instance().LoadTextureByPath("Textures/building/c",TextureType.BUILDING);

		stateIcon.useTile=true;
		stateIcon.drawTileByGraphics=true;
		stateIcon.Sprite = TextureMgr.instance().ElseIconSpt();


		icon.useTile=true;
		icon.drawTileByGraphics=true;
		icon.Sprite = TextureMgr.instance().ElseIconSpt();


		flashIcon.useTile=true;
		flashIcon.drawTileByGraphics=true;
		flashIcon.Sprite = TextureMgr.instance().ElseIconSpt();
		flashIcon.TileName="Multi_city_Switch_Background3";
		flashIcon.SetVisible(false);
		flashIcon.tile.SetSpriteEdge(0);

		l_coming.txt = Data.getArString("Common.ComingSoon");
		l_coming.mystyle.normal.textColor = Global.ARGB("0xFFe6cfaa");
	}

	public override int Draw(){
		GUI.BeginGroup(rect);
		icon.Draw();
		flashIcon.Draw();
		btnSelect.Draw();
		cityIcon.Draw();
		number.Draw();
		stateIcon.Draw();
		stateIcon2.Draw();
		l_coming.Draw();
		GUI.EndGroup();
		
		return 0;
	}
	

	public override void SetRowData(object data){
		cityInfo =data as City;
		// The number sprite is named from the sequence, for example "3city". The lake-town
		// sequence uses MaxCityCnt instead, so it takes the last number slot.
		number.TileName = cityInfo.citySequence+"city";
		if(cityInfo.citySequence == CityQueue.instance().LakeTownSequence) number.TileName= CityQueue.instance().MaxCityCnt+"city";
		// The click handler is cleared first, so a row reused for an unopened city keeps no
		// earlier action.
		this.btnSelect.OnClick = null;
		int mx;
		int my;
		int width;
		int height;
		l_coming.SetVisible(false);
		Cities cities = MenuMgr.getInstance().GetMenu("Cities") as Cities;
		if(cities) flashTime = cities.flashtimeBase;
		if(cityInfo.state == CityState.ALIVE){//可访问
			if(cityInfo.cityId ==GameMain.instance().getCurCityId() ){
				// The city now being played gets the pressed button background, and other alive
				// cities get none.
				this.btnSelect.mystyle.normal.background=TextureMgr.instance().LoadTexture("Textures/UI/button/Multi_city_Switch_Down") as Texture2D;
			}else{
				this.btnSelect.mystyle.normal.background= null;
			}
			icon.TileName="Multi_city_Switch_Background";
			cityIcon.visible = true;
			this.btnSelect.OnClick = new Action(this.EnterCity);
			btnSelect.SetVisible(true);

			if(cityInfo.bAttacked){
				stateIcon.TileName = "Multi_city_icon";
				this.stateIcon2.Background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/Warning") as Texture2D;
				stateIcon.SetVisible(true);
				stateIcon2.SetVisible(true);
				// Centres the warning image over stateIcon. For example, region x 10 and width 60
				// with a 40-pixel image gives mx = 10 + (60-40)/2 = 20. The same centring follows
				// in the locked and waiting branches.
				mx = (int)(stateIcon.Region.x + (stateIcon.Region.width -stateIcon2.Background.width)/2 ) ;
				my =  (int)(stateIcon.Region.y +(stateIcon.Region.height-stateIcon2.Background.height)/2);
				width = stateIcon2.Background .width;
				height =stateIcon2.Background .height;
				this.stateIcon2.Region = new Rect(mx,my,width,height);
			}else{
				stateIcon.SetVisible(false);
				stateIcon2.SetVisible(false);
			}

		}else if(cityInfo.state == CityState.LOCKED){//锁住
			cityIcon.visible = true;
			icon.TileName="Multi_city_Switch_Background";
			this.stateIcon.TileName = "Multi_city_icon";
			stateIcon2.Background =Resources.Load("Textures/UI/decoration/not-add") as Texture2D;
			stateIcon2.visible = true;
			stateIcon.SetVisible(true);
			btnSelect.SetVisible(true);
			this.btnSelect.OnClick = new Action(this.ViewCityRequirement);
			
			 mx = (int)(stateIcon.Region.x + (stateIcon.Region.width -stateIcon2.Background.width)/2 ) ;
			my =  (int)(stateIcon.Region.y +(stateIcon.Region.height-stateIcon2.Background.height)/2);
			 width = stateIcon2.Background .width;
			 height =stateIcon2.Background .height;
			stateIcon2.Region = new Rect(mx,my,width,height);

		}else if(cityInfo.state == CityState.WAITINGBUILD){//未初始
			cityIcon.visible =true;
			icon.TileName="Multi_city_Switch_Background";
			// bCreat decides whether a waiting slot can be created now (green add icon) or only
			// shows its requirements.
			if(cityInfo.bCreat){//创建
				stateIcon.TileName = "Multi_city_icon_Green";
				stateIcon2.Background =TextureMgr.instance().LoadTexture("Textures/UI/decoration/add") as Texture2D;
				this.btnSelect.OnClick= new Action<object>(this.CreatCity);
			}else{
				stateIcon.TileName = "Multi_city_icon";
				stateIcon2.Background =TextureMgr.instance().LoadTexture("Textures/UI/decoration/not-add") as Texture2D;
				this.btnSelect.OnClick =new Action(this.ViewCityRequirement);
			}
			this.btnSelect.SetVisible(true);
			stateIcon.SetVisible(true);
			stateIcon2.SetVisible(true);
			mx = (int)(stateIcon.Region.x + (stateIcon.Region.width -stateIcon2.Background.width)/2 ) ;
			my =  (int)(stateIcon.Region.y +(stateIcon.Region.height-stateIcon2.Background.height)/2);
			width = stateIcon2.Background .width;
			height =stateIcon2.Background .height;
			stateIcon2.Region = new Rect(mx,my,width,height);
		}else {//unopened
			if(!cityInfo.isOpenedByServer){
				this.l_coming.txt = Data.getArString("Common.ComingSoon");
				this.l_coming.rect.x = 22.5f;
			}
			// Any other state, such as INCOMING, is drawn as a dimmed, unclickable slot with the
			// coming-soon label.
			icon.TileName = "Multi_city_Switch_Background4";
			l_coming.SetVisible(true);
			cityIcon.visible = false;
			this.btnSelect.SetVisible(false);
		}
		flashIcon.SetVisible(false);
	}


	/// <summary>
	/// Pushes CreatNewCity with a null plainId and this city as "buildCity", then stops this row's
	/// flash and CityQueue's notice.
	/// </summary>
	public virtual void CreatCity(object param){
		MenuMgr.instance.PushMenu("CreatNewCity",new Boo.Lang.Hash() {{"plainId",null},{"buildCity",cityInfo}},"trans_pop");
		cityInfo.flash = false;
		CityQueue.instance().StopNote();
		flashIcon.SetVisible(false);
	}

	public virtual void EnterCity(){
		GameMain.instance().changeCity(cityInfo.cityId);
		MenuMgr.instance.PopMenu(string.Empty,"trans_pop");
	}

	public virtual void ViewCityRequirement(){
		MenuMgr.instance.PushMenu( "PlayerInfo", null );
		PlayerInfo playerInfo = MenuMgr.instance.GetMenu("PlayerInfo") as PlayerInfo;
		// Like the number tile, the lake town is shown at position MaxCityCnt in PlayerInfo.
		int pos = cityInfo.citySequence != CityQueue.instance().LakeTownSequence?cityInfo.citySequence:CityQueue.instance().MaxCityCnt;
		if(playerInfo != null)
		{
			playerInfo.ViewCity(pos);	
		}
		cityInfo.flash = false;
		CityQueue.instance().StopNote();
		flashIcon.SetVisible(false);
	}

	public virtual void OpenTest()
	{
		MenuMgr.instance.PushMenu("BuildCityDonePopup", null);
	}
	
	public override void UpdateData(){
		Cities cities = MenuMgr.getInstance().GetMenu("Cities") as Cities;
		// The countdown runs only for incoming, server-opened cities within the released count
		// that have a non-zero unlock time.
		if(cityInfo.state ==CityState.INCOMING && cityInfo.citySequence<= CityQueue.instance().MaxReleasedCityCnt
			&& (int)cityInfo.UnblockedTime!=0 && cityInfo.isOpenedByServer)
		{
			long deltaTime = cityInfo.UnblockedTime - GameMain.unixtime();
			if(deltaTime > 0)
			{	
				//let's precisely decide whether we can show days
				l_coming.rect.x = 10;
				string _show = string.Empty;
				// deltaTime is in seconds, and a TimeSpan tick is 100 ns, so it is multiplied by
				// 10,000,000.
				TimeSpan _timeSpan = new TimeSpan( deltaTime * 10000000);
				int hours = Mathf.FloorToInt((float)_timeSpan.TotalHours);//for strict check
				int days = Mathf.FloorToInt((float)_timeSpan.TotalDays);
				// Examples: 3 days 2 h left shows "4 Days" (days rounded up); 5 h 7 m shows "5h 7m
				// "; 90 s shows "1m30s"; 40 s shows "40s".
				if(days >= 3)
				{
					_show = Mathf.Ceil((float)_timeSpan.TotalDays) + " " + Data.getArString("Common.Days");
				}
				else if(hours > 0)
				{
					_show = hours + "h " + _timeSpan.Minutes +"m ";
				}
				else if(_timeSpan.Minutes >=1)
				{
					_show = _timeSpan.Minutes +"m" +_timeSpan.Seconds +"s";
				}
				else
				{
					_show = _timeSpan.Seconds + "s";
				}
				l_coming.txt = Data.getArString("Common.ComingIn") + "\n  "+_show;
			}
			else
			{
				l_coming.rect.x = 22.5f;
				this.l_coming.txt = Data.getArString("Common.ComingSoon");
				
				// Once the unlock time passes, city requirements are checked again and the Cities
				// list is refilled so this row takes its new state.
				CityQueue.instance().CheckNewCtiyRequirement();
				UnityScript.Lang.Array list = CityQueue.instance().Cities;
				if(cities)cities.cityList.SetData(CityQueue.instance().Cities);
			}
		}
		if(this.cityInfo.flash){
			double fk = 0;
			if(cities)fk = cities.flashtimeBase ;
			// Blinks only after flashtimeBase has moved at least 0.5 past the stored value.
			// Convert.ToInt64 rounds to the nearest whole number, so the icon shows when the
			// fraction is above .5; for example 2.7 rounds to 3 (shown) and 2.3 rounds to 2
			// (hidden).
			if(flashTime+0.5f>fk) return;
			flashTime = fk;
			flashIcon.SetVisible(Convert.ToInt64(flashTime)-flashTime>0?true:false);
		}
	}





}
