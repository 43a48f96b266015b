using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The gear tables read from CSV, each kept under a name ("gear", "gearskill", "baseGearSkill").
/// A table's first row is its header; each other row is an item id followed by the item's
/// columns, so column 0 is the first cell after the id.
/// </summary>
public class GearCSV
{
    private static Dictionary<string, Dictionary<string, string[]>> tables = new Dictionary<string, Dictionary<string, string[]>>();
    private static Dictionary<string, List<string>> tableIds = new Dictionary<string, List<string>>();

    public GearCSV()
    {
    }

    /// <summary>
    /// Reads a table from CSV text, replacing the table of that name.
    /// </summary>
    public static void LoadStringToHash(string strCSV, string type)
    {
        CSVReader reader = new CSVReader(Encoding.UTF8, strCSV);
        ReadTable(reader, type);
        reader.Dispose();
    }

    /// <summary>
    /// Reads a table from a CSV file, replacing the table of that name.
    /// </summary>
    public static void LoadToHash(string filePath, string type)
    {
        CSVReader reader = new CSVReader(filePath);
        ReadTable(reader, type);
        reader.Dispose();
    }

    private static void ReadTable(CSVReader reader, string type)
    {
        Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
        List<string> ids = new List<string>();
        reader.HasHeaderRow = true;
        // Skips the header row.
        reader.ReadNextRecord();
        while (reader.ReadNextRecord())
        {
            string id = reader.Fields[0];
            if (!rows.ContainsKey(id))
            {
                ids.Add(id);
            }
            rows[id] = reader.Fields;
        }
        tables[type] = rows;
        tableIds[type] = ids;
    }

    /// <summary>
    /// The cell of an item's column; an empty string when the table, the item or the column is
    /// missing.
    /// </summary>
    public static string GetItemValue(string idValue, int columnNum, string type)
    {
        Dictionary<string, string[]> rows;
        string[] row;
        if (!tables.TryGetValue(type, out rows) || !rows.TryGetValue(idValue, out row) || columnNum + 1 >= row.Length)
        {
            return string.Empty;
        }
        return row[columnNum + 1];
    }

    /// <summary>
    /// The ids of a table's built-in base items, those below Constant.Gear.NullSkillID, in table
    /// order.
    /// </summary>
    public static List<int> GetBaseID(string type)
    {
        List<int> baseIds = new List<int>();
        List<string> ids;
        if (!tableIds.TryGetValue(type, out ids))
        {
            return baseIds;
        }
        foreach (string id in ids)
        {
            int value;
            if (int.TryParse(id, out value) && value < Constant.Gear.NullSkillID)
            {
                baseIds.Add(value);
            }
        }
        return baseIds;
    }
}
