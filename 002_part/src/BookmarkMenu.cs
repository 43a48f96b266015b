/*
 * Shows the player's bookmarks in a paged list of ten per page, filtered by an All, Favorite,
 * Friendly or Hostile tab whose choice is kept in PlayerPrefs. OnPush asks Bookmark for the server
 * list, and onBookMarkLoaded then runs ResetDataSource, which filters into curDataSource and picks
 * the start page. It then runs UpdateItems, which cuts that page out and hands it to the scroll
 * list through pageLoaded. An edit mode, held in the static BookmarkItem.editMode, swaps the tab
 * bar for a delete button and a select-all toggle. Closing through the home button or picking an
 * item first saves location changes through Bookmark and then pops the menu.
 */
using UnityEngine;
using fortress;


[System.Serializable]
public class BookmarkMenu : Menu,IEventHandler
{
    public Label headBgLabel;
    public Label bottomBgLabel;
    public Label l_title;
    public Button btn_home;
    public Button btn_edit;
    public Button btn_del;
	
	public Button btnAll;
	public Button btnFriendly;
	public Button btnHostile;
	public Button btnFavorite;
	
	public Label lblAll;
	public Label lblFriendly;
	public Label lblHostile;
	public Label lblFavorite;
	
	public ToggleButton togbtSelectedAll;
    public ScrollList scrollList;
    public ListItem listItem;
    public Label lblEmpty;
    /// <summary>
    /// Full bookmark list last fetched from Bookmark, unfiltered; the delete handler scans this
    /// list, not the filtered one, for entries whose selectedFlag is set.
    /// </summary>
    UnityScript.Lang.Array bookmarkInfo = null;
	
