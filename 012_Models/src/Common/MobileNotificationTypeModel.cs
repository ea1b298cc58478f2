namespace Models.Common
{
    /// <summary>A kind of mobile notification (table MobileNotificationType); DisplayName is the name in the reader's language.</summary>
    public class MobileNotificationTypeModel
    {
        public int MobileNotificationTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
