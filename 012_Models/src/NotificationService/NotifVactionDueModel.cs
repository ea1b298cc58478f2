using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.NotificationService
{
    /// <summary>
    /// One sending of the vacation due report by mail (table NotifVactionDue): the payroll year and the months it covers, the
    /// employees it goes to (Status 1 all, 2 sections, 3 mail groups; SectionCode holds the section or group codes, comma separated).
    /// </summary>
    public partial class NotifVactionDueModel
    {
        public int? NotifVactionDueCode { get; set; }
        [Required]
        public short PYear { get; set; }
        [Required]
        public byte Period { get; set; }
        [Required]
        public byte ConPeriod { get; set; }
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
        public List<NotifVactionDueDetailModel> LstEmployees { get; set; } = new List<NotifVactionDueDetailModel>();
    }

    /// <summary>One employee of a vacation due sending (table NotifVactionDueDetail).</summary>
    public partial class NotifVactionDueDetailModel
    {
        public int NotifVactionDueDetailCode { get; set; }
        public int NotifVactionDueCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EMail { get; set; }
        public bool IsSent { get; set; }
        public DateTime? SentDate { get; set; }
        public int AutoSerial { get; set; }
        public string SectionCode { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>What a report thread needs from the request that starts it (the request's culture), read before the thread starts.</summary>
    public partial class CrystalReportThreadModel
    {
        public string CultureName { get; set; }
        public string UICultureName { get; set; }
    }
}
