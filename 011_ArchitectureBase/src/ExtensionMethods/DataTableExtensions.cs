using System.Collections.Generic;
using System.Data;

namespace SSTArchitectureBase.ExtensionMethods
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// The rows of a chart's table as a Google Charts data table: the column titles first, then one array a row.
        /// </summary>
        public static object[][] ConvertToGoogleDataTable(this DataTable table, params string[] columnTitles)
        {
            var rows = new List<object[]> { columnTitles };
            foreach (DataRow row in table.Rows)
                rows.Add(row.ItemArray);
            return rows.ToArray();
        }
    }
}
