/*
 * Shows one Arm as a gear list cell, built from a background button, a tiled icon, a rarity tint,
 * stars, a legendary frame, jewel sockets, an enhancement level and a select button, all drawn
 * inside an immediate-mode GUI group. Assigning TheArm (through SetRowData or SetSelectionData)
 * rebuilds the button and icon art. SetRect or WithinRect then sizes the icon, and Draw stacks the
 * layers each frame, changing and restoring the alpha of GUI.color for fades. mPosType tracks two
 * roles: a normal list cell, or a slot in the upgrade page's selection group whose clicks go to
 * the parent GearArmLevelUpgrade. Touch handling reads GetAbsoluteRect, which uses the screen
 * position captured during the last Draw.
 */
using System;
using fortress.Models.Jewel;
using fortress.Models.Jewel.GDS;
using fortress.Views.Jewel;
using UnityEngine;
using fortress.Models;
using fortress;

[Serializable]
public class GearScrollViewItem : ListItem, ITouchable
{
	// gs item teggle btn show state
	[NonSerialized()]
	public static int CurShowState = 0;
	public Button btnSelection;

	public Label	selectCheck;
	public Label 	enhanceLvIcon;
    public Label 	enhanceLevel;

	[Serializable]
	public enum HilightState
	{
		dark,
		hilight,
	};

	[Serializable]
	public enum ItemType
	{
		Scroll,
		Blank,
		Knight,
		ArmPanel,
		Move,
	}
	
	[Serializable]
	public enum PosType
	{
		normal,
		selection
	}
	
	[Serializable]
	public enum SelectState
	{
		locked,
		normal,
		selected
	}

	[Serializable]
	public enum ShowState
	{
		normal,
		showbtnselect
	}
	
	[Serializable]
	public class Tag
	{
		public GearScrollViewItem.ItemType type;
		public int position;
		public GearScrollViewItem.ItemType sourceType;

		public Tag()
		{
			type = GearScrollViewItem.ItemType.Scroll;
			position = -1;
			sourceType = GearScrollViewItem.ItemType.Blank;
		}
	}
	public Tag tagItem;
	
	protected string mImageName;
	protected string mBackgroundName;
	protected string mBackgroundActiveName;
	
	public Button btn;
	public Label lblIcon;
	public NotifyBug notfiyNum;
	public Label flashEdge;
	public LegendaryLevel legendaryFrame;
	/// <summary>
	/// Draw moves this alpha up and down between about 0.6 and 1; curFlashDir is +1 or -1.
	/// </summary>
	private float curFlashAlpha = 0.6f;
	private int curFlashDir = 1;
	
	protected FlashSqare m_flushAnim;

	Arm mArm;
	private PosType mPosType;
	public Label newArmGlow;
	public fortress.UIObjectAlphaTween armGlowAlphaAni;
	
	/// <summary>
	/// Page that receives tip and selection updates. It is set on the first click, by SetParent, or
	/// by SetSelectionData, which sets it only when it is still null.
	/// </summary>
	private GearArmLevelUpgrade mParentPage;
	/// <summary>
	/// UpdateHoldAlpha moves holdAlpha toward 0.4 while holdAlaphaEnable is true and back toward 1
	/// otherwise; Draw applies it to the icon only while enabled.
	/// </summary>
	private float holdAlpha = 1.0f;
	private bool holdAlaphaEnable = false;
	public Label forbidenEquip;
	
	Rect mTileRect;
	
	/// <summary>
	/// Setting GroupAlpha resets this to 1; Update then lowers it by 3 per second while it stays
	/// above minGroupAlpha.
	/// </summary>
	private float curGroupAlpha;
	private bool ifAlphaGroup;
	private float minGroupAlpha;
	
	private bool showIcon = true;
	
	public Texture rareTex;
	public Material texMat;
	public Label texLabel;

	private Color rareColor;
	public float alphaSpeed = 3.5f;

	/// <summary>
	/// Fade used only in the selection position: alphaDir 1 fades in, -1 fades out, and
	/// SetSelectionData picks the direction.
	/// </summary>
	private float curAlpha;
	private int alphaDir;

	private GearScrollViewItem.HilightState curHState;

	/// <summary>
	/// lblGem needs at least this many entries, because InitJewel and DrawJewel index 0 to 3.
	/// </summary>
	private int MAX_JEWEL_NUM = 4;
	public Label lblGemBack;
	public LabelWithColor[] lblGem;
	private UnityScript.Lang.Array jewelList;
	public int margin = 0;

	private int armPicWidth;
	private int armPicHeight;
	private bool isRed;
	/// <summary>
	/// Screen-space origin captured by UpdateAbsoluteVector during Draw, so the touch rect stays
	/// stale until the item has been drawn once.
	/// </summary>
	private Vector2 mAbsoluteVector;
	private Rect mAbsoluteRect;
	private MulticastDelegate mActivated;
	private int mZOrder;
	public Color color;
	public StarLevel star;
	public Label number;
	private int num;
	public FlashLabel hilight;
	private Rect sensingArea;
	private bool useSensingArea;
	
