using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;
using SSTArchitectureBase.Paging;

namespace BLL.Recruitment.Services
{
    /// <summary>A recruitment service whose rows the screens save one at a time (by code) and log.</summary>
    public interface ISaveService<TModel>
    {
        int OperationResult { get; }
        TModel GetById(string id, Languages language);
        void Save(TModel model);
    }

    public partial interface IJobService : ISaveService<JobModel>
    {
        PagingResult<JobModel> GetAll(Languages language, PagingRequest paging, QuickSearchModel search);
        List<JobModel> GetJobsByCategory(int jobCategoryCode);
    }

    /// <summary>The offered positions: the positions (table Position) with their recruitment data (JobCategoryCode, JobDescriptionFileName).</summary>
    public partial class JobService
    {
        private static readonly string[] SortColumns = { "PositionCode", "Name", "Arabic_Name", "DisplayName", "JobCategoryCode" };

        public int OperationResult { get; private set; }

        private static string Select(Languages language) =>
            "SELECT p.PositionCode, p.Name, p.Arabic_Name, " + PersonalInterviewStagesService.Name(language, "p") + " AS DisplayName, p.JobCategoryCode, p.JobDescriptionFileName FROM Position p ";

        /// <summary>The positions, or those whose names hold the quick search, a page at a time.</summary>
        public PagingResult<JobModel> GetAll(Languages language, PagingRequest paging, QuickSearchModel search)
        {
            bool quick = search != null && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            string where = quick ? "WHERE p.Name LIKE @text OR p.Arabic_Name LIKE @text " : string.Empty;
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(s => SortColumns.Contains(s.ColumnName))
                .Select(s => s.ColumnName + (s.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "PositionCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { text = "%" + (quick ? search.SrchQuickSearch.Trim() : string.Empty) + "%", skip, take };
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return new PagingResult<JobModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Position p " + where, parameters),
                    Items = connection.Query<JobModel>("SELECT * FROM (" + Select(language) + where + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
        }

        public JobModel GetById(string id, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.QueryFirstOrDefault<JobModel>(Select(language) + "WHERE p.PositionCode = @id", new { id });
        }

        public List<JobModel> GetJobsByCategory(int jobCategoryCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.Query<JobModel>(Select(AppBranchProperties.CurrentLanguage) + "WHERE p.JobCategoryCode = @jobCategoryCode ORDER BY DisplayName", new { jobCategoryCode }).ToList();
        }

        /// <summary>Saves the position's recruitment data (the position itself belongs to the organisation's data); OperationResult is the rows changed.</summary>
        public void Save(JobModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                OperationResult = connection.Execute("UPDATE Position SET JobCategoryCode = @JobCategoryCode, JobDescriptionFileName = @JobDescriptionFileName WHERE PositionCode = @PositionCode", model);
        }
    }
}
