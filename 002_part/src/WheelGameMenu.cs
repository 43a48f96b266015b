using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// The wheel game (its time is the seed's "wheelgame", WheelGameDataProvider): the wheel with its eight
/// prizes and the chest with its five key holes and jackpot, drawn by WheelPanelRenderer as WheelUIBuilder
/// lays them out on the wheel game's atlas ("wi" and the item id for a prize), and the spin button at the
/// wheel's centre, which takes a wheel token or, without one, gems. The server stops the wheel on a slot; the
/// wheel turns to it, its prize shows in WheelGameAwardPopMenu, and a key flies to the next key hole.
/// </summary>
[Serializable]
public class WheelGameMenu : Menu
{
	public Button btnSpin;
	public Label lblCost;

	[NonSerialized] static Vector2 WHEEL_CENTER = new Vector2(320, 390);
	[NonSerialized] static float SPIN_TIME = 3f;
	[NonSerialized] static int KEY_ITEM = 2401;

	private WheelPanelRenderer panel;
	private WheelUIBuilder builder;
	private WheelUVStore uvStore;
	private Texture2D wheelTexture;
	private HashObject wheelInfo;
	private HashObject spinResult;
	private int keys;
	private bool spinning;
	private float spinTime;
	private float spinFrom;
	private float spinTo;

	public override void Init()
	{
		base.Init();
		title.txt = Datas.getArString("WheelGame.Title");
		btnSpin.txt = Datas.getArString("WheelGame.Spin");
		btnSpin.OnClick = new Action(Spin);
		btnClose.OnClick = new Action(delegate() { MenuMgr.instance.PopMenu(""); });

		// The wheel's pictures are the parts of its atlas, each by its name.
		uvStore = new WheelUVStore();
		SELSARENSprite spt = TextureMgr.instance().CreateSprite("Atlas/wheel_game");
		wheelTexture = spt.getImage();
		if (spt.atlas != null)
		{
			foreach (UISpriteData sprite in spt.atlas.spriteList)
			{
				Rect tile = spt.GetTileRect(sprite.name);
				uvStore.AddUv(sprite.name, spt.GetRelativeSourceRect(sprite.name));
				uvStore.AddSize(sprite.name, new Vector2(tile.width, tile.height));
			}
		}
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		spinning = false;
		wheelInfo = null;
		UnityNet.reqWheelGame(new UnityScript.Lang.Array(new object[] { "info" }), new Action<HashObject>(OnInfo), new Action<string, string>(OnError));
	}

	/// <summary>
	/// The server's wheel: its prizes by slot, the jackpot, the key holes open and the price of a spin.
	/// </summary>
	private void OnInfo(HashObject result)
	{
		wheelInfo = result;
		keys = Global.INT32(result["keys"]);
		builder = new WheelUIBuilder(WHEEL_CENTER);
		panel = new WheelPanelRenderer();
		panel.Init(builder);
		builder.Init(panel, wheelTexture, uvStore);
		builder.InitUI();

		WheelGameData data = new WheelGameData();
		data.wheelType = Global.INT32(result["wheelType"]);
		data.heroType = Global.INT32(result["heroType"]);
		for (int slot = 0; slot < WheelConstants.WHEEL_SLOT_COUNT; slot++)
		{
			data.prizes[slot] = Prize(Global.INT32(result["prizes"]["a" + slot]["itemId"]), slot);
		}
		data.keyHoleStatus = KeyHoles();
		data.jackpot = Prize(0, 0);
		data.jackpot.uvName = Global.GetString(result["jackpot"]["chest"]);
		builder.InitWheel(data);
		UpdateCost();
	}

	private WheelGamePrize Prize(int itemId, int slot)
	{
		WheelGamePrize prize = new WheelGamePrize();
		prize.prizeType = itemId == KEY_ITEM ? WheelGamePrize.PrizeType.Key : WheelGamePrize.PrizeType.Item;
		prize.wheelSlot = slot;
		prize.texture = wheelTexture;
		prize.uvName = "wi" + itemId;
		return prize;
	}

	private Dictionary<int, bool> KeyHoles()
	{
		Dictionary<int, bool> holes = new Dictionary<int, bool>();
		for (int i = 0; i < WheelConstants.KEY_HOLE_COUNT; i++)
		{
			holes[i] = i < keys;
		}
		return holes;
	}

	private int TokenId
	{
		get { return Global.INT32(wheelInfo["tokenId"]); }
	}