	/// <summary>
	/// Active filter tab; Init overwrites this default with the value GetCurType reads from
	/// PlayerPrefs.
	/// </summary>
	public BookMarkMenuType menuType = BookMarkMenuType.All;
	/// <summary>
	/// Tab buttons and their labels, hidden together while editing and shown again when editing
	/// ends or the menu is pushed.
	/// </summary>
	SimpleUIObj[] uiBottoms = null;
    /// <summary>
    /// Entry currently marked editing; at most one at a time, because the previous one is cleared
    /// when another is chosen or edit mode toggles.
    /// </summary>
    Bookmark.BookmarkItemInfo editItem = null;
    /// <summary>
    /// Bookmarks that pass the current tab filter; pages are cut from this list.
    /// </summary>
    UnityScript.Lang.Array curDataSource = null;
    /// <summary>
    /// Callback passed in on push; it is called once with the chosen bookmark's x and y and then
    /// cleared.
    /// </summary>
    Boo.Lang.ICallable OnItemSelected = null;
    public Input2Page b4g;
    public Label bg;
    /// <summary>
    /// 1-based page currently shown, which UpdateItems redraws.
    /// </summary>
    protected int curPage = 1;
    protected UnityScript.Lang.Array showList = null;
    /// <summary>
    /// Set when the remembered bookmark sits in one of the last two slots of its page, so the list
    /// scrolls down to show it; only OnPush clears it again.
    /// </summary>
    bool moveToBottom = false;
	public override void Init ()
	{
		// BookmarkItem keeps shared static state such as editMode, so its reset is also hooked to
		// a game restart and not only to OnPop.
		GameMain.instance().resgisterRestartFunc(new DelegateCallable(()=>BookmarkItem.reset()));
		editItem = null;
        bookmarkInfo = new UnityScript.Lang.Array();
        curDataSource = new UnityScript.Lang.Array();
        // The list builds rows from the listItem template and reports row actions back to this
        // menu's handleItemAction.
        scrollList.Init(listItem);
        scrollList.itemDelegate = this;
        // page setting
        b4g.Init();
        b4g.pageChangedHandler = pageChangedHandler;
		menuType = GetCurType();
		
		uiBottoms = new SimpleUIObj[]{btnAll,btnFavorite,btnHostile,btnFriendly,lblAll,lblFavorite,lblHostile,lblFriendly};
		l_title.txt = Data.getArString("Bookmark.Bookmarks");
		btn_edit.txt = Data.getArString("Common.Edit");
		btn_del.txt = Data.getArString("Common.Delete");
		lblEmpty.txt = Data.getArString("Bookmark.Empty");
		
		// Delete controls appear only in edit mode.
		btn_del.SetVisible(false);
		togbtSelectedAll.SetVisible(false);
        // Home closes the menu only after Bookmark reports back; on success a saved message shows
        // if anything changed, and on failure the localized error is pushed and the menu still
        // closes.
        btn_home.OnClick = new System.Action<object>((param) => {
            Bookmark.instance().setLocationsChanged(new DelegateCallable((bool changed) =>
            {
                MenuMgr.instance.PopMenu("");
                if (changed)
                    MenuMgr.instance.PushMessage(Data.getArString("bookmark.BookmarkSaved"));
            }),
                new DelegateCallable((string errorMsg, string errorCode) =>
                {
                    var showMsg = UnityNet.localError(errorCode, errorMsg, null);
                    ErrorMgr.instance().PushError("", showMsg);
                    MenuMgr.instance.PopMenu("");
                }));
        });
        // Toggling clears select-all and any item's editing flag, then enables or disables every
        // row's background button to match the new mode.
        btn_edit.OnClick = new System.Action<object>((param) =>
        {
            BookmarkItem.editMode = !BookmarkItem.editMode;
			togbtSelectedAll.selected = false;
            if (editItem != null)
                editItem.editing = false;
            updateItemEditMode();

			if(BookmarkItem.editMode)
			{
				btn_edit.txt = Data.getArString("Common.Done");
	            btn_del.SetVisible(true);
				togbtSelectedAll.SetVisible(true);
				for(var i=0; i<uiBottoms.Length; i++)
                    uiBottoms[i].SetVisible(false);
			}
			else
			{
				btn_edit.txt = Data.getArString("Common.Edit");
	            btn_del.SetVisible(false);
				togbtSelectedAll.SetVisible(false);
				for(var i=0; i<uiBottoms.Length; i++)
					uiBottoms[i].SetVisible(true);
				// Leaving edit mode unticks each visible row's checkbox.
				var items = scrollList.items;
				for(var i=0; i<items.length; i++)
				{
					var bm = items[i] as BookmarkItem;
					bm.toggle.selected = false;
				}
            }
		});
        btn_del.OnClick = new System.Action<object>((param) =>
        {
            // Gathers the ids of flagged entries across the whole list, not only the current page
            // or tab, and deletes them in one request; when that completes, the list is rebuilt
            // from Bookmark and select-all is cleared.
            if (bookmarkInfo != null && bookmarkInfo.length > 0)
            {
                var delID = new UnityScript.Lang.Array();
                for (int i = 0; i < bookmarkInfo.length; i++)
                {
                    var _bookmarkInfo_ = bookmarkInfo[i] as Bookmark.BookmarkItemInfo;
                    if ((_bookmarkInfo_ as Bookmark.BookmarkItemInfo).selectedFlag)
                    {
                        delID.Add((_bookmarkInfo_ as Bookmark.BookmarkItemInfo).id);
                    }

                }
                if (delID.length > 0)
                {
                    Bookmark.instance().deleteBookmark(delID, new DelegateCallable(() =>
                        {
                            ResetDataSource();
                            UpdateItems();
							togbtSelectedAll.selected = false;
                        }
                    ));
                }
            }

        });
		
		// Select-all sets flags only on entries in the current tab that allow deletion, then
		// rebuilds the list so the rows show the new flags.
		togbtSelectedAll.valueChangedFunc=(val)=>{
			if(curDataSource != null && curDataSource.length>0)
			{
				foreach(Bookmark.BookmarkItemInfo item in curDataSource)
				{
                    if (item.permitDel)
                    {
                        item.selectedFlag = val;
                    }
				}
            }
            ResetDataSource();
            UpdateItems();
		};

        // Header and bottom bar backgrounds are tiled from the shared background sprite.
        headBgLabel.useTile = true;
        headBgLabel.tile.spt = TextureMgr.instance().BackgroundSpt();
        headBgLabel.tile.name = "small_bar_bottom";
        bottomBgLabel.useTile = true;
        bottomBgLabel.tile.spt = TextureMgr.instance().BackgroundSpt();
        bottomBgLabel.tile.name = "tool bar_bottom";
		initButtonsBottomClickHandler();
	}
	
