using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NotificationServiceDAL
{
    [Table("EmailUsers")]
    public class EmailUser
    {
        [Key]
        public int UserCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Lang { get; set; }
        public string Skin { get; set; }
        public bool EnableSetting { get; set; }
        public bool EnablePaySlip { get; set; }

        public virtual ICollection<EmailPaySlip> EmailPaySlips { get; set; } = new HashSet<EmailPaySlip>();
        public virtual ICollection<EmailPaySlip> EmailPaySlips1 { get; set; } = new HashSet<EmailPaySlip>();
        public virtual ICollection<EmailVactionDue> EmailVactionDue { get; set; } = new HashSet<EmailVactionDue>();
        public virtual ICollection<EmailVactionDue> EmailVactionDue1 { get; set; } = new HashSet<EmailVactionDue>();
    }

    [Table("EmailSystemMenus")]
    public class EmailSystemMenu
    {
        [Key]
        public int EmailSystemMenuCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string ControllerName { get; set; }
    }

    [Table("EmailTemplateTypes")]
    public class EmailTemplateType
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int EmailTemplateTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string SenderHostName { get; set; }
        public int SenderPort { get; set; }
        public string SenderName { get; set; }
        public string SenderFrom { get; set; }
        public string SenderUserName { get; set; }
        public string SenderPassword { get; set; }
        public bool HaveUserAccount { get; set; }
        public bool EnableSsl { get; set; }
        public int Duration { get; set; }
        public int NotificationTiming { get; set; }
        public bool EnableAttachment { get; set; }
        public bool IsSendToOldManager { get; set; }
        public bool IsSendViaSMS { get; set; }

        public virtual ICollection<EmailRecieverDetail> EmailRecieverDetails { get; set; } = new HashSet<EmailRecieverDetail>();
        public virtual ICollection<EmailTemplate> EmailTemplates { get; set; } = new HashSet<EmailTemplate>();
    }

    [Table("EmailTemplates")]
    public class EmailTemplate
    {
        [Key]
        public int EmailTemplateCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsDefault { get; set; }

        [ForeignKey("EmailTemplateTypeCode")]
        public virtual EmailTemplateType EmailTemplateType { get; set; }
        public virtual ICollection<EmailTemplateLevel> EmailTemplateLevels { get; set; } = new HashSet<EmailTemplateLevel>();
    }

    [Table("EmailTemplateLevels")]
    public class EmailTemplateLevel
    {
        [Key]
        public int EmailTemplateLevelCode { get; set; }
        public int EmailTemplateCode { get; set; }
        public byte LevelCode { get; set; }

        [ForeignKey("EmailTemplateCode")]
        public virtual EmailTemplate EmailTemplate { get; set; }
    }

    /// <summary>The employees' job levels, to which templates are assigned.</summary>
    [Table("Levels")]
    public class Level
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public byte LevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    [Table("EmailRecieverDetails")]
    public class EmailRecieverDetail
    {
        [Key]
        public int EmailRecieverDetailCode { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public int UserTypeCode { get; set; }
        public int RecieverType { get; set; }
        public string SpecifiedEmails { get; set; }

        [ForeignKey("EmailTemplateTypeCode")]
        public virtual EmailTemplateType EmailTemplateType { get; set; }
        [ForeignKey("UserTypeCode")]
        public virtual EmailUserType EmailUserType { get; set; }
    }

    [Table("EmailUserTypes")]
    public class EmailUserType
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int UserTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    [Table("EmailLookups")]
    public class EmailLookup
    {
        [Key, Column(Order = 0), DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int LookupCode { get; set; }
        [Key, Column(Order = 1), DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int LookupDetailCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    [Table("EmailMonths")]
    public class EmailMonth
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public byte EmailMonthCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    [Table("EmailPaySlips")]
    public class EmailPaySlip
    {
        [Key]
        public int EmailPaySlipCode { get; set; }
        public int PYear { get; set; }
        public byte Period { get; set; }
        public int CalculateNumber { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string SectionCode { get; set; }
        public byte? Status { get; set; }

        public virtual EmailUser CreatedByUser { get; set; }
        public virtual EmailUser ModifiedByUser { get; set; }
        [ForeignKey("Period")]
        public virtual EmailMonth EmailMonth { get; set; }
        public virtual ICollection<EmailPaySlipDetail> EmailPaySlipDetails { get; set; } = new HashSet<EmailPaySlipDetail>();
    }

    [Table("EmailPaySlipDetail")]
    public class EmailPaySlipDetail
    {
        [Key]
        public int EmailPaySlipDetailCode { get; set; }
        public int EmailPaySlipCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EMail { get; set; }
        public bool IsSent { get; set; }
        public DateTime? SentDate { get; set; }
        public string Reason { get; set; }
        public string MessageBody { get; set; }

        [ForeignKey("EmployeeCode")]
        public virtual Employee Employee { get; set; }
    }

    [Table("EmailVactionDue")]
    public class EmailVactionDue
    {
        [Key]
        public int EmailVactionDueCode { get; set; }
        public int PYear { get; set; }
        public byte Period { get; set; }
        public byte ConPeriod { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string SectionCode { get; set; }
        public byte? Status { get; set; }

        public virtual EmailUser CreatedByUser { get; set; }
        public virtual EmailUser ModifiedByUser { get; set; }
        [ForeignKey("Period")]
        public virtual EmailMonth EmailMonth { get; set; }
        [ForeignKey("ConPeriod")]
        public virtual EmailMonth EmailMonth1 { get; set; }
    }

    [Table("EmailVactionDueDetail")]
    public class EmailVactionDueDetail
    {
        [Key]
        public int EmailVactionDueDetailCode { get; set; }
        public int EmailVactionDueCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EMail { get; set; }
        public bool IsSent { get; set; }
        public DateTime? SentDate { get; set; }
        public string Reason { get; set; }

        [ForeignKey("EmployeeCode")]
        public virtual Employee Employees { get; set; }
    }

    [Table("EmailEmployeesGroup")]
    public class EmailEmployeesGroup
    {
        [Key]
        public int EmailEmployeesGroupId { get; set; }
        public string GroupName { get; set; }
        public string GroupArabic_Name { get; set; }
        public string EMail { get; set; }

        public virtual ICollection<EmailEmployeesGroupDetails> EmailEmployeesGroupDetails { get; set; } = new HashSet<EmailEmployeesGroupDetails>();
    }

    [Table("EmailEmployeesGroupDetails")]
    public class EmailEmployeesGroupDetails
    {
        [Key]
        public int EmailEmployeesGroupDetailsId { get; set; }
        public int EmailEmployeeGroupId { get; set; }
        public int EmployeeCode { get; set; }
    }

    /// <summary>The HR employees table, read for receivers and mail lists.</summary>
    [Table("Employees")]
    public class Employee
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int EmployeeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string EMail { get; set; }
        public string Mobile { get; set; }
        public string SectionCode { get; set; }
        public byte? Active { get; set; }
        public byte? EmployeeType { get; set; }
        public int? CurrencyCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? ResignationDate { get; set; }

        public virtual ICollection<EmailPaySlipDetail> EmailPaySlipDetails { get; set; } = new HashSet<EmailPaySlipDetail>();
        public virtual ICollection<EmailVactionDueDetail> EmailVactionDueDetail { get; set; } = new HashSet<EmailVactionDueDetail>();
    }

    [Table("EmployeesExtend")]
    public class EmployeesExtend
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int EmployeeExtendCode { get; set; }
        public bool? HeHasNoRightToReceiveTheSalaryReceipt { get; set; }
    }

    [Table("EmployeesFlags")]
    public class EmployeesFlag
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int EmployeeCode { get; set; }
        public bool? HeHasNoRightToReceiveVacationsBalancesReport { get; set; }
    }
}
