/*
 * Holds one moon rune event's timing, path and reward data on top of the inventory fields.
 * SyncBaseAttr copies the base fields and resets both flags. CalculateTime then derives the
 * remaining time and the two flags from the current unix time. Setting PathString stores the path
 * and parses it into points.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class MoonRuneItem:InventoryInfo
{
	
	 public	int eventId;
	 public	int itemType;
	public	long staTime;
	 public	long endTime;
	 public	string staDate;
	 public	string endDate;
	 public	string image;
	 public	string path;
	 public	string colorName;
	 public	int[] points;
	 public	UnityScript.Lang.Array reward;
	 public	UnityScript.Lang.Array rewardCount;
    public long timeRemaining;
    public bool active;
    public bool underTaking;
	
   public virtual object PathString
   {
	 set
	 {
	  // Setting the path always reparses it, so points stays in step with path.
	  path = (string)value;
	  ParsePath();
	 }
   }
   
   /// <summary>
   /// Returns the text between the first '-' and the last ':', e.g. "a-bc:d" gives "bc", or empty
   /// if either mark is missing or out of order.
   /// </summary>
   public virtual string ParseDate(string _date)
	{
		int posst = _date.IndexOf("-");
		int posend = _date.LastIndexOf(":");
		if (posst != -1 && posst < _date.Length - 1 && posend > posst)
			return _date.Substring(posst + 1, posend - posst - 1);
		return string.Empty;
	}
   
   public virtual void SyncBaseAttr(InventoryInfo _data)
	{
		if (_data == null)
			return;
		id = _data.id;
		category = _data.category;
		quant = _data.quant;
		useInList = _data.useInList;
        // The flags stay false until CalculateTime runs.
        active = false;// if dont have item, I consider the event is finished.
        underTaking = false;
	}

    

    /// <summary>
    /// Takes the character just before each comma plus the one after the last comma (or the first
    /// character if there is none). Each entry must therefore be one digit: "1,2,3" gives [1,2,3],
    /// but "12,3" gives [2,3].
    /// </summary>
    public virtual void ParsePath()
    {
		UnityScript.Lang.Array length = new UnityScript.Lang.Array();
		char[] paths = path.ToCharArray();
		for(int i=0;i<paths.Length; ++i)
		{
			if (paths[i].ToString().Equals(","))
				length.Add(i);
		}
		int count = length.length;
		points = new int[count+1];
		for(int i=0;i<count; ++i)
			points[i] = Global.INT32(paths[Global.INT32(length[i]) - 1].ToString());
		points[count] = Global.INT32(paths[count > 0 ? Global.INT32(length[count - 1]) + 1 : 0].ToString());
    }

    public virtual void CalculateTime()
    {
        long now = GameMain.unixtime();
        timeRemaining = endTime - now;
        if (timeRemaining < 0)
            timeRemaining = 0;
        // With staTime 100, endTime 200, now 150 and quant 0: timeRemaining is 50, underTaking is
        // true and active is false.
        active = ((now - staTime) >= 0 && quant > 0) ? true : false;
        underTaking = ((now - staTime) >= 0) ? true : false;
    }
}