	public override void OnPush(object param)
	{
		base.OnPush(param);
        OnItemSelected = param as Boo.Lang.ICallable;
        // paper bg middle sprite
        var t1 = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
        bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(t1,null);
        bgMiddleBodyPic.name = "ui_paper_bottom";
        bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
        bgStartY = 86;
        bgMiddleBodyPic.spt.edge = 0;
        bgMiddleBodyPic.SetSpriteEdge(-1);
        // Number of middle background tiles needed to cover the menu's height.
        repeatTimes = (int)((rect.height - 1) / bgMiddleBodyPic.rect.height + 1);

        btn_edit.txt = Data.getArString("Common.Edit");
		// Refreshes the tab icons for the saved menuType.
		buttonsBottomSetting();

        // Drops the scroll-to-bottom request left over from the last visit before the new list is
        // built.
        moveToBottom = false;
        for (int i = 0; i < uiBottoms.Length; i++)
            uiBottoms[i].SetVisible(true);
		// The list is filled only once the server bookmarks arrive, in onBookMarkLoaded.
		Bookmark.instance().reqServerBookmarks(new DelegateCallable(onBookMarkLoaded));
    }


    protected virtual void onBookMarkLoaded()
    {
        // Every selection flag is cleared so that no old ticks carry into a new visit, then the
        // filter and page are rebuilt.
        bookmarkInfo = Bookmark.instance().getBookmarks(false);
        if (bookmarkInfo != null)
        {
            foreach (Bookmark.BookmarkItemInfo _item in bookmarkInfo)
                _item.selectedFlag = false;

            ResetDataSource();
            UpdateItems();
        }
    }
    /// <summary>
    /// Rows cannot be tapped while editing; this runs after every page load so that new rows match
    /// the mode.
    /// </summary>
    void updateItemEditMode()
    {
        var items = scrollList.items;
        int i = 0;
        BookmarkItem item = null;
        for (i = 0; i < items.length; i++)
        {
            item = items[i] as BookmarkItem;
            item.bgButton.SetDisabled(BookmarkItem.editMode);
        }
    }

    /// <summary>
    /// Updates the pager and replaces the list rows, then scrolls to the top, or to the bottom when
    /// moveToBottom is set, and reapplies edit mode to the fresh rows.
    /// </summary>
    protected virtual void pageLoaded(int cur, int total, UnityScript.Lang.Array list)
    {
        var items = list;

        b4g.setPages(cur, total);
        curPage = cur;

        scrollList.Clear();
        scrollList.SetData(items);
        scrollList.ResetPos();
		if(moveToBottom)
            scrollList.MoveToBottom();
        updateItemEditMode();
    }

    public virtual void ResetDataSource()
    {
        ResetDataSource(false);
    }

