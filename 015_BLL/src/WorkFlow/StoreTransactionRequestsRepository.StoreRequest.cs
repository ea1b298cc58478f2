using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Personal;
using Dapper;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The store request screen (StoreRequestController): its store keepers' signatures and closing a request.</summary>
    public partial class StoreTransactionRequestsRepository
    {
        /// <summary>The workflow user type of the store keepers' step (WF_TrackDetail.UserTypeId).</summary>
        private const int StoreKeeperUserType = 16;

        /// <summary>
        /// One signature row (IsStoreKeeper = 1) a keeper of the store the items come from, on the track's store keepers' step: its
        /// turn comes when the steps before it are signed (Turn 0 when it is the first step). An edited request's keeper rows are
        /// replaced. employees: the keepers, for the mail.
        /// </summary>
        public void SaveStoreUserRequestSignature(List<int> userIdz, MasterRequestsModel model, bool isEdit, ref List<EmployeeModel> employees)
        {
            int code = model.MasterRequestCode.GetValueOrDefault();
            using (var connection = new SqlConnection(ConnectionString))
            {
                int? stepNumber = connection.QueryFirstOrDefault<int?>(
                    "SELECT MIN(StepNumber) FROM WF_TrackDetail WHERE TrackId = @TrackCode AND UserTypeId = @userType", new { model.TrackCode, userType = StoreKeeperUserType });
                if (!stepNumber.HasValue)
                    return;

                if (isEdit)
                    connection.Execute("DELETE FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @code AND IsStoreKeeper = 1", new { code });
                bool first = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @code AND StepNumber < @stepNumber",
                    new { code, stepNumber }) == 0;
                OperationResult = connection.Execute(
                    "INSERT INTO WF_MasterRequestsSignature (MasterRequestCode, StepNumber, UserCode, UserTypeCode, Turn, Approved, IsStoreKeeper) " +
                    "VALUES (@code, @stepNumber, @userCode, @userType, @turn, 0, 1)",
                    userIdz.Distinct().Select(userCode => new { code, stepNumber, userCode, userType = StoreKeeperUserType, turn = first ? (int)Turn.Current : (int)Turn.Pending }));
            }

            var employeeRepository = new EmployeeRepository(ConnectionString, LanguageId);
            employees.AddRange(userIdz.Distinct().Select(userCode => employeeRepository.GetEmployeeByUserType(0, null, userCode)).Where(e => e != null));
        }

        /// <summary>Closes the request: nothing more is issued for it (OperationResult: rows updated).</summary>
        public void CloseRequest(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_MasterRequests SET Closed = 1 WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
            }
        }
    }
}
