using System;

namespace Models.Common
{
    /// <summary>
    /// A query run from the SQL interface screen: its text, when and by which user.
    /// </summary>
    public class SqlInterfaceHistoryModel
    {
        public int? SqlInterfaceHistoryCode { get; set; }

        public string Quary { get; set; }

        public DateTime RunDate { get; set; }

        public int RunBy { get; set; }
    }
}
