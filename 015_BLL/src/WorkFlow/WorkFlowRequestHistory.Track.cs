using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The employee's request history that the signature screens show (EmployeeHistoryCommon): the employee's requests of one
    /// type, with their dates and department approval named from WF_RequestStatus (RequestStatusCode, RequestStatusName,
    /// RequestStatusNameEn). The older request tables (WF_&lt;X&gt;Request) keep EmployeeId, AddDate, DepartmentApproval (and
    /// FromDate/ToDate where the request covers a period); the master requests keep EmployeeCode, RequestDate, RequestTypeCode.
    /// Without an employee in the search, the history is the signed-in employee's own.
    /// </summary>
    internal static class RequestHistoryQuery
    {
        internal static List<EmployeeRequestHistoryModel> Read(string connectionString, Languages language, string requestTable, bool hasPeriod, bool isMasterRequest,
            HistorySearch search, int currentEmployeeCode)
        {
            string employeeColumn = isMasterRequest ? "EmployeeCode" : "EmployeeId";
            string dateColumn = isMasterRequest ? "RequestDate" : "AddDate";
            string sql = "SELECT r." + employeeColumn + " AS EmployeeCode, r." + dateColumn + " AS RequestDate, " +
                         (hasPeriod ? "r.FromDate, r.ToDate, " : "") + "r.DepartmentApproval, " +
                         (language == Languages.Arabic ? "s.RequestStatusName" : "s.RequestStatusNameEn") + " AS DepartmentApprovalName " +
                         "FROM " + requestTable + " r LEFT JOIN WF_RequestStatus s ON s.RequestStatusCode = r.DepartmentApproval " +
                         "WHERE r." + employeeColumn + " = @employeeCode " +
                         (isMasterRequest ? "AND r.RequestTypeCode = @requestType " : "") +
                         "AND (@fromDate IS NULL OR r." + dateColumn + " >= @fromDate) AND (@toDate IS NULL OR r." + dateColumn + " < DATEADD(day, 1, @toDate)) " +
                         "AND (@status IS NULL OR r.DepartmentApproval = @status) ORDER BY r." + dateColumn + " DESC";
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<EmployeeRequestHistoryModel>(sql, new
                {
                    employeeCode = search.HistoryEmployeeId ?? currentEmployeeCode,
                    requestType = search.RequestType,
                    fromDate = search.SrchHistoryFromDate,
                    toDate = search.SrchHistoryToDate,
                    status = search.SrchHistoryResultStatus
                }).ToList();
            }
        }
    }

    public partial class CompensationRequestForADayOfRestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetCompensationRequestForADayOfRestByUserHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_CompensationRequestForADayOfRest", false, false, search, employeeCode);
    }

    public partial class OverTimeRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetOverTimeRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_OverTimeRequest", false, false, search, employeeCode);
    }

    public partial class FingerPrintRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetFingerPrintRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_FingerPrintRequest", false, false, search, employeeCode);
    }

    public partial class LoanRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetLoanRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_LoanRequest", false, false, search, employeeCode);
    }

    public partial class PenaltyRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetPenaltyRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_PenaltyRequest", false, false, search, employeeCode);
    }

    public partial class ChangeDayoffRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetChangeDayoffRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_ChangeDayoffRequest", false, false, search, employeeCode);
    }

    public partial class PromotionRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetPromotionRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_PromotionRequest", false, false, search, employeeCode);
    }

    public partial class PermissionRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetPermissionRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_PermissionRequest", false, false, search, employeeCode);
    }

    public partial class CombinedVacationsRequestSignatureRepository
    {
        /// <summary>The employee's vacations (WF_VacationRequest, the table the combined vacation requests are kept in).</summary>
        public List<EmployeeRequestHistoryModel> GetVacationRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_VacationRequest", true, false, search, employeeCode);
    }

    public partial class AirTicketRequestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetAirTicketRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_AirTicketRequest", false, false, search, employeeCode);
    }

    public partial class CompensationRequestFinalDayRestSignatureRepository
    {
        public List<EmployeeRequestHistoryModel> GetCompensationRequestFinalDayRestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_CompensationRequestFinalDayRest", false, false, search, employeeCode);
    }

    public partial class OverTimeRequestFinalSignatureRepository
    {
        /// <summary>The employee's overtime requests (the final approval signs WF_OverTimeRequest rows).</summary>
        public List<EmployeeRequestHistoryModel> GetOverTimeRequestRequestFinalDayRestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_OverTimeRequest", false, false, search, employeeCode);
    }

    public partial class MasterRequestsSignatureRepository
    {
        /// <summary>The employee's master requests of the search's request type.</summary>
        public List<EmployeeRequestHistoryModel> GetRequestHistory(HistorySearch search, int employeeCode) =>
            RequestHistoryQuery.Read(ConnectionString, LanguageId, "WF_MasterRequests", false, true, search, employeeCode);
    }
}