    /// <summary>
    /// Rebuilds curDataSource from Bookmark for the current tab, then chooses curPage so the
    /// bookmark remembered in PlayerPrefs is on screen, falling back to page 1.
    /// </summary>
    public virtual void ResetDataSource(bool isSorted)
    {
		
        bookmarkInfo = Bookmark.instance().getBookmarks(isSorted);
        curDataSource = new UnityScript.Lang.Array();
        if (bookmarkInfo != null)
        {
            for (int i = 0; i < bookmarkInfo.length; i++)
            {
                var item = bookmarkInfo[i] as Bookmark.BookmarkItemInfo;
				BookMarkMenuType menuType = this.menuType;
				if(menuType == BookMarkMenuType.All)
					curDataSource.Add(item);
				else if(menuType ==BookMarkMenuType.Favorite)
				{
					if(item.isFavorite)
						curDataSource.Add(item);
				}
				else if(menuType ==BookMarkMenuType.Friendly)
				{
					if(item.isFriendly)
				       curDataSource.Add(item);
				}
				else if(menuType ==BookMarkMenuType.Hostile)
					if(item.isHostile)
				       curDataSource.Add(item);
            }
			curPage = 1;
			for(int i=0;i<curDataSource.length;i++)
			{
                var tempItem = curDataSource[i] as Bookmark.BookmarkItemInfo;
                // A matching saved id is enough for a nonzero id; an id of 0 also needs the saved
                // city name to match.
                if (tempItem.id==PlayerPrefs.GetInt("bookmark"))
				{
                    if (tempItem.id != 0 || tempItem.id == 0 && tempItem.name == PlayerPrefs.GetString("bookmark_city"))
                    {
                        // Converts the index to a 1-based page of ten: i = 13 gives 14 / 10 + 1 =
                        // 2, while i = 9 gives 10 / 10 = 1 because ten divides evenly.
                        curPage = ((i + 1) % 10 == 0) ? ((i + 1) / 10) : ((i + 1) / 10 + 1);
                        // Slot within the page, from 1 to 10; slots 9 and 10 need scrolling, so i
                        // = 18 (slot 9 of page 2) sets moveToBottom.
                        if ((i % 10 + 1) > 8)
                            moveToBottom = true;
                        break;
                    }
				}
			}
			
            // The empty label also hides the pager and its backing in DrawItem.
            if (curDataSource.length > 0)
                lblEmpty.SetVisible(false);
            else
                lblEmpty.SetVisible(true);
        }
        
       

    }

	
	
	
    /// <summary>
    /// Row actions sent by the scroll list items.
    /// </summary>
    public override void handleItemAction(string action, object param)
    {
        switch (action)
        {
            // Only one row can be in editing state, so the previous one is cleared first.
            case "bookmark_edit_item":
                if (editItem != null)
                    editItem.editing = false;

                editItem = param as Bookmark.BookmarkItemInfo;
                editItem.editing = true;
                break;
            // Picking a bookmark hands its coordinates to the caller's callback once, then saves
            // changes and closes the menu the same way the home button does.
            case "bookmark_select_item":
					var info  = param as Bookmark.BookmarkItemInfo;
                  
					if (OnItemSelected != null)
					{
						OnItemSelected.Call(new object[] { Global.INT32(info.x), Global.INT32(info.y) });
						OnItemSelected = null;
                    }
                    Bookmark.instance().setLocationsChanged(new DelegateCallable((bool changed) =>
                    {
                        MenuMgr.instance.PopMenu("");
                        if (changed)
                            MenuMgr.instance.PushMessage(Data.getArString("bookmark.BookmarkSaved"));
                    }),
                    new DelegateCallable((string errorMsg, string errorCode) =>
                    {
                        ErrorMgr.instance().PushError("", UnityNet.localError(errorCode, errorMsg, null));
                        MenuMgr.instance.PopMenu("");
                    }));
				break;

        }
    }

    /// <summary>
    /// Resets shared item state and hides the edit controls; rows are re-enabled because edit mode
    /// may have left them disabled.
    /// </summary>
    public override void OnPop()
    {
        BookmarkItem.reset();
        btn_del.SetVisible(false);
		togbtSelectedAll.SetVisible(false);
		togbtSelectedAll.selected = false;
        var items = scrollList.items;
        int i = 0;
        BookmarkItem item = null;
        for (i = 0; i < items.length; i++)
        {
            item = items[i] as BookmarkItem;
            item.bgButton.SetDisabled(false);
        }
    }

    public override void Update()
    {
        scrollList.Update();
    }

    public override void DrawBackground()
    {
        // The middle background draws only on repaint events, so layout and input passes skip it.
        if (Event.current.type != EventType.Repaint)
            return;
        DrawMiddleBg();

    }

    public override void DrawTitle()
    {
        headBgLabel.Draw();
        bottomBgLabel.Draw();
        l_title.Draw();
        btn_home.Draw();
        btn_edit.Draw();
        btn_del.Draw();
		togbtSelectedAll.Draw();
    }

    public override void DrawItem()
    {
        // The pager and its backing label are hidden when the list is empty.
        if (!lblEmpty.visible)
        {
            b4g.Draw();
            bg.Draw();
        }
        scrollList.Draw();
        lblEmpty.Draw();
		lblAll.Draw();
		btnAll.Draw();
		
		lblFavorite.Draw();
		btnFavorite.Draw();
		
		lblFriendly.Draw();
		btnFriendly.Draw();
		
		lblHostile.Draw();
		btnHostile.Draw();
    }
	
	/// <summary>
	/// Each tab sets the filter, refreshes the icons, rebuilds with getBookmarks(true), shows the
	/// page and saves its index for GetCurType: 0 All, 1 Favorite, 2 Friendly, 3 Hostile.
	/// </summary>
	void initButtonsBottomClickHandler()
	{
		btnFavorite.OnClick = new System.Action(() => {
			menuType = BookMarkMenuType.Favorite;
			buttonsBottomSetting();
	        ResetDataSource(true);
	        UpdateItems();
			SaveCurType(1);
        });
		btnFriendly.OnClick = new System.Action(() => {
			menuType = BookMarkMenuType.Friendly;
			buttonsBottomSetting();
	        ResetDataSource(true);
	        UpdateItems();
			SaveCurType(2);
        });
		btnHostile.OnClick = new System.Action(() => {
			menuType = BookMarkMenuType.Hostile;
			buttonsBottomSetting();
	        ResetDataSource(true);
	        UpdateItems();
			SaveCurType(3);
        });
		btnAll.OnClick = new System.Action(() => {
			menuType = BookMarkMenuType.All;
			buttonsBottomSetting();
	        ResetDataSource(true);
	        UpdateItems();
			SaveCurType(0);
        });
	}
	
