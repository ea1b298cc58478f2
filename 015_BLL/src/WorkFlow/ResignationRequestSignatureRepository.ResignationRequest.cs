using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Personal;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The resignation signature screen's rows (WF_ResignationRequestSignature: Turn 0 the signer's turn, 2 a later step, 1 signed).
    /// The request's DepartmentApproval becomes the last step's approval or the first refusal; an approved request opens its
    /// disclaimer's signatures (WF_DisclaimerRequestSignature) on its disclaimer track.
    /// </summary>
    public partial class ResignationRequestSignatureRepository
    {
        private const string SelectSignature = "SELECT ResignationRequestSignatureCode, ResignationRequestCode, StepNumber, UserCode, UserTypeCode, Approved, Turn, Closed, " +
            "SignatureComment, SignatureDate, SignatureTime, SignatureDateHijri FROM WF_ResignationRequestSignature ";

        /// <summary>Inserts the request's signatories (a request edited before any reply loses its unsigned rows first).</summary>
        public void AddRange(List<ResignationRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_ResignationRequestSignature WHERE ResignationRequestCode IN @codes AND Approved = 0",
                    new { codes = signatures.Select(s => s.ResignationRequestCode).Distinct().ToList() });
                OperationResult = connection.Execute("INSERT INTO WF_ResignationRequestSignature (ResignationRequestCode, StepNumber, UserCode, UserTypeCode, Approved, Turn) " +
                    "VALUES (@ResignationRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Approved, @Turn)", signatures);
            }
        }

        public ResignationRequestSignatureModel GetById(int resignationRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ResignationRequestSignatureModel>(SelectSignature + "WHERE ResignationRequestSignatureCode = @resignationRequestSignatureCode",
                    new { resignationRequestSignatureCode });
            }
        }

        public List<ResignationRequestSignatureModel> GetAll(int resignationRequestCode) => GetAllByIdz(new List<int> { resignationRequestCode });

        public List<ResignationRequestSignatureModel> GetAllByIdz(List<int> resignationRequestCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ResignationRequestSignatureModel>(SelectSignature + "WHERE ResignationRequestCode IN @resignationRequestCodes ORDER BY ResignationRequestCode, StepNumber",
                    new { resignationRequestCodes }).ToList();
            }
        }

        /// <summary>The request's signatures, for its signatures' view.</summary>
        public List<ResignationRequestSignatureModel> GetResignationRequestSignatures(int resignationRequestCode) => GetAll(resignationRequestCode);

        /// <summary>The first row whose turn it is (the push notice's target).</summary>
        public long GetSignatureIdForNotificationFirstSign(int resignationRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 ResignationRequestSignatureCode FROM WF_ResignationRequestSignature " +
                    "WHERE ResignationRequestCode = @resignationRequestCode AND Turn = 0 ORDER BY StepNumber", new { resignationRequestCode }) ?? 0;
            }
        }

        public int GetSignatureStepNumber(int resignationRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_ResignationRequestSignature WHERE ResignationRequestSignatureCode = @resignationRequestSignatureCode",
                    new { resignationRequestSignatureCode }) ?? 0;
            }
        }

        public ResignationRequestModel GetResignationRequestWithSig(int resignationRequestCode) =>
            new ResignationRequestRepository(ConnectionString, LanguageId).GetResignationRequestWithSigById(resignationRequestCode);

        /// <summary>The requests waiting for the user's signature (searchModel.SrchUserId's turn), each with that signature, newest first.</summary>
        public List<ResignationRequestModel> GetResignationRequestsByUser(RequestSearch searchModel)
        {
            var repository = new ResignationRequestRepository(ConnectionString, LanguageId);
            using (var connection = new SqlConnection(ConnectionString))
            {
                var waiting = connection.Query<ResignationRequestSignatureModel>(SelectSignature.Replace("FROM WF_ResignationRequestSignature ",
                    "FROM WF_ResignationRequestSignature s ") + "WHERE s.UserCode = @SrchUserId AND s.Turn = 0 AND s.Approved = 0 " +
                    "AND (@SrchEmployeeId IS NULL OR EXISTS (SELECT 1 FROM WF_ResignationRequest r WHERE r.ResignationRequestCode = s.ResignationRequestCode AND r.EmployeeCode = @SrchEmployeeId)) " +
                    "ORDER BY s.ResignationRequestCode DESC", new { searchModel.SrchUserId, searchModel.SrchEmployeeId }).ToList();
                var requests = new List<ResignationRequestModel>();
                foreach (var signature in waiting)
                {
                    var request = repository.GetById(signature.ResignationRequestCode);
                    request.ResignationRequestSignatures = new List<ResignationRequestSignatureModel> { signature };
                    requests.Add(request);
                }
                return requests;
            }
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is. An approval hands the turn to the next waiting step (its user and
        /// signature come back) or, when no step is left, approves the request; a refusal closes the open steps and refuses the
        /// request. OperationResult is 0 when the row was not the signer's turn.
        /// </summary>
        public int SaveSignature(ResignationRequestSignatureModel model, out int nextSigId)
        {
            nextSigId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_ResignationRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, " +
                    "SignatureDate = @SignatureDate, SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserCode = @UserCode, Closed = 1 " +
                    "WHERE ResignationRequestSignatureCode = @ResignationRequestSignatureCode AND Turn = 0", model);
                if (OperationResult == 0)
                    return 0;
                if (model.Approved == (byte)RequestSignatureReply.Approved)
                {
                    var open = connection.QueryFirstOrDefault<ResignationRequestSignatureModel>(SelectSignature +
                        "WHERE ResignationRequestCode = @ResignationRequestCode AND Approved = 0 AND Turn IN (0, 2) ORDER BY Turn, StepNumber", model);
                    if (open != null)
                    {
                        if (open.Turn == 0)
                            return 0;
                        connection.Execute("UPDATE WF_ResignationRequestSignature SET Turn = 0 WHERE ResignationRequestCode = @ResignationRequestCode AND StepNumber = @StepNumber AND Turn = 2", open);
                        nextSigId = open.ResignationRequestSignatureCode;
                        return open.UserCode;
                    }
                }
                else
                    connection.Execute("UPDATE WF_ResignationRequestSignature SET Turn = 1, Closed = 1 WHERE ResignationRequestCode = @ResignationRequestCode AND Approved = 0", model);
                connection.Execute("UPDATE WF_ResignationRequest SET DepartmentApproval = @Approved WHERE ResignationRequestCode = @ResignationRequestCode", model);
                return 0;
            }
        }

        /// <summary>
        /// Opens the approved resignation's disclaimer: one signature row per step of its disclaimer track (the first step's turn
        /// on an ordered track, every step's otherwise); the first signers go to mailingList and userIdz. False, with the reason,
        /// when a step has nobody to sign it.
        /// </summary>
        public bool SaveDisclaimerRequestSignatures(ResignationRequestModel request, bool isAdd, ref string errorMessage, ref List<EmployeeModel> mailingList, ref List<int> userIdz)
        {
            var track = new TrackRepository(ConnectionString, LanguageId).GetById(request.DisclaimerTrackCode.GetValueOrDefault());
            var disclaimerRepository = new DisclaimerRequestSignatureRepository(ConnectionString, LanguageId);
            if (track == null || !isAdd || disclaimerRepository.GetAll(request.ResignationRequestCode.GetValueOrDefault()).Any())
                return true;
            var employeeRepository = new EmployeeRepository(ConnectionString, LanguageId);
            var signatures = new List<DisclaimerRequestSignatureModel>();
            int firstStep = track.WF_TrackDetail.Select(d => d.StepNumber).DefaultIfEmpty().Min();
            foreach (var step in track.WF_TrackDetail.OrderBy(d => d.StepNumber))
            {
                var user = employeeRepository.GetEmployeeByUserType(request.EmployeeCode, step.UserTypeId, step.UserId);
                if (user == null || user.UserId == 0)
                {
                    if (step.Skippable)
                        continue;
                    errorMessage = string.Format(Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, step.UserTypeName);
                    return false;
                }
                bool turn = !track.IsOrdered || step.StepNumber == firstStep;
                if (turn)
                {
                    mailingList.Add(user);
                    userIdz.Add(user.UserId.GetValueOrDefault());
                }
                signatures.Add(new DisclaimerRequestSignatureModel
                {
                    RequestCode = request.ResignationRequestCode.GetValueOrDefault(), RequestTypeId = (int)RequestType.ResignationRequest,
                    StepNumber = step.StepNumber, UserCode = user.UserId.GetValueOrDefault(), UserTypeCode = step.UserTypeId, Turn = (byte)(turn ? 0 : 2)
                });
            }
            disclaimerRepository.AddRange(signatures);
            return true;
        }
    }
}
