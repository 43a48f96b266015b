using System;
using Array = UnityScript.Lang.Array;

/// <summary>
/// The sale notices of the main screen, read from the seed's "chatSalesChrome": the ones for this
/// world that have not ended, in their sort order.
/// </summary>
[Serializable]
public class saleNotices
{
	[NonSerialized]
	private static saleNotices singleton;
	protected Array notices = new Array();

	public static saleNotices instance()
	{
		if (singleton == null)
		{
			singleton = new saleNotices();
			GameMain.instance().resgisterRestartFunc(new DelegateCallable(new Action(delegate { singleton = null; })));
		}
		return singleton;
	}

	public virtual void InitsaleNotices()
	{
		notices = ReadNotices(GameMain.instance().getSeed()["chatSalesChrome"], () => new saleNotice());
	}

	public virtual Array GetNoticesList()
	{
		return notices;
	}

	/// <summary>
	/// The entries of the seed's list (saleId, title, sort, worldId, destination, detail, image,
	/// seconds, endTime) as notices made by create: those for all worlds ("0" or none) or naming
	/// this one among their worlds, and not ended (an endTime of 0 never ends), by sort.
	/// </summary>
	public static Array ReadNotices(HashObject list, Func<saleNotice> create)
	{
		System.Collections.Generic.List<saleNotice> read = new System.Collections.Generic.List<saleNotice>();
		object[] entries = fortress.Global.GetObjectValues(list);
		string world = string.Empty + Datas.instance().worldid();
		long now = GameMain.unixtime();
		for (int i = 0; entries != null && i < entries.Length; i++)
		{
			HashObject entry = entries[i] as HashObject;
			if (entry == null)
				continue;
			saleNotice notice = create();
			notice.SaleId = fortress.Global.INT32(entry["saleId"]);
			notice.Title = fortress.Global.GetString(entry["title"]);
			notice.Sort = fortress.Global.INT32(entry["sort"]);
			notice.WorldId = fortress.Global.GetString(entry["worldId"]);
			notice.Destination = fortress.Global.GetString(entry["destination"]);
			notice.Detail = fortress.Global.GetString(entry["detail"]);
			notice.Image = fortress.Global.GetString(entry["image"]);
			notice.Seconds = fortress.Global.INT32(entry["seconds"]);
			notice.EndTime = fortress.Global.INT32(entry["endTime"]);
			bool anyWorld = string.IsNullOrEmpty(notice.WorldId) || notice.WorldId == "0";
			if (!anyWorld && System.Array.IndexOf(notice.WorldId.Split(','), world) < 0)
				continue;
			if (notice.EndTime != 0 && notice.EndTime < now)
				continue;
			read.Add(notice);
		}
		// A stable sort keeps the seed's order among notices of the same sort value.
		saleNotice[] sorted = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(read, n => n.Sort));
		Array result = new Array();
		foreach (saleNotice notice in sorted)
			result.Push(notice);
		return result;
	}
}
