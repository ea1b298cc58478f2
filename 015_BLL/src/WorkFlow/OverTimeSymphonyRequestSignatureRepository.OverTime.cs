using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The signatures of the group overtime requests (WF_OverTimeSymphonyRequestSignature): one row a signatory (UserCode)
    /// in StepNumber order, Turn = 0 on the row whose turn it is (2 on the later steps, 1 once signed), Closed once signed; the signer's reply in Approved
    /// (RequestState) and who signed in UserId.
    /// </summary>
    public partial class OverTimeSymphonyRequestSignatureRepository
    {
        /// <summary>The group overtime requests waiting for the user's signature.</summary>
        public List<OverTimeSymphonyRequestModel> GetOverTimeSymphonyRequestByUser(RequestSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeSymphonyRequestModel>(
                    "SELECT r.*, s.OverTimeRequestSignatureId FROM WF_OverTimeSymphonyRequest r INNER JOIN " + SignatureTable + " s ON s.OverTimeRequestId = r.OverTimeRequestId " +
                    "WHERE s.UserCode = @userCode AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) AND (@mainType IS NULL OR r.MainType = @mainType) " +
                    "AND (@fromDate IS NULL OR r.RequestDate >= @fromDate) AND (@toDate IS NULL OR r.RequestDate <= @toDate) ORDER BY r.OverTimeRequestId DESC",
                    new { userCode = search.SrchUserId, employeeId = search.SrchEmployeeId, mainType = search.SrchMainType, fromDate = search.SrchRequestFromDate, toDate = search.SrchRequestToDate }).ToList();
            }
        }

        public OverTimeSymphonyRequestModel GetOvertimeSymphonyRequestById(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<OverTimeSymphonyRequestModel>("SELECT * FROM WF_OverTimeSymphonyRequest WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }

        /// <summary>The request's signatures in step order.</summary>
        public List<OverTimeSymphonyRequestSignatureModel> GetAll(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeSymphonyRequestSignatureModel>("SELECT * FROM " + SignatureTable + " WHERE OverTimeRequestId = @overTimeRequestId ORDER BY StepNumber", new { overTimeRequestId }).ToList();
            }
        }

        /// <summary>
        /// Stores the signer's reply and closes the signature. A refusal refuses the request and closes the signatures left;
        /// an approval gives the turn to the next signatory (returned: his user code), or approves the request when none is
        /// left (returned: 0). OperationResult holds the rows the reply changed (0: the signature was not open).
        /// </summary>
        public int SaveSignature(OverTimeSymphonyRequestSignatureModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                OperationResult = connection.Execute(
                    "UPDATE " + SignatureTable + " SET Approved = @Approved, SignatureDate = @SignatureDate, SignatureTime = @SignatureTime, " +
                    "SignatureDateHijri = @SignatureDateHijri, UserId = @UserId, Turn = 1, Closed = 1 " +
                    "WHERE OverTimeRequestSignatureId = @OverTimeRequestSignatureId AND ISNULL(Closed, 0) = 0", model);
                if (OperationResult == 0)
                    return 0;

                if (model.Approved == (byte)RequestState.Refused)
                {
                    connection.Execute("UPDATE " + SignatureTable + " SET Turn = 2, Closed = 1 WHERE OverTimeRequestId = @OverTimeRequestId AND ISNULL(Closed, 0) = 0", model);
                    connection.Execute("UPDATE WF_OverTimeSymphonyRequest SET DepartmentApproval = @refused WHERE OverTimeRequestId = @OverTimeRequestId",
                        new { refused = (byte)RequestState.Refused, model.OverTimeRequestId });
                    return 0;
                }

                var next = connection.QueryFirstOrDefault<OverTimeSymphonyRequestSignatureModel>(
                    "SELECT TOP 1 OverTimeRequestSignatureId, UserCode FROM " + SignatureTable + " WHERE OverTimeRequestId = @OverTimeRequestId AND ISNULL(Closed, 0) = 0 ORDER BY StepNumber", model);
                if (next == null)
                {
                    connection.Execute("UPDATE WF_OverTimeSymphonyRequest SET DepartmentApproval = @approved WHERE OverTimeRequestId = @OverTimeRequestId",
                        new { approved = (byte)RequestState.Approved, model.OverTimeRequestId });
                    return 0;
                }

                connection.Execute("UPDATE " + SignatureTable + " SET Turn = 0 WHERE OverTimeRequestSignatureId = @OverTimeRequestSignatureId", new { next.OverTimeRequestSignatureId });
                return next.UserCode;
            }
        }
    }
}
