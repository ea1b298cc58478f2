using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NotificationServiceModels
{
    public class EmailTemplateModel
    {
        public int EmailTemplateCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public string EmailTemplateTypeName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>A kind of notification with its sender account, timing and receivers.</summary>
    public class EmailTemplateTypeModel
    {
        public int EmailTemplateTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string SenderHostName { get; set; }
        public int SenderPort { get; set; }
        public string SenderName { get; set; }
        public string SenderFrom { get; set; }
        public string SenderUserName { get; set; }
        [DataType(DataType.Password)]
        public string SenderPassword { get; set; }
        public bool HaveUserAccount { get; set; }
        public bool EnableSsl { get; set; }
        /// <summary>Days before or after the event (or the minutes of grace, or a balance threshold).</summary>
        public int Duration { get; set; }
        /// <summary>4 sends Duration days ahead of the event, 5 Duration days after it, other values on the day.</summary>
        public int NotificationTiming { get; set; }
        public bool EnableAttachment { get; set; }
        public bool IsSendToOldManager { get; set; }
        public bool IsSendViaSMS { get; set; }
        public List<EmailRecieverDetailModel> EmailRecieverDetails { get; set; } = new List<EmailRecieverDetailModel>();
        public List<EmailTemplateModel> EmailTemplate { get; set; } = new List<EmailTemplateModel>();
        public bool IsApply { get; set; }
    }

    public class EmailRecieverDetailModel
    {
        public int EmailRecieverDetailCode { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        /// <summary>Who receives, relative to the employee (see UserTypes).</summary>
        public int UserTypeCode { get; set; }
        /// <summary>1 To, 2 CC, 3 BCC (see RecieverTypes).</summary>
        public int RecieverType { get; set; }
        /// <summary>Fixed addresses, comma-separated.</summary>
        public string SpecifiedEmails { get; set; }
    }

    public class EmailTemplateLevelModel
    {
        public int EmailTemplateLevelCode { get; set; }
        public int EmailTemplateCode { get; set; }
        public byte LevelCode { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public string EmailTemplateTypeName { get; set; }
    }

    public class LevelModel
    {
        public byte LevelCode { get; set; }
        public string Name { get; set; }
    }

    public class EmailLookupModel
    {
        public int LookupDetailCode { get; set; }
        public string Name { get; set; }
    }

    public class EmailUserTypeModel
    {
        public int UserTypeCode { get; set; }
        public string Name { get; set; }
    }

    public class LookupModel
    {
        public int LookupCode { get; set; }
        public string LookupName { get; set; }
    }

    public class EmailMonthModel
    {
        public byte EmailMonthCode { get; set; }
        public string Name { get; set; }
    }
}
