using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using BLL.Common;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    /// <summary>
    /// The elements approved for the employees of a period of an evaluation type (table EvaluationTypeElementCategory,
    /// its elements in EvaluationTypeElementCategoryDetail); sent, they are pushed to the employees for their opinion.
    /// </summary>
    public partial class EvaluationTypeElementCategoryAppService : AppraisalTableService<EvaluationTypeElementCategoryModel>, IEvaluationTypeElementCategoryAppService
    {
        public EvaluationTypeElementCategoryAppService() : base("EvaluationTypeElementCategory", "EvaluationTypeElementCategoryCode")
        {
        }

        internal static string Name(Languages language, string alias) => alias + (language == Languages.Arabic ? ".Arabic_Name" : ".Name");

        /// <summary>One page of the approvals, of the type and period when given, with their names.</summary>
        public PagingResult<EvaluationTypeElementCategoryModel> GetAll(Languages language, EvaluationTypeEmployeeSearch search, PagingRequest paging)
        {
            var typeCode = search?.SrchEvaluationTypeCode ?? search?.EvaluationTypeCode;
            var periodCode = search?.SrchEvaluationPeriodCode ?? search?.EvaluationPeriodCode;
            var where = "WHERE (@typeCode IS NULL OR c.EvaluationTypeCode = @typeCode) AND (@periodCode IS NULL OR c.EvaluationPeriodCode = @periodCode) ";
            var sql = "SELECT c.*, " + Name(language, "t") + " AS EvaluationTypeName, " + Name(language, "p") + " AS EvaluationPeriodName FROM EvaluationTypeElementCategory c " +
                "LEFT JOIN EvaluationType t ON t.EvaluationTypeCode = c.EvaluationTypeCode LEFT JOIN EvaluationPeriod p ON p.EvaluationPeriodCode = c.EvaluationPeriodCode " + where +
                "ORDER BY c.EvaluationTypeElementCategoryCode DESC";
            var parameters = new DynamicParameters(new { typeCode, periodCode });
            if (paging != null && paging.PageSize > 0)
            {
                sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                parameters.Add("skip", (Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                parameters.Add("take", paging.PageSize);
            }
            using (var connection = OpenConnection())
            {
                return new PagingResult<EvaluationTypeElementCategoryModel>
                {
                    Items = connection.Query<EvaluationTypeElementCategoryModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeElementCategory c " + where, parameters)
                };
            }
        }

        public override EvaluationTypeElementCategoryModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model != null)
                model.EvaluationTypeElementCategoryDetails = Details(AppBranchProperties.CurrentLanguage, "d.EvaluationTypeElementCategoryCode = @id", new { id });
            return model;
        }

        private List<EvaluationTypeElementCategoryDetailModel> Details(Languages language, string where, object parameters)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeElementCategoryDetailModel>("SELECT d.EvaluationTypeElementCategoryDetailCode, d.EvaluationTypeElementCategoryCode, d.AppraisalCategoryCode, d.AppraisalElementCode, " +
                    Name(language, "ac") + " AS CategoryName, " + Name(language, "ae") + " AS ElementName, CAST(1 AS bit) AS IsSelected FROM EvaluationTypeElementCategoryDetail d " +
                    "INNER JOIN EvaluationTypeElementCategory c ON c.EvaluationTypeElementCategoryCode = d.EvaluationTypeElementCategoryCode " +
                    "LEFT JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = d.AppraisalCategoryCode LEFT JOIN AppraisalElement ae ON ae.AppraisalElementCode = d.AppraisalElementCode " +
                    "WHERE " + where + " ORDER BY d.AppraisalCategoryCode, d.AppraisalElementCode", parameters).ToList();
            }
        }

        /// <summary>Adds or updates the approval and replaces its elements with the selected ones; the approval's code (added) or rows (updated).</summary>
        public override int Save(EvaluationTypeElementCategoryModel model)
        {
            var result = base.Save(model);
            if (result <= 0)
                return result;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM EvaluationTypeElementCategoryDetail WHERE EvaluationTypeElementCategoryCode = @EvaluationTypeElementCategoryCode", model, transaction);
                    foreach (var detail in (model.EvaluationTypeElementCategoryDetails ?? new List<EvaluationTypeElementCategoryDetailModel>()).Where(d => d.IsSelected))
                        connection.Execute("INSERT INTO EvaluationTypeElementCategoryDetail (EvaluationTypeElementCategoryCode, AppraisalCategoryCode, AppraisalElementCode) VALUES (@code, @AppraisalCategoryCode, @AppraisalElementCode)",
                            new { code = model.EvaluationTypeElementCategoryCode, detail.AppraisalCategoryCode, detail.AppraisalElementCode }, transaction);
                    transaction.Commit();
                }
            }
            return result;
        }

        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                connection.Execute("DELETE FROM EvaluationTypeElementCategoryDetail WHERE EvaluationTypeElementCategoryCode = @id", new { id });
            }
            return base.Remove(id);
        }

        public List<EvaluationTypeElementCategoryDetailModel> GetEvaluationTypeElementCategoryDetail(Languages language, int? evaluationTypeCode, int? evaluationTypeElementCategoryCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeElementCategoryDetailModel>("SELECT d.EvaluationTypeElementCategoryDetailCode, @evaluationTypeElementCategoryCode AS EvaluationTypeElementCategoryCode, " +
                    "ec.AppraisalCategoryCode, ec.AppraisalElementCode, " + Name(language, "ac") + " AS CategoryName, " + Name(language, "ae") + " AS ElementName, " +
                    "CAST(CASE WHEN d.EvaluationTypeElementCategoryDetailCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected " +
                    "FROM EvaluationTypeCategory tc INNER JOIN AppraisalElementCategory ec ON ec.AppraisalCategoryCode = tc.AppraisalCategoryCode " +
                    "INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = ec.AppraisalCategoryCode INNER JOIN AppraisalElement ae ON ae.AppraisalElementCode = ec.AppraisalElementCode " +
                    "LEFT JOIN EvaluationTypeElementCategoryDetail d ON d.EvaluationTypeElementCategoryCode = @evaluationTypeElementCategoryCode AND d.AppraisalCategoryCode = ec.AppraisalCategoryCode AND d.AppraisalElementCode = ec.AppraisalElementCode " +
                    "WHERE tc.EvaluationTypeCode = @evaluationTypeCode ORDER BY ec.AppraisalCategoryCode, ec.SortNumber, ec.AppraisalElementCode",
                    new { evaluationTypeCode, evaluationTypeElementCategoryCode }).ToList();
            }
        }

        public bool CheckEvaluationTypeExistWithPeriod(EvaluationTypeElementCategoryModel model)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeElementCategory WHERE EvaluationTypeCode = @EvaluationTypeCode AND EvaluationPeriodCode = @EvaluationPeriodCode " +
                    "AND EvaluationTypeElementCategoryCode <> @code", new { model.EvaluationTypeCode, model.EvaluationPeriodCode, code = model.EvaluationTypeElementCategoryCode ?? 0 }) > 0;
            }
        }

        public bool CheckAppraisalElementExist(int appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeElementCategoryDetail WHERE AppraisalElementCode = @appraisalElementCode", new { appraisalElementCode }) > 0;
            }
        }

        public List<EvaluationTypeElementCategoryDetailModel> GetElementCategoryDetail(EvaluationTypeEmployeeSearch search) =>
            Details(AppBranchProperties.CurrentLanguage, "c.EvaluationTypeCode = @EvaluationTypeCode AND c.EvaluationPeriodCode = @EvaluationPeriodCode AND ISNULL(c.IsSentToEmployees, 0) = 1",
                new { search.EvaluationTypeCode, search.EvaluationPeriodCode });

        public List<SecurityUserModel> GetNotifiedUsers(string connectionString, int evaluationTypeCode, int evaluationPeriodCode)
        {
            List<int> employeeCodes;
            using (var connection = OpenConnection())
            {
                employeeCodes = connection.Query<int>("SELECT DISTINCT EmployeeCode FROM EmployeeEvaluation WHERE EvaluationTypeCode = @evaluationTypeCode AND EvaluationPeriodCode = @evaluationPeriodCode AND EmployeeCode IS NOT NULL",
                    new { evaluationTypeCode, evaluationPeriodCode }).ToList();
            }
            return employeeCodes.Any() ? new SecurityUserRepository(connectionString, AppBranchProperties.CurrentLanguage).GetEmployeesUsers(employeeCodes) : new List<SecurityUserModel>();
        }

        public List<SecurityUserModel> GetManger(string connectionString, int evaluationTypeCode, int evaluationPeriodCode)
        {
            var employeeCode = AppBranchProperties.CurrentUser?.EmployeeCode;
            List<int> managerCodes;
            using (var connection = OpenConnection())
            {
                managerCodes = connection.Query<int>("SELECT d.ManagerCode FROM Employee e INNER JOIN Department d ON d.DepartmentCode = e.DepartmentCode WHERE e.EmployeeCode = @employeeCode AND d.ManagerCode IS NOT NULL " +
                    "UNION SELECT s.ManagerCode FROM Employee e INNER JOIN Section s ON s.SectionCode = e.SectionCode WHERE e.EmployeeCode = @employeeCode AND s.ManagerCode IS NOT NULL",
                    new { employeeCode }).Where(c => c != employeeCode).ToList();
            }
            return managerCodes.Any() ? new SecurityUserRepository(connectionString, AppBranchProperties.CurrentLanguage).GetEmployeesUsers(managerCodes) : new List<SecurityUserModel>();
        }
    }
}
