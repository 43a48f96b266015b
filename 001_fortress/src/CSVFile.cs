using System.Collections.Generic;
using System.Text;

/// <summary>
/// A whole CSV table in memory: the header names and the records, read cell by cell by row and
/// column index or by row and header name.
/// </summary>
public class CSVFile
{
    private List<string> headers = new List<string>();
    private List<string[]> records = new List<string[]>();

    /// <summary>
    /// Reads the table from text, replacing what was held. With hasHeaderRow, the first record
    /// names the columns and is not counted as a record.
    /// </summary>
    public void Populate(bool hasHeaderRow, string csvContent)
    {
        headers = new List<string>();
        records = new List<string[]>();
        using (CSVReader reader = new CSVReader(Encoding.UTF8, csvContent))
        {
            if (hasHeaderRow && reader.ReadNextRecord())
            {
                headers.AddRange(reader.Fields);
            }
            while (reader.ReadNextRecord())
            {
                records.Add(reader.Fields);
            }
        }
    }

    public List<string> Headers
    {
        get { return headers; }
    }

    public int HeaderCount
    {
        get { return headers.Count; }
    }

    public int RecordCount
    {
        get { return records.Count; }
    }

    /// <summary>
    /// The cell at a row and column; an empty string when the record is shorter.
    /// </summary>
    public string this[int row, int column]
    {
        get
        {
            string[] record = records[row];
            return column < record.Length ? record[column] : string.Empty;
        }
    }

    /// <summary>
    /// The cell at a row under the named header; an unknown name throws.
    /// </summary>
    public string this[int row, string header]
    {
        get { return this[row, headers.IndexOf(header)]; }
    }
}
