using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.NotificationService
{
    /// <summary>
    /// One sending of a payroll month's pay slips by mail (table NotifPaySlip): the year, the month and its calculation, the
    /// employees it goes to (Status 1 all, 2 sections, 3 mail groups; SectionCode holds the section or group codes, comma separated).
    /// </summary>
    public partial class NotifPaySlipModel
    {
        public int? NotifPaySlipCode { get; set; }
        [Required]
        public short PYear { get; set; }
        [Required]
        public byte Period { get; set; }
        public byte CalculateNumber { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedByName { get; set; }
        public DateTime CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public string ModifiedByName { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string SectionCode { get; set; }
        public byte? Status { get; set; }
        /// <summary>0 permanent, 1 casual, 2 all.</summary>
        public byte EmployeeType { get; set; }
        /// <summary>Only the employees who have not received it yet.</summary>
        public bool Resend { get; set; }
        public List<string> ListSectionCode { get; set; }
        public List<string> ListGroupCode { get; set; }
        public List<int> GroupCodes { get; set; } = new List<int>();
        public List<NotifPaySlipDetailModel> LstEmployees { get; set; } = new List<NotifPaySlipDetailModel>();
    }

    /// <summary>One employee of a pay slip sending (table NotifPaySlipDetail), with the month's net salary.</summary>
    public partial class NotifPaySlipDetailModel
    {
        public int NotifPaySlipDetailCode { get; set; }
        public int NotifPaySlipCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EMail { get; set; }
        public double? Net { get; set; }
        public bool IsSent { get; set; }
        public DateTime? SentDate { get; set; }
        public int AutoSerial { get; set; }
        public string SectionCode { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>A payroll month of the mail screens (EmailMonths) and whether it is the last closed one.</summary>
    public partial class PeriodModel
    {
        public byte Period { get; set; }
        public string Name { get; set; }
        public bool IsMaxClosing { get; set; }
    }
}
