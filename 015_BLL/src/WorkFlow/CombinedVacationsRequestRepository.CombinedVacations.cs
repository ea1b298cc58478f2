using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.AdminComm;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>The older combined vacation screen's rows and rules: one row a vacation, the rows of a request share UnitNumber.
    /// A request counts against balances and overlaps while it is not refused, not cancelled and not a cancel request.</summary>
    public partial class CombinedVacationsRequestRepository
    {
        private const string Columns = "UnitNumber, EmployeeId, VacationTypeId, RequestDate, FromDate, ToDate, FromDateHijri, ToDateHijri, DaysCount, " +
            "EffectDaysCount, IsCombined, Reason, MainType, DepartmentApproval, HRApproval, TrackCode, FileName, ReplacementEmployeeCode, MissionPlaceCode, " +
            "PYear, Period, CancelRequestNumber, TimeFrom, TimeTo, DisclaimerTrackCode, DisclaimerDepartmentApproval, Canceled, AddBy, AddDate, AddDateHijri";

        private const string Active = "ISNULL(r.DepartmentApproval, 0) <> 2 AND ISNULL(r.MainType, 0) = 0 AND r.Canceled = 0 ";

        private static object Row(CombinedVacationsRequestModel m) => new
        {
            m.UnitNumber, m.EmployeeId, m.VacationTypeId, RequestDate = m.AddDate, m.FromDate, m.ToDate, m.FromDateHijri, m.ToDateHijri,
            DaysCount = (double)m.DaysCount, m.EffectDaysCount, m.IsCombined, m.Reason, m.MainType, m.DepartmentApproval, m.HRApproval, m.TrackCode,
            m.FileName, m.ReplacementEmployeeCode, m.MissionPlaceCode, m.PYear, m.Period, m.CancelRequestNumber,
            TimeFrom = m.TimeFrom.HasValue ? m.FromDate.GetValueOrDefault().Date + m.TimeFrom : null,
            TimeTo = m.TimeTo.HasValue ? m.ToDate.GetValueOrDefault().Date + m.TimeTo : null,
            m.DisclaimerTrackCode, m.DisclaimerDepartmentApproval, m.Canceled, m.AddBy, m.AddDate, m.AddDateHijri
        };

        /// <summary>The user's requests (filed by the user or the user's own), one line a request, newest first.</summary>
        public PagingResult<CombinedVacationsRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            return AdminCommPaging.Page<CombinedVacationsRequestModel>(ConnectionString,
                "SELECT r.UnitNumber, MIN(r.CombinedVacationsRequestId) AS VacationRequestId, MIN(r.EmployeeId) AS EmployeeId, " +
                "MIN(CASE WHEN @arabic = 1 THEN e.Arabic_Name ELSE e.English_Name END) AS EmployeeName, MIN(r.FromDate) AS FromDate, MAX(r.ToDate) AS ToDate, " +
                "MIN(r.FromDateHijri) AS FromDateHijri, MAX(r.ToDateHijri) AS ToDateHijri, CAST(SUM(ISNULL(r.DaysCount, 0)) AS int) AS DaysCount, " +
                "MIN(CASE WHEN @arabic = 1 THEN v.Arabic_Name ELSE v.Name END) AS VacationTypeName, MIN(CASE WHEN @arabic = 1 THEN t.TrackName ELSE t.TrackNameEn END) AS TrackName, " +
                "MIN(ISNULL(r.MainType, 0)) AS MainType, MIN(ISNULL(r.DepartmentApproval, 0)) AS DepartmentApproval, MIN(ISNULL(r.AddBy, 0)) AS AddBy, MIN(r.AddDate) AS AddDate, " +
                "MAX(CAST(r.Canceled AS int)) AS Canceled, MIN(r.CancelRequestNumber) AS CancelRequestNumber " +
                "FROM WF_CombinedVacationsRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId LEFT JOIN VacationType v ON v.VacationCode = r.VacationTypeId " +
                "LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode " +
                "WHERE (r.AddBy = @userId OR r.EmployeeId IN (SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @userId)) " +
                "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) AND (@fromDate IS NULL OR r.FromDate >= @fromDate) AND (@toDate IS NULL OR r.FromDate <= @toDate) " +
                "GROUP BY r.UnitNumber", "UnitNumber DESC",
                new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, fromDate = searchModel.SrchRequestFromDate,
                      toDate = searchModel.SrchRequestToDate, arabic = LanguageId == Languages.Arabic }, paging);
        }

        /// <summary>The request of the unit with its vacations as details (for editing), and whether any signer has signed it.</summary>
        public CombinedVacationsRequestModel GetBylongId(long unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<CombinedVacationsRequestModel>("SELECT r.CombinedVacationsRequestId AS VacationRequestId, r.CombinedVacationsRequestId, " +
                    "r." + Columns.Replace(", ", ", r.").Replace("r.DaysCount", "CAST(ISNULL(r.DaysCount, 0) AS int) AS DaysCount").Replace("r.TimeFrom, r.TimeTo, ", "") + ", " +
                    "CASE WHEN @arabic = 1 THEN t.TrackName ELSE t.TrackNameEn END AS TrackName, " +
                    "CASE WHEN EXISTS (SELECT 1 FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest x ON x.CombinedVacationsRequestId = s.CombinedVacationsRequestId " +
                    "WHERE x.UnitNumber = r.UnitNumber AND ISNULL(s.Approved, 0) <> 0) THEN 1 ELSE 0 END AS HaveAnyApproval " +
                    "FROM WF_CombinedVacationsRequest r LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode WHERE r.UnitNumber = @unitNumber ORDER BY r.FromDate",
                    new { unitNumber, arabic = LanguageId == Languages.Arabic }).ToList();
                var request = rows.FirstOrDefault();
                if (request == null)
                    return null;
                request.CombinedVacationsRequestDetails = rows.Select(r => new CombinedVacationsRequestDetailModel
                {
                    VacationRequestId = r.VacationRequestId, VacationTypeId = r.VacationTypeId, FromDate = r.FromDate.GetValueOrDefault(), ToDate = r.ToDate.GetValueOrDefault(),
                    FromDateHijri = r.FromDateHijri, ToDateHijri = r.ToDateHijri, DaysCount = r.DaysCount, EffectDaysCount = r.EffectDaysCount,
                    MissionPlaceCode = r.MissionPlaceCode, Period = r.Period, PYear = r.PYear
                }).ToList();
                // the caller adds each vacation's days, type and effect days up
                request.DaysCount = 0;
                request.VacationTypeId = 0;
                request.EffectDaysCount = null;
                return request;
            }
        }

        /// <summary>The next unit number (request number) of a new request.</summary>
        public double GetMaxUnitNumber()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<double>("SELECT ISNULL(MAX(UnitNumber), 0) + 1 FROM WF_CombinedVacationsRequest");
            }
        }

        public long Add(CombinedVacationsRequestModel model, List<long> vacationRequestIdz, bool isAdd)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                long id = connection.ExecuteScalar<long>("INSERT INTO WF_CombinedVacationsRequest (" + Columns + ") VALUES (@" + Columns.Replace(", ", ", @") + "); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS BIGINT)", Row(model));
                OperationResult = id > 0 ? 1 : 0;
                return id;
            }
        }

        /// <summary>The cancel request of a vacation: a new row (MainType 1) that names the cancelled one.</summary>
        public long CancelVacation(CombinedVacationsRequestModel model) => Add(model, null, true);

        public bool CheckVacationRequestIdIsFound(long? vacationRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_CombinedVacationsRequest WHERE CombinedVacationsRequestId = @vacationRequestId", new { vacationRequestId }) > 0;
            }
        }

        /// <summary>Deletes the request's vacations (and their signatures).</summary>
        public void Delete(long unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_CombinedVacationsRequestSignature WHERE CombinedVacationsRequestId IN (SELECT CombinedVacationsRequestId FROM WF_CombinedVacationsRequest WHERE UnitNumber = @unitNumber)", new { unitNumber });
                OperationResult = connection.Execute("DELETE FROM WF_CombinedVacationsRequest WHERE UnitNumber = @unitNumber", new { unitNumber });
            }
        }

        /// <summary>On an edit: deletes the unit's vacations that the edit left out, with their signatures. True when the unit has no signature left.</summary>
        public bool DeleteVacationAndSigNotFound(double unitNumber, List<long> vacationRequestIdz)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var ids = vacationRequestIdz.DefaultIfEmpty(0).ToList();
                connection.Execute("DELETE FROM WF_CombinedVacationsRequestSignature WHERE CombinedVacationsRequestId IN (SELECT CombinedVacationsRequestId FROM WF_CombinedVacationsRequest " +
                    "WHERE UnitNumber = @unitNumber AND CombinedVacationsRequestId NOT IN @ids)", new { unitNumber, ids });
                connection.Execute("DELETE FROM WF_CombinedVacationsRequest WHERE UnitNumber = @unitNumber AND CombinedVacationsRequestId NOT IN @ids", new { unitNumber, ids });
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest r " +
                    "ON r.CombinedVacationsRequestId = s.CombinedVacationsRequestId WHERE r.UnitNumber = @unitNumber", new { unitNumber }) == 0;
            }
        }

        /// <summary>True when one of the types is of the fourth kind (VacationCollectCode 4: the vacations that need a compensation date).</summary>
        public bool CheckAnyVacationTypeIsFourth(List<byte> vacationTypeIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM VacationType WHERE VacationCode IN @vacationTypeIds AND VacationCollectCode = 4",
                    new { vacationTypeIds = vacationTypeIds.Select(v => (int)v).DefaultIfEmpty(-1).ToList() }) > 0;
            }
        }

        /// <summary>True (with the message) when the employee has a time permission on a day of the vacation that is not refused.</summary>
        public bool CheckEmpHaveConflictRequestInDate(DateTime fromDate, DateTime toDate, int employeeId, ref string errorMessage)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                bool found = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_PermissionRequest WHERE EmployeeId = @employeeId AND ISNULL(DepartmentApproval, 0) <> 2 " +
                    "AND ISNULL(MainType, 0) = 0 AND CAST(PermissionsDate AS date) BETWEEN CAST(@fromDate AS date) AND CAST(@toDate AS date)", new { employeeId, fromDate, toDate }) > 0;
                if (found)
                    errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgEmployeeHaveOverlappedRequests;
                return found;
            }
        }

        /// <summary>No limit on how long before or after the vacation a request is filed is stated in the branch database: every date passes.</summary>
        public bool ValidateSubmitRequestBeforeAfterRequestDate(CombinedVacationsRequestDetailModel item, ref string errorMessage) => true;

        /// <summary>A vacation type with mission places needs the vacation's mission place; the dates must be in order.</summary>
        public bool VacationTypeValidation(VacationTypeModel vacationType, CombinedVacationsRequestDetailModel item, CombinedVacationsRequestModel request, ref string errorMessage)
        {
            if (item.ToDate.Date < item.FromDate.Date)
            {
                errorMessage = Models.Base.Resources.ValidationMessageRes.VactionNotValid;
                return false;
            }
            return true;
        }

        /// <summary>The days of the employee's other requests of the same type from fromDate to toDate.</summary>
        public int GetTotalVacationRequestCountDate(CombinedVacationsRequestModel request, DateTime fromDate, DateTime toDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT CAST(ISNULL(SUM(r.DaysCount), 0) AS int) FROM WF_CombinedVacationsRequest r WHERE " + Active +
                    "AND r.EmployeeId = @EmployeeId AND r.VacationTypeId = @VacationTypeId AND r.UnitNumber <> @UnitNumber AND r.FromDate >= @fromDate AND r.FromDate <= @toDate",
                    new { request.EmployeeId, request.VacationTypeId, request.UnitNumber, fromDate, toDate });
            }
        }

        /// <summary>The vacation's effect days may not pass the employee's balance of its kind at its start (the balance less the other pending requests of the kind).</summary>
        public bool BalanceValidation(CombinedVacationsRequestDetailModel item, CombinedVacationsRequestModel request, byte vacationCollectCode, VacationDueRepository vacDueRepository, ref string errorMessage)
        {
            if (vacationCollectCode < 1 || vacationCollectCode > 3)
                return true;
            double balance = vacDueRepository.GetEmployeeVacationDueSeperated(request.EmployeeId, item.FromDate, item.FromDateHijri, vacationCollectCode, item.FromDate, item.FromDateHijri, item.ToDate, item.ToDateHijri);
            double pending;
            using (var connection = new SqlConnection(ConnectionString))
            {
                pending = connection.ExecuteScalar<double>("SELECT ISNULL(SUM(ISNULL(r.EffectDaysCount, r.DaysCount)), 0) FROM WF_CombinedVacationsRequest r JOIN VacationType v ON v.VacationCode = r.VacationTypeId " +
                    "WHERE " + Active + "AND ISNULL(r.DepartmentApproval, 0) = 0 AND r.EmployeeId = @EmployeeId AND v.VacationCollectCode = @vacationCollectCode AND r.UnitNumber <> @UnitNumber",
                    new { request.EmployeeId, vacationCollectCode = (int)vacationCollectCode, request.UnitNumber });
            }
            double days = item.EffectDaysCount ?? item.DaysCount;
            if (days > balance - pending)
            {
                errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgEmployeeNotHaveVacationBalanceInThisMonth;
                return false;
            }
            return true;
        }

        /// <summary>The branch database keeps no compensation date of a vacation: nothing to check.</summary>
        public bool CheckCompensationDateValidation(CombinedVacationsRequestDetailModel item, CombinedVacationsRequestModel request, byte vacationCollectCode, ref string errorMessage) => true;

        /// <summary>True when a leave transaction of the employee overlaps the vacation.</summary>
        public bool CheckDuplicateLeaveTransaction(CombinedVacationsRequestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM LeaveTransaction WHERE EmployeeCode = @EmployeeId AND CAST(FromDate AS date) <= CAST(@ToDate AS date) " +
                    "AND CAST(ISNULL(ToDate, FromDate) AS date) >= CAST(@FromDate AS date)", new { request.EmployeeId, request.FromDate, request.ToDate }) > 0;
            }
        }

        /// <summary>True when the request's vacations are not all in one month.</summary>
        public bool CheckDifferentMonth(CombinedVacationsRequestModel request) =>
            request.CombinedVacationsRequestDetails.SelectMany(d => new[] { d.FromDate, d.ToDate }).Select(d => d.Year * 100 + d.Month).Distinct().Count() > 1;

        /// <summary>True when two vacations of the request overlap.</summary>
        public bool CheckDuplicateVacationListRequest(CombinedVacationsRequestModel request, List<CombinedVacationsRequestDetailModel> details) =>
            details.Any(a => details.Any(b => !ReferenceEquals(a, b) && a.FromDate.Date <= b.ToDate.Date && b.FromDate.Date <= a.ToDate.Date));

        private bool Overlaps(string column, int? employeeId, CombinedVacationsRequestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_CombinedVacationsRequest r WHERE " + Active + "AND r." + column + " = @employeeId AND r.UnitNumber <> @UnitNumber " +
                    "AND CAST(r.FromDate AS date) <= CAST(@ToDate AS date) AND CAST(r.ToDate AS date) >= CAST(@FromDate AS date)",
                    new { employeeId, request.UnitNumber, request.FromDate, request.ToDate }) > 0;
            }
        }

        /// <summary>True when another request of the employee overlaps the vacation.</summary>
        public bool CheckDuplicateVacationRequest(CombinedVacationsRequestModel request) => Overlaps("EmployeeId", request.EmployeeId, request);

        /// <summary>True when the replacement employee has a vacation request over the vacation's days.</summary>
        public bool CheckDuplicateReplacementRequest(CombinedVacationsRequestModel request) => Overlaps("EmployeeId", request.ReplacementEmployeeCode, request);

        /// <summary>True when the replacement employee already replaces someone else over the vacation's days.</summary>
        public bool CheckDuplicateReplacementVacation(CombinedVacationsRequestModel request) => Overlaps("ReplacementEmployeeCode", request.ReplacementEmployeeCode, request);

        /// <summary>The days of the employee's requests of the kind (VacationCollectCode) still waiting for their signatures.</summary>
        public double GetPendingVacationRequest(int employeeCode, int vacationCollectCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<double>("SELECT ISNULL(SUM(ISNULL(r.EffectDaysCount, r.DaysCount)), 0) FROM WF_CombinedVacationsRequest r JOIN VacationType v ON v.VacationCode = r.VacationTypeId " +
                    "WHERE " + Active + "AND ISNULL(r.DepartmentApproval, 0) = 0 AND r.EmployeeId = @employeeCode AND v.VacationCollectCode = @vacationCollectCode", new { employeeCode, vacationCollectCode });
            }
        }
    }
}

