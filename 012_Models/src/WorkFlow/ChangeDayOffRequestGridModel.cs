namespace Models.WorkFlow
{
    /// <summary>Change Day Off Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class ChangeDayOffRequestGridModel
    {
        public long? ChangeDayoffRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public System.DateTime? RequestDate { get; set; }
        public int? MainType { get; set; }
    }
}