	public GearScrollViewItem() : base()
	{
		// Default z-order, returned by both GetZOrder and SetZOrder.
		mZOrder = 10;
	}

	/// <summary>
	/// Sub-widgets are initialised before the tag and sensing area. GroupAlpha=false also resets
	/// curGroupAlpha to 1, and the item starts dark in the normal position with no new-arm glow.
	/// </summary>
	public override void Init()
	{	
		GearScrollViewItem ut = this;
		
		ut.InitStar();		
		ut.InitLegendaryFrame();
		ut.InitNumber();
		ut.InitHilight();
		ut.InitTag();
		ut.InitSensingArea();
		GroupAlpha = false;
		showIcon = true;
		// do not show new armGlow in default
		isNewArm(false);

		mPosType = PosType.normal; 
		
		// The select button toggles the arm's select state through ChangeSelectState.
		if(btnSelection != null) btnSelection.OnClick = new Action(ut.ChangeSelectState);
		if(selectCheck != null) selectCheck.SetVisible(false);
		if(hilight != null) hilight.SetVisible(false);
		
		curHState = HilightState.dark;
		ut.InitJewel();
	}

	/// <summary>
	/// Resets the four jewel labels to value 0 and makes them visible before any arm is assigned.
	/// </summary>
	private void InitJewel()
	{
		jewelList = new UnityScript.Lang.Array();
		for (int i = 0;i < MAX_JEWEL_NUM; i ++)
		{
			lblGem[i].Init(0);			
			lblGem[i].visible = true;
		}
	}

	private void SetJewel(int armID)
	{
		// Socket ids come from the arm's PlayerID; on null the labels keep the state InitJewel
		// gave them.
		jewelList = (UnityScript.Lang.Array)(System.Array)fortress.Models.Jewel.JewelSocketsManager.Instance().GetJewelSockets(armID);
		if (jewelList == null)
			return;
		// Each socket is shown as locked, empty or filled, checked in that order. A filled socket
		// takes its texture id and colour from GetJewelIconValue. lblGem must be at least as long
		// as the returned list.
		for (int i = 0;i < jewelList.length; i ++)
		{
			lblGem[i].SetVisible(true);
			bool isLocked  = JewelCommonLogic.IsJewelSocketLocked((int)jewelList[i]);
			bool isEmpty  = JewelCommonLogic.IsJewelSocketEmpty((int)jewelList[i]);
			
			if (isLocked == true)
			{
				lblGem[i].SetLocked("Gemlock");
				continue;
			}
			if (isEmpty == true)
			{
				lblGem[i].SetEmpty("gem_empty");
				continue;
			}
			
			JewelData data = JewelGDS.Instance().GetJewelData((int)jewelList[i]);
			
			int texId;
			int color;
			
			JewelCommonLogic.GetJewelIconValue((int)jewelList[i], out texId, out color);
            lblGem[i].InitColor(texId, color);
		}
	}

	private void InitTag()
	{
		// A tag assigned in the inspector is kept; a default Scroll tag is created only when none
		// exists.
		if (tagItem == null)
		{
			tagItem = new Tag();
			tagItem.type = ItemType.Scroll;
		}
	}
	
	public virtual bool ShowIcon
	{
		get { return showIcon; }
		set { showIcon = value; }
	}
	
	// use to init button
	protected virtual void InitButton()
	{
		// Runs from the TheArm setter before InitLabel. isRed is cleared first, so InitPicName
		// loads the non-red background; the button gets zero borders and a top padding of 65.
		GearScrollViewItem ut = this;
		isRed = false;
		if(btn != null)
		{
			btn.Init();
			InitPicName();
			btn.mystyle.padding.top = 65;
			btn.mystyle.border.left = 0;
			btn.mystyle.border.right = 0;
			btn.mystyle.border.top = 0;
			btn.mystyle.border.bottom = 0;
			if(this != null) btn.OnClick = new Action(OnItemClick);
		}
 		if(lblIcon != null) 
		{
			lblIcon.useTile = true;
			lblIcon.tile.spt = TextureMgr.instance().GearSpt();
			mImageName = GearManager.Instance().GetImageName(mArm);
	 		// An empty image name clears the icon background, otherwise the name picks the tile
	 		// from the gear sprite; CalculateDrawRect then sizes the icon.
	 		if(mImageName == string.Empty)
			{
				lblIcon.mystyle.normal.background = null; 			   			
			}
			else{
				lblIcon.tile.name = mImageName;
			}
			ut.CalculateDrawRect(lblIcon.mystyle.normal.background);	
		}
		if(selectCheck != null)
			selectCheck.SetVisible(false);
	}
	
	/// <summary>
	/// Loads the pressed and normal backgrounds named by GearManager for the current arm; when
	/// isRed is set, the normal background name gets a "_red" suffix.
	/// </summary>
	protected virtual void InitPicName()
	{
		if(btn != null)
		{
			//Really Stupid imple, this might better implemented in the arm's class, but there are two arm class!
			mBackgroundName = GearManager.Instance().GetBackgroundName(mArm);
			mBackgroundActiveName = GearManager.Instance().GetBackgroundActiveName(mArm);
			btn.mystyle.active.background = TextureMgr.instance().LoadTexture(mBackgroundActiveName, TexturePath.GEAR);
			
			if(!isRed)
				btn.mystyle.normal.background = TextureMgr.instance().LoadTexture(mBackgroundName, TexturePath.GEAR); 
			else
				btn.mystyle.normal.background = TextureMgr.instance().LoadTexture(mBackgroundName + "_red", TexturePath.GEAR);
		}
	}
	
