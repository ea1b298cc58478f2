using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class PromotionRequestRepository
    {
        private string SelectRequest =>
            "SELECT p.*, " + (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, " +
            (LanguageId == Languages.Arabic ? "l.Arabic_Name" : "l.Name") + " AS LocationName " +
            "FROM WF_PromotionRequest p LEFT JOIN WF_Track t ON t.TrackId = p.TrackCode LEFT JOIN Location l ON l.LocationCode = p.LocationCode ";

        /// <summary>The promotion request with its salary items and HaveAnyApproval (the signatures themselves not kept).</summary>
        public PromotionRequestModel GetDetails(int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = connection.QueryFirstOrDefault<PromotionRequestModel>(SelectRequest + "WHERE p.PromotionRequestCode = @promotionRequestCode", new { promotionRequestCode });
                if (request != null)
                {
                    request.LstPromotionRequestDetail = connection.Query<PromotionRequestDetailModel>(
                        "SELECT PromotionRequestCode, BandCode, OldAmount, NewAmount FROM WF_PromotionRequestDetail WHERE PromotionRequestCode = @promotionRequestCode ORDER BY BandCode",
                        new { promotionRequestCode }).ToList();
                    request.HaveAnyApproval = new PromotionRequestSignatureRepository(ConnectionString, LanguageId).GetAllByIdz(new List<int> { promotionRequestCode }).Any(s => s.Approved != (byte)RequestSignatureReply.None);
                }

                return request;
            }
        }

        /// <summary>The promotion request with its signatures.</summary>
        public PromotionRequestModel GetPromotionRequestWithSigById(int promotionRequestCode)
        {
            var request = GetDetails(promotionRequestCode);
            if (request != null)
            {
                request.PromotionRequestSignatures = new PromotionRequestSignatureRepository(ConnectionString, LanguageId).GetAllByIdz(new List<int> { promotionRequestCode });
                request.HaveAnyApproval = request.PromotionRequestSignatures.Any(s => s.Approved != (byte)RequestSignatureReply.None);
            }

            return request;
        }
    }
}
