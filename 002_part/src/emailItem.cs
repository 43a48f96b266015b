/*
 * Draws one row of the mail list and keeps its read, clicked and slide state. resetData binds the
 * row to the header for a list type and index, and sets inbox or report labels, fonts and the
 * envelope texture. Each Draw call steps a slide counter toward 10 in edit mode or toward 0
 * otherwise, moving the labels 5 pixels per step. The multi-select box appears only when the slide
 * is complete. Clicking the row runs handleGoto, which passes type, index and system flag to
 * EmailMenu and marks the row read.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class EmailItem : ListItem
{
	public Label 				userName;		//第一行
	public Label 				date;			//第二行
	public Label 				subject;		//第三行
	public Label				reportMes;
	public Label				reportSub;
	
	public Label 				iconGoto;		//第三行
	public ToggleButton 		btnNewMultiSelect;
	public Label 				divideline;		//邮箱列表分割线
	public Label				envelopeIcon;	//信笺的图标
	public Texture2D			textOpenEnvelope;//打开的信笺
	public Texture2D			textCloseEnvelope;//未打开的信笺
	public Label				bgClick;
	public Label				bgUnread;
	public SimpleButton			clickBtn;		//信笺的按钮

	public bool					isSysBox;		//是否系统邮件
	
	
	/// <summary>
	/// Number of Draw calls a full slide takes; at 5 pixels a step the labels move 10 × 5 = 50
	/// pixels in all.
	/// </summary>
	private const int 		maxtimes 	= 10;
	
	/// <summary>
	/// Slide steps taken so far, between minTimes and maxtimes; resetData multiplies it by
	/// moveSpeed to undo whatever offset is still applied.
	/// </summary>
	private int 			count 		= 0;			//移动计数
	private int 			minTimes 	= 0;			//移动下界
	private int 			moveSpeed 	= 5;			//移动速度
	private bool 			isMove		= false;		//是否移动
	
	private int 			messageType;				//消息类型
	private int 			index;						//消息索引
	private bool			isRead;						//该消息是否被阅读过
	
	private int				g_id;						//消息ID
	
	/// <summary>
	/// Last select-all state copied into the checkbox, so the box is overwritten only when the
	/// menu's select-all flag changes, and a single toggle is kept otherwise.
	/// </summary>
	private bool 			g_isAllSelect 		= false;//全部选择标志
	
	private bool 			g_isClicked 		= false;//点击Message的的标志
	private Color 			g_originalColor 	= new Color (0.424f, 0.282f, 0.149f, 1);//Message的原来的颜色
	private Color 			g_clickColor 		= new Color (1, 1, 1, 1);	//Message的点击之后的颜色
	
	public virtual bool isSelect
	{ 
		get
		{
			return btnNewMultiSelect.selected;
		}
	}
	
	/// <summary>
	/// Returns 0 in every case; the slide advances one step per call, so how fast it plays depends
	/// on how often this is drawn.
	/// </summary>
	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		
		//设置底色
		if (!isRead)
			bgUnread.Draw();
		
		if (g_isClicked)
			bgClick.Draw();

		//判断list item是否要缩进
		if (EmailMenu.getInstance().isEditable())
		{
			// Entering edit mode: from count 0, ten calls raise it to 10 with isMove set each
			// time, and the eleventh call clears isMove so the labels stop.
			if (count < maxtimes)
			{
				count++;
				isMove	= true;
			}
			else
			{
				isMove	= false;
			}
		}
		else
		{
			if (count > minTimes)
			{
				count--;
				isMove	= true;
			}
			else
			{
				isMove	= false;
			}
			// The row button is drawn only outside edit mode, so handleGoto can be triggered only
			// when the list is not being edited.
			clickBtn.Draw();
		}
		envelopeIcon.Draw();
		
		if (messageType != EmailMenu.REPORT_TYPE)//处理inbox和systembox的item
		{
			userName.Draw();
			subject.Draw();
			date.Draw();
			
			// The date label is not moved; only name, subject and icon slide, by moveSpeed pixels
			// per step in the direction set by edit mode.
			if (isMove)			//是否移动
			{
				if (EmailMenu.getInstance().isEditable())	//是否进入编辑状态
				{
					userName.rect.x		+= ((float)moveSpeed);
					subject.rect.x 		+= ((float)moveSpeed);
					envelopeIcon.rect.x	+= ((float)moveSpeed);
				}
				else
				{
					userName.rect.x		-= ((float)moveSpeed);
					subject.rect.x 		-= ((float)moveSpeed);
					envelopeIcon.rect.x	-= ((float)moveSpeed);
				}
				
			}	
		}
		else						//处理report	
		{
			reportSub.Draw();
			reportMes.Draw();
			if (isMove)//是否移动
			{
				if (EmailMenu.getInstance().isEditable())//是否进入编辑状态
				{
					reportSub.rect.x	+= ((float)moveSpeed);
					envelopeIcon.rect.x	+= ((float)moveSpeed);
				}
				else
				{
					reportSub.rect.x	-= ((float)moveSpeed);
					envelopeIcon.rect.x	-= ((float)moveSpeed);
				}	
			}	
		}
		
		//下边的多选框是否画在item上，根据count的技术来定
		if (count == 10)
		{
			// The checkbox is shown only once the slide is complete, at count 10, and is then
			// synced with the menu's select-all flag.
			btnNewMultiSelect.Draw();
			if (g_isAllSelect != EmailMenu.getInstance().isListItemSelectAll())
			{
				btnNewMultiSelect.selected	= EmailMenu.getInstance().isListItemSelectAll();
				g_isAllSelect	= EmailMenu.getInstance().isListItemSelectAll();
			}
		}
		
		divideline.Draw();
		//右侧的传送门
		iconGoto.Draw();
		
		GUI.EndGroup();
		return 0;
	}
	
	//获取List item的条目索引
	public virtual int itemIndex
	{
		get
		{
			return index;
		}
	}

	//设置消息为已读
	public virtual void setReaded()
	{
		// Switches the labels to the read fonts and the icon to the open envelope once; a second
		// call finds isRead set and does nothing.
		if (!isRead)
		{
			if (messageType == EmailMenu.REPORT_TYPE)//处理report
			{
				reportSub.font		= FontType.New;
				reportMes.font		= FontType.New;
			}
			else//处理inbox和systembox
			{
				userName.font		= FontType.New;
				subject.font		= FontType.Number1;
				date.font			= FontType.New;;
			}
			
			envelopeIcon.mystyle.normal.background	= textOpenEnvelope;
			isRead		= true;
		}
	}
	
	
	//处理点击传送门的方法
	private void handleGoto()
	{
		// Marks the row clicked first, then routes by type: REPORT_TYPE rows go to clickReport and
		// every other type to clickInbox.
		setClicked(true);
		
		Hashtable args = new Hashtable();
		args.Add("type", messageType);
		args.Add("index", index);
		args.Add("isSys", isSysBox);
		
		//点击的是report，inbox或者systembox消息
		if (messageType == EmailMenu.REPORT_TYPE)
		{
			EmailMenu.getInstance().clickReport(args);
		}
		else
		{
			EmailMenu.getInstance().clickInbox(args);
		}
		
		//消息为已读则修改字体		
		if (!isRead)//设置为已读
		{
			if (messageType == EmailMenu.REPORT_TYPE)//处理report
			{
				reportSub.font		= FontType.New;
				reportMes.font		= FontType.New;
			}
			else//处理inbox和systembox
			{
				userName.font		= FontType.New;
				subject.font		= FontType.Number1;
				date.font			= FontType.New;;
			}
			
			envelopeIcon.texture	= textOpenEnvelope;
			isRead		= true;
		}
	}

	/// <summary>
	/// Binds the row to the message at _type and _index, reading its header from Message.instance
	/// and resetting the slide, click state and click handler.
	/// </summary>
	public virtual void resetData(int _type, int _index)
	{
		bgUnread.useTile		= true;
		bgUnread.tile.spt		= TextureMgr.instance().BackgroundSpt();
		bgUnread.tile.name 		= "Mail_Unread-messages";
		// This uses the old messageType, so the labels of the previous type are the ones moved
		// back; for example, count 10 gives 10 × 5 = 50 pixels.
		float slideOffset = count * moveSpeed;
		if (messageType != EmailMenu.REPORT_TYPE)
		{
			userName.rect.x		-= slideOffset;
			subject.rect.x		-= slideOffset;
		}
		else
		{
			reportSub.rect.x	-= slideOffset;
		}
		envelopeIcon.rect.x	-= slideOffset;
		messageType	= _type;
		index		= _index;
		// The count goes back to 0 here, and the label rects are moved back by any offset left
		// over from an earlier slide.
		count		= 0;
		
		g_isClicked	= false;
		// Assigning here replaces any handler left from an earlier bind.
		clickBtn.OnClick			= new System.Action(handleGoto);
		g_isAllSelect				= EmailMenu.getInstance().isListItemSelectAll();
		Hashtable headger			= Message.instance.getMessageHeader(messageType, index).Table;
		// _messageType is the header's own kind, separate from the list type held in messageType;
		// a value of 1 picks distinct open and closed envelope textures.
		int _messageType			= Hashtable2.Instance().INT32(headger["messageType"]);
		
		
		if (messageType == EmailMenu.INBOX_TYPE)
		{
			if(headger["isSys"] != null)
				isSysBox	= Hashtable2.Instance().INT32(headger["isSys"]) == 1;
			else 
				isSysBox	= false;


			//只有邀请需要改变信笺的图片
			if (_messageType == 1)
			{
				textOpenEnvelope		= Resources.Load("Textures/UI/decoration/Invitations_small2", typeof(Texture2D)) as Texture2D;
				textCloseEnvelope		= Resources.Load("Textures/UI/decoration/Invitations_small1", typeof(Texture2D)) as Texture2D;
			}
			else//重伤信
			{
				textOpenEnvelope		= Resources.Load("Textures/UI/decoration/Invitations_small2", typeof(Texture2D)) as Texture2D;
				// Both textures load the same asset here, so the icon looks the same whether the
				// row is read or unread.
				textCloseEnvelope		= Resources.Load("Textures/UI/decoration/Invitations_small2", typeof(Texture2D)) as Texture2D;
			}
		}
		
		if (messageType != EmailMenu.REPORT_TYPE)
		{
			// A row counts as read only when messageRead is exactly 1; read rows get the New and
			// Number1 fonts, unread rows New2 and New1.
			isRead					= (Hashtable2.Instance().INT32(headger["messageRead"]) == 1) ? true : false;
			
			if (isRead)
			{
				userName.font				= FontType.New;
				subject.font				= FontType.Number1;
				date.font					= FontType.New;;
				envelopeIcon.texture		= textOpenEnvelope;
			}
			else
			{
				userName.font				= FontType.New2;
				subject.font				= FontType.New1;
				date.font					= FontType.New2;
				envelopeIcon.texture		= textCloseEnvelope;
			}
			
			userName.txt			= Hashtable2.Instance().String(headger["displayName"]);
			subject.txt				= Hashtable2.Instance().String(headger["subject"]);
			// Casting to long before multiplying turns seconds into milliseconds without int
			// overflow; 2,000,000,000 × 1000 would exceed the int range.
			date.txt				= Datas.timeMsg((long)(Hashtable2.Instance().INT32(headger["unixTime"])) * 1000);
			g_id					= Hashtable2.Instance().INT32(headger["messageId"]);
		}
		else
		{

			isRead				= (Hashtable2.Instance().INT32(headger["messageRead"]) == 1) ? true : false;
			
			if (isRead)
			{
				reportSub.font				= FontType.New;
				reportMes.font				= FontType.New;
				envelopeIcon.texture		= textOpenEnvelope;
			}
			else
			{
				reportSub.font				= FontType.New2;
				reportMes.font				= FontType.New2;
				envelopeIcon.texture		= textCloseEnvelope;
			}
			
			reportSub.txt				= Hashtable2.Instance().String(headger["subject"]);
			reportMes.txt				= Hashtable2.Instance().String(headger["date"]);
			// Reports take their id from rid and their second line from date, not from messageId
			// and displayName.
			g_id						= Hashtable2.Instance().INT32(headger["rid"]);
		}
		
		//iPhone平台需要显示传送门
		iconGoto.SetVisible((Application.platform == RuntimePlatform.IPhonePlayer)?true:false);
	}
	
	public virtual bool hasRead
	{
		get
		{
			return isRead;
		}
	}
	
	public virtual int id
	{
		get
		{
			return g_id;
		}
	}
	
	public virtual void setClicked (bool _click)
	{
		// Colors all five text labels whatever the message type: white when clicked, and the
		// original color otherwise.
		g_isClicked	= _click;
		
		if (_click)
		{
			userName.mystyle.normal.textColor 	= g_clickColor;
			date.mystyle.normal.textColor		= g_clickColor;
			subject.mystyle.normal.textColor	= g_clickColor;
			reportMes.mystyle.normal.textColor	= g_clickColor;
			reportSub.mystyle.normal.textColor	= g_clickColor;
		}
		else
		{
			userName.mystyle.normal.textColor 	= g_originalColor;
			date.mystyle.normal.textColor		= g_originalColor;
			subject.mystyle.normal.textColor	= g_originalColor;
			reportMes.mystyle.normal.textColor	= g_originalColor;
			reportSub.mystyle.normal.textColor	= g_originalColor;
		}	
	}
	
	
	
	public override void Init ()
	{
		// Only the five text labels are initialized here.
		userName.Init();
		date.Init();
		subject.Init();
		reportMes.Init();
		reportSub.Init();
	}
}
