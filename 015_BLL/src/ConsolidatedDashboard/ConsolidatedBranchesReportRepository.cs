using System.Collections.Generic;
using Models.Base;
using Models.ConsolidatedDashboard;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The consolidated branches reports: employees' basic data, the budget with/after the task force by department and the
    /// total salaries of each position, read from each chosen branch's database.
    /// </summary>
    public partial class ConsolidatedBranchesReportRepository : ConsolidatedRepositoryBase
    {
        public ConsolidatedBranchesReportRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        /// <summary>The employees in service with their last career level.</summary>
        public List<EmployeeBasicDataReportModel> GetEmployeesBasicDataReport(List<int> branchCodes)
        {
            return QueryBranches<EmployeeBasicDataReportModel>(branchCodes,
                "SELECT e.EmployeeCode, " + EmployeeNameColumn + " AS EmployeeName, " + NameColumn("d") + " AS DepartmentName, " + NameColumn("s") + " AS SectionName, " +
                NameColumn("p") + " AS PositionName, " + NameColumn("lv") + " AS LevelName, " + NameColumn("n") + " AS NationalityName, e.HiringDate " +
                "FROM Employee e LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                "LEFT JOIN Position p ON p.PositionCode = e.PositionCode LEFT JOIN Level lv ON lv.LevelCode = e.LevelCode " +
                "LEFT JOIN Nationality n ON n.NationalityCode = e.NationalityCode WHERE e.Active = @active ORDER BY e.EmployeeCode", new { active = true });
        }

        /// <summary>Each department's budget, task force posts, the budget after the task force and the employees in service.</summary>
        public List<BudgetAfterTaskForceDepartmentReportModel> GetBudgetAfterTaskForceReport(List<int> branchCodes)
        {
            var rows = QueryBranches<BudgetAfterTaskForceDepartmentReportModel>(branchCodes, DepartmentBudgetSql, new { active = true });
            rows.ForEach(p => p.BudgetAfterTaskForce = p.BudgetCount + p.TaskForceCount);
            return rows;
        }

        /// <summary>Each department's budget beside the task force posts and the employees in service.</summary>
        public List<BudgetWithTaskForceReportModel> GetBudgetWithTaskForceReport(List<int> branchCodes)
        {
            return QueryBranches<BudgetWithTaskForceReportModel>(branchCodes, DepartmentBudgetSql, new { active = true });
        }

        /// <summary>Each position's employees in service and the total of their salaries.</summary>
        public List<SalariesForEachPositionReportModel> GetTotalSalariesForEachPositionReport(List<int> branchCodes)
        {
            return QueryBranches<SalariesForEachPositionReportModel>(branchCodes,
                "SELECT e.PositionCode, p.CentralCode AS PositionCentralCode, " + NameColumn("p") + " AS PositionName, COUNT(*) AS EmployeesCount, " +
                "ISNULL(SUM(e.TotalSalary), 0) AS TotalSalaries FROM Employee e LEFT JOIN Position p ON p.PositionCode = e.PositionCode " +
                "WHERE e.Active = @active GROUP BY e.PositionCode, p.CentralCode, " + NameColumn("p") + " ORDER BY e.PositionCode", new { active = true });
        }

        /// <summary>Budget (table Budget by section), task force posts (table TaskForce by section) and employees in service, by department.</summary>
        private string DepartmentBudgetSql =>
            "SELECT d.DepartmentCode, " + NameColumn("d") + " AS DepartmentName, " +
            "ISNULL((SELECT SUM(b.Budget) FROM Budget b JOIN Section s ON s.SectionCode = b.SectionCode WHERE s.DepartmentCode = d.DepartmentCode), 0) AS BudgetCount, " +
            "ISNULL((SELECT SUM(t.TaskForceCount) FROM TaskForce t JOIN Section s ON s.SectionCode = t.SectionCode WHERE s.DepartmentCode = d.DepartmentCode), 0) AS TaskForceCount, " +
            "(SELECT COUNT(*) FROM Employee e WHERE e.DepartmentCode = d.DepartmentCode AND e.Active = @active) AS ActualCount " +
            "FROM Department d ORDER BY d.DepartmentCode";
    }
}
