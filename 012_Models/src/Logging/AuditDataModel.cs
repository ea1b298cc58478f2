using System;
using Models.Base;

namespace Models.Logging
{
    /// <summary>
    /// One entry of the audit log (the logging database): who did what on which screen, with the record
    /// before and after (kept as JSON).
    /// </summary>
    public class AuditDataModel
    {
        public Guid AuditCode { get; set; }

        public AuditTypes AuditType { get; set; }

        public string Remarks { get; set; }

        public string RemarksAr { get; set; }

        public object OldEntity { get; set; }

        public object NewEntity { get; set; }

        public string OldValues { get; set; }

        public string NewValues { get; set; }

        public string TableName { get; set; }

        public int UserCode { get; set; }

        public int MenuCode { get; set; }

        public DateTime LogDate { get; set; }

        public string UserDescription { get; set; }

        public string UserDescriptionAr { get; set; }

        public string MenuDescription { get; set; }

        public string MenuDescriptionAr { get; set; }

        public string IPAddress { get; set; }

        public string UserNameWin { get; set; }

        public int EntityCode { get; set; }
    }
}
