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
    /// <summary>The requests of table WF_OverTimeRequest. Partial: an area adds its own members in its own file.</summary>
    public partial class OverTimeRequestRepository : BaseRepository, IDisposable
    {
        public OverTimeRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<OverTimeRequestModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeRequestModel>("SELECT OverTimeRequestId, EmployeeId, FileName FROM WF_OverTimeRequest ORDER BY OverTimeRequestId").ToList();
            }
        }

        /// <summary>Clears the file of a request whose file was not found when the files were moved to the request's folder.</summary>
        public void TempUpdateToFixIssues(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_OverTimeRequest SET FileName = NULL WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }

        public void Dispose()
        {
        }
    }
}
