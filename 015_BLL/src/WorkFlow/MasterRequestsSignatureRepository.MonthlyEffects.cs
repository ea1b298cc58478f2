using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// A signer's reply on a master request (WF_MasterRequestsSignature), as the monthly effects approval screen reads the Turn:
    /// 0 the signer's turn, 1 acted on, 2 not reached yet. Runs inside the caller's transaction scope.
    /// </summary>
    public partial class MasterRequestsSignatureRepository
    {
        private const string SelectMasterRequest =
            "SELECT MasterRequestCode, RequestTypeCode, EmployeeCode, TrackCode, MainType, DepartmentApproval, CreatedBy, CreationDate, CreationDateHijri, " +
            "RequestDate, RequestDateHijri FROM WF_MasterRequests ";

        /// <summary>The signature rows of the given master requests as they stand (the state before a save, for the audit).</summary>
        public List<MasterRequestsSignatureModel> GetAllByIdz(List<int> masterRequestCodes)
        {
            if (masterRequestCodes == null || masterRequestCodes.Count == 0)
                return new List<MasterRequestsSignatureModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MasterRequestsSignatureModel>(
                    "SELECT * FROM " + SignatureTable + " WHERE MasterRequestCode IN @masterRequestCodes ORDER BY MasterRequestCode, StepNumber",
                    new { masterRequestCodes }).ToList();
            }
        }

        public int GetSignatureStepNumber(int masterRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM " + SignatureTable + " WHERE MasterRequestSignatureCode = @masterRequestSignatureCode",
                    new { masterRequestSignatureCode }) ?? 0;
            }
        }

        /// <summary>The master request with its signature rows only (null when there is none).</summary>
        public MasterRequestsModel GetMasterRequestWithSigOnly(int masterRequestCode)
        {
            return GetMasterRequestWithSigOnlyByListIds(new List<int> { masterRequestCode }).FirstOrDefault();
        }

        /// <summary>The master requests with their signature rows only.</summary>
        public List<MasterRequestsModel> GetMasterRequestWithSigOnlyByListIds(List<int> masterRequestCodes)
        {
            if (masterRequestCodes == null || masterRequestCodes.Count == 0)
                return new List<MasterRequestsModel>();
            List<MasterRequestsModel> requests;
            using (var connection = new SqlConnection(ConnectionString))
            {
                requests = connection.Query<MasterRequestsModel>(SelectMasterRequest + "WHERE MasterRequestCode IN @masterRequestCodes",
                    new { masterRequestCodes }).ToList();
            }
            List<MasterRequestsSignatureModel> signatures = GetAllByIdz(masterRequestCodes);
            foreach (MasterRequestsModel request in requests)
                request.WF_MasterRequestsSignature = signatures.Where(s => s.MasterRequestCode == request.MasterRequestCode).ToList();
            return requests;
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is (Turn 0) and marks it acted on (the model's Turn). An approval hands the turn
        /// to the next step not reached yet (its user comes back, its signature in nextSignId) or, when no step is left, approves the
        /// request (DepartmentApproval 1); a refusal or a return gives the request that reply. OperationResult is 0 when the row was
        /// not the signer's turn.
        /// </summary>
        public int SaveSignature(MasterRequestsSignatureModel model, RequestType requestType, out int nextSignId)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE " + SignatureTable + " SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserCode = @UserCode " +
                    "WHERE MasterRequestSignatureCode = @MasterRequestSignatureCode AND ISNULL(Turn, 0) = 0", model);
                if (OperationResult == 0)
                    return 0;

                if (model.Approved == (byte)RequestSignatureReply.Approved)
                {
                    var next = connection.QueryFirstOrDefault<MasterRequestsSignatureModel>(
                        "SELECT * FROM " + SignatureTable + " WHERE MasterRequestCode = @MasterRequestCode AND Turn = 2 ORDER BY StepNumber",
                        new { model.MasterRequestCode });
                    if (next != null)
                    {
                        connection.Execute("UPDATE " + SignatureTable + " SET Turn = 0 WHERE MasterRequestSignatureCode = @MasterRequestSignatureCode", next);
                        nextSignId = next.MasterRequestSignatureCode;
                        return next.UserCode;
                    }
                }

                connection.Execute(
                    "UPDATE WF_MasterRequests SET DepartmentApproval = @Approved WHERE MasterRequestCode = @MasterRequestCode AND RequestTypeCode = @requestTypeCode " +
                    "AND NOT EXISTS (SELECT 1 FROM " + SignatureTable + " WHERE MasterRequestCode = @MasterRequestCode AND ISNULL(Turn, 0) = 0)",
                    new { model.Approved, model.MasterRequestCode, requestTypeCode = (int)requestType });
                return 0;
            }
        }
    }
}
