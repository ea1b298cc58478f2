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
    /// The fingerprint requests (WF_FingerPrintRequest; EmployeeId, AddBy and AddDate as the request history reads them) as the
    /// fingerprint request and signature screens list, check and save them. A request that counts is an original request
    /// (MainType 0) that was not refused.
    /// </summary>
    public class FingerPrintRequestRepository : BaseRepository, IDisposable
    {
        private const string Columns = "EmployeeId, FingerPrintTypeCode, RequestDate, RequestDateHijri, RequestTime, Reason, TrackCode, MainType, CancelRequestNumber, " +
                                       "DepartmentApproval, RequesStatus, Closed, FileName, AddBy, AddDate, AddDateHijri";

        public FingerPrintRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT r.FingerPrintRequestId, r.EmployeeId, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, r.FingerPrintTypeCode, " +
            (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS FingerPrintTypeName, r.RequestDate, r.RequestDateHijri, r.RequestTime, r.Reason, r.TrackCode, " +
            "ISNULL(r.MainType, 0) AS MainType, r.CancelRequestNumber, ISNULL(r.DepartmentApproval, 0) AS DepartmentApproval, ISNULL(r.RequesStatus, 0) AS RequesStatus, " +
            "ISNULL(r.Closed, 0) AS Closed, r.FileName, r.AddBy AS RecordAddBy, r.AddDate AS RecordAddDate, r.AddDateHijri " +
            "FROM WF_FingerPrintRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId LEFT JOIN WF_FingerPrintType t ON t.FingerPrintTypeCode = r.FingerPrintTypeCode ";

        internal static readonly CompensationFingerPrintSignatureRows Signatures = new CompensationFingerPrintSignatureRows(
            "WF_FingerPrintRequestSignature", "FingerPrintRequestSignatureId", "FingerPrintRequestId", "WF_FingerPrintRequest", "DepartmentApproval");

        /// <summary>The requests the user added or made for the user's own employee, newest first, a page of them.</summary>
        public PagingResult<FingerPrintRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<FingerPrintRequestModel>(Select +
                    "WHERE (r.AddBy = @userId OR r.EmployeeId = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR r.EmployeeId = @employeeId) ORDER BY r.FingerPrintRequestId DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<FingerPrintRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The given requests, each with its signatures and whether a signer replied.</summary>
        public List<FingerPrintRequestModel> GetListRequestWithSigByRequestIdz(List<long> fingerPrintRequestIds)
        {
            if (fingerPrintRequestIds.Count == 0)
                return new List<FingerPrintRequestModel>();
            List<FingerPrintRequestModel> requests;
            using (var connection = new SqlConnection(ConnectionString))
                requests = connection.Query<FingerPrintRequestModel>(Select + "WHERE r.FingerPrintRequestId IN @fingerPrintRequestIds", new { fingerPrintRequestIds }).ToList();
            var signatures = Signatures.GetAllByIdz<FingerPrintRequestSignatureModel>(ConnectionString, fingerPrintRequestIds);
            foreach (var request in requests)
            {
                request.FingerPrintRequestSignatures = signatures.Where(s => s.FingerPrintRequestId == request.FingerPrintRequestId).ToList();
                request.HaveAnyApproval = request.FingerPrintRequestSignatures.Any(s => s.Approved != (byte)RequestSignatureReply.None);
            }
            return requests;
        }

        public FingerPrintRequestModel GetFingerPrintRequestWithSigById(long fingerPrintRequestId) =>
            GetListRequestWithSigByRequestIdz(new List<long> { fingerPrintRequestId }).FirstOrDefault();

        public FingerPrintRequestModel GetById(long fingerPrintRequestId) => GetFingerPrintRequestWithSigById(fingerPrintRequestId);

        public FingerPrintRequestModel GetByIdForlog(long fingerPrintRequestId) => GetFingerPrintRequestWithSigById(fingerPrintRequestId);

        /// <summary>The request with its signatures and its track's name.</summary>
        public FingerPrintRequestModel GetDetailsById(long fingerPrintRequestId)
        {
            var model = GetById(fingerPrintRequestId);
            if (model != null)
                using (var connection = new SqlConnection(ConnectionString))
                    model.TrackName = connection.QueryFirstOrDefault<string>(
                        "SELECT " + (LanguageId == Languages.Arabic ? "TrackName" : "TrackNameEn") + " FROM WF_Track WHERE TrackId = @TrackCode", new { model.TrackCode });
            return model;
        }

        public int GetClosingYear()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT MAX(PYear) FROM Closing") ?? DateTime.Today.Year;
        }

        public int GetClosingMonth(int closingYear)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT MAX(Period) FROM Closing WHERE PYear = @closingYear", new { closingYear }) ?? 1;
        }

        /// <summary>The employee's requests that count (original, not refused).</summary>
        public List<FingerPrintRequestModel> GetEmployeeFingerPrintRequests(int employeeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<FingerPrintRequestModel>(Select + "WHERE r.EmployeeId = @employeeId AND ISNULL(r.MainType, 0) = 0 AND ISNULL(r.DepartmentApproval, 0) <> @rejected",
                    new { employeeId, rejected = (byte)RequestSignatureReply.Rejected }).ToList();
        }

        private static IEnumerable<FingerPrintRequestModel> Others(FingerPrintRequestModel request, List<FingerPrintRequestModel> requests) =>
            (requests ?? new List<FingerPrintRequestModel>()).Where(r => r.FingerPrintRequestId != request.FingerPrintRequestId);

        /// <summary>True when another request of the employee names the same day and time.</summary>
        public bool CheckDuplicateFingerPrintRequest(FingerPrintRequestModel request, List<FingerPrintRequestModel> requests) =>
            Others(request, requests).Any(r => r.RequestDate.Date == request.RequestDate.Date && r.RequestTime == request.RequestTime);

        /// <summary>The employee's other requests of the same day.</summary>
        public int CheckmaximumLimitFingerPrintRequestPerDay(FingerPrintRequestModel request, List<FingerPrintRequestModel> requests) =>
            Others(request, requests).Count(r => r.RequestDate.Date == request.RequestDate.Date);

        /// <summary>The employee's other requests dated within the period.</summary>
        public int CheckMaxNumberFingerPrintRequest(FingerPrintRequestModel request, List<FingerPrintRequestModel> requests, DateTime fromDate, DateTime toDate) =>
            Others(request, requests).Count(r => r.RequestDate.Date >= fromDate.Date && r.RequestDate.Date <= toDate.Date);

        /// <summary>Inserts the request; returns its id (OperationResult 1, or 0 when nothing was written).</summary>
        public long Add(FingerPrintRequestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<long?>("INSERT INTO WF_FingerPrintRequest (" + Columns + ") OUTPUT INSERTED.FingerPrintRequestId VALUES (" +
                    "@EmployeeId, @FingerPrintTypeCode, @RequestDate, @RequestDateHijri, @RequestTime, @Reason, @TrackCode, @MainType, @CancelRequestNumber, " +
                    "@DepartmentApproval, @RequesStatus, @Closed, @FileName, @RecordAddBy, @RecordAddDate, @AddDateHijri)", request);
                OperationResult = id.HasValue ? 1 : 0;
                return id.GetValueOrDefault();
            }
        }

        /// <summary>Updates the request's own fields; its signatures are made again from its track (OperationResult: rows updated).</summary>
        public void Edit(FingerPrintRequestModel request)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_FingerPrintRequest SET FingerPrintTypeCode = @FingerPrintTypeCode, RequestDate = @RequestDate, " +
                    "RequestDateHijri = @RequestDateHijri, RequestTime = @RequestTime, Reason = @Reason, TrackCode = @TrackCode, FileName = @FileName " +
                    "WHERE FingerPrintRequestId = @FingerPrintRequestId", request);
                if (OperationResult > 0)
                    Signatures.DeleteByRequest(connection, request.FingerPrintRequestId.GetValueOrDefault());
            }
        }

        /// <summary>Adds the cancel request (MainType canceled, CancelRequestNumber the cancelled one); returns its id.</summary>
        public long CancelFingerPrint(FingerPrintRequestModel request) => Add(request);

        /// <summary>Deletes the request with its signatures, and reopens the request it cancelled (OperationResult: request rows deleted).</summary>
        public void Delete(long fingerPrintRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                Signatures.DeleteByRequest(connection, fingerPrintRequestId);
                OperationResult = connection.Execute("DELETE FROM WF_FingerPrintRequest WHERE FingerPrintRequestId = @fingerPrintRequestId", new { fingerPrintRequestId });
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The fingerprint types (WF_FingerPrintType) with their limits, as the fingerprint screens read them.</summary>
    public class FingerPrintTypeRepository : BaseRepository
    {
        public FingerPrintTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public FingerPrintTypeModel GetById(int fingerPrintTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<FingerPrintTypeModel>("SELECT FingerPrintTypeCode, Name, Arabic_Name, RequestMaxNumberInMonth, RequestMaxNumberPeDay " +
                    "FROM WF_FingerPrintType WHERE FingerPrintTypeCode = @fingerPrintTypeCode", new { fingerPrintTypeCode }) ?? new FingerPrintTypeModel();
        }
    }
}
