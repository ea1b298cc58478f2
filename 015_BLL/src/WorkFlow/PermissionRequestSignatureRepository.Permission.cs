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
    /// <summary>
    /// The signatures of the time permission requests (WF_PermissionRequestSignature), as the signature screen reads and
    /// writes them: one row a step (StepNumber) with its signer (UserId); Turn 0 the signer's turn, 1 acted on, 2 not
    /// yet; Approved the reply (RequestSignatureReply). The request's DepartmentApproval becomes 1 when the last step
    /// approves and 2 when a step refuses.
    /// </summary>
    public partial class PermissionRequestSignatureRepository
    {
        private const string SignatureSelect = "SELECT PermissionRequestSignatureId, PermissionRequestId, StepNumber, UserId, Turn, Approved, SignatureComment, " +
                                               "SignatureDate, SignatureTime, SignatureDateHijri FROM WF_PermissionRequestSignature ";

        public PermissionRequestSignatureModel GetById(long permissionRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PermissionRequestSignatureModel>(SignatureSelect + "WHERE PermissionRequestSignatureId = @permissionRequestSignatureId",
                    new { permissionRequestSignatureId });
            }
        }

        /// <summary>All the signatures of the given requests.</summary>
        public List<PermissionRequestSignatureModel> GetAllByIdz(List<long> permissionRequestIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PermissionRequestSignatureModel>(SignatureSelect + "WHERE PermissionRequestId IN @permissionRequestIds ORDER BY PermissionRequestId, StepNumber",
                    new { permissionRequestIds }).ToList();
            }
        }

        /// <summary>The given requests, each with its signatures.</summary>
        public List<PermissionRequestModel> GetListRequestWithSigByRequestIdz(List<long> permissionRequestIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var requests = connection.Query<PermissionRequestModel>(PermissionRequestRepository.RequestSelect + "WHERE r.PermissionRequestId IN @permissionRequestIds",
                    new { permissionRequestIds, arabic = LanguageId == Languages.Arabic }).ToList();
                var signatures = GetAllByIdz(permissionRequestIds);
                foreach (var request in requests)
                    request.PermissionRequestSignatures = signatures.Where(s => s.PermissionRequestId == request.PermissionRequestId).ToList();
                return requests;
            }
        }

        /// <summary>The requests waiting for the signature of searchModel.SrchUserId (the row is the signer's turn),
        /// narrowed by employee and request dates when given; each carries the waiting signature.</summary>
        public List<PermissionRequestModel> GetPermissionRequestByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<PermissionRequestModel, PermissionRequestSignatureModel, PermissionRequestModel>(
                    PermissionRequestRepository.RequestSelect.Replace(" FROM WF_PermissionRequest r", ", s.PermissionRequestSignatureId, s.PermissionRequestId, s.StepNumber, s.UserId, s.Turn, s.Approved " +
                    "FROM WF_PermissionRequest r INNER JOIN WF_PermissionRequestSignature s ON s.PermissionRequestId = r.PermissionRequestId") +
                    "WHERE s.UserId = @userId AND ISNULL(s.Turn, 0) = 0 AND ISNULL(s.Approved, 0) = 0 " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) AND (@fromDate IS NULL OR r.PermissionsDate >= @fromDate) AND (@toDate IS NULL OR r.PermissionsDate <= @toDate) " +
                    "ORDER BY r.PermissionsDate DESC",
                    (request, signature) => { request.PermissionRequestSignatures = new List<PermissionRequestSignatureModel> { signature }; return request; },
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, fromDate = searchModel.SrchRequestFromDate, toDate = searchModel.SrchRequestToDate, arabic = LanguageId == Languages.Arabic },
                    splitOn: "PermissionRequestSignatureId").ToList();
                return rows;
            }
        }

        /// <summary>
        /// Saves the signer's reply on its row (Turn 1). A refusal closes the request (DepartmentApproval 2); an
        /// approval gives the turn to the next step (Turn 0) and returns that signer, or, at the last step, approves the
        /// request (DepartmentApproval 1). Returns the next signer's user id (0 when none) and the next row's id.
        /// </summary>
        public int SaveSignature(PermissionRequestSignatureModel model, out long nextSignId)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PermissionRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserId = @UserId WHERE PermissionRequestSignatureId = @PermissionRequestSignatureId", model);
                if (OperationResult == 0)
                    return 0;

                if (model.Approved != (byte)RequestSignatureReply.Approved)
                {
                    connection.Execute("UPDATE WF_PermissionRequest SET DepartmentApproval = @approval WHERE PermissionRequestId = @PermissionRequestId",
                        new { approval = (byte)RequestSignatureReply.Rejected, model.PermissionRequestId });
                    return 0;
                }

                var next = connection.QueryFirstOrDefault<PermissionRequestSignatureModel>(SignatureSelect +
                    "WHERE PermissionRequestId = @PermissionRequestId AND StepNumber > (SELECT StepNumber FROM WF_PermissionRequestSignature WHERE PermissionRequestSignatureId = @PermissionRequestSignatureId) " +
                    "AND ISNULL(Approved, 0) = 0 ORDER BY StepNumber", model);
                if (next == null)
                {
                    connection.Execute("UPDATE WF_PermissionRequest SET DepartmentApproval = @approval WHERE PermissionRequestId = @PermissionRequestId",
                        new { approval = (byte)RequestSignatureReply.Approved, model.PermissionRequestId });
                    return 0;
                }

                connection.Execute("UPDATE WF_PermissionRequestSignature SET Turn = 0 WHERE PermissionRequestSignatureId = @PermissionRequestSignatureId", new { next.PermissionRequestSignatureId });
                nextSignId = next.PermissionRequestSignatureId;
                return next.UserId;
            }
        }

        /// <summary>The signer's choice of mission place for the request.</summary>
        public void UdatetRequestMissionPlace(long permissionRequestId, int missionPlaceCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_PermissionRequest SET MissionPlaceCode = @missionPlaceCode WHERE PermissionRequestId = @permissionRequestId",
                    new { permissionRequestId, missionPlaceCode });
            }
        }

        /// <summary>The step number of a signature row (0 when there is none, as after the last step).</summary>
        public int GetSignatureStepNumber(long permissionRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_PermissionRequestSignature WHERE PermissionRequestSignatureId = @permissionRequestSignatureId",
                    new { permissionRequestSignatureId }) ?? 0;
            }
        }

        /// <summary>
        /// How many permission requests (not refused, not cancelled) the employee has in the payroll period that holds
        /// <paramref name="date"/>: the period starts on day <paramref name="startPeriod"/> of a month (WFStartPeriodTransaction;
        /// 1 or less means the calendar month).
        /// </summary>
        public int GetPermissionCountPerMonth(int employeeId, int startPeriod, DateTime date)
        {
            DateTime from = PeriodStart(date, startPeriod), to = from.AddMonths(1);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_PermissionRequest WHERE EmployeeId = @employeeId AND PermissionsDate >= @from AND PermissionsDate < @to " +
                    "AND ISNULL(DepartmentApproval, 0) <> @rejected AND ISNULL(MainType, 0) = 0",
                    new { employeeId, from, to, rejected = (byte)RequestSignatureReply.Rejected });
            }
        }

        /// <summary>The first day of the payroll period that holds <paramref name="date"/>.</summary>
        public static DateTime PeriodStart(DateTime date, int startPeriod)
        {
            int day = Math.Max(1, Math.Min(startPeriod, 28));
            var start = new DateTime(date.Year, date.Month, day);
            return date.Date >= start ? start : start.AddMonths(-1);
        }

        /// <summary>The employee's attendance on the permission's day.</summary>
        public List<TimeAttendanceModel> GetEmployeeAttendance(int employeeId, DateTime permissionsDate, long permissionRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TimeAttendanceModel>("SELECT EmployeeCode, AttendanceDate, TimeIn, TimeOut, LateHours, EarlyLeaveHours, IsAbsent, VacationCode, TimePermissionTypeCode " +
                    "FROM TimeAttendance WHERE EmployeeCode = @employeeId AND CAST(AttendanceDate AS date) = CAST(@permissionsDate AS date) ORDER BY AttendanceDate",
                    new { employeeId, permissionsDate }).ToList();
            }
        }
    }
}
