/*
 * Popup listing notices in a scroll list. Init loads the row prefab, uses its NoticeItem as the
 * list template and wires the close button to send a notice BI call with 2 before popping. OnPush
 * refills the list from ChatNotices each time the popup is shown. Update passes through to the
 * list.
 */
using UnityEngine;

[System.Serializable]
public class NoticePopup : PopMenu
{
    public ScrollList chatNotices;
    public NoticeItem itemTemplate;
	public Label lineup;
	public Label linedown;
	
    public override void Init()
    {
    	base.Init();
    	var prefab = TextureMgr.instance().LoadPrefab("menu/activity/NoticeItem");
        itemTemplate = (prefab as GameObject).GetComponent(typeof(NoticeItem)) as NoticeItem;
        chatNotices.Init(itemTemplate);
        title.txt = fortress.Data.getArString("Common.Notice");
        btnClose.OnClick = () => { 
        	UnityNet.SendNoticeBI(2);
        	MenuMgr.instance.PopMenu(string.Empty);
        };
    }
    
    public override void Update()
    {
        base.Update();
        chatNotices.Update();
    }
    
    public override void OnPush(object param)
    {
        base.OnPush(param);
        SetListData();
    }

    public virtual void SetListData()
    {
        var lists = ChatNotices.instance().GetNoticesList();
        chatNotices.SetData(lists);
    }

	public override void DrawItem()
	{
		lineup.Draw();
		chatNotices.Draw();
		linedown.Draw();
	}
	
	public override void OnPopOver()
	{
		// Closing destroys the loaded template and clears the list, so the next Init loads the
		// prefab again.
		UIObject.TryDestroy(itemTemplate);
		itemTemplate = null;
        chatNotices.Clear();
	}
}
