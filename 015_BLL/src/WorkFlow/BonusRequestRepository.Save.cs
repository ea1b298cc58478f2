using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;

namespace BLL.WorkFlow
{
    /// <summary>The bonus requests: a master request (WF_MasterRequests) with its bonus part (WF_BonusesRequest) and signatures (WF_MasterRequestsSignature).</summary>
    public partial class BonusRequestRepository
    {
        private const string InsertBonus =
            "INSERT INTO WF_BonusesRequest (MasterRequestCode, BonusAmount, BonusTypeCode, BonusMonth, BonusYear, IsFromAppraisal) " +
            "VALUES (@MasterRequestCode, @BonusAmount, @BonusTypeCode, @BonusMonth, @BonusYear, @IsFromAppraisal)";

        /// <summary>
        /// Saves a new bonus request with a signature row for each signatory of its track; lstMailAddresses gets the signatories
        /// whose turn it is and userIdz their user codes (to notify). OperationResult is the new request's code, 0 when not saved.
        /// </summary>
        public void Add(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            OperationResult = 0;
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
                    int code = connection.ExecuteScalar<int>(
                        "INSERT INTO WF_MasterRequests (RequestTypeCode, EmployeeCode, TrackCode, MainType, DepartmentApproval, CreatedBy, CreationDate, CreationDateHijri, " +
                        "RequestDate, RequestDateHijri) VALUES (@RequestTypeCode, @EmployeeCode, @TrackCode, @MainType, @DepartmentApproval, @CreatedBy, @CreationDate, " +
                        "@CreationDateHijri, @RequestDate, @RequestDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int)", model, transaction);
                    model.MasterRequestCode = code;
                    model.WF_BonusesRequest.MasterRequestCode = code;
                    connection.Execute(InsertBonus, model.WF_BonusesRequest, transaction);
                    connection.Execute(
                        "INSERT INTO WF_MasterRequestsSignature (MasterRequestCode, StepNumber, UserCode, UserTypeCode, Turn, Approved) " +
                        "VALUES (@MasterRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Turn, 0)",
                        steps.Select(s => new { MasterRequestCode = code, s.StepNumber, s.UserCode, s.UserTypeCode, s.Turn }), transaction);
                    transaction.Commit();
                    OperationResult = code;
                }
            }

            foreach (var step in steps.Where(s => s.Turn == 0))
            {
                userIdz.Add(step.UserCode);
                if (step.Signer != null)
                    lstMailAddresses.Add(step.Signer);
            }
        }

        /// <summary>Changes a bonus request nobody has signed yet: its dates and its bonus part. OperationResult is 0 when nothing changed.</summary>
        public void Edit(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute(
                        "UPDATE WF_MasterRequests SET RequestDate = @RequestDate, RequestDateHijri = @RequestDateHijri WHERE MasterRequestCode = @MasterRequestCode " +
                        "AND NOT EXISTS (SELECT 1 FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @MasterRequestCode AND Approved <> 0)", model, transaction);
                    if (OperationResult > 0)
                        connection.Execute(
                            "UPDATE WF_BonusesRequest SET BonusAmount = @BonusAmount, BonusTypeCode = @BonusTypeCode, BonusMonth = @BonusMonth, BonusYear = @BonusYear, " +
                            "IsFromAppraisal = @IsFromAppraisal WHERE MasterRequestCode = @MasterRequestCode", model.WF_BonusesRequest, transaction);
                    transaction.Commit();
                }
            }

            if (OperationResult == 0)
                errorMessage = WFCommonRes.MsgCantEditRequestHaveAction;
        }
    }
}
