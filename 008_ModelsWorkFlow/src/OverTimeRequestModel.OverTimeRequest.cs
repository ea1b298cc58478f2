using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The columns of WF_OverTimeRequest the overtime request screens read and write, and what the forms show beside them.</summary>
    public partial class OverTimeRequestModel
    {
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public DateTime? RequestDateTo { get; set; }
        public string RequestDateToHijri { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public bool IsNextDay { get; set; }
        public double HoursCount { get; set; }
        public double MinutesCount { get; set; }
        public double HoursCountAfterFactor { get; set; }
        public double MinutesCountAfterFactor { get; set; }
        public double? Factor { get; set; }
        public double? Cost { get; set; }
        public int OvertimeTypeCode { get; set; }
        /// <summary>0 money, 1 balance, 2 both (CommonHelper.GetOverTimeAllowanceType).</summary>
        public int? OvertimeEffectCode { get; set; }
        /// <summary>OverDependOn: 0 attendance, 1 vacation, 2 an hourly permission (PermissionRequestId).</summary>
        public byte? DependOn { get; set; }
        public long? PermissionRequestId { get; set; }
        public DateTime? VacationDate { get; set; }
        public byte? VacationCode { get; set; }
        public string SectionCode { get; set; }
        public string CostCenter { get; set; }
        public string RequestReason { get; set; }
        public short? PYear { get; set; }
        public byte? Period { get; set; }
        /// <summary>0 a request, 1 the cancel request of CancelRequestNumber.</summary>
        public byte? MainType { get; set; }
        public long? CancelRequestNumber { get; set; }
        public bool? Closed { get; set; }
        public byte? DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public byte? RequesStatus { get; set; }
        /// <summary>1 once the department approved and the final (after attendance) signatures were made.</summary>
        public byte? FinalApproval { get; set; }
        public int? FinalApprovalTrackCode { get; set; }
        public bool? UpdatedFromFinal { get; set; }
        public int TrackCode { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }

        /// <summary>The employees of a request filed for several at once (comma separated codes).</summary>
        public string EmployeeCodes { get; set; }
        public bool? HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public string TrackName { get; set; }
        public bool TrackIsOrdered { get; set; }
        public string OverTimeTypeName { get; set; }
        public string CostCenterName { get; set; }
        public string EmployeeName { get; set; }
        public double SalaryForHour { get; set; }
        public double TotalHours => HoursCount;
        /// <summary>The signer's signature row, where the request is read for its signer.</summary>
        public long? OverTimeRequestSignatureId { get; set; }
        public List<OverTimeRequestSignatureModel> OvertimeRequestSignatures { get; set; } = new List<OverTimeRequestSignatureModel>();
        public List<OverTimeRequestDetailsModel> OverTimeRequestDetails { get; set; } = new List<OverTimeRequestDetailsModel>();
    }

    public partial class OverTimeRequestSignatureModel
    {
        /// <summary>The signatory whose turn the row is, and (once signed) who signed.</summary>
        public int? UserId { get; set; }
        public int? UserTypeCode { get; set; }
        /// <summary>0 the signatory's turn, 2 a later step, 1 signed.</summary>
        public int Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public string RequestFileName { get; set; }
        public int EmployeeCode { get; set; }
    }

    public partial class OverTimeRequestDetailsModel
    {
        public DateTime RequestDetailDate { get; set; }
    }
}
