using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Logging;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>
    /// The users' sign-ins (table SecurityLoginLog) for the register history screen, with Dapper.
    /// </summary>
    public class SecurityLoginLogRepository : BaseRepository
    {
        private static readonly string[] SortColumns = { "LoginDate", "UserName", "Name", "IPAddress", "HostName", "IsSuccess" };

        public SecurityLoginLogRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT l.LoginLogCode, l.SecurityUserCode, u.UserName, " + (LanguageId == Languages.Arabic ? "u.Arabic_Name" : "u.Name") +
                    " AS Name, l.LoginDate, l.IPAddress, l.HostName, l.IsSuccess FROM SecurityLoginLog l LEFT JOIN SecurityUser u ON u.SecurityUserCode = l.SecurityUserCode ";
            }
        }

        private static string QuickWhere(bool isQuickSearch, string quickSearch)
        {
            return isQuickSearch && !string.IsNullOrWhiteSpace(quickSearch)
                ? "WHERE u.UserName LIKE @text OR u.Name LIKE @text OR u.Arabic_Name LIKE @text OR l.IPAddress LIKE @text OR l.HostName LIKE @text "
                : null;
        }

        /// <summary>
        /// The sign-ins of the user and days searched, or those matching the quick search, a page at a time,
        /// newest first unless the page asks for another order.
        /// </summary>
        public PagingResult<SecurityLoginLogModel> GetAllSecurityLoginLog(AuditActionModel search, bool isQuickSearch, string quickSearch, PagingRequest paging)
        {
            search = search ?? new AuditActionModel();
            string where = QuickWhere(isQuickSearch, quickSearch) ??
                "WHERE (@UserCode IS NULL OR l.SecurityUserCode = @UserCode) AND (@FromDate IS NULL OR l.LoginDate >= @FromDate) AND (@ToDate IS NULL OR l.LoginDate < DATEADD(day, 1, @ToDate)) ";
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "LoginDate DESC");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;

            var parameters = new DynamicParameters(search);
            parameters.Add("text", "%" + (quickSearch ?? string.Empty).Trim() + "%");
            parameters.Add("skip", skip);
            parameters.Add("take", take);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<SecurityLoginLogModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityLoginLog l LEFT JOIN SecurityUser u ON u.SecurityUserCode = l.SecurityUserCode " + where, parameters),
                    Items = connection.Query<SecurityLoginLogModel>("SELECT * FROM (" + Select + where + ") x " + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        /// <summary>
        /// The last successful sign-in of each user, or of the users matching the quick search.
        /// </summary>
        public List<SecurityLoginLogModel> RegisterHistoryLastLogin(bool isQuickSearch, string quickSearch)
        {
            string where = QuickWhere(isQuickSearch, quickSearch);
            string lastOnly = "l.IsSuccess = 1 AND l.LoginDate = (SELECT MAX(m.LoginDate) FROM SecurityLoginLog m WHERE m.SecurityUserCode = l.SecurityUserCode AND m.IsSuccess = 1) ";
            where = where == null ? "WHERE " + lastOnly : "WHERE " + lastOnly + "AND (" + where.Substring("WHERE ".Length) + ") ";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityLoginLogModel>(Select + where + "ORDER BY l.LoginDate DESC",
                    new { text = "%" + (quickSearch ?? string.Empty).Trim() + "%" }).ToList();
            }
        }
    }
}
