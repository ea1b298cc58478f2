using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The request type screen: WF_RequestType (with IsUsed, DisplayUserName, CategoryCode and the Sender* mail settings), its
    /// sub-contract groups (WF_RequestTypeSubContractGroup: RequestTypeId, SubContractGroupCode; SubContractGroup:
    /// SubContractGroupCode, Name, Arabic_Name), the reminder mail set-up (WF_SendEmailSetup) and the request type groups.
    /// </summary>
    public partial class RequestTypeRepository
    {
        private const string SendEmailSetupColumns =
            "SendEmailSetupCode, RequestTypeId, FLevelFromHourCount, FLevelToHourCount, FLevelHoursRepeatReminder, FLevelCC, FLevelBcc, " +
            "ToUpLevelUserTypeCode, UpLevelCC, UpLevelBcc, AutoApprovalRequest";

        /// <summary>The request types (one when requestTypeId is given), the used ones only when isUsed.</summary>
        public List<RequestTypeModel> GetAllWithDisplayName(int? requestTypeId, bool isUsed)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<RequestTypeModel>(Select + "WHERE (@requestTypeId IS NULL OR RequestTypeId = @requestTypeId) AND (@isUsed = 0 OR IsUsed = 1) ORDER BY RequestTypeId",
                    new { requestTypeId, isUsed }).ToList();
        }

        /// <summary>The request type with its sub-contract groups.</summary>
        public RequestTypeModel GetByIdWithGroups(int requestTypeId)
        {
            var model = GetById(requestTypeId);
            if (model == null)
                return null;
            using (var connection = new SqlConnection(ConnectionString))
                model.WF_RequestTypeSubContractGroups = connection.Query<RequestTypeSubContractGroupModel>(
                    "SELECT RequestTypeId, SubContractGroupCode FROM WF_RequestTypeSubContractGroup WHERE RequestTypeId = @requestTypeId", new { requestTypeId }).ToList();
            return model;
        }

        /// <summary>Saves the request type's names, use, delegation, shown name, contracts, mobile flag and sub-contract groups.</summary>
        public void EditWithGroups(RequestTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute(
                        "UPDATE WF_RequestType SET RequestTypeName = @RequestTypeName, RequestTypeNameEn = @RequestTypeNameEn, IsUsed = @IsUsed, CanDelegation = @CanDelegation, " +
                        "DisplayUserName = @DisplayUserName, WorkedByDefaultContract = @WorkedByDefaultContract, WorkedByAssignmentContract = @WorkedByAssignmentContract, " +
                        "IsMobile = @IsMobile WHERE RequestTypeId = @RequestTypeId",
                        new { model.RequestTypeName, model.RequestTypeNameEn, model.IsUsed, model.CanDelegation, model.DisplayUserName, model.WorkedByDefaultContract,
                              model.WorkedByAssignmentContract, model.IsMobile, model.RequestTypeId }, transaction);
                    connection.Execute("DELETE FROM WF_RequestTypeSubContractGroup WHERE RequestTypeId = @RequestTypeId", new { model.RequestTypeId }, transaction);
                    foreach (var group in model.WF_RequestTypeSubContractGroups ?? new List<RequestTypeSubContractGroupModel>())
                        connection.Execute("INSERT INTO WF_RequestTypeSubContractGroup (RequestTypeId, SubContractGroupCode) VALUES (@RequestTypeId, @SubContractGroupCode)",
                            new { model.RequestTypeId, group.SubContractGroupCode }, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>Adds a request type; its id, or null (OperationResult -1) when none was added.</summary>
        public int? Add(RequestTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<int?>(
                    "INSERT INTO WF_RequestType (RequestTypeName, RequestTypeNameEn, IsActive, IsEditable, IsUsed, CanDelegation, DisplayUserName, WorkedByDefaultContract, " +
                    "WorkedByAssignmentContract, IsMobile) VALUES (@RequestTypeName, @RequestTypeNameEn, 1, 1, @IsUsed, @CanDelegation, @DisplayUserName, @WorkedByDefaultContract, " +
                    "@WorkedByAssignmentContract, @IsMobile); SELECT CAST(SCOPE_IDENTITY() AS int)",
                    new { model.RequestTypeName, model.RequestTypeNameEn, model.IsUsed, model.CanDelegation, model.DisplayUserName, model.WorkedByDefaultContract,
                          model.WorkedByAssignmentContract, model.IsMobile });
                OperationResult = id == null ? -1 : 1;
                return id;
            }
        }

        /// <summary>Deletes the request type unless employees' tracks (HasMandatoryRelated) or tracks (HasRelated) use it.</summary>
        public void Delete(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_EmployeeTrack WHERE RequestTypeId = @requestTypeId", new { requestTypeId }) > 0)
                    OperationResult = (int)BLL.Common.OperationResult.HasMandatoryRelated;
                else if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_Track WHERE RequestTypeId = @requestTypeId", new { requestTypeId }) > 0)
                    OperationResult = (int)BLL.Common.OperationResult.HasRelated;
                else
                    OperationResult = connection.Execute(
                        "DELETE FROM WF_RequestTypeSubContractGroup WHERE RequestTypeId = @requestTypeId; DELETE FROM WF_RequestType WHERE RequestTypeId = @requestTypeId",
                        new { requestTypeId });
            }
        }

        /// <summary>The request types whose requests have no employee (no employee track row ever names them).</summary>
        public List<int> RequestTypesNotHaveEmployee()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<int>(
                    "SELECT r.RequestTypeId FROM WF_RequestType r WHERE NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack e WHERE e.RequestTypeId = r.RequestTypeId AND e.UserId IS NULL)").ToList();
        }

        /// <summary>The active request types other than the academic ones (category 2).</summary>
        public List<RequestTypeModel> GetRequestTypesNotAcademic()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<RequestTypeModel>(Select + "WHERE IsActive = 1 AND ISNULL(CategoryCode, 0) <> 2 ORDER BY RequestTypeId").ToList();
        }

        /// <summary>The active request types with their settings, for the settings screen.</summary>
        public List<RequestTypeModel> GetAllRequests()
        {
            return GetAllActiveTypes();
        }

        public List<RequestTypeModel> GetAllByIdz(List<int?> requestTypeIdz)
        {
            var ids = requestTypeIdz.Where(p => p.HasValue).Select(p => p.Value).ToList();
            if (ids.Count == 0)
                return new List<RequestTypeModel>();
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<RequestTypeModel>(Select + "WHERE RequestTypeId IN @ids ORDER BY RequestTypeId", new { ids }).ToList();
        }

        /// <summary>Saves the settings of each request type; OperationResult gets the rows saved.</summary>
        public void SaveRequestsSettings(List<RequestTypeModel> requestsSettings)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute(
                    "UPDATE WF_RequestType SET CanDelegation = @CanDelegation, SendEmailNotification = @SendEmailNotification, IsMobile = @IsMobile, " +
                    "AsyncWhatsAppMessage = @AsyncWhatsAppMessage, SignatureApprovedCommentMandatory = @SignatureApprovedCommentMandatory, " +
                    "SignatureRefusedComentMandatory = @SignatureRefusedComentMandatory, BackdatedDaysAllowed = @BackdatedDaysAllowed, RequestTypeRepoPrint = @RequestTypeRepoPrint " +
                    "WHERE RequestTypeId = @RequestTypeId", requestsSettings);
        }

        public bool HaveNotificationEmailSetup(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_SendEmailSetup WHERE RequestTypeId = @requestTypeId", new { requestTypeId }) > 0;
        }

        public SendEmailSetupModel GetSendNotificationEmailSetup(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<SendEmailSetupModel>("SELECT " + SendEmailSetupColumns + " FROM WF_SendEmailSetup WHERE RequestTypeId = @requestTypeId", new { requestTypeId });
        }

        public SendEmailSetupModel GetSendEmailSetupById(int sendEmailSetupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<SendEmailSetupModel>("SELECT " + SendEmailSetupColumns + " FROM WF_SendEmailSetup WHERE SendEmailSetupCode = @sendEmailSetupCode", new { sendEmailSetupCode });
        }

        /// <summary>The set-up's values, its lists (as the form posts them) kept as comma lists.</summary>
        private static object SendEmailSetupValues(SendEmailSetupModel model)
        {
            string Join(List<int> list, string text) => list != null ? string.Join(",", list) : text;
            return new
            {
                model.SendEmailSetupCode, model.RequestTypeId, model.FLevelFromHourCount, model.FLevelToHourCount,
                FLevelHoursRepeatReminder = Join(model.HoursRepeat, model.FLevelHoursRepeatReminder),
                FLevelCC = Join(model.FLevelCCs, model.FLevelCC), FLevelBcc = Join(model.FLevelBccs, model.FLevelBcc),
                model.ToUpLevelUserTypeCode, UpLevelCC = Join(model.UpLevelCCs, model.UpLevelCC), UpLevelBcc = Join(model.UpLevelBccs, model.UpLevelBcc),
                model.AutoApprovalRequest
            };
        }

        public void EditSendEmailSetup(SendEmailSetupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute(
                    "UPDATE WF_SendEmailSetup SET FLevelFromHourCount = @FLevelFromHourCount, FLevelToHourCount = @FLevelToHourCount, FLevelHoursRepeatReminder = @FLevelHoursRepeatReminder, " +
                    "FLevelCC = @FLevelCC, FLevelBcc = @FLevelBcc, ToUpLevelUserTypeCode = @ToUpLevelUserTypeCode, UpLevelCC = @UpLevelCC, UpLevelBcc = @UpLevelBcc, " +
                    "AutoApprovalRequest = @AutoApprovalRequest WHERE SendEmailSetupCode = @SendEmailSetupCode", SendEmailSetupValues(model)) - 1;
        }

        /// <summary>Adds the set-up; its code, or null (OperationResult -1) when none was added.</summary>
        public int? AddSendEmailSetup(SendEmailSetupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<int?>(
                    "INSERT INTO WF_SendEmailSetup (RequestTypeId, FLevelFromHourCount, FLevelToHourCount, FLevelHoursRepeatReminder, FLevelCC, FLevelBcc, ToUpLevelUserTypeCode, " +
                    "UpLevelCC, UpLevelBcc, AutoApprovalRequest) VALUES (@RequestTypeId, @FLevelFromHourCount, @FLevelToHourCount, @FLevelHoursRepeatReminder, @FLevelCC, @FLevelBcc, " +
                    "@ToUpLevelUserTypeCode, @UpLevelCC, @UpLevelBcc, @AutoApprovalRequest); SELECT CAST(SCOPE_IDENTITY() AS int)", SendEmailSetupValues(model));
                OperationResult = id == null ? -1 : 0;
                return id;
            }
        }

        public List<SubContractGroupModel> GetSubContractGroups()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<SubContractGroupModel>(
                    "SELECT SubContractGroupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM SubContractGroup ORDER BY SubContractGroupCode").ToList();
        }

        /// <summary>Every request type group.</summary>
        public List<RequestTypeGroupModel> GetRequestTypesGroupsAll()
        {
            return GetRequestTypesGroups();
        }
    }
}
