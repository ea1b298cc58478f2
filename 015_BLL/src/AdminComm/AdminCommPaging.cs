using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>One page of a query's rows: sorted by the page's columns that the model has (else the default order), with the count of all rows.</summary>
    internal static class AdminCommPaging
    {
        public static PagingResult<T> Page<T>(string connectionString, string query, string defaultOrder, object parameters, PagingRequest paging)
        {
            var columns = typeof(T).GetProperties().Select(p => p.Name).ToList();
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => columns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = " ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : defaultOrder);
            var args = new DynamicParameters(parameters);
            args.Add("skip", paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0);
            args.Add("take", paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue);
            using (var connection = new SqlConnection(connectionString))
            {
                return new PagingResult<T>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM (" + query + ") x", args),
                    Items = connection.Query<T>("SELECT * FROM (" + query + ") x" + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", args).ToList()
                };
            }
        }
    }
}
