using System;

namespace Models.Base
{
    /// <summary>
    /// The search of the system monitoring and register history screens: the menu, the user, the kind of
    /// action and the days searched.
    /// </summary>
    public class AuditActionModel
    {
        public int? MenuCode { get; set; }

        public int? UserCode { get; set; }

        public int? AuditType { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }
}
