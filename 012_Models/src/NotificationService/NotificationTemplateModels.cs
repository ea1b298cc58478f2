using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.NotificationService
{
    /// <summary>A notification kind's settings (table NotificationTemplateType): sender account, timing, receivers.</summary>
    public partial class NotificationTemplateTypeModel
    {
        public string SenderHostName { get; set; }
        public int SenderPort { get; set; }
        public string SenderName { get; set; }
        public string SenderFrom { get; set; }
        public string SenderUserName { get; set; }
        [DataType(DataType.Password)]
        public string SenderPassword { get; set; }
        public bool HaveUserAccount { get; set; }
        public bool EnableSsl { get; set; }
        /// <summary>Days before or after the event (or minutes of grace).</summary>
        public int Duration { get; set; }
        /// <summary>When the notification goes (NotificationLookup detail of lookup 2).</summary>
        public int NotificationTiming { get; set; }
        public bool EnableAttachment { get; set; }
        public bool IsSendToOldManager { get; set; }
        public bool IsSendViaSMS { get; set; }
        public bool IsApply { get; set; }
        /// <summary>Only for the screen's test mail: the address it goes to.</summary>
        [EmailAddress]
        public string TestSendEmailTo { get; set; }
        public List<NotificationRecieverDetailModel> NotificationRecieverDetails { get; set; } = new List<NotificationRecieverDetailModel>();
    }

    /// <summary>Who receives a notification kind (table NotificationRecieverDetail): a user type relative to the employee, or fixed addresses.</summary>
    public partial class NotificationRecieverDetailModel
    {
        public int? NotificationRecieverDetailCode { get; set; }
        public int NotificationTemplateTypeCode { get; set; }
        public int UserTypeCode { get; set; }
        /// <summary>1 To, 2 CC, 3 BCC.</summary>
        public int RecieverType { get; set; }
        public string SpecifiedEmails { get; set; }
    }

    /// <summary>A mail template of a notification kind (table NotificationTemplate); its body names the kind's fields as @Model.Field.</summary>
    public partial class NotificationTemplateModel
    {
        public int? NotificationTemplateCode { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string Arabic_Name { get; set; }
        [Required]
        public int? NotificationTemplateTypeCode { get; set; }
        public string NotificationTemplateTypeName { get; set; }
        [Required]
        public string Subject { get; set; }
        [DataType(DataType.MultilineText), System.Web.Mvc.AllowHtml]
        public string Body { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>A value of the notification lookups (table EmailLookup: lookup 1 duration types, 2 timing types).</summary>
    public partial class NotificationLookupModel
    {
        public int LookupDetailCode { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A receiver user type (table EmailUserType: employee, direct manager, ...).</summary>
    public partial class NotificationUserTypeModel
    {
        public int UserTypeCode { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The timings a notification may take (EmailLookup details of lookup 2).</summary>
    public enum NotificationTimingTypesBase
    {
        Instantly = 1,
        Daily = 2,
        OnceAMonth = 3,
        BeforeEvent = 4,
        AfterEvent = 5
    }

    /// <summary>The duration kinds of a notification (EmailLookup details of lookup 1).</summary>
    public enum DurationTypesBase
    {
        Minutes = 1,
        Hours = 2,
        Days = 3,
        ElapsedDay = 4
    }

    /// <summary>A named group of employees that notification mails go to (tables NotifEmployeesGroup, NotifEmployeesGroupDetails).</summary>
    public partial class NotifEmployeesGroupModel
    {
        public int? NotifEmployeesGroupId { get; set; }
        [Required]
        public string GroupName { get; set; }
        [Required]
        public string GroupArabic_Name { get; set; }
        [EmailAddress]
        public string EMail { get; set; }
        /// <summary>0 permanent, 1 casual, 2 all (Enums.NotifEmployeeTypes).</summary>
        public byte EmployeeType { get; set; }
        public List<string> ListSectionCode { get; set; }
        public List<NotifEmployeesGroupDetailsModel> NotifEmployeesGroupDetails { get; set; } = new List<NotifEmployeesGroupDetailsModel>();
    }

    public partial class NotifEmployeesGroupDetailsModel
    {
        public int? NotifEmployeesGroupDetailsId { get; set; }
        public int NotifEmployeesGroupId { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EMail { get; set; }
        public bool IsSelected { get; set; }
    }
}
