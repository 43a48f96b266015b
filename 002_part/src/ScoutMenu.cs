using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The scout of a place of the map, opened by the tile's pop-up with the place's x and y: how long a
/// scout from the current city takes (Scout.getScoutTime), and its two buttons, a scout that travels
/// that long and one done at once for the gems that Scout.scout asks (the seed's scout speed-up rate
/// off the speed-up's price). The menu closes once the server has taken the scout.
/// </summary>
[Serializable]
public class ScoutMenu : PopMenu
{
	public SimpleLabel l_target;
	public SimpleLabel l_time;
	public Button btnScout;
	public Button btnInstant;

	protected string x;
	protected string y;

	public override void Init()
	{
		base.Init();
		title.txt = fortress.Data.getArString("Common.Scout");
		btnScout.txt = fortress.Data.getArString("Common.Scout");
		btnScout.OnClick = new Action<object>(delegate(object param) { SendScout(false); });
		btnInstant.OnClick = new Action<object>(delegate(object param) { SendScout(true); });
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		Hashtable place = param as Hashtable;
		x = place["x"] + string.Empty;
		y = place["y"] + string.Empty;
		long time = Scout.instance().getScoutTime(fortress.Global.INT32(x), fortress.Global.INT32(y));
		float rate = fortress.Global.FLOAT(fortress.Global.getValue(GameMain.instance().getSeed()["shop_params"]["buy_speedup_rate_scout"]));
		l_target.txt = fortress.Data.getArString("Common.Target") + ": (" + x + "," + y + ")";
		l_time.txt = fortress.Data.getArString("Common.Time") + ": " + fortress.Global.timeFormatStr(time);
		btnInstant.txt = fortress.Data.getArString("Common.Speedup") + " " + Scout.instance().getScoutInstantlyGemsDiscount(time, rate) + " " + fortress.Data.getArString("Common.Gems");
	}

	protected virtual void SendScout(bool instant)
	{
		Scout.instance().scout(x, y, instant, new Function(new Action<bool>(delegate(bool done) { MenuMgr.instance.PopMenu(string.Empty); })));
	}

	public override void DrawItem()
	{
		l_target.Draw();
		l_time.Draw();
		btnScout.Draw();
		btnInstant.Draw();
	}
}
