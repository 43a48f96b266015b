/*
 * A popup for teleporting to a chosen province with item 911. Init builds one Province per entry
 * in the province-name table and feeds them to a scroll list of ProvinceItem rows. The rows report
 * radio clicks through handleItemAction, which keeps a single selected province. OnPush fills the
 * list, shows the current province and selects the first entry if none is chosen, and Submit
 * confirms before StartTeleport sends the province id.
 */
using System;
using UnityEngine;

using fortress;

[Serializable]
public class TeleportProvince : PopMenu, IEventHandler
{
	private UnityScript.Lang.Array provinceData;
	public ScrollList provinceList;
	public ProvinceItem provinceTemplate;
	public Button btnSubmit;
	public Button btnCancel;
	public Label icon;
	public SimpleLabel curProvince;
	public SimpleLabel newProvince;
	private Province selectedProvince;
	
	/// <summary>
	/// Row data shared with ProvinceItem, whose background and radio state follow the selected
	/// flag.
	/// </summary>
	[Serializable]
	public class Province
	{
		public int id;
		public string name;
		public bool selected;
	}

	public override void Init()
	{
		base.Init();
	
		provinceData = new UnityScript.Lang.Array();
		InitProvinceData();
		provinceList.Init(provinceTemplate);
		// Registers this menu as the rows' handler so that "province_select" reaches
		// handleItemAction.
		provinceList.itemDelegate = this;
		
		selectedProvince = null;
		btnCancel.OnClick = new Action<object>(
			delegate(System.Object param){
				MenuMgr.instance.PopMenu("");
		});
		btnSubmit.OnClick = new Action<object>(delegate(object param) {
			string text_teleport_confirm;
			text_teleport_confirm = fortress.Data.getArString("Teleport.TeleportConfirm");
			// Uses selectedProvince.name, which OnPush sets to the first province when nothing has
			// been picked.
			text_teleport_confirm += "\n" + selectedProvince.name;
			var confirmBox = MenuMgr.getInstance().getConfirmDialog();
			confirmBox.setLayout(600, 320);
			confirmBox.setContentRect(70, 75, 0,140);
			confirmBox.setButtonText(fortress.Data.getArString("Common.OK_Button"), fortress.Data.getArString("Common.Cancel"));
			MenuMgr.instance.PushConfirmDialog(text_teleport_confirm, "", new CallableAction(StartTeleport), null);
		});
		btnSubmit.txt = fortress.Data.getArString("Common.Submit");
		btnCancel.txt = fortress.Data.getArString("Common.Cancel_Button");
		title.txt = fortress.Data.getArString("itemName.i911");
		
		newProvince.txt = fortress.Data.getArString("Common.NewProvince");
		
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().ItemSpt();
		icon.tile.name = "i911";
		icon.drawTileByGraphics = true;
	}
	
	public override void OnPopOver()
	{
		provinceList.Clear();
		provinceData.Clear();
	}
	
	public override void OnPush(System.Object param)
	{
		int cityId = GameMain.instance().getCurCityId();
		HashObject cityInfo = GameMain.instance().GetCityInfo(cityId);
		
		provinceList.SetData(provinceData);
		provinceList.ResetPos();
		
		curProvince.txt = fortress.Data.getArString("Common.CurrentProvince") + ": ";
		// The value at ARRAY_KEY_PREFIX+4 is looked up as "provinceName.p" plus that value to name
		// the current province.
		curProvince.txt += fortress.Data.getArString("provinceName." + "p" + cityInfo[fortress.Global.ARRAY_KEY_PREFIX + 4].Value);

		// Sets a default selection. selectedProvince persists across later pushes because only
		// Init resets it to null.
		if(selectedProvince == null)
		{
			selectedProvince = provinceData[0] as Province;
		    selectedProvince.selected = true;
		}
	}
	
	public virtual void InitProvinceData()
	{
		UnityScript.Lang.Array keyArr = _Global.GetObjectKeys(((fortress.Data)Datas.instance()).provinceNames());
		int i;
		for(i = 0; i < keyArr.length; i++)
		{
			Province province = new Province();
			// Splitting the key on 'p' keeps the part after the first 'p' as the id: "p12" splits
			// into "" and "12", which gives id 12.
			province.id = fortress.Global.INT32((keyArr[i]as string).Split("p"[0])[1]);
			province.name = fortress.Data.getArString("provinceName." + keyArr[i]);
			provinceData.Push(province);
		}
	}
	
	public override void handleItemAction(string action, System.Object param)
	{
		switch(action)
		{
			case "province_select":
				// The old flag is cleared before the new one is set, so only one row shows as
				// selected.
				if(selectedProvince != null)
					selectedProvince.selected = false;
				selectedProvince = param as Province;
				selectedProvince.selected = true;
				break;
		}
	}
	
	public override void DrawItem()
	{
		icon.Draw();
		curProvince.Draw();
		newProvince.Draw();
		provinceList.Draw();
		
		btnSubmit.Draw();
		btnCancel.Draw();
	}
	public virtual void StartTeleport()
	{
		// 911 is the same item whose name and icon Init displays.
		MyItems.instance().useTeleportProvinceDo(911, selectedProvince.id);
	}
	
	public override void Update()
	{
		provinceList.Update();
	}
}
