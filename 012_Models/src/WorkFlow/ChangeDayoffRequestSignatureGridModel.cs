namespace Models.WorkFlow
{
    /// <summary>Change Dayoff Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class ChangeDayoffRequestSignatureGridModel
    {
        public long? ChangeDayoffRequestSignatureId { get; set; }
        public long? ChangeDayoffRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public int? Approved { get; set; }
    }
}
