using System;

namespace Models.WorkFlow
{
    /// <summary>The columns of WF_OverTimeSymphonyRequest that the group overtime screens read and write.</summary>
    public partial class OverTimeSymphonyRequestModel
    {
        /// <summary>The signer's signature row, where the request is read for its signer.</summary>
        public long? OverTimeRequestSignatureId { get; set; }
        public byte? HRApproval { get; set; }
        public byte? MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public string EventLocation { get; set; }
        public string EventName { get; set; }
        public string SectionCodeRequest { get; set; }
        public string RequestReason { get; set; }
        public int? EventTypeCode { get; set; }
        public string AddDateHijri { get; set; }
        public double? ExpectedRevenue { get; set; }
        public int? GuestCount { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public double? RequiredHours { get; set; }
        public int? RequiredStaffCount { get; set; }
        public int TrackCode { get; set; }
        public string SectionCode { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public double? Cost { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public bool IsNextDay { get; set; }
        public int? HoursCount { get; set; }
        public double? HoursCountAfterFactor { get; set; }
        public int? MinutesCount { get; set; }
        public double? MinutesCountAfterFactor { get; set; }
        public int? OvertimeTypeCode { get; set; }
        /// <summary>Not confirmed (0) when filed.</summary>
        public byte? RequesStatus { get; set; }
        /// <summary>1: an employee of the hotel (EmployeeId), 2: a casual post of a gender (GenderCode).</summary>
        public byte RequestTypeCode { get; set; }
        public string PositionCode { get; set; }
        public int? GenderCode { get; set; }
        public int? EmployeeId { get; set; }
        /// <summary>The attached file's content, sent to the API.</summary>
        public string FileBase64 { get; set; }
        /// <summary>The group request the row belongs to (rows filed together share it).</summary>
        public int UnitNumber { get; set; }
        public string Comment { get; set; }
        /// <summary>Names the signature form shows (set by the screen).</summary>
        public string GenderName { get; set; }
        public string RequestTypeName { get; set; }
        public string EventTypeName { get; set; }
    }
}
