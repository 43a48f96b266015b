/*
 * Shows one in-game help page inside a scrolling menu. Init clones a header and loads ten
 * subtitle/text label pairs plus a help link into the scroll view. It also fills a table that maps
 * help keys to string-id prefixes. OnPush looks up the prefix for the pushed InGameHelpSetting and
 * fills numbered pairs until a subtitle string is missing. It then hides the rest and re-lays out
 * the scroll. OnPopOver destroys the header that Init cloned, and DrawBackground draws that
 * header.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class InGameHelp : Menu
{
	public MenuHead menuHead;

	public MenuHead clone_menuHead;

	public Label subTitle;

	public Label content;

	public InGameHelpSetting info;

	public Label overviewTitle;

	public Label overview;

	public Label funcTitle;

	public Label backLayer;

	public ScrollView scroll;

	public LinkButton helpLink;

	public Label[] subTitles;

	public Label[] texts;

	/// <summary>
	/// Keys are "b" plus a building key or "other" plus a key name, and values are string-id
	/// prefixes. Several keys share a prefix, so b1 to b4 and b9 all give "Storehouse".
	/// </summary>
	public Hashtable nameTable;

	public InGameHelp()
	{
		this.nameTable = new Hashtable();
	}

	public override void Start()
	{
	}

	public override void Update()
	{
		this.scroll.Update();
	}

	public override void Init()
	{
		this.menuHead = (UnityEngine.Object.Instantiate(this.clone_menuHead) as MenuHead);
		this.menuHead.Init();
		this.menuHead.btn_getmore.SetVisible(false);
		this.menuHead.l_gem.SetVisible(false);
		this.menuHead.rect.height = 150f;
		this.menuHead.setTitle(fortress.Data.getArString("Settings.Help"));
		this.menuHead.btn_back.mystyle.normal.background = (TextureMgr.instance().LoadTexture("Textures/UI/button/button_back2_normal") as Texture2D);
		this.menuHead.btn_back.mystyle.active.background = (TextureMgr.instance().LoadTexture("Textures/UI/button/button_back2_down") as Texture2D);
		this.scroll.component = new UIObject[0];
		this.scroll.clearUIObject();
		// subTitles and texts must each hold at least ten labels, and each subtitle is added just
		// before its text so the pair stays together in the layout.
		for (int i = 0; i < 10; i++)
		{
			this.scroll.addUIObject(this.subTitles[i]);
			this.scroll.addUIObject(this.texts[i]);
		}
		this.scroll.addUIObject(this.helpLink);
		this.helpLink.setInnerLinker(fortress.Data.getArString("IngameHelp.HelpLink"), "help", false);
		// Clearing first keeps Hashtable.Add from throwing on a duplicate key when Init runs
		// again.
		this.nameTable.Clear();
		this.nameTable.Add("b" + 8, "Embassy");
		this.nameTable.Add("b" + 11, "AlchemyLab");
		this.nameTable.Add("b" + 9, "Storehouse");
		this.nameTable.Add("b" + 25, "LTStorehouse");
		this.nameTable.Add("b" + 23, "LTStorehouse");
		this.nameTable.Add("b" + 24, "LTRoundTower");
		this.nameTable.Add("b" + 5, "Cottage");
		this.nameTable.Add("b" + 7, "KnightsHall");
		this.nameTable.Add("b" + 12, "RallyPoint");
		this.nameTable.Add("b" + 14, "WatchTower");
		this.nameTable.Add("b" + 13, "Barracks");
		this.nameTable.Add("b" + 19, "Wall");
		this.nameTable.Add("b" + 0, "Castle");
		this.nameTable.Add("b" + 1, "Storehouse");
		this.nameTable.Add("b" + 2, "Storehouse");
		this.nameTable.Add("b" + 3, "Storehouse");
		this.nameTable.Add("b" + 4, "Storehouse");
		this.nameTable.Add("b" + 18, "Reliefstation");
		this.nameTable.Add("b" + 20, "RoundTower");
		this.nameTable.Add("b" + 22, "Guardian");
		this.nameTable.Add("other" + "rank", "Leaderboard");
		this.nameTable.Add("other" + "alliance", "Alliance");
		this.nameTable.Add("other" + "tileConquest", "TileConquest");
		this.nameTable.Add("other" + "castle", "ACastle");
		this.nameTable.Add("other" + "glory", "Glory");
		this.nameTable.Add("other" + "skillLearn", "SkillLearn");
		this.nameTable.Add("other" + "castar", "Castar");
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		this.info = (param as InGameHelpSetting);
		this.subTitle.txt = this.info.name;
		string keyPrefix = string.Empty;
		// Any type other than "building" is looked up under "other". For example, type "building"
		// with key 8 reads entry "b8", giving the prefix "Embassy".
		if (this.info.type == "building")
		{
			object buildingName = this.nameTable["b" + this.info.key];
			if (!(buildingName is string))
			{
				buildingName = RuntimeServices.Coerce(buildingName, typeof(string));
			}
			keyPrefix = (string)buildingName;
		}
		else
		{
			object otherName = this.nameTable["other" + this.info.key];
			if (!(otherName is string))
			{
				otherName = RuntimeServices.Coerce(otherName, typeof(string));
			}
			keyPrefix = (string)otherName;
		}
		int count;
		// With prefix "Embassy", pass 0 reads "IngameHelp.Embassy_Subtitle1" and
		// "IngameHelp.Embassy_Text1". The loop stops at the first missing subtitle, so count ends
		// as the number of filled pairs, at most ten. Only the subtitle's existence is checked.
		for (count = 0; count < 10; count++)
		{
			string key = keyPrefix + "_Subtitle" + (count + 1);
			if (!fortress.Data.IsExistString("IngameHelp." + key))
			{
				break;
			}
			this.subTitles[count].visible = true;
			this.texts[count].visible = true;
			this.subTitles[count].txt = fortress.Data.getArString("IngameHelp." + key);
			int txtHeight = this.subTitles[count].GetTxtHeight();
			// Each label's height is its measured text height plus 20 of padding, e.g. text 40
			// high gives a rect 60 high.
			this.subTitles[count].rect.height = (float)(txtHeight + 20);
			key = keyPrefix + "_Text" + (count + 1);
			this.texts[count].txt = fortress.Data.getArString("IngameHelp." + key);
			txtHeight = this.texts[count].GetTxtHeight();
			this.texts[count].rect.height = (float)(txtHeight + 20);
		}
		this.helpLink.rect.y = this.content.rect.y + this.content.rect.height;
		// Pairs from count to nine are hidden, so pairs filled by an earlier push with more
		// entries do not stay visible.
		int hidden = count;
		while (hidden < 10)
		{
			this.subTitles[hidden].visible = false;
			this.texts[hidden].visible = false;
			hidden++;
		}
		// Layout must run after visibility and heights change, and MoveToTop resets any scroll
		// offset left from the last page.
		this.scroll.AutoLayout();
		this.scroll.MoveToTop();
	}

	public override void OnPopOver()
	{
		this.scroll.clearUIObject();
		// The cloned header is destroyed and nulled here, and a later Init makes a fresh clone.
		UIObject.TryDestroy(this.menuHead);
		this.menuHead = null;
	}

	public override void DrawItem()
	{
		this.subTitle.Draw();
		this.backLayer.Draw();
		this.scroll.Draw();
	}

	public override void DrawBackground()
	{
		this.menuHead.Draw();
		// The header is drawn for every GUI event so its buttons get input, while the background
		// and frame are drawn only on Repaint.
		if (UnityEngine.Event.current.type != EventType.Repaint)
		{
			return;
		}
		// The background start and the top frame both use y 85, so the frame lines up with the
		// background's upper edge.
		this.bgStartY = 85;
		this.DrawMiddleBg();
		this.frameTop.rect = new Rect(0f, 85f, this.frameTop.rect.width, this.frameTop.rect.height);
		this.frameTop.Draw(true);
	}
}
