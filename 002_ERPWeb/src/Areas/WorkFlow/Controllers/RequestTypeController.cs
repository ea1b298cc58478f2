/*
 * Serves the workflow screens that configure request types. It renders the list and edit views,
 * feeds Kendo grids and dropdowns with JSON, saves and deletes request types, saves bulk request
 * settings and per-type notification email setups, and sends a test email. Every write action
 * checks a WorkFlowPrivileges value through CheckAuthorization, works through a new
 * RequestTypeRepository built from the connection string and current language, and then reads the
 * repository's OperationResult to decide success. When AppSettings.AuditingDataEnabled is on, the
 * old state is read before the write, and a private logging helper reads the new state on a
 * background thread and hands before/after LoggingModel entries to LogAsync. Write actions answer
 * with a JSON object of Success and Msg, while a failed privilege check returns the UnAuthorized
 * view instead.
 */
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using System.Threading;
using Models.Base;
using System.Collections.Generic;
using BLL.Base;
using Models.Base;
using System.Net.Mail;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// MVC controller in the WorkFlow area. It keeps no state of its own between actions: each
    /// action builds its own repository, and the audit helpers copy what they need before starting
    /// their threads.
    /// </summary>
    public class RequestTypeController : BaseController
    {
        /// <summary>
        /// index
        /// إعدادات أنواع الطلبات
        /// </summary>
        /// <returns></returns>
        // GET: WorkFlow/RequestType
        [Audit]
        public ActionResult Index()
        {
            // The privilege check runs before any data is loaded, so an unauthorized user gets the
            // UnAuthorized view and no lookup query runs.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ViewRequestTypes))
                return View(UnAuthorized);

            // The display-name lookup list travels to the view through ViewBag rather than the
            // model, because the view takes no model.
            List<LookupModel> lstDisplaysNameTypes = CommonHelper.GetDisplayUserNameType();
            ViewBag.DisplayUsersNamesTypes = lstDisplaysNameTypes;

            return View();
        }

        /// <summary>
        /// قائمة أنواع الطلبات
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ActionResult RequestType_Read([DataSourceRequest] DataSourceRequest request, int? SchRequestTypeId, bool SchIsUsed)
        {
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            // The two search fields are passed straight to the repository. ToDataSourceResult then
            // applies the grid's paging, sorting and filtering to the returned list before it is
            // serialized.
            var requestTypeList = _RequestTypeRepository.GetAllWithDisplayName(SchRequestTypeId, SchIsUsed);
            return Json(requestTypeList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// View for save request type
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Save(int? id)
        {
            // The required privilege depends on the mode. For example, Save(5) needs
            // EditRequestType, while Save(null) needs AddRequestType.
            WorkFlowPrivileges permission = id.HasValue ? WorkFlowPrivileges.EditRequestType : WorkFlowPrivileges.AddRequestType;
            if (!CheckAuthorization((int)permission))
                return View(UnAuthorized);
            RequestTypeModel model;
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);

            if (id != null)
            {
                // The groups variant also loads the sub-contract groups, so the edit form shows
                // the type's current group selections.
                model = _RequestTypeRepository.GetByIdWithGroups(id.GetValueOrDefault());

                // Exactly one of FromUsers and FromEmployees ends up true. A DisplayUserName above
                // zero selects FromUsers; zero or a negative value selects FromEmployees.
                if (model.DisplayUserName > 0)
                    model.FromUsers = true;
                else
                    model.FromEmployees = true;
            }
            else
            {
                model = new RequestTypeModel();
                // A new type starts editable so its name fields can be filled in. Existing types
                // keep the stored IsEditable value.
                model.IsEditable = true;
            }

            // Ajax calls get the partial view, for use inside a dialog. Direct navigation gets the
            // full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Save request  type
        /// </summary>
        /// <param name="requestType"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(RequestTypeModel requestType)
        {
            ActionResult json;
            // Saving uses one SaveRequestType privilege for both insert and update, apart from the
            // Add/Edit privileges that guard the form. A denied user receives a view here, not the
            // JSON shape the other branches return.
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveRequestType))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                json = Json(new { Success = false, Msg = GetModelError() });
            else
            {
                try
                {
                    RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                    // oldEntity stays null on insert or when auditing is off. LogDataSave treats
                    // null as the marker for an insert.
                    RequestTypeModel oldEntity = null;
                    //audit data information on edit
                    if (requestType.RequestTypeId.HasValue && AppSettings.AuditingDataEnabled)
                    {
                        // The snapshot is taken before any change is written, so the audit log can
                        // compare it with the state re-read afterwards.
                        oldEntity = _RequestTypeRepository.GetById(requestType.RequestTypeId.GetValueOrDefault());
                    }
                    if (requestType.RequestTypeId.HasValue)
                    {
                        // On edit, the posted values are copied onto the stored record instead of
                        // saving the posted model. Any field not assigned below keeps its stored
                        // value.
                        RequestTypeModel reqResult = _RequestTypeRepository.GetByIdWithGroups(requestType.RequestTypeId.GetValueOrDefault());
                        // The names change only when the stored record is editable. A posted
                        // IsEditable value has no effect on this check.
                        if (reqResult.IsEditable)
                        {
                            reqResult.RequestTypeName = requestType.RequestTypeName;
                            reqResult.RequestTypeNameEn = requestType.RequestTypeNameEn;
                        }
                        reqResult.IsUsed = requestType.IsUsed;
                        reqResult.CanDelegation = requestType.CanDelegation;
                        reqResult.DisplayUserName = requestType.DisplayUserName;
                        reqResult.WorkedByDefaultContract = requestType.WorkedByDefaultContract;
                        reqResult.WorkedByAssignmentContract = requestType.WorkedByAssignmentContract;
                        // The posted group list replaces the stored one. EditWithGroups then
                        // persists the record together with these groups.
                        reqResult.WF_RequestTypeSubContractGroups = requestType.WF_RequestTypeSubContractGroups;
                        reqResult.IsMobile = requestType.IsMobile;

                        _RequestTypeRepository.EditWithGroups(reqResult);
                    }
                    else
                    {
                        // Add returns the new key, which is written back to the model so the audit
                        // step below logs the correct record.
                        requestType.RequestTypeId = _RequestTypeRepository.Add(requestType);
                    }

                    bool success;
                    string message;
                    // Any OperationResult of zero or above counts as success here; only a negative
                    // value reports SaveFailed.
                    if (_RequestTypeRepository.OperationResult >= 0)
                    {
                        success = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        success = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                    if (success && AppSettings.AuditingDataEnabled)
                    {
                        // Auditing runs only after a successful save. It uses the final id, which
                        // is the new key on insert and the posted key on edit.
                        LogDataSave(requestType.RequestTypeId.GetValueOrDefault(), oldEntity);
                    }
                    json = Json(new { Success = success, Msg = message });
                }
                catch (Exception ex)
                {
                    // The full exception goes to the error log, while the client receives only the
                    // generic error message.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Type Error");
                    json = Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
                }
            }

            return json;
        }

        /// <summary>
        /// Audit data information on edit
        /// </summary>
        /// <param name="requestTypeCode"></param>
        private void LogDataSave(int requestTypeCode, RequestTypeModel oldEntity)
        {
            // The request, user code and both connection strings are read on the request thread.
            // The background thread then works from these captured copies rather than from the
            // controller's context.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var con = ConnectionString;
            var logCon = LoggingConnectionString;
            // Each audited save starts its own thread, so the JSON response does not wait for the
            // re-read or for the logging.
            Thread thread = new Thread(t =>
            {

                RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(con, CurrentLanguage);
                // The saved state is re-read from the database so the log records what was
                // actually stored, not what was posted.
                RequestTypeModel newEntity = _RequestTypeRepository.GetById(requestTypeCode);

                var log = new Models.Base.LoggingModel();

                log.NewEntity = newEntity;
                log.OldEntity = oldEntity;

                // A null oldEntity can only mean an insert, because this helper runs only with
                // auditing on, and in that case edits always fetch a snapshot.
                log.Remarks = oldEntity == null ? "Inserting new Request Type" : "Updating Request Type";
                log.RemarksAr = oldEntity == null ? "إضافة نوع طلب جديد" : "تعديل نوع الطلب";
                log.AuditType = (oldEntity == null) ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(request, userCode, SystemMenus.WFRequestTypes, new List<Models.Base.LoggingModel> { log }, con, logCon);
            });
            // The thread is marked as a background thread, so it does not keep the process alive
            // on shutdown.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Delete request type
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            ActionResult json;
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteRequestType))
                return View(UnAuthorized);
            try
            {
                RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                RequestTypeModel oldEntity = null;

                //audit data information on remove
                if (AppSettings.AuditingDataEnabled)
                {
                    // The record is captured before Delete, because it can no longer be read once
                    // removed.
                    oldEntity = _RequestTypeRepository.GetById(id);
                }
                _RequestTypeRepository.Delete(id);

                bool success;
                string message;
                // Unlike Save, deletion needs a strictly positive result. Zero and negative values
                // fall through to the failure messages.
                if (_RequestTypeRepository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    // The two related-data codes get specific messages; any other non-positive
                    // result shows the generic DeleteFailed text.
                    switch (_RequestTypeRepository.OperationResult)
                    {
                        case (int)BLL.Common.OperationResult.HasMandatoryRelated: message = RequestTypeRes.MsgRequestTypeRelatedToEmpTrack; break;
                        case (int)BLL.Common.OperationResult.HasRelated: message = RequestTypeRes.MsgRequestTypeRelatedToTrack; break;
                        default: message = ValidationMessageRes.DeleteFailed; break;
                    }
                }
                if (success && AppSettings.AuditingDataEnabled)
                {
                    // Only the pre-delete snapshot is logged, because there is no new entity after
                    // a removal.
                    LogDataDelete(oldEntity);
                }
                json = Json(new { Success = success, Msg = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Request Type Error");
                json = Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
            }
            return json;
        }

        /// <summary>
        /// Audit data information on remove
        /// </summary>
        /// <param name="oldEntity"></param>
        private void LogDataDelete(RequestTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var con = ConnectionString;
            var logCon = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {

                // The delete log sets OldEntity only and leaves NewEntity unset.
                var log = new Models.Base.LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Request Type",
                    RemarksAr = "حذف نوع الطلب",
                    AuditType = AuditTypes.Delete
                };
                LogAsync(request, userCode, SystemMenus.WFRequestTypes, new List<Models.Base.LoggingModel> { log }, con, logCon);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The response is cached for 60 seconds, so a type that was just saved or deactivated can
        /// appear differently until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetRequestTypes()
        {
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            List<RequestTypeModel> requestTypes = _RequestTypeRepository.GetAllActiveTypes();
            return Json(requestTypes, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRequestTypesWithoutAcademic(bool requestHaveEmployee)
        {
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            // This call returns the ids of request types that have no employee. The list is used
            // as a membership set below.
            var requestTypesNotHaveEmployee = _RequestTypeRepository.RequestTypesNotHaveEmployee();
            var requestTypes = _RequestTypeRepository.GetRequestTypesNotAcademic();

            // The flag picks which side of the id set to keep. With ids {3,7} and types 1, 3 and
            // 7, true returns type 1 and false returns types 3 and 7. RequestTypeId.Value requires
            // every returned type to have an id.
            if (requestHaveEmployee)
                requestTypes = requestTypes.Where(x => !requestTypesNotHaveEmployee.Contains(x.RequestTypeId.Value)).ToList();
            else
                requestTypes = requestTypes.Where(x => requestTypesNotHaveEmployee.Contains(x.RequestTypeId.Value)).ToList();

            return Json(requestTypes, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRequestTypesAcademic()
        {
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            IEnumerable<RequestTypeModel> requestTypes;
            // Only active types whose CategoryCode equals 2 are kept. The filter runs in memory
            // after the repository returns all active types.
            requestTypes = _RequestTypeRepository.GetAllActiveTypes().Where(x => x.CategoryCode == 2);
            return Json(requestTypes, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// واجهة اعدادات الطلبات
        /// </summary>
        /// <returns></returns>
        public ActionResult RequestsSettings()
        {
            // Viewing the settings page has its own privilege, separate from viewing request
            // types.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ViewRequestsSettings))
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// get all requests with total settings count
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ActionResult RequestsSettings_Read([DataSourceRequest] DataSourceRequest request)
        {
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            // The repository returns every request together with its settings count. The grid's
            // request is then applied to that list.
            var requestTypeList = _RequestTypeRepository.GetAllRequests();
            return Json(requestTypeList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// حفظ اعدادات الطلبات
        /// </summary>
        /// <param name="requestsSettings"></param>
        /// <returns></returns>
        [HttpPost]
        [JsonFilter(Param = "requestsSettings", JsonDataType = typeof(List<RequestTypeModel>))]
        public ActionResult SaveRequestsSettings(List<RequestTypeModel> requestsSettings)
        {
            // The JsonFilter attribute fills requestsSettings by deserializing the posted body as
            // a list of RequestTypeModel.
            ActionResult json;
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveRequestsSettings))
                return View(UnAuthorized);

            try
            {
                RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                List<RequestTypeModel> oldEntities = null;
                // The id list stays empty when auditing is off, and it is only used by the audit
                // step, which also runs only when auditing is on.
                List<int?> lstRequestIdz = new List<int?>();
                //audit data information on edit
                if (AppSettings.AuditingDataEnabled)
                {
                    // Ids are taken from the posted list in order, so the snapshot and the later
                    // re-read cover the same set of records.
                    lstRequestIdz.AddRange(requestsSettings.Select(p => p.RequestTypeId));
                    oldEntities = _RequestTypeRepository.GetAllByIdz(lstRequestIdz);
                }
                // All posted settings are saved in one repository call, and one OperationResult
                // covers the whole batch.
                _RequestTypeRepository.SaveRequestsSettings(requestsSettings);

                // As with Delete, a result of zero counts as failure here.
                bool success = _RequestTypeRepository.OperationResult > 0 ? true : false;
                string message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataSaveRequestsSettings(lstRequestIdz, oldEntities);
                }

                json = Json(new { Success = success, Msg = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Requests Settings Error");
                json = Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
            }
            return json;
        }

        /// <summary>
        /// Audit data information on edit
        /// </summary>
        /// <param name="lstRequestIdz"></param>
        /// <param name="oldEntities"></param>
        private void LogDataSaveRequestsSettings(List<int?> lstRequestIdz, List<RequestTypeModel> oldEntities)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var con = ConnectionString;
            var logCon = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {

                RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(con, CurrentLanguage);
                // The same id list is re-read after the save, so each new entity can be paired
                // with its old snapshot.
                List<RequestTypeModel> newEntities = _RequestTypeRepository.GetAllByIdz(lstRequestIdz);

                List<Models.Base.LoggingModel> logs = new List<Models.Base.LoggingModel>();

                foreach (var newEntity in newEntities)
                {
                    logs.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntities.Single(p => p.RequestTypeId == newEntity.RequestTypeId),
                        Remarks = "Updating Requests Types Settings",
                        RemarksAr = "تعديل اعدادات أنواع الطلبات",
                        AuditType = AuditTypes.Update
                    });
                }
                // All per-type entries go to LogAsync in one call.
                LogAsync(request, userCode, SystemMenus.WFRequestTypes, logs, con, logCon);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// View For Save notification email setup for request 
        /// </summary>
        /// <param name="requestTypeId"></param>
        /// <returns></returns>
        public ActionResult SendNotificationEmailSetup(int requestTypeId)
        {
            // One fixed privilege guards this form whether a setup already exists or not.
            WorkFlowPrivileges permission = WorkFlowPrivileges.AddNotificationEmailSetup;
            if (!CheckAuthorization((int)permission))
                return View(UnAuthorized);
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            SendEmailSetupModel model;
            // A stored setup is loaded when one exists. Otherwise a blank setup with
            // AutoApprovalRequest off is shown.
            var IsExist = _RequestTypeRepository.HaveNotificationEmailSetup(requestTypeId);
            if (IsExist)
            {
                model = _RequestTypeRepository.GetSendNotificationEmailSetup(requestTypeId);
            }
            else
            {
                model = new SendEmailSetupModel { AutoApprovalRequest = false };
            }
            // The id from the route is always set on the model, so a blank setup is tied to the
            // right request type when it is posted back.
            model.RequestTypeId = requestTypeId;

            // Only a stored setup, one with a SendEmailSetupCode, has comma-separated strings to
            // expand into the lists the form binds to.
            if (model.SendEmailSetupCode != null)
            {
                if (!string.IsNullOrEmpty(model.FLevelHoursRepeatReminder))
                {
                    // For example, "2,4,8" becomes [2, 4, 8]. int.Parse throws on any non-numeric
                    // piece, including an empty piece such as the one in "2,,4". The four lists
                    // below are expanded the same way.
                    model.HoursRepeat = model.FLevelHoursRepeatReminder.Split(',').Select(int.Parse).ToList();
                }
                if (!string.IsNullOrEmpty(model.FLevelBcc))
                {
                    model.FLevelBccs = model.FLevelBcc.Split(',').Select(int.Parse).ToList();
                }
                if (!string.IsNullOrEmpty(model.FLevelCC))
                {
                    model.FLevelCCs = model.FLevelCC.Split(',').Select(int.Parse).ToList();
                }
                if (!string.IsNullOrEmpty(model.UpLevelBcc))
                {
                    model.UpLevelBccs = model.UpLevelBcc.Split(',').Select(int.Parse).ToList();
                }
                if (!string.IsNullOrEmpty(model.UpLevelCC))
                {
                    model.UpLevelCCs = model.UpLevelCC.Split(',').Select(int.Parse).ToList();
                }

            }
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// To Save Notification Email Setup For Request Type
        /// </summary>
        /// <param name="sendEmailSetupModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SendNotificationEmailSetup(SendEmailSetupModel sendEmailSetupModel)
        {
            WorkFlowPrivileges permission = WorkFlowPrivileges.SaveNotificationEmailSetup;
            if (!CheckAuthorization((int)permission))
                return View(UnAuthorized);
            ActionResult json;
            if (!ModelState.IsValid)
                json = Json(new { Success = false, Msg = GetModelError() });
            else
            {
                try
                {
                    RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                    SendEmailSetupModel oldEntity = null;
                    //audit data information on edit
                    if (sendEmailSetupModel.SendEmailSetupCode != null && AppSettings.AuditingDataEnabled)
                    {
                        // The stored setup is captured before editing so the audit can show the
                        // change.
                        oldEntity = _RequestTypeRepository.GetSendEmailSetupById(sendEmailSetupModel.SendEmailSetupCode.GetValueOrDefault());
                    }
                    // With auto approval on, the up-level user type and the first-level hour range
                    // are forced to zero before saving, whatever the form posted.
                    if (sendEmailSetupModel.AutoApprovalRequest == true)
                    {
                        sendEmailSetupModel.ToUpLevelUserTypeCode = 0;
                        sendEmailSetupModel.FLevelFromHourCount = 0;
                        sendEmailSetupModel.FLevelToHourCount = 0;
                    }
                    // A present SendEmailSetupCode means update. Otherwise a new setup is added,
                    // and its returned code is stored for the audit step.
                    if (sendEmailSetupModel.SendEmailSetupCode != null)
                    {
                        _RequestTypeRepository.EditSendEmailSetup(sendEmailSetupModel);
                    }
                    else
                    {
                        sendEmailSetupModel.SendEmailSetupCode = _RequestTypeRepository.AddSendEmailSetup(sendEmailSetupModel);
                    }


                    bool success;
                    string message;
                    // Here, too, any OperationResult of zero or above counts as success.
                    if (_RequestTypeRepository.OperationResult >= 0)
                    {
                        success = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        success = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                    if (success && AppSettings.AuditingDataEnabled)
                    {
                        // The code passed here is the new key after an insert or the posted key
                        // after an edit.
                        LogSendEmailSetupSave(sendEmailSetupModel.SendEmailSetupCode.GetValueOrDefault(), oldEntity);
                    }
                    json = Json(new { Success = success, Msg = message });
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Send Email Setup  Error");
                    json = Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
                }
            }

            return json;
        }

        /// <summary>
        /// Audit data information on edit Send Email Setup
        /// </summary>
        /// <param name="sendEmailSetupCode"></param>
        /// <param name="oldEntity"></param>
        private void LogSendEmailSetupSave(int sendEmailSetupCode, SendEmailSetupModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var con = ConnectionString;
            var logCon = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(con, CurrentLanguage);
                // The setup is re-read on the background thread so the log holds the stored state
                // after the write.
                SendEmailSetupModel newEntity = _RequestTypeRepository.GetSendEmailSetupById(sendEmailSetupCode);

                var log = new Models.Base.LoggingModel();

                log.NewEntity = newEntity;
                log.OldEntity = oldEntity;

                // A null snapshot marks an insert, because edits always fetch one when auditing is
                // on.
                log.Remarks = oldEntity == null ? "Inserting new Send Email Setup" : "Updating Send Email Setup";
                log.RemarksAr = oldEntity == null ? "إضافة نوع طلب جديد" : "تعديل نوع الطلب";
                log.AuditType = (oldEntity == null) ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(request, userCode, SystemMenus.WFRequestTypes, new List<Models.Base.LoggingModel> { log }, con, logCon);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns one request type loaded by GetById, without its groups, as JSON for GET callers.
        /// </summary>
        public JsonResult GetRequestTypeData(int id)
        {
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            RequestTypeModel requestTypeModel = _RequestTypeRepository.GetById(id);
            return Json(requestTypeModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// getAllSubContractGroups contract
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetSubContractGroups()
        {
            // The sub-contract group list is cached for 60 seconds like GetRequestTypes, so
            // changes to the groups may show late.
            RequestTypeRepository _RequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            List<SubContractGroupModel> subContractGroupModels = _RequestTypeRepository.GetSubContractGroups();
            return Json(subContractGroupModels, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// get all request types groupss
        /// </summary>
        /// <returns></returns>
        public JsonResult GetSubContractGroupsAll()
        {
            var repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Returns the group links for all request types. It is not output-cached, so it always
            // reflects the current data.
            List<RequestTypeGroupModel> models = repository.GetRequestTypesGroupsAll();

            return Json(models, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Sends one test email using the sender settings typed on the request-type form, not
        /// stored ones, so they can be checked before saving. It requires the same SaveRequestType
        /// privilege as saving.
        /// </summary>
        [HttpPost]
        public ActionResult TestSendEmailTo(RequestTypeModel model)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveRequestType))
                return View(UnAuthorized);
            try
            {
                string MsgEmail;
                var Setting = new Models.Base.EmailSettings
                {
                    HostName = model.SenderHostName,
                    FromAddress = model.SenderFrom,
                    Password = model.SenderPassword,
                    UserName = model.SenderUserName,
                    DisplayName = model.SenderName,
                    PortNumber = model.SenderPort,
                    EnableSsl = model.IsEnableSSL
                };

                // The WorkByPort465 config value is converted with Convert.ToBoolean, which
                // accepts only "true" or "false" text and throws otherwise. The result is passed
                // on to the mail sender.
                var IsPort465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
                var subject = "Test Email Settings For Rquest Type";
                var body = "Test Email Settings";
                List<MailAddress> lstTo = new List<MailAddress>();


                // The MailAddress constructor throws on an empty or malformed address. The catch
                // below turns that into the generic error message.
                lstTo.Add(new MailAddress(model.TestSendEmailTo, ""));

                // The message text from the out parameter is what the user sees when sending
                // fails, so sender errors reach the client directly.
                var IsSendEmailSuccess = ExtentionMethods.SendMailWithEmbeddedImages(Setting, lstTo, null, null, null, body, subject, null, IsPort465, out MsgEmail);

                bool success;
                string message;
                if (IsSendEmailSuccess)
                {
                    success = true;
                    message = ValidationMessageRes.MsgSendEmailSuccess;
                }
                else
                {
                    success = false;
                    message = MsgEmail;
                }
                return Json(new { Success = success, Msg = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Send Email Setup  Error");
                // Any exception, including bad config or address input, is logged and answered
                // with the generic error JSON.
                return Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
            }

        }
    }
}
