/*
 * Sends glory icon settings to the server and applies the glory badge data that comes back to the
 * update seed and to the player info menu when it is open.
 */
using System.Collections;

using fortress;

[System.Serializable]
public class GloryNetJSImpl : fortress.Glory.IGloryNet {

	public virtual void SaveGloryIconData(string lastData, string individualData, string allianceData, System.Action<HashObject> callback)
	{
		// The first element selects the save action, and the three data strings follow it in this
		// order.
		UnityScript.Lang.Array fields = new UnityScript.Lang.Array();
		fields.Add("save");
		fields.Add(lastData);
		fields.Add(individualData);
		fields.Add(allianceData);

		UnityNet.GetGlorySetting(fields,
			new HashObjectCallable(delegate (HashObject hashObject) {
				callback(hashObject);
			}),null
		);
	}
	
	public virtual void UpdateGloryIconData(Hashtable data)
	{
		UpdateSeed.instance().UpdateGloryBadge(new HashObject(data));
		PlayerInfo info = MenuMgr.getInstance().getMenu("PlayerInfo") as PlayerInfo;
		if(info)
			info.ProcessGloryBadge();
	}
}
