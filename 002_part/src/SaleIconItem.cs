/*
 * Sale icon that Init binds to a saleNotice, showing its image tile and title. Clicking sends a
 * notice BI call with the sale id and then follows the destination in the same way as NoticeItem:
 * "url:" addresses are opened with the player's tvuid filled in, and anything else goes to Linker.
 * Unlike NoticeItem, clicking does not pop the current menu.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SaleIconItem : FullClickItem
{
    saleNotice notice = null;
    public virtual void Init(object data) {
    	base.Init();
    	line.SetVisible(false);
        notice = data as saleNotice;
        var bimage = notice.Image;

        icon.useTile = true;
        icon.tile.spt = TextureMgr.instance().ActivitySpt();
        icon.tile.name = bimage;
        icon.tile.spt.edge = 0;
    	
      	btnDefault.mystyle.active.background = TextureMgr.instance().LoadTexture("a_0_square", TextureType.BACKGROUND);
		
		description.txt = notice.Title;
        btnDefault.OnClick = () => {
			UnityNet.SendNoticeBI(notice.SaleId);
			// open url
			var pattern = "url:";
			if( notice.Destination.StartsWith(pattern) ) {
				var url = notice.Destination.Substring(pattern.Length);
				url = url.Replace("$$USERID$$", string.Empty + global::Datas.instance().tvuid());
				Application.OpenURL(url);
			} else
				Linker.DefaultActionHandler(notice.Destination);
				
		};
    }
	
	public override int Draw() {
		// A hidden icon draws nothing and returns 0; a drawn one returns -1.
		if(!visible)
			return 0;
		
		base.Draw();
		GUI.BeginGroup(rect);
		
		icon.Draw();
		description.Draw();

		GUI.EndGroup();
		return -1;
	}
	
	public override void Update() {
		if(notice == null)
			return;
			
		// Only timed notices replace the title with a live countdown, refreshed every frame; with
		// no notice bound, Update does nothing.
		if(notice.EndTime!=0 && notice.Destination=="TimePeriod")
			description.txt = notice.FormatTimeLeft();
	}
}
