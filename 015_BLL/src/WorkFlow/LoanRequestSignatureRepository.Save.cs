using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// A signatory's reply on a loan request (WF_LoanRequestSignature: Turn 0 the signatory's turn, Tasks.Done (2) a later step, Tasks.TaskAction (1)
    /// signed; a refusal sets the open rows to Tasks.Done). Runs inside the caller's transaction scope.
    /// </summary>
    public partial class LoanRequestSignatureRepository
    {
        private const string SelectSignature =
            "SELECT LoanRequestSignatureId, LoanRequestId, StepNumber, UserId, UserTypeCode, Approved, SignatureComment, SignatureDate, SignatureTime, " +
            "SignatureDateHijri, Turn FROM WF_LoanRequestSignature ";

        public LoanRequestSignatureModel GetById(int loanRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<LoanRequestSignatureModel>(SelectSignature + "WHERE LoanRequestSignatureId = @loanRequestSignatureId",
                    new { loanRequestSignatureId });
            }
        }

        /// <summary>Every signature of the given requests.</summary>
        public List<LoanRequestSignatureModel> GetAllByIdz(List<long> loanRequestIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LoanRequestSignatureModel>(SelectSignature + "WHERE LoanRequestId IN @loanRequestIds ORDER BY LoanRequestId, StepNumber",
                    new { loanRequestIds }).ToList();
            }
        }

        public int GetSignatureStepNumber(long loanRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_LoanRequestSignature WHERE LoanRequestSignatureId = @loanRequestSignatureId",
                    new { loanRequestSignatureId }) ?? 0;
            }
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is. An approval hands the turn to the next waiting step (its user and
        /// signature come back) or, when no step is left, approves the request (DepartmentApproval Approved); a refusal or a
        /// return closes the open steps and gives the request that reply. OperationResult is 0 when the row was not the signatory's turn.
        /// </summary>
        public int SaveSignature(LoanRequestSignatureModel model, out long nextSignId)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE WF_LoanRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserId = @UserId " +
                    "WHERE LoanRequestSignatureId = @LoanRequestSignatureId AND Turn = 0", model);
                if (OperationResult == 0)
                    return 0;

                if (model.Approved == (byte)RequestSignatureReply.Approved)
                {
                    var next = connection.QueryFirstOrDefault<LoanRequestSignatureModel>(
                        SelectSignature + "WHERE LoanRequestId = @LoanRequestId AND Turn = 2 ORDER BY StepNumber", new { model.LoanRequestId });
                    if (next != null)
                    {
                        connection.Execute("UPDATE WF_LoanRequestSignature SET Turn = 0 WHERE LoanRequestId = @LoanRequestId AND StepNumber = @StepNumber AND Turn = 2", next);
                        nextSignId = next.LoanRequestSignatureId;
                        return next.UserId.GetValueOrDefault();
                    }

                    connection.Execute(
                        "UPDATE WF_LoanRequest SET DepartmentApproval = @approved WHERE LoanRequestId = @LoanRequestId " +
                        "AND NOT EXISTS (SELECT 1 FROM WF_LoanRequestSignature WHERE LoanRequestId = @LoanRequestId AND Turn = 0)",
                        new { approved = (byte)TrackApproval.Approved, model.LoanRequestId });
                    return 0;
                }

                connection.Execute("UPDATE WF_LoanRequestSignature SET Turn = @done WHERE LoanRequestId = @LoanRequestId AND Turn = 0",
                    new { done = (byte)Tasks.Done, model.LoanRequestId });
                connection.Execute("UPDATE WF_LoanRequest SET DepartmentApproval = @Approved WHERE LoanRequestId = @LoanRequestId", new { model.Approved, model.LoanRequestId });
                return 0;
            }
        }
    }
}
