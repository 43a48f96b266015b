/*
 * Gear table access: a shared instance is installed through SetGDSInstance and is null until then,
 * while the static lookups read columns of the "gear" table directly.
 */
using System.Xml.Serialization;
using fortress;

public class GearGDSCS : GDS
{
	private static GearGDSCS _instance;

	public static void SetGDSInstance(GearGDSCS ins)
	{
		_instance = ins;
	}

	public static GearGDSCS Instance{
		get { return _instance; }
	}
	
	#region "Ctor"
	protected int fileType = 1;

	#endregion



	#region "Static methods"

	public static string GetItemValue(string idValue, int columnNum)
	{
		return GearCSV.GetItemValue(idValue, columnNum, "gear");
	}

	/// <summary>
	/// An id counts as gear when column 0 of its gear row is non-empty.
	/// </summary>
	public static bool IsGear(int itemId)
	{
		string ret = GearGDSCS.GetItemValue( itemId.ToString(), 0);
		return (ret != string.Empty);
	}

	#endregion


	#region "Public methods"

	/// <summary>
	/// fileType starts at 1, so pictures come from the inherited "pic" field; 2 uses gear column 0,
	/// and any other value yields empty.
	/// </summary>
	public string GetPic(int id)
	{
		if( fileType == 1)
			return GetString( id.ToString(), "pic" );
		if( fileType == 2)
			return GetItemValue( id.ToString(), 0);

		return string.Empty;
	}

	/// <summary>
	/// Reads the table's cache file as SetGearData stored it; nothing in this client encrypts it.
	/// </summary>
	public string ReadFromEncryptedFile(string path)
	{
		return System.IO.File.ReadAllText(path);
	}

	#endregion

}
