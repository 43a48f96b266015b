/*
 * Binds one Notice to a list row that shows its image tile and detail text. Clicking the row sends
 * a notice BI call with the sale id and closes the current menu. A destination that begins with
 * "url:" is opened as a web address; any other destination goes to Linker.DefaultActionHandler.
 */
using UnityEngine;
using System;

[System.Serializable]
public class NoticeItem : FullClickItem
{
	public override void SetRowData(object data) {
		var bs = data as Notice;
		var bimage = bs.Image;
	
		description.txt = bs.Detail;
	
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().ActivitySpt();
		icon.tile.name = bimage;
	
		btnDefault.OnClick = () => {
			UnityNet.SendNoticeBI(bs.SaleId);
			MenuMgr.instance.PopMenu(string.Empty);
			
			// open url
			var pattern = "url:";
			// The prefix is stripped and each $$USERID$$ placeholder is replaced with the player's
			// tvuid before the address is opened.
			if( bs.Destination.StartsWith(pattern) ) {
				var url = bs.Destination.Substring(pattern.Length);
				url = url.Replace("$$USERID$$", string.Empty + global::Datas.instance().tvuid());
				Application.OpenURL(url);
			}
			else
				Linker.DefaultActionHandler(bs.Destination);
		};
	}
	
	public override int Draw() {
		base.Draw();
		GUI.BeginGroup(rect);
		
		icon.Draw();
		description.Draw();

		GUI.EndGroup();
		return -1;
	}

	public override void Init() {
		base.Init();
		// Init puts the divider line in a 5-pixel strip along the bottom of the row.
		line.rect = new Rect(0, (float)rect.height - 5, (float)rect.width, 5);
		icon.rect.y = 10;
	}
}
