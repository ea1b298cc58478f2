using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The penalty signature screen's rows (WF_PenaltyRequestSignature: Turn 0 the signer's turn, 2 a later step, 1 signed). The
    /// request's DepartmentApproval becomes 1 (sent on to the department authority) at the last approval, 2 at a refusal.
    /// </summary>
    public partial class PenaltyRequestSignatureRepository
    {
        private const string SelectSignature = "SELECT PenaltyRequestSignatureCode, PenaltyRequestCode, StepNumber, UserCode, UserTypeCode, Approved, Turn, Closed, " +
            "SignatureComment, SignatureDate, SignatureTime, SignatureDateHijri FROM WF_PenaltyRequestSignature ";

        /// <summary>Inserts the request's signatories (a request edited before any reply loses its unsigned rows first).</summary>
        public void AddRange(List<PenaltyRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_PenaltyRequestSignature WHERE PenaltyRequestCode IN @codes AND Approved = 0",
                    new { codes = signatures.Select(s => s.PenaltyRequestCode).Distinct().ToList() });
                OperationResult = connection.Execute("INSERT INTO WF_PenaltyRequestSignature (PenaltyRequestCode, StepNumber, UserCode, UserTypeCode, Approved, Turn) " +
                    "VALUES (@PenaltyRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Approved, @Turn)", signatures);
            }
        }

        public PenaltyRequestSignatureModel GetById(int penaltyRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PenaltyRequestSignatureModel>(SelectSignature + "WHERE PenaltyRequestSignatureCode = @penaltyRequestSignatureCode",
                    new { penaltyRequestSignatureCode });
            }
        }

        public List<PenaltyRequestSignatureModel> GetAllByIdz(List<int> penaltyRequestCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PenaltyRequestSignatureModel>(SelectSignature + "WHERE PenaltyRequestCode IN @penaltyRequestCodes ORDER BY PenaltyRequestCode, StepNumber",
                    new { penaltyRequestCodes }).ToList();
            }
        }

        public List<PenaltyRequestSignatureModel> GetPenaltyRequestSignatures(int penaltyRequestCode) => GetAllByIdz(new List<int> { penaltyRequestCode });

        /// <summary>The first row whose turn it is (the push notice's target).</summary>
        public long GetSignatureIdForNotificationFirstSign(int penaltyRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 PenaltyRequestSignatureCode FROM WF_PenaltyRequestSignature WHERE PenaltyRequestCode = @penaltyRequestCode AND Turn = 0 " +
                    "ORDER BY StepNumber", new { penaltyRequestCode }) ?? 0;
            }
        }

        public int GetSignatureStepNumber(int penaltyRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_PenaltyRequestSignature WHERE PenaltyRequestSignatureCode = @penaltyRequestSignatureCode",
                    new { penaltyRequestSignatureCode }) ?? 0;
            }
        }

        /// <summary>The requests waiting for the user's signature (searchModel.SrchUserId's turn), each with that signature, newest first.</summary>
        public List<PenaltyRequestModel> GetPenaltyRequestsByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var waiting = connection.Query<PenaltyRequestSignatureModel>(SelectSignature + "WHERE UserCode = @SrchUserId AND Turn = 0 AND Approved = 0 ORDER BY PenaltyRequestCode DESC",
                    new { searchModel.SrchUserId }).ToList();
                var requests = new PenaltyRequestRepository(ConnectionString, LanguageId).GetByIdz(waiting.Select(s => s.PenaltyRequestCode).ToList())
                    .Where(r => searchModel.SrchEmployeeId == null || r.EmployeeCode == searchModel.SrchEmployeeId).OrderByDescending(r => r.PenaltyRequestCode).ToList();
                foreach (var request in requests)
                    request.PenaltyRequestSignatures = waiting.Where(s => s.PenaltyRequestCode == request.PenaltyRequestCode).ToList();
                return requests;
            }
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is. An approval hands the turn to the next waiting step (its user and
        /// signature come back) or, when no step is left, sends the request on (DepartmentApproval 1); a refusal closes the open
        /// steps and refuses the request (2). OperationResult is 0 when the row was not the signer's turn.
        /// </summary>
        public int SaveSignature(PenaltyRequestSignatureModel model, out int nextSignId)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PenaltyRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, " +
                    "SignatureDate = @SignatureDate, SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserCode = @UserCode, Closed = 1 " +
                    "WHERE PenaltyRequestSignatureCode = @PenaltyRequestSignatureCode AND Turn = 0", model);
                if (OperationResult == 0)
                    return 0;
                bool approved = model.Approved == (byte)RequestSignatureReply.Approved;
                if (approved)
                {
                    var open = connection.QueryFirstOrDefault<PenaltyRequestSignatureModel>(SelectSignature +
                        "WHERE PenaltyRequestCode = @PenaltyRequestCode AND Approved = 0 AND Turn IN (0, 2) ORDER BY Turn, StepNumber", model);
                    if (open != null)
                    {
                        if (open.Turn == 0)
                            return 0;
                        connection.Execute("UPDATE WF_PenaltyRequestSignature SET Turn = 0 WHERE PenaltyRequestCode = @PenaltyRequestCode AND StepNumber = @StepNumber AND Turn = 2", open);
                        nextSignId = open.PenaltyRequestSignatureCode;
                        return open.UserCode;
                    }
                }
                else
                    connection.Execute("UPDATE WF_PenaltyRequestSignature SET Turn = 1, Closed = 1 WHERE PenaltyRequestCode = @PenaltyRequestCode AND Approved = 0", model);
                connection.Execute("UPDATE WF_PenaltyRequest SET DepartmentApproval = @approval WHERE PenaltyRequestCode = @PenaltyRequestCode",
                    new { approval = (byte)(approved ? DepartmentApproval.SendToDepartmentAuthority : DepartmentApproval.SendToEmployee), model.PenaltyRequestCode });
                return 0;
            }
        }
    }
}
