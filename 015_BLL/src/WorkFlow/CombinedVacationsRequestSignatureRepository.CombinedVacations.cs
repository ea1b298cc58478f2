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
    /// <summary>The signatures of the older combined vacation screens: a request's signatures are on the first vacation row of its unit.</summary>
    public partial class CombinedVacationsRequestSignatureRepository
    {
        private string SelectSignature => "SELECT s.CombinedVacationsRequestSignatureId AS VacationRequestSignatureId, s.CombinedVacationsRequestId AS VacationRequestId, r.UnitNumber, " +
            "ISNULL(s.StepNumber, 0) AS StepNumber, ISNULL(s.UserId, s.UserCode) AS UserId, u.UserName, ISNULL(s.Turn, 0) AS Turn, s.Closed, ISNULL(s.Approved, 0) AS Approved, " +
            "s.SignatureComment, s.SignatureDate, s.SignatureTime, s.SignatureDateHijri, s.MissionPlaceCode " +
            "FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest r ON r.CombinedVacationsRequestId = s.CombinedVacationsRequestId " +
            "LEFT JOIN SecurityUser u ON u.SecurityUserCode = ISNULL(s.UserId, s.UserCode) ";

        public List<CombinedVacationsRequestSignatureModel> GetAll(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestSignatureModel>(SelectSignature + "WHERE r.UnitNumber = @unitNumber ORDER BY s.StepNumber, s.CombinedVacationsRequestSignatureId", new { unitNumber }).ToList();
            }
        }

        public List<CombinedVacationsRequestSignatureModel> GetAllByVacationRequest(long unitNumber) => GetAll(unitNumber);

        public CombinedVacationsRequestSignatureModel GetById(long vacationRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CombinedVacationsRequestSignatureModel>(SelectSignature + "WHERE s.CombinedVacationsRequestSignatureId = @vacationRequestSignatureId", new { vacationRequestSignatureId });
            }
        }

        /// <summary>The signature of the request whose turn comes first (0 when there is none).</summary>
        public long GetSignatureIdForNotificationFirstSign(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<long?>("SELECT TOP 1 s.CombinedVacationsRequestSignatureId FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest r " +
                    "ON r.CombinedVacationsRequestId = s.CombinedVacationsRequestId WHERE r.UnitNumber = @unitNumber AND ISNULL(s.Turn, 0) = 0 ORDER BY s.StepNumber", new { unitNumber }) ?? 0;
            }
        }

        /// <summary>The user of the request's first step.</summary>
        public int GetUserCodeForFirstSign(long unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 ISNULL(s.UserId, s.UserCode) FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest r " +
                    "ON r.CombinedVacationsRequestId = s.CombinedVacationsRequestId WHERE r.UnitNumber = @unitNumber ORDER BY s.StepNumber", new { unitNumber }) ?? 0;
            }
        }

        public int GetSignatureStepNumber(long vacationRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_CombinedVacationsRequestSignature WHERE CombinedVacationsRequestSignatureId = @vacationRequestSignatureId", new { vacationRequestSignatureId }) ?? 0;
            }
        }

        /// <summary>Writes the request's signatures from the employee's track (see <see cref="RequestSignatureSteps"/>). An edited request
        /// keeps its signatures unless the edit left it with none. The signers whose turn it is are returned for the mails.</summary>
        public bool SaveRequestSignatures(CombinedVacationsRequestModel request, bool isAdd, bool signatureNotFound, ref string message, ref List<EmployeeModel> toMailingList, ref List<int> userIdz) =>
            SaveSignatures(request, isAdd, signatureNotFound, null, ref message, ref toMailingList, ref userIdz);

        /// <summary>As <see cref="SaveRequestSignatures"/>, with the replacement employee's approval as the first step.</summary>
        public bool SaveReplacementEmployee(CombinedVacationsRequestModel request, bool isAdd, bool signatureNotFound, ref string message, ref List<EmployeeModel> toMailingList, ref List<int> userIdz)
        {
            var replacement = new Personal.EmployeeRepository(ConnectionString, LanguageId).GetEmployeeByUserType(request.ReplacementEmployeeCode, null, null);
            return SaveSignatures(request, isAdd, signatureNotFound, replacement, ref message, ref toMailingList, ref userIdz);
        }

        private bool SaveSignatures(CombinedVacationsRequestModel request, bool isAdd, bool signatureNotFound, EmployeeModel replacement, ref string message, ref List<EmployeeModel> toMailingList, ref List<int> userIdz)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                long firstId = connection.ExecuteScalar<long>("SELECT MIN(CombinedVacationsRequestId) FROM WF_CombinedVacationsRequest WHERE UnitNumber = @UnitNumber", new { request.UnitNumber });
                if (!isAdd && !signatureNotFound && connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_CombinedVacationsRequestSignature WHERE CombinedVacationsRequestId = @firstId", new { firstId }) > 0)
                    return true;

                var steps = RequestSignatureSteps.Build(ConnectionString, LanguageId, request.TrackCode, request.EmployeeId, out bool missingSigner);
                if (replacement?.UserId != null)
                    steps.Insert(0, new RequestSignatureStep { StepNumber = 0, UserCode = replacement.UserId.Value, Signer = replacement });
                if (missingSigner || steps.Count == 0)
                {
                    message = string.Format(Models.WorkFlow.Resources.WFCommonRes.MsgEmployeeDontHavetrack, request.EmployeeId);
                    return false;
                }
                bool ordered = replacement?.UserId != null || connection.ExecuteScalar<bool>("SELECT ISNULL(MAX(CAST(IsOrdered AS int)), 0) FROM WF_Track WHERE TrackId = @TrackCode", new { request.TrackCode });
                for (int i = 0; i < steps.Count; i++)
                    steps[i].Turn = !ordered || i == 0 ? 0 : 2;

                connection.Execute("DELETE FROM WF_CombinedVacationsRequestSignature WHERE CombinedVacationsRequestId = @firstId", new { firstId });
                OperationResult = connection.Execute("INSERT INTO WF_CombinedVacationsRequestSignature (CombinedVacationsRequestId, StepNumber, UserCode, UserId, Turn, Approved) " +
                    "VALUES (@firstId, @StepNumber, @UserCode, @UserCode, @Turn, 0)", steps.Select(s => new { firstId, s.StepNumber, s.UserCode, s.Turn }));

                var now = steps.Where(s => s.Turn == 0).ToList();
                userIdz = now.Select(s => s.UserCode).ToList();
                toMailingList = now.Where(s => s.Signer != null).Select(s => s.Signer).ToList();
                return OperationResult > 0;
            }
        }
    }
}
