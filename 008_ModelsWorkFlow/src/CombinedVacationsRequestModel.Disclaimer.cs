using System;

namespace Models.WorkFlow
{
    /// <summary>What the disclaimer signature screen reads of a combined vacation request (the disclaimer clears the vacation's unit).</summary>
    public partial class CombinedVacationsRequestModel
    {
        public long? VacationRequestId { get; set; }
        public DateTime? FromDate { get; set; }
        public int AddBy { get; set; }
        public DateTime? AddDate { get; set; }
        public int? DisclaimerTrackCode { get; set; }
        public byte? DisclaimerDepartmentApproval { get; set; }
        public bool TrackIsOrdered { get; set; }
    }
}
