using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>What printing a report reads: its grouping, sorting, variable formulas and filter parameters.</summary>
    public partial class ReportsRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public ReportsRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }

        public ReportGroupTableModel GetGroupTableById(int reportGroupTableCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ReportGroupTableModel>(
                    "SELECT ReportGroupTableCode, Name FROM ReportGroupTable WHERE ReportGroupTableCode = @reportGroupTableCode", new { reportGroupTableCode });
            }
        }

        public ReportGroupColumnModel GetGroupColumnById(int reportGroupColumnCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ReportGroupColumnModel>(
                    "SELECT ReportGroupColumnCode, Name, Arabic_Name, TableName, ColumnName FROM ReportGroupColumn WHERE ReportGroupColumnCode = @reportGroupColumnCode",
                    new { reportGroupColumnCode });
            }
        }

        public ReportSortTableModel GetReportSortTableById(int reportSortTableCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ReportSortTableModel>(
                    "SELECT ReportSortTableCode, TableName, ColumnNameEn, ColumnNameAr FROM ReportSortTable WHERE ReportSortTableCode = @reportSortTableCode",
                    new { reportSortTableCode });
            }
        }

        public List<ReportVariableFormulaModel> GetReportVariableFormulaByCodes(List<int> reportVariableFormulaCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportVariableFormulaModel>(
                    "SELECT ReportVariableFormulaCode, FormulaKey FROM ReportVariableFormula WHERE ReportVariableFormulaCode IN @reportVariableFormulaCodes",
                    new { reportVariableFormulaCodes }).ToList();
            }
        }

        /// <summary>The filter parameters the reports offer (table Parameter), with their captions.</summary>
        public List<ParameterModel> GetAllParameters()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ParameterModel>(
                    "SELECT ParameterCode, Name, Arabic_Name, ParameterName, LookupTableName, CategoryType FROM Parameter ORDER BY ParameterCode").ToList();
            }
        }
    }
}
