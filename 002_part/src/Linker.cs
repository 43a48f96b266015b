using UnityEngine;
using fortress;

#if !UNITY_MAC
using Boo.Lang;
using System;
#endif

	#if !UNITY_MAC
	[Serializable]
	public class LinkButton : Button {
		
		private string linkerType;
		private Action InnerClick;
		
		private string url;
		
		public LinkButton () {
			url = string.Empty;
		}

		public override void Init() {
			base.Init();
		}
		
		public virtual void setUrlLinker(string _txt,string _url) {
			linkerType = "url";
			txt = _txt;
			url = _url;
			InnerClick = OpenURL;
		}
		
		public virtual void autoSize() {
			Vector2 size = mystyle.CalcSize (new GUIContent (this.txt));
			this.rect = new Rect (rect.x, rect.y, size.x + 30, size.y + 50);
		}
		
		public virtual void setInnerLinker(string _txt,string _linkerType) {
			setInnerLinker(_txt, _linkerType, true);
		}
		
		public virtual void setInnerLinker(string _txt ,string _linkerType, bool auto) {
			bool auto5 = true;
			
			linkerType = _linkerType;
			txt = _txt;
			switch (linkerType) {
			case "shop" :
				InnerClick = OpenShop;
				break;
				
			case "inventory" :
				InnerClick = OpenInventory;
				break;
				
			case "alliance" :
				InnerClick = OpenAlliance;
				break;
			
			case "quest" :
				InnerClick = OpenQuest;
				break;
				
			case "getGems" :
				InnerClick = OpenGetGems;
				break;
				
			case "privetorID" :
				InnerClick = OpenPrivetorId;
				break;
				
			case "help":
				InnerClick = OpenHelp;
				break;				
			}
			if (auto == auto5)
				autoSize();
		}
		
		void OpenShop () { 
			Hash data = new Hash();
			data.Add("selectedTab" , 0);
			MenuMgr.getInstance().PushMenu("InventoryMenu", data);
		}
		
		void OpenInventory () {
			Hash data = new Hash();
			data.Add("selectedTab" , 2);
			MenuMgr.getInstance().PushMenu("InventoryMenu", data);
		}
		
		void OpenAlliance () {
			MenuMgr.getInstance().MainChrom.openAlliance();
		}
		
		void OpenQuest () {
			MenuMgr.getInstance().MainChrom.OpenMission();
		}
		
		void OpenGetGems () {
			MenuMgr.getInstance().MainChrom.OpenPayment();
		}
		
		void OpenPrivetorId () {
			MenuMgr.instance.SwitchMenu("PlayerSetting",null, "trans_pop");
			PlayerSetting menu = MenuMgr.instance.GetMenu ("PlayerSetting") as PlayerSetting;
			menu.OpenPrivetorId (null);
		}

		void OpenHelp () {
			MenuMgr.instance.SwitchMenu("PlayerSetting",null, "trans_pop");
			PlayerSetting menu = MenuMgr.instance.GetMenu ("PlayerSetting") as PlayerSetting;
			menu.SwitchToHelp ();
		}
		
		void OpenURL () {
			if (url != string.Empty)
				Application.OpenURL (url);		
		}
		
		public override int Click () {		
			SoundMgr.instance().PlayEffect("on_tap", false);	
			if (m_onClick != null) {
				Click(clickParam);
			} else if (InnerClick != null) {
				InnerClick();
			}
			return -1;
		}
	}


	[Serializable]
	public class Linker : Button {

		private string linkerType;
		private Action InnerClick;
		
		private string url;

		//Linker constructor
		public Linker () {
			url = string.Empty;
		}

		public override void Init() {
			base.Init();
		}
		
		public virtual void setUrlLinker(string _txt,string _url) {
			linkerType = "url";
			txt = _txt;
			url = _url;
			InnerClick = OpenURL;
			autoSize();
		}

		public virtual void autoSize() {
			FontMgr.SetStyleFont(mystyle, font);
			Vector2 size = mystyle.CalcSize (new GUIContent (this.txt));
			this.rect = new Rect (rect.x, rect.y, size.x + 30, size.y + 50);
		}
			
		public virtual void setInnerLinker(string _txt ,string _linkerType) {
			linkerType = _linkerType;
			txt = _txt;
			switch (linkerType) {
			case "shop" :
				InnerClick = OpenShop;
				break;

			case "inventory" :
				InnerClick = OpenInventory;
				break;
			
			case "alliance" :
				InnerClick = OpenAlliance;
				break;
				
			case "quest" :
				InnerClick = OpenQuest;
				break;

			case "getGems" :
				InnerClick = OpenGetGems;
				break;
				
			case "privetorID" :
				InnerClick = OpenPrivetorId;
				break;
				
			case "help":
				InnerClick = OpenHelp;
				break;
			case "shop_misc":
				InnerClick = OpenShopMisc;
				break;
			case "shop_res":
				InnerClick = OpenShopRes;
				break;
			case "shop_chest":
				InnerClick = OpenShopChest;
				break;
			case "payment":
				InnerClick = OpenPayMent;
				break;
			}
			autoSize();
		}

		static void OpenShopMisc () {
			MenuMgr.getInstance().PushMenu("InventoryMenu", new Hash {
				{"selectedTab", 0},
				{"selectedList", 0}
			});
		}

		static void OpenShopRes () {
			MenuMgr.getInstance().PushMenu("InventoryMenu", new Hash {
				{"selectedTab", 0},
				{"selectedList", 3}
			});
		}

		static void OpenShopChest () {
			MenuMgr.getInstance().PushMenu("InventoryMenu", new Hash {
				{"selectedTab", 0},
				{"selectedList", 4}
			});
		}

		static void OpenPayMent () {
			MenuMgr.instance.PushPaymentMenu();
		}

		
		static void OpenShop () { 
			Hash data = new Hash();
			data.Add("selectedTab" , 0);
			MenuMgr.getInstance().PushMenu("InventoryMenu", data);
		}
		
		static void OpenInventory () {
			Hash data = new Hash();
			data.Add("selectedTab" , 2);
			MenuMgr.getInstance().PushMenu("InventoryMenu", data);
		}
		
		static void OpenAlliance () {
			MenuMgr.getInstance().MainChrom.openAlliance();
		}
		
		static void OpenQuest () {
			MenuMgr.getInstance().MainChrom.OpenMission();
		}
		
		static void OpenGetGems () {
			MenuMgr.getInstance().MainChrom.OpenPayment();
		}

		static void OpenPrivetorId () {
			MenuMgr.instance.SwitchMenu("PlayerSetting",null, "trans_pop");
			PlayerSetting menu = MenuMgr.instance.GetMenu ("PlayerSetting") as PlayerSetting;
			menu.OpenPrivetorId (null);
		}
		
		static void OpenHelp () {
			MenuMgr.instance.SwitchMenu("PlayerSetting",null, "trans_pop");
			PlayerSetting menu = MenuMgr.instance.GetMenu ("PlayerSetting") as PlayerSetting;
			menu.SwitchToHelp ();
		}
		
		static void OpenShare () {
			MenuMgr.getInstance().MainChrom.OpenShare();
		}

		void OpenURL () {
			if (url != string.Empty)
				Application.OpenURL (url);		
		}

		public static void OpenEventCenter() {
			EventCenter.getInstance().reqGetEventList(false);
		}

		public static void OpenSiegeTower() {
			var cityId = GameMain.instance().getCurCityId();
			var building = Building.instance();
			if(building.hasBuildingbyType(cityId, 20)) {
				var pos = building.getPositionForType(20);
				var bi = building.buildingInfo(pos, 20);
				var data = new Hash {
					{"toolbarIndex", 2},
					{"infor", bi}
				};
				var param = new HashObject(data);
				MenuMgr.instance.PushMenu("MuseumBuilding", param);
				return;
			}
			ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString(
				"MessagesModal.BuildMuseum")
			);
		}

		public static void OpenWheelGame() {
			if(WheelGameDataProvider.GetInstance().IsWheelGameEnabled) {
				if(GameMain.instance().getScenceLevel() == fortress.GameMainCS.WORLD_SCENCE_LEVEL) {
					GameMain.instance().loadLevel (fortress.GameMainCS.CITY_SCENCE_LEVEL);
				}
				MenuMgr.instance.PushMenu("WheelGameMenu",null);
			} else {
				ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString(
					"Error.err_3506"
				));
			}
		}

		public static void OpenTimePeriod() {
			PVEManager.instance().RetrieveTimePeriodChapter(new DelegateCallable((PVEChapter chapter) => {
				if (chapter != null) {
					MenuMgr.instance.PushMenu("PVEMapMenu", chapter, "trans_horiz");
					var devInfo = ((fortress.Data)Datas.instance()).getDeviceInfo();
					if (devInfo == null || devInfo.LowendDevices()) return;
					if (chapter.narrative != null && !chapter.HasPassedFirstLevel()) {
						HashObject nodes = new HashObject(new Hash {
							{"narratives", chapter.narrative}
						});
						nodes["NodeType"] = new HashObject(new Hash {
							{"NodeType", StoryNodeType.periodChapter}
						});
						nodes["param"] = new HashObject(new Hash {
							{"Id", chapter.Id}
						});
						MenuMgr.instance.PushMenu("StoryMenu", nodes, "trans_immediate");
					}
				} else {
					ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString(
						"Error.err_3506"
					));
				}
			}));
		}

		public static void DefaultActionHandler(string operationType) {
			switch (operationType) {
			case "shop":
				OpenShop();
				break;
			case "inventory":
				OpenInventory();
				break;
			case "alliance":
				OpenAlliance();
				break;
			case "quest":
				OpenQuest();
				break;
			case "getGems":
				OpenGetGems();
				break;
			case "privetorID":
				OpenPrivetorId();
				break;
			case "help":
				OpenHelp();
				break;
			case "share":
				OpenShare();
				break;
			case "EventCenter":
				OpenEventCenter();
				break;
			case "roundtower":
				OpenSiegeTower();
				break;
			case "WheelGame":
				OpenWheelGame();
				break;
			case "TimePeriod":
				OpenTimePeriod();
				break;
			}
		}

		public override int Click () {
			
			SoundMgr.instance().PlayEffect("on_tap", false);
			if (m_onClick != null) {
				Click(clickParam);
			} else if (InnerClick != null) {
				InnerClick();
			}
			return -1;
		}
	}
    
	#endif	
