namespace Models.WorkFlow
{
    /// <summary>A master request as the monthly effects request screen saves it: its monthly effect part and its employees.</summary>
    public partial class MasterRequestsModel
    {
        public MonthlyEffectsRequestModel WF_MonthlyEffectsRequest { get; set; }
        public string DepartmentName { get; set; }
        public string CostCenter { get; set; }
        /// <summary>The employees one request a head is saved for, comma separated (empty: the request's own employee).</summary>
        public string EmployeeCodes { get; set; }
    }

    public partial class MasterRequestsFileModel
    {
        public int? MasterRequestCode { get; set; }
    }

    /// <summary>A master request's MainType: 0 a request sent, 1 the request that cancels another.</summary>
    public enum MasterRequestActionType : byte
    {
        Sent = 0,
        Cancel = 1
    }

    /// <summary>An employee a monthly effect is asked for, with the employee's own amount.</summary>
    public partial class MonthlyEffectEmployeesModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentName { get; set; }
        public decimal? Amount { get; set; }
    }
}
