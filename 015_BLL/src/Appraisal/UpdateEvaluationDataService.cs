using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IUpdateEvaluationDataService
    {
        List<EmployeeEvaluationModel> GetUpdateEvaluationData(PositionsAppraisalElementSrch search, Languages language);
        int Save(List<EmployeeEvaluationModel> employeeEvaluations);
        int DeleteEvaluation(int? employeeEvaluationCode);
        List<EmployeeEvaluationItemModel> GetEmployeeEvaluationItem(int employeeEvaluationCode);
        void UpdateEmployeeEvaluation(string connectionString, int evaluationTypeCode, int evaluationPeriodCode);
    }

    /// <summary>
    /// Keeps the evaluations in step with the employees' moves: an evaluation records the division, department
    /// and section the employee was in, and the evaluation items (EmployeeEvaluationItem) given there.
    /// </summary>
    public partial class UpdateEvaluationDataService : IUpdateEvaluationDataService
    {
        private static SqlConnection OpenConnection(string connectionString = null) => new SqlConnection(connectionString ?? AppBranchProperties.BranchAppConnection);

        /// <summary>The evaluations of the period of the type (of one employee or all) whose unit is no longer the employee's, with the employee's present unit.</summary>
        public List<EmployeeEvaluationModel> GetUpdateEvaluationData(PositionsAppraisalElementSrch search, Languages language)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationModel>("SELECT ee.EmployeeEvaluationCode, ee.EvaluationTypeCode, ee.EvaluationPeriodCode, ee.EmployeeCode, " +
                    (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, ee.DivisionCode, ee.DepartmentCode, ee.SectionCode, " +
                    "e.DivisionCode AS EmployeeDivisionCode, e.DepartmentCode AS EmployeeDepartmentCode, e.SectionCode AS EmployeeSectionCode " +
                    "FROM EmployeeEvaluation ee INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode " +
                    "WHERE ee.EvaluationTypeCode = @EvaluationTypeCode AND ee.EvaluationPeriodCode = @EvaluationPeriodCode AND (@EmployeeIdNull IS NULL OR ee.EmployeeCode = @EmployeeIdNull) " +
                    "AND (ISNULL(ee.DivisionCode, '') <> ISNULL(e.DivisionCode, '') OR ISNULL(ee.DepartmentCode, '') <> ISNULL(e.DepartmentCode, '') OR ISNULL(ee.SectionCode, '') <> ISNULL(e.SectionCode, '')) " +
                    "ORDER BY ee.EmployeeCode", new { search.EvaluationTypeCode, search.EvaluationPeriodCode, search.EmployeeIdNull }).ToList();
            }
        }

        /// <summary>Writes the evaluations' division, department and section; the rows changed.</summary>
        public int Save(List<EmployeeEvaluationModel> employeeEvaluations)
        {
            using (var connection = OpenConnection())
            {
                return employeeEvaluations.Sum(e => connection.Execute("UPDATE EmployeeEvaluation SET DivisionCode = @DivisionCode, DepartmentCode = @DepartmentCode, SectionCode = @SectionCode, " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE EmployeeEvaluationCode = @EmployeeEvaluationCode", e));
            }
        }

        /// <summary>Deletes the items given in the evaluation (it is to be made again); the rows deleted.</summary>
        public int DeleteEvaluation(int? employeeEvaluationCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Execute("DELETE FROM EmployeeEvaluationItem WHERE EmployeeEvaluationCode = @employeeEvaluationCode", new { employeeEvaluationCode });
            }
        }

        public List<EmployeeEvaluationItemModel> GetEmployeeEvaluationItem(int employeeEvaluationCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationItemModel>("SELECT * FROM EmployeeEvaluationItem WHERE EmployeeEvaluationCode = @employeeEvaluationCode", new { employeeEvaluationCode }).ToList();
            }
        }

        /// <summary>Gives every evaluation of the period of the type the division, department and section its employee is in now.</summary>
        public void UpdateEmployeeEvaluation(string connectionString, int evaluationTypeCode, int evaluationPeriodCode)
        {
            using (var connection = OpenConnection(connectionString))
            {
                connection.Execute("UPDATE ee SET ee.DivisionCode = e.DivisionCode, ee.DepartmentCode = e.DepartmentCode, ee.SectionCode = e.SectionCode " +
                    "FROM EmployeeEvaluation ee INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode " +
                    "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode", new { evaluationTypeCode, evaluationPeriodCode });
            }
        }
    }

    public partial interface IEmployeeEvaluationAppService
    {
        List<EmployeeEvaluationModel> GetByIdz(List<int?> employeeEvaluationCodes);
    }

    public partial class EmployeeEvaluationAppService
    {
        public List<EmployeeEvaluationModel> GetByIdz(List<int?> employeeEvaluationCodes)
        {
            var codes = (employeeEvaluationCodes ?? new List<int?>()).Where(c => c != null).ToList();
            if (codes.Count == 0)
                return new List<EmployeeEvaluationModel>();
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationModel>("SELECT * FROM EmployeeEvaluation WHERE EmployeeEvaluationCode IN @codes", new { codes }).ToList();
            }
        }
    }
}
