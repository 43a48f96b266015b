/*
 * Shows login award groups one dialog at a time. The first push with a non-null HashObject turns
 * each group into a key plus an Array of InventoryInfo built from its id-to-quantity pairs. Each
 * push builds the title, button text and message from "LogInPop." strings suffixed with the
 * current group key. The message is split on <a> tags into plain text and clickable links. Confirm
 * pops the dialog and re-pushes it with a null parameter, so the next stored group shows until all
 * are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using fortress;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class LoginAwardsDialog : Menu
{
	public Label labelFrame;
	public Label tip;
	public Label msg;
	public Button btnConfirm;
	public Label titleIcon;
	public Label topIcon;
	public RotateUI lightBGtoRight;
	public RotateUI lightBGtoLeft;
	public SubItem subItem;
	public ScrollList itemList;
	public SimpleLabel mask;
	/// <summary>
	/// Index into listKey and listValue; reset to 0 by a non-null push and advanced by onClick.
	/// </summary>
	private int listDataPosition;
	private List<Array> listValue;
	private List<string> listKey;
	/// <summary>
	/// Parallel to linksCount: for each link, linksCount holds how many text pieces came before it
	/// in the description.
	/// </summary>
	private Array linksURL;
	private Array linksCount;
	/// <summary>
	/// Height of the first text piece measured, used as the row height for placing links; zero
	/// means not yet measured, and once set it is kept across pushes.
	/// </summary>
	private int msgTextHeight;

	public LoginAwardsDialog()
	{
	}

	public override void Init()
	{
		this.itemList.Init(this.subItem);
		this.btnClose.SetVisible(false);
		this.btnConfirm.OnClick = new Action(this.onClick);
		// Same speed in opposite directions, so the two light layers counter-rotate.
		this.lightBGtoRight.InitSpeed(32f, 1);
		this.lightBGtoLeft.InitSpeed(32f, -1);
		this.setLayout();
	}

	public override void DrawMask()
	{
		Color color = GUI.color;
		// Draws the mask as 50% black, then restores the previous GUI color so later drawing is
		// not tinted.
		GUI.color = new Color(0f, 0f, 0f, 0.5f);
		this.mask.Draw();
		GUI.color = color;
	}

	public override void DrawBackground()
	{
		this.DrawMiddleBg(570, 33);
	}

	public override void DrawItem()
	{
		this.btnConfirm.Draw();
		this.labelFrame.Draw();
		this.tip.Draw();
		this.lightBGtoRight.Draw();
		this.lightBGtoLeft.Draw();
		this.topIcon.Draw();
		this.titleIcon.Draw();
		this.itemList.Draw();
		this.msg.Draw();
		this.DrawURL();
	}

	/// <summary>
	/// Draws each link as a blue 23-point button under the message. Its y is msg.rect.y + (text
	/// pieces before it × msgTextHeight) + 20, e.g. 100 + 2 × 30 + 20 = 180. Clicking opens the
	/// link.
	/// </summary>
	private void DrawURL()
	{
		GUIStyle none = GUIStyle.none;
		none.fontSize = 23;
		none.normal.textColor = Color.blue;
		for (int i = 0; i < this.linksURL.length; i++)
		{
			object link = this.linksURL[i];
			if (!(link is string))
			{
				link = RuntimeServices.Coerce(link, typeof(string));
			}
			string url = (string)link;
			int width = this.msg.GetWidth(url);
			float linkY = 0f;
			if (i < this.linksURL.length)
			{
				int textPiecesBefore = RuntimeServices.UnboxInt32(this.linksCount[i]);
				linkY = this.msg.rect.y + (float)(textPiecesBefore * this.msgTextHeight) + 20f;
			}
			if (GUI.Button(new Rect(this.msg.rect.x, linkY, (float)width, (float)this.msgTextHeight), url, none))
			{
				Application.OpenURL(url);
			}
		}
	}

	public override void Update()
	{
		this.lightBGtoRight.Update();
		this.lightBGtoLeft.Update();
		this.itemList.Update();
	}

	/// <summary>
	/// A null parameter keeps the stored lists and position; this is how onClick shows the next
	/// group.
	/// </summary>
	public override void OnPush(object param)
	{
		if (param != null)
		{
			this.listValue = new List<Array>();
			this.listDataPosition = 0;
			this.listKey = new List<string>();
			IEnumerator groupEnumerator = UnityRuntimeServices.GetEnumerator((param as HashObject).Table);
			while (groupEnumerator.MoveNext())
			{
				object currentGroup = groupEnumerator.Current;
				DictionaryEntry groupEntry = (DictionaryEntry)currentGroup;
				this.listKey.Add(groupEntry.Key.ToString());
				UnityRuntimeServices.Update(groupEnumerator, currentGroup);
				HashObject itemQuantities = groupEntry.Value as HashObject;
				UnityRuntimeServices.Update(groupEnumerator, currentGroup);
				Array items = new Array();
				IEnumerator itemEnumerator = UnityRuntimeServices.GetEnumerator(itemQuantities.Table);
				while (itemEnumerator.MoveNext())
				{
					object currentItem = itemEnumerator.Current;
					DictionaryEntry itemEntry = (DictionaryEntry)currentItem;
					InventoryInfo inventoryInfo = new InventoryInfo();
					inventoryInfo.id = Global.INT32(itemEntry.Key);
					UnityRuntimeServices.Update(itemEnumerator, currentItem);
					inventoryInfo.quant = Global.INT32(itemEntry.Value);
					UnityRuntimeServices.Update(itemEnumerator, currentItem);
					items.Push(inventoryInfo);
				}
				this.listValue.Add(items);
			}
		}
		this.linksURL = new Array();
		this.linksCount = new Array();
		// For a group key k, the strings read are "LogInPop.Desc" + k, "LogInPop.Title" + k and
		// "LogInPop.Button" + k. Empty pieces, such as one before a leading <a>, are dropped by
		// the split.
		string description = fortress.Data.getArString("LogInPop.Desc" + this.listKey[this.listDataPosition]);
		string message = string.Empty;
		string[] separator = new string[]
		{
			"<a>",
			"</a>"
		};
		string[] pieces = description.Split(separator, StringSplitOptions.RemoveEmptyEntries);
		int textPieceCount = 0;
		string[] array3 = pieces;
		for (int i = 0; i < array3.Length; i++)
		{
			string piece = array3[i];
			// A piece starting with "http" becomes a link tagged with the current text-piece
			// count; any other piece is appended to the message and increases the count.
			if (piece.StartsWith("http"))
			{
				this.linksURL.Push(piece);
				this.linksCount.Push(textPieceCount);
			}
			else
			{
				if (this.msgTextHeight == 0)
				{
					this.msgTextHeight = this.msg.GetTxtHeight(piece);
				}
				message += piece;
				textPieceCount++;
			}
		}
		// Text pieces are joined with no separator, so any spacing must already be in the
		// localized string.
		this.msg.txt = message;
		this.titleIcon.txt = fortress.Data.getArString("LogInPop.Title" + this.listKey[this.listDataPosition]);
		this.btnConfirm.txt = fortress.Data.getArString("LogInPop.Button" + this.listKey[this.listDataPosition]);
		// Old rows are cleared before initSubItem sets this group's items.
		this.itemList.ClearData();
		this.lightBGtoRight.Begin();
		this.lightBGtoLeft.Begin();
		this.lightBGtoRight.SetVisible(true);
		this.lightBGtoLeft.SetVisible(true);
		this.initSubItem();
	}

	/// <summary>
	/// Loads the paper-bottom texture as the middle background, 30 narrower than the dialog and 125
	/// high, and loads the black mask texture only if the mask has none.
	/// </summary>
	public virtual void setLayout()
	{
		Texture2D texture2D = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
		this.bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(texture2D, null);
		this.bgMiddleBodyPic.rect = this.bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		Rect rect = this.bgMiddleBodyPic.rect;
		rect.width = this.rect.width - 30f;
		this.bgMiddleBodyPic.rect = rect;
		rect = this.bgMiddleBodyPic.rect;
		rect.height = 125f;
		this.bgMiddleBodyPic.rect = rect;
		this.bgMiddleBodyPic.name = "ui_paper_bottom";
		if (this.mask.mystyle.normal.background == null)
		{
			this.mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");
		}
	}

	/// <summary>
	/// Clears the list, pops this dialog, then advances; after the last group the index reaches the
	/// count and nothing more is pushed.
	/// </summary>
	public virtual void onClick()
	{
		this.itemList.Clear();
		MenuMgr.getInstance().PopMenu(string.Empty);
		this.listDataPosition++;
		if (this.listDataPosition < this.listValue.Count)
		{
			MenuMgr.instance.PushMenu("LoginAwardsDialog", null, "trans_pop");
		}
	}

	/// <summary>
	/// With exactly one item the list is placed 50 left of the confirm button; otherwise x is half
	/// the list width minus the button's x minus 12.
	/// </summary>
	private void initSubItem()
	{
		Array items = this.listValue[this.listDataPosition];
		if (items.Count == 1)
		{
			this.itemList.rect.x = this.btnConfirm.rect.x - 50f;
		}
		else
		{
			if (items.Count < 3)
			{
				this.itemList.rect.x = this.itemList.rect.width / 2f - this.btnConfirm.rect.x - 12f;
			}
			else
			{
				this.itemList.rect.x = this.itemList.rect.width / 2f - this.btnConfirm.rect.x - 12f;
			}
		}
		this.itemList.SetData(items);
		this.itemList.ResetPos();
	}

	public override bool OnBackButton()
	{
		return true;
	}
}
