/*
 * Base panel for the immediate-mode GUI menus: Awake hides it; OnPush marks it active, fills the
 * default wood-and-metal frame tiles and plays the open sound; OnPop marks it inactive. Each Draw
 * applies the menu's scale and tint, lets calculateRectOfMenu set rect, then draws background,
 * title and items inside a GUI group before restoring the matrix and color. Subclasses fill the
 * empty hooks, and other code reaches them by method name through reflection or by notifications
 * routed through MenuActionListener.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using fortress;


[System.Serializable]
public class Menu:UIObject ,IMenu{
	public string menuName = string.Empty;
	/// <summary>
	/// True between OnPush and OnPop.
	/// </summary>
	protected bool Active;
	public Tile bgBottomBodyPic;
	public Tile bgMiddleBodyPic;
	public int bgStartY;
	public Texture2D background;
	public Button btnClose;
	public UIObject button;
	public Tile frameTop;
	public int fadeinSpeed = 30;
	public object menuMgr;
	/// <summary>
	/// Count of middle background tiles stacked down the menu, computed in OnPush and used by
	/// DrawMiddleBg.
	/// </summary>
	public int repeatTimes;
	public UIRotation rotation;
	protected Rect showRect;
	public bool setDefautlFrame = true;
	public Label title;
	public Tile titleBack;
	public Transition transition;
	
	
	public virtual void Start()
	{
		if(btnClose != null)
		{
            btnClose.OnClick = ClickButton;
		}
		m_scale = 1f;
	}

    /// <summary>
    /// Starts hidden with enabled off; the GUI color current at wake-up becomes the tint that Draw
    /// applies.
    /// </summary>
    public override void Awake()
    {
        base.enabled = false;
        SetVisible(false);
        m_color = GUI.color;
    }
	
	public virtual void PushDone()
	{
		
	}
	
	public virtual object SendMenuMessage(string method, object param)
	{
		// A single argument travels as a one-element array; a null argument calls the method with
		// no arguments.
		return SendMenuMessageWithArrayParams(method, param == null ? null : new object[]{param});
		
	}

	public virtual object SendMenuMessageWithArrayParams(string method, object[] param)
	{
		// GetMethod finds public methods only, and a name with several public overloads, such as
		// handleNotification or DrawMiddleBg, makes it throw instead of returning null.
		MethodInfo menhodInfo = GetType().GetMethod(method);
		if(menhodInfo != null) 
		{
			if(param != null && param.Length > 0)
			{
				return menhodInfo.Invoke(this, param);
			}
			else
			{
				return menhodInfo.Invoke(this, null);
			}
		}
		else 
		{
			Debug.LogWarning("Unable to find method: " + method);
		}
		return null;


	}

        public override void SetScale (float scale)
        {
            m_scale =scale;
        }
            

      


	
	public virtual void ClickButton()
	{
		
	}
	
	public virtual int DrawForEditor()
	{
        // Unlike Draw, this ignores visible and skips DrawItem; a disabled menu still paints on
        // Repaint but ignores input events.
        if (disabled && Event.current.type != EventType.Repaint)
		{
			return 0;
		}
		
		
		base.Draw();
		
		DrawMask();
		
		Color temp = GUI.color;		
		Matrix4x4 saveMatrix=GUI.matrix;
		// The scale is applied after the existing matrix, so an m_scale of 0.5 halves the menu
		// toward the screen origin.
		GUI.matrix=Matrix4x4.Scale(new Vector3(m_scale,m_scale,1))*saveMatrix;
		GUI.color = m_color;
		
		calculateRectOfMenu();

		GUI.BeginGroup(rect);

		
		// Exceptions from the background are swallowed so that EndGroup and the matrix and color
		// restore still run; an unbalanced group would corrupt later GUI drawing.
		try
		{
			DrawBackground();					
		}catch(Exception)
		{
		}
		
		
		DrawTitle();
		
		
		GUI.EndGroup();
		GUI.matrix = saveMatrix;
		GUI.color = temp;
		return -1;
	}
	
	public override int Draw()
	{
		if(visible)
		{		
			base.Draw(); 
			
			if(!disabled || Event.current.type == EventType.Repaint)
			{
				DrawMask();
				//保存当前颜色和矩阵
				Color tempColor = GUI.color;
				Matrix4x4 tempMatrix=GUI.matrix;
				
				GUI.matrix=Matrix4x4.Scale(new Vector3(m_scale,m_scale,1))*tempMatrix;
				GUI.color = m_color;
				
				
				// calculateRectOfMenu runs before BeginGroup so a subclass can set the rect the
				// group clips to.
				calculateRectOfMenu();
				
				GUI.BeginGroup(rect);

				
				try
				{
					DrawBackground();					

				}catch(Exception)
				{
				}


				
				
				DrawTitle();
				
				
				///这个Item需要调用者实现
				DrawItem();
				
				GUI.EndGroup();
				GUI.matrix = tempMatrix;
				GUI.color = tempColor;
				// Returns -1 once the menu has drawn, and 0 when it is hidden or when a disabled
				// menu gets a non-Repaint event.
				return -1;
			}
			
		}
		return 0;
		
	}

	public override void SetVisible(bool enable)
	{
		visible = enable;
	}
	public virtual void DrawMask()
	{
		
	}
	
	//菜单被点击以后的弹入
	public virtual void OnPush(object param)
	{
		Active = true;
		if(setDefautlFrame)
		{
			bgMiddleBodyPic.spt=TextureMgrCS.instance().BackgroundSpt();
			bgMiddleBodyPic.rect=bgMiddleBodyPic.spt.GetTileRect("ui_bg_wood");
			bgMiddleBodyPic.name="ui_bg_wood";
			
			frameTop.spt=TextureMgrCS.instance().BackgroundSpt();
			frameTop.rect=frameTop.spt.GetTileRect("frame_metal_top");
			frameTop.name="frame_metal_top";
			
			titleBack.spt = TextureMgrCS.instance().BackgroundSpt();
			titleBack.rect = titleBack.spt.GetTileRect("bg_ui_second_layer");
			titleBack.rect = new Rect(0,0,titleBack.rect.width, titleBack.rect.height);
			titleBack.name = "bg_ui_second_layer";
			
			bgStartY=0;
			// Integer ceiling of height over tile height: a 960-high menu with 200-high tiles
			// gives 959/200 = 4, plus 1 = 5 tiles; a height of 800 gives exactly 4.
			repeatTimes=(int)((rect.height-1)/bgMiddleBodyPic.rect.height) + 1;

			bgBottomBodyPic.spt=TextureMgrCS.instance().BackgroundSpt();
			bgBottomBodyPic.rect=titleBack.spt.GetTileRect("tool bar_bottom");
			bgBottomBodyPic.name = "tool bar_bottom";
		}
		
		PlayModalOpen();
	}
	
	public virtual void PlayModalOpen()
	{
		SoundMgr.instance().PlayEffect("modal_open", false);
	}
	
	public virtual void OnPop()
	{		
		showRect = rect;
		Active = false;		
	}
	
	public virtual void DrawBackground()
	{		
		// Tiles paint only during Repaint; layout and input events skip them.
		if(Event.current.type==EventType.Repaint)
		{
			DrawMiddleBg();
		}
	}

	public virtual void DrawTitle()
	{

	}

	// Draws the source part (pixels) of texture stretched over dest; the rotation setting holds
	// nothing to apply.
	public virtual void DrawTextureClipped(Texture2D texture, Rect source, Rect dest, UIRotation rotation)
	{
		DrawTexturePart(dest, texture, source);
	}
	
	public virtual void calculateRectOfMenu()
	{
		
	}
	
	public virtual void DrawItem()
	{
		
	}
	
	public virtual void OnPushOver()
	{
		//push动画完成后对菜单的回调
	}
	
	public override void OnPopOver()
	{
		//pop动画完成后对菜单的回调
	}
	
	public virtual void sendNotification(string type, object body)
	{
		Hashtable hash = new Hashtable();
		hash.Add("type", type);
		hash.Add("body", body);
		MenuActionListener.GetInstance().OnSendNotification(hash);
	}

	public virtual void handleNotification(Hashtable note)
	{
		// Reads the keys that sendNotification writes.
		handleNotification(note["type"] as string, note["body"] );
	}
	
	public virtual void  handleNotification(string type, object body)
	{
		//override 这个方法已处理由Framework传进来的结果
	}
	
	public virtual void UpdateData()
	{
		
	}
	
	public virtual void close()
	{
		// Only reports menuName to MenuActionListener; the menu changes no state of its own here.
		MenuActionListener.GetInstance().OnMenuClose(menuName);
	}

	public override void Init()
	{
	}
	
	public virtual void DrawMiddleBg()
	{
		int i;
		// Off Android, the first repeatTimes-1 tiles sit at multiples of the tile height and the
		// last is raised one pixel, so with 200-high tiles and 5 repeats it starts at 799. On
		// Android the last tile is drawn first, at 4 * 199 = 796, and the rest are drawn over it.
		if(Application.platform != RuntimePlatform.Android)
		{
			for(i = 0; i < repeatTimes - 1; i++)
			{
				bgMiddleBodyPic.Draw(new Rect(0, bgStartY + i *bgMiddleBodyPic.rect.height, 640 , bgMiddleBodyPic.rect.height), true);
			}
			bgMiddleBodyPic.Draw(new Rect(0, bgStartY + (repeatTimes - 1) * bgMiddleBodyPic.rect.height - 1, 640, bgMiddleBodyPic.rect.height), false);
		}
		else
		{
			bgMiddleBodyPic.Draw(new Rect(0, bgStartY + (repeatTimes-1) *(bgMiddleBodyPic.rect.height - 1), 640, bgMiddleBodyPic.rect.height), false);
			
			for(i = 0;i < repeatTimes - 1;i++)
			{
				bgMiddleBodyPic.Draw(new Rect(0, bgStartY + i * bgMiddleBodyPic.rect.height, 640 ,bgMiddleBodyPic.rect.height), true);
			}			
		}
	}	
	
	public virtual void DrawMiddleBg(int width)
	{
		DrawMiddleBg(width, 0);
	}
	
	public virtual void DrawMiddleBg(int width, int startx)
	{
		int i;
		if(Application.platform != RuntimePlatform.Android)
		{
			for(i = 0; i < repeatTimes - 1; i++)
			{
				bgMiddleBodyPic.Draw(new Rect(startx, bgStartY + i *bgMiddleBodyPic.rect.height, width , bgMiddleBodyPic.rect.height), true);
			}
			bgMiddleBodyPic.Draw(new Rect(startx, bgStartY + (repeatTimes - 1) * bgMiddleBodyPic.rect.height-1, width ,  bgMiddleBodyPic.rect.height), false);
			
		}
		else
		{
			bgMiddleBodyPic.Draw(new Rect(startx, bgStartY + (repeatTimes-1) *(bgMiddleBodyPic.rect.height - 1) , width ,bgMiddleBodyPic.rect.height), false);
			
			for(i = 0;i < repeatTimes - 1;i++)
			{
				bgMiddleBodyPic.Draw(new Rect(startx, bgStartY + i * bgMiddleBodyPic.rect.height , width ,bgMiddleBodyPic.rect.height), true);
			}
			
		}
		
		

	}

    public virtual INavigatorController getmyNavigator()
    {
        return null;
    }

    public virtual bool OnBackButton()
    {
        // Returns false when there is no navigator or only one entry on its stack, leaving the
        // back press to the caller; otherwise it pops one menu and returns true.
        if (getmyNavigator() == null)
        {
            return false;
        }

        if (getmyNavigator().GetStackSize() <= 1)
        {
            return false;
        }

        getmyNavigator().pop();
        return true;
    }
		
	public virtual Rect GetRect()
	{
		return rect;
	}

	/**
	 * 某些面板需要UI根据面板要求控制UI，而该类面板便可通过这个方法获取面板名称
	 **/
	public virtual string GetMenuName()
	{
		return menuName;
	}
}
