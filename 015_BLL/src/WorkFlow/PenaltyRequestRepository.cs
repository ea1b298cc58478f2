using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>The penalty requests (table WF_PenaltyRequest). Partial: an area adds its own members in its own file.</summary>
    public partial class PenaltyRequestRepository : BaseRepository, IDisposable
    {
        public PenaltyRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// Renumbers the repeat of each penalty: the nth penalty of one type given to one employee gets RepeatNumber n,
        /// in the order of the requests' dates.
        /// </summary>
        public void SolvePenaltyRepeatRequest()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "WITH r AS (SELECT RepeatNumber, ROW_NUMBER() OVER (PARTITION BY EmployeeCode, PenaltyTypeCode ORDER BY PenaltyDate, PenaltyRequestCode) AS n FROM WF_PenaltyRequest) " +
                    "UPDATE r SET RepeatNumber = n WHERE ISNULL(RepeatNumber, 0) <> n");
            }
        }

        public void Dispose()
        {
        }
    }
}
