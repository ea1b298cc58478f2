using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// A code table of the administrative communications (code, English and Arabic name and a few more columns) read and
    /// written with Dapper: the list a page at a time, one row, add, edit, and delete unless a row of another table uses it
    /// (OperationResult is then the negative number the subclass gives).
    /// </summary>
    public abstract class AdminCommTableRepository<TModel> : BaseRepository, IDisposable
    {
        protected AdminCommTableRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The table's name.</summary>
        protected abstract string Table { get; }

        /// <summary>The identity column, also the model's code property.</summary>
        protected abstract string CodeColumn { get; }

        /// <summary>The columns written by Add and Edit, named as the model's properties.</summary>
        protected virtual string[] Columns => new[] { "Name", "Arabic_Name" };

        /// <summary>The tables (and their column holding this table's code) that keep a row from being deleted, with the result for each.</summary>
        protected virtual (string Table, string Column, int Result)[] UsedBy => new (string, string, int)[0];

        protected string NameColumn => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        protected string Select => "SELECT " + CodeColumn + ", " + string.Join(", ", Columns) + ", " + NameColumn + " AS DisplayName FROM " + Table + " ";

        public List<TModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TModel>(Select + "ORDER BY " + CodeColumn).ToList();
            }
        }

        /// <summary>A page of the rows, sorted by the page's columns that the table has, else by code.</summary>
        public PagingResult<TModel> GetAll(PagingRequest paging)
        {
            var columns = new List<string>(Columns) { CodeColumn, "DisplayName" };
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => columns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : CodeColumn);
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<TModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + Table),
                    Items = connection.Query<TModel>("SELECT * FROM (" + Select + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", new { skip, take }).ToList()
                };
            }
        }

        /// <summary>Every row, by name in the repository's language (for the drop-down lists).</summary>
        protected List<TModel> GetAllByName()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TModel>(Select + "ORDER BY " + NameColumn).ToList();
            }
        }

        public TModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TModel>(Select + "WHERE " + CodeColumn + " = @id", new { id });
            }
        }

        public int Add(TModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO " + Table + " (" + string.Join(", ", Columns) + ") VALUES (" +
                    string.Join(", ", Columns.Select(c => "@" + c)) + "); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(TModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE " + Table + " SET " + string.Join(", ", Columns.Select(c => c + " = @" + c)) +
                    " WHERE " + CodeColumn + " = @" + CodeColumn, model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                foreach (var used in UsedBy)
                {
                    if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + used.Table + " WHERE " + used.Column + " = @id", new { id }) > 0)
                    {
                        OperationResult = used.Result;
                        return;
                    }
                }
                OperationResult = connection.Execute("DELETE FROM " + Table + " WHERE " + CodeColumn + " = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
