using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The overtime request screen (OverTimeRequestController): list, save, cancel and delete over WF_OverTimeRequest and
    /// its signatures (WF_OverTimeRequestSignature). A request that counts is one not refused (DepartmentApproval 2) and not closed by a cancel.
    /// </summary>
    public partial class OverTimeRequestRepository
    {
        private const string RequestColumns =
            "EmployeeId, RequestDate, RequestDateHijri, RequestDateTo, RequestDateToHijri, TimeFrom, TimeTo, IsNextDay, HoursCount, MinutesCount, " +
            "HoursCountAfterFactor, MinutesCountAfterFactor, Factor, Cost, OvertimeTypeCode, OvertimeEffectCode, DependOn, PermissionRequestId, VacationDate, " +
            "VacationCode, SectionCode, CostCenter, RequestReason, PYear, Period, MainType, CancelRequestNumber, Closed, DepartmentApproval, HRApproval, " +
            "RequesStatus, TrackCode, FileName, RecordAddBy, RecordAddDate, AddDateHijri";

        private string SelectRequest =>
            "SELECT r.*, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS OverTimeTypeName, " +
            (LanguageId == Languages.Arabic ? "k.TrackName" : "k.TrackNameEn") + " AS TrackName, " +
            "CAST(CASE WHEN EXISTS (SELECT 1 FROM WF_OverTimeRequestSignature s WHERE s.OverTimeRequestId = r.OverTimeRequestId AND s.Turn = 1) THEN 1 ELSE 0 END AS bit) AS HaveAnyApproval " +
            "FROM WF_OverTimeRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId LEFT JOIN OvertimeType t ON t.OvertimeTypeCode = r.OvertimeTypeCode " +
            "LEFT JOIN WF_Track k ON k.TrackId = r.TrackCode ";

        /// <summary>The requests the user added or made for the user's own employee, newest first, a page of them.</summary>
        public PagingResult<OverTimeRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging, bool overTimeFinalRequired)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<OverTimeRequestModel>(SelectRequest +
                    "WHERE (r.RecordAddBy = @userId OR r.EmployeeId = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) AND (@mainType IS NULL OR r.MainType = @mainType) " +
                    "AND (@fromDate IS NULL OR r.RequestDate >= @fromDate) AND (@toDate IS NULL OR r.RequestDate <= @toDate) ORDER BY r.OverTimeRequestId DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, mainType = searchModel.SrchMainType,
                          fromDate = searchModel.SrchRequestFromDate, toDate = searchModel.SrchRequestToDate }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<OverTimeRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The request with its names, its signatures (step order) and its days.</summary>
        public OverTimeRequestModel GetById(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<OverTimeRequestModel>(SelectRequest + "WHERE r.OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
                if (model == null)
                    return null;
                model.OvertimeRequestSignatures = connection.Query<OverTimeRequestSignatureModel>(
                    "SELECT * FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @overTimeRequestId ORDER BY StepNumber", new { overTimeRequestId }).ToList();
                model.OverTimeRequestDetails = connection.Query<OverTimeRequestDetailsModel>(
                    "SELECT * FROM WF_OverTimeRequestDetails WHERE OverTimeRequestId = @overTimeRequestId ORDER BY RequestDetailDate", new { overTimeRequestId }).ToList();
                return model;
            }
        }

        public OverTimeRequestModel GetDetailsById(long overTimeRequestId) => GetById(overTimeRequestId);

        /// <summary>The request's own row (for the audit log).</summary>
        public OverTimeRequestModel GetByIdForLog(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<OverTimeRequestModel>("SELECT * FROM WF_OverTimeRequest WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }

        /// <summary>
        /// 1 when a counted request of the employee on the request's day overlaps its time, 2 when the employee already has
        /// countPerDay counted requests on that day, else 0 (the request itself left out).
        /// </summary>
        public int CheckDuplicateOverTimeRequest(OverTimeRequestModel overTimeRequest, int countPerDay)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var sameDay = connection.Query<OverTimeRequestModel>(
                    "SELECT OverTimeRequestId, TimeFrom, TimeTo, IsNextDay FROM WF_OverTimeRequest WHERE EmployeeId = @EmployeeId " +
                    "AND CAST(RequestDate AS date) = CAST(@RequestDate AS date) AND ISNULL(MainType, 0) = 0 AND ISNULL(DepartmentApproval, 0) <> 2 AND ISNULL(Closed, 0) = 0 " +
                    "AND (@OverTimeRequestId IS NULL OR OverTimeRequestId <> @OverTimeRequestId)",
                    new { overTimeRequest.EmployeeId, overTimeRequest.RequestDate, overTimeRequest.OverTimeRequestId }).ToList();
                TimeSpan End(TimeSpan to, bool nextDay) => nextDay ? to.Add(TimeSpan.FromDays(1)) : to;
                if (sameDay.Any(r => r.TimeFrom < End(overTimeRequest.TimeTo, overTimeRequest.IsNextDay) && overTimeRequest.TimeFrom < End(r.TimeTo, r.IsNextDay)))
                    return 1;
                return countPerDay > 0 && sameDay.Count >= countPerDay ? 2 : 0;
            }
        }

        /// <summary>Inserts the request and its days; returns its id (OperationResult 1, or 0 when nothing was written).</summary>
        public long Add(OverTimeRequestModel overTimeRequest)
        {
            // The final (after attendance) approval goes along the employee's track of that type (WFOverTimeFinalRequired).
            overTimeRequest.FinalApprovalTrackCode = overTimeRequest.FinalApprovalTrackCode ?? new EmployeeTrackRepository(ConnectionString, LanguageId)
                .GetEmployeeTrack(overTimeRequest.EmployeeId, (int)RequestType.OvertimeRequestFinal)?.TrackId;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<long?>("INSERT INTO WF_OverTimeRequest (" + RequestColumns + ", FinalApprovalTrackCode) OUTPUT INSERTED.OverTimeRequestId VALUES (@" +
                    RequestColumns.Replace(", ", ", @") + ", @FinalApprovalTrackCode)", overTimeRequest);
                OperationResult = id.HasValue ? 1 : 0;
                if (id.HasValue)
                {
                    overTimeRequest.OverTimeRequestId = id;
                    SaveDetails(connection, overTimeRequest);
                }
                return id.GetValueOrDefault();
            }
        }

        /// <summary>Updates the request's fields and replaces its days (OperationResult: rows updated).</summary>
        public void Edit(OverTimeRequestModel overTimeRequest)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_OverTimeRequest SET " +
                    string.Join(", ", RequestColumns.Split(new[] { ", " }, StringSplitOptions.None).Select(c => c + " = @" + c)) +
                    " WHERE OverTimeRequestId = @OverTimeRequestId", overTimeRequest);
                if (OperationResult > 0)
                    SaveDetails(connection, overTimeRequest);
            }
        }

        private static void SaveDetails(SqlConnection connection, OverTimeRequestModel overTimeRequest)
        {
            connection.Execute("DELETE FROM WF_OverTimeRequestDetails WHERE OverTimeRequestId = @OverTimeRequestId", new { overTimeRequest.OverTimeRequestId });
            foreach (var detail in overTimeRequest.OverTimeRequestDetails ?? new List<OverTimeRequestDetailsModel>())
                connection.Execute("INSERT INTO WF_OverTimeRequestDetails (OverTimeRequestId, RequestDetailDate) VALUES (@OverTimeRequestId, @RequestDetailDate)",
                    new { overTimeRequest.OverTimeRequestId, detail.RequestDetailDate });
        }

        /// <summary>Adds the cancel request (MainType 1, CancelRequestNumber the cancelled one) and closes the cancelled one; returns its id.</summary>
        public long CancelOverTime(OverTimeRequestModel overTimeRequest)
        {
            var id = Add(overTimeRequest);
            if (OperationResult > 0)
                using (var connection = new SqlConnection(ConnectionString))
                    connection.Execute("UPDATE WF_OverTimeRequest SET Closed = 1 WHERE OverTimeRequestId = @CancelRequestNumber", new { overTimeRequest.CancelRequestNumber });
            return id;
        }

        /// <summary>Deletes the request with its days and signatures; a deleted cancel request opens the request it cancelled again.</summary>
        public void Delete(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_OverTimeRequest SET Closed = 0 WHERE OverTimeRequestId = (SELECT CancelRequestNumber FROM WF_OverTimeRequest WHERE OverTimeRequestId = @overTimeRequestId)",
                    new { overTimeRequestId });
                connection.Execute("DELETE FROM WF_OverTimeRequestDetails WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
                connection.Execute("DELETE FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
                OperationResult = connection.Execute("DELETE FROM WF_OverTimeRequest WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }
    }
}
