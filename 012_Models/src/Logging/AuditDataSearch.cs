using System;

namespace Models.Logging
{
    /// <summary>
    /// The audit log screen's search: screen, kind of change, table, user and date range, each optional.
    /// </summary>
    public class AuditDataSearch
    {
        public int? MenuCode { get; set; }

        public int? AuditType { get; set; }

        public string TableName { get; set; }

        public int? UserCode { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }
}
