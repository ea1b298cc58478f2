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
    /// <summary>The resignation request screen: its rows (WF_ResignationRequest) listed, saved, cancelled and deleted.</summary>
    public partial class ResignationRequestRepository
    {
        private const string Columns = "EmployeeCode, ResignationDate, ResignationDateHijri, PostingDate, PostingDateHijri, DisclaimerDate, ResignationReasonCode, Notes, " +
            "TrackCode, DisclaimerTrackCode, MainType, DepartmentApproval, DisclaimerDepartmentApproval, HRApproval, Closed, CancelRequestNumber, AttachementFilePath, " +
            "CreatedBy, CreationDate, CreationDateHijri";

        private string SelectRequest =>
            "SELECT r.ResignationRequestCode, r." + Columns.Replace(", ", ", r.") + ", r.ModifiedBy, r.ModificationDate, r.ModificationDateHijri, " +
            (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, ISNULL(t.IsOrdered, 0) AS TrackIsOrdered, " +
            "CASE WHEN EXISTS (SELECT 1 FROM WF_ResignationRequestSignature s WHERE s.ResignationRequestCode = r.ResignationRequestCode AND s.Approved <> 0) THEN 1 ELSE 0 END AS HaveAnyApproval " +
            "FROM WF_ResignationRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeCode LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode ";

        /// <summary>The requests the user made or that are the user's own (as employee), newest first, one page.</summary>
        public PagingResult<ResignationRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<ResignationRequestModel>(SelectRequest +
                    "WHERE (r.CreatedBy = @userId OR r.EmployeeCode = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR r.EmployeeCode = @employeeId) AND (@mainType IS NULL OR r.MainType = @mainType) ORDER BY r.ResignationRequestCode DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, mainType = searchModel.SrchMainType }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<ResignationRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        public ResignationRequestModel GetById(int resignationRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ResignationRequestModel>(SelectRequest + "WHERE r.ResignationRequestCode = @resignationRequestCode", new { resignationRequestCode });
            }
        }

        /// <summary>The request with its employee and track names and whether a signer has replied.</summary>
        public ResignationRequestModel GetDetails(int resignationRequestCode) => GetById(resignationRequestCode);

        public ResignationRequestModel GetByIdForLogData(int resignationRequestCode) => GetById(resignationRequestCode);

        /// <summary>The request with its signatures.</summary>
        public ResignationRequestModel GetResignationRequestWithSigById(int resignationRequestCode)
        {
            var request = GetById(resignationRequestCode);
            if (request != null)
                request.ResignationRequestSignatures = new ResignationRequestSignatureRepository(ConnectionString, LanguageId).GetAll(resignationRequestCode);
            return request;
        }

        public int Add(ResignationRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO WF_ResignationRequest (" + Columns + ") VALUES (@" + Columns.Replace(", ", ", @")
                    .Replace("@DisclaimerTrackCode", "ISNULL(@DisclaimerTrackCode, 0)").Replace("@DisclaimerDepartmentApproval", "ISNULL(@DisclaimerDepartmentApproval, 0)") + "); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(ResignationRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_ResignationRequest SET EmployeeCode = @EmployeeCode, ResignationDate = @ResignationDate, " +
                    "ResignationDateHijri = @ResignationDateHijri, PostingDate = @PostingDate, PostingDateHijri = @PostingDateHijri, DisclaimerDate = @DisclaimerDate, " +
                    "ResignationReasonCode = @ResignationReasonCode, Notes = @Notes, TrackCode = @TrackCode, DisclaimerTrackCode = ISNULL(@DisclaimerTrackCode, 0), " +
                    "AttachementFilePath = @AttachementFilePath, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri " +
                    "WHERE ResignationRequestCode = @ResignationRequestCode", model);
            }
        }

        /// <summary>Deletes the request and its signatures; a cancel request opens its parent again.</summary>
        public void Delete(int resignationRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_ResignationRequest SET Closed = 0 WHERE ResignationRequestCode = " +
                    "(SELECT CancelRequestNumber FROM WF_ResignationRequest WHERE ResignationRequestCode = @resignationRequestCode)", new { resignationRequestCode });
                connection.Execute("DELETE FROM WF_ResignationRequestSignature WHERE ResignationRequestCode = @resignationRequestCode", new { resignationRequestCode });
                connection.Execute("DELETE FROM WF_DisclaimerRequestSignature WHERE ResignationRequestCode = @resignationRequestCode", new { resignationRequestCode });
                OperationResult = connection.Execute("DELETE FROM WF_ResignationRequest WHERE ResignationRequestCode = @resignationRequestCode", new { resignationRequestCode });
            }
        }

        /// <summary>Saves the cancel request (a request of its own naming its parent) and closes the parent; returns the new code.</summary>
        public int CancelResignationRequest(ResignationRequestModel model)
        {
            int code = Add(model);
            if (OperationResult > 0)
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    OperationResult = connection.Execute("UPDATE WF_ResignationRequest SET Closed = 1 WHERE ResignationRequestCode = @CancelRequestNumber", model);
                }
            }
            return code;
        }

        /// <summary>1 when the request may be saved; -2 when the employee has another resignation request that is neither refused, cancelled nor closed.</summary>
        public int ValidateResignationRequest(ResignationRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                bool other = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_ResignationRequest WHERE EmployeeCode = @EmployeeCode " +
                    "AND ResignationRequestCode <> ISNULL(@ResignationRequestCode, 0) AND MainType = 0 AND DepartmentApproval <> @rejected AND ISNULL(Closed, 0) = 0",
                    new { model.EmployeeCode, model.ResignationRequestCode, rejected = (byte)RequestSignatureReply.Rejected }) > 0;
                return other ? -2 : 1;
            }
        }
    }
}
