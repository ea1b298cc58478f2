using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The reports of the reports screen (table Reports), read and written with Dapper. The class is partial:
    /// an area that needs more of it adds its own part.
    /// </summary>
    public partial class ReportsRepository : BaseRepository, IDisposable
    {
        public ReportsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT ReportCode, ReportName, ReportNameEn, AppModuleCode, SecurityPrivilegeCode, AllClient, FixedFormulaKey, OtherReportStyles, " +
            "DependOnFinancialPrivilege, ShowGroup, DefaultTableGroupPrefix, Sortable, ShowMonthAndYear, ShowMonthAndYear2, FixedFormula FROM Reports ";

        public List<ReportsModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportsModel>(Select + "ORDER BY ReportCode").ToList();
            }
        }

        /// <summary>The reports of an application module.</summary>
        public List<ReportsModel> GetReports(int appModuleCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportsModel>(Select + "WHERE AppModuleCode = @appModuleCode ORDER BY ReportCode", new { appModuleCode }).ToList();
            }
        }

        public ReportsModel GetById(int reportCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var report = connection.QueryFirstOrDefault<ReportsModel>(Select + "WHERE ReportCode = @reportCode", new { reportCode });
                if (report != null)
                    report.ReportsFormulas = connection.Query<ReportsFormulaModel>(
                        "SELECT ReportCode, ReportVariableFormulaCode FROM ReportsFormula WHERE ReportCode = @reportCode", new { reportCode }).ToList();
                return report;
            }
        }

        /// <summary>-1 when another report already has the Arabic or the English name, else null.</summary>
        public int? CheckValidate(ReportsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var taken = connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM Reports WHERE (ReportName = @ReportName OR ReportNameEn = @ReportNameEn) AND (@ReportCode IS NULL OR ReportCode <> @ReportCode)", model);
                return taken > 0 ? -1 : (int?)null;
            }
        }

        /// <summary>Adds the report and returns its new code.</summary>
        public int Add(ReportsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO Reports (ReportName, ReportNameEn, AppModuleCode, SecurityPrivilegeCode, AllClient, FixedFormulaKey, OtherReportStyles, " +
                    "DependOnFinancialPrivilege, ShowGroup, DefaultTableGroupPrefix, Sortable, ShowMonthAndYear, ShowMonthAndYear2, FixedFormula) " +
                    "VALUES (@ReportName, @ReportNameEn, @AppModuleCode, @SecurityPrivilegeCode, @AllClient, @FixedFormulaKey, @OtherReportStyles, " +
                    "@DependOnFinancialPrivilege, @ShowGroup, @DefaultTableGroupPrefix, @Sortable, @ShowMonthAndYear, @ShowMonthAndYear2, @FixedFormula); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(ReportsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE Reports SET ReportName = @ReportName, ReportNameEn = @ReportNameEn, AppModuleCode = @AppModuleCode, SecurityPrivilegeCode = @SecurityPrivilegeCode, " +
                    "AllClient = @AllClient, FixedFormulaKey = @FixedFormulaKey, OtherReportStyles = @OtherReportStyles, DependOnFinancialPrivilege = @DependOnFinancialPrivilege, " +
                    "ShowGroup = @ShowGroup, DefaultTableGroupPrefix = @DefaultTableGroupPrefix, Sortable = @Sortable, ShowMonthAndYear = @ShowMonthAndYear, " +
                    "ShowMonthAndYear2 = @ShowMonthAndYear2, FixedFormula = @FixedFormula WHERE ReportCode = @ReportCode", model);
            }
        }

        public void Delete(int reportCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM Reports WHERE ReportCode = @reportCode", new { reportCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
