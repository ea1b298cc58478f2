using System;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Logging;
using SSTArchitectureBase.Paging;

namespace BLL.Logging
{
    /// <summary>
    /// Reads the users' audited actions (table AuditData of the logging database, written by
    /// AuditingDataRepository.Log) for the system monitoring screen, a page at a time, with Dapper.
    /// </summary>
    public class AuditingRepository : BaseRepository
    {
        private static readonly string[] SortColumns = { "LogDate", "AuditType", "TableName", "UserCode", "MenuCode", "UserDescription", "MenuDescription", "IPAddress" };

        public AuditingRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The actions of the menu, user, kind and days searched, or, for a quick search, those whose remarks,
        /// user, menu or address hold the text; newest first unless the page asks for another order.
        /// </summary>
        public PagingResult<AuditDataModel> GetAllAuditActions(AuditActionModel search, bool isQuickSearch, string quickSearch, PagingRequest paging)
        {
            search = search ?? new AuditActionModel();
            bool quick = isQuickSearch && !string.IsNullOrWhiteSpace(quickSearch);
            string where = quick
                ? "WHERE Remarks LIKE @text OR RemarksAr LIKE @text OR UserDescription LIKE @text OR UserDescriptionAr LIKE @text OR MenuDescription LIKE @text OR MenuDescriptionAr LIKE @text OR IPAddress LIKE @text "
                : "WHERE (@MenuCode IS NULL OR MenuCode = @MenuCode) AND (@UserCode IS NULL OR UserCode = @UserCode) AND (@AuditType IS NULL OR AuditType = @AuditType) " +
                  "AND (@FromDate IS NULL OR LogDate >= @FromDate) AND (@ToDate IS NULL OR LogDate < DATEADD(day, 1, @ToDate)) ";
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "LogDate DESC");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;

            var parameters = new DynamicParameters(search);
            parameters.Add("text", "%" + (quickSearch ?? string.Empty).Trim() + "%");
            parameters.Add("skip", skip);
            parameters.Add("take", take);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<AuditDataModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AuditData " + where, parameters),
                    Items = connection.Query<AuditDataModel>(
                        "SELECT AuditCode, AuditType, Remarks, RemarksAr, TableName, UserCode, MenuCode, LogDate, UserDescription, UserDescriptionAr, " +
                        "MenuDescription, MenuDescriptionAr, IPAddress, UserNameWin, EntityCode FROM AuditData " + where + orderBy +
                        " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }
    }
}
