using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The requisition form requests: create, change, delete and cancel a store request of the user's own. A cancel request is a
    /// new master request (MainType 1) whose ParentRequestCode is the request it cancels; WF_MasterRequests.Canceled marks the
    /// cancelled one.
    /// </summary>
    public partial class StoreTransactionRequestsRepository : IDisposable
    {
        private const string MasterColumns =
            "m.*, CAST(CASE WHEN EXISTS (SELECT 1 FROM WF_MasterRequestsSignature s WHERE s.MasterRequestCode = m.MasterRequestCode AND ISNULL(s.Approved, 0) <> 0) " +
            "THEN 1 ELSE 0 END AS bit) AS HaveAnyApproval, m.ParentRequestCode AS CancelRequestNumber";

        /// <summary>The user's requests of the type, newest first, one page.</summary>
        public PagingResult<MasterRequestsModel> GetAll(RequestSearch searchModel)
        {
            int pageSize = searchModel.PagingRequest?.PageSize > 0 ? searchModel.PagingRequest.PageSize : int.MaxValue;
            int page = Math.Max(searchModel.PagingRequest?.Page ?? 1, 1);
            var args = new
            {
                UserId = searchModel.SrchUserId,
                RequestType = searchModel.SrchRequestType,
                MainType = searchModel.SrchMainType,
                Skip = pageSize == int.MaxValue ? 0 : (page - 1) * pageSize,
                Take = pageSize
            };
            const string where = "WHERE m.CreatedBy = @UserId AND m.RequestTypeCode = @RequestType AND (@MainType IS NULL OR m.MainType = @MainType)";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<MasterRequestsModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_MasterRequests m " + where, args),
                    Items = connection.Query<MasterRequestsModel>(
                        "SELECT " + MasterColumns + " FROM WF_MasterRequests m " + where +
                        " ORDER BY m.MasterRequestCode DESC OFFSET @Skip ROWS FETCH NEXT @Take ROWS ONLY", args).ToList()
                };
            }
        }

        /// <summary>The request's own row with HaveAnyApproval and CancelRequestNumber (null when there is none).</summary>
        public MasterRequestsModel GetDetails(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return GetDetails(connection, masterRequestCode);
        }

        private static MasterRequestsModel GetDetails(IDbConnection connection, int masterRequestCode, IDbTransaction transaction = null)
        {
            return connection.QueryFirstOrDefault<MasterRequestsModel>(
                "SELECT " + MasterColumns + " FROM WF_MasterRequests m WHERE m.MasterRequestCode = @masterRequestCode", new { masterRequestCode }, transaction);
        }

        /// <summary>The request with its store part and lines, for the audit log.</summary>
        public MasterRequestsModel GetByIdForLogData(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = GetDetails(connection, masterRequestCode);
                if (request != null)
                    request.WF_StoreTransactionRequests = GetStorePart(connection, masterRequestCode);
                return request;
            }
        }

        /// <summary>The request with its store part, without its signatures.</summary>
        public MasterRequestsModel GetWithOutSigById(int masterRequestCode) => GetByIdForLogData(masterRequestCode);

        /// <summary>Saves a new request with its store part, lines and a signature row per signatory of its track. OperationResult is the new code.</summary>
        public void Add(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            OperationResult = 0;
            model.EmployeeCode = model.EmployeeCode ?? GetUserEmployeeCode(model.CreatedBy);
            var steps = RequestSignatureSteps.Build(ConnectionString, LanguageId, model.TrackCode, model.EmployeeCode.GetValueOrDefault(), out bool missingSigner);
            if (missingSigner || steps.Count == 0)
            {
                errorMessage = WFCommonRes.MsgEmployeeDontHavetrack;
                return;
            }

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int code = InsertMaster(connection, transaction, model);
                    InsertStorePart(connection, transaction, model, code);
                    InsertSignatures(connection, transaction, steps, code);
                    transaction.Commit();
                    OperationResult = code;
                }
            }

            Notify(steps, lstMailAddresses, userIdz);
        }

        /// <summary>Changes a request nobody has signed yet: its notes and dates, its store and its lines. OperationResult is 0 when nothing changed.</summary>
        public void Edit(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute(
                        "UPDATE WF_MasterRequests SET Notes = @Notes, RequestDate = @RequestDate, RequestDateHijri = @RequestDateHijri, ModifiedBy = @ModifiedBy, " +
                        "ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE MasterRequestCode = @MasterRequestCode " +
                        "AND NOT EXISTS (SELECT 1 FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @MasterRequestCode AND ISNULL(Approved, 0) <> 0)", model, transaction);
                    if (OperationResult > 0)
                    {
                        DeleteStorePart(connection, transaction, model.MasterRequestCode.GetValueOrDefault());
                        InsertStorePart(connection, transaction, model, model.MasterRequestCode.GetValueOrDefault());
                    }
                    transaction.Commit();
                }
            }

            if (OperationResult == 0)
                errorMessage = WFCommonRes.MsgCantEditRequestHaveAction;
        }

        /// <summary>Deletes a request with its store part, lines and signatures; a cancel request gives its parent back (Canceled = 0).</summary>
        public void Delete(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var request = GetDetails(connection, masterRequestCode, transaction);
                    if (request?.CancelRequestNumber != null)
                        connection.Execute("UPDATE WF_MasterRequests SET Canceled = 0 WHERE MasterRequestCode = @code", new { code = request.CancelRequestNumber }, transaction);
                    DeleteStorePart(connection, transaction, masterRequestCode);
                    connection.Execute("DELETE FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode }, transaction);
                    OperationResult = connection.Execute("DELETE FROM WF_MasterRequests WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode }, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Cancels an approved request: a new cancel request (MainType 1, ParentRequestCode = the request) goes down the same track
        /// and the request is marked Canceled. False with a message when the request is not the user's, not approved or cancelled already.
        /// </summary>
        public bool CancelRequest(int masterRequestCode, int userCode, DateTime date, string dateHijri, ref string message, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            var request = GetByIdForLogData(masterRequestCode);
            if (request == null || request.CreatedBy != userCode || request.MainType > 0 || request.Canceled
                || request.DepartmentApproval != (byte)RequestDepartmentApproval.Approved)
            {
                message = WFCommonRes.MsgCantEditRequestHaveAction;
                return false;
            }

            var steps = RequestSignatureSteps.Build(ConnectionString, LanguageId, request.TrackCode, request.EmployeeCode.GetValueOrDefault(), out bool missingSigner);
            if (missingSigner || steps.Count == 0)
            {
                message = WFCommonRes.MsgEmployeeDontHavetrack;
                return false;
            }

            var cancel = new MasterRequestsModel
            {
                RequestTypeCode = request.RequestTypeCode,
                EmployeeCode = request.EmployeeCode,
                TrackCode = request.TrackCode,
                MainType = (byte)RequestMainTypes.Cancel,
                DepartmentApproval = (byte)RequestDepartmentApproval.NotApproved,
                CreatedBy = userCode,
                CreationDate = date,
                CreationDateHijri = dateHijri,
                RequestDate = date,
                RequestDateHijri = dateHijri,
                Notes = request.Notes,
                CancelRequestNumber = masterRequestCode
            };

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int code = InsertMaster(connection, transaction, cancel);
                    InsertSignatures(connection, transaction, steps, code);
                    connection.Execute("UPDATE WF_MasterRequests SET Canceled = 1 WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode }, transaction);
                    transaction.Commit();
                    OperationResult = code;
                }
            }

            Notify(steps, lstMailAddresses, userIdz);
            return true;
        }

        /// <summary>The employee of a user (SecurityUser.EmployeeCode): the request screen does not send one.</summary>
        private int? GetUserEmployeeCode(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<int?>("SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @userCode", new { userCode });
        }

        public void Dispose()
        {
        }

        private static int InsertMaster(IDbConnection connection, IDbTransaction transaction, MasterRequestsModel model)
        {
            int code = connection.ExecuteScalar<int>(
                "INSERT INTO WF_MasterRequests (RequestTypeCode, EmployeeCode, TrackCode, MainType, DepartmentApproval, ParentRequestCode, Notes, CreatedBy, " +
                "CreationDate, CreationDateHijri, RequestDate, RequestDateHijri) VALUES (@RequestTypeCode, @EmployeeCode, @TrackCode, @MainType, @DepartmentApproval, " +
                "@CancelRequestNumber, @Notes, @CreatedBy, @CreationDate, @CreationDateHijri, @RequestDate, @RequestDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int)",
                model, transaction);
            model.MasterRequestCode = code;
            return code;
        }

        private static void InsertStorePart(IDbConnection connection, IDbTransaction transaction, MasterRequestsModel model, int masterRequestCode)
        {
            var store = model.WF_StoreTransactionRequests;
            store.MasterRequestCode = masterRequestCode;
            store.StoreTransactionRequestCode = connection.ExecuteScalar<int>(
                "INSERT INTO WF_StoreTransactionRequests (MasterRequestCode, StoreCode, FromStoreCode) VALUES (@MasterRequestCode, @StoreCode, @FromStoreCode); " +
                "SELECT CAST(SCOPE_IDENTITY() AS int)", store, transaction);
            connection.Execute(
                "INSERT INTO WF_StoreTransactionRequestsDetails (StoreTransactionRequestCode, ItemCode, ItemUnitCode, Quantity, AverageCost) " +
                "VALUES (@StoreTransactionRequestCode, @ItemCode, @ItemUnitCode, @Quantity, @AverageCost)",
                store.WF_StoreTransactionRequestsDetails.Select(d => new { store.StoreTransactionRequestCode, d.ItemCode, d.ItemUnitCode, d.Quantity, d.AverageCost }),
                transaction);
        }

        private static void DeleteStorePart(IDbConnection connection, IDbTransaction transaction, int masterRequestCode)
        {
            connection.Execute(
                "DELETE d FROM WF_StoreTransactionRequestsDetails d INNER JOIN WF_StoreTransactionRequests r ON r.StoreTransactionRequestCode = d.StoreTransactionRequestCode " +
                "WHERE r.MasterRequestCode = @masterRequestCode; DELETE FROM WF_StoreTransactionRequests WHERE MasterRequestCode = @masterRequestCode",
                new { masterRequestCode }, transaction);
        }

        private static void InsertSignatures(IDbConnection connection, IDbTransaction transaction, List<RequestSignatureStep> steps, int code)
        {
            connection.Execute(
                "INSERT INTO WF_MasterRequestsSignature (MasterRequestCode, StepNumber, UserCode, UserTypeCode, Turn, Approved) " +
                "VALUES (@MasterRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Turn, 0)",
                steps.Select(s => new { MasterRequestCode = code, s.StepNumber, s.UserCode, s.UserTypeCode, s.Turn }), transaction);
        }

        private static void Notify(List<RequestSignatureStep> steps, List<EmployeeModel> lstMailAddresses, List<int> userIdz)
        {
            foreach (var step in steps.Where(s => s.Turn == 0))
            {
                userIdz.Add(step.UserCode);
                if (step.Signer != null)
                    lstMailAddresses.Add(step.Signer);
            }
        }
    }
}
