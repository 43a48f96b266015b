/*
 * Renders one bookmark row with a selection toggle, editable title, coordinates and three tag
 * buttons. SetRowData binds a BookmarkItemInfo and snaps the layout to the current mode. Update
 * then slides the toggle and labels 12 pixels per frame between the x captured in Awake and minus
 * the toggle's width, following the static editMode shared by every row. Draw fades the toggle by
 * how far it has slid in. Tag clicks flip local flags, swap button textures and write the flags
 * back to the bound data.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BookmarkItem : ListItem
{
	/// <summary>
	/// Rows are reused for different data, so every handler, visibility flag and position is reset
	/// here rather than kept from the previous row.
	/// </summary>
	public override void SetRowData( object data ) {
		m_data = data as Bookmark.BookmarkItemInfo;

		inputTextTitle.hidInput = false;
		inputTextTitle.inputDoneFunc = inputDoneFunc;
		
  		lblbg.visible = false;
		itemData = m_data;
		title.txt = m_data.name;
		inputTextTitle.txt = m_data.name;
		
		description.txt = "(" + m_data.x + "," + m_data.y + ")";
		
		canEdit = m_data.permitDel;
		toggle.SetVisible(m_data.permitDel);
		toggle.selected = m_data.selectedFlag;
		toggle.valueChangedFunc = ( bool v ) => itemData.selectedFlag = v;
		
		lblRaceIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race48",1);
		
		bgButton.clickParam = data;
		bgButton.OnClick = onItemClick;
		
		btnFavorite.visible = canEdit;
		btnFriendly.visible = canEdit;
		btnHostile.visible = canEdit;
		
		if(!string.IsNullOrEmpty(m_data.attachInfo) && m_data.attachInfo != string.Empty)
		{
			lblAttachInfo.visible = true;
			lblAttachInfo.txt = m_data.attachInfo;
		}
		else
		{
			lblAttachInfo.visible = false;
		}

		btnFavorite.OnClick = btnFavoriteClick;
		btnFriendly.OnClick = btnFriendlyClick;
		btnHostile.OnClick = btnHostileClick;
		
		// Target toggle x is posMax while editing and fully off the left edge otherwise. All
		// labels are shifted by the same delta, so a bound row appears at rest instead of sliding
		// in.
		int max = editMode == true ? posMax : -(int)toggle.rect.width;
		
		if(toggle.rect.x != max)
		{
			int delta = (int)(max - toggle.rect.x);
			toggle.rect.x += delta;
			title.rect.x += delta;
			inputTextTitle.rect.x = title.rect.x;
			description.rect.x += delta;
			lblAttachInfo.rect.x += delta;
			lblRaceIcon.rect.x += delta;
		}

		btnEdit.OnClick = btnEditClick;
		inputTextTitle.visible =false;
		title.visible = true;
		
		isFavorite = m_data.isFavorite;
		isHostile = m_data.isHostile;
		isFriendly = m_data.isFriendly;
		setButtonsOfTagDisplaySetting();

	}
	
	public override void Awake()
	{
		base.Awake();
		// Awake records the laid-out toggle x as the resting position for edit mode, so it must
		// run before any SetRowData or Update call.
		posMax = (int)toggle.rect.x;
	}
	
	[System.NonSerialized]
	public static bool editMode = false;
	private int posMax = 0;
	private Bookmark.BookmarkItemInfo itemData;
	private bool isFavorite = false;
	private bool isFriendly = false;
	private bool isHostile = false;
	[System.NonSerialized]
	public static BookMarkMenuType Menutype = BookMarkMenuType.All;
    public ToggleButton toggle;
    public Button bgButton;
    public Label divideline;
    
    public Button btnEdit;
    public Label lblAttachInfo;
	public Label lblRaceIcon;
	public Label lblbg;
    public Label bgClick;
    
    public Button btnFavorite;
    public Button btnFriendly;
    public Button btnHostile;
    
    public InputText inputTextTitle;
  
    
	private Bookmark.BookmarkItemInfo m_data;
	private bool canEdit;
	
	public static void reset()
	{
		editMode = false;
	}

	/// <summary>
	/// Each frame moves the toggle one step toward its target and moves the text labels by the same
	/// amount so they stay aligned.
	/// </summary>
	public override void Update()
	{
		int max = (int)toggle.rect.width;
		int min = -max;
		int speed = 12;

		if (editMode)
		{
			if (toggle.rect.x < posMax)
			{
				toggle.rect.x += speed;
				if (toggle.rect.x > posMax)
				{
					// When a step overshoots, speed is cut by the overshoot so the labels move
					// only as far as the toggle did; e.g. posMax 10, x 4: x becomes 16, speed
					// drops to 6 and x is set to 10.
					speed -= (int)(toggle.rect.x - posMax);
					toggle.rect.x = posMax;
				}

				title.rect.x += speed;
				description.rect.x += speed;
				inputTextTitle.rect.x = title.rect.x;
				lblAttachInfo.rect.x += speed;
				lblRaceIcon.rect.x += speed;
			}
			
			if (canEdit)
				btnEdit.visible = true;
			else
				btnEdit.visible = false;
			
			
			// In edit mode the input field replaces the title only for the entry whose data is
			// marked as editing, and the tag buttons are hidden.
			inputTextTitle.visible = m_data.editing;
			lblbg.visible = m_data.editing;
			title.visible = !inputTextTitle.visible;
			btnFavorite.visible = false;
			btnFriendly.visible = false;
			btnHostile.visible = false;

		}
		else
		{
			
			if (toggle.rect.x > min)
			{
				toggle.rect.x -= speed;
				
				//固定數量在最小值
				if (toggle.rect.x < min)
				{
					speed -= (int)(min - toggle.rect.x);
					toggle.rect.x = min;
				}

				title.rect.x -= speed;
				inputTextTitle.rect.x -= speed;
				description.rect.x = title.rect.x;
				lblAttachInfo.rect.x -= speed;
				lblRaceIcon.rect.x -= speed;
				inputTextTitle.visible = false;
				title.visible = true;
			}
			btnEdit.visible = false;
			lblbg.visible = false;
			
			if(canEdit)
			{
				btnFavorite.visible = true;
				btnFriendly.visible = true;
				btnHostile.visible = true;
			}
			
			setButtonsOfTagDisplaySetting();
		}
	}
	private void btnEditClick() {
        inputTextTitle.openKeyboard(true);
    	
		if (handlerDelegate != null)
			handlerDelegate.handleItemAction("bookmark_edit_item", m_data);
	}


	/// <summary>
	/// Returns the name the field should keep. Names containing a comma or either quote mark, or
	/// longer than 20 characters, restore the old name and push an error. A changed valid name is
	/// saved through ChangeName, and an unchanged name is returned without a save.
	/// </summary>
	protected virtual string inputDoneFunc(string newStr) {
		
        if(newStr.Contains(",") || newStr.Contains("'") || newStr.Contains("\"")) {
	        this.title.txt = m_data.name;
	        this.inputTextTitle.txt = m_data.name;
			ErrorMgr.instance().PushError("", Datas.getArString("bookmark.BookmarkName1"));
			return m_data.name;
		} else if(newStr.Length > 20) {
	        this.title.txt = m_data.name;
	        this.inputTextTitle.txt = m_data.name;
			ErrorMgr.instance().PushError("", Datas.getArString("bookmark.BookmarkName2"));
			return m_data.name;
		} else if(m_data.name != newStr) {
			m_data.ChangeName(newStr);
	        this.title.txt = newStr;
	        this.inputTextTitle.txt = newStr;
        }

		return newStr;
	}
	
	private void btnFavoriteClick()
	{
		isFavorite = !isFavorite;
		setButtonsOfTagDisplaySetting();
		setBookMarkTags();
	}
	
	private void btnFriendlyClick()
	{
		isFriendly = !isFriendly;
		setButtonsOfTagDisplaySetting();
		setBookMarkTags();
	}
	
	private void btnHostileClick()
	{
		isHostile = !isHostile;
		setButtonsOfTagDisplaySetting();
		setBookMarkTags();
	}
    
	/// <summary>
	/// Each tag button shows one texture when its flag is set and another when it is clear, so this
	/// must follow any flag change.
	/// </summary>
	private void setButtonsOfTagDisplaySetting()
   	{
		btnFavorite.mystyle.normal.background = isFavorite ? (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_quest_recommend") :
			(Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_xingdi");
		
		btnFriendly.mystyle.normal.background = isFriendly ? (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Peace2") :
			(Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Peace");
		
		btnHostile.mystyle.normal.background = isHostile ? (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/swords") :
			(Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Hostility");
    }
    
    private void setColor()
    {
    	title.mystyle.normal.textColor = new Color(1f,253f/255,218f/255);
    	description.mystyle.normal.textColor = new Color(1f,253f/255,218f/255);
    	lblAttachInfo.mystyle.normal.textColor = new Color(248f/255,168f/255,82f/255);
    }
    
    private void resetColor()
    {
    	title.mystyle.normal.textColor = new Color(67f/255,50f/255,30f/255);
    	description.mystyle.normal.textColor = new Color(67f/255,50f/255,30f/255);
    	lblAttachInfo.mystyle.normal.textColor = new Color(135f/255,92f/255,25f/255);
    }
    
  
    
	/// <summary>
	/// Colors are reset every draw, so the highlight from setColor applies only to the row that
	/// matches the stored selection.
	/// </summary>
	public override int Draw()
	{
		int max = (int)toggle.rect.width;
		int min = -max;
		resetColor();
		float mgin = toggle.rect.x - min;
		float mgin_max = posMax - min;
		// Toggle alpha is its slide progress; e.g. toggle width 40 and posMax 10 give a range of
		// 50, so at x -15 the scale is 25 / 50 = 0.5.
		float scale = mgin / mgin_max;
		
		GUI.BeginGroup(rect);
		
		// The nested if makes the highlight need a matching stored id and, for id 0, also a
		// matching stored name, since id 0 alone is not enough to pick the row. lblbg is drawn
		// either way.
		if(m_data.id == PlayerPrefs.GetInt("bookmark"))
			
			if(m_data.id != 0 || (m_data.id == 0 && m_data.name == PlayerPrefs.GetString("bookmark_city")) )
			{
				bgClick.Draw();
				setColor();
			}
		lblbg.Draw();
		bgButton.Draw();

		// GUI.color is restored right after the toggle so the fade does not affect the rest of the
		// row.
		var curColor = GUI.color;
		var fadedColor = curColor;
		fadedColor.a = scale;
		GUI.color = fadedColor;
		toggle.Draw();
		GUI.color = curColor;
		
		title.Draw();
		inputTextTitle.Draw();
		description.Draw();
		lblAttachInfo.Draw();
		divideline.Draw();
		
		btnEdit.Draw();
		btnFavorite.Draw();
		btnFriendly.Draw();
		btnHostile.Draw();

		GUI.EndGroup();
		return 0;
	}
	
	/// <summary>
	/// Clicks are ignored while the entry is being renamed. A chosen row is saved to PlayerPrefs,
	/// with the name stored as well for id 0, and Draw reads that back for the highlight.
	/// </summary>
	private void onItemClick(object param) {
		if(m_data.editing)
			return ; 
		
	    if(this.handlerDelegate != null)
			handlerDelegate.handleItemAction("bookmark_select_item", m_data);
		
		if(m_data.id == 0)
			PlayerPrefs.SetString("bookmark_city", m_data.name);
		PlayerPrefs.SetInt("bookmark", m_data.id);
	}
    
	/// <summary>
	/// All three flags are written on each tag click, not just the one that changed.
	/// </summary>
	private void setBookMarkTags()
	{
		m_data.ChangeFavorite(isFavorite);
		m_data.ChangeFriendly(isFriendly);
		m_data.ChangeHostile(isHostile);
	}
	
 }
