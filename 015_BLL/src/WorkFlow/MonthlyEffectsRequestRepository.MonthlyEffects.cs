using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The monthly effects approval screen's reads and its change of payroll year/period (WF_MasterRequests + WF_MonthlyEffectsRequest).</summary>
    public partial class MonthlyEffectsRequestRepository
    {
        /// <summary>The monthly effects requests waiting for the user's signature (the user's turn, Turn 0), newest first.</summary>
        public List<MasterRequestsModel> GetRequestSignaturesByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MasterRequestsModel>(
                    "SELECT m.MasterRequestCode, m.RequestTypeCode, m.EmployeeCode, m.TrackCode, m.MainType, m.DepartmentApproval, m.CreatedBy, m.CreationDate, " +
                    "m.CreationDateHijri, m.RequestDate, m.RequestDateHijri, s.MasterRequestSignatureCode FROM WF_MasterRequestsSignature s " +
                    "INNER JOIN WF_MasterRequests m ON m.MasterRequestCode = s.MasterRequestCode " +
                    "WHERE s.UserCode = @SrchUserId AND ISNULL(s.Turn, 0) = 0 AND m.RequestTypeCode = @SrchRequestType " +
                    "AND (@SrchEmployeeId IS NULL OR m.EmployeeCode = @SrchEmployeeId) ORDER BY m.CreationDate DESC",
                    new { searchModel.SrchUserId, searchModel.SrchRequestType, searchModel.SrchEmployeeId }).ToList();
            }
        }

        /// <summary>The master request with its signatures (null when there is none).</summary>
        public MasterRequestsModel GetDetails(int masterRequestCode)
        {
            return new MasterRequestsSignatureRepository(ConnectionString, LanguageId).GetMasterRequestWithSigOnly(masterRequestCode);
        }

        /// <summary>Moves the request to the payroll year/period the approver chose, stamped with the approver and the date.</summary>
        public void UpdateMonthlyEffectsRequestChange(MonthlyEffectsRequestSignatureSaveModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE WF_MonthlyEffectsRequest SET PYear = @PYear, Period = @Period, ModifiedBy = @CreatedBy, ModifiedDate = @CreationDate " +
                    "WHERE MasterRequestCode = @MasterRequestCode", model);
            }
        }
    }
}
