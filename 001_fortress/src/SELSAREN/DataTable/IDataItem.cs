using System;

namespace SELSAREN.DataTable
{
    /// <summary>
    /// A row of a text data table: it fills itself from the row's columns.
    /// </summary>
    public interface IDataItem
    {
        void LoadFromText(String[] columns);
    }
}
