using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    /// <summary>PARTIAL: the members other screens call go in their own part.</summary>
    public partial interface IEvaluationTypeAppService
    {
        EvaluationTypeModel GetById(int id);
        PagingResult<EvaluationPeriodModel> GetEvaluationPeriod(QuickSearchModel search, int? evaluationTypeCode, Languages language, int? evaluationYear, PagingRequest paging);
        List<EvaluationPeriodModel> GetEvaluationPeriod(int evaluationTypeCode, Languages language, int? evaluationYear);
        List<EvaluationPeriodModel> GetCurrentEvaluationPeriod(int evaluationTypeCode, Languages language);
        List<EvaluationPeriodModel> GetFinishedEvaluationPeriod(int evaluationTypeCode, int count, Languages language);
        List<EvaluationPeriodModel> GetOpenEvaluationPeriod(int evaluationTypeCode, Languages language);
        EvaluationPeriodModel GetEvaluationPeriodById(int evaluationPeriodCode);
        int EvaluationTypePeriodCount(int evaluationTypeCode);
        int SaveEvaluationPeriod(EvaluationPeriodModel model);
        int RemoveEvaluationPeriod(int evaluationPeriodCode);
    }

    /// <summary>
    /// The evaluation types (table EvaluationType) and their periods (table EvaluationPeriod, with the months each
    /// period evaluates in EvaluationPeriodMonth).
    /// </summary>
    public partial class EvaluationTypeAppService : AppraisalTableService<EvaluationTypeModel>, IEvaluationTypeAppService
    {
        public EvaluationTypeAppService() : base("EvaluationType", "EvaluationTypeCode")
        {
        }

        private static string PeriodSelect(Languages language) =>
            "SELECT EvaluationPeriodCode, EvaluationTypeCode, Name, Arabic_Name, " + (language == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName, " +
            "PeriodFromDate, PeriodToDate, PeriodFromDateHijri, PeriodToDateHijri, IsClosed, CreatedBy, CreationDate, ModifiedBy, ModificationDate FROM EvaluationPeriod ";

        private List<EvaluationPeriodModel> Periods(Languages language, string where, object parameters)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationPeriodModel>(PeriodSelect(language) + "WHERE " + where + " ORDER BY PeriodFromDate", parameters).ToList();
            }
        }

        /// <summary>One page of the periods, of one type or all, of the year (by the period's start) or all, filtered by the quick-search text.</summary>
        public PagingResult<EvaluationPeriodModel> GetEvaluationPeriod(QuickSearchModel search, int? evaluationTypeCode, Languages language, int? evaluationYear, PagingRequest paging)
        {
            var parameters = new DynamicParameters(new { evaluationTypeCode, evaluationYear, quickSearch = "%" + (search?.SrchQuickSearch ?? "").Trim() + "%" });
            var where = "WHERE (@evaluationTypeCode IS NULL OR EvaluationTypeCode = @evaluationTypeCode) AND (@evaluationYear IS NULL OR YEAR(PeriodFromDate) = @evaluationYear) " +
                "AND (Name LIKE @quickSearch OR Arabic_Name LIKE @quickSearch) ";
            using (var connection = OpenConnection())
            {
                var sql = PeriodSelect(language) + where + "ORDER BY PeriodFromDate DESC";
                if (paging != null && paging.PageSize > 0)
                {
                    sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                    parameters.Add("skip", (Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                    parameters.Add("take", paging.PageSize);
                }
                return new PagingResult<EvaluationPeriodModel>
                {
                    Items = connection.Query<EvaluationPeriodModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationPeriod " + where, parameters)
                };
            }
        }

        public List<EvaluationPeriodModel> GetEvaluationPeriod(int evaluationTypeCode, Languages language, int? evaluationYear) =>
            Periods(language, "EvaluationTypeCode = @evaluationTypeCode AND (@evaluationYear IS NULL OR YEAR(PeriodFromDate) = @evaluationYear)", new { evaluationTypeCode, evaluationYear });

        /// <summary>The periods of the type that today falls in.</summary>
        public List<EvaluationPeriodModel> GetCurrentEvaluationPeriod(int evaluationTypeCode, Languages language) =>
            Periods(language, "EvaluationTypeCode = @evaluationTypeCode AND CAST(GETDATE() AS date) BETWEEN PeriodFromDate AND PeriodToDate", new { evaluationTypeCode });

        /// <summary>The last periods of the type that have ended, at most count of them, the latest first.</summary>
        public List<EvaluationPeriodModel> GetFinishedEvaluationPeriod(int evaluationTypeCode, int count, Languages language) =>
            Periods(language, "EvaluationTypeCode = @evaluationTypeCode AND PeriodToDate < CAST(GETDATE() AS date)", new { evaluationTypeCode })
                .OrderByDescending(p => p.PeriodToDate).Take(count).ToList();

        /// <summary>The periods of the type not closed yet.</summary>
        public List<EvaluationPeriodModel> GetOpenEvaluationPeriod(int evaluationTypeCode, Languages language) =>
            Periods(language, "EvaluationTypeCode = @evaluationTypeCode AND ISNULL(IsClosed, 0) = 0", new { evaluationTypeCode });

        public EvaluationPeriodModel GetEvaluationPeriodById(int evaluationPeriodCode)
        {
            var period = Periods(ERPWeb.Helper.AppBranchProperties.CurrentLanguage, "EvaluationPeriodCode = @evaluationPeriodCode", new { evaluationPeriodCode }).FirstOrDefault();
            if (period != null)
            {
                using (var connection = OpenConnection())
                {
                    period.EvaluationPeriodMonths = connection.Query<EvaluationPeriodMonthModel>(
                        "SELECT EvaluationPeriodCode, [Year], [Month] FROM EvaluationPeriodMonth WHERE EvaluationPeriodCode = @evaluationPeriodCode ORDER BY [Year], [Month]",
                        new { evaluationPeriodCode }).ToList();
                }
            }
            return period;
        }

        public int EvaluationTypePeriodCount(int evaluationTypeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationPeriod WHERE EvaluationTypeCode = @evaluationTypeCode", new { evaluationTypeCode });
            }
        }

        /// <summary>
        /// Adds or updates the period with its months. -1 when its dates overlap another period of the type, -2 when
        /// one of its months is another period's; else the rows written (0 for an edit that changed nothing).
        /// </summary>
        public int SaveEvaluationPeriod(EvaluationPeriodModel model)
        {
            var months = model.EvaluationPeriodMonths ?? new List<EvaluationPeriodMonthModel>();
            using (var connection = OpenConnection())
            {
                var others = new { model.EvaluationTypeCode, code = model.EvaluationPeriodCode ?? 0, model.PeriodFromDate, model.PeriodToDate };
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationPeriod WHERE EvaluationTypeCode = @EvaluationTypeCode AND EvaluationPeriodCode <> @code " +
                    "AND PeriodFromDate <= @PeriodToDate AND PeriodToDate >= @PeriodFromDate", others) > 0)
                    return -1;
                var taken = connection.Query<EvaluationPeriodMonthModel>("SELECT m.[Year], m.[Month] FROM EvaluationPeriodMonth m INNER JOIN EvaluationPeriod p ON p.EvaluationPeriodCode = m.EvaluationPeriodCode " +
                    "WHERE p.EvaluationTypeCode = @EvaluationTypeCode AND p.EvaluationPeriodCode <> @code", others).ToList();
                if (months.Any(m => taken.Any(t => t.Year == m.Year && t.Month == m.Month)))
                    return -2;

                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int rows;
                    if (model.EvaluationPeriodCode == null)
                    {
                        model.EvaluationPeriodCode = connection.ExecuteScalar<int>("INSERT INTO EvaluationPeriod (EvaluationTypeCode, Name, Arabic_Name, PeriodFromDate, PeriodToDate, " +
                            "PeriodFromDateHijri, PeriodToDateHijri, IsClosed, CreatedBy, CreationDate) VALUES (@EvaluationTypeCode, @Name, @Arabic_Name, @PeriodFromDate, @PeriodToDate, " +
                            "@PeriodFromDateHijri, @PeriodToDateHijri, @IsClosed, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model, transaction);
                        rows = 1;
                    }
                    else
                        rows = connection.Execute("UPDATE EvaluationPeriod SET Name = @Name, Arabic_Name = @Arabic_Name, PeriodFromDate = @PeriodFromDate, PeriodToDate = @PeriodToDate, " +
                            "PeriodFromDateHijri = @PeriodFromDateHijri, PeriodToDateHijri = @PeriodToDateHijri, IsClosed = @IsClosed, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate " +
                            "WHERE EvaluationPeriodCode = @EvaluationPeriodCode", model, transaction);
                    connection.Execute("DELETE FROM EvaluationPeriodMonth WHERE EvaluationPeriodCode = @EvaluationPeriodCode", new { model.EvaluationPeriodCode }, transaction);
                    foreach (var month in months)
                        connection.Execute("INSERT INTO EvaluationPeriodMonth (EvaluationPeriodCode, [Year], [Month]) VALUES (@EvaluationPeriodCode, @Year, @Month)",
                            new { model.EvaluationPeriodCode, month.Year, month.Month }, transaction);
                    transaction.Commit();
                    return rows;
                }
            }
        }

        /// <summary>Deletes the period with its months; 0 when an evaluation was made in it.</summary>
        public int RemoveEvaluationPeriod(int evaluationPeriodCode)
        {
            using (var connection = OpenConnection())
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeEvaluation WHERE EvaluationPeriodCode = @evaluationPeriodCode", new { evaluationPeriodCode }) > 0)
                    return 0;
                connection.Execute("DELETE FROM EvaluationPeriodMonth WHERE EvaluationPeriodCode = @evaluationPeriodCode", new { evaluationPeriodCode });
                return connection.Execute("DELETE FROM EvaluationPeriod WHERE EvaluationPeriodCode = @evaluationPeriodCode", new { evaluationPeriodCode });
            }
        }
    }
}
