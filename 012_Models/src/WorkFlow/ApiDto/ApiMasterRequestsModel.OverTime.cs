namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the overtime, time sheet and fingerprint screens.</summary>
    public partial class ApiMasterRequestsModel
    {
        /// <summary>The requesting employee (TotalSalary prices a time sheet request).</summary>
        public Personal.EmployeeModel EmployeeCodeNavigation { get; set; }
        /// <summary>How a time sheet request is priced (TimeSheetCalculated).</summary>
        public int? TimeSheetCalculatedByCode { get; set; }
        /// <summary>The time sheet request's quantity: an amount, or minutes, hours or days.</summary>
        public double TimeSheetAmount { get; set; }
        public double TimeSheetTotalAmount { get; set; }
    }
}
