/*
 * Loads alliance boss rows from CSV text or a file into one static table, which is replaced on
 * each load and then queried by numeric id.
 */
using System;
using System.Text;
using System.Collections;

public class AllianceBossCSV
{
	static private Hashtable bossHash;

	public AllianceBossCSV()
	{
		
	}
	public static void LoadStringToHash(string strCSV,string type)
	{
		CSVReader tableBuildData = new CSVReader(System.Text.Encoding.Default, strCSV);
		tableBuildData.HasHeaderRow = true;
		bossHash = tableBuildData.ReadAllianceBoss();
		tableBuildData.Dispose();
	}
    public static void LoadToHash(String filePath, String type)
    {
		CSVReader tableBuildData = new CSVReader(filePath);
		tableBuildData.HasHeaderRow = true;
		bossHash = tableBuildData.ReadAllianceBoss();
		tableBuildData.Dispose();
    }

    /// <summary>
    /// Requires a prior load; keys are string ids, so 7 looks up "7", and a missing key yields
    /// null.
    /// </summary>
    public static BossInfo GetBossByID( int id )
    {
		string str = id.ToString();
		BossInfo	info = bossHash[str] as BossInfo;
		return info;
    }
}
