using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>The country screen's part: the list a page at a time, one country, add, edit and delete.</summary>
    public partial class CountryRepository
    {
        private static readonly string[] CountrySortColumns = { "CountryCode", "Name", "Arabic_Name", "DisplayName" };

        private string CountrySelect =>
            "SELECT CountryCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM Country ";

        /// <summary>The countries, or those whose names hold the quick search, a page at a time (by code unless the page sorts).</summary>
        public PagingResult<CountryModel> GetAll(QuickSearchModel search, PagingRequest paging)
        {
            bool quick = search != null && search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            string where = quick ? "WHERE Name LIKE @text OR Arabic_Name LIKE @text " : string.Empty;
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => CountrySortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "CountryCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { text = "%" + (quick ? search.SrchQuickSearch.Trim() : string.Empty) + "%", skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<CountryModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Country " + where, parameters),
                    Items = connection.Query<CountryModel>("SELECT * FROM (" + CountrySelect + where + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        public CountryModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CountryModel>(CountrySelect + "WHERE CountryCode = @id", new { id });
            }
        }

        public int Add(CountryModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO Country (Name, Arabic_Name) VALUES (@Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(CountryModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE Country SET Name = @Name, Arabic_Name = @Arabic_Name WHERE CountryCode = @CountryCode", model);
            }
        }

        /// <summary>Deletes the country; OperationResult is -1 (nothing deleted) while cities still belong to it.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM City WHERE CountryCode = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("DELETE FROM Country WHERE CountryCode = @id", new { id });
            }
        }
    }
}