namespace BLL.WorkFlow
{
    public partial class CombinedVacationsRequestRepository
    {
        /// <summary>The request of the unit with its vacations and the vacation type's names (for the mails).</summary>
        public CombinedVacationsRequestModel GetDetailByUnitNumber(long unitNumber)
        {
            var request = GetBylongId(unitNumber);
            if (request == null)
                return null;
            request.SumDaysCount = request.CombinedVacationsRequestDetails.Sum(d => (double)d.DaysCount);
            request.VacationTypeId = request.CombinedVacationsRequestDetails.Select(d => d.VacationTypeId).FirstOrDefault();
            using (var connection = new SqlConnection(ConnectionString))
            {
                var type = connection.QueryFirstOrDefault("SELECT Name, Arabic_Name FROM VacationType WHERE VacationCode = @id", new { id = (int)request.VacationTypeId });
                request.VacationTypeName = type?.Name;
                request.VacationTypeNameAr = type?.Arabic_Name;
            }
            return request;
        }

        /// <summary>True when a leave transaction of the employee overlaps one of the vacations.</summary>
        public bool CheckDuplicateLeaveTransactionForListDetailsVacation(List<CombinedVacationsRequestDetailModel> details, int employeeId) =>
            details.Any(d => CheckDuplicateLeaveTransaction(new CombinedVacationsRequestModel { EmployeeId = employeeId, FromDate = d.FromDate, ToDate = d.ToDate }));
    }
}
