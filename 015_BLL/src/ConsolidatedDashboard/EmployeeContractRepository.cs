using System;
using System.Collections.Generic;
using System.Linq;
using Models.Base;
using Models.ConsolidatedDashboard;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The consolidated contract statistics report: per branch and payroll month, the employees in service at the month's end
    /// who work on a contract (Employee.ContractCode given) and the permanent ones (no contract).
    /// </summary>
    public partial class EmployeeContractRepository : ConsolidatedRepositoryBase
    {
        public EmployeeContractRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        /// <summary>The months shown: the number given by period (at least one), counted back from the month (December when none) of the year.</summary>
        public List<ContractEmployeeStatisticsReportModel> GetAllContractEmployeeStatisticsReport(int period, int year, int? month, List<int> branchCodes)
        {
            var last = new DateTime(year, month ?? 12, 1);
            var result = new List<ContractEmployeeStatisticsReportModel>();
            for (int i = Math.Max(period, 1) - 1; i >= 0; i--)
            {
                var start = last.AddMonths(-i);
                var monthEnd = start.AddMonths(1).AddDays(-1);
                var rows = QueryBranches<ContractEmployeeStatisticsReportModel>(branchCodes,
                    "SELECT @pYear AS PYear, @pMonth AS Period, ISNULL(SUM(CASE WHEN e.ContractCode IS NOT NULL THEN 1 ELSE 0 END), 0) AS ContractEmployeesCount, " +
                    "ISNULL(SUM(CASE WHEN e.ContractCode IS NULL THEN 1 ELSE 0 END), 0) AS PermanentEmployeesCount FROM Employee e " +
                    "WHERE e.HiringDate <= @monthEnd AND (e.ResignationDate IS NULL OR e.ResignationDate > @monthEnd)",
                    new { pYear = start.Year, pMonth = start.Month, monthEnd });
                result.AddRange(rows);
            }
            return result.OrderBy(p => p.BranchCode).ThenBy(p => p.PYear).ThenBy(p => p.Period).ToList();
        }
    }
}