	/// <summary>
	/// A held wheel token pays the spin, else the price in gems.
	/// </summary>
	private void UpdateCost()
	{
		bool byToken = MyItems.instance().countForItem(TokenId) > 0;
		builder.AddSpinButtonLayer(byToken ? WheelUVStore.UV_TOKEN_SPIN_BUTTON : WheelUVStore.UV_GEM_SPIN_BUTTON);
		lblCost.txt = byToken ? Datas.getArString("WheelGame.CostToken") : Data.getArString("WheelGame.CostGems", Global.INT32(wheelInfo["price"]));
	}

	private void Spin()
	{
		if (wheelInfo == null || spinning)
		{
			return;
		}
		bool byToken = MyItems.instance().countForItem(TokenId) > 0;
		if (!byToken && !Payment.instance().CheckGems(Global.INT32(wheelInfo["price"])))
		{
			return;
		}
		spinning = true;
		spinResult = null;
		panel.GrayoutSpinButton(true);
		panel.StartFlashArrowLight();
		panel.Wheel.TurnOnWheelLight(true);
		UnityNet.reqWheelGame(new UnityScript.Lang.Array(new object[] { "spin" }), new Action<HashObject>(OnSpun), new Action<string, string>(OnError));
	}

	/// <summary>
	/// The cost is taken and the prize given at once; the wheel then turns two rounds and more until the
	/// slot stops under the pointer at the top (a slot's centre lies at 45 degrees a slot, 22.5 on).
	/// </summary>
	private void OnSpun(HashObject result)
	{
		spinResult = result;
		if (MyItems.instance().countForItem(TokenId) > 0)
		{
			MyItems.instance().subtractItem(TokenId, 1);
		}
		else
		{
			Payment.instance().SubtractGems(Global.INT32(wheelInfo["price"]));
		}
		HashObject won = result["jackpot"] != null ? result["jackpot"] : result["prize"];
		if (Global.INT32(won["itemId"]) != KEY_ITEM)
		{
			MyItems.instance().AddItem(Global.INT32(won["itemId"]), Global.INT32(won["count"]));
		}
		float slotAngle = Global.INT32(result["slot"]) * 45f + 22.5f;
		spinFrom = panel.Wheel.Rotation;
		spinTo = spinFrom + (4 * Mathf.PI) + Mathf.Repeat((270f - slotAngle) * Mathf.Deg2Rad - spinFrom, 2 * Mathf.PI);
		spinTime = 0;
	}

	private void OnError(string msg, string code)
	{
		spinning = false;
		if (panel != null)
		{
			panel.GrayoutSpinButton(false);
			panel.StopFlashArrowLight();
		}
		ErrorMgr.instance().PushError(string.Empty, UnityNet.localError(code, msg));
	}

	public override void Update()
	{
		if (!spinning || spinResult == null)
		{
			return;
		}
		spinTime += Time.deltaTime;
		float t = Mathf.Clamp01(spinTime / SPIN_TIME);
		// Slower and slower to the stop.
		panel.Wheel.Rotation = spinFrom + (spinTo - spinFrom) * (1 - (1 - t) * (1 - t));
		if (t >= 1)
		{
			Stopped();
		}
	}

	private void Stopped()
	{
		spinning = false;
		panel.StopFlashArrowLight();
		panel.Wheel.TurnOnWheelLight(false);
		panel.Wheel.HighlightStopSlot(Global.INT32(spinResult["slot"]));
		if (Global.INT32(spinResult["prize"]["itemId"]) == KEY_ITEM)
		{
			panel.FlyKeyToKeyHole(Mathf.Min(keys, WheelConstants.KEY_HOLE_COUNT - 1));
		}
		keys = Global.INT32(spinResult["keys"]);
		builder.UpdateKeyHoleStatus(KeyHoles());
		panel.GrayoutSpinButton(false);
		UpdateCost();
		MenuMgr.instance.PushMenu("WheelGameAwardPopMenu", spinResult["jackpot"] != null ? spinResult["jackpot"] : spinResult["prize"], "trans_pop");
	}

	public override void DrawItem()
	{
		if (panel != null)
		{
			GL.PushMatrix();
			GL.LoadProjectionMatrix(WheelGameScreenAdapter.OrthoMatrix);
			panel.Draw();
			panel.DrawFlyKey();
			GL.PopMatrix();
		}
		title.Draw();
		btnSpin.Draw();
		lblCost.Draw();
		btnClose.Draw();
	}
}
