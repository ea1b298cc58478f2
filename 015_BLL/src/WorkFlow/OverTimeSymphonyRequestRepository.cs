using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The requests of table WF_OverTimeSymphonyRequest. Partial: an area adds its own members in its own file.</summary>
    public partial class OverTimeSymphonyRequestRepository : BaseRepository, IDisposable
    {
        public OverTimeSymphonyRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<OverTimeSymphonyRequestModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeSymphonyRequestModel>("SELECT OverTimeRequestId, RecordAddBy, FileName FROM WF_OverTimeSymphonyRequest ORDER BY OverTimeRequestId").ToList();
            }
        }

        /// <summary>Clears the file of a request whose file was not found when the files were moved to the request's folder.</summary>
        public void TempUpdateToFixIssues(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_OverTimeSymphonyRequest SET FileName = NULL WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }

        public void Dispose()
        {
        }
    }
}
