using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Logging;
using Newtonsoft.Json;
using SSTArchitectureBase.Paging;

namespace BLL.Logging
{
    /// <summary>
    /// The AuditData table of the logging database on SQL Server, written and read with Dapper. The record
    /// before and after a change is stored as JSON, with the name of its type as the table name.
    /// </summary>
    public class AuditingDataRepository : BaseRepository
    {
        private static readonly string[] SortColumns = { "LogDate", "AuditType", "TableName", "UserCode", "MenuCode", "UserDescription", "MenuDescription" };

        public AuditingDataRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// Writes one entry; <paramref name="entityCode"/> is the code of the changed record where the caller
        /// knows it (0 otherwise).
        /// </summary>
        public void Log(AuditDataModel model, int entityCode)
        {
            model.AuditCode = Guid.NewGuid();
            model.EntityCode = entityCode;
            model.OldValues = model.OldEntity == null ? null : JsonConvert.SerializeObject(model.OldEntity);
            model.NewValues = model.NewEntity == null ? null : JsonConvert.SerializeObject(model.NewEntity);
            model.TableName = (model.NewEntity ?? model.OldEntity)?.GetType().Name;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO AuditData (AuditCode, AuditType, Remarks, RemarksAr, OldValues, NewValues, TableName, UserCode, MenuCode, LogDate, " +
                    "UserDescription, UserDescriptionAr, MenuDescription, MenuDescriptionAr, IPAddress, UserNameWin, EntityCode) VALUES (@AuditCode, @AuditType, " +
                    "@Remarks, @RemarksAr, @OldValues, @NewValues, @TableName, @UserCode, @MenuCode, @LogDate, @UserDescription, @UserDescriptionAr, " +
                    "@MenuDescription, @MenuDescriptionAr, @IPAddress, @UserNameWin, @EntityCode)",
                    new
                    {
                        model.AuditCode, AuditType = (int)model.AuditType, model.Remarks, model.RemarksAr, model.OldValues, model.NewValues, model.TableName,
                        model.UserCode, model.MenuCode, model.LogDate, model.UserDescription, model.UserDescriptionAr, model.MenuDescription,
                        model.MenuDescriptionAr, model.IPAddress, model.UserNameWin, model.EntityCode
                    });
            }
        }

        private const string Columns = "AuditCode, AuditType, Remarks, RemarksAr, OldValues, NewValues, TableName, UserCode, MenuCode, LogDate, " +
            "UserDescription, UserDescriptionAr, MenuDescription, MenuDescriptionAr, IPAddress, UserNameWin, EntityCode";

        /// <summary>
        /// One page of the entries that match the search, latest first unless the page asks for another order.
        /// </summary>
        public PagingResult<AuditDataModel> GetLogs(AuditDataSearch search, PagingRequest paging)
        {
            search = search ?? new AuditDataSearch();
            const string where = "WHERE (@MenuCode IS NULL OR MenuCode = @MenuCode) AND (@AuditType IS NULL OR AuditType = @AuditType) " +
                "AND (@TableName IS NULL OR @TableName = '' OR TableName = @TableName) AND (@UserCode IS NULL OR UserCode = @UserCode) " +
                "AND (@FromDate IS NULL OR LogDate >= @FromDate) AND (@ToDate IS NULL OR LogDate < DATEADD(day, 1, @ToDate)) ";
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "LogDate DESC");
            int pageSize = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var param = new DynamicParameters(search);
            param.Add("skip", skip);
            param.Add("take", pageSize);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<AuditDataModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AuditData " + where, param),
                    Items = connection.Query<AuditDataModel>("SELECT " + Columns + " FROM AuditData " + where + orderBy +
                        " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", param).ToList()
                };
            }
        }

        public AuditDataModel GetLog(Guid id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<AuditDataModel>("SELECT " + Columns + " FROM AuditData WHERE AuditCode = @id", new { id });
            }
        }
    }
}
