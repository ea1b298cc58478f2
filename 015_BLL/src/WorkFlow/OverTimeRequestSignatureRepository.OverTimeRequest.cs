using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The signatures of the overtime requests (WF_OverTimeRequestSignature) as the overtime screens write and read them: one
    /// row a step, UserId the signatory (UserCode kept equal for the waiting counts), Turn 0 the signatory's turn, 2 a later
    /// step, 1 signed. The request's DepartmentApproval becomes 1 when the last step approves and 2 when a step refuses.
    /// </summary>
    public partial class OverTimeRequestSignatureRepository
    {
        public void AddRange(List<OverTimeRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = signatures.Sum(s => connection.Execute(
                    "INSERT INTO WF_OverTimeRequestSignature (OverTimeRequestId, StepNumber, UserId, UserCode, Turn, Approved) " +
                    "VALUES (@OverTimeRequestId, @StepNumber, @UserId, @UserId, @Turn, @Approved)", s));
            }
        }

        public OverTimeRequestSignatureModel GetById(long overTimeRequestSignatureId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<OverTimeRequestSignatureModel>(
                    "SELECT * FROM WF_OverTimeRequestSignature WHERE OverTimeRequestSignatureId = @overTimeRequestSignatureId", new { overTimeRequestSignatureId });
            }
        }

        /// <summary>Every signature of the given requests.</summary>
        public List<OverTimeRequestSignatureModel> GetAllByIdz(List<long> overTimeRequestIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeRequestSignatureModel>(
                    "SELECT * FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId IN @overTimeRequestIds ORDER BY OverTimeRequestId, StepNumber", new { overTimeRequestIds }).ToList();
            }
        }

        /// <summary>The request's signatures with the signers' names, for the request's signatures pop-up.</summary>
        public List<OverTimeRequestSignatureModel> GetAllByOverTimeRequest(long overTimeRequestId) => GetAllByIdz(new List<long> { overTimeRequestId });

        /// <summary>The request's final (after attendance) signatures.</summary>
        public List<OverTimeRequestFinalSignatureModel> GetAllByOverTimeRequestFinal(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeRequestFinalSignatureModel>(
                    "SELECT * FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestId = @overTimeRequestId ORDER BY StepNumber", new { overTimeRequestId }).ToList();
            }
        }

        /// <summary>The given requests, each with its signatures.</summary>
        public List<OverTimeRequestModel> GetRequestWithSigByRequestIdz(List<long> overTimeRequestIds)
        {
            var repository = new OverTimeRequestRepository(ConnectionString, LanguageId);
            return overTimeRequestIds.Select(id => repository.GetById(id)).Where(r => r != null).ToList();
        }

        /// <summary>The first waiting signature of a new request (the one its push notice links to).</summary>
        public long GetSignatureIdForNotificationFirstSign(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<long?>("SELECT TOP 1 OverTimeRequestSignatureId FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @overTimeRequestId " +
                    "AND Turn = 0 ORDER BY StepNumber", new { overTimeRequestId }) ?? 0;
            }
        }

        /// <summary>The requests waiting for the signature of searchModel.SrchUserId, each with the waiting signature's id.</summary>
        public List<OverTimeRequestModel> GetOverTimeRequestByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeRequestModel>(
                    "SELECT r.*, s.OverTimeRequestSignatureId, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName " +
                    "FROM WF_OverTimeRequestSignature s INNER JOIN WF_OverTimeRequest r ON r.OverTimeRequestId = s.OverTimeRequestId " +
                    "LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId WHERE s.UserId = @SrchUserId AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 " +
                    "AND (@SrchEmployeeId IS NULL OR r.EmployeeId = @SrchEmployeeId) AND (@SrchRequestFromDate IS NULL OR r.RequestDate >= @SrchRequestFromDate) " +
                    "AND (@SrchRequestToDate IS NULL OR r.RequestDate <= @SrchRequestToDate) ORDER BY r.OverTimeRequestId DESC",
                    new { searchModel.SrchUserId, searchModel.SrchEmployeeId, searchModel.SrchRequestFromDate, searchModel.SrchRequestToDate }).ToList();
            }
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is (OperationResult 0 otherwise). An approval hands the turn to the
        /// next step (its user, signature and step come back) or, at the last step, approves the request; a refusal closes
        /// the open steps and refuses the request.
        /// </summary>
        public int SaveSignature(OverTimeRequestSignatureModel model, out long nextSignId, out int stepNumber)
        {
            nextSignId = 0;
            stepNumber = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE WF_OverTimeRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserId = @UserId, Closed = 1 " +
                    "WHERE OverTimeRequestSignatureId = @OverTimeRequestSignatureId AND Turn = 0", model);
                if (OperationResult == 0)
                    return 0;

                if (model.Approved == (byte)RequestActions.Approved)
                {
                    var next = connection.QueryFirstOrDefault<OverTimeRequestSignatureModel>(
                        "SELECT TOP 1 * FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @OverTimeRequestId AND Turn = 2 ORDER BY StepNumber", model);
                    if (next != null)
                    {
                        connection.Execute("UPDATE WF_OverTimeRequestSignature SET Turn = 0 WHERE OverTimeRequestId = @OverTimeRequestId AND StepNumber = @StepNumber AND Turn = 2", next);
                        nextSignId = next.OverTimeRequestSignatureId;
                        stepNumber = next.StepNumber;
                        return next.UserId.GetValueOrDefault();
                    }
                    connection.Execute("UPDATE WF_OverTimeRequest SET DepartmentApproval = 1 WHERE OverTimeRequestId = @OverTimeRequestId " +
                        "AND NOT EXISTS (SELECT 1 FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @OverTimeRequestId AND Turn = 0)", model);
                    return 0;
                }

                connection.Execute("UPDATE WF_OverTimeRequestSignature SET Turn = 1, Closed = 1 WHERE OverTimeRequestId = @OverTimeRequestId AND Turn IN (0, 2)", model);
                connection.Execute("UPDATE WF_OverTimeRequest SET DepartmentApproval = 2 WHERE OverTimeRequestId = @OverTimeRequestId", model);
                return 0;
            }
        }

        /// <summary>
        /// Lays out the final (after attendance) signatures of a department-approved request from its final approval track's
        /// steps (the first step's turn) and marks the request as in final approval; the first step's signers come back.
        /// </summary>
        public bool SaveOverTimeFinalSignatures(OverTimeRequestModel overTimeRequest, bool isAdd, ref string errorMessage,
            ref List<EmployeeModel> employeeMailingFinalList, ref List<int> userIdzForFinal)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var steps = connection.Query<OverTimeRequestFinalSignatureModel>("SELECT StepNumber, UserId FROM WF_TrackDetail WHERE TrackId = @FinalApprovalTrackCode ORDER BY StepNumber",
                    overTimeRequest).ToList();
                if (steps.Count == 0)
                    return false;
                int first = steps.Min(s => s.StepNumber);
                foreach (var step in steps)
                    connection.Execute("INSERT INTO WF_OverTimeRequestFinalSignature (OverTimeRequestId, StepNumber, UserId, UserCode, Turn, Approved) " +
                        "VALUES (@OverTimeRequestId, @StepNumber, @UserId, @UserId, @turn, 0)",
                        new { overTimeRequest.OverTimeRequestId, step.StepNumber, step.UserId, turn = step.StepNumber == first ? (int)Turn.Current : (int)Turn.Pending });
                connection.Execute("UPDATE WF_OverTimeRequest SET FinalApproval = 1 WHERE OverTimeRequestId = @OverTimeRequestId", overTimeRequest);
                userIdzForFinal = steps.Where(s => s.StepNumber == first).Select(s => s.UserId).Distinct().ToList();
                employeeMailingFinalList = connection.Query<EmployeeModel>("SELECT e.* , u.SecurityUserCode AS UserId FROM SecurityUser u INNER JOIN Employee e ON e.EmployeeCode = u.EmployeeCode " +
                    "WHERE u.SecurityUserCode IN @userIdzForFinal", new { userIdzForFinal }).ToList();
                return true;
            }
        }
    }

    public partial class OverTimeRequestFinalSignatureRepository
    {
        /// <summary>Every final signature of the given requests.</summary>
        public List<OverTimeRequestFinalSignatureModel> GetAllByRequestIdz(List<long> overTimeRequestIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeRequestFinalSignatureModel>(
                    "SELECT * FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestId IN @overTimeRequestIds ORDER BY OverTimeRequestId, StepNumber", new { overTimeRequestIds }).ToList();
            }
        }
    }
}

namespace BLL.WorkFlow
{
    public partial class OverTimeRequestFinalSignatureRepository
    {
        /// <summary>The first waiting final signature of a request (the one its push notice links to).</summary>
        public long GetFinalSignatureIdForNotificationFirstSign(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<long?>("SELECT TOP 1 OverTimeRequestFinalSignatureId FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestId = @overTimeRequestId " +
                    "AND Turn = 0 ORDER BY StepNumber", new { overTimeRequestId }) ?? 0;
            }
        }
    }

    public partial class MasterRequestsSignatureRepository
    {
        /// <summary>The first waiting signature of a master request (the one its push notice links to).</summary>
        public int GetSignatureIdForNotificationFirstSign(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 MasterRequestSignatureCode FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode " +
                    "AND Turn = 0 ORDER BY StepNumber", new { masterRequestCode }) ?? 0;
            }
        }
    }
}
