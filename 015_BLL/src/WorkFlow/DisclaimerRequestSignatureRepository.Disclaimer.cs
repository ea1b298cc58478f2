using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The disclaimer signature screen's rows (WF_DisclaimerRequestSignature: the request cleared is ResignationRequestCode with
    /// RequestTypeId 7, or a vacation's unit number with 11; Turn 0 the signer's turn, 2 a later step, 1 signed). A resignation's
    /// (a vacation's rows') DisclaimerDepartmentApproval becomes the last step's approval or the first refusal.
    /// </summary>
    public partial class DisclaimerRequestSignatureRepository
    {
        private const string SelectSignature = "SELECT DisclaimerRequestSignatureCode, ResignationRequestCode AS RequestCode, RequestTypeId, StepNumber, UserCode, UserTypeCode, " +
            "Approved, Turn, Closed, SignatureComment, SignatureDate, SignatureTime, SignatureDateHijri FROM WF_DisclaimerRequestSignature ";

        public void AddRange(List<DisclaimerRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("INSERT INTO WF_DisclaimerRequestSignature (ResignationRequestCode, RequestTypeId, StepNumber, UserCode, UserTypeCode, Approved, Turn) " +
                    "VALUES (@RequestCode, @RequestTypeId, @StepNumber, @UserCode, @UserTypeCode, @Approved, @Turn)", signatures);
            }
        }

        public DisclaimerRequestSignatureModel GetById(int disclaimerRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<DisclaimerRequestSignatureModel>(SelectSignature + "WHERE DisclaimerRequestSignatureCode = @disclaimerRequestSignatureCode",
                    new { disclaimerRequestSignatureCode });
            }
        }

        /// <summary>The signatures of the requests the given codes clear.</summary>
        public List<DisclaimerRequestSignatureModel> GetAllByIdz(List<int> requestCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<DisclaimerRequestSignatureModel>(SelectSignature + "WHERE ResignationRequestCode IN @requestCodes ORDER BY ResignationRequestCode, StepNumber",
                    new { requestCodes }).ToList();
            }
        }

        public List<DisclaimerRequestSignatureModel> GetAll(int requestCode) => GetAllByIdz(new List<int> { requestCode });

        /// <summary>A resignation's disclaimer signatures, for the resignation's details.</summary>
        public List<DisclaimerRequestSignatureModel> GetDisclaimerRequestSignatures(int resignationRequestCode) =>
            GetAll(resignationRequestCode).Where(s => s.RequestTypeId == (int)RequestType.ResignationRequest).ToList();

        /// <summary>The files of the disclaimer's steps: they are kept as files only (SaveWorkflowSignatureAttachments), the branch database names none.</summary>
        public List<RequestSignaturesFileModel> GetSignaturesFile(int resignationRequestCode) => new List<RequestSignaturesFileModel>();

        public long GetDisclaimerSignatureIdForNotificationFirstSign(int resignationRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 DisclaimerRequestSignatureCode FROM WF_DisclaimerRequestSignature " +
                    "WHERE ResignationRequestCode = @resignationRequestCode AND RequestTypeId = @type AND Turn = 0 ORDER BY StepNumber",
                    new { resignationRequestCode, type = (int)RequestType.ResignationRequest }) ?? 0;
            }
        }

        public int GetSignatureStepNumber(long disclaimerRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM WF_DisclaimerRequestSignature WHERE DisclaimerRequestSignatureCode = @disclaimerRequestSignatureCode",
                    new { disclaimerRequestSignatureCode }) ?? 0;
            }
        }

        /// <summary>The disclaimers waiting for the user's signature (searchModel.SrchUserId's turn), with the employee and the resignation's dates.</summary>
        public List<DisclaimerRequestModel> GetDisclaimerRequestsByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<DisclaimerRequestModel>("SELECT s.DisclaimerRequestSignatureCode, s.ResignationRequestCode AS RequestCode, s.RequestTypeId, s.StepNumber, " +
                    "r.EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, r.ResignationDate AS RequestDate, r.DisclaimerDate " +
                    "FROM WF_DisclaimerRequestSignature s LEFT JOIN WF_ResignationRequest r ON s.RequestTypeId = 7 AND r.ResignationRequestCode = s.ResignationRequestCode " +
                    "LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeCode WHERE s.UserCode = @SrchUserId AND s.Turn = 0 AND s.Approved = 0 " +
                    "AND (@SrchEmployeeId IS NULL OR r.EmployeeCode = @SrchEmployeeId) ORDER BY s.DisclaimerRequestSignatureCode DESC",
                    new { searchModel.SrchUserId, searchModel.SrchEmployeeId }).ToList();
            }
        }

        /// <summary>
        /// Saves the reply on a signature whose turn it is. An approval hands the turn to the next waiting step (its user comes back,
        /// its row in nextSignId) or, when no step is left, approves the resignation's disclaimer; a refusal closes the open steps and
        /// refuses it (on the resignation, or on the vacation's rows). OperationResult is 0 when the row was not the signer's turn.
        /// </summary>
        public int SaveSignature(DisclaimerRequestSignatureModel model, out long nextSignId)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_DisclaimerRequestSignature SET Approved = @Approved, SignatureComment = @SignatureComment, " +
                    "SignatureDate = @SignatureDate, SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserCode = @UserCode, Closed = 1 " +
                    "WHERE DisclaimerRequestSignatureCode = @DisclaimerRequestSignatureCode AND Turn = 0", model);
                if (OperationResult == 0)
                    return 0;
                var request = connection.QueryFirst<DisclaimerRequestSignatureModel>(SelectSignature + "WHERE DisclaimerRequestSignatureCode = @DisclaimerRequestSignatureCode", model);
                if (model.Approved == (byte)RequestSignatureReply.Approved)
                {
                    var open = connection.QueryFirstOrDefault<DisclaimerRequestSignatureModel>(SelectSignature +
                        "WHERE ResignationRequestCode = @RequestCode AND RequestTypeId = @RequestTypeId AND Approved = 0 AND Turn IN (0, 2) ORDER BY Turn, StepNumber", request);
                    if (open != null)
                    {
                        if (open.Turn == 0)
                            return 0;
                        connection.Execute("UPDATE WF_DisclaimerRequestSignature SET Turn = 0 WHERE ResignationRequestCode = @RequestCode AND RequestTypeId = @RequestTypeId " +
                            "AND StepNumber = @StepNumber AND Turn = 2", open);
                        nextSignId = open.DisclaimerRequestSignatureCode;
                        return open.UserCode;
                    }
                }
                else
                    connection.Execute("UPDATE WF_DisclaimerRequestSignature SET Turn = 1, Closed = 1 WHERE ResignationRequestCode = @RequestCode AND RequestTypeId = @RequestTypeId AND Approved = 0", request);
                connection.Execute(request.RequestTypeId == (int)RequestType.ResignationRequest
                    ? "UPDATE WF_ResignationRequest SET DisclaimerDepartmentApproval = @Approved WHERE ResignationRequestCode = @RequestCode"
                    : "UPDATE WF_CombinedVacationsRequest SET DisclaimerDepartmentApproval = @Approved WHERE UnitNumber = @RequestCode", new { model.Approved, request.RequestCode });
                return 0;
            }
        }
    }
}
