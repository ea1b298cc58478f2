using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// What the workflow's requests share: the last closed payroll period (table Closing) and the log of the
    /// notification mails (EmailNotificationLog), with Dapper. The class is partial: an area that needs more
    /// of it adds its own part.
    /// </summary>
    public partial class CommonRepository : BaseRepository, IDisposable
    {
        public CommonRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The last closed period: the highest month of the highest year; a new ClosingModel when none is closed.</summary>
        public ClosingModel GetMaxClosingYearMonth()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ClosingModel>(
                    "SELECT TOP 1 PYear, Period FROM [dbo].[Closing] ORDER BY PYear DESC, Period DESC") ?? new ClosingModel();
            }
        }

        /// <summary>Logs a notification mail; OperationResult is 1 when logged.</summary>
        public void SaveEmailNotificationLog(EmailNotificationLogDto log)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO EmailNotificationLog (TransactionCode, RequestTypeId, ToUsers, CCUsers, Status, ErrorMessage, AppModuleCode, CreatedBy, CreationDate) " +
                    "VALUES (@TransactionCode, @RequestTypeId, @ToUsers, @CCUsers, @Status, @ErrorMessage, @AppModuleCode, @CreatedBy, GETDATE())", log);
            }
        }

        public void Dispose()
        {
        }
    }
}
