/*
 * Runs the popup for founding a new city as a stack of two sub-menus: a plain picker and a naming
 * step. Init lays out the frame and close button, loads any missing textures, initialises both
 * sub-menus with this menu as owner and publishes the instance through a static accessor. OnPush
 * picks the entry point from the pushed Hashtable. A truthy plainId jumps straight to naming;
 * otherwise the plain picker opens and the city sequence is kept so SetCityName can pass it on
 * once a plain is chosen. Draw layers the dimming mask, the base menu, then the scaled, tinted
 * frame and close button.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class CreatNewCity : ComposedMenu
{
	public Label frameLabel;
	public Label line;
	private Rect backRect;
	public Label mask;
	public ChoosePlain choosePlain;
	public SetCityName cityName;
	/// <summary>
	/// Sequence number of the city being built. OnPush stores it only on the plain-picker path, and
	/// SetCityName reads it.
	/// </summary>
	private int city;
    [System.NonSerialized]
    private static CreatNewCity instance;
	
	
	
	public override void Init ()
	{
		int deltax = 8;
		int deltay = 11;
		// The close button's hit area is 108 by 111 at the top-right corner. The overflow values
		// below let its texture spill left and down past the 100-pixel square and trim the 8 and
		// 11 extra pixels on the right and top.
		btnClose.rect = new Rect (rect.width - 100 - deltax, 0, 100 + deltax, 100 + deltay);
		btnClose.mystyle.overflow.left = btnClose.mystyle.normal.background.width - 100;
		btnClose.mystyle.overflow.bottom = btnClose.mystyle.normal.background.height - 100;
		btnClose.mystyle.overflow.top = - deltay;
		btnClose.mystyle.overflow.right = - deltax;
		
		frameLabel.rect.x = 0;
		frameLabel.rect.y = 0;
		frameLabel.rect.width = rect.width + 2;
		frameLabel.rect.height = rect.height + 5;
		if (null == frameLabel.mystyle.normal.background)
			frameLabel.mystyle.normal.background = (TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/popup1_transparent") as Texture2D);
		btnClose.OnClick = new System.Action<object> (CloseMenu);
		
		if (null == mask.mystyle.normal.background)
			mask.mystyle.normal.background = (TextureMgr.instance ().LoadTexture ("Textures/UI/background/square_black") as Texture2D);
		
		Texture2D textureBody = TextureMgr.instance ().LoadTexture ("Textures/UI/background/ui_paper_bottom") as Texture2D;
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite (textureBody, null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect ("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";
		// Number of body tiles needed to cover the menu. With a rect height of 515 and a tile 100
		// high, (500 / 100) + 1 gives 6; the extra one covers any remainder.
		repeatTimes = (int)((rect.height - 15) / bgMiddleBodyPic.rect.height + 1); 
		
		
		
		backRect = new Rect (5, 5, rect.width, rect.height - 15);
		
		choosePlain.Init (this);
		cityName.Init (this); 
		instance = this;
	}

	public static CreatNewCity Instance()
    {
        return instance;
    }
	
	public override SubMenu GetTopSubMenu ()
	{
		// Yields the top sub-menu only when more than one is stacked. With a single entry or no
		// stack it returns null.
		return null != subMenuStack && subMenuStack.length > 1 ? subMenuStack[subMenuStack.length-1] as SubMenu : null;		
	}
	
	
	public override void OnPush (object param)
	{
		curState = State.Normal;
		subMenuStack.Clear ();
		
		// Any truthy plainId means the plain is already chosen. The naming step then opens
		// directly with its back button hidden, since there is no picker to return to.
		if (Boo.Lang.Runtime.RuntimeServices.ToBool ((param as Hashtable)["plainId"])) 
		{
			cityName.btnBack.SetVisible(false);
			cityName.SetVisible (true);
			subMenuStack.Push (cityName);
			cityName.OnPush (new Hash() { 
				{"city", ((param as Hashtable)["buildCity"] as City).citySequence}, 
				{"plainId", (param as Hashtable)["plainId"]}
			});
		}
		else 
		{
			cityName.btnBack.SetVisible(true);
			subMenuStack.Push (choosePlain);
			choosePlain.OnPush ((param as Hashtable)["buildCity"]);
			city = ((param as Hashtable)["buildCity"] as City).citySequence;
		}
	}
	
	public override void OnPopOver ()
	{
		choosePlain.Clear ();	
	}
	
	
	public override int Draw ()
	{
		if (!visible)
			return -1;
		
		// While disabled, only repaint events continue, so the popup still draws but skips input
		// handling.
		if (disabled) if (Event.current.type != EventType.repaint) return 0;
		
		DrawMask ();
		
		base.Draw ();
		
		Color oldc = GUI.color;
		
		Matrix4x4 oldm = GUI.matrix;
		Matrix4x4 mat = Matrix4x4.Scale (new Vector3 (m_scale, m_scale, 1.0f));
		// Scale is applied on top of the existing matrix. Both matrix and color are restored after
		// the group so later GUI code draws unscaled and untinted.
		GUI.matrix = mat * oldm;
		GUI.color = m_color;
		
		
		GUI.BeginGroup (rect);
		
		frameLabel.Draw ();
		btnClose.Draw ();
		
		GUI.EndGroup ();
		
		GUI.color = oldc;
		GUI.matrix = oldm;
		
		return 0;
	}
	
	

	
	public override void DrawBackground()
	{
		// Painted only during repaint events. The body tiles fill backRect, which is inset 5
		// pixels and is 15 shorter than the menu.
		if (Event.current.type != EventType.repaint) return;

		GUI.BeginGroup(backRect);		
        DrawMiddleBg((int)(rect.width - 30), 12);
		GUI.EndGroup();
	}
	
	public override void DrawMask ()
	{
		Color old_color = GUI.color;
		GUI.color = new Color (0, 0, 0, 0.5f);
		mask.Draw ();
		GUI.color = old_color;
	}
	
	public virtual void CloseMenu (object param)
	{
		MenuMgr.instance.PopMenu ("");
	}
	
	public virtual void SetCityName (int plainId)
	{
		// Called once a plain is chosen. It relies on city having been stored by OnPush's picker
		// branch.
		PushSubMenu (cityName, new Hash () { 
				{"city", city}, 
				{"plainId", plainId}
		});
	}
}
