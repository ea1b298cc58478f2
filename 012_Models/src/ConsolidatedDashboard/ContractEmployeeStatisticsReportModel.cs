namespace Models.ConsolidatedDashboard
{
    /// <summary>A branch's employees in service at the end of a payroll month: on a contract, and permanent (the contract statistics report).</summary>
    public partial class ContractEmployeeStatisticsReportModel : ConsolidatedBranchRowModel
    {
        public int PYear { get; set; }
        public int Period { get; set; }
        public int ContractEmployeesCount { get; set; }
        public int PermanentEmployeesCount { get; set; }
    }
}
