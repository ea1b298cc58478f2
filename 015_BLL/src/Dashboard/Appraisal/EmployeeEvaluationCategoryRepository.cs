using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard.Appraisal;

namespace BLL.Dashboard.Appraisal
{
    /// <summary>
    /// The rows of the appraisal reports (Telerik report services of the Appraisal area): the employees'
    /// results per appraisal category (EmployeeEvaluationCategory) of the evaluations of one evaluation type
    /// (sectionGoalCode). langId is the report's language (1 Arabic, 2 English), as the report viewer sends it.
    /// </summary>
    public class EmployeeEvaluationCategoryRepository : BaseRepository
    {
        public EmployeeEvaluationCategoryRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private static string Name(int langId, string alias) => alias + (langId == (int)Languages.Arabic ? ".Arabic_Name" : ".Name");

        private string Select(int langId) =>
            "SELECT ee.EmployeeEvaluationCode, ee.EvaluationTypeCode, " + Name(langId, "et") + " AS EvaluationTypeName, ee.EmployeeCode, " +
            "e.English_Name AS EmployeeName, e.Arabic_Name AS EmployeeNameAr, " + Name(langId, "p") + " AS PositionName, " + Name(langId, "s") + " AS SectionName, " +
            Name(langId, "d") + " AS DepartmentName, ee.EvaluatorCode, " + (langId == (int)Languages.Arabic ? "ev.Arabic_Name" : "ev.English_Name") + " AS EvaluatorName, e.LocationCode, " +
            "ec.AppraisalCategoryCode, ac.Name AS AppraisalCategoryName, ac.Arabic_Name AS AppraisalCategoryNameAr, " +
            "ISNULL(ec.ActualValue, 0) AS ActualValue, ISNULL(ec.TargetValue, 0) AS TargetValue, ISNULL(ec.ActualPercentage, 0) AS ActualPercentage, " +
            "ISNULL(ec.TargetPercentage, 0) AS TargetPercentage, ISNULL(ec.AppraisalGrade, 0) AS AppraisalGrade, ec.Notes, " +
            "CONVERT(varchar(10), et.FromDate, 103) AS FromDate, CONVERT(varchar(10), et.ToDate, 103) AS ToDate " +
            "FROM EmployeeEvaluation ee " +
            "INNER JOIN EmployeeEvaluationCategory ec ON ec.EmployeeEvaluationCode = ee.EmployeeEvaluationCode " +
            "INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = ec.AppraisalCategoryCode " +
            "INNER JOIN EvaluationType et ON et.EvaluationTypeCode = ee.EvaluationTypeCode " +
            "INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode " +
            "LEFT JOIN Employee ev ON ev.EmployeeCode = ee.EvaluatorCode " +
            "LEFT JOIN Position p ON p.PositionCode = e.PositionCode " +
            "LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
            "LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode ";

        private List<EmployeeEvaluationCategoryReport> Query(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeEvaluationCategoryReport>(sql, parameters).ToList();
            }
        }

        /// <summary>
        /// The categories' results of the evaluations of the type, from the date on, for one employee (goalCode) or
        /// all the employees the user may see, for one category or all.
        /// </summary>
        public List<EmployeeEvaluationCategoryReport> GetEmployeeEvaluationCategoryReport(int sectionGoalCode, int langId, Languages language, string fromDate,
            int? goalCode, List<int> userEmployees, byte? categoryCode)
        {
            return Query(Select(langId) + "WHERE ee.EvaluationTypeCode = @sectionGoalCode " +
                "AND (@fromDate = '' OR ee.EvaluationDate >= CONVERT(date, @fromDate, 103)) " +
                "AND (@goalCode IS NULL OR ee.EmployeeCode = @goalCode) " +
                "AND ee.EmployeeCode IN @userEmployees " +
                "AND (@categoryCode IS NULL OR ec.AppraisalCategoryCode = @categoryCode) " +
                "ORDER BY ee.EmployeeCode, ec.AppraisalCategoryCode",
                new { sectionGoalCode, fromDate = fromDate ?? "", goalCode, userEmployees = (userEmployees ?? new List<int>()).DefaultIfEmpty(-1), categoryCode = (int?)categoryCode });
        }

        /// <summary>The evaluators' notes on each category for the employees of the evaluation type, between the dates.</summary>
        public List<EmployeeEvaluationCategoryReport> GetEmployeeEvaluationCategoriesNotesReport(int sectionGoalCode, int langId, string fromDate, string toDate, int? goalCode)
        {
            return Query(Select(langId) + "WHERE ee.EvaluationTypeCode = @sectionGoalCode AND ISNULL(ec.Notes, '') <> '' " + DateRange +
                "AND (ISNULL(@goalCode, 0) = 0 OR ee.EmployeeCode = @goalCode) ORDER BY ee.EmployeeCode, ec.AppraisalCategoryCode",
                new { sectionGoalCode, fromDate = fromDate ?? "", toDate = toDate ?? "", goalCode });
        }

        /// <summary>The results the presidents (the evaluators who head the sections) gave in the evaluation type, between the dates.</summary>
        public List<EmployeeEvaluationCategoryReport> GetEmployeeEvaluationPresidentsCategoryReport(int sectionGoalCode, int langId, string fromDate, string toDate, int goalCode)
        {
            return Query(Select(langId) + "WHERE ee.EvaluationTypeCode = @sectionGoalCode AND ee.EvaluatorCode = s.ManagerCode " + DateRange +
                "AND (@goalCode = 0 OR ee.EmployeeCode = @goalCode) ORDER BY ee.EmployeeCode, ec.AppraisalCategoryCode",
                new { sectionGoalCode, fromDate = fromDate ?? "", toDate = toDate ?? "", goalCode });
        }

        private const string DateRange = "AND (@fromDate = '' OR ee.EvaluationDate >= CONVERT(date, @fromDate, 103)) AND (@toDate = '' OR ee.EvaluationDate <= CONVERT(date, @toDate, 103)) ";

        /// <summary>The report file the branch set for the final appraisal report in the language (empty: the viewer's own).</summary>
        public string GetReportName(int langId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<string>("SELECT TOP 1 " + (langId == (int)Languages.Arabic ? "ReportNameAr" : "ReportName") +
                    " FROM AppraisalReportSetting WHERE ReportKey = 'PerformanceFinalAppraisal'");
            }
        }

        /// <summary>The final appraisal of one employee (employeeSectionId) in one period of the evaluation type, category by category.</summary>
        public List<EmployeeEvaluationCategoryReport> GetPerformanceFinalAppraisalReport(int sectionGoalCode, int langId, Languages language, int periodCode, int employeeSectionId)
        {
            return Query(Select(langId) + "WHERE ee.EvaluationTypeCode = @sectionGoalCode AND ee.EvaluationPeriodCode = @periodCode AND ee.EmployeeCode = @employeeSectionId " +
                "ORDER BY ec.AppraisalCategoryCode", new { sectionGoalCode, periodCode, employeeSectionId });
        }
    }
}
