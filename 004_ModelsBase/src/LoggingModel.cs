namespace Models.Base
{
    /// <summary>
    /// What a screen hands to the audit log for one change: the record before and after, and the remark in
    /// English and Arabic.
    /// </summary>
    public class LoggingModel
    {
        public object OldEntity { get; set; }

        public object NewEntity { get; set; }

        public string Remarks { get; set; }

        public string RemarksAr { get; set; }

        public AuditTypes AuditType { get; set; }
    }
}
