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
    /// <summary>The rows of the vacation requests (table WF_CombinedVacationsRequest). Partial: an area adds its own members in its own file.</summary>
    public partial class CombinedVacationsRequestRepository : BaseRepository, IDisposable
    {
        public CombinedVacationsRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT CombinedVacationsRequestId, UnitNumber, EmployeeId, FileName FROM WF_CombinedVacationsRequest ";

        public List<CombinedVacationsRequestModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>(Select + "ORDER BY UnitNumber, CombinedVacationsRequestId").ToList();
            }
        }

        public List<CombinedVacationsRequestModel> GetVacationsByUnitNumber(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>(Select + "WHERE UnitNumber = @unitNumber ORDER BY CombinedVacationsRequestId", new { unitNumber }).ToList();
            }
        }

        public List<CombinedVacationsRequestModel> GetVacationsByUnitNumberLst(List<double> unitNumbers)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>(Select + "WHERE UnitNumber IN @unitNumbers ORDER BY UnitNumber, CombinedVacationsRequestId", new { unitNumbers }).ToList();
            }
        }

        /// <summary>Writes a row's unit number and file back.</summary>
        public void Edit(CombinedVacationsRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CombinedVacationsRequest SET UnitNumber = @UnitNumber, FileName = @FileName WHERE CombinedVacationsRequestId = @CombinedVacationsRequestId", model);
            }
        }

        /// <summary>Clears the file of a request whose file was not found when the files were moved to the request's folder.</summary>
        public void TempUpdateToFixIssues(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CombinedVacationsRequest SET FileName = NULL WHERE UnitNumber = @unitNumber", new { unitNumber });
            }
        }

        public void Dispose()
        {
        }
    }
}