	/// <summary>
	/// Write-only, and the value must be a boxed bool or the cast throws. Each set restarts
	/// curGroupAlpha at 1.
	/// </summary>
	public virtual object GroupAlpha 
	{
		set 
		{
			ifAlphaGroup = (bool)value;
			
			curGroupAlpha = 1.0f;
		}
	}
	
	public virtual int PicWidth 
	{ 
		get { return armPicWidth; }
	}
	
	public virtual int PicHeight 
	{ 
		get { return armPicHeight; }
	}
	
	/// <summary>
	/// Repeats the icon setup of InitButton but calls lblIcon.Init first. It then replaces
	/// legendaryFrame: the old one is popped over and a new one is created at the icon rect shifted
	/// by the button position, so mArm must be non-null.
	/// </summary>
	protected virtual void InitLabel()// init and set up 
	{
		GearScrollViewItem ut = this;
		if(lblIcon != null)
		{
			lblIcon.useTile = true; 
			lblIcon.tile.spt = TextureMgr.instance().GearSpt();
			mImageName = GearManager.Instance().GetImageName(mArm);	
			lblIcon.Init();
			if(mImageName == string.Empty)
			{
				lblIcon.mystyle.normal.background = null; 			   			
			}
			else{
				lblIcon.tile.name = mImageName;
			}
			ut.CalculateDrawRect(lblIcon.mystyle.normal.background);	
			if(legendaryFrame)
				legendaryFrame.OnPopOver();
			Rect r  = lblIcon.rect;
			if(btn != null)
			{
				r.x += btn.rect.x;
				r.y += btn.rect.y;
			}
			legendaryFrame = LegendaryLevel.CreateInstance(mArm.GDSID, r);
		}
		
	}
	
	/// <summary>
	/// Only toggles forbidenEquip visibility, and only when btn exists, which then requires
	/// forbidenEquip to be set; the background texture is not reloaded here.
	/// </summary>
	public virtual object IsRed
	{
		set
		{	
			isRed = (bool)value;
			if(btn != null)
				forbidenEquip.SetVisible(isRed);
		}		
	}
	
	/// <summary>
	/// With a button the icon is a square inset by 5 from the button width, e.g. width 120 gives
	/// (5,5,110,110); without one it is fixed at (8,8,104,104). The size is stored in
	/// armPicWidth/armPicHeight for WithinRect.
	/// </summary>
	private void CalculateDrawRect(Texture2D texture)
	{
		if (lblIcon != null)
		{
			Rect iconRect = new Rect ();
			// A local inset, separate from the public margin field that SetRect assigns.
			int margin = 5;
			if(btn != null)
			{
				iconRect.x = iconRect.y = margin;
				iconRect.width = iconRect.height = btn.rect.width - 2 * margin;
			}
			else
				iconRect = new Rect(8, 8, 104, 104);
			lblIcon.rect = iconRect;
			armPicWidth = (int)iconRect.width;
			armPicHeight = (int)iconRect.height;
			// use to init the area of flash
			if (flashEdge != null)
				flashEdge.rect = iconRect;
		}
		
        if (rect.width == 0 || rect.height == 0)
            Debug.Log(" bb CalculateDrawRect ");
	}
	
	// get or set result draw area of item
	public virtual System.Object TileRect
	{
		// Write-only, and the value must be a boxed Rect.
		set{ mTileRect = (Rect)value; }
	}
	
	/// <summary>
	/// Fits the icon's stored aspect inside r and centres it. Example: a 110x110 picture (ratio 1)
	/// in r 200x100 (flip 0.5) takes the first branch, giving height 100, width 100, x 50, y 0.
	/// </summary>
	public virtual void WithinRect(Rect r)
	{
		// 3 steps: 1. calc the fix ratio based on new width and height; 2. calc the new rectangle based on 1.
		// 3. apply the new rect to internal elements
		double width = armPicWidth;
		
		double height = armPicHeight;
		
        double rw = r.width;
        double rh = r.height;
		
		// armPicWidth is set in CalculateDrawRect; a zero width would make the ratio infinite or NaN.
		double ratio = (double)height / width;       
		double flip = (double)rh / rw; // if ratio > flip means to clip    
		
		// element ratio
		if(!(ratio <= flip)) // fix height, calc width
		{
			height = rh;  
			width = height / ratio;
		}
		else if(ratio < flip) // fix width, calc height
		{
			width = rw;
			height = width * ratio;
		}
		else	// same ratio, keep the normal width and height
		{
			width = rw;
			height = rh;
		}
		
		// The icon rect is relative to the item, whose rect becomes r below.
		lblIcon.rect.width  = (float)width;
		lblIcon.rect.height = (float)height;
		
		lblIcon.rect.x = (float)(rw / 2 - width / 2);
		lblIcon.rect.y = (float)(rh / 2 - height / 2);
		
		rect = r;
		
		// use to remove the bug when lock the gear
		if (flashEdge != null)
			flashEdge.rect = lblIcon.rect;
		if (rect.width == 0 || rect.height == 0)
            Debug.Log(" cc WithinRect ");
	}
	
