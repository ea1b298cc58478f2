using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>
    /// The categories of the positions' conditions and qualifications (table ConditionCategory), with Dapper.
    /// DisplayName is the name in the repository's language.
    /// </summary>
    public class ConditionCategoryRepository : BaseRepository, IDisposable
    {
        private static readonly string[] SortColumns = { "ConditioncategoryCode", "Name", "Arabic_Name", "DisplayName" };

        public ConditionCategoryRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT ConditioncategoryCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM ConditionCategory ";

        public List<ConditionCategoryModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConditionCategoryModel>(Select + "ORDER BY ConditioncategoryCode").ToList();
            }
        }

        /// <summary>The categories, or those whose names hold the quick search, a page at a time (by code unless the page sorts).</summary>
        public PagingResult<ConditionCategoryModel> GetAll(QuickSearchModel search, PagingRequest paging)
        {
            bool quick = search != null && search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            string where = quick ? "WHERE Name LIKE @text OR Arabic_Name LIKE @text " : string.Empty;
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "ConditioncategoryCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { text = "%" + (quick ? search.SrchQuickSearch.Trim() : string.Empty) + "%", skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<ConditionCategoryModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM ConditionCategory " + where, parameters),
                    Items = connection.Query<ConditionCategoryModel>("SELECT * FROM (" + Select + where + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        /// <summary>The categories with the given codes.</summary>
        public List<ConditionCategoryModel> GetByConditionCategoryIdz(List<int> codes)
        {
            if (codes == null || codes.Count == 0)
                return new List<ConditionCategoryModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConditionCategoryModel>(Select + "WHERE ConditioncategoryCode IN @codes ORDER BY ConditioncategoryCode", new { codes }).ToList();
            }
        }

        /// <summary>The code and the name in the repository's language of every category, for a drop-down list.</summary>
        public List<ConditionCategoryModel> GetConditionsCategorys()
        {
            return GetAll().Select(p => new ConditionCategoryModel { ConditioncategoryCode = p.ConditioncategoryCode, DisplayName = p.DisplayName }).ToList();
        }

        public ConditionCategoryModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ConditionCategoryModel>(Select + "WHERE ConditioncategoryCode = @id", new { id });
            }
        }

        public int Add(ConditionCategoryModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO ConditionCategory (Name, Arabic_Name) VALUES (@Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(ConditionCategoryModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE ConditionCategory SET Name = @Name, Arabic_Name = @Arabic_Name WHERE ConditioncategoryCode = @ConditioncategoryCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM ConditionCategory WHERE ConditioncategoryCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
