using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Archive;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Archive.Services
{
    /// <summary>The archive tags (table ArchiveTage) of the signed-in user's branch database, with Dapper.</summary>
    public class TageService : ITageService
    {
        private const string Columns = "TageCode, Name, Arabic_Name, CreationDate, CreatedBy, ModificationDate, ModifiedBy";

        public int OperationResult { get; private set; }

        private static string Select(Languages language) =>
            "SELECT " + Columns + ", " + (language == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM ArchiveTage ";

        /// <summary>One page of the tags, filtered by the quick-search text in either name, sorted by the asked columns (else by code).</summary>
        public PagingResult<TageModel> GetTages(Languages language, QuickSearchModel search)
        {
            var where = string.IsNullOrWhiteSpace(search?.SrchQuickSearch) ? "" : "WHERE (Name LIKE @text OR Arabic_Name LIKE @text) ";
            var parameters = new DynamicParameters();
            parameters.Add("text", "%" + search?.SrchQuickSearch?.Trim() + "%");
            var paging = search?.PagingRequest;
            var allowed = new[] { "TageCode", "Name", "Arabic_Name", "DisplayName", "CreationDate" };
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(s => s != null && allowed.Contains(s.ColumnName))
                .Select(s => s.ColumnName + (s.SortDirection == SortDirection.Descending ? " DESC" : "")).ToList();
            var sql = "SELECT * FROM (" + Select(language) + where + ") t ORDER BY " + (sorts.Any() ? string.Join(", ", sorts) : "TageCode");
            if (paging != null && paging.PageSize > 0)
            {
                sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                parameters.Add("skip", (System.Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                parameters.Add("take", paging.PageSize);
            }
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return new PagingResult<TageModel>
                {
                    Items = connection.Query<TageModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM ArchiveTage " + where, parameters)
                };
            }
        }

        public List<TageModel> GetAll(Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<TageModel>(Select(language) + "ORDER BY DisplayName").ToList();
            }
        }

        public TageModel GetById(int id, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.QueryFirstOrDefault<TageModel>(Select(language) + "WHERE TageCode = @id", new { id });
            }
        }

        /// <summary>True when another tag already has the English or the Arabic name.</summary>
        public bool ValidateNameIsExist(TageModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM ArchiveTage WHERE (Name = @Name OR Arabic_Name = @Arabic_Name) AND (@TageCode IS NULL OR TageCode <> @TageCode)",
                    new { model.Name, model.Arabic_Name, model.TageCode }) > 0;
            }
        }

        /// <summary>Adds the tag (its new code goes back on the model) or updates it; OperationResult is the rows written.</summary>
        public void Save(TageModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                if (model.TageCode == null)
                {
                    model.TageCode = connection.ExecuteScalar<int?>(
                        "INSERT INTO ArchiveTage (Name, Arabic_Name, CreationDate, CreatedBy) VALUES (@Name, @Arabic_Name, @CreationDate, @CreatedBy); " +
                        "SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                    OperationResult = model.TageCode.HasValue ? 1 : 0;
                }
                else
                {
                    OperationResult = connection.Execute(
                        "UPDATE ArchiveTage SET Name = @Name, Arabic_Name = @Arabic_Name, ModificationDate = @ModificationDate, ModifiedBy = @ModifiedBy " +
                        "WHERE TageCode = @TageCode", model);
                }
            }
        }

        public void Remove(int id)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                OperationResult = connection.Execute("DELETE FROM ArchiveTage WHERE TageCode = @id", new { id });
            }
        }

        /// <summary>Every tag's English and Arabic names, in lower case.</summary>
        public List<string> GetAllTagsName()
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<TageModel>("SELECT Name, Arabic_Name FROM ArchiveTage").SelectMany(t => new[] { t.Name, t.Arabic_Name })
                    .Where(n => n != null).Select(n => n.ToLower()).Distinct().ToList();
            }
        }

        /// <summary>Adds the tags (a tag without an Arabic name takes its name for it); their new codes.</summary>
        public List<int> AddRangeTages(List<TageModel> tages)
        {
            foreach (var tage in tages)
            {
                tage.Arabic_Name = string.IsNullOrWhiteSpace(tage.Arabic_Name) ? tage.Name : tage.Arabic_Name;
                Save(tage);
            }
            return tages.Where(t => t.TageCode.HasValue).Select(t => t.TageCode.Value).ToList();
        }
    }
}
