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
    /// The conditions and qualifications of the positions, by category (table Condition), with Dapper. DisplayName is the name in the repository's language.
    /// The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class ConditionRepository : BaseRepository, IDisposable
    {
        private static readonly string[] SortColumns = { "ConditionCode", "ConditioncategoryCode", "Name", "Arabic_Name", "DisplayName", "ConditionCategoryName" };

        public ConditionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT c.ConditionCode, c.ConditioncategoryCode, c.Name, c.Arabic_Name, " + (LanguageId == Languages.Arabic ? "c.Arabic_Name" : "c.Name") + " AS DisplayName, " +
            (LanguageId == Languages.Arabic ? "n.Arabic_Name" : "n.Name") + " AS ConditionCategoryName FROM Condition c LEFT JOIN ConditionCategory n ON n.ConditioncategoryCode = c.ConditioncategoryCode ";

        /// <summary>The conditions, or those whose names hold the quick search (and of the category searched for), a page at a time.</summary>
        public PagingResult<ConditionModel> GetConditionQuickSearch(CommonQuickSearchModel search, PagingRequest paging)
        {
            bool quick = search != null && search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            var conditions = new List<string>();
            if (quick)
                conditions.Add("(c.Name LIKE @text OR c.Arabic_Name LIKE @text)");
            if (search?.SrchConditioncategoryCode != null)
                conditions.Add("c.ConditioncategoryCode = @category");
            string where = conditions.Count > 0 ? "WHERE " + string.Join(" AND ", conditions) + " " : string.Empty;
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "ConditionCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { text = "%" + (quick ? search.SrchQuickSearch.Trim() : string.Empty) + "%", category = search?.SrchConditioncategoryCode, skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<ConditionModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Condition c " + where, parameters),
                    Items = connection.Query<ConditionModel>("SELECT * FROM (" + Select + where + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        /// <summary>Every condition, its name in the repository's language, for a drop-down list.</summary>
        public List<LookupModel> GetConditions()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT ConditionCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName FROM Condition ORDER BY LookupName").ToList();
            }
        }

        public ConditionModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ConditionModel>(Select + "WHERE c.ConditionCode = @id", new { id });
            }
        }

        public int Add(ConditionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO Condition (ConditioncategoryCode, Name, Arabic_Name) VALUES (@ConditioncategoryCode, @Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(ConditionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE Condition SET ConditioncategoryCode = @ConditioncategoryCode, Name = @Name, Arabic_Name = @Arabic_Name WHERE ConditionCode = @ConditionCode", model);
            }
        }

        /// <summary>Deletes the condition; OperationResult is -1 (nothing deleted) while a position still asks for it.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM PositionCondition WHERE ConditionCode = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("DELETE FROM Condition WHERE ConditionCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