	public override void SetRect(Rect r)
	{
		// Coordinates are truncated to ints before layout.
		SetRect((int)r.x, (int)r.y, (int)r.width, (int)r.height);
	}
	
	/// <summary>
	/// A non-tile icon gets the size of its background texture (110x110 without one), recentred on
	/// the requested centre; e.g. x 0, width 200 and a 100-wide texture give x 50. A tile icon
	/// keeps the given size with a 15 inset. Without lblIcon only btn is resized.
	/// </summary>
	public virtual void SetRect(int x,int y,int width,int height)
	{
		Vector2 center = new Vector2(x + width / 2f, y + height / 2f);
		if(lblIcon != null)
		{
			if(!lblIcon.useTile)
			{
				if(lblIcon.mystyle.normal.background != null)
				{
					width = lblIcon.mystyle.normal.background.width;
					height = lblIcon.mystyle.normal.background.height;
				}
				else
				{
					width = 110;
					height = 110;
				}
				x = (int)(center.x - width / 2f);
				y = (int)(center.y - height / 2f);
				
				margin = 0;
			}
			else
			{
				margin = 15;
			}
			rect.x = x;
			rect.y = y;
			rect.width = width;
			rect.height = height;
			lblIcon.rect.x = margin;
			lblIcon.rect.y = margin;
			lblIcon.rect.width = rect.width - 2 * margin;
			lblIcon.rect.height = rect.height - 2 * margin;
			
			// use to change the area of flashEdge
			if (flashEdge != null)
			{
				flashEdge.rect = rect;
				flashEdge.rect.x = 0;
				flashEdge.rect.y = 0;
			}
			if (rect.width == 0 || rect.height == 0)
                Debug.Log(" aa SetRect ");
		}
		if(btn != null)
		{
			btn.rect.x = 0;
			btn.rect.y = 0;
			btn.rect.width = width;
			btn.rect.height = height;
		}
	}
	
	public override string GetName()
	{
		return string.Empty;
	}
	
	public override bool IsVisible()
	{
		return visible;
	}
	
	/// <summary>
	/// Position comes from the last Draw; size comes from sensingArea when one is set, otherwise
	/// from rect.
	/// </summary>
	public override Rect GetAbsoluteRect()
	{
		mAbsoluteRect.x = mAbsoluteVector.x;
		mAbsoluteRect.y = mAbsoluteVector.y;
		if (useSensingArea)
		{
			mAbsoluteRect.width = sensingArea.width;
			mAbsoluteRect.height = sensingArea.height;
		}
		else if (btn != null)
		{
			mAbsoluteRect.width = rect.width;
			mAbsoluteRect.height = rect.height;
		}
		else
		{
			mAbsoluteRect.width = rect.width;
			mAbsoluteRect.height = rect.height;
		}
		return mAbsoluteRect;
	}
	
	[Boo.Lang.DuckTyped()]
	public override object GetTag()
	{
		return tagItem;
	}
	
	public virtual int SetZOrder()
	{
		return mZOrder;
	}
	
	public override int GetZOrder()
	{
		return mZOrder;
	}
	
	/// <summary>
	/// Must run inside Draw's BeginGroup(rect). Opening the nested sensing or button group makes
	/// GUIToScreenPoint of (0,0) return that area's screen origin, and the End call uses the same
	/// condition as the Begin call so they pair up.
	/// </summary>
	private void UpdateAbsoluteVector()
	{
		if (useSensingArea)
			GUI.BeginGroup(sensingArea);
		else if (btn != null)
			GUI.BeginGroup(btn.rect);
		mAbsoluteVector = GUIUtility.GUIToScreenPoint(new Vector2(0, 0));
		if (useSensingArea)
			GUI.EndGroup();
		else if (btn != null)
			GUI.EndGroup();
	}
	
	/// <summary>
	/// Stores the callback that DrawInterface invokes with this item on every Draw.
	/// </summary>
	public override void SetTouchableActiveFunction(MulticastDelegate Activated)
	{
		mActivated = Activated;
	}
	
	private void DrawInterface()
	{
		if(mActivated != null)
			mActivated.DynamicInvoke(this);
	}

	public virtual void SetHoldKnightAlphaEnable(bool param)
	{
		holdAlaphaEnable = param;
	}

	/// <summary>
	/// Copies the item alpha to the icon while alphaEnable is set, advances the group fade, and
	/// ticks the hilight animation.
	/// </summary>
	public override void Update()
	{
		GearScrollViewItem ut = this;
		if (alphaEnable && lblIcon != null)
		{
			lblIcon.alphaEnable = true;
			lblIcon.alpha = alpha;
		}
		if(ifAlphaGroup)
		{
			if(minGroupAlpha < curGroupAlpha)
			{
				curGroupAlpha -= 3f * Time.deltaTime;               
			}			
		}	
		ut.UpdateHilight();
	}	
	
