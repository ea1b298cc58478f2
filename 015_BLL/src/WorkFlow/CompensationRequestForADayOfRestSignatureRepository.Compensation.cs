using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The compensation requests' signature rows as the request and signature screens write and read them.</summary>
    public partial class CompensationRequestForADayOfRestSignatureRepository
    {
        private static CompensationFingerPrintSignatureRows Rows => CompensationRequestForADayOfRestRepository.Signatures;

        public void AddRange(List<CompensationRequestForADayOfRestSignatureModel> signatures) => OperationResult = Rows.AddRange(ConnectionString, signatures);

        public long GetSignatureIdForNotificationFirstSign(long requestId) => Rows.GetFirstSignId(ConnectionString, requestId);

        public long GetFinalSignatureIdForNotificationFirstSign(long requestId) =>
            CompensationRequestForADayOfRestRepository.FinalSignatures.GetFirstSignId(ConnectionString, requestId);

        public CompensationRequestForADayOfRestSignatureModel GetById(int signatureId) => Rows.GetById<CompensationRequestForADayOfRestSignatureModel>(ConnectionString, signatureId);

        public List<CompensationRequestForADayOfRestSignatureModel> GetAllByIdz(List<long> requestIds) =>
            Rows.GetAllByIdz<CompensationRequestForADayOfRestSignatureModel>(ConnectionString, requestIds);

        public List<CompensationRequestForADayOfRestSignatureModel> GetAllByCompensationRequest(long requestId) => GetAllByIdz(new List<long> { requestId });

        public List<CompensationRequestFinalDayRestSignatureModel> GetAllByCompensationRequestFinal(long requestId) =>
            CompensationRequestForADayOfRestRepository.FinalSignatures.GetAllByIdz<CompensationRequestFinalDayRestSignatureModel>(ConnectionString, new List<long> { requestId });

        public int GetSignatureStepNumber(long signatureId) => Rows.GetStepNumber(ConnectionString, signatureId);

        public CompensationRequestForADayOfRestModel GetCompensationRequestForADayOfRestById(long requestId) =>
            new CompensationRequestForADayOfRestRepository(ConnectionString, LanguageId).GetDetailsById(requestId);

        public CompensationRequestForADayOfRestModel GetRequestWithSigById(long requestId) =>
            new CompensationRequestForADayOfRestRepository(ConnectionString, LanguageId).GetById(requestId);

        /// <summary>Saves the signer's reply; returns the next signer's user (0 when none) and the next row.</summary>
        public int SaveSignature(CompensationRequestForADayOfRestSignatureModel model, out long nextSignId)
        {
            int result = Rows.SaveSignature(ConnectionString, model, model.CompensationRequestForADayOfRestId, model.Approved, out nextSignId, out int operationResult);
            OperationResult = operationResult;
            return result;
        }

        /// <summary>The requests waiting for the signature of searchModel.SrchUserId (the row is the signer's turn), each with that row's id.</summary>
        public List<CompensationRequestForADayOfRestModel> GetCompensationRequestForADayOfRestByUser(RequestSearch searchModel)
        {
            List<(long RequestId, int SignatureId)> waiting;
            using (var connection = new SqlConnection(ConnectionString))
                waiting = connection.Query<(long RequestId, int SignatureId)>(
                    "SELECT s.CompensationRequestForADayOfRestId, s.CompensationRequestForADayOfRestSignatureId FROM WF_CompensationRequestForADayOfRestSignature s " +
                    "INNER JOIN WF_CompensationRequestForADayOfRest r ON r.CompensationRequestForADayOfRestId = s.CompensationRequestForADayOfRestId " +
                    "WHERE s.UserId = @userId AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 AND (@employeeId IS NULL OR r.EmployeeId = @employeeId)",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId }).ToList();
            var requests = new CompensationRequestForADayOfRestRepository(ConnectionString, LanguageId).GetRequestWithSignByRequestIdz(waiting.Select(w => w.RequestId).ToList());
            foreach (var request in requests)
                request.CompensationRequestForADayOfRestSignatureId = waiting.First(w => w.RequestId == request.CompensationRequestForADayOfRestId).SignatureId;
            return requests.OrderByDescending(r => r.RecordAddDate).ToList();
        }

        /// <summary>
        /// Gives the approved request to the signers of its final approval track (FinalApprovalTrackCode): one row a step,
        /// the first step's turn on an ordered track. Fills the signers to notify (the ones whose turn it is). False with the
        /// message when a step nobody fills is not skippable.
        /// </summary>
        public bool SaveCompensationRequestFinalSignatures(CompensationRequestForADayOfRestModel request, bool isAdd, ref string message, ref List<EmployeeModel> mailing, ref List<int> userIdz)
        {
            var steps = RequestSignatureSteps.Build(ConnectionString, LanguageId, request.FinalApprovalTrackCode.GetValueOrDefault(), request.EmployeeCode, out bool missingSigner);
            if (missingSigner)
            {
                message = string.Format(Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, string.Empty);
                return false;
            }

            var rows = steps.Select(s => new CompensationRequestFinalDayRestSignatureModel
            {
                CompensationRequestForADayOfRestId = request.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                StepNumber = s.StepNumber, UserId = s.UserCode, Turn = s.Turn, Approved = (byte)RequestSignatureReply.None
            }).ToList();
            if (isAdd && rows.Count > 0)
                OperationResult = CompensationRequestForADayOfRestRepository.FinalSignatures.AddRange(ConnectionString, rows);
            var first = steps.Where(s => s.Turn == 0).ToList();
            mailing = first.Where(s => s.Signer != null).Select(s => s.Signer).ToList();
            userIdz = first.Select(s => s.UserCode).Distinct().ToList();
            return true;
        }
    }

    /// <summary>The compensation requests' final signature rows as the final signature screen writes and reads them.</summary>
    public partial class CompensationRequestFinalDayRestSignatureRepository
    {
        private static CompensationFingerPrintSignatureRows Rows => CompensationRequestForADayOfRestRepository.FinalSignatures;

        public CompensationRequestFinalDayRestSignatureModel GetById(int signatureId) => Rows.GetById<CompensationRequestFinalDayRestSignatureModel>(ConnectionString, signatureId);

        public List<CompensationRequestFinalDayRestSignatureModel> GetAllFinalByRequestIdz(List<long> requestIds) =>
            Rows.GetAllByIdz<CompensationRequestFinalDayRestSignatureModel>(ConnectionString, requestIds);

        public int GetSignatureStepNumber(long signatureId) => Rows.GetStepNumber(ConnectionString, signatureId);

        public long GetFinalSignatureIdForNotificationFirstSign(long requestId) => Rows.GetFirstSignId(ConnectionString, requestId);

        /// <summary>True when a final signer of the request has replied (the amounts after the factor are then the ones that signer saved).</summary>
        public bool CheckHaveAnySignatureDone(long requestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return Rows.AnyApproval(connection, requestId);
        }

        /// <summary>The last final signature of the request that was replied to.</summary>
        public long GetCodeSignatureDone(long requestId) =>
            GetAllFinalByRequestIdz(new List<long> { requestId }).Where(s => s.Approved != (byte)RequestSignatureReply.None)
                .OrderBy(s => s.StepNumber).Select(s => (long)s.CompensationRequestFinalDayRestSignatureId).LastOrDefault();

        /// <summary>The replied final signature of the step before the given signature's (null when none).</summary>
        public CompensationRequestFinalDayRestSignatureModel GetCompensationRequestFinalSignaturePrevious(int signatureId)
        {
            var signature = GetById(signatureId);
            return signature == null ? null : GetAllFinalByRequestIdz(new List<long> { signature.CompensationRequestForADayOfRestId })
                .Where(s => s.StepNumber < signature.StepNumber && s.Approved != (byte)RequestSignatureReply.None).OrderBy(s => s.StepNumber).LastOrDefault();
        }

        /// <summary>Saves the final signer's reply with the amounts after the factor; returns the next signer's user (0 when none) and the next row.</summary>
        public int SaveSignature(CompensationRequestFinalDayRestSignatureModel model, out long nextSignId)
        {
            int result = Rows.SaveSignature(ConnectionString, model, model.CompensationRequestForADayOfRestId, model.Approved, out nextSignId, out int operationResult);
            OperationResult = operationResult;
            return result;
        }

        /// <summary>Sets the request's cost center to the one the final signer chose (when one was chosen); returns the rows updated.</summary>
        public int UpdateCostCenterInRequest(CompensationRequestFinalDayRestSignatureModel model)
        {
            if (string.IsNullOrEmpty(model.CostCenter))
                return 0;
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Execute("UPDATE WF_CompensationRequestForADayOfRest SET CostCenter = @CostCenter WHERE CompensationRequestForADayOfRestId = @CompensationRequestForADayOfRestId", model);
        }

        /// <summary>The requests waiting for the final signature of searchModel.SrchUserId, one row a waiting signature with its request's fields.</summary>
        public List<CompensationRequestFinalDayRestSignatureModel> GetCompensationRequestFinalsByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<CompensationRequestFinalDayRestSignatureModel>(
                    "SELECT s.CompensationRequestFinalDayRestSignatureId, s.CompensationRequestForADayOfRestId, s.StepNumber, s.UserId, s.Turn, ISNULL(s.Approved, 0) AS Approved, " +
                    "r.EmployeeId AS EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, r.RequestDate, r.CostCenter " +
                    "FROM WF_CompensationRequestFinalDayRestSignature s INNER JOIN WF_CompensationRequestForADayOfRest r ON r.CompensationRequestForADayOfRestId = s.CompensationRequestForADayOfRestId " +
                    "LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId WHERE s.UserId = @userId AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) ORDER BY r.RequestDate DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId }).ToList();
        }
    }
}
