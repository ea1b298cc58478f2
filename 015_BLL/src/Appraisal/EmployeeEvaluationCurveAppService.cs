using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IEmployeeEvaluationCurveAppService
    {
        EmployeeEvaluationCurveModel GetEmployeeEvaluationCurve(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        List<EmployeeEvaluationCurveDetailsModel> GetEmployeeEvaluationCurveDetails(int employeeEvaluationCurveCode);
        EmployeeEvaluationCurveModel GetById(int employeeEvaluationCurveCode);
        int Save(EmployeeEvaluationCurveModel model);
    }

    /// <summary>
    /// The evaluated employees placed on a curve in a period of an evaluation type (table EmployeeEvaluationCurve),
    /// one row an employee with his level and the unit he was placed for (EmployeeEvaluationCurveDetail; Status is
    /// the EvaluationCureveSearchType the placing was made by).
    /// </summary>
    public partial class EmployeeEvaluationCurveAppService : IEmployeeEvaluationCurveAppService
    {
        private static SqlConnection OpenConnection() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        public EmployeeEvaluationCurveModel GetEmployeeEvaluationCurve(int evaluationTypeCode, int evaluationPeriodCode, int curveCode)
        {
            using (var connection = OpenConnection())
            {
                var code = connection.ExecuteScalar<int?>("SELECT EmployeeEvaluationCurveCode FROM EmployeeEvaluationCurve WHERE EvaluationTypeCode = @evaluationTypeCode " +
                    "AND EvaluationPeriodCode = @evaluationPeriodCode AND CurveCode = @curveCode", new { evaluationTypeCode, evaluationPeriodCode, curveCode });
                return code == null ? null : GetById(code.Value);
            }
        }

        public List<EmployeeEvaluationCurveDetailsModel> GetEmployeeEvaluationCurveDetails(int employeeEvaluationCurveCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationCurveDetailsModel>("SELECT * FROM EmployeeEvaluationCurveDetail WHERE EmployeeEvaluationCurveCode = @employeeEvaluationCurveCode ORDER BY EmployeeCode",
                    new { employeeEvaluationCurveCode }).ToList();
            }
        }

        public EmployeeEvaluationCurveModel GetById(int employeeEvaluationCurveCode)
        {
            using (var connection = OpenConnection())
            {
                var model = connection.QueryFirstOrDefault<EmployeeEvaluationCurveModel>("SELECT * FROM EmployeeEvaluationCurve WHERE EmployeeEvaluationCurveCode = @employeeEvaluationCurveCode",
                    new { employeeEvaluationCurveCode });
                if (model != null)
                    model.EmployeeEvaluationCurveDetails = GetEmployeeEvaluationCurveDetails(employeeEvaluationCurveCode);
                return model;
            }
        }

        /// <summary>
        /// Adds the curve (the first placing) or updates it, then records its employees: an employee placed again
        /// keeps one row, the latest. The rows written (0 for an update that changed nothing).
        /// </summary>
        public int Save(EmployeeEvaluationCurveModel model)
        {
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int rows;
                    if (model.EmployeeEvaluationCurveCode == null || model.EmployeeEvaluationCurveCode == 0)
                    {
                        model.EmployeeEvaluationCurveCode = connection.ExecuteScalar<int>("INSERT INTO EmployeeEvaluationCurve (EvaluationTypeCode, EvaluationPeriodCode, CurveCode, CurveStatus, CreatedBy, CreationDate) " +
                            "VALUES (@EvaluationTypeCode, @EvaluationPeriodCode, @CurveCode, @CurveStatus, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model, transaction);
                        rows = 1;
                    }
                    else
                        rows = connection.Execute("UPDATE EmployeeEvaluationCurve SET CurveStatus = @CurveStatus, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate " +
                            "WHERE EmployeeEvaluationCurveCode = @EmployeeEvaluationCurveCode", model, transaction);
                    var latest = model.EmployeeEvaluationCurveDetails.GroupBy(d => d.EmployeeCode).Select(g => g.Last()).ToList();
                    foreach (var detail in latest)
                    {
                        detail.EmployeeEvaluationCurveCode = model.EmployeeEvaluationCurveCode.Value;
                        connection.Execute("DELETE FROM EmployeeEvaluationCurveDetail WHERE EmployeeEvaluationCurveCode = @EmployeeEvaluationCurveCode AND EmployeeCode = @EmployeeCode", detail, transaction);
                        rows += connection.Execute("INSERT INTO EmployeeEvaluationCurveDetail (EmployeeEvaluationCurveCode, EmployeeCode, SectionCode, DepartmentCode, DivisionCode, AppraisallevelCode, " +
                            "EvaluationPercentage, Status, CreatedBy, CreationDate) VALUES (@EmployeeEvaluationCurveCode, @EmployeeCode, @SectionCode, @DepartmentCode, @DivisionCode, @AppraisallevelCode, " +
                            "@EvaluationPercentage, @Status, @CreatedBy, @CreationDate)", detail, transaction);
                    }
                    transaction.Commit();
                    return rows;
                }
            }
        }
    }

    public partial interface IEmployeeEvaluationAppService
    {
        List<EmployeeEvaluationModel> GetEmployeeEvaluationList(int evaluationTypeCode, int evaluationPeriodCode, string departmentCode, string sectionCode, List<int> employeeCodes, string divisionCode = "");
    }

    public partial class EmployeeEvaluationAppService
    {
        /// <summary>
        /// The evaluations of the period of the type with their total percentage (the categories' actual percentages),
        /// narrowed to a department, a section, a division and a list of employees when given (empty: all).
        /// </summary>
        public List<EmployeeEvaluationModel> GetEmployeeEvaluationList(int evaluationTypeCode, int evaluationPeriodCode, string departmentCode, string sectionCode, List<int> employeeCodes, string divisionCode = "")
        {
            employeeCodes = employeeCodes ?? new List<int>();
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationModel>("SELECT ee.EmployeeEvaluationCode, ee.EvaluationTypeCode, ee.EvaluationPeriodCode, ee.EmployeeCode, ee.EvaluatorCode, ee.EvaluationDate, " +
                    "ee.EmployeeEvaluationStatusCode, ee.DivisionCode, ee.DepartmentCode, ee.SectionCode, ISNULL(ee.Status, 0) AS Status, ISNULL(ee.BlockEvaluate, 0) AS BlockEvaluate, " +
                    "(SELECT ISNULL(SUM(ec.ActualPercentage), 0) FROM EmployeeEvaluationCategory ec WHERE ec.EmployeeEvaluationCode = ee.EmployeeEvaluationCode) AS Percentage " +
                    "FROM EmployeeEvaluation ee WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode " +
                    "AND (ISNULL(@departmentCode, '') = '' OR ee.DepartmentCode = @departmentCode) AND (ISNULL(@sectionCode, '') = '' OR ee.SectionCode = @sectionCode) " +
                    "AND (ISNULL(@divisionCode, '') = '' OR ee.DivisionCode = @divisionCode) " + (employeeCodes.Count > 0 ? "AND ee.EmployeeCode IN @employeeCodes " : "") +
                    "ORDER BY ee.EmployeeCode", new { evaluationTypeCode, evaluationPeriodCode, departmentCode, sectionCode, divisionCode, employeeCodes }).ToList();
            }
        }
    }
}
