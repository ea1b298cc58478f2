using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Symphony Query Detail Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeSymphonyQueryDetailModel
    {
        public long? OverTimeRequestId { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        /// <summary>1: an employee of the hotel (EmployeeId), 2: a casual post of a gender (GenderCode).</summary>
        public byte RequestTypeCode { get; set; }
        public int? EmployeeId { get; set; }
        public int? GenderCode { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int? MainType { get; set; }
        public string EventName { get; set; }
        public string EventLocation { get; set; }
        public int? EventTypeCode { get; set; }
        public int? GuestCount { get; set; }
        public string RequestReason { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool IsNextDay { get; set; }
        public int? HoursCount { get; set; }
        public int? MinutesCount { get; set; }
        public int? OvertimeTypeCode { get; set; }
        public double? Cost { get; set; }
        public byte DepartmentApproval { get; set; }
        public string Comment { get; set; }
    }
}
