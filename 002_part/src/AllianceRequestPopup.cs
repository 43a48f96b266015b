/*
 * Builds a popup that asks the alliance for resources or reinforcements for one of the player's
 * cities. Init wires six resource sliders, a city selector and a two-tab toolbar, and OnPush
 * resets them. Each frame, DrawItem shows either the resource sliders or an illustration,
 * depending on the index that listBar.Draw returns. Moving a slider calls resourceBarChanging,
 * which briefly highlights the matching scale mark. submit sends a resource or reinforce request
 * and, on an ok reply, posts a description of the request to alliance chat.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class AllianceRequestPopup : PopMenu
{
	public ResRequestItem barGold;
	public ResRequestItem barFood;
	public ResRequestItem barWood;
	public ResRequestItem barStone;
	public ResRequestItem barOre;
	public ResRequestItem barPearl;
	public Label lblLight;
	public Label lineTop;
	public Label lineBottom;
	public Label resTip;
	public Label citiesTip;
	public Label lbl0;
	public Label lbl1;
	public Label lbl2;
	public Label lbl3;
	public Label lbl4;
	public CitySelector selector;
	public ToolBar listBar;
	public Label lblFrame;
	public Label lblFTE;
	public Button btnSubmit;
	public Button btnCancel;
	private Label[] lblTitles;
	private ResRequestItem[] resourceItems;
	private int[] values;
	/// <summary>
	/// 0 selects the resource tab and any other value the reinforce tab; it is set from the toolbar
	/// in DrawItem and in SelectType.
	/// </summary>
	private int RequestIndex;
	/// <summary>
	/// Seconds left to show the scale highlight; resourceBarChanging sets it to 2 and Update counts
	/// it down.
	/// </summary>
	private float timer;
	/// <summary>
	/// X positions of the highlight for slider steps 0 to 4, lined up with the labels 0, 500k, 1m,
	/// 2m and 3m.
	/// </summary>
	private int[] lightPos;
	private Texture2D fte;
	public AllianceRequestPopup()
	{
		lblTitles = new Label[]
		{
			lbl0,
			lbl1,
			lbl2,
			lbl3,
			lbl4
		};
		values = new int[]
		{
			0,
			1,
			2,
			3,
			4
		};
		lightPos = new int[]
		{
			220,
			280,
			330,
			390,
			440
		};
	}
	public override void Init()
	{
		base.Init();
		resourceItems = new ResRequestItem[]
		{
			barGold,
			barFood,
			barWood,
			barStone,
			barOre,
			barPearl
		};
		lblTitles = new Label[]
		{
			lbl0,
			lbl1,
			lbl2,
			lbl3,
			lbl4
		};
		// Each item reports slider moves back through resourceBarChanging.
		int slot = 0;
		while (slot < Extensions.get_length(resourceItems))
		{
			resourceItems[slot].ResourceBarChangingFunc = new ADL(resourceBarChanging);
			resourceItems[slot].Init(slot);
			slot++;
		}
		// These calls run Init again with resource type codes; every slot keeps its index except
		// pearl, which ends up as type 7 instead of 5.
		this.barGold.Init(0);
		this.barFood.Init(1);
		this.barWood.Init(2);
		this.barStone.Init(3);
		this.barOre.Init(4);
		this.barPearl.Init(7);
		this.resTip.txt = Data.getArString("Alliance.ReqResource");
		this.citiesTip.txt = Data.getArString("Common.Destination");
		this.lbl0.txt = "0";
		this.lbl1.txt = "500k";
		this.lbl2.txt = "1m";
		this.lbl3.txt = "2m";
		this.lbl4.txt = "3m";
		this.selector.Init();
		this.listBar.toolbarStrings = new string[]
		{
			Data.getArString("Common.Resources"),
			Data.getArString("Common.Reinforce")
		};
		this.listBar.indexChangedFunc = SelectType;
		this.lblFTE.mystyle.normal.background = null;
		fte = TextureConfig.instance().LoadTextureByPath("Textures/UI/fte/character_Morgause", TextureType.MAINUI);
		fte.wrapMode = TextureWrapMode.Clamp;
		int raceId = fortress.Data.instance().getRaceId();
		this.lblFrame.txt = Data.getArString("FTE.NPC_Map_5");
		btnSubmit.OnClick = submit;
		this.btnSubmit.txt = Data.getArString("Common.Send_button");
		this.btnCancel.txt = Data.getArString("Common.Cancel");
		btnCancel.OnClick = ClosePopMenu;
		Texture2D texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(texture, null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		// Stretches the paper background to the popup's full width.
		float width = rect.width - 0f;
		Rect paperRect = bgMiddleBodyPic.rect;
		float width2;
		paperRect.width = (width2 = width);
		bgMiddleBodyPic.rect = paperRect;
		bgMiddleBodyPic.name = "ui_paper_bottom";
		this.title.txt = Data.getArString("Alliance.ReqHelpModal");
	}
	private void ClosePopMenu()
	{
		MenuMgr.instance.PopMenu(string.Empty);
	}
	private void resourceBarChanging(int val)
	{
		this.lblLight.SetVisible(true);
		// val must be 0 to 4; for example, step 2 places the highlight at x 330.
		this.lblLight.rect.x = this.lightPos[val];
		this.timer = 2f;
	}
	private void submit()
	{
		bool flag = true;
		CityInfo city = this.selector.SelectedCity();
		ICallable callable;
		// For a city whose Type is not 99 the pearl slider is not drawn, so its value is reset to
		// 0 before it is read.
		if (!RuntimeServices.EqualityOperator(city, null) && city.Type != 99)
		{
			this.resourceItems[5].SetValue();
		}
		// Indexed by resource type code; only slots 0 to 5 and 7 are filled below.
		long[] res = new long[9];
		callable = new ACK(delegate(ref HashObject result)
		{
			var ok = result["ok"].Value;
			if (RuntimeServices.ToBool(ok))
			{
				MenuMgr.instance.PopMenu(string.Empty);
				MenuMgr.instance.PushMessage(Data.getArString("Common.actionSucess"));
				AllianceRequest message = new AllianceRequest();
				message.city = city;
				// RequestIndex is read when the reply arrives, so the message uses the tab
				// selected at that moment; tab 0 gives Type 1 and any other tab gives Type 0.
				if (this.RequestIndex == 0)
				{
					message.Type = 1;
				}
				else
				{
					message.Type = 0;
				}
				message.Res = res;
				// The chat socket is used only when it is enabled and initialised; otherwise the
				// message goes through ChatData.
				if (Data.bChatSocket && !RuntimeServices.EqualityOperator(SocketConnect.getInstance(), null) && SocketConnect.getInstance().m_bInitOK == flag)
				{
					SocketConnect.getInstance().sendAllianceChat(SerializableUtil.ToString(message));
				}
				else
				{
					ChatData.getInstance().sendAllianceChat(SerializableUtil.ToString(message));
				}
			}
		});
		if (this.RequestIndex == 0)
		{
			bool anyPositive = false;
			int slot = 0;
			while (slot < Extensions.get_length(this.resourceItems))
			{
				// Reads each text field, so amounts typed by hand are sent, not only slider steps.
				res[slot] = this.resourceItems[slot].GetValue();
				if (res[slot] > 0L)
				{
					anyPositive = true;
				}
				slot++;
			}
			if (anyPositive == flag)
			{
				// Moves the pearl amount from slot 5 to slot 7, matching the type code pearl was
				// given in Init; for example, pearl 500000 becomes res[7] = 500000 and res[5] = 0.
				res[7] = res[5];
				res[5] = 0L;
				UnityNet.AllianceResourceRequest(city.Id, res, callable);
			}
			else
			{
				// Shown when no amount is above zero.
				ErrorMgr.instance().PushError(string.Empty, Data.getArString("Error.err_1408"));
			}
		}
		else
		{
			UnityNet.AllianceReinforceRequest(city.Id, callable);
		}
	}
	private void SelectType(int index)
	{
		this.RequestIndex = index;
	}
	public override void OnPush(object param)
	{
		base.OnPush(param);
		this.selector.SetData();
		// Each slider starts at step 0, which also sets its text to 0.
		this.barGold.InitValue(0);
		this.barFood.InitValue(0);
		this.barWood.InitValue(0);
		this.barStone.InitValue(0);
		this.barOre.InitValue(0);
		this.barPearl.InitValue(0);
		this.lblLight.SetVisible(false);
	}
	public override void OnPopOver()
	{
		this.barGold.Clear();
		this.barFood.Clear();
		this.barWood.Clear();
		this.barStone.Clear();
		this.barOre.Clear();
		this.barPearl.Clear();
	}
	public override void Start()
	{
	}
	public override void Update()
	{
		if (this.timer > 0f)
		{
			this.timer -= Time.deltaTime;
		}
	}
	public override void DrawItem()
	{
		CityInfo i;
		if (this.RequestIndex == 0)
		{
			i = this.selector.SelectedCity();
			this.barGold.Draw();
			this.barFood.Draw();
			this.barWood.Draw();
			this.barStone.Draw();
			this.barOre.Draw();
			// The pearl slider appears only for a city of Type 99.
			if (!RuntimeServices.EqualityOperator(i, null) && i.Type == 99)
			{
				this.barPearl.Draw();
			}
			Label[] titles = this.lblTitles;
			int len = 0;
			for (int count = titles.Length; len < count; len++)
			{
				Label t = titles[len];
				t.Draw();
			}
			this.resTip.Draw();
			// The highlight stays visible for about two seconds after the last slider change.
			if (this.timer > 0f)
			{
				this.lblLight.Draw();
			}
		}
		else
		{
			this.lblFrame.Draw();
			// Draws part of the illustration texture, with the source rectangle trimmed by 2
			// pixels.
			this.lblFTE.DrawTex(this.lblFTE.rect, this.fte, new Rect(2f, 0f,
				this.fte.width - 2f, this.fte.height - 2f));
		}
		this.lineTop.Draw();
		this.lineBottom.Draw();
		this.citiesTip.Draw();
		this.selector.Draw();
		// The returned index switches the tab, so the next frame draws the other content.
		this.RequestIndex = this.listBar.Draw();
		this.btnSubmit.Draw();
		this.btnCancel.Draw();
	}
	public override void DrawMiddleBg()
	{
		// Stacks repeatTimes tiles of the paper background, each 560 wide, from bgStartY; the last
		// tile is drawn 1 pixel higher, so with a height of 100 and repeatTimes 3 the tiles start
		// at bgStartY, +100 and +199.
		for (int i = 0; i < this.repeatTimes - 1; i++)
		{
			this.bgMiddleBodyPic.Draw(new Rect(0f, (float)this.bgStartY + (float)i * this.bgMiddleBodyPic.rect.height, 560f, this.bgMiddleBodyPic.rect.height), true);
		}
		this.bgMiddleBodyPic.Draw(new Rect(0f, (float)this.bgStartY + ((float)this.repeatTimes - 1f) * this.bgMiddleBodyPic.rect.height - 1f, 560f, this.bgMiddleBodyPic.rect.height), false);
	}
}
