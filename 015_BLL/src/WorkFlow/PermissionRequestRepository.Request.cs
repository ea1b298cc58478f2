using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.AdminComm;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The time permission request screen: its list, save, delete and cancel, and the checks a request passes against its
    /// permission type's limits (TimePermissionsType: MaxRequestsPerDay, MaxRequestsPerMonth, MaxMinutes, MinMinutes,
    /// MaxMonthMinutes, HiringFromMonths, VacationAffectionCode; an empty limit does not apply). A request's times are kept
    /// as date and time on its day; refused, cancelled (Closed) and cancelling requests do not count against the limits.
    /// </summary>
    public partial class PermissionRequestRepository
    {
        private const string Columns = "EmployeeId, TimePermissionCode, PermissionsDate, PermissionsDateHijri, TimeFrom, TimeTo, TotalMinutes, PYear, Period, Reason, " +
                                       "MissionPlaceCode, MainType, DepartmentApproval, HRApproval, TrackCode, FileName, CancelRequestNumber, AddBy, AddDate, AddDateHijri";

        /// <summary>The requests the user filed or that are the user's own, newest first.</summary>
        public PagingResult<PermissionRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            return AdminCommPaging.Page<PermissionRequestModel>(ConnectionString, RequestSelect +
                "WHERE (r.AddBy = @userId OR r.EmployeeId IN (SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @userId)) " +
                "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) AND (@mainType IS NULL OR r.MainType = @mainType) " +
                "AND (@fromDate IS NULL OR r.PermissionsDate >= @fromDate) AND (@toDate IS NULL OR r.PermissionsDate <= @toDate)", "PermissionRequestId DESC",
                new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, mainType = searchModel.SrchMainType,
                      fromDate = searchModel.SrchRequestFromDate, toDate = searchModel.SrchRequestToDate, arabic = LanguageId == Languages.Arabic }, paging);
        }

        public PermissionRequestModel GetByIdForLog(long permissionRequestId) => GetById(permissionRequestId);

        private static object Row(PermissionRequestModel model) => new
        {
            model.PermissionRequestId, model.EmployeeId, model.TimePermissionCode, model.PermissionsDate, model.PermissionsDateHijri,
            TimeFrom = model.PermissionsDate.Date + model.TimeFrom, TimeTo = model.PermissionsDate.Date + model.TimeTo,
            TotalMinutes = model.TotalMinutes ?? (int)(model.TimeTo - model.TimeFrom).TotalMinutes, model.PYear, model.Period, model.Reason,
            model.MissionPlaceCode, model.MainType, model.DepartmentApproval, model.HRApproval, model.TrackCode, FileName = model.AttachementFilePath,
            model.CancelRequestNumber, model.AddBy, model.AddDate, model.AddDateHijri
        };

        public long Add(PermissionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                long id = connection.ExecuteScalar<long>("INSERT INTO WF_PermissionRequest (" + Columns + ") VALUES (@" + Columns.Replace(", ", ", @") + "); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS BIGINT)", Row(model));
                OperationResult = id > 0 ? 1 : 0;
                return id;
            }
        }

        public void Edit(PermissionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PermissionRequest SET " +
                    string.Join(", ", Columns.Split(new[] { ", " }, StringSplitOptions.None).Where(c => c != "AddBy" && c != "AddDate" && c != "AddDateHijri").Select(c => c + " = @" + c)) +
                    " WHERE PermissionRequestId = @PermissionRequestId", Row(model));
            }
        }

        /// <summary>Deletes the request with its signatures; a cancelling request opens the request it cancelled again.</summary>
        public void Delete(long permissionRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_PermissionRequest SET Closed = 0 WHERE PermissionRequestId = (SELECT CancelRequestNumber FROM WF_PermissionRequest WHERE PermissionRequestId = @permissionRequestId)",
                    new { permissionRequestId });
                connection.Execute("DELETE FROM WF_PermissionRequestSignature WHERE PermissionRequestId = @permissionRequestId", new { permissionRequestId });
                OperationResult = connection.Execute("DELETE FROM WF_PermissionRequest WHERE PermissionRequestId = @permissionRequestId", new { permissionRequestId });
            }
        }

        /// <summary>Files the cancelling request (model.CancelRequestNumber names the cancelled one) and closes the cancelled request.</summary>
        public long CancelPermission(PermissionRequestModel model)
        {
            long id = Add(model);
            if (id > 0)
                using (var connection = new SqlConnection(ConnectionString))
                    OperationResult = connection.Execute("UPDATE WF_PermissionRequest SET Closed = 1 WHERE PermissionRequestId = @CancelRequestNumber", new { model.CancelRequestNumber });
            return id;
        }

        public int GetClosingYear()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT MAX(PYear) FROM Closing") ?? DateTime.Today.Year;
        }

        public int GetClosingMonth(int closingYear)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT MAX(Period) FROM Closing WHERE PYear = @closingYear", new { closingYear }) ?? 0;
        }

        /// <summary>The employee's requests that still count: not refused, not cancelled, not cancelling another.</summary>
        public List<PermissionRequestModel> GetEmployeePermissionRequests(int employeeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<PermissionRequestModel>(RequestSelect + "WHERE r.EmployeeId = @employeeId AND ISNULL(r.DepartmentApproval, 0) <> @refused " +
                    "AND ISNULL(r.Closed, 0) = 0 AND ISNULL(r.MainType, 0) <> @cancelled",
                    new { employeeId, refused = (byte)RequestState.Refused, cancelled = (byte)RequestStatus.Cancelled, arabic = LanguageId == Languages.Arabic }).ToList();
        }

        private static IEnumerable<PermissionRequestModel> Others(PermissionRequestModel request, List<PermissionRequestModel> requests) =>
            requests.Where(p => p.PermissionRequestId != request.PermissionRequestId);

        private int? TypeLimit(byte timePermissionCode, string column)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT " + column + " FROM TimePermissionsType WHERE TimePermissionTypeCode = @timePermissionCode", new { timePermissionCode });
        }

        private static int Minutes(PermissionRequestModel request) => request.TotalMinutes ?? (int)(request.TimeTo - request.TimeFrom).TotalMinutes;

        /// <summary>True when another of the employee's requests on the same day overlaps the request's times.</summary>
        public bool CheckDuplicatePermissionRequest(PermissionRequestModel request, List<PermissionRequestModel> requests) =>
            Others(request, requests).Any(p => p.PermissionsDate.Date == request.PermissionsDate.Date && p.TimeFrom < request.TimeTo && request.TimeFrom < p.TimeTo);

        /// <summary>True when the employee already has the type's most requests on the request's day.</summary>
        public bool CheckMaxPermissionRequestsPerDay(PermissionRequestModel request, List<PermissionRequestModel> requests)
        {
            int? max = TypeLimit(request.TimePermissionCode, "MaxRequestsPerDay");
            return max.HasValue && Others(request, requests).Count(p => p.TimePermissionCode == request.TimePermissionCode && p.PermissionsDate.Date == request.PermissionsDate.Date) >= max;
        }

        /// <summary>True when the employee already has the type's most requests in the request's month.</summary>
        public bool CheckMaxPermissionRequestsPerMonth(PermissionRequestModel request, List<PermissionRequestModel> requests, out int maxRequestsPerMonth)
        {
            int? max = TypeLimit(request.TimePermissionCode, "MaxRequestsPerMonth");
            maxRequestsPerMonth = max ?? 0;
            return max.HasValue && Others(request, requests).Count(p => p.TimePermissionCode == request.TimePermissionCode &&
                p.PermissionsDate.Year == request.PermissionsDate.Year && p.PermissionsDate.Month == request.PermissionsDate.Month) >= max;
        }

        /// <summary>True when the request is longer than its type allows (permMinutes: the limit).</summary>
        public bool CheckMaxMinutesForPermissionRequest(PermissionRequestModel request, ref int permMinutes)
        {
            int? max = TypeLimit(request.TimePermissionCode, "MaxMinutes");
            permMinutes = max ?? 0;
            return max.HasValue && Minutes(request) > max;
        }

        /// <summary>True when the request is shorter than its type requires (permMinutes: the least).</summary>
        public bool CheckMinMinutesForPermissionRequest(PermissionRequestModel request, ref int permMinutes)
        {
            int? min = TypeLimit(request.TimePermissionCode, "MinMinutes");
            permMinutes = min ?? 0;
            return min.HasValue && Minutes(request) < min;
        }

        /// <summary>True when the month's minutes of the type with this request pass the type's monthly minutes (maxAllowedMinutes: what is left).</summary>
        public bool CheckFlexibleMinutesForPermissionRequest(PermissionRequestModel request, List<PermissionRequestModel> requests, ref int maxAllowedMinutes)
        {
            int? max = TypeLimit(request.TimePermissionCode, "MaxMonthMinutes");
            if (!max.HasValue)
                return false;
            int used = Others(request, requests).Where(p => p.TimePermissionCode == request.TimePermissionCode &&
                p.PermissionsDate.Year == request.PermissionsDate.Year && p.PermissionsDate.Month == request.PermissionsDate.Month).Sum(Minutes);
            maxAllowedMinutes = Math.Max(0, max.Value - used);
            return used + Minutes(request) > max;
        }

        /// <summary>False when the employee was hired less than the type's HiringFromMonths before the request's day.</summary>
        public bool CheckEmployeeHiringFromMonths(PermissionRequestModel request, out int? hiringFromMonth)
        {
            hiringFromMonth = TypeLimit(request.TimePermissionCode, "HiringFromMonths");
            if (!hiringFromMonth.HasValue)
                return true;
            using (var connection = new SqlConnection(ConnectionString))
            {
                DateTime? hiringDate = connection.ExecuteScalar<DateTime?>("SELECT HiringDate FROM Employee WHERE EmployeeCode = @EmployeeId", new { request.EmployeeId });
                return !hiringDate.HasValue || hiringDate.Value.AddMonths(hiringFromMonth.Value) <= request.PermissionsDate;
            }
        }

        public int? GetVacationAffectionCode(byte timePermissionCode) => TypeLimit(timePermissionCode, "VacationAffectionCode");

        /// <summary>The employee's approved permissions on the day, as "from - to" times.</summary>
        public List<LookupModel> GetPermissionRequestTime(DateTime permissionDate, int employeeId)
        {
            return GetEmployeePermissionRequests(employeeId).Where(p => p.PermissionsDate.Date == permissionDate.Date && p.DepartmentApproval == (byte)RequestState.Approved)
                .Select(p => new LookupModel { LookupCode = (int)p.PermissionRequestId.GetValueOrDefault(), LookupName = p.TimeFromFormatted + " - " + p.TimeToFormatted }).ToList();
        }

        /// <summary>Whether a request of the track is still waiting for its signatures.</summary>
        public bool CheckHavePermissionRequestByTrackId(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_PermissionRequest WHERE TrackCode = @trackId AND ISNULL(DepartmentApproval, 0) = 0", new { trackId }) > 0;
        }
    }
}
