using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

/// <summary>
/// Reads a CSV table one record at a time, from a file or from text. Fields are separated by
/// commas; a field in double quotes may hold commas, line breaks and doubled quotes (""), which
/// read as one quote. A record ends at a line break outside quotes (\n, \r\n or \r); blank lines
/// are skipped.
/// </summary>
public class CSVReader : IDisposable
{
    private TextReader reader;
    private string[] fields;

    public CSVReader(string filePath)
    {
        reader = new StreamReader(filePath, Encoding.UTF8);
    }

    public CSVReader(Encoding encoding, string csvContent)
    {
        reader = new StreamReader(new MemoryStream(encoding.GetBytes(csvContent)), encoding);
    }

    /// <summary>
    /// Tells the whole-table readers (ReadAllianceBoss) that the first record names the columns.
    /// ReadNextRecord itself returns every record, the header row included.
    /// </summary>
    public bool HasHeaderRow { get; set; }

    /// <summary>
    /// The fields of the record read last; null before the first read and after the end.
    /// </summary>
    public string[] Fields
    {
        get { return fields; }
    }

    /// <summary>
    /// Reads the next record into Fields; false at the end of the table.
    /// </summary>
    public bool ReadNextRecord()
    {
        List<string> record = new List<string>();
        StringBuilder field = new StringBuilder();
        bool inQuotes = false;
        bool started = false;
        int c;
        while ((c = reader.Read()) != -1)
        {
            char ch = (char)c;
            if (inQuotes)
            {
                if (ch == '"')
                {
                    if (reader.Peek() == '"')
                    {
                        reader.Read();
                        field.Append('"');
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    field.Append(ch);
                }
            }
            else if (ch == '"')
            {
                inQuotes = true;
                started = true;
            }
            else if (ch == ',')
            {
                record.Add(field.ToString());
                field.Length = 0;
                started = true;
            }
            else if (ch == '\r' || ch == '\n')
            {
                if (ch == '\r' && reader.Peek() == '\n')
                {
                    reader.Read();
                }
                if (started)
                {
                    break;
                }
            }
            else
            {
                field.Append(ch);
                started = true;
            }
        }
        if (!started)
        {
            fields = null;
            return false;
        }
        record.Add(field.ToString());
        fields = record.ToArray();
        return true;
    }

    /// <summary>
    /// Reads the rest of the table as alliance bosses, keyed by the first field (the boss id as
    /// text). With HasHeaderRow, the first record names the columns and each column fills the
    /// boss field of the same name; columns without such a field are left out, and an empty cell
    /// leaves its field at the default.
    /// </summary>
    public Hashtable ReadAllianceBoss()
    {
        Hashtable bosses = new Hashtable();
        string[] headers = new string[0];
        if (HasHeaderRow && ReadNextRecord())
        {
            headers = fields;
        }
        // The boss class is looked up by name, as the script classes are.
        Type bossType = fortress.Global.GetType("Assembly-UnityScript.BossInfo");
        while (ReadNextRecord())
        {
            object boss = Activator.CreateInstance(bossType);
            for (int i = 0; i < headers.Length && i < fields.Length; i++)
            {
                FieldInfo info = bossType.GetField(headers[i]);
                if (info != null && fields[i] != string.Empty)
                {
                    info.SetValue(boss, Convert.ChangeType(fields[i], info.FieldType, CultureInfo.InvariantCulture));
                }
            }
            bosses[fields[0]] = boss;
        }
        return bosses;
    }

    public void Dispose()
    {
        if (reader != null)
        {
            reader.Dispose();
            reader = null;
        }
    }
}
