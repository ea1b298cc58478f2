using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The loan request screen's signature rows (WF_LoanRequestSignature).</summary>
    public partial class LoanRequestSignatureRepository
    {
        /// <summary>
        /// Inserts a new request's signatories as the screen writes them: Turn 0 on the rows waiting for their signer, 2 on the
        /// later steps' rows (SaveSignature hands the turn on from there). OperationResult: rows inserted.
        /// </summary>
        public void AddRange(List<LoanRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO WF_LoanRequestSignature (LoanRequestId, StepNumber, UserId, UserTypeCode, Approved, Turn) " +
                    "VALUES (@LoanRequestId, @StepNumber, @UserId, @UserTypeCode, @Approved, @Turn)", signatures);
            }
        }

        /// <summary>The signature row whose turn it is first on the request (the push notice's target).</summary>
        public int GetSignatureIdForNotificationFirstSign(long loanRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>(
                    "SELECT TOP 1 LoanRequestSignatureId FROM WF_LoanRequestSignature WHERE LoanRequestId = @loanRequestId AND Turn = 0 ORDER BY StepNumber, LoanRequestSignatureId",
                    new { loanRequestId }) ?? 0;
            }
        }

        public List<LoanRequestSignatureModel> GetAllByLoanRequest(long loanRequestId) => GetAllByIdz(new List<long> { loanRequestId });
    }
}
