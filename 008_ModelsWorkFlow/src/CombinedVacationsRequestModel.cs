namespace Models.WorkFlow
{
    /// <summary>A row of a vacation request (table WF_CombinedVacationsRequest); the rows of one request share its unit number.</summary>
    public partial class CombinedVacationsRequestModel
    {
        public long CombinedVacationsRequestId { get; set; }

        public double UnitNumber { get; set; }

        public int EmployeeId { get; set; }

        public string FileName { get; set; }
    }
}