	/// <summary>
	/// Not called in this class, so the owner has to call it each frame. The 2.4 per second step is
	/// checked before it is applied, so the value can end slightly past 0.4 or 1; at 60 fps each
	/// step is 0.04.
	/// </summary>
	public virtual void UpdateHoldAlpha()
	{
		if ( holdAlaphaEnable == true )
		{
			if (holdAlpha >= 0.4f)
			{
				holdAlpha -= 2.4f* Time.deltaTime;
			}
		}
		else
		{
			if (holdAlpha <= 1.0f)
			{
				holdAlpha += 2.4f* Time.deltaTime;
			}
		}
	}
	
	public override int Draw()
	{
		GearScrollViewItem ut = this;
		if (!visible)
			return 0;
		prot_calcScreenRect();

		if (rect.width == 0 || rect.height == 0)
            Debug.Log(" dd Draw " );
		GUI.BeginGroup(rect);
		
		ut.UpdateAbsoluteVector();
		// Saves GUI.color so the colour and alpha changed by the layers below can be put back.
		color = GUI.color;
		if(ut.btn != null)
			ut.btn.Draw();

		if((newArmGlow != null) && (showIcon))
			newArmGlow.Draw();
		
		// reset color
		GUI.color = color;

		ut.DrawNubmer();
		float prevColor1 = 0;
		// In the selection position the whole item fades with curAlpha; prevColor1 keeps the
		// previous alpha for the restore at the end.
		if (mPosType == PosType.selection)
		{
			if (alphaDir == 1 && curAlpha <= 1.0f)
				curAlpha += alphaSpeed * Time.deltaTime;
			else if (alphaDir == -1 && curAlpha >= 0)
				curAlpha -= alphaSpeed * Time.deltaTime;
			prevColor1 = GUI.color.a;
			Color col = GUI.color;
			col.a = curAlpha;
			GUI.color = col;
		}
		
		if (showIcon)
		{
			float prevColor;
			prevColor = GUI.color.a;
			if (ut.lblIcon != null)
			{
				// The icon is drawn in the button's group, so lblIcon.rect is relative to btn.
				if (ut.btn != null)
					GUI.BeginGroup(ut.btn.rect);
				// The hold fade, multiplied by the group fade when that is active, sets the icon
				// alpha; otherwise only the group fade applies.
				if (ut.holdAlaphaEnable == true)
				{
					color.a = GUI.color.a;
					if (ifAlphaGroup)
					{
						Color col = GUI.color;
						col.a = holdAlpha * curGroupAlpha;
						GUI.color = col;
					}
					else
					{
						Color col = GUI.color;
						col.a = holdAlpha;
						GUI.color = col;
						
					}
				}
				else if (ifAlphaGroup)
				{
					Color col = GUI.color;
					col.a = curGroupAlpha;
					GUI.color = col;
				}
				
				ut.lblIcon.Draw();
				if (ut.holdAlaphaEnable == true)
				{
					// restore color.
					Color col = GUI.color;
					col.a = color.a;
					GUI.color = col;
				}
				if (ut.btn != null)
					GUI.EndGroup();
			}			

			if (m_flushAnim != null)
				m_flushAnim.Draw(lblIcon.rect);
			
			if (flashEdge != null)
			{
				// Alpha moves at 1 per second and turns at 1 and 0.6, so one half-cycle takes
				// about 0.4 seconds.
				curFlashAlpha += Time.deltaTime * curFlashDir * 1f;
				if (curFlashAlpha > 1f)
					curFlashDir = -1;
				else if (curFlashAlpha < (0.6f))
					curFlashDir = 1;

				color.a = GUI.color.a;
				if (ifAlphaGroup)
				{
					Color col = GUI.color;
					col.a = curFlashAlpha * curGroupAlpha;
					GUI.color = col;
				}
				else
				{
					Color col = GUI.color;
					col.a = curFlashAlpha;
					GUI.color = col;	
				}
				flashEdge.Draw();
				
				Color col0 = GUI.color;
				col0.a = color.a;
				GUI.color = col0;
			}
			
			if (btn != null)
			{
				// The rarity overlay is rareTex tinted by rareColor over an inset of the icon
				// rect; the colour is then reset to white.
				Rect rr = new Rect(lblIcon.rect.x + 6, lblIcon.rect.y + 10, lblIcon.rect.width - 10, lblIcon.rect.height - 10);
				GUI.color = rareColor;
				GUI.DrawTexture(rr, rareTex);
				GUI.color = Color.white;
			}
			
			// Legendary frame and jewels are drawn only for Scroll items.
			if(legendaryFrame && ItemType.Scroll == tagItem.type)
				legendaryFrame.Draw();			
			
			ut.DrawStar();
			
			if (ItemType.Scroll == tagItem.type)
				ut.DrawJewel();
			
			if (btn != null)
			forbidenEquip.Draw();
			if ( btn != null  && enhanceLevel != null )
			{
				enhanceLevel.Draw();
				if (enhanceLvIcon != null)
					enhanceLvIcon.Draw();
			}
		}
		ut.DrawInterface();
		ut.DrawHilight();
		if (selectCheck != null)
			selectCheck.Draw();
		if (mPosType == PosType.normal && CurShowState == (int)ShowState.showbtnselect)
		{
			if (null != btnSelection)
			{
				btnSelection.Draw();
			}
		}

		// restore color.
		if (mPosType == PosType.selection)
		{
			Color col = GUI.color;
			col.a = prevColor1;
			GUI.color = col;
		}
		GUI.EndGroup();
		return 0;
	}
	
