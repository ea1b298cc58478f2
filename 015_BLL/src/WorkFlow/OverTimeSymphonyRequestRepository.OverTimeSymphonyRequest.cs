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
    /// The group overtime request screen (OverTimeSymphonyRequestController) over WF_OverTimeSymphonyRequest: one row an employee
    /// or casual post, the rows filed together share UnitNumber. A request counts while not refused (DepartmentApproval 2) nor closed by a cancel.
    /// </summary>
    public partial class OverTimeSymphonyRequestRepository
    {
        private const string RequestColumns =
            "UnitNumber, EmployeeId, SectionCode, SectionCodeRequest, PositionCode, GenderCode, RequestTypeCode, RequestDate, RequestDateHijri, TimeFrom, TimeTo, " +
            "IsNextDay, HoursCount, HoursCountAfterFactor, MinutesCount, MinutesCountAfterFactor, OvertimeTypeCode, Cost, EventTypeCode, EventName, EventLocation, " +
            "ExpectedRevenue, GuestCount, RequiredHours, RequiredStaffCount, RequestReason, Comment, RequesStatus, MainType, DepartmentApproval, HRApproval, TrackCode, " +
            "FileName, RecordAddBy, RecordAddDate, AddDateHijri, PYear, Period, CancelRequestNumber, Closed, RecordLastChangeBy, RecordChangeDate";

        private string SelectRequest =>
            "SELECT r.*, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS OverTimeTypeName, t.Factor, " +
            (LanguageId == Languages.Arabic ? "k.TrackName" : "k.TrackNameEn") + " AS TrackName, " +
            "CAST(CASE WHEN EXISTS (SELECT 1 FROM WF_OverTimeSymphonyRequestSignature s WHERE s.OverTimeRequestId = r.OverTimeRequestId AND s.Turn = 1) THEN 1 ELSE 0 END AS bit) AS HaveAnyApproval " +
            "FROM WF_OverTimeSymphonyRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId LEFT JOIN OvertimeType t ON t.OvertimeTypeCode = r.OvertimeTypeCode " +
            "LEFT JOIN WF_Track k ON k.TrackId = r.TrackCode ";

        private const string Counted = "ISNULL(MainType, 0) = 0 AND ISNULL(DepartmentApproval, 0) <> 2 AND ISNULL(Closed, 0) = 0 ";

        /// <summary>The requests the user filed, newest first, a page of them.</summary>
        public PagingResult<OverTimeSymphonyRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<OverTimeSymphonyRequestModel>(SelectRequest +
                    "WHERE r.RecordAddBy = @userId AND (@mainType IS NULL OR ISNULL(r.MainType, 0) = @mainType) AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) " +
                    "AND (@fromDate IS NULL OR r.RequestDate >= @fromDate) AND (@toDate IS NULL OR r.RequestDate <= @toDate) ORDER BY r.OverTimeRequestId DESC",
                    new { userId = searchModel.SrchUserId, mainType = searchModel.SrchMainType, employeeId = searchModel.SrchEmployeeId,
                          fromDate = searchModel.SrchRequestFromDate, toDate = searchModel.SrchRequestToDate }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<OverTimeSymphonyRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The request with its names and whether a signatory acted on it yet.</summary>
        public OverTimeSymphonyRequestModel GetDetailsById(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<OverTimeSymphonyRequestModel>(SelectRequest + "WHERE r.OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }

        public OverTimeSymphonyRequestModel GetByIdForLogData(long overTimeRequestId) => GetById(overTimeRequestId);

        /// <summary>1 when a counted request of the employee on the day overlaps the time, 2 when the employee has countPerDay of them that day, else 0.</summary>
        public byte CheckDuplicateOverTimeRequest(OverTimeSymphonyRequestModel request, int countPerDay) =>
            CheckDuplicate(request.EmployeeId, request.RequestDate, request.TimeFrom, request.TimeTo, request.IsNextDay, request.OverTimeRequestId, countPerDay);

        public byte CheckDuplicateOvertimeRequestEmployee(OverTimeSymphonyRequestEmployeeModel row, int countPerDay) =>
            row.RequestTypeCode != (byte)OverTimeType.Normal ? (byte)0 :
            CheckDuplicate(int.TryParse(row.EmployeeCodeStr, out int employeeId) ? employeeId : (int?)null, row.RequestDate, row.TimeFrom, row.TimeTo, row.IsNextDay, null, countPerDay);

        private byte CheckDuplicate(int? employeeId, DateTime requestDate, TimeSpan? timeFrom, TimeSpan? timeTo, bool isNextDay, long? exceptId, int countPerDay)
        {
            if (employeeId.GetValueOrDefault() == 0)
                return 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var sameDay = connection.Query<OverTimeSymphonyRequestModel>("SELECT OverTimeRequestId, TimeFrom, TimeTo, IsNextDay FROM WF_OverTimeSymphonyRequest " +
                    "WHERE EmployeeId = @employeeId AND CAST(RequestDate AS date) = @date AND (@exceptId IS NULL OR OverTimeRequestId <> @exceptId) AND " + Counted,
                    new { employeeId, date = requestDate.Date, exceptId }).ToList();
                TimeSpan End(TimeSpan? to, bool nextDay) => to.GetValueOrDefault() + (nextDay ? TimeSpan.FromDays(1) : TimeSpan.Zero);
                if (sameDay.Any(r => r.TimeFrom < End(timeTo, isNextDay) && timeFrom < End(r.TimeTo, r.IsNextDay)))
                    return 1;
                return (byte)(countPerDay > 0 && sameDay.Count >= countPerDay ? 2 : 0);
            }
        }

        /// <summary>True when the employee may be asked for on the day: no counted request of another group request names him that day.</summary>
        public bool DuplicationEmployee(int employeeId, DateTime requestDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return employeeId == 0 || connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_OverTimeSymphonyRequest WHERE EmployeeId = @employeeId " +
                    "AND CAST(RequestDate AS date) = @date AND RequestTypeCode = 1 AND " + Counted, new { employeeId, date = requestDate.Date }) == 0;
            }
        }

        /// <summary>The unit number of a new group request: one more than the highest.</summary>
        public int GetMaxUnutNumber()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT MAX(UnitNumber) FROM WF_OverTimeSymphonyRequest").GetValueOrDefault() + 1;
            }
        }

        /// <summary>Inserts the request; returns its id (OperationResult 1, or 0 when nothing was written).</summary>
        public long Add(OverTimeSymphonyRequestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<long?>("INSERT INTO WF_OverTimeSymphonyRequest (" + RequestColumns + ") OUTPUT INSERTED.OverTimeRequestId VALUES (@" +
                    RequestColumns.Replace(", ", ", @") + ")", request);
                OperationResult = id.HasValue ? 1 : 0;
                return id.GetValueOrDefault();
            }
        }

        public void Edit(OverTimeSymphonyRequestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_OverTimeSymphonyRequest SET " +
                    string.Join(", ", RequestColumns.Split(new[] { ", " }, StringSplitOptions.None).Where(c => c != "UnitNumber").Select(c => c + " = @" + c)) +
                    " WHERE OverTimeRequestId = @OverTimeRequestId", request);
            }
        }

        /// <summary>Adds the cancel request and closes the cancelled one; returns the cancel request's id.</summary>
        public long CancelOverTime(OverTimeSymphonyRequestModel request)
        {
            var id = Add(request);
            if (OperationResult > 0)
                using (var connection = new SqlConnection(ConnectionString))
                    connection.Execute("UPDATE WF_OverTimeSymphonyRequest SET Closed = 1 WHERE OverTimeRequestId = @CancelRequestNumber", new { request.CancelRequestNumber });
            return id;
        }

        /// <summary>Deletes the request with its signatures; a deleted cancel request opens the request it cancelled again.</summary>
        public void Delete(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_OverTimeSymphonyRequest SET Closed = 0 WHERE OverTimeRequestId = (SELECT CancelRequestNumber FROM WF_OverTimeSymphonyRequest WHERE OverTimeRequestId = @overTimeRequestId)",
                    new { overTimeRequestId });
                connection.Execute("DELETE FROM WF_OverTimeSymphonyRequestSignature WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
                OperationResult = connection.Execute("DELETE FROM WF_OverTimeSymphonyRequest WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }
    }

    public partial class OverTimeSymphonyRequestSignatureRepository
    {
        /// <summary>Lays out the signatures (UserId the signatory, kept in UserCode, which the signature screen reads).</summary>
        public void AddRange(List<OverTimeSymphonyRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = signatures.Sum(s => connection.Execute(
                    "INSERT INTO WF_OverTimeSymphonyRequestSignature (OverTimeRequestId, StepNumber, UserCode, Turn, Approved) VALUES (@OverTimeRequestId, @StepNumber, @UserId, @Turn, @Approved)", s));
            }
        }

        public List<OverTimeSymphonyRequestSignatureModel> GetAllByOverTimeSymphonyRequest(long overTimeRequestId) => GetAll(overTimeRequestId);
    }
}

namespace BLL.WorkFlow
{
    public partial class ChangeDayoffRequestRepository
    {
        /// <summary>True when an approved day-off change request (not a cancel) of the employee moves his day off to the date.</summary>
        public bool CheckEmployeeChangeDayOff(int employeeCode, DateTime date)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_ChangeDayoffRequest WHERE EmployeeId = @employeeCode AND CAST(RequestDate AS date) = @date " +
                    "AND DepartmentApproval = 1 AND ISNULL(MainType, 0) = 0", new { employeeCode, date = date.Date }) > 0;
            }
        }
    }
}

namespace BLL.Personal
{
    public partial class EmployeeDelegationRepositry
    {
        /// <summary>GetDelegatorId for a request whose add date and employee may be empty (the group overtime request).</summary>
        public Models.Personal.EmployeeModel GetDelegatorId(DateTime? date, int employeeCode, RequestType requestType, int? requestEmployeeId) =>
            GetDelegatorId(date.GetValueOrDefault(), employeeCode, requestType, requestEmployeeId.GetValueOrDefault());
    }
}
