using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The monthly effects request screen (MonthlyEffectsRequestController): a master request (WF_MasterRequests, RequestTypeCode 27)
    /// with its monthly effect (WF_MonthlyEffectsRequest: type, amount, payroll year and period) and a signature row a signatory of
    /// its track (WF_MasterRequestsSignature). A cancel request is a new master request (MainType 1) naming the approved request it
    /// cancels (ParentRequestCode, CancelRequestNumber); the cancelled one is marked Canceled. It runs inside the screen's transaction scope.
    /// </summary>
    public partial class MonthlyEffectsRequestRepository
    {
        private const string SelectMaster =
            "SELECT m.*, CAST(CASE WHEN EXISTS (SELECT 1 FROM WF_MasterRequestsSignature s WHERE s.MasterRequestCode = m.MasterRequestCode AND ISNULL(s.Approved, 0) <> 0) " +
            "THEN 1 ELSE 0 END AS bit) AS HaveAnyApproval FROM WF_MasterRequests m ";

        /// <summary>The user's requests of the type, newest first, one page.</summary>
        public PagingResult<MasterRequestsModel> GetAll(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<MasterRequestsModel>(SelectMaster +
                    "WHERE m.CreatedBy = @SrchUserId AND m.RequestTypeCode = @SrchRequestType AND (@SrchEmployeeId IS NULL OR m.EmployeeCode = @SrchEmployeeId) " +
                    "AND (@SrchMainType IS NULL OR m.MainType = @SrchMainType) ORDER BY m.MasterRequestCode DESC",
                    new { searchModel.SrchUserId, searchModel.SrchRequestType, searchModel.SrchEmployeeId, searchModel.SrchMainType }).ToList();
                var paging = searchModel.PagingRequest;
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<MasterRequestsModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The request with its monthly effect (null when there is none).</summary>
        public MasterRequestsModel GetById(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = connection.QueryFirstOrDefault<MasterRequestsModel>(SelectMaster + "WHERE m.MasterRequestCode = @masterRequestCode", new { masterRequestCode });
                if (request != null)
                    request.WF_MonthlyEffectsRequest = connection.QueryFirstOrDefault<MonthlyEffectsRequestModel>(
                        "SELECT MasterRequestCode, MonthlyEffectTypeCode, Amount, PYear, Period FROM WF_MonthlyEffectsRequest WHERE MasterRequestCode = @masterRequestCode",
                        new { masterRequestCode }) ?? new MonthlyEffectsRequestModel { MasterRequestCode = masterRequestCode };
                return request;
            }
        }

        public MasterRequestsModel GetByIdForLogData(int masterRequestCode) => GetById(masterRequestCode);

        public MasterRequestsModel GetWithOutSigById(int masterRequestCode) => GetById(masterRequestCode);

        /// <summary>Saves a new request with its monthly effect and a signature row per signatory of its track; OperationResult is the new code.</summary>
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
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO WF_MasterRequests (RequestTypeCode, EmployeeCode, TrackCode, MainType, DepartmentApproval, ParentRequestCode, CancelRequestNumber, Notes, " +
                    "CreatedBy, CreationDate, CreationDateHijri, RequestDate, RequestDateHijri) OUTPUT INSERTED.MasterRequestCode VALUES (@RequestTypeCode, @EmployeeCode, " +
                    "@TrackCode, @MainType, @DepartmentApproval, @CancelRequestNumber, @CancelRequestNumber, @Notes, @CreatedBy, @CreationDate, @CreationDateHijri, " +
                    "@RequestDate, @RequestDateHijri)", model);
                model.MasterRequestCode = code;
                SavePart(connection, model);
                connection.Execute(
                    "INSERT INTO WF_MasterRequestsSignature (MasterRequestCode, StepNumber, UserCode, UserTypeCode, Turn, Approved) " +
                    "VALUES (@MasterRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Turn, 0)",
                    steps.Select(s => new { MasterRequestCode = code, s.StepNumber, s.UserCode, s.UserTypeCode, s.Turn }));
                OperationResult = code;
            }

            foreach (var step in steps.Where(s => s.Turn == 0))
            {
                userIdz.Add(step.UserCode);
                if (step.Signer != null)
                    lstMailAddresses.Add(step.Signer);
            }
        }

        /// <summary>Changes a request nobody has signed yet: its employee, dates, notes and monthly effect. OperationResult is 0 when nothing changed.</summary>
        public void Edit(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE WF_MasterRequests SET EmployeeCode = @EmployeeCode, Notes = @Notes, RequestDate = @RequestDate, RequestDateHijri = @RequestDateHijri, " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE MasterRequestCode = @MasterRequestCode " +
                    "AND NOT EXISTS (SELECT 1 FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @MasterRequestCode AND ISNULL(Approved, 0) <> 0)", model);
                if (OperationResult > 0)
                    SavePart(connection, model);
            }

            if (OperationResult == 0)
                errorMessage = WFCommonRes.MsgCantEditRequestHaveAction;
        }

        private static void SavePart(SqlConnection connection, MasterRequestsModel model)
        {
            var part = model.WF_MonthlyEffectsRequest ?? new MonthlyEffectsRequestModel();
            connection.Execute("DELETE FROM WF_MonthlyEffectsRequest WHERE MasterRequestCode = @MasterRequestCode", new { model.MasterRequestCode });
            connection.Execute("INSERT INTO WF_MonthlyEffectsRequest (MasterRequestCode, MonthlyEffectTypeCode, Amount, PYear, Period) " +
                "VALUES (@MasterRequestCode, @MonthlyEffectTypeCode, @Amount, @PYear, @Period)",
                new { model.MasterRequestCode, part.MonthlyEffectTypeCode, part.Amount, part.PYear, part.Period });
        }

        /// <summary>Stamps the request's monthly effect with the change (who and when, setting WF_SaveChangeMonthlyEffectsRequest); returns the rows stamped.</summary>
        public int SaveChangeMonthlyEffectsRequest(MasterRequestsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Execute("UPDATE WF_MonthlyEffectsRequest SET ModifiedBy = @userCode, ModifiedDate = @date WHERE MasterRequestCode = @MasterRequestCode",
                    new { userCode = model.ModifiedBy ?? model.CreatedBy, date = model.ModificationDate ?? model.CreationDate, model.MasterRequestCode });
            }
        }

        /// <summary>Deletes a request with its monthly effect and signatures; a deleted cancel request gives its request back (Canceled = 0).</summary>
        public void Delete(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_MasterRequests SET Canceled = 0 WHERE MasterRequestCode = (SELECT ParentRequestCode FROM WF_MasterRequests WHERE MasterRequestCode = @masterRequestCode)",
                    new { masterRequestCode });
                connection.Execute("DELETE FROM WF_MonthlyEffectsRequest WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
                connection.Execute("DELETE FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
                OperationResult = connection.Execute("DELETE FROM WF_MasterRequests WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
            }
        }

        /// <summary>
        /// Cancels an approved request of the user's: a cancel request with the same monthly effect goes down the same track and the
        /// request is marked Canceled. False with a message when the request is not the user's, not approved or cancelled already.
        /// </summary>
        public bool CancelRequest(int masterRequestCode, int userCode, DateTime date, string dateHijri, ref string message, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            var request = GetById(masterRequestCode);
            if (request == null || request.CreatedBy != userCode || request.MainType != (byte)MasterRequestActionType.Sent || request.Canceled
                || request.DepartmentApproval != (byte)ApprovalStatus.Approve)
            {
                message = WFCommonRes.MsgCantEditRequestHaveAction;
                return false;
            }

            var cancel = new MasterRequestsModel
            {
                RequestTypeCode = request.RequestTypeCode,
                EmployeeCode = request.EmployeeCode,
                TrackCode = request.TrackCode,
                MainType = (byte)MasterRequestActionType.Cancel,
                DepartmentApproval = (byte)ApprovalStatus.Pending,
                CancelRequestNumber = masterRequestCode,
                Notes = request.Notes,
                CreatedBy = userCode,
                CreationDate = date,
                CreationDateHijri = dateHijri,
                RequestDate = date,
                RequestDateHijri = dateHijri,
                WF_MonthlyEffectsRequest = request.WF_MonthlyEffectsRequest
            };
            Add(cancel, ref message, ref lstMailAddresses, ref userIdz);
            if (OperationResult <= 0)
                return false;

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_MasterRequests SET Canceled = 1 WHERE MasterRequestCode = @masterRequestCode", new { masterRequestCode });
            }
            return true;
        }

        /// <summary>The given employees, to give each an amount.</summary>
        public List<MonthlyEffectEmployeesModel> GetEmployeesByCodes(List<int> employeeCodes)
        {
            if (employeeCodes == null || employeeCodes.Count == 0)
                return new List<MonthlyEffectEmployeesModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MonthlyEffectEmployeesModel>(
                    "SELECT e.EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    (LanguageId == Languages.Arabic ? "d.Arabic_Name" : "d.Name") + " AS DepartmentName FROM Employee e " +
                    "LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode WHERE e.EmployeeCode IN @employeeCodes ORDER BY e.EmployeeCode",
                    new { employeeCodes }).ToList();
            }
        }
    }
}
