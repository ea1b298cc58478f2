namespace Models.Common
{
    /// <summary>One WhatsApp notification that was sent or failed, as logged.</summary>
    public class WhatsAppNotificationLogDto
    {
        public long TransactionCode { get; set; }
        public int RequestTypeId { get; set; }
        public string Mobile { get; set; }
        public bool Status { get; set; }
        public string ResponseMessage { get; set; }
        public int AppModuleCode { get; set; }
        public int CreatedBy { get; set; }
    }
}