	/// <summary>
	/// The selected tab gets its selected icon and the square_black label backing, and the others
	/// get the normal icon and square_black_4; All uses the same texture in both states.
	/// </summary>
	void buttonsBottomSetting()
	{
		Texture2D star_normal = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_xingdi");
		Texture2D star_selected = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_quest_recommend");
		Texture2D friendly_normal = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Peace");
		Texture2D friendly_selected = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Peace2");
		Texture2D hostile_normal = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Hostility");
		Texture2D hostile_selected = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/swords"); 
		
		Texture2D bookmarkAll_normal = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_bookmark_big");
		Texture2D bookmarkAll_selected = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_bookmark_big");
		
		bool isFavorite = menuType == BookMarkMenuType.Favorite;
		bool isBookmark = menuType == BookMarkMenuType.All;
		bool isHostile = menuType == BookMarkMenuType.Hostile;
		bool isFriendly = menuType == BookMarkMenuType.Friendly;
		
		btnHostile.mystyle.normal.background = isHostile ? hostile_selected : hostile_normal;
		btnAll.mystyle.normal.background = isBookmark ? bookmarkAll_selected : bookmarkAll_normal;
		btnFavorite.mystyle.normal.background = isFavorite ? star_selected : star_normal;
		btnFriendly.mystyle.normal.background = isFriendly ? friendly_selected : friendly_normal;
		
		Texture2D black0 = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/square_black_4");
		Texture2D black1 = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/square_black");
		lblAll.mystyle.normal.background = isBookmark ? black1 : black0;
		lblFavorite.mystyle.normal.background = isFavorite ? black1 : black0;
		lblHostile.mystyle.normal.background = isHostile ? black1 : black0;
		lblFriendly.mystyle.normal.background = isFriendly ? black1 : black0;
	}

    public override void OnPopOver()
    {
        scrollList.Clear();
    }
	
	
	/// <summary>
	/// Clamps the page to the last page and copies that page's slice of curDataSource. For 23
	/// entries totalPages is 3, and page 3 takes indices 20 to 22 before the break; an empty list
	/// still counts as one page with no rows.
	/// </summary>
	protected virtual void pageChangedHandler(int page){
        int totalPages = curDataSource.length % 10 == 0 ? (curDataSource.length / 10) : (curDataSource.length / 10 + 1);
        if (curDataSource.length == 0)
            totalPages = 1;
        if (page > totalPages)
            page = totalPages;
        showList = new UnityScript.Lang.Array();
        for (int i = (page - 1) * 10; i < page * 10; i++)
        {
            if (i >= curDataSource.length)
            {
                break;
            }
            showList.Add(curDataSource[i]);

        }
        pageLoaded(page, totalPages, showList);
    }

    /// <summary>
    /// Redraws the current page, which pageChangedHandler clamps if the list has shrunk.
    /// </summary>
    public virtual void UpdateItems()
    {
        pageChangedHandler(curPage);
		
    }
	
	/// <summary>
	/// Stores the tab index that GetCurType reads back on Init.
	/// </summary>
	public virtual void SaveCurType(int index)
	{
		PlayerPrefs.SetInt("bookmark_type",index);
	}
	
	/// <summary>
	/// Maps the saved tab index back to a filter; a missing key reads as 0, and that or any unknown
	/// value falls back to All.
	/// </summary>
	public virtual BookMarkMenuType GetCurType(){
		if(PlayerPrefs.GetInt("bookmark_type") != 0)
		{
			switch(PlayerPrefs.GetInt("bookmark_type"))
			{
				case 0:
					return BookMarkMenuType.All;
				case 1:
					return BookMarkMenuType.Favorite;
				// The buttons save Friendly as 2 and Hostile as 3.
				case 2:
					return BookMarkMenuType.Friendly;
				case 3:
					return BookMarkMenuType.Hostile;
			}
		}
		return BookMarkMenuType.All;
	}
}
