using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Logging;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The signature management screen: lists the signature rows of one request type (of a signatory and turn) and hands them to
    /// another signatory, or back to pending. Request types with a signature table of their own (the ones their signature
    /// repositories name, WF_&lt;X&gt;Signature keyed by &lt;X&gt;SignatureCode, request WF_&lt;X&gt; keyed by &lt;X&gt;Code) are read
    /// there; every other type from the master requests (WF_MasterRequestsSignature / WF_MasterRequests with RequestTypeCode).
    /// </summary>
    public partial class ChangeRequestsSignaturesRepository : BaseRepository, IDisposable
    {
        private static readonly Dictionary<RequestType, string> OwnSignatureTables = new Dictionary<RequestType, string>
        {
            { RequestType.AirTicketRequest, "AirTicketRequest" },
            { RequestType.CasualRequest, "CasualRequest" },
            { RequestType.ChangeDayOffRequest, "ChangeDayoffRequest" },
            { RequestType.CombinedVacationsRequest, "CombinedVacationsRequest" },
            { RequestType.CompensationRequestFinalDayRest, "CompensationRequestFinalDayRest" },
            { RequestType.CompensationRequestForADayOfRest, "CompensationRequestForADayOfRest" },
            { RequestType.FingerPrintRequest, "FingerPrintRequest" },
            { RequestType.LoanRequest, "LoanRequest" },
            { RequestType.NewEmployeesRequest, "NewEmployeesRequest" },
            { RequestType.OvertimeRequestFinal, "OverTimeRequestFinal" },
            { RequestType.OverTimeRequest, "OverTimeRequest" },
            { RequestType.PenaltyRequest, "PenaltyRequest" },
            { RequestType.PermissionRequest, "PermissionRequest" },
            { RequestType.PromotionRequest, "PromotionRequest" },
            { RequestType.ResignationRequest, "ResignationRequest" }
        };

        // The time requests' tables are keyed ...Id and name the employee EmployeeId: signature table, its key, the request's
        // key, the request's table and its date column.
        private static readonly Dictionary<RequestType, string[]> IdKeyedTables = new Dictionary<RequestType, string[]>
        {
            { RequestType.PermissionRequest, new[] { "WF_PermissionRequestSignature", "PermissionRequestSignatureId", "PermissionRequestId", "WF_PermissionRequest", "PermissionsDate" } },
            { RequestType.OverTimeRequest, new[] { "WF_OverTimeRequestSignature", "OverTimeRequestSignatureId", "OverTimeRequestId", "WF_OverTimeRequest", "RequestDate" } },
            { RequestType.OvertimeRequestFinal, new[] { "WF_OverTimeRequestFinalSignature", "OverTimeRequestFinalSignatureId", "OverTimeRequestId", "WF_OverTimeRequest", "RequestDate" } },
            { RequestType.ChangeDayOffRequest, new[] { "WF_ChangeDayoffRequestSignature", "ChangeDayoffRequestSignatureId", "ChangeDayoffRequestId", "WF_ChangeDayoffRequest", "AddDate" } },
            { RequestType.CombinedVacationsRequest, new[] { "WF_CombinedVacationsRequestSignature", "CombinedVacationsRequestSignatureId", "CombinedVacationsRequestId", "WF_CombinedVacationsRequest", "RequestDate" } },
            { RequestType.FingerPrintRequest, new[] { "WF_FingerPrintRequestSignature", "FingerPrintRequestSignatureId", "FingerPrintRequestId", "WF_FingerPrintRequest", "AddDate" } },
            { RequestType.CompensationRequestForADayOfRest, new[] { "WF_CompensationRequestForADayOfRestSignature", "CompensationRequestForADayOfRestSignatureId", "CompensationRequestForADayOfRestId", "WF_CompensationRequestForADayOfRest", "AddDate" } },
            { RequestType.CompensationRequestFinalDayRest, new[] { "WF_CompensationRequestFinalDayRestSignature", "CompensationRequestFinalDayRestSignatureId", "CompensationRequestForADayOfRestId", "WF_CompensationRequestForADayOfRest", "AddDate" } }
        };

        public ChangeRequestsSignaturesRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The signature table, its key, its request key, the request table and its type filter for a request type.</summary>
        private static void Tables(int requestTypeCode, out string signatureTable, out string signatureKey, out string requestKey, out string requestTable, out string typeFilter)
        {
            if (IdKeyedTables.TryGetValue((RequestType)requestTypeCode, out var t))
            {
                signatureTable = t[0];
                signatureKey = t[1];
                requestKey = t[2];
                requestTable = "(SELECT " + t[2] + ", EmployeeId AS EmployeeCode, " + t[4] + " AS RequestDate FROM " + t[3] + ")";
                typeFilter = "1 = 1";
            }
            else if (OwnSignatureTables.TryGetValue((RequestType)requestTypeCode, out var name))
            {
                signatureTable = "WF_" + name + "Signature";
                signatureKey = name + "SignatureCode";
                requestKey = name + "Code";
                requestTable = "WF_" + name;
                typeFilter = "1 = 1";
            }
            else
            {
                signatureTable = "WF_MasterRequestsSignature";
                signatureKey = "MasterRequestSignatureCode";
                requestKey = "MasterRequestCode";
                requestTable = "WF_MasterRequests";
                typeFilter = "r.RequestTypeCode = @requestTypeCode";
            }
        }

        private string Select(int requestTypeCode, string where)
        {
            Tables(requestTypeCode, out var signatureTable, out var signatureKey, out var requestKey, out var requestTable, out var typeFilter);
            return "SELECT @requestTypeCode AS RequestTypeCode, s." + signatureKey + " AS RequestSignatureCode, s." + requestKey + " AS RequestCode, " +
                   "r.EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, s.UserCode, " +
                   (LanguageId == Languages.Arabic ? "u.Arabic_Name" : "u.Name") + " AS UserName, s.StepNumber, s.Turn, s.Approved, r.RequestDate " +
                   "FROM " + signatureTable + " s INNER JOIN " + requestTable + " r ON r." + requestKey + " = s." + requestKey + " " +
                   "LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeCode LEFT JOIN SecurityUser u ON u.SecurityUserCode = s.UserCode " +
                   "WHERE " + typeFilter + " AND " + where;
        }

        /// <summary>The signature rows of the request type at the given turn of the given signatory, of one employee,
        /// department or general request type when given.</summary>
        public List<ChangeRequestsSignaturesModel> GetRequestSignatures(int requestTypeCode, int? turn, int? userCode, int? employeeCode, string departmentCode, int? generalTypeCode)
        {
            string where = "s.Turn = @turn AND s.UserCode = @userCode AND ISNULL(s.Closed, 0) = 0 AND (@employeeCode IS NULL OR r.EmployeeCode = @employeeCode) " +
                           "AND (@departmentCode IS NULL OR e.DepartmentCode = @departmentCode)";
            if (generalTypeCode != null && requestTypeCode == (int)RequestType.GeneralRequest)
                where += " AND EXISTS (SELECT 1 FROM WF_GeneralRequest g WHERE g.MasterRequestCode = r.MasterRequestCode AND g.GeneralTypeCode = @generalTypeCode)";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ChangeRequestsSignaturesModel>(Select(requestTypeCode, where),
                    new { requestTypeCode, turn, userCode, employeeCode, departmentCode = string.IsNullOrEmpty(departmentCode) ? null : departmentCode, generalTypeCode }).ToList();
            }
        }

        /// <summary>The signature rows of the given keys, in the keys' order (the audit log pairs old and new copies by index).</summary>
        public List<IAuditModel> GetRequestSignaturesForLog(int requestTypeCode, List<long> requestSignatureIdz)
        {
            Tables(requestTypeCode, out _, out var signatureKey, out _, out _, out _);
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<ChangeRequestsSignaturesModel>(Select(requestTypeCode, "s." + signatureKey + " IN @requestSignatureIdz"),
                    new { requestTypeCode, requestSignatureIdz }).ToList();
                return requestSignatureIdz.Select(id => rows.FirstOrDefault(r => r.RequestSignatureCode == id)).Where(r => r != null).Cast<IAuditModel>().ToList();
            }
        }

        /// <summary>
        /// Hands the signature rows to delegatedUserCode; with delegatedUserCode 0 the rows go back to pending (no reply, open).
        /// OperationResult gets the rows changed.
        /// </summary>
        public void SaveRequestSignatures(List<ChangeRequestsSignaturesModel> requestsSignatures, int requestTypeCode, int delegatedUserCode, int userCode, DateTime systemDate)
        {
            Tables(requestTypeCode, out var signatureTable, out var signatureKey, out _, out _, out _);
            var ids = requestsSignatures.Select(p => p.RequestSignatureCode).ToList();
            string set = delegatedUserCode != 0
                ? "UserCode = @delegatedUserCode" + (IdKeyedTables.ContainsKey((RequestType)requestTypeCode) ? ", UserId = @delegatedUserCode" : "")
                : "Approved = 0, Closed = 0, SignatureDate = NULL, SignatureDateHijri = NULL";
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE " + signatureTable + " SET " + set + " WHERE " + signatureKey + " IN @ids",
                    new { delegatedUserCode, userCode, systemDate, ids });
            }
        }

        public void Dispose()
        {
        }
    }
}
