using System;
using System.Collections;

/// <summary>
/// The alliance's building assistance: the list of the members' buildings that ask the others for
/// assistance, as the chat's push last brought it.
/// </summary>
[Serializable]
public class AllianceBuilding
{
	private static AllianceBuilding singleton;

	public Hashtable builAssistList = new Hashtable();

	public static AllianceBuilding instance()
	{
		if (singleton == null)
			singleton = new AllianceBuilding();
		return singleton;
	}

	/// <summary>The pushed list replaces the one held; none empties it.</summary>
	public virtual void refreshBuilAssistListHandler(Hashtable list)
	{
		builAssistList = list != null ? list : new Hashtable();
	}
}
