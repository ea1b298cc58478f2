using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// A signatory's reply on a promotion request (WF_PromotionRequestSignature: Turn 0 the signatory's turn, 2 a later step,
    /// 1 signed; a refusal sets the open rows to Tasks.Done, 2). Runs inside the caller's transaction scope.
    /// </summary>
    public partial class PromotionRequestSignatureRepository
    {
        private const string SelectSignature =
            "SELECT PromotionRequestSignatureCode, PromotionRequestCode, StepNumber, UserCode, UserTypeCode, Approved, SignatureComment, SignatureDate, " +
            "SignatureTime, SignatureDateHijri, Turn FROM WF_PromotionRequestSignature ";

        public PromotionRequestSignatureModel GetById(int promotionRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PromotionRequestSignatureModel>(SelectSignature + "WHERE PromotionRequestSignatureCode = @promotionRequestSignatureCode",
                    new { promotionRequestSignatureCode });
            }
        }

        /// <summary>Every signature of the given requests.</summary>
        public List<PromotionRequestSignatureModel> GetAllByIdz(List<int> promotionRequestCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PromotionRequestSignatureModel>(SelectSignature + "WHERE PromotionRequestCode IN @promotionRequestCodes ORDER BY PromotionRequestCode, StepNumber",
                    new { promotionRequestCodes }).ToList();
            }
        }

        public int GetSignatureStepNumber(int promotionRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_PromotionRequestSignature WHERE PromotionRequestSignatureCode = @promotionRequestSignatureCode",
                    new { promotionRequestSignatureCode }) ?? 0;
            }
        }

        /// <summary>The promotion requests waiting for the user's signature (the user's turn), newest first, each with its waiting signature.</summary>
        public List<PromotionRequestModel> GetPromotionRequestsByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PromotionRequestModel, PromotionRequestSignatureModel, PromotionRequestModel>(
                    "SELECT p.PromotionRequestCode, p.EmployeeCode, p.TrackCode, p.MainType, p.DepartmentApproval, p.CreatedBy, p.CreationDate, p.EffectDate, " +
                    "p.EffectDateHijri, p.PositionCode, p.LevelCode, p.SectionCode, p.LocationCode, s.PromotionRequestSignatureCode, s.StepNumber FROM WF_PromotionRequestSignature s " +
                    "INNER JOIN WF_PromotionRequest p ON p.PromotionRequestCode = s.PromotionRequestCode " +
                    "WHERE s.UserCode = @SrchUserId AND s.Turn = 0 AND (@SrchEmployeeId IS NULL OR p.EmployeeCode = @SrchEmployeeId) ORDER BY p.CreationDate DESC",
                    (request, signature) => { request.PromotionRequestSignatures = new List<PromotionRequestSignatureModel> { signature }; return request; },
                    new { searchModel.SrchUserId, searchModel.SrchEmployeeId }, splitOn: "PromotionRequestSignatureCode").ToList();
            }
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is. An approval hands the turn to the next waiting step (its user and
        /// signature come back) or, when no step is left, approves the request (DepartmentApproval Approved); a refusal or a
        /// return closes the open steps and gives the request that reply. OperationResult is 0 when the row was not the signatory's turn.
        /// </summary>
        public int SaveSignature(PromotionRequestSignatureModel model, out int nextSignId)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE WF_PromotionRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserCode = @UserCode " +
                    "WHERE PromotionRequestSignatureCode = @PromotionRequestSignatureCode AND Turn = 0", model);
                if (OperationResult == 0)
                    return 0;

                if (model.Approved == (byte)RequestSignatureReply.Approved)
                {
                    var next = connection.QueryFirstOrDefault<PromotionRequestSignatureModel>(
                        SelectSignature + "WHERE PromotionRequestCode = @PromotionRequestCode AND Turn = 2 ORDER BY StepNumber", new { model.PromotionRequestCode });
                    if (next != null)
                    {
                        connection.Execute("UPDATE WF_PromotionRequestSignature SET Turn = 0 WHERE PromotionRequestCode = @PromotionRequestCode AND StepNumber = @StepNumber AND Turn = 2", next);
                        nextSignId = next.PromotionRequestSignatureCode;
                        return next.UserCode.GetValueOrDefault();
                    }

                    connection.Execute(
                        "UPDATE WF_PromotionRequest SET DepartmentApproval = @approved WHERE PromotionRequestCode = @PromotionRequestCode " +
                        "AND NOT EXISTS (SELECT 1 FROM WF_PromotionRequestSignature WHERE PromotionRequestCode = @PromotionRequestCode AND Turn = 0)",
                        new { approved = (byte)TrackApproval.Approved, model.PromotionRequestCode });
                    return 0;
                }

                connection.Execute("UPDATE WF_PromotionRequestSignature SET Turn = @done WHERE PromotionRequestCode = @PromotionRequestCode AND Turn = 0",
                    new { done = (byte)Tasks.Done, model.PromotionRequestCode });
                connection.Execute("UPDATE WF_PromotionRequest SET DepartmentApproval = @Approved WHERE PromotionRequestCode = @PromotionRequestCode",
                    new { model.Approved, model.PromotionRequestCode });
                return 0;
            }
        }
    }
}
