using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// Store requests: a master request (WF_MasterRequests) with its store part (WF_StoreTransactionRequests), its lines
    /// (WF_StoreTransactionRequestsDetails) and its signatures (WF_MasterRequestsSignature). A signature row's Turn is 0 while
    /// it waits for its signatory, 1 once signed, 2 while an earlier step is still open; a step whose rows carry
    /// IsStoreKeeper = 1 is signed by issuing the store transaction. PARTIAL.
    /// </summary>
    public partial class StoreTransactionRequestsRepository : MasterRequestsSignatureRepository
    {
        public StoreTransactionRequestsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The store requests whose signature waits for user SrchUserId, one row each with its signature code.</summary>
        public List<MasterRequestsModel> GetRequestSignaturesByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var requests = connection.Query<MasterRequestsModel, MasterRequestsSignatureModel, MasterRequestsModel>(
                    "SELECT m.*, s.* FROM WF_MasterRequests m INNER JOIN WF_MasterRequestsSignature s ON s.MasterRequestCode = m.MasterRequestCode " +
                    "WHERE m.RequestTypeCode = @RequestType AND s.UserCode = @UserId AND s.Turn = 0 AND ISNULL(s.Approved, 0) = 0 " +
                    "ORDER BY m.MasterRequestCode DESC",
                    (m, s) => { m.WF_MasterRequestsSignature.Add(s); return m; },
                    new { RequestType = searchModel.SrchRequestType, UserId = searchModel.SrchUserId },
                    splitOn: "MasterRequestSignatureCode").ToList();
                return requests;
            }
        }

        /// <summary>A store request with its store part and lines, signatures, track and creating user (null when there is none).</summary>
        public MasterRequestsModel GetById(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = connection.QueryFirstOrDefault<MasterRequestsModel>(
                    "SELECT * FROM WF_MasterRequests WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
                if (request == null)
                    return null;

                request.WF_StoreTransactionRequests = GetStorePart(connection, masterRequestCode);
                if (request.MainType > 0)
                {
                    var parentCode = connection.QueryFirstOrDefault<int?>(
                        "SELECT ParentRequestCode FROM WF_MasterRequests WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
                    if (parentCode.HasValue)
                        request.ParentRequestNavigation = new MasterRequestsModel
                        {
                            MasterRequestCode = parentCode,
                            WF_StoreTransactionRequests = GetStorePart(connection, parentCode.Value)
                        };
                }

                request.WF_MasterRequestsSignature = GetAll(connection, masterRequestCode);
                request.CreationSecurityUser = connection.QueryFirstOrDefault<SecurityUserModel>(
                    "SELECT * FROM SecurityUser WHERE SecurityUserCode = @CreatedBy", new { request.CreatedBy }) ?? new SecurityUserModel();
                request.WF_Track = connection.QueryFirstOrDefault<TrackModel>(
                    "SELECT * FROM WF_Track WHERE TrackId = @TrackCode", new { request.TrackCode }) ?? new TrackModel();
                return request;
            }
        }

        private static StoreTransactionRequestsModel GetStorePart(IDbConnection connection, int masterRequestCode)
        {
            var store = connection.QueryFirstOrDefault<StoreTransactionRequestsModel>(
                "SELECT * FROM WF_StoreTransactionRequests WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
            if (store == null)
                return null;
            store.WF_StoreTransactionRequestsDetails = connection.Query<StoreTransactionRequestsDetailsModel>(
                "SELECT * FROM WF_StoreTransactionRequestsDetails WHERE StoreTransactionRequestCode = @StoreTransactionRequestCode",
                new { store.StoreTransactionRequestCode }).ToList();
            return store;
        }

        /// <summary>The signatures of a store request, step by step.</summary>
        public List<MasterRequestsSignatureModel> GetAll(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return GetAll(connection, masterRequestCode);
        }

        private static List<MasterRequestsSignatureModel> GetAll(IDbConnection connection, int masterRequestCode, IDbTransaction transaction = null)
        {
            return connection.Query<MasterRequestsSignatureModel>(
                "SELECT * FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode ORDER BY StepNumber, MasterRequestSignatureCode",
                new { masterRequestCode }, transaction).ToList();
        }

        /// <summary>One signature row by its code (null when there is none).</summary>
        public MasterRequestsSignatureModel GetSignaturesById(int masterRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<MasterRequestsSignatureModel>(
                    "SELECT * FROM WF_MasterRequestsSignature WHERE MasterRequestSignatureCode = @masterRequestSignatureCode",
                    new { masterRequestSignatureCode });
            }
        }

        /// <summary>Whether the step after stepNumber is the store keepers' (signed by issuing the store transaction).</summary>
        public bool IsNextSignatureStoreKeeper(int stepNumber, int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode AND IsStoreKeeper = 1 AND StepNumber = " +
                    "(SELECT MIN(StepNumber) FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode AND StepNumber > @stepNumber)",
                    new { masterRequestCode, stepNumber }) > 0;
            }
        }

        /// <summary>
        /// Signs the row (model's reply, comment, date) and hands the turn on: approved, to the next step (returns its first
        /// signatory's user code; 0 and the request approved when it was the last); refused, the request is refused (0);
        /// returned (3), back to the step before (returns its first signatory's user code).
        /// </summary>
        public int SaveSignature(MasterRequestsSignatureModel model, RequestType requestType, out int nextSignatureUserCode)
        {
            nextSignatureUserCode = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var current = Sign(connection, transaction, model);
                    if (current == null)
                        return 0;

                    var signatures = GetAll(connection, model.MasterRequestCode, transaction);
                    List<MasterRequestsSignatureModel> next = new List<MasterRequestsSignatureModel>();
                    if (model.Approved == (byte)ApprovedValues.Approved)
                    {
                        var nextStep = signatures.Where(p => p.StepNumber > current.StepNumber).Select(p => (int?)p.StepNumber).Min();
                        if (nextStep.HasValue)
                            next = signatures.Where(p => p.StepNumber == nextStep.Value).ToList();
                        else
                            SetDepartmentApproval(connection, transaction, model.MasterRequestCode, 1);
                    }
                    else if (model.Approved == (byte)ApprovedValues.Refused)
                    {
                        SetDepartmentApproval(connection, transaction, model.MasterRequestCode, 2);
                    }
                    else
                    {
                        var previousStep = signatures.Where(p => p.StepNumber < current.StepNumber).Select(p => (int?)p.StepNumber).Max();
                        if (previousStep.HasValue)
                            next = signatures.Where(p => p.StepNumber == previousStep.Value).ToList();
                    }

                    if (next.Count > 0)
                        connection.Execute(
                            "UPDATE WF_MasterRequestsSignature SET Turn = 0, Approved = 0 WHERE MasterRequestSignatureCode IN @codes",
                            new { codes = next.Select(p => p.MasterRequestSignatureCode).ToList() }, transaction);

                    transaction.Commit();
                    OperationResult = 1;
                    nextSignatureUserCode = next.Select(p => p.UserCode).FirstOrDefault();
                    return nextSignatureUserCode;
                }
            }
        }

        /// <summary>Signs the row (approved) and gives the turn to every store keeper of the next step; returns their user codes.</summary>
        public List<int> UpdateStoreUserSignature(MasterRequestsSignatureModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var current = Sign(connection, transaction, model);
                    if (current == null)
                        return new List<int>();

                    var keepers = connection.Query<MasterRequestsSignatureModel>(
                        "SELECT * FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @MasterRequestCode AND StepNumber = " +
                        "(SELECT MIN(StepNumber) FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @MasterRequestCode AND StepNumber > @StepNumber)",
                        new { model.MasterRequestCode, current.StepNumber }, transaction).ToList();
                    connection.Execute(
                        "UPDATE WF_MasterRequestsSignature SET Turn = 0, Approved = 0 WHERE MasterRequestSignatureCode IN @codes",
                        new { codes = keepers.Select(p => p.MasterRequestSignatureCode).ToList() }, transaction);

                    transaction.Commit();
                    OperationResult = 1;
                    return keepers.Select(p => p.UserCode).ToList();
                }
            }
        }

        /// <summary>
        /// A store keeper's issue: saves the quantities supplied on the request's lines; once every line is supplied in full the
        /// keeper's row is signed (approved) and the request approved.
        /// </summary>
        public void SaveStoreUserSignature(MasterRequestsSignatureModel signature, List<StoreTransactionRequestsDetailsModel> details)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var detail in details)
                        connection.Execute(
                            "UPDATE WF_StoreTransactionRequestsDetails SET QuantitySupplied = @QuantitySupplied WHERE StoreTransactionRequestDetailCode = @StoreTransactionRequestDetailCode",
                            new { detail.QuantitySupplied, detail.StoreTransactionRequestDetailCode }, transaction);

                    if (details.All(p => (p.QuantitySupplied ?? 0) >= p.Quantity))
                    {
                        signature.Approved = (byte)ApprovedValues.Approved;
                        Sign(connection, transaction, signature);
                        SetDepartmentApproval(connection, transaction, signature.MasterRequestCode, 1);
                    }

                    transaction.Commit();
                    OperationResult = 1;
                }
            }
        }

        private static MasterRequestsSignatureModel Sign(IDbConnection connection, IDbTransaction transaction, MasterRequestsSignatureModel model)
        {
            var current = connection.QueryFirstOrDefault<MasterRequestsSignatureModel>(
                "SELECT * FROM WF_MasterRequestsSignature WHERE MasterRequestSignatureCode = @MasterRequestSignatureCode",
                new { model.MasterRequestSignatureCode }, transaction);
            if (current == null)
                return null;

            connection.Execute(
                "UPDATE WF_MasterRequestsSignature SET Approved = @Approved, SignatureComment = @SignatureComment, " +
                "SignatureCommentInverse = @SignatureCommentInverse, SignatureDate = @SignatureDate, SignatureTime = @SignatureTime, " +
                "SignatureDateHijri = @SignatureDateHijri, UserCode = @UserCode, Turn = 1 WHERE MasterRequestSignatureCode = @MasterRequestSignatureCode",
                new
                {
                    model.Approved, model.SignatureComment, model.SignatureCommentInverse, model.SignatureDate, model.SignatureTime,
                    model.SignatureDateHijri, model.UserCode, model.MasterRequestSignatureCode
                }, transaction);
            return current;
        }

        private static void SetDepartmentApproval(IDbConnection connection, IDbTransaction transaction, int masterRequestCode, byte departmentApproval)
        {
            connection.Execute(
                "UPDATE WF_MasterRequests SET DepartmentApproval = @departmentApproval WHERE MasterRequestCode = @masterRequestCode",
                new { departmentApproval, masterRequestCode }, transaction);
        }
    }
}
