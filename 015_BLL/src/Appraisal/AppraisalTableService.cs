using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    /// <summary>
    /// The appraisal module's tables on the branch database (the signed-in user's), read and written with Dapper.
    /// One table a model: the columns are the model's plain properties not marked [NotMapped], the key an identity
    /// column. Name and Arabic_Name, where the model has them, are what the quick search looks in and what
    /// DisplayName shows in the caller's language.
    /// </summary>
    public abstract class AppraisalTableService<TModel> where TModel : class
    {
        protected AppraisalTableService(string table, string key)
        {
            Table = table;
            Key = key;
        }

        protected string Table { get; }

        protected string Key { get; }

        protected virtual string ConnectionString => AppBranchProperties.BranchAppConnection;

        protected SqlConnection OpenConnection() => new SqlConnection(ConnectionString);

        private static readonly PropertyInfo[] Properties = typeof(TModel).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        /// <summary>The table's columns: the model's plain read/write properties not marked [NotMapped].</summary>
        protected static List<string> Columns { get; } = Properties
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsPlain(p.PropertyType) && p.GetCustomAttribute<NotMappedAttribute>() == null)
            .Select(p => p.Name).ToList();

        private static bool IsPlain(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
        }

        private static bool Has(string column) => Columns.Contains(column);

        protected static bool HasDisplayName => Properties.Any(p => p.Name == "DisplayName") && Has("Name") && Has("Arabic_Name");

        /// <summary>The select list: every column, plus DisplayName in the asked language.</summary>
        protected string SelectColumns(Languages language)
        {
            var columns = string.Join(", ", Columns.Select(c => "[" + c + "]"));
            if (HasDisplayName)
                columns += language == Languages.Arabic ? ", Arabic_Name AS DisplayName" : ", Name AS DisplayName";
            return columns;
        }

        protected string Select(Languages language) => "SELECT " + SelectColumns(language) + " FROM [" + Table + "] ";

        /// <summary>One page of the rows, filtered by the quick-search text (in Name or Arabic_Name) and sorted by the asked columns.</summary>
        public PagingResult<TModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging)
        {
            return GetPage(language, paging, search?.SrchQuickSearch, null, null);
        }

        protected PagingResult<TModel> GetPage(Languages language, PagingRequest paging, string quickSearch, string where, DynamicParameters parameters)
        {
            parameters = parameters ?? new DynamicParameters();
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(where))
                conditions.Add(where);
            var searchColumns = new[] { "Name", "Arabic_Name" }.Where(Has).ToList();
            if (!string.IsNullOrWhiteSpace(quickSearch) && searchColumns.Any())
            {
                conditions.Add("(" + string.Join(" OR ", searchColumns.Select(c => c + " LIKE @quickSearch")) + ")");
                parameters.Add("quickSearch", "%" + quickSearch.Trim() + "%");
            }
            var whereSql = conditions.Any() ? "WHERE " + string.Join(" AND ", conditions) + " " : "";

            var sorts = (paging?.Sort ?? new SortObject[0]).Where(s => s != null && (Has(s.ColumnName) || (s.ColumnName == "DisplayName" && HasDisplayName)))
                .Select(s => "[" + s.ColumnName + "]" + (s.SortDirection == SortDirection.Descending ? " DESC" : "")).ToList();
            var orderBy = "ORDER BY " + (sorts.Any() ? string.Join(", ", sorts) : "[" + Key + "]");

            using (var connection = OpenConnection())
            {
                var sql = "SELECT * FROM (" + Select(language) + whereSql + ") x " + orderBy;
                if (paging != null && paging.PageSize > 0)
                {
                    sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                    parameters.Add("skip", (Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                    parameters.Add("take", paging.PageSize);
                }
                return new PagingResult<TModel>
                {
                    Items = connection.Query<TModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM [" + Table + "] " + whereSql, parameters)
                };
            }
        }

        /// <summary>Every row, in the language of the signed-in user.</summary>
        protected List<TModel> GetList(string where = null, object parameters = null, string orderBy = null)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<TModel>(Select(AppBranchProperties.CurrentLanguage) + (where == null ? "" : "WHERE " + where + " ") +
                    "ORDER BY " + (orderBy ?? "[" + Key + "]"), parameters).ToList();
            }
        }

        public virtual TModel GetById(int id)
        {
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<TModel>(Select(AppBranchProperties.CurrentLanguage) + "WHERE [" + Key + "] = @id", new { id });
            }
        }

        /// <summary>
        /// Adds the row when its key is empty (the new key is set on the model and returned), else updates it
        /// (the rows changed are returned). Above zero means saved.
        /// </summary>
        public virtual int Save(TModel model)
        {
            var keyProperty = typeof(TModel).GetProperty(Key);
            var keyValue = keyProperty.GetValue(model);
            var columns = Columns.Where(c => c != Key).ToList();
            using (var connection = OpenConnection())
            {
                if (keyValue == null || Convert.ToInt64(keyValue) == 0)
                {
                    var code = connection.ExecuteScalar<int>("INSERT INTO [" + Table + "] (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES (" +
                        string.Join(", ", columns.Select(c => "@" + c)) + "); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                    keyProperty.SetValue(model, Convert.ChangeType(code, Nullable.GetUnderlyingType(keyProperty.PropertyType) ?? keyProperty.PropertyType));
                    return code;
                }
                // The creation columns keep what the row was added with.
                columns = columns.Where(c => c != "CreatedBy" && c != "CreationDate" && c != "CreationDateHijri").ToList();
                return connection.Execute("UPDATE [" + Table + "] SET " + string.Join(", ", columns.Select(c => "[" + c + "] = @" + c)) +
                    " WHERE [" + Key + "] = @" + Key, model);
            }
        }

        /// <summary>Deletes the row; the rows deleted (0 when it is not there).</summary>
        public virtual int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                return connection.Execute("DELETE FROM [" + Table + "] WHERE [" + Key + "] = @id", new { id });
            }
        }
    }
}
