using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// The text of a mobile (push) notification of one kind, for one request type (table MobileNotificationTemplate).
    /// Body and Arabic_Body are Razor templates filled from the request's fields before the notification is sent.
    /// </summary>
    public partial class MobileNotificationTemplateModel
    {
        public int? MobileNotificationTemplateCode { get; set; }

        [Required]
        public int? MobileNotificationTypeCode { get; set; }

        public string MobileNotificationTypeName { get; set; }

        public int? RequestTypeCode { get; set; }

        public string RequestTypeName { get; set; }

        [Required]
        public string Body { get; set; }

        [Required]
        public string Arabic_Body { get; set; }
    }
}
