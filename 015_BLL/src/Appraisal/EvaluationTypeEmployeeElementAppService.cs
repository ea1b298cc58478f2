using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    /// <summary>
    /// An employee's opinion on the elements pushed to him for a period of an evaluation type (table
    /// EvaluationTypeEmployeeElement, the elements in EvaluationTypeEmployeeElementDetail), then the final elements
    /// (EvaluationTypeEmployeeElementFinalDetail) and their evaluation.
    /// </summary>
    public partial class EvaluationTypeEmployeeElementAppService : AppraisalTableService<EvaluationTypeEmployeeElementModel>, IEvaluationTypeEmployeeElementAppService
    {
        public EvaluationTypeEmployeeElementAppService() : base("EvaluationTypeEmployeeElement", "EvaluationTypeEmployeeElementCode")
        {
        }

        private static string Name(Languages language, string alias) => EvaluationTypeElementCategoryAppService.Name(language, alias);

        /// <summary>One page of the rows: of the employee when given, of the type and period when given; the final screen lists those sent to the manager.</summary>
        public PagingResult<EvaluationTypeEmployeeElementModel> GetAll(Languages language, EvaluationTypeEmployeeSearch search, PagingRequest paging)
        {
            search = search ?? new EvaluationTypeEmployeeSearch();
            var where = "WHERE (@EmployeeId IS NULL OR x.EmployeeCode = @EmployeeId) AND (@typeCode IS NULL OR x.EvaluationTypeCode = @typeCode) " +
                "AND (@periodCode IS NULL OR x.EvaluationPeriodCode = @periodCode) " + (search.isFromFinal ? "AND ISNULL(x.IsSentToManger, 0) = 1 " : "");
            var parameters = new DynamicParameters(new { search.EmployeeId, typeCode = search.SrchEvaluationTypeCode ?? search.EvaluationTypeCode, periodCode = search.SrchEvaluationPeriodCode ?? search.EvaluationPeriodCode });
            var sql = "SELECT x.*, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " + Name(language, "t") + " AS EvaluationTypeName, " +
                Name(language, "p") + " AS EvaluationPeriodName FROM EvaluationTypeEmployeeElement x LEFT JOIN Employee e ON e.EmployeeCode = x.EmployeeCode " +
                "LEFT JOIN EvaluationType t ON t.EvaluationTypeCode = x.EvaluationTypeCode LEFT JOIN EvaluationPeriod p ON p.EvaluationPeriodCode = x.EvaluationPeriodCode " + where +
                "ORDER BY x.EvaluationTypeEmployeeElementCode DESC";
            if (paging != null && paging.PageSize > 0)
            {
                sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                parameters.Add("skip", (Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                parameters.Add("take", paging.PageSize);
            }
            using (var connection = OpenConnection())
            {
                return new PagingResult<EvaluationTypeEmployeeElementModel>
                {
                    Items = connection.Query<EvaluationTypeEmployeeElementModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeEmployeeElement x " + where, parameters)
                };
            }
        }

        /// <summary>The row with its details and final details (names in the reader's language); an empty row when there is none.</summary>
        public override EvaluationTypeEmployeeElementModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model == null)
                return new EvaluationTypeEmployeeElementModel();
            var search = new EvaluationTypeEmployeeSearch { Id = id };
            model.EvaluationTypeEmployeeElementDetails = GetEvaluationTypeEmployeeElementDetail(AppBranchProperties.CurrentLanguage, search);
            model.EvaluationTypeEmployeeElementFinalDetails = GetEmployeeEvaluationEvaluateFinal(AppBranchProperties.CurrentLanguage, search);
            return model;
        }

        /// <summary>Adds or updates the row (of the signed-in employee when it names none) and replaces its details and final details; the row's code (added) or rows (updated).</summary>
        public override int Save(EvaluationTypeEmployeeElementModel model)
        {
            if (model.EmployeeCode == 0)
                model.EmployeeCode = AppBranchProperties.CurrentUser?.EmployeeCode ?? 0;
            var result = base.Save(model);
            if (result > 0)
            {
                SaveDetails(model, true);
                SaveDetails(model, false);
            }
            return result;
        }

        /// <summary>Updates the row (or adds it) and replaces its final details; the rows written.</summary>
        public int SaveElementFinalDetail(EvaluationTypeEmployeeElementModel model)
        {
            var result = base.Save(model);
            if (result > 0)
                SaveDetails(model, false);
            return result;
        }

        private void SaveDetails(EvaluationTypeEmployeeElementModel model, bool opinion)
        {
            var code = model.EvaluationTypeEmployeeElementCode;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    if (opinion)
                    {
                        connection.Execute("DELETE FROM EvaluationTypeEmployeeElementDetail WHERE EvaluationTypeEmployeeElementCode = @code", new { code }, transaction);
                        foreach (var d in model.EvaluationTypeEmployeeElementDetails ?? new List<EvaluationTypeEmployeeElementDetailModel>())
                            connection.Execute("INSERT INTO EvaluationTypeEmployeeElementDetail (EvaluationTypeEmployeeElementCode, AppraisalCategoryCode, AppraisalElementCode, TargetValue, Comment, IsApproved) " +
                                "VALUES (@code, @AppraisalCategoryCode, @AppraisalElementCode, @TargetValue, @Comment, @IsApproved)",
                                new { code, d.AppraisalCategoryCode, d.AppraisalElementCode, d.TargetValue, d.Comment, d.IsApproved }, transaction);
                    }
                    else
                    {
                        connection.Execute("DELETE FROM EvaluationTypeEmployeeElementFinalDetail WHERE EvaluationTypeEmployeeElementCode = @code", new { code }, transaction);
                        foreach (var d in model.EvaluationTypeEmployeeElementFinalDetails ?? new List<EvaluationTypeEmployeeElementFinalDetailModel>())
                            connection.Execute("INSERT INTO EvaluationTypeEmployeeElementFinalDetail (EvaluationTypeEmployeeElementCode, AppraisalCategoryCode, AppraisalElementCode, TargetValue, ActualValue, NewActualValue, Comment, IsApproved) " +
                                "VALUES (@code, @AppraisalCategoryCode, @AppraisalElementCode, @TargetValue, @ActualValue, @NewActualValue, @Comment, @IsApproved)",
                                new { code, d.AppraisalCategoryCode, d.AppraisalElementCode, d.TargetValue, d.ActualValue, d.NewActualValue, d.Comment, d.IsApproved }, transaction);
                    }
                    transaction.Commit();
                }
            }
        }

        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                connection.Execute("DELETE FROM EvaluationTypeEmployeeElementDetail WHERE EvaluationTypeEmployeeElementCode = @id", new { id });
                connection.Execute("DELETE FROM EvaluationTypeEmployeeElementFinalDetail WHERE EvaluationTypeEmployeeElementCode = @id", new { id });
            }
            return base.Remove(id);
        }

        private static int? EmployeeOf(EvaluationTypeEmployeeSearch search) => search.EmployeeId ?? AppBranchProperties.CurrentUser?.EmployeeCode;

        public EvaluationTypeEmployeeElementModel GetEvaluationTypeEmployeeElement(EvaluationTypeEmployeeSearch search)
        {
            int? code;
            using (var connection = OpenConnection())
            {
                code = connection.ExecuteScalar<int?>("SELECT MAX(EvaluationTypeEmployeeElementCode) FROM EvaluationTypeEmployeeElement WHERE EmployeeCode = @employeeCode " +
                    "AND EvaluationTypeCode = @EvaluationTypeCode AND EvaluationPeriodCode = @EvaluationPeriodCode", new { employeeCode = EmployeeOf(search), search.EvaluationTypeCode, search.EvaluationPeriodCode });
            }
            return code.HasValue ? GetById(code.Value) : null;
        }

        public bool CheckEvaluationTypeExistWithPeriod(EvaluationTypeEmployeeElementModel model)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeEmployeeElement WHERE EmployeeCode = @employeeCode AND EvaluationTypeCode = @EvaluationTypeCode " +
                    "AND EvaluationPeriodCode = @EvaluationPeriodCode AND EvaluationTypeEmployeeElementCode <> @code",
                    new { employeeCode = model.EmployeeCode != 0 ? model.EmployeeCode : AppBranchProperties.CurrentUser?.EmployeeCode, model.EvaluationTypeCode, model.EvaluationPeriodCode, code = model.EvaluationTypeEmployeeElementCode ?? 0 }) > 0;
            }
        }

        public bool CheckEmpCanAddOpinionEvaluationElement(int evaluationTypeCode, int evaluationPeriodCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeElementCategory WHERE EvaluationTypeCode = @evaluationTypeCode AND EvaluationPeriodCode = @evaluationPeriodCode " +
                    "AND ISNULL(IsSentToEmployees, 0) = 1", new { evaluationTypeCode, evaluationPeriodCode }) > 0;
            }
        }

        public bool GetCheckApraisalElementNotApproved(int appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeEmployeeElementDetail d INNER JOIN EvaluationTypeEmployeeElement x ON x.EvaluationTypeEmployeeElementCode = d.EvaluationTypeEmployeeElementCode " +
                    "WHERE d.AppraisalElementCode = @appraisalElementCode AND x.ApprovedByTypeCode IS NULL", new { appraisalElementCode }) == 0;
            }
        }

        private static string DetailNames(Languages language) =>
            Name(language, "ac") + " AS CategoryName, " + Name(language, "ae") + " AS ElementName, " + Name(language, "ae") + " AS ElementDescription ";

        private static string DetailJoins(string alias) =>
            "LEFT JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = " + alias + ".AppraisalCategoryCode LEFT JOIN AppraisalElement ae ON ae.AppraisalElementCode = " + alias + ".AppraisalElementCode ";

        public List<EvaluationTypeEmployeeElementDetailModel> GetEvaluationTypeEmployeeElementDetail(Languages language, EvaluationTypeEmployeeSearch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeEmployeeElementDetailModel>("SELECT d.EvaluationTypeEmployeeElementDetailCode, d.EvaluationTypeEmployeeElementCode, d.AppraisalCategoryCode, d.AppraisalElementCode, " +
                    "d.TargetValue, d.Comment, ISNULL(d.IsApproved, 0) AS IsApproved, " + DetailNames(language) + "FROM EvaluationTypeEmployeeElementDetail d " + DetailJoins("d") +
                    "WHERE d.EvaluationTypeEmployeeElementCode = @Id ORDER BY d.AppraisalCategoryCode, d.AppraisalElementCode", new { search.Id }).ToList();
            }
        }

        /// <summary>The final details of row search.Id as opinion rows (the element screens' grid).</summary>
        public List<EvaluationTypeEmployeeElementDetailModel> GetEvaluationTypeEmployeeElementFinalDetail(Languages language, EvaluationTypeEmployeeSearch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeEmployeeElementDetailModel>("SELECT d.EvaluationTypeEmployeeElementCode, d.AppraisalCategoryCode, d.AppraisalElementCode, " +
                    "d.TargetValue, d.Comment, ISNULL(d.IsApproved, 0) AS IsApproved, " + DetailNames(language) + "FROM EvaluationTypeEmployeeElementFinalDetail d " + DetailJoins("d") +
                    "WHERE d.EvaluationTypeEmployeeElementCode = @Id ORDER BY d.AppraisalCategoryCode, d.AppraisalElementCode", new { search.Id }).ToList();
            }
        }

        public List<EvaluationTypeEmployeeElementDetailModel> GetEvaluationTypeEmployeeElementFinalDetailLst(Languages language, EvaluationTypeEmployeeSearch search) =>
            GetEvaluationTypeEmployeeElementFinalDetail(language, search);

        public List<EvaluationTypeEmployeeElementFinalDetailModel> GetEmployeeEvaluationEvaluateFinal(Languages language, EvaluationTypeEmployeeSearch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeEmployeeElementFinalDetailModel>("SELECT d.FinalDetailCode, d.EvaluationTypeEmployeeElementCode, d.AppraisalCategoryCode, d.AppraisalElementCode, " +
                    "d.TargetValue, d.ActualValue, d.NewActualValue, d.Comment, ISNULL(d.IsApproved, 0) AS IsApproved, " + DetailNames(language) + "FROM EvaluationTypeEmployeeElementFinalDetail d " + DetailJoins("d") +
                    "WHERE d.EvaluationTypeEmployeeElementCode = @Id ORDER BY d.AppraisalCategoryCode, d.AppraisalElementCode", new { search.Id }).ToList();
            }
        }

        public List<EvaluationTypeEmployeeElementFinalDetailModel> GetElementFinalDetailForEmployee(EvaluationTypeEmployeeSearch search)
        {
            var row = GetEvaluationTypeEmployeeElement(search);
            return row?.EvaluationTypeEmployeeElementFinalDetails ?? new List<EvaluationTypeEmployeeElementFinalDetailModel>();
        }

        public List<int> GetElementFinalLst(EvaluationTypeEmployeeSearch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT AppraisalElementCode FROM EvaluationTypeEmployeeElementFinalDetail WHERE EvaluationTypeEmployeeElementCode = @Id", new { search.Id }).ToList();
            }
        }

        public List<int> GetEmployeeElementDetailLst(EvaluationTypeEmployeeSearch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT AppraisalElementCode FROM EvaluationTypeEmployeeElementDetail WHERE EvaluationTypeEmployeeElementCode = @Id", new { search.Id }).ToList();
            }
        }

        public List<int> GetEvaluationTypeElementCategoryDetailElements(EvaluationTypeEmployeeSearch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT d.AppraisalElementCode FROM EvaluationTypeElementCategoryDetail d INNER JOIN EvaluationTypeElementCategory c ON c.EvaluationTypeElementCategoryCode = d.EvaluationTypeElementCategoryCode " +
                    "WHERE c.EvaluationTypeCode = @EvaluationTypeCode AND c.EvaluationPeriodCode = @EvaluationPeriodCode AND ISNULL(c.IsSentToEmployees, 0) = 1",
                    new { search.EvaluationTypeCode, search.EvaluationPeriodCode }).ToList();
            }
        }

        public List<int> GetEvaluationCategoryForManager(int evaluationTypeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT tc.AppraisalCategoryCode FROM EvaluationTypeCategory tc INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = tc.AppraisalCategoryCode " +
                    "WHERE tc.EvaluationTypeCode = @evaluationTypeCode AND ISNULL(ac.IsForManager, 0) = 1", new { evaluationTypeCode }).ToList();
            }
        }

        public NotifEvaluationStageModel GetNotifEvaluationStageById(int id)
        {
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<NotifEvaluationStageModel>("SELECT NotifEvaluationStageCode, Name, Arabic_Name, ISNULL(IsSendToHr, 0) AS IsSendToHr FROM NotifEvaluationStage " +
                    "WHERE NotifEvaluationStageCode = @id", new { id }) ?? new NotifEvaluationStageModel { NotifEvaluationStageCode = id };
            }
        }
    }
}
