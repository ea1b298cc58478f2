using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The compensation requests for a day of rest (WF_CompensationRequestForADayOfRest; EmployeeId, AddBy and AddDate as the
    /// request history reads them) as the request, signature and final signature screens list, check and save them. A new
    /// request takes its employee's final approval track (request type 22, else its default track), which signs it once its
    /// own track approved it (DepartmentApproval 1); FinalApproval holds that track's outcome.
    /// </summary>
    public class CompensationRequestForADayOfRestRepository : BaseRepository, IDisposable
    {
        private const string Columns = "EmployeeId, CompensationAllowanceTypeCode, RequestDate, RequestDateHijri, Reason, DependOn, AllowanceType, FactorTypeCode, Factor, " +
                                       "BalanceFactor, CostCenter, Period, PYear, TrackCode, FinalApprovalTrackCode, MainType, CancelRequestNumber, DepartmentApproval, " +
                                       "HRApproval, FinalApproval, RequesStatus, Closed, AddBy, AddDate, AddDateHijri";

        public CompensationRequestForADayOfRestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT r.CompensationRequestForADayOfRestId, r.EmployeeId AS EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            "r.CompensationAllowanceTypeCode, " + (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS CompensationAllowanceTypeName, r.RequestDate, r.RequestDateHijri, " +
            "r.Reason, r.DependOn, r.AllowanceType, r.FactorTypeCode, ISNULL(r.Factor, 0) AS Factor, r.BalanceFactor, r.CostCenter, r.Period, r.PYear, r.TrackCode, r.FinalApprovalTrackCode, " +
            "ISNULL(r.MainType, 0) AS MainType, r.CancelRequestNumber, ISNULL(r.DepartmentApproval, 0) AS DepartmentApproval, ISNULL(r.HRApproval, 0) AS HRApproval, " +
            "ISNULL(r.FinalApproval, 0) AS FinalApproval, ISNULL(r.RequesStatus, 0) AS RequesStatus, ISNULL(r.Closed, 0) AS Closed, r.AddBy AS RecordAddBy, r.AddDate AS RecordAddDate, r.AddDateHijri " +
            "FROM WF_CompensationRequestForADayOfRest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId " +
            "LEFT JOIN WF_CompensationAllowanceType t ON t.CompensationAllowanceTypeCode = r.CompensationAllowanceTypeCode ";

        internal static readonly CompensationFingerPrintSignatureRows Signatures = new CompensationFingerPrintSignatureRows(
            "WF_CompensationRequestForADayOfRestSignature", "CompensationRequestForADayOfRestSignatureId", "CompensationRequestForADayOfRestId",
            "WF_CompensationRequestForADayOfRest", "DepartmentApproval");

        internal static readonly CompensationFingerPrintSignatureRows FinalSignatures = new CompensationFingerPrintSignatureRows(
            "WF_CompensationRequestFinalDayRestSignature", "CompensationRequestFinalDayRestSignatureId", "CompensationRequestForADayOfRestId",
            "WF_CompensationRequestForADayOfRest", "FinalApproval",
            ", CompensationDayAfterFactor, CompensationBalanceAfterFactor, CompensationMoneyAfterFactor, CompensationOverTimeAfterFactor");

        /// <summary>The requests the user added or made for the user's own employee, newest first, a page of them.</summary>
        public PagingResult<CompensationRequestForADayOfRestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<CompensationRequestForADayOfRestModel>(Select +
                    "WHERE (r.AddBy = @userId OR r.EmployeeId = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) ORDER BY r.CompensationRequestForADayOfRestId DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<CompensationRequestForADayOfRestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The given requests, each with its signatures and whether a signer replied.</summary>
        public List<CompensationRequestForADayOfRestModel> GetRequestWithSignByRequestIdz(List<long> requestIds)
        {
            if (requestIds.Count == 0)
                return new List<CompensationRequestForADayOfRestModel>();
            List<CompensationRequestForADayOfRestModel> requests;
            using (var connection = new SqlConnection(ConnectionString))
                requests = connection.Query<CompensationRequestForADayOfRestModel>(Select + "WHERE r.CompensationRequestForADayOfRestId IN @requestIds", new { requestIds }).ToList();
            var signatures = Signatures.GetAllByIdz<CompensationRequestForADayOfRestSignatureModel>(ConnectionString, requestIds);
            foreach (var request in requests)
            {
                request.CompensationRequestForADayOfRestSignatures = signatures.Where(s => s.CompensationRequestForADayOfRestId == request.CompensationRequestForADayOfRestId).ToList();
                request.HaveAnyApproval = request.CompensationRequestForADayOfRestSignatures.Any(s => s.Approved != (byte)RequestSignatureReply.None);
            }
            return requests;
        }

        public CompensationRequestForADayOfRestModel GetById(long requestId) => GetRequestWithSignByRequestIdz(new List<long> { requestId }).FirstOrDefault();

        public CompensationRequestForADayOfRestModel GetByIdForLogData(long requestId) => GetById(requestId);

        /// <summary>The request with its signatures and its track's name.</summary>
        public CompensationRequestForADayOfRestModel GetDetailsById(long requestId)
        {
            var model = GetById(requestId);
            if (model != null)
                using (var connection = new SqlConnection(ConnectionString))
                    model.TrackName = connection.QueryFirstOrDefault<string>(
                        "SELECT " + (LanguageId == Languages.Arabic ? "TrackName" : "TrackNameEn") + " FROM WF_Track WHERE TrackId = @TrackCode", new { model.TrackCode });
            return model;
        }

        /// <summary>The employee's requests that count (original, not refused).</summary>
        public List<CompensationRequestForADayOfRestModel> GetEmployeeCompensationRequestForADayOfRest(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<CompensationRequestForADayOfRestModel>(Select +
                    "WHERE r.EmployeeId = @employeeCode AND ISNULL(r.MainType, 0) = 0 AND ISNULL(r.DepartmentApproval, 0) <> @rejected AND ISNULL(r.FinalApproval, 0) <> @rejected",
                    new { employeeCode, rejected = (byte)RequestSignatureReply.Rejected }).ToList();
        }

        /// <summary>True when another request of the employee compensates the same day.</summary>
        public bool CheckDuplicateCompensationRequestForADayOfRest(CompensationRequestForADayOfRestModel request, List<CompensationRequestForADayOfRestModel> requests) =>
            (requests ?? new List<CompensationRequestForADayOfRestModel>()).Any(r => r.CompensationRequestForADayOfRestId != request.CompensationRequestForADayOfRestId
                                                                                     && r.RequestDate.Date == request.RequestDate.Date);

        /// <summary>Inserts the request with its final approval track; returns its id (OperationResult 1, or 0 when nothing was written).</summary>
        public long Add(CompensationRequestForADayOfRestModel request)
        {
            request.FinalApprovalTrackCode = request.FinalApprovalTrackCode ?? new EmployeeTrackRepository(ConnectionString, LanguageId)
                .GetEmployeeTrack(request.EmployeeCode, (int)RequestType.CompensationRequestFinalDayRest)?.TrackId;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<long?>("INSERT INTO WF_CompensationRequestForADayOfRest (" + Columns + ") OUTPUT INSERTED.CompensationRequestForADayOfRestId VALUES (" +
                    Columns.Replace("EmployeeId", "EmployeeCode").Replace("AddBy", "RecordAddBy").Replace("AddDate,", "RecordAddDate,").Replace(", ", ", @").Insert(0, "@") + ")", request);
                OperationResult = id.HasValue ? 1 : 0;
                return id.GetValueOrDefault();
            }
        }

        /// <summary>Updates the request's own fields; its signatures are made again from its track (OperationResult: rows updated).</summary>
        public void Edit(CompensationRequestForADayOfRestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CompensationRequestForADayOfRest SET CompensationAllowanceTypeCode = @CompensationAllowanceTypeCode, " +
                    "RequestDate = @RequestDate, RequestDateHijri = @RequestDateHijri, Reason = @Reason, DependOn = @DependOn, AllowanceType = @AllowanceType, " +
                    "FactorTypeCode = @FactorTypeCode, Factor = @Factor, BalanceFactor = @BalanceFactor, CostCenter = @CostCenter, Period = @Period, PYear = @PYear, " +
                    "TrackCode = @TrackCode WHERE CompensationRequestForADayOfRestId = @CompensationRequestForADayOfRestId", request);
                if (OperationResult > 0)
                    Signatures.DeleteByRequest(connection, request.CompensationRequestForADayOfRestId.GetValueOrDefault());
            }
        }

        /// <summary>Adds the cancel request (MainType cancel, CancelRequestNumber the cancelled one); returns its id.</summary>
        public long CancelCompensation(CompensationRequestForADayOfRestModel request) => Add(request);

        /// <summary>Deletes the request with its signatures (OperationResult: request rows deleted).</summary>
        public void Delete(long requestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                Signatures.DeleteByRequest(connection, requestId);
                FinalSignatures.DeleteByRequest(connection, requestId);
                OperationResult = connection.Execute("DELETE FROM WF_CompensationRequestForADayOfRest WHERE CompensationRequestForADayOfRestId = @requestId", new { requestId });
            }
        }

        public void Dispose()
        {
        }
    }
}
