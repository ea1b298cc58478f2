using System;
using System.Collections.Generic;

namespace NotificationServiceModels
{
    /// <summary>A pay slip mailing: the payroll period, who it goes to and how.</summary>
    public class EmailPaySlipModel
    {
        public int? EmailPaySlipCode { get; set; }
        public int PYear { get; set; }
        public byte Period { get; set; }
        public int CalculateNumber { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedByName { get; set; }
        public DateTime CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public string ModifiedByName { get; set; }
        public DateTime? ModificationDate { get; set; }
        /// <summary>Comma-separated section codes, or group ids when Status is 3.</summary>
        public string SectionCode { get; set; }
        /// <summary>1 all employees, 2 by section, 3 by group.</summary>
        public byte? Status { get; set; }
        /// <summary>0 permanent, 1 casual, other values all.</summary>
        public byte EmployeeType { get; set; }
        public bool Resend { get; set; }
        public bool PasswordProtection { get; set; }
        public List<string> ListSectionCode { get; set; }
        public List<int> GroupCodes { get; set; } = new List<int>();
        public List<EmailPaySlipDetailModel> LstEmployees { get; set; } = new List<EmailPaySlipDetailModel>();
        public List<EmailPaySlipDetailModel> EmailPaySlipDetails { get; set; } = new List<EmailPaySlipDetailModel>();
    }

    public class EmailPaySlipDetailModel
    {
        public int EmailPaySlipDetailCode { get; set; }
        public int EmailPaySlipCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EMail { get; set; }
        public bool IsSent { get; set; }
        public DateTime? SentDate { get; set; }
        public int AutoSerial { get; set; }
        public string SectionCode { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>A vacation-balance mailing for a payroll period.</summary>
    public class EmailVactionDueModel
    {
        public int? EmailVactionDueCode { get; set; }
        public int PYear { get; set; }
        public byte Period { get; set; }
        public byte ConPeriod { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedByName { get; set; }
        public DateTime CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public string ModifiedByName { get; set; }
        public DateTime? ModificationDate { get; set; }
        /// <summary>Comma-separated section codes, or group ids when Status is 3.</summary>
        public string SectionCode { get; set; }
        /// <summary>1 all employees, 2 by section, 3 by group.</summary>
        public byte? Status { get; set; }
        /// <summary>0 permanent, 1 casual, other values all.</summary>
        public byte EmployeeType { get; set; }
        public bool Resend { get; set; }
        public bool PasswordProtection { get; set; }
        public List<string> ListSectionCode { get; set; }
        public List<string> ListGroupCode { get; set; }
        public List<int> GroupCodes { get; set; } = new List<int>();
        public List<EmailVactionDueDetailModel> LstEmployees { get; set; } = new List<EmailVactionDueDetailModel>();
    }

    public class EmailVactionDueDetailModel
    {
        public int EmailVactionDueDetailCode { get; set; }
        public int EmailVactionDueCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EMail { get; set; }
        public bool IsSent { get; set; }
        public DateTime? SentDate { get; set; }
        public int AutoSerial { get; set; }
        public string SectionCode { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>A named group of employees whose mail goes to one address.</summary>
    public class EmailEmployeesGroupModel
    {
        public int? EmailEmployeesGroupId { get; set; }
        public string GroupName { get; set; }
        public string GroupArabic_Name { get; set; }
        public string EMail { get; set; }
        public List<EmailEmployeesGroupDetailsModel> EmailEmployeesGroupDetails { get; set; } = new List<EmailEmployeesGroupDetailsModel>();
        public List<string> ListSectionCode { get; set; }
    }

    public class EmailEmployeesGroupDetailsModel
    {
        public int EmailEmployeesGroupDetailsId { get; set; }
        public int EmailEmployeeGroupId { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EMail { get; set; }
        public bool IsSelected { get; set; }
    }

    public class EmployeeModel
    {
        public int EmployeeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string EMail { get; set; }
        public string Mobile { get; set; }
        /// <summary>The number an SMS goes to.</summary>
        public string FullMobile => Mobile;
        public int? CurrencyCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public byte? EmployeeType { get; set; }
        public int DirectManger { get; set; }
    }

    /// <summary>One pay line of an employee's slip, as the SMS lists it.</summary>
    public class PaySlipSmsModel
    {
        public int BandCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int PYear { get; set; }
        public int Period { get; set; }
        public double LineValue { get; set; }
        public int EmployeeCode { get; set; }
    }
}