	/// <summary>
	/// Picks a slightly larger glow rect when a visible legendary frame surrounds the icon, then
	/// shows or hides the glow and its alpha tween together.
	/// </summary>
	protected virtual void isNewArm(bool isNew)
	{
		if(newArmGlow == null)
			return;
		if (legendaryFrame != null && legendaryFrame.isVisible())
		{
			newArmGlow.mystyle.normal.background =(Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/gear/new_arm_glow");
			newArmGlow.rect = new Rect(-53.4f,-46.5f, 224.8f, 220f);
		}
		else
		{
			newArmGlow.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/gear/new_arm_glow");
			newArmGlow.rect = new Rect(-50,-42,218f,217f);
		}
		newArmGlow.SetVisible(isNew);
		if(armGlowAlphaAni != null)
			armGlowAlphaAni.enabled = isNew;
	}
	/// <summary>
	/// A null arm is treated as rarity 0 for the tint colour.
	/// </summary>
	private void CheckLightEdge(Arm arm)
	{
		int rare = 0;
		if (arm != null)
			rare = arm.Rare;
		rareColor =	fortress.GearManagerCommon.GetRareColor(rare);
	}
	public virtual Arm TheArm
	{
		get {return mArm;}
		// Order matters: InitButton and InitLabel load art before stars and jewels. The legendary
		// level is GDSID % 10, e.g. 1234 gives 4. A null value skips the rebuild but still resets
		// rareColor.
		set
		{
			GearScrollViewItem ut = this;
			mArm = value;
			if(value != null)
			{
				ut.InitButton();
				ut.InitLabel();
				if(star != null)
				{
					star.Init(GearManager.Instance().GetSkillCount(TheArm));
					star.Level = TheArm.StarLevel;
				}
				if(legendaryFrame)
					legendaryFrame.Level = TheArm.GDSID % 10;
				ut.SetJewel(mArm.PlayerID);
			}
			ut.CheckLightEdge(mArm);
		}	
	}
	
	/// <summary>
	/// Assigns the arm, then fits the icon into the current rect.
	/// </summary>
	public virtual void SetUIData(System.Object data)
	{
		TheArm = data as Arm;
		WithinRect(rect);
	}
	
	/// <summary>
	/// In a selection slot a click is ignored while a tip is showing or the slot is empty.
	/// Otherwise the top UI of the current ArmMenu becomes the parent when it is an upgrade page,
	/// and arms with GDSID 0 are ignored.
	/// </summary>
	private void OnItemClick()
	{
		ArmMenu armMenu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;	
		if(mPosType == PosType.selection)
		{
			if(mParentPage != null)
			{
				if(mParentPage.IsShowTip() || mArm == null)
					return;
				mParentPage.CheckShowTip(this);
			}
		}
		else if (armMenu != null)
		{
			GearArmLevelUpgrade armPage = armMenu.GetTopUIInStack() as GearArmLevelUpgrade;	
			if (armPage != null)
			{
				if(mArm != null && mArm.GDSID == 0)
					return;
				mParentPage = armPage;
				mParentPage.CheckShowTip(this);
			}
		}	
	}
	
	public virtual void InitStar()
	{
		if(star != null)
			star.Init();
	}
	
	public virtual void InitLegendaryFrame()
	{
		if(legendaryFrame)
			legendaryFrame.Init();
	}
	
	public virtual void DrawJewel()
	{
		// lblGemBack must be set for Scroll items.
		lblGemBack.Draw();
		for (int i = 0;i < MAX_JEWEL_NUM; i ++)
			lblGem[i].Draw();
	}
	
	public virtual void DrawStar()
	{
		if(star != null)
			star.Draw();
	}
	
	/// <summary>
	/// Unloads the hilight and icon textures, unregisters the touchable and pops over the children.
	/// btn and lblIcon are then nulled and the item itself is destroyed.
	/// </summary>
	public override void OnPopOver()
	{
		if(hilight)
			Resources.UnloadAsset(hilight.mystyle.normal.background);
		GestureManager.Instance().RemoveTouchable(this);
		if(btn != null)
			btn.OnPopOver();
		if(lblIcon != null)
		{
			Resources.UnloadAsset(lblIcon.mystyle.normal.background);
			lblIcon.OnPopOver();
		}
		if(star != null)
			star.OnPopOver();
		if(legendaryFrame)
			legendaryFrame.OnPopOver();
		UIObject.TryDestroy(lblIcon);
		UIObject.TryDestroy(flashEdge);
		btn = null;
		lblIcon = null;
		UIObject.TryDestroy(this);
	}
	
	/// <summary>
	/// Write-only, and the value must be a boxed int; it is ignored when there is no number label.
	/// </summary>
	public virtual System.Object Num
	{
		set
		{
			if(number != null)
			{ 
				num = (int)value;
				number.txt = num.ToString();
			}
		}
	}
	
	private void InitNumber()
	{
		if(number != null)
		{
			number.Init();
			number.txt = string.Empty;
		}
	}
	
	private void DrawNubmer()
	{
		// do not set number here, or it will override the 99+ from top level
	}
	
	/// <summary>
	/// Loads the frame texture and starts dark; From and To are both 1 with Times 0.
	/// </summary>
	private void InitHilight()
	{
		if(hilight == null)
			return;
		
		hilight.Init();
		hilight.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon-frame_light", TexturePath.GEAR);
		Darken();
		hilight.Screenplay.OnPlayFinish = OnFlashFinish;	
		hilight.From = 1f;
		hilight.To = 1f;
		hilight.Times = 0;
	}
	
	private void OnFlashFinish(IScreenplay screenplay)
	{
	}
	
	private void DrawHilight()
	{
		if(hilight == null)
			return;
		hilight.Draw();
	}
	
	private void UpdateHilight()
	{
		if(hilight == null)
			return;
		hilight.Update();
	}
	
	/// <summary>
	/// Shows and starts the hilight flash and records the hilight state.
	/// </summary>
	public virtual void Hilighten()
	{
		if(hilight == null)
			return;
		hilight.SetVisible(true);
		hilight.Begin();
		curHState = HilightState.hilight;			
	}
	
	public virtual void Darken()
	{
		if(hilight == null)
			return;
		hilight.SetVisible(false);
		curHState = HilightState.dark;	
		
	}
	
	/// <summary>
	/// mArm must be non-null.
	/// </summary>
	public virtual bool IsSelect()
	{
		return mArm.SelectState == (int)SelectState.selected;
	}
	
	/// <summary>
	/// An empty item never matches.
	/// </summary>
	public virtual bool EqualId(int _armId)
	{
		bool bResult = mArm != null;
		if (bResult)
		{
			bResult = mArm.PlayerID == _armId;
		}
		return bResult;
		
	}
	
	/// <summary>
	/// Puts the arm into this slot as selection data under the current parent page.
	/// </summary>
	public virtual void BecomeSelect(Arm _arm)
	{
		SetSelectionData(_arm, mParentPage);
	}
	
	/// <summary>
	/// A selection slot is emptied; a list item resets its arm to normal and refreshes the button
	/// label, which needs a non-null mArm.
	/// </summary>
	public virtual void DeSelect()
	{
		if (mPosType == PosType.selection)
			SetSelectionData (null, mParentPage);
		else
		{
			//update the state of current arm
			mArm.SelectState = (int)SelectState.normal;
			//update current state of working copy
			UpdateSelectState();
		}
	}
	
	
	/// <summary>
	/// A stored ToExperence takes priority; otherwise experience is looked up from GDSID and star
	/// level.
	/// </summary>
	public virtual int GetExp()
	{
		//important for card info and card selection info
		if (mArm == null)
			return 0;
		else
		{
			if (mArm.ToExperence != 0)
				return mArm.ToExperence;
			else
				return GearManager.Instance().GetArmExperence(mArm.GDSID, mArm.StarLevel);
		}
	}
	
	public virtual int GetUniqueId()
	{
		// An empty item returns 0.
		return (mArm == null? 0:mArm.PlayerID);
	}
	
	public virtual bool IsEmpty()
	{
		return mArm == null;
	}
	
	// data is armview data type
	public virtual Arm GetData()
	{
		return mArm;
	}
	
	public virtual void SetSelectionData(System.Object _data)
	{
		SetSelectionData(_data, mParentPage);
	}
	
	/// <summary>
	/// Marks the selection position before SetRowData so that no touchable is registered.
	/// SetRowData ends by setting the normal position, so the selection position is set again at
	/// the end.
	/// </summary>
	public virtual void SetSelectionData(System.Object _data, GearArmLevelUpgrade _page)
	{
		mPosType = PosType.selection;
		if (mParentPage == null)
			mParentPage = _page;
		
		if(_data == null)
		{
			// Clearing fades out, hides the icon and sets TheArm to null; hilight must be non-null
			// here.
			alphaDir = -1;
			ShowIcon = false;
			hilight.SetVisible(false);
			TheArm = null;
			if (selectCheck != null)
				selectCheck.SetVisible(false);
		}
		else
		{
			// New data fades in from zero alpha.
			curAlpha = 0;
			alphaDir = 1;
			SetRowData(_data);
		}
		Darken();
		mPosType = PosType.selection;
	}

	public virtual void SetParent(System.Object _page)
	{
		GearArmLevelUpgrade page = _page as GearArmLevelUpgrade;
		if (page != null)
			mParentPage = page as GearArmLevelUpgrade;
		else
			mParentPage = null;
	}

	public virtual void HideBtnSelect()
	{
		btnSelection.SetVisible(false);
	}
	
	/// <summary>
	/// Non-Arm data is ignored. The hilight shows when this arm matches the equip tip id. A
	/// touchable is registered only in a GearMenu at the normal position. hilight and star must be
	/// non-null.
	/// </summary>
	public override void SetRowData(System.Object data)
	{
		Arm arm = data as Arm;
		if(arm == null)
			return;
		TheArm = arm;
		ShowIcon = true;
		hilight.SetVisible(GearInformationTip.EquipID == arm.PlayerID);
		star.SetVisible(true);
		if(legendaryFrame)
			legendaryFrame.SetVisible(true);
		if(number != null)
			number.txt = string.Empty;
		
		if(mPosType != PosType.selection)
		{
			GearMenu armMenu = MenuMgr.getInstance().GetCurMenu() as GearMenu;
			if(armMenu != null)
				GestureManager.Instance().RegistTouchable(this);
		}

		IsRed = arm.Tag.isRed;

		ArmMenu armMenu1 = MenuMgr.getInstance().GetCurMenu() as ArmMenu;	
		if (armMenu1 != null)
		{
			GearArmLevelUpgrade armPage = armMenu1.GetTopUIInStack() as GearArmLevelUpgrade;	
			if (armPage != null)
				SetParent(armPage);
		}

		// A placeholder arm shows no icon, stars, frame or hilight and is unregistered from touch;
		// turning tiling off makes SetRect size the item by its background texture.
		if(arm.PlayerID == Constant.Gear.InValidArmID)
		{
			
			IsRed = false;
			star.SetVisible(false);
			if(legendaryFrame)
				legendaryFrame.SetVisible(false);
			lblIcon.useTile = false;
			hilight.SetVisible(false);
			GestureManager.Instance().RemoveTouchable(this);
			ShowIcon = false;	
		}
		if(btnSelection != null)
		{
			btnSelection.txt = fortress.Data.getArString("Common.Select");
			btnSelection.changeToNoEdgeBlue();
			// Locked or armed gear gets a grey button; a selected arm shows UnSelect and the check
			// mark.
			if( arm.Locked || arm.IsArmed )
				btnSelection.changeToNoEdgeGrey();
			else if ( arm.SelectState == (int)SelectState.selected )
			{
				btnSelection.txt = fortress.Data.getArString("Common.UnSelect");
				selectCheck.SetVisible(true);
			}
		}
		
		if( enhanceLevel != null && enhanceLvIcon != null )
		{
			int enhanceLv = TheArm.SkillLevel;

			// Level 0 hides both the level text and its icon.
			if ( enhanceLv == 0 )
			{
				enhanceLevel.SetVisible(false);
				enhanceLvIcon.SetVisible(false);
			}
			else
			{
	 			enhanceLevel.SetVisible(true);
				enhanceLvIcon.SetVisible(true);
				enhanceLevel.txt = enhanceLv.ToString();
				enhanceLevel.mystyle.normal.background = TextureMgr.instance().LoadTexture("enhance_lv_icon2",TexturePath.GEAR);
				enhanceLevel.SetTextColor(Color.white);
			}
		}
		mPosType = PosType.normal;  	//关键局部状态POSTYPE 尽量停留在函数调用周期内
		
		if(btnSelection != null)
			btnSelection.SetVisible(!(arm.GDSID == 0));
		isNewArm(arm.IsNew);
	}
	
	public virtual void UpdateSelectState()
	{
		if(mArm == null)
			return;
		// The locked state changes neither the label nor the check mark.
		int state = mArm.SelectState;// '0' means locked, '1' means normal, '2' means selected
		
		if( state == (int)SelectState.normal )
		{
			btnSelection.txt = fortress.Data.getArString("Common.Select");
			selectCheck.SetVisible(false);
		}
		
		else if( state == (int)SelectState.selected )
		{
			btnSelection.txt = fortress.Data.getArString("Common.UnSelect");
			selectCheck.SetVisible(true);
		}
		
	}
	

	public virtual void ChangeSelectState()
	{
		// Selecting is refused while the parent's selection group is full; deselecting is still
		// allowed. The parent is then told about the change.
		if(mParentPage != null && mParentPage.armPanel.selectionGroup.IsFull() && mArm.SelectState == (int)GearScrollViewItem.SelectState.normal)
			return;
		if(mArm != null)
			mArm.ChangeSelectState();
		
		UpdateSelectState();
		if(mParentPage != null && mParentPage is GearArmLevelUpgrade)
			mParentPage.UpdateSelectItems(mArm);
	}
	
	//init sensing area to normal settings
	private void InitSensingArea ()
	{
		// Touch size falls back to rect until SensingArea is set.
		useSensingArea = false;
	}
	
	//set sensing area, an area for mouse behavior, set this param to influence the touchable
	//area in screen
	virtual public System.Object SensingArea
	{
		set
		{
			// The value must be a boxed Rect; once set, the area is used for both the touch rect
			// and the screen-origin capture.
			sensingArea = (Rect)value;
			useSensingArea = true;
		}
	}
}
