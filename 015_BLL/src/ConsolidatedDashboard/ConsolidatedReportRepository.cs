using System.Collections.Generic;
using System.Linq;
using Models.Base;
using Models.ConsolidatedDashboard;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>The consolidated employees report: the employees of the chosen branches that match the report's filter.</summary>
    public partial class ConsolidatedReportRepository : ConsolidatedRepositoryBase
    {
        public ConsolidatedReportRepository(string appConnectionString, string clientCode, Languages language)
            : base(appConnectionString, null, clientCode, language)
        {
        }

        public List<BranchConsolidatedReportModel> GetConsolidatedReport(ConsolidatedReportSearch search)
        {
            var divisions = search.DivisionCentralCodeList ?? new List<string>();
            var departments = search.DepartmentCentralCodeList ?? new List<string>();
            var sections = search.SectionCentralCodeList ?? new List<string>();
            return QueryBranches<BranchConsolidatedReportModel>(search.BranchCodeList,
                "SELECT e.EmployeeCode, " + EmployeeNameColumn + " AS EmployeeName, e.LocationCode, " + NameColumn("l") + " AS LocationName, " +
                NameColumn("dv") + " AS DivisionName, " + NameColumn("d") + " AS DepartmentName, " + NameColumn("s") + " AS SectionName, " + NameColumn("p") + " AS PositionName, " +
                "e.HiringDate, e.ResignationDate, e.Active FROM Employee e LEFT JOIN Location l ON l.LocationCode = e.LocationCode " +
                "LEFT JOIN Division dv ON dv.DivisionCode = e.DivisionCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                "LEFT JOIN Section s ON s.SectionCode = e.SectionCode LEFT JOIN Position p ON p.PositionCode = e.PositionCode " +
                "WHERE (@fromEmployee = 0 OR e.EmployeeCode >= @fromEmployee) AND (@toEmployee = 0 OR e.EmployeeCode <= @toEmployee) " +
                "AND (@hiringFrom IS NULL OR e.HiringDate >= @hiringFrom) AND (@hiringTo IS NULL OR e.HiringDate <= @hiringTo) " +
                "AND (@resignationFrom IS NULL OR e.ResignationDate >= @resignationFrom) AND (@resignationTo IS NULL OR e.ResignationDate <= @resignationTo) " +
                "AND (@isActive IS NULL OR e.Active = @isActive) " +
                (divisions.Any() ? "AND dv.CentralCode IN @divisions " : "") +
                (departments.Any() ? "AND d.CentralCode IN @departments " : "") +
                (sections.Any() ? "AND s.CentralCode IN @sections " : "") +
                "ORDER BY e.EmployeeCode",
                new
                {
                    fromEmployee = search.FromEmployeeCode,
                    toEmployee = search.ToEmployeeCode,
                    hiringFrom = search.HiringFromDate,
                    hiringTo = search.HiringToDate,
                    resignationFrom = search.ResignationFromDate,
                    resignationTo = search.ResignationToDate,
                    isActive = search.IsActive,
                    divisions,
                    departments,
                    sections
                });
        }
    }
}
