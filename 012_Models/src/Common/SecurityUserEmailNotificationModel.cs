namespace Models.Common
{
    /// <summary>An e-mail template type the user receives (table SecurityUserEmailNotification); IsSelected marks it on the settings form.</summary>
    public class SecurityUserEmailNotificationModel
    {
        public int SecurityUserCode { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public bool IsSelected { get; set; }
    }
}
