/*
 * Keeps building decorations in a hashtable and mirrors each addition and removal onto the map's
 * building controller when one exists. Additions are keyed by the decoration's own id, while
 * removal and lookup build a key from city and slot, so city 3 and slot 7 give "c3_s7".
 * Decorations with a negative slot are stored and removed but never shown or hidden.
 */
using System;

[Serializable]
public class BuildingDecMgr
{
	private System.Collections.Hashtable decHash;
	[NonSerialized]
	public static BuildingDecMgr instance;

	public BuildingDecMgr()
	{
		this.decHash = new System.Collections.Hashtable();
	}
	
	public static BuildingDecMgr getInstance()
	{
		if (instance == null)
			instance = new BuildingDecMgr();
		return instance;
	}
	
	public virtual void addDecration(BuildingDecorationInfo infor)
	{
		// Duplicate ids are ignored, so the first info stored for an id stays and is shown only
		// once.
		if (!decHash.Contains(infor.DecrationId))
		{
			decHash.Add(infor.DecrationId, infor);
			fortress.Map.IBuildingController gameobj = GameMain.instance().GetBuildingController();
			if (gameobj != null)
			{
				if(infor.slotId >= 0)
					gameobj.ShowDecration(infor, null);
			}
		}

	}
	
	public virtual void delDecration(int cityId, int slotId)
	{
		string sInfo = string.Format("c{0}_s{1}", cityId, slotId);
		if (decHash.Contains(sInfo))
		{
			BuildingDecorationInfo infor = decHash[sInfo] as BuildingDecorationInfo;
			fortress.Map.IBuildingController gameobj = GameMain.instance().GetBuildingController();
			if (gameobj != null)
			{
				if(infor.slotId >= 0)
					gameobj.HideDecration(infor, null);
			}
			decHash.Remove(sInfo);
		}
	}

	public virtual BuildingDecorationInfo needDecration(int cityId, int slotId)
	{
		string sInfo = string.Format("c{0}_s{1}", cityId, slotId);
		if (decHash.Contains(sInfo))
		{
			BuildingDecorationInfo info = decHash[sInfo] as BuildingDecorationInfo;
			return info;
		}

		return null;

	}
}
