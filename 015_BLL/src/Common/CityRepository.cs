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
    /// The cities of the countries (table City), with Dapper. DisplayName is the name in the repository's language.
    /// The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class CityRepository : BaseRepository, IDisposable
    {
        private static readonly string[] SortColumns = { "CityCode", "CountryCode", "Name", "Arabic_Name", "DisplayName", "CountryName" };

        public CityRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT c.CityCode, c.CountryCode, c.Name, c.Arabic_Name, " + (LanguageId == Languages.Arabic ? "c.Arabic_Name" : "c.Name") + " AS DisplayName, " +
            (LanguageId == Languages.Arabic ? "n.Arabic_Name" : "n.Name") + " AS CountryName FROM City c LEFT JOIN Country n ON n.CountryCode = c.CountryCode ";

        /// <summary>The cities, or those whose names hold the quick search (and of the country searched for), a page at a time.</summary>
        public PagingResult<CityModel> GetCitiesquickSearch(CommonQuickSearchModel search, PagingRequest paging)
        {
            bool quick = search != null && search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            var conditions = new List<string>();
            if (quick)
                conditions.Add("(c.Name LIKE @text OR c.Arabic_Name LIKE @text)");
            if (search?.SrchCountryCode != null)
                conditions.Add("c.CountryCode = @country");
            string where = conditions.Count > 0 ? "WHERE " + string.Join(" AND ", conditions) + " " : string.Empty;
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "CityCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { text = "%" + (quick ? search.SrchQuickSearch.Trim() : string.Empty) + "%", country = search?.SrchCountryCode, skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<CityModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM City c " + where, parameters),
                    Items = connection.Query<CityModel>("SELECT * FROM (" + Select + where + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        /// <summary>Every city, its name in the repository's language, for a drop-down list.</summary>
        public List<LookupModel> GetCities()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT CityCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName FROM City ORDER BY LookupName").ToList();
            }
        }

        /// <summary>The cities of a country (every city when no country is given), for a drop-down list.</summary>
        public List<CityModel> GetCitiesByCountry(int? countryCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CityModel>("SELECT CityCode, CountryCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName FROM City WHERE @countryCode IS NULL OR CountryCode = @countryCode ORDER BY DisplayName", new { countryCode }).ToList();
            }
        }

        public CityModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CityModel>(Select + "WHERE c.CityCode = @id", new { id });
            }
        }

        public int Add(CityModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO City (CountryCode, Name, Arabic_Name) VALUES (@CountryCode, @Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(CityModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE City SET CountryCode = @CountryCode, Name = @Name, Arabic_Name = @Arabic_Name WHERE CityCode = @CityCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM City WHERE CityCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
