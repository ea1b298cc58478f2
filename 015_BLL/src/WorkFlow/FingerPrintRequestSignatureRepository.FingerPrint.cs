using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The fingerprint requests' signature rows as the request and signature screens write and read them.</summary>
    public partial class FingerPrintRequestSignatureRepository
    {
        private static CompensationFingerPrintSignatureRows Rows => FingerPrintRequestRepository.Signatures;

        public void AddRange(List<FingerPrintRequestSignatureModel> signatures) => OperationResult = Rows.AddRange(ConnectionString, signatures);

        public long GetSignatureIdForNotificationFirstSign(long fingerPrintRequestId) => Rows.GetFirstSignId(ConnectionString, fingerPrintRequestId);

        public FingerPrintRequestSignatureModel GetById(int fingerPrintRequestSignatureId) => Rows.GetById<FingerPrintRequestSignatureModel>(ConnectionString, fingerPrintRequestSignatureId);

        public List<FingerPrintRequestSignatureModel> GetAllByIdz(List<long> fingerPrintRequestIds) => Rows.GetAllByIdz<FingerPrintRequestSignatureModel>(ConnectionString, fingerPrintRequestIds);

        public List<FingerPrintRequestSignatureModel> GetAllByFingerPrintRequest(long fingerPrintRequestId) => GetAllByIdz(new List<long> { fingerPrintRequestId });

        public int GetSignatureStepNumber(long fingerPrintRequestSignatureId) => Rows.GetStepNumber(ConnectionString, fingerPrintRequestSignatureId);

        public FingerPrintRequestModel GetFingerPrintRequestById(long fingerPrintRequestId) =>
            new FingerPrintRequestRepository(ConnectionString, LanguageId).GetFingerPrintRequestWithSigById(fingerPrintRequestId);

        /// <summary>Saves the signer's reply; returns the next signer's user (0 when none) and the next row.</summary>
        public int SaveSignature(FingerPrintRequestSignatureModel model, out long nextSignId)
        {
            int result = Rows.SaveSignature(ConnectionString, model, model.FingerPrintRequestId, model.Approved, out nextSignId, out int operationResult);
            OperationResult = operationResult;
            return result;
        }

        /// <summary>The requests waiting for the signature of searchModel.SrchUserId (the row is the signer's turn), each with that row's id.</summary>
        public List<FingerPrintRequestModel> GetFingerPrintRequestByUser(RequestSearch searchModel)
        {
            List<(long RequestId, int SignatureId)> waiting;
            using (var connection = new SqlConnection(ConnectionString))
                waiting = connection.Query<(long RequestId, int SignatureId)>(
                    "SELECT s.FingerPrintRequestId, s.FingerPrintRequestSignatureId FROM WF_FingerPrintRequestSignature s INNER JOIN WF_FingerPrintRequest r ON r.FingerPrintRequestId = s.FingerPrintRequestId " +
                    "WHERE s.UserId = @userId AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 AND (@employeeId IS NULL OR r.EmployeeId = @employeeId)",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId }).ToList();
            var requests = new FingerPrintRequestRepository(ConnectionString, LanguageId).GetListRequestWithSigByRequestIdz(waiting.Select(w => w.RequestId).ToList());
            foreach (var request in requests)
                request.FingerPrintRequestSignatureId = waiting.First(w => w.RequestId == request.FingerPrintRequestId).SignatureId;
            return requests.OrderByDescending(r => r.RecordAddDate).ToList();
        }
    }
}
