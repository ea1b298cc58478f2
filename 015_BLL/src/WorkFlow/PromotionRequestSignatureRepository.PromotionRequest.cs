using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The promotion request screen's signature rows (WF_PromotionRequestSignature).</summary>
    public partial class PromotionRequestSignatureRepository
    {
        /// <summary>
        /// Inserts a new request's signatories as the screen writes them: Turn 0 on the rows waiting for their signer, 2 on the
        /// later steps' rows (SaveSignature hands the turn on from there). OperationResult: rows inserted.
        /// </summary>
        public void AddRange(List<PromotionRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO WF_PromotionRequestSignature (PromotionRequestCode, StepNumber, UserCode, UserTypeCode, Approved, Turn) " +
                    "VALUES (@PromotionRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Approved, @Turn)", signatures);
            }
        }

        /// <summary>The signature row whose turn it is first on the request (the push notice's target).</summary>
        public int GetSignatureIdForNotificationFirstSign(int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>(
                    "SELECT TOP 1 PromotionRequestSignatureCode FROM WF_PromotionRequestSignature WHERE PromotionRequestCode = @promotionRequestCode AND Turn = 0 " +
                    "ORDER BY StepNumber, PromotionRequestSignatureCode", new { promotionRequestCode }) ?? 0;
            }
        }

        public List<PromotionRequestSignatureModel> GetPromotionRequestSignatures(int promotionRequestCode) => GetAllByIdz(new List<int> { promotionRequestCode });
    }
}
