namespace Models.Common
{
    /// <summary>One notification mail that was sent or failed, as logged.</summary>
    public class EmailNotificationLogDto
    {
        public long TransactionCode { get; set; }
        public int RequestTypeId { get; set; }
        public string ToUsers { get; set; }
        public string CCUsers { get; set; }
        public bool Status { get; set; }
        public string ErrorMessage { get; set; }
        public int AppModuleCode { get; set; }
        public int CreatedBy { get; set; }
    }
}
