using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestSignatureRepository
    {
        public NewHireRequestSignatureModel GetById(int newHireRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<NewHireRequestSignatureModel>(
                    "SELECT * FROM " + SignatureTable + " WHERE NewHireRequestSignatureCode = @newHireRequestSignatureCode", new { newHireRequestSignatureCode });
            }
        }

        /// <summary>The signatures of the requests, in request and step order.</summary>
        public List<NewHireRequestSignatureModel> GetAllByIdz(List<int> newHireRequestCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NewHireRequestSignatureModel>(
                    "SELECT * FROM " + SignatureTable + " WHERE NewHireRequestCode IN @newHireRequestCodes ORDER BY NewHireRequestCode, StepNumber",
                    new { newHireRequestCodes = newHireRequestCodes ?? new List<int>() }).ToList();
            }
        }

        /// <summary>The new-hire requests waiting for the user's signature (the user's turn, not closed), newest first, each with its waiting signature.</summary>
        public List<NewHireRequestModel> GetNewHireRequestsByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NewHireRequestModel, NewHireRequestSignatureModel, NewHireRequestModel>(
                    "SELECT r.NewHireRequestCode, r.EmployeeCode, r.Name, r.Arabic_Name, r.TrackCode, r.LocationCode, r.SectionCode, " +
                    "r.DepartmentApproval, r.CreatedBy, r.CreationDate, r.CreationDateHijri, s.NewHireRequestSignatureCode, s.StepNumber FROM " + SignatureTable + " s " +
                    "INNER JOIN WF_NewHireRequest r ON r.NewHireRequestCode = s.NewHireRequestCode " +
                    "WHERE s.UserCode = @SrchUserId AND s.Turn = @current AND ISNULL(s.Closed, 0) = 0 ORDER BY r.CreationDate DESC",
                    (request, signature) => { request.NewHireRequestSignatures = new List<NewHireRequestSignatureModel> { signature }; return request; },
                    new { searchModel.SrchUserId, current = (byte)Turn.Current }, splitOn: "NewHireRequestSignatureCode").ToList();
            }
        }

        /// <summary>
        /// Saves the signer's reply. An approval passes the turn to the next step's signer and returns that signer's user (0 when
        /// it was the last step, which approves the request); a refusal refuses the request. OperationResult is the rows saved.
        /// </summary>
        public int SaveSignature(NewHireRequestSignatureModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                OperationResult = connection.Execute(
                    "UPDATE " + SignatureTable + " SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, UserCode = @UserCode, Turn = @Turn, Closed = 1 " +
                    "WHERE NewHireRequestSignatureCode = @NewHireRequestSignatureCode", model);
                if (OperationResult <= 0)
                    return 0;

                var signature = connection.QueryFirst<NewHireRequestSignatureModel>(
                    "SELECT * FROM " + SignatureTable + " WHERE NewHireRequestSignatureCode = @NewHireRequestSignatureCode", model);
                if (model.Approved == (byte)RequestSignatureReply.Rejected)
                {
                    connection.Execute("UPDATE WF_NewHireRequest SET DepartmentApproval = @refused WHERE NewHireRequestCode = @NewHireRequestCode",
                        new { refused = (byte)RequestSignatureReply.Rejected, signature.NewHireRequestCode });
                    return 0;
                }
                if (model.Approved != (byte)RequestSignatureReply.Approved)
                    return 0;

                var next = connection.QueryFirstOrDefault<NewHireRequestSignatureModel>(
                    "SELECT TOP 1 * FROM " + SignatureTable + " WHERE NewHireRequestCode = @NewHireRequestCode AND StepNumber > @StepNumber " +
                    "AND ISNULL(Closed, 0) = 0 ORDER BY StepNumber", new { signature.NewHireRequestCode, signature.StepNumber });
                if (next == null)
                {
                    connection.Execute("UPDATE WF_NewHireRequest SET DepartmentApproval = @approved WHERE NewHireRequestCode = @NewHireRequestCode",
                        new { approved = (byte)RequestSignatureReply.Approved, signature.NewHireRequestCode });
                    return 0;
                }
                connection.Execute("UPDATE " + SignatureTable + " SET Turn = @current WHERE NewHireRequestCode = @NewHireRequestCode AND StepNumber = @StepNumber",
                    new { current = (byte)Turn.Current, next.NewHireRequestCode, next.StepNumber });
                return next.UserCode.GetValueOrDefault();
            }
        }
    }
}
