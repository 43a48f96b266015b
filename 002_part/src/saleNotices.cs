using System;
using fortress;

/// <summary>
/// The sale notices of the main chrome's sale icon, from the seed's "chatSalesChrome" (a list of
/// { saleId, title, sort, worldId, destination, detail, image, seconds, endTime }), in the order of
/// their "sort". A notice with no end time but seconds left ends that many seconds after it is
/// read.
/// </summary>
[Serializable]
public class saleNotices
{
	[NonSerialized]
	private static saleNotices singleton;

	private UnityScript.Lang.Array notices = new UnityScript.Lang.Array();

	public static saleNotices instance()
	{
		if (singleton == null)
			singleton = new saleNotices();
		return singleton;
	}

	/// <summary>
	/// Reads the seed's notices again; a seed without them has none.
	/// </summary>
	public virtual void InitsaleNotices()
	{
		notices = new UnityScript.Lang.Array();
		HashObject seed = GameMain.instance().getSeed();
		HashObject list = seed == null ? null : seed["chatSalesChrome"];
		if (list == null)
			return;
		long now = GameMainCS.unixtime();
		object[] entries = Global.GetObjectValues(list);
		for (int i = 0; i < entries.Length; i++)
		{
			HashObject entry = entries[i] as HashObject;
			if (entry == null)
				continue;
			saleNotice notice = new saleNotice();
			notice.SaleId = Global.INT32(entry["saleId"]);
			notice.Title = Global.GetString(entry["title"]);
			notice.Sort = Global.INT32(entry["sort"]);
			notice.WorldId = Global.GetString(entry["worldId"]);
			notice.Destination = Global.GetString(entry["destination"]);
			notice.Detail = Global.GetString(entry["detail"]);
			notice.Image = Global.GetString(entry["image"]);
			notice.Seconds = Global.INT32(entry["seconds"]);
			notice.EndTime = Global.INT32(entry["endTime"]);
			if (notice.EndTime == 0 && notice.Seconds > 0)
				notice.EndTime = (int)(now + notice.Seconds);
			notices.Push(notice);
		}
		notices.Sort(new UnityScript.Lang.Array.Comparison(CompareBySort));
	}

	private static int CompareBySort(object a, object b)
	{
		return (a as saleNotice).Sort - (b as saleNotice).Sort;
	}

	/// <summary>
	/// The notices read last, first shown first.
	/// </summary>
	public virtual UnityScript.Lang.Array GetNoticesList()
	{
		return notices;
	}
}
