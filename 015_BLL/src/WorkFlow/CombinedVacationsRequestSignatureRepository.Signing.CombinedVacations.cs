using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The signature screen's side: a signer's reply moves the turn to the next step; the last approval approves the
    /// request's vacations (DepartmentApproval 1; an approved cancel request cancels the vacations it names), a refusal refuses them.</summary>
    public partial class CombinedVacationsRequestSignatureRepository
    {
        public List<CombinedVacationsRequestSignatureModel> GetAllByListUnitNumber(List<double> unitNumbers)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestSignatureModel>(SelectSignature + "WHERE r.UnitNumber IN @unitNumbers ORDER BY r.UnitNumber, s.StepNumber",
                    new { unitNumbers = unitNumbers.DefaultIfEmpty(-1).ToList() }).ToList();
            }
        }

        /// <summary>The request (its first vacation row) with its approval, track and whether it has a disclaimer track.</summary>
        public CombinedVacationsRequestModel GetVacationRequestById(long vacationRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = connection.QueryFirstOrDefault<CombinedVacationsRequestModel>("SELECT CombinedVacationsRequestId AS VacationRequestId, CombinedVacationsRequestId, UnitNumber, " +
                    "EmployeeId, FromDate, ToDate, ISNULL(MainType, 0) AS MainType, DepartmentApproval, ISNULL(TrackCode, 0) AS TrackCode, DisclaimerTrackCode, DisclaimerDepartmentApproval, " +
                    "ISNULL(AddBy, 0) AS AddBy, AddDate, AddDateHijri, CancelRequestNumber FROM WF_CombinedVacationsRequest WHERE CombinedVacationsRequestId = @vacationRequestId", new { vacationRequestId });
                if (request != null)
                    request.IsHaveDisclaimer = request.DisclaimerTrackCode.HasValue;
                return request;
            }
        }

        /// <summary>The requests whose signature waits for the user (the user's turn, not signed), one line a request.</summary>
        public List<CombinedVacationsRequestModel> GetVacationRequestByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>("SELECT s.CombinedVacationsRequestSignatureId AS VacationRequestSignatureId, ISNULL(s.StepNumber, 0) AS StepNumber, " +
                    "r.CombinedVacationsRequestId AS VacationRequestId, r.UnitNumber, r.EmployeeId, CASE WHEN @arabic = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName, " +
                    "r.FromDate, (SELECT MAX(x.ToDate) FROM WF_CombinedVacationsRequest x WHERE x.UnitNumber = r.UnitNumber) AS ToDate, " +
                    "CAST((SELECT SUM(ISNULL(x.DaysCount, 0)) FROM WF_CombinedVacationsRequest x WHERE x.UnitNumber = r.UnitNumber) AS int) AS DaysCount, " +
                    "ISNULL(r.MainType, 0) AS MainType, r.DepartmentApproval, ISNULL(r.TrackCode, 0) AS TrackCode, ISNULL(r.AddBy, 0) AS AddBy, r.AddDate, r.CancelRequestNumber " +
                    "FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest r ON r.CombinedVacationsRequestId = s.CombinedVacationsRequestId " +
                    "LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId " +
                    "WHERE ISNULL(s.UserId, s.UserCode) = @userId AND ISNULL(s.Turn, 0) = 0 AND ISNULL(s.Approved, 0) = 0 AND ISNULL(r.DepartmentApproval, 0) = 0 " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) ORDER BY r.UnitNumber DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, arabic = LanguageId == Languages.Arabic }).ToList();
            }
        }

        /// <summary>Writes the signer's reply and moves the request on. Returns the next signers' users (none after the last step or a refusal).</summary>
        public List<int> SaveSignature(CombinedVacationsRequestSignatureModel model, out long signatureId)
        {
            signatureId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CombinedVacationsRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserId = @UserId, Closed = 1 WHERE CombinedVacationsRequestSignatureId = @VacationRequestSignatureId", model);
                if (OperationResult == 0)
                    return new List<int>();

                double unitNumber = connection.ExecuteScalar<double>("SELECT r.UnitNumber FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest r " +
                    "ON r.CombinedVacationsRequestId = s.CombinedVacationsRequestId WHERE s.CombinedVacationsRequestSignatureId = @VacationRequestSignatureId", model);
                if (model.Approved == (byte)RequestSignatureReply.Rejected)
                {
                    SetApproval(connection, unitNumber, (byte)RequestSignatureReply.Rejected);
                    return new List<int>();
                }

                var waiting = connection.Query<CombinedVacationsRequestSignatureModel>(SelectSignature + "WHERE r.UnitNumber = @unitNumber AND ISNULL(s.Approved, 0) = 0 ORDER BY s.StepNumber",
                    new { unitNumber }).ToList();
                if (waiting.Count == 0)
                {
                    SetApproval(connection, unitNumber, (byte)RequestSignatureReply.Approved);
                    return new List<int>();
                }
                // On an ordered track the next step gets the turn; on an unordered one every step has it already.
                var next = waiting.Where(w => w.StepNumber == waiting.Min(x => x.StepNumber)).ToList();
                connection.Execute("UPDATE WF_CombinedVacationsRequestSignature SET Turn = 0 WHERE CombinedVacationsRequestSignatureId IN @ids", new { ids = next.Select(n => n.VacationRequestSignatureId).ToList() });
                signatureId = next[0].VacationRequestSignatureId;
                return next.Select(n => n.UserId).ToList();
            }
        }

        private static void SetApproval(SqlConnection connection, double unitNumber, byte approval)
        {
            connection.Execute("UPDATE WF_CombinedVacationsRequest SET DepartmentApproval = @approval WHERE UnitNumber = @unitNumber", new { unitNumber, approval });
            connection.Execute("UPDATE WF_CombinedVacationsRequestSignature SET Closed = 1 WHERE CombinedVacationsRequestId IN " +
                "(SELECT CombinedVacationsRequestId FROM WF_CombinedVacationsRequest WHERE UnitNumber = @unitNumber)", new { unitNumber });
            if (approval == (byte)RequestSignatureReply.Approved)
                connection.Execute("UPDATE WF_CombinedVacationsRequest SET Canceled = 1, Closed = 1 WHERE CombinedVacationsRequestId IN (SELECT CancelRequestNumber FROM WF_CombinedVacationsRequest " +
                    "WHERE UnitNumber = @unitNumber AND ISNULL(MainType, 0) = 1 AND CancelRequestNumber IS NOT NULL)", new { unitNumber });
        }

        /// <summary>After the batch: the request's approval as its signatures leave it (a request signed elsewhere keeps its own).</summary>
        public void UdatetApprovalRequest(CombinedVacationsRequestSignatureModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_CombinedVacationsRequest SET DepartmentApproval = 0 WHERE UnitNumber = @UnitNumber AND DepartmentApproval IS NULL", new { model.UnitNumber });
            }
        }

        /// <summary>The disclaimer track of the request the signature belongs to.</summary>
        public void UpdateDecimilarTrack(CombinedVacationsRequestSignatureModel model, int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CombinedVacationsRequest SET DisclaimerTrackCode = @trackId, DisclaimerDepartmentApproval = 0 WHERE UnitNumber = @UnitNumber",
                    new { trackId, model.UnitNumber });
            }
        }

        /// <summary>The disclaimer signatures of an approved request (WF_DisclaimerRequestSignature, the request's unit number as its code and
        /// RequestTypeId 11), from the employee's disclaimer track; the signers whose turn it is are returned for the mails.</summary>
        public bool SaveDisclaimerRequestSignatures(CombinedVacationsRequestModel request, bool isAdd, ref string message, ref List<EmployeeModel> toMailingList, ref List<int> userIdz)
        {
            var steps = RequestSignatureSteps.Build(ConnectionString, LanguageId, request.DisclaimerTrackCode.GetValueOrDefault(), request.EmployeeId, out bool missingSigner);
            if (missingSigner || steps.Count == 0)
            {
                message = string.Format(Models.WorkFlow.Resources.WFCommonRes.MsgEmployeeDontHavetrack, request.EmployeeId);
                return false;
            }
            var disclaimers = new DisclaimerRequestSignatureRepository(ConnectionString, LanguageId);
            disclaimers.AddRange(steps.Select(s => new DisclaimerRequestSignatureModel { RequestCode = (int)request.UnitNumber, RequestTypeId = (int)RequestType.CombinedVacationsRequest,
                StepNumber = s.StepNumber, UserCode = s.UserCode, UserTypeCode = s.UserTypeCode, Approved = 0, Turn = (byte)s.Turn }).ToList());
            var now = steps.Where(s => s.Turn == 0).ToList();
            userIdz = now.Select(s => s.UserCode).ToList();
            toMailingList = now.Where(s => s.Signer != null).Select(s => s.Signer).ToList();
            return disclaimers.OperationResult > 0;
        }
    }
}
