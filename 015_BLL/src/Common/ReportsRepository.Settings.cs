using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The report settings screen's lists: a report's filters (table ReportParameter: ReportCode, ParameterCode), the
    /// countries, formulas, sort and group columns a report may use.
    /// </summary>
    public partial class ReportsRepository
    {
        /// <summary>The filter parameters the report takes, in their order.</summary>
        public List<ParameterModel> GetAllReportParameters(int reportCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ParameterModel>(
                    "SELECT p.ParameterCode, p.Name, p.Arabic_Name, p.ParameterName, p.LookupTableName, p.CategoryType FROM ReportParameter rp " +
                    "INNER JOIN Parameter p ON p.ParameterCode = rp.ParameterCode WHERE rp.ReportCode = @reportCode ORDER BY rp.ParameterCode", new { reportCode }).ToList();
            }
        }

        /// <summary>The report, named in the repository's language, with its filters.</summary>
        public ReportFilterModel GetReportFilters(int reportCode)
        {
            ReportsModel report = GetById(reportCode) ?? new ReportsModel();
            return new ReportFilterModel
            {
                ReportCode = reportCode,
                ReportName = LanguageId == Languages.Arabic ? report.ReportName : report.ReportNameEn ?? report.ReportName,
                ShowMonthAndYear = report.ShowMonthAndYear,
                Parameters = GetAllReportParameters(reportCode)
            };
        }

        /// <summary>The countries a report may be made for (table Country).</summary>
        public List<LookupModel> GetReportCountry()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>(
                    "SELECT CountryCode AS LookUpCodeStr, Name AS LookupName, Arabic_Name AS LookupNameAr FROM Country ORDER BY Name").ToList();
            }
        }

        public List<ReportVariableFormulaModel> GetReportVariableFormula()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportVariableFormulaModel>("SELECT ReportVariableFormulaCode, FormulaKey FROM ReportVariableFormula ORDER BY ReportVariableFormulaCode").ToList();
            }
        }

        public List<ReportSortTableModel> GetReportSortTable()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportSortTableModel>("SELECT ReportSortTableCode, TableName, ColumnNameEn, ColumnNameAr FROM ReportSortTable ORDER BY ReportSortTableCode").ToList();
            }
        }

        public List<ReportGroupTableModel> GetLookupGroupTable()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportGroupTableModel>("SELECT ReportGroupTableCode, Name FROM ReportGroupTable ORDER BY ReportGroupTableCode").ToList();
            }
        }

        public List<ReportGroupColumnModel> GetLookupGroupColumn()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportGroupColumnModel>(
                    "SELECT ReportGroupColumnCode, Name, Arabic_Name, TableName, ColumnName FROM ReportGroupColumn ORDER BY ReportGroupColumnCode").ToList();
            }
        }
    }
}
