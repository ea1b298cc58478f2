/*
 * Serves the workflow screens for monthly effects requests: listing the current user's requests,
 * building the add and edit forms, saving, deleting and cancelling, plus small JSON lookups those
 * forms call. A save can cover one employee or a batch, where each employee becomes a separate
 * request carrying that employee's track, cost center and, when configured, its own amount. All
 * rows of a batch are written inside one transaction scope, and mail, attachments and the scope's
 * completion come only after every row has saved. Mobile push notifications, the workflow hub
 * refresh and audit logging run after the data work, the last two on background threads fed with
 * values captured from the request beforehand.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase;
using SSTArchitectureBase.Paging;
using SSTArchitectureBase.ExtensionMethods;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Transactions;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Controller for monthly effects requests; every action builds its own repositories from
    /// ConnectionString and CurrentLanguage and keeps no state between calls apart from the two
    /// constants below.
    /// </summary>
    public class MonthlyEffectsRequestController : WorkFlowBaseController
    {
        #region Attributes

        /// <summary>
        /// Enum form of the request type, passed to the mail sender, which takes a RequestType.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.MonthlyEffectsRequest;
        /// <summary>
        /// Integer form of the same request type, used wherever repositories, searches, templates
        /// and file paths take a plain number.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.MonthlyEffectsRequest;

        #endregion

        #region MonthlyEffectsRequest

        /// <summary>
        /// Get MonthlyEffects Request Page
        /// </summary>
        /// <returns></returns>
        [Audit]
        public ActionResult Index()
        {
            // The page is shown only to users holding the show privilege; everyone else gets the
            // UnAuthorized view instead of an error code.
            if (CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.ShowMonthlyEffectsRequestPage))
                return View();

            return View(UnAuthorized);

        }

        /// <summary>
        /// get already added MonthlyEffects Requests
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        public ActionResult MonthlyEffectsRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user id and request type are overwritten on the server, so whatever the grid
            // sends for them is ignored and the list always holds the current user's monthly
            // effects requests only.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo paging, sorting and filtering are translated into the repository's own paging
            // request, and the result is converted back into a Kendo DataSourceResult for the
            // grid.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);

            PagingResult<MasterRequestsModel> result = monthlyEffectsRequestRepository.GetAll(searchModel);
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Monthly Effects Request info for save ,update or Action
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Save(int? id, bool addEmployees = false)
        {
            // Opening an existing id needs the edit privilege, while opening with no id needs the
            // add privilege, so one action serves both forms under different rights.
            WorkFlowPrivileges WorkFlowPrivileges = id != null ?
                                                        WorkFlowPrivileges.EditMonthlyEffectsRequest
                                                      : WorkFlowPrivileges.AddMonthlyEffectsRequest;

            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges))
            {
                return View(UnAuthorized);
            }

            MasterRequestsModel objMasterRequestsModel;
            var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            // Client-local time is used for the creation or modification stamps, and each stamp is
            // also converted to its Hijri form so both calendars stay in step.
            DateTime CurrentDateTime = GetClientDateTime(DateTime.UtcNow);

            if (id != null)
            {
                // For an existing request the modification fields are filled with the current user
                // and time before the view sees them, so a later post of this model carries the
                // editor's stamp.
                objMasterRequestsModel = monthlyEffectsRequestRepository.GetById(id.GetValueOrDefault());
                objMasterRequestsModel.ModifiedBy = CurrentUser.UserCode;
                objMasterRequestsModel.ModificationDate = CurrentDateTime;
                objMasterRequestsModel.ModificationDateHijri = DateUtilities.ConvertDateToHijri(CurrentDateTime);
                // The employee details are loaded only to show the department name on the form.
                EmployeeModel EmployeeInformation = new EmployeeRepository(ConnectionString, CurrentLanguage).GetDetails(objMasterRequestsModel.EmployeeCode.GetValueOrDefault());

                objMasterRequestsModel.DepartmentName = EmployeeInformation.DepartmentName;
                objMasterRequestsModel.WF_MonthlyEffectsRequest.MasterRequestCode = id.GetValueOrDefault();

                // Details are fetched separately because the edit lock depends on HaveAnyApproval,
                // MainType and CreatedBy, read from the details model rather than from the GetById
                // result.
                MasterRequestsModel objMasterRequestsModelDetails = monthlyEffectsRequestRepository.GetDetails(id.GetValueOrDefault());
                // The form becomes read-only when any approval exists, the request is no longer in
                // the Sent state, or the current user did not create it; all three must be clear
                // for editing.
                if (objMasterRequestsModelDetails.HaveAnyApproval == true ||
                    objMasterRequestsModelDetails.MainType != (byte)MasterRequestActionType.Sent ||
                    objMasterRequestsModelDetails.CreatedBy != CurrentUser.UserCode)
                {
                    objMasterRequestsModel.CantEdit = true;
                }
            }
            else
            {
                // A new request starts in the Sent state with pending department approval, stamped
                // with the current user and time as creator and request date.
                objMasterRequestsModel = new MasterRequestsModel()
                {
                    MainType = (byte)MasterRequestActionType.Sent,
                    DepartmentApproval = (byte)ApprovalStatus.Pending,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = CurrentDateTime,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(CurrentDateTime),
                    WF_MonthlyEffectsRequest = new MonthlyEffectsRequestModel(),
                    RequestDate = CurrentDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(CurrentDateTime)
                };
                // The request defaults to the logged-in user's own employee; a user without an
                // employee code gets the default value 0 and no track or cost center lookup.
                objMasterRequestsModel.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

                if (CurrentUser.EmployeeCode != null)
                {
                    // The track that governs the request is looked up for this employee and
                    // request type; its name, track, id and request type id are copied onto the
                    // form so it can show the workflow path before saving.
                    EmployeeTrackModel employeeTrackModel = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(objMasterRequestsModel.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                    objMasterRequestsModel.TrackName = employeeTrackModel.TrackName;
                    objMasterRequestsModel.WF_Track = employeeTrackModel.WF_Track;
                    objMasterRequestsModel.TrackCode = employeeTrackModel.TrackId.GetValueOrDefault();
                    objMasterRequestsModel.RequestTypeCode = employeeTrackModel.RequestTypeId;

                    EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    EmployeeModel EmployeeInformation = employeeRepo.GetDetails(objMasterRequestsModel.EmployeeCode.GetValueOrDefault());
                    // The cost center comes from the logged-in user's employee code, which here
                    // equals the request's employee code.
                    objMasterRequestsModel.CostCenter = employeeRepo.GetEmployeeCostCenter(CurrentUser.EmployeeCode.GetValueOrDefault());
                    objMasterRequestsModel.DepartmentName = EmployeeInformation.DepartmentName;
                }
            }


            // The same prepared model feeds either the batch-employee partial or the normal form
            // partial, chosen by the addEmployees flag.
            if (addEmployees)
            {
                return PartialView("AddMonthlyEffectsEmployees", objMasterRequestsModel);
            }
            else
            {
                return PartialView(objMasterRequestsModel);
            }
        }

        /// <summary>
        /// Saves one request or a batch; checks run in order: privilege, closed payroll period,
        /// edit lock on existing requests, then model validation, and the first failure returns a
        /// JSON error without touching data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(MasterRequestsModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.SaveMonthlyEffectsRequest))
            {
                return View(UnAuthorized);
            }
            int AttachmentCounter = 0;
            var commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
            // The latest closed year and period mark the earliest period a request may target.
            ClosingModel objClosingModel = commonRepository.GetMaxClosingYearMonth();

            // A request is rejected when its year is earlier than the closing year, or the year
            // matches and the period is earlier; with a closing of year Y period 5, year Y period
            // 4 is rejected, year Y period 5 is accepted and year Y-1 period 12 is rejected.
            if (model.WF_MonthlyEffectsRequest.PYear < objClosingModel.PYear ||
                (model.WF_MonthlyEffectsRequest.PYear == objClosingModel.PYear && model.WF_MonthlyEffectsRequest.Period < objClosingModel.Period))
            {
                return Json(new { Success = false, Errors = Models.WorkFlow.Resources.WFCommonRes.MsgCantSelectYearAndPeriodLessThanLastClosing }, JsonRequestBehavior.AllowGet);
            }

            // For an existing request the stored copy is checked: any approval, or a creator other
            // than the current user, blocks the update.
            if (model.MasterRequestCode != null)
            {
                var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
                MasterRequestsModel checkMonthlyEffectsRequest = monthlyEffectsRequestRepository.GetDetails(model.MasterRequestCode.GetValueOrDefault());
                if (checkMonthlyEffectsRequest.HaveAnyApproval == true ||
                    checkMonthlyEffectsRequest.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { Success = false, Errors = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction }, JsonRequestBehavior.AllowGet);
                }
            }

            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Errors = GetModelError() }, JsonRequestBehavior.AllowGet);

            }

            // Users with the provide-workflow privilege get this flag set on the model, which the
            // repository receives with the rest of the request.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)WorkFlowPrivileges.ProvideWorkFlow);
            var monthlyEffectsRequestRepo = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            string errorMessage = string.Empty;
            // isNew is fixed here, before the loop resets or fills MasterRequestCode, so later
            // steps still know whether this post created requests.
            bool isNew = model.MasterRequestCode == null;
            MasterRequestsModel oldEntity = null;
            List<EmployeeSendEmailModel> employeesSendEmails = new List<EmployeeSendEmailModel>();

            // The pre-change snapshot for the audit log is taken only for edits and only when data
            // auditing is on; for new requests oldEntity stays null and the log records an add.
            if (!isNew && AppSettings.AuditingDataEnabled)
            {
                oldEntity = monthlyEffectsRequestRepo.GetByIdForLogData(model.MasterRequestCode.GetValueOrDefault());
            }

            // Holds one code per request to write; in single mode it has just the request's own
            // employee.
            List<int> employeeCodesChecked = new List<int>();
            bool saveSuccess = false;
            bool requestEmployees = false; // Did he add employee request
            bool addDefaultCostCenter = false;
            // Config switch: when on, the batch list carries a separate amount for each employee
            // instead of one shared amount.
            bool addEmployeeEffectAmount = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_MonthlyEffectsEmployeesWithDiffAmount").ConfigValue);
            // Batch mode is chosen when a comma list of employee codes was posted, or when
            // per-employee amounts are enabled and an employee list was posted.
            if (!string.IsNullOrEmpty(model.EmployeeCodes) || (addEmployeeEffectAmount && model.WF_MonthlyEffectsRequest.monthlyEffectEmployees != null))
            {
                requestEmployees = true;
                if (addEmployeeEffectAmount)
                {
                    // With per-employee amounts the codes come from the posted employee list, so
                    // every code later has a matching entry to read its amount from.
                    employeeCodesChecked = model.WF_MonthlyEffectsRequest.monthlyEffectEmployees.Select(x => x.EmployeeCode).ToList();
                }
                else
                {
                    // Without per-employee amounts the codes are parsed from the comma list, for
                    // example "3,7,12" gives 3, 7 and 12.
                    employeeCodesChecked = model.EmployeeCodes.Split(',').Select(int.Parse).ToList();
                }

                // The decision to fill cost centers is made once here; because of that each
                // employee gets its own cost center in the loop even after the first iteration has
                // put a value into model.CostCenter.
                if (string.IsNullOrEmpty(model.CostCenter))
                {
                    addDefaultCostCenter = true;
                }
            }
            else
            {
                employeeCodesChecked.Add(model.EmployeeCode.GetValueOrDefault());
            }

            // All request rows of one post share this scope; it is completed only at the very end,
            // so any early return or exception disposes it uncompleted and enlisted database work
            // is rolled back.
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            {

                try
                {
                    // One pass per employee reuses the same model object, overwriting the
                    // employee, track, cost center, amount and request code before each save.
                    foreach (int employeeCode in employeeCodesChecked)
                    {
                        List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
                        List<int> userIdz = new List<int>();

                        // In single mode none of the per-employee overrides apply and the model is
                        // saved as posted.
                        if (requestEmployees)
                        {
                            if (isNew)
                            {
                                // Clearing the code on a new batch makes each pass insert a fresh
                                // request instead of editing the one written in the previous pass.
                                model.MasterRequestCode = null;
                            }

                            model.EmployeeCode = employeeCode;
                            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                            // Each employee's own track is used, so employees in one batch can
                            // follow different approval paths.
                            EmployeeTrackModel employeeTrackModel = employeeTrackRepository.GetEmployeeTrack(employeeCode, RequestTypeInt, false);
                            model.TrackCode = employeeTrackModel.TrackId.GetValueOrDefault();
                            model.TrackName = employeeTrackModel.TrackName;

                            if (addDefaultCostCenter)
                            {
                                EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                                var costCenter = employeeRepo.GetEmployeeCostCenter(employeeCode);
                                model.CostCenter = costCenter;
                            }
                            // An employee without a track stops the whole post with an error
                            // naming that employee's code; rows saved for earlier employees are
                            // rolled back with the scope.
                            if (model.TrackCode == 0)
                            {
                                return Json(new { Success = false, Errors = string.Format(Models.WorkFlow.Resources.WFCommonRes.MsgEmployeeDontHavetrack, employeeCode) }, JsonRequestBehavior.AllowGet);
                            }

                            if (addEmployeeEffectAmount)
                            {
                                // The amount is taken from the posted list entry whose
                                // EmployeeCode matches this pass, replacing the shared amount on
                                // the model.
                                model.WF_MonthlyEffectsRequest.Amount = model.WF_MonthlyEffectsRequest.monthlyEffectEmployees
                                    .Where(x => x.EmployeeCode == employeeCode)
                                    .FirstOrDefault()
                                    .Amount;
                            }

                        }

                        // The mail list and user ids are filled by the repository during the save
                        // and are kept per employee for the mail and push steps that follow.
                        saveSuccess = SaveMonthlyEffectsRequest(model,
                            ref errorMessage,
                            ref lstMailAddresses,
                            ref userIdz);
                        if (!saveSuccess)
                        {
                            // A failed save ends the post; the returned message appends the
                            // employee code label and code so the user knows which row failed.
                            return Json(new { Success = saveSuccess, Errors = errorMessage + "(" + Models.WorkFlow.Resources.WFCommonRes.EmployeeCodeLabel + ":" + employeeCode.ToString() + ")" }, JsonRequestBehavior.AllowGet);

                        }

                        EmployeeSendEmailModel employeeSendEmail = new EmployeeSendEmailModel();
                        employeeSendEmail.EmployeeCode = model.EmployeeCode.GetValueOrDefault();
                        employeeSendEmail.ToMailingList = lstMailAddresses;
                        employeeSendEmail.UserIdz = userIdz;
                        // The request code read back from the model after the save is stored as
                        // this employee's request id, and the later attachment, mail and push
                        // steps read the id from here.
                        employeeSendEmail.RequestId = model.MasterRequestCode.GetValueOrDefault();
                        employeesSendEmails.Add(employeeSendEmail);

                        if (AppSettings.AuditingDataEnabled)
                        {
                            // The audit entry compares the freshly read row with the snapshot
                            // taken before the loop and is written on a background thread.
                            MasterRequestsModel newEntity = monthlyEffectsRequestRepo.GetByIdForLogData(model.MasterRequestCode.GetValueOrDefault());
                            LogDataSave(newEntity, oldEntity);
                        }
                    }
                    // Every failed save has already returned, so saveSuccess is true here whenever
                    // at least one save ran; an empty employee list leaves it false and the post
                    // ends with Success false and an empty message.
                    if (saveSuccess)
                    {
                        var objRequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        // model.RequestTypeCode was set by SaveMonthlyEffectsRequest, so this
                        // loads the monthly effects request type to decide whether mail is sent.
                        RequestTypeModel requestTypeModel = objRequestTypeRepository.GetById(model.RequestTypeCode);
                        var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                        foreach (int employeeCode in employeeCodesChecked)
                        {
                            EmployeeSendEmailModel objEmployeeSendEmailModel = employeesSendEmails.FirstOrDefault(x => x.EmployeeCode == employeeCode);
                            // Every posted attachment is stored once for every request in the
                            // batch.
                            if (model.WF_MasterRequestsFiles?.Any() == true)
                            {
                                foreach (var MasterRequestsFiles in model.WF_MasterRequestsFiles)
                                {
                                    AttachmentCounter += 1;
                                    // copyFile is true for every file call except the very last
                                    // one across all employees; with 2 files and 3 employees there
                                    // are 6 calls, calls 1 to 5 pass true and call 6 passes false.
                                    bool copyFile = AttachmentCounter != model.WF_MasterRequestsFiles.Count * employeeCodesChecked.Count;
                                    // The file record is retargeted to the current employee's
                                    // request id before saving, so one file entry serves all the
                                    // requests.
                                    MasterRequestsFiles.MasterRequestCode = (int)objEmployeeSendEmailModel.RequestId;
                                    bool saveAttachment = SaveAttachment(MasterRequestsFiles, copyFile);
                                    // A file that fails to save returns an error without
                                    // completing the scope, so the whole batch's data is rolled
                                    // back.
                                    if (!saveAttachment)
                                    {
                                        return Json(new { Success = false, Errors = Models.Base.Resources.ValidationMessageRes.FileNotSaved }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                            }

                        }

                        // The model is re-pointed at each saved request and employee so the mail
                        // template and the mail are built for that request.
                        foreach (int employeeCode in employeeCodesChecked)
                        {
                            EmployeeSendEmailModel objEmployeeSendEmailModel = employeesSendEmails.FirstOrDefault(x => x.EmployeeCode == employeeCode);
                            List<EmployeeModel> lstMailAddresses = objEmployeeSendEmailModel.ToMailingList;
                            model.MasterRequestCode = (int)objEmployeeSendEmailModel.RequestId;
                            model.EmployeeCode = employeeCode;
                            // The track is looked up again because the model's track was left
                            // holding the last employee's value after the save loop.
                            model.TrackCode = employeeTrackRepository.GetEmployeeTrack(employeeCode, RequestTypeInt, false).TrackId.GetValueOrDefault();

                            if (requestTypeModel.SendEmailNotification)
                            {
                                EmailTemplateModel emailTemplateModel = GetEmailTemplateForRequest(model,
                                EmailTemplateCodes.NewMonthlyEffectsRequest,
                                lstMailAddresses);

                                SendMailWithEmbeddedImagesAsync(RequestTypeEnum,
                                model.TrackCode,
                                lstMailAddresses,
                                null,
                                null,
                                emailTemplateModel.Subject,
                                emailTemplateModel.Body,
                                model.MasterRequestCode.GetValueOrDefault(),
                                null
                                );
                            }
                        }

                        // The transaction is completed only after all saves, attachments and mail
                        // calls have run.
                        scope.Complete();
                        // The success text travels back in the Errors field, which the client
                        // reads as the message in both cases.
                        errorMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;

                    }


                }
                catch (Exception ex)
                {
                    LogInterface.WriteLog(ex.GetAllMessages(), LogInterface.LogCategory.General, string.Empty);
                    return Json(new { Success = false, Errors = Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
                }
            }

            // Push notifications and the workflow hub refresh happen only for newly created
            // requests and only after the transaction has been completed.
            if (saveSuccess && isNew)
            {
                var objRequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                RequestTypeModel objRequestTypeModel = objRequestTypeRepository.GetById(RequestTypeInt);
                // Push notifications are sent only when the request type is marked for mobile.
                if (objRequestTypeModel.IsMobile)
                {
                    foreach (int employeeCode in employeeCodesChecked)
                    {
                        EmployeeSendEmailModel objEmployeeSendEmailModel = employeesSendEmails.FirstOrDefault(x => x.EmployeeCode == employeeCode);
                        List<EmployeeModel> lstMailAddresses = objEmployeeSendEmailModel.ToMailingList;
                        #region Firebase Notification
                        model.EmployeeCode = employeeCode;
                        model.MasterRequestCode = (int)objEmployeeSendEmailModel.RequestId;
                        model.TrackCode = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(employeeCode, RequestTypeInt, false).TrackId.GetValueOrDefault();
                        MasterRequestsSignatureRepository objMasterRequestsSignatureRepository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                        // The signature id of the first approval step goes into the push payload
                        // together with step number 1 so the app can open that step.
                        int SignatureIdOfFirstApproval = objMasterRequestsSignatureRepository.GetSignatureIdForNotificationFirstSign(model.MasterRequestCode.GetValueOrDefault());

                        FirebaseNotificationCommenModel firebaseNotificationCommenModel = new FirebaseNotificationCommenModel()
                        {
                            UserIdz = objEmployeeSendEmailModel.UserIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = model.TrackCode,
                            MailingList = objEmployeeSendEmailModel.ToMailingList,
                            NotificationTemplateCode = (int)MobileNotificationTemplateCodes.NewRequest,
                            SignatureLink = GetSignatureLink(RequestTypeInt, model.MasterRequestCode.GetValueOrDefault())
                        };
                        FirebaseRequestDataModel firebaseRequestDataModel = new FirebaseRequestDataModel();
                        firebaseRequestDataModel.RequestId = model.MasterRequestCode.GetValueOrDefault();
                        firebaseRequestDataModel.SignatureId = SignatureIdOfFirstApproval;
                        firebaseRequestDataModel.RequestType = RequestTypeInt;
                        firebaseRequestDataModel.StepNumber = 1;
                        firebaseNotificationCommenModel.FirebaseRequestDataModel = firebaseRequestDataModel;
                        SendFirebaseNotification(model, firebaseNotificationCommenModel);
                        #endregion
                    }
                }

                // Refreshes the workflow hub for this request type once per post, not once per
                // employee.
                StartWorkFlowHub((RequestType)RequestTypeInt);
            }
            return Json(new { Success = saveSuccess, Errors = errorMessage }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Writes one audit entry for a saved request on a background thread: an add entry when
        /// there is no old snapshot, an update entry comparing old and new when there is.
        /// </summary>
        private void LogDataSave(MasterRequestsModel newEntity, MasterRequestsModel oldEntity)
        {
            // The request, user id and connection strings are read on the request thread and
            // captured, so the background delegate does not read them from the controller.
            HttpRequestBase _request = HttpContext.Request;
            int currUserId = CurrentUser.UserCode;
            var _connectionString = ConnectionString;
            var _loggingConnectionString = LoggingConnectionString;

            var monthlyEffectsRequestRepo = new MonthlyEffectsRequestRepository(_connectionString, CurrentLanguage);

            Thread logThread = new Thread(delegate (object t)
            {
                List<LoggingModel> logList = new List<LoggingModel>();

                if (oldEntity == null)
                {
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = string.Format("Inserting Monthly Effects request for Employee {0}", newEntity.EmployeeCode),
                        RemarksAr = string.Format("إضافة طلب موثرات شهرية {0}", newEntity.EmployeeCode),
                        AuditType = AuditTypes.Add
                    });
                }
                else
                {
                    string EnRemarks = string.Format("Updating MonthlyEffects request for Employee {0}", newEntity.EmployeeCode);
                    string ArRemarks = string.Format("تعديل طلب موثرات شهرية {0}", newEntity.EmployeeCode);
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = EnRemarks,
                        RemarksAr = ArRemarks,
                        AuditType = AuditTypes.Update
                    });
                }

                LogAsync(_request, currUserId, SystemMenus.RequestManager_Request_MonthlyEffectsRequest, logList, _connectionString, _loggingConnectionString);

            })
            {
                // A background thread does not keep the process alive, so logging still pending at
                // shutdown is dropped.
                IsBackground = true
            };
            logThread.Start();
        }

        /// <summary>
        /// Writes one request through the repository and reports success as a positive
        /// OperationResult; mail addresses, user ids and an error text come back through the ref
        /// parameters.
        /// </summary>
        private bool SaveMonthlyEffectsRequest(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                using (var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage))
                {
                    // Set Request Type
                    model.RequestTypeCode = RequestTypeInt;
                    // The child monthly effects row gets the master code, which is 0 for a request
                    // not yet inserted.
                    model.WF_MonthlyEffectsRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
                    // Edit / Insert 
                    if (model.MasterRequestCode != null)
                        monthlyEffectsRequestRepository.Edit(model, ref errorMessage, ref lstMailAddresses, ref userIdz);
                    else
                        monthlyEffectsRequestRepository.Add(model, ref errorMessage, ref lstMailAddresses, ref userIdz);

                    // When this config switch is on, an additional repository step runs after Add
                    // or Edit and its result replaces OperationResult, so success then depends on
                    // that step.
                    bool SaveChangeMonthlyEffectsRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_SaveChangeMonthlyEffectsRequest").ConfigValue);
                    if (SaveChangeMonthlyEffectsRequest)
                    {
                        monthlyEffectsRequestRepository.OperationResult = monthlyEffectsRequestRepository.SaveChangeMonthlyEffectsRequest(model);
                    }

                    if (monthlyEffectsRequestRepository.OperationResult > 0)
                        // Successfull Oprations
                        return true;


                    return false;
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save MonthlyEffects Request Error");
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Builds the mail for a request: picks the template by template code and the employee's
        /// level, fills the body through Razor with the request fields, and may append the
        /// employee's name to the subject.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(MasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            string signatureLink = GetSignatureLink(RequestTypeInt, model.MasterRequestCode.GetValueOrDefault());
            EmployeeRepository objEmployeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel objEmployeeModel = objEmployeeRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            // The signatory is the logged-in user's employee record; GetTemplateFields falls back
            // to the user's own name when this is null.
            EmployeeModel objCurrentEmployee = objEmployeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplateModel = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, objEmployeeModel.LevelCode.GetValueOrDefault(), null);
            MonthlyEffectsRequestFields dicFields = GetTemplateFields(signatureLink, lstMailAddresses, objEmployeeModel, objCurrentEmployee);
            emailTemplateModel.Body = emailTemplateModel.Body.RazorParse(dicFields);
            // SubjectAppendCode selects Arabic or English employee name; any other code leaves
            // subjectAppend empty, so the subject only gains a trailing space.
            if (emailTemplateModel.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)emailTemplateModel.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName:
                        subjectAppend = objEmployeeModel.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectAppend = objEmployeeModel.English_Name;
                        break;
                }
                emailTemplateModel.Subject += " " + subjectAppend;
            }
            return emailTemplateModel;
        }

        /// <summary>
        /// Fills the template fields shared by mail and push messages: employee, department and
        /// section names in both languages, signatory, receiver and signature link.
        /// </summary>
        private MonthlyEffectsRequestFields GetTemplateFields(string signatureLink, List<EmployeeModel> lstMailAddresses, EmployeeModel employee, EmployeeModel currentEmployee)
        {
            string receiverNameAr, receiverNameEn;
            // The receiver greeting depends on recipient count: more than one gives the generic
            // all-recipients wording, exactly one gives that person's names, and none leaves both
            // empty.
            if (lstMailAddresses.Count > 1)
            {
                receiverNameAr = "جميعاً";
                receiverNameEn = "All";
            }
            else
            {
                if (lstMailAddresses.Count == 1)
                {
                    receiverNameAr = lstMailAddresses[0].Arabic_Name;
                    receiverNameEn = lstMailAddresses[0].English_Name;
                }
                else
                {
                    receiverNameAr = string.Empty;
                    receiverNameEn = string.Empty;
                }
            }

            MonthlyEffectsRequestFields objMonthlyEffectsRequestFields = new MonthlyEffectsRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : CurrentUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : CurrentUser.Arabic_Name,
                ReceiverUserNameAr = receiverNameAr,
                ReceiverUserNameEn = receiverNameEn,
                SignatureLink = signatureLink
            };
            return objMonthlyEffectsRequestFields;
        }

        /// <summary>
        /// Deletes a request only when it has no approvals, is still in the Sent state and was
        /// created by the current user, the same three conditions that lock the edit form.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteMonthlyEffectsRequest))
                return View(UnAuthorized);

            bool success;
            string message;

            try
            {
                var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
                MasterRequestsModel monthlyEffectsRequestDetails = monthlyEffectsRequestRepository.GetDetails(id);
                if (monthlyEffectsRequestDetails.HaveAnyApproval == true ||
                    monthlyEffectsRequestDetails.MainType != (byte)MasterRequestActionType.Sent ||
                    monthlyEffectsRequestDetails.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { Success = false, Errors = Models.WorkFlow.Resources.WFCommonRes.MsgCantDeleteRequestHaveAction }, JsonRequestBehavior.AllowGet);
                }
                MasterRequestsModel checkCancel = null;
                if (AppSettings.AuditingDataEnabled)
                    //Get data needed in case of cancel old after delete new (cancel request) for logging
                    checkCancel = monthlyEffectsRequestRepository.GetByIdForLogData(id);

                // The audit snapshot is taken before this call because the row cannot be read once
                // deleted.
                monthlyEffectsRequestRepository.Delete(id);

                if (monthlyEffectsRequestRepository.OperationResult > 0)
                {
                    success = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                // The delete log is written only for a successful delete with auditing on.
                if (success && AppSettings.AuditingDataEnabled)
                    LogDataDelete(checkCancel);
            }
            catch (Exception ex)
            {
                success = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Monthly Effects Request Error");
            }

            // The workflow hub is refreshed only after a successful delete.
            if (success)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { Success = success, Errors = message }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Logs a deletion on a background thread; when the deleted request referenced another
        /// through CancelRequestNumber, a second entry records that referenced request's Canceled
        /// flag going from true back to false.
        /// </summary>
        private void LogDataDelete(MasterRequestsModel oldEntity)
        {
            HttpRequestBase _request = HttpContext.Request;
            int currUserId = CurrentUser.UserCode;
            var _connectionString = ConnectionString;
            var _loggingConnectionString = LoggingConnectionString;

            Thread logThread = new Thread(delegate (object t)
            {
                string EnRemarks = string.Format("Removing Monthly Effects request for Employee {0}", oldEntity.EmployeeCode);
                string ArRemarks = string.Format("حذف طلب موثرات شهرية {0}", oldEntity.EmployeeCode);
                var logList = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = EnRemarks,
                        RemarksAr = ArRemarks,
                        AuditType = AuditTypes.Delete
                    }
                };
                if (oldEntity.CancelRequestNumber != null)
                {
                    logList.Add(new LoggingModel
                    {
                        OldEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = oldEntity.CancelRequestNumber.GetValueOrDefault(),
                            Canceled = true
                        },
                        Remarks = EnRemarks,
                        RemarksAr = ArRemarks,
                        AuditType = AuditTypes.Update,
                        NewEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = oldEntity.CancelRequestNumber.GetValueOrDefault(),
                            Canceled = false
                        }
                    });
                }
                LogAsync(_request, currUserId, SystemMenus.RequestManager_Request_MonthlyEffectsRequest, logList, _connectionString, _loggingConnectionString);

            })
            { IsBackground = true };
            logThread.Start();
        }

        /// <summary>
        /// Cancels a request through the repository, then sends the cancel mail, a mobile push when
        /// enabled and an audit entry, all only when the cancel succeeds.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.CancelMonthlyEffectsRequest))
            {
                return View(UnAuthorized);
            }

            bool success;
            string errorMessage = string.Empty;
            DateTime CurrentDate = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
                // The request is loaded before cancelling so its employee, track and code are
                // available for the mail and push message that follow.
                MasterRequestsModel monthlyEffectsRequest = monthlyEffectsRequestRepository.GetWithOutSigById(id);
                List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
                List<int> userIdz = new List<int>();

                // The repository fills the mail list and user ids by ref; they are the recipients
                // of both the mail and the push message.
                success = monthlyEffectsRequestRepository.CancelRequest(id,
                    CurrentUser.UserCode,
                    CurrentDate,
                    DateUtilities.ConvertDateToHijri(CurrentDate),
                    ref errorMessage,
                    ref lstMailAddresses,
                    ref userIdz);

                if (success)
                {
                    EmailTemplateModel emailTemplateModel = GetEmailTemplateForRequest(monthlyEffectsRequest,
                        EmailTemplateCodes.CancelMonthlyEffectsRequest, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum,
                    monthlyEffectsRequest.TrackCode,
                    lstMailAddresses,
                    null,
                    null,
                    emailTemplateModel.Subject,
                    emailTemplateModel.Body,
                    monthlyEffectsRequest.MasterRequestCode.GetValueOrDefault(),
                    null
                    );
                    // The success text replaces any message CancelRequest put into errorMessage.
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    var objRequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    RequestTypeModel objRequestTypeModel = objRequestTypeRepository.GetById(RequestTypeInt);
                    if (objRequestTypeModel.IsMobile)
                    {
                        #region Firebase Notification
                        MasterRequestsSignatureRepository objMasterRequestsSignatureRepository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                        int SignatureIdOfFirstApproval = objMasterRequestsSignatureRepository.GetSignatureIdForNotificationFirstSign(monthlyEffectsRequest.MasterRequestCode.GetValueOrDefault());

                        FirebaseNotificationCommenModel firebaseNotificationCommenModel = new FirebaseNotificationCommenModel()
                        {
                            UserIdz = userIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = monthlyEffectsRequest.TrackCode,
                            MailingList = lstMailAddresses,
                            NotificationTemplateCode = (int)MobileNotificationTemplateCodes.CancelRequest,
                            SignatureLink = GetSignatureLink(RequestTypeInt, monthlyEffectsRequest.MasterRequestCode.GetValueOrDefault()),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel
                            {
                                RequestId = monthlyEffectsRequest.MasterRequestCode.GetValueOrDefault(),
                                SignatureId = SignatureIdOfFirstApproval,
                                RequestType = RequestTypeInt,
                                StepNumber = 1
                            }
                        };
                        SendFirebaseNotification(monthlyEffectsRequest, firebaseNotificationCommenModel);
                        #endregion
                    }
                    if (AppSettings.AuditingDataEnabled)
                        LogDataCancel(id, monthlyEffectsRequest.MasterRequestCode.GetValueOrDefault());
                }

            }
            catch (Exception ex)
            {
                // Any exception in cancelling, mailing or notifying reports the whole action as
                // failed with the general error and skips the hub refresh.
                success = false;
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Cancel MonthlyEffects Request Error");
            }

            if (success)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { Success = success, Errors = errorMessage }, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Log data cancel request
        /// </summary>
        /// <param name="masterRequestCode">new master request</param>
        /// <param name="monthlyEffectsRequestIdCancelled">original request</param>
        private void LogDataCancel(int masterRequestCode, int monthlyEffectsRequestIdCancelled)
        {
            HttpRequestBase _request = HttpContext.Request;
            int currUserId = CurrentUser.UserCode;
            var _connectionString = ConnectionString;
            var _loggingConnectionString = LoggingConnectionString;

            Thread logThread = new Thread(delegate (object t)
            {
                var monthlyEffectsRequestRepo = new MonthlyEffectsRequestRepository(_connectionString, CurrentLanguage);
                // The cancelled request is re-read inside the thread with the captured connection
                // string, so the log shows its state after the cancel.
                var monthlyEffectRequestCancelled = monthlyEffectsRequestRepo.GetByIdForLogData(monthlyEffectsRequestIdCancelled);

                string EnRemarks = string.Format("Cancelling MonthlyEffects request for Employee {0}", monthlyEffectRequestCancelled.EmployeeCode);
                string ArRemarks = string.Format("إلغاء طلب موثرات شهرية {0}", monthlyEffectRequestCancelled.EmployeeCode);
                var logList = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        // master request
                        OldEntity = new MasterRequestsModel { MasterRequestCode = masterRequestCode, Canceled = false },
                        Remarks = EnRemarks,
                        RemarksAr = ArRemarks,
                        AuditType = AuditTypes.Update,
                        NewEntity = new MasterRequestsModel { MasterRequestCode = masterRequestCode, Canceled = true }
                    },
                    new LoggingModel
                    {
                        // model request cancelled
                        Remarks = EnRemarks,
                        RemarksAr = ArRemarks,
                        AuditType = AuditTypes.Add,
                        NewEntity = monthlyEffectRequestCancelled
                    },
                };
                LogAsync(_request, currUserId, SystemMenus.RequestManager_Request_MonthlyEffectsRequest, logList, _connectionString, _loggingConnectionString);
            })
            { IsBackground = true };
            logThread.Start();
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// Get MonthlyEffects Request Signatures
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult MonthlyEffectsRequestSignatures(int id)
        {
            // Returns the signature list of the request for the signatures partial.
            MasterRequestsSignatureRepository masterRequestsSignatureModelRepo = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
            List<MasterRequestsSignatureModel> masterRequestsSignatureModel = masterRequestsSignatureModelRepo.GetMasterRequestsSignatures(id);
            return PartialView(masterRequestsSignatureModel);
        }

        /// <summary>
        /// Get MonthlyEffects Request Details
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Details(int id)
        {
            // Loads the full request details for the read-only details partial.
            MonthlyEffectsRequestRepository monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            MasterRequestsModel monthlyEffectsRequestModel = monthlyEffectsRequestRepository.GetDetails(id);
            return PartialView(monthlyEffectsRequestModel);
        }

        /// <summary>
        ///  Get employee position, hiring date, nationality and cost center
        /// </summary>
        /// <param name="employeeCode">Employee code</param>
        /// <returns></returns>
        public JsonResult GetEmployeeInfo(int employeeCode)
        {
            // Supplies the form with the selected employee's position, hiring dates, nationality
            // and cost center as JSON.
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employeeModel = employeeRepository.GetById(employeeCode);
            return Json(new
            {
                position = employeeModel.PositionName,
                hiringDateM = employeeModel.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                hiringDateH = employeeModel.HiringDateHijri,
                nationalityName = employeeModel.NationalityName,
                costCenter = employeeModel.CostCenter
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Shows the batch-employee form with a fresh unsaved request model; it always needs the
        /// add privilege and takes no employee from the current user.
        /// </summary>
        public ActionResult AddMonthlyEffectsEmployees(int? id)
        {
            WorkFlowPrivileges WorkFlowPrivileges = WorkFlowPrivileges.AddMonthlyEffectsRequest;


            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges))
            {
                return View(UnAuthorized);
            }

            MasterRequestsModel objMasterRequestsModel;
            var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            DateTime CurrentDateTime = GetClientDateTime(DateTime.UtcNow);

            objMasterRequestsModel = new MasterRequestsModel()
            {
                MainType = (byte)MasterRequestActionType.Sent,
                DepartmentApproval = (byte)ApprovalStatus.Pending,
                CreatedBy = CurrentUser.UserCode,
                CreationDate = CurrentDateTime,
                CreationDateHijri = DateUtilities.ConvertDateToHijri(CurrentDateTime),
                WF_MonthlyEffectsRequest = new MonthlyEffectsRequestModel(),
                RequestDate = CurrentDateTime,
                RequestDateHijri = DateUtilities.ConvertDateToHijri(CurrentDateTime)
            };

            return PartialView(objMasterRequestsModel);
        }

        /// <summary>
        /// Save Attachment of Request type
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool SaveAttachment(MasterRequestsFileModel model, bool copyFile)
        {
            // A named file is placed under a path built from the module, the request type padded
            // to three digits and the request code padded to seven, for example type 5 and request
            // 42 give 005 and 0000042.
            if (!string.IsNullOrEmpty(model.FileName))
            {
                string path;

                string tempPath = GetWorkFlowPathAttachment(model.FileName, model.MasterRequestCode.GetValueOrDefault(), (RequestType)RequestTypeInt, out path);

                return SaveRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.MasterRequestCode.GetValueOrDefault().ToString("0000000"), model.FileName, path, tempPath, copyFile);
            }
            else
            {
                // An attachment entry without a file name counts as saved, so empty rows never
                // fail the post.
                return string.IsNullOrEmpty(model.FileName);
            }
        }

        /// <summary>
        /// Get employees by employee code to get there monthly effects
        /// </summary>
        /// <param name="employeeCodes">list of employee code</param>
        /// <returns></returns>
        public ActionResult GetEmployeesMonthlyEffects([DataSourceRequest] DataSourceRequest request, List<int> employeeCodes)
        {
            // Returns the employees for the given codes as a Kendo grid result, so the batch grid
            // can be filtered and paged on the server.
            MonthlyEffectsRequestRepository monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            var result = monthlyEffectsRequestRepository.GetEmployeesByCodes(employeeCodes);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Copies the connection string, language and current employee onto the notification model,
        /// then builds the template and sends on a background thread that uses only those copies
        /// and the passed models.
        /// </summary>
        private void SendFirebaseNotification(MasterRequestsModel masterRequests, FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            Thread thread = new Thread(delegate (object t)
            {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(masterRequests, firebaseNotification);
                SendFirebaseNotification(firebaseNotification);
            });
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// Builds the push message text: loads the template for the notification code and request
        /// type, then fills both the English and Arabic bodies with the same request fields used
        /// for mail.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(MasterRequestsModel masterRequests, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository objEmployeeRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel objEmployeeModel = objEmployeeRepository.GetEmpInfoForEmailTemplate(masterRequests.EmployeeCode.GetValueOrDefault());
            MobileNotificationTemplateRepository notificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel objCurrentEmployee = objEmployeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            MobileNotificationTemplateModel emailTemplateModel = notificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            MonthlyEffectsRequestFields requestFields = GetTemplateFields(firebaseNotification.SignatureLink,
                firebaseNotification.MailingList,
                objEmployeeModel,
                objCurrentEmployee);

            emailTemplateModel.Body = emailTemplateModel.Body.RazorParse(requestFields);
            emailTemplateModel.Arabic_Body = emailTemplateModel.Arabic_Body.RazorParse(requestFields);
            return emailTemplateModel;
        }

        /// <summary>
        /// Returns the from and to dates of a payroll year and period, using the configured start
        /// day of the period as the boundary.
        /// </summary>
        public JsonResult GetFromAndToDate(int year, int period)
        {
            int PeriodDay = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

            DateTime fromDate = CommonFunctions.GetFromToDateByYearAndPeriod(year, period, PeriodDay, out DateTime toDate);
            return Json(new { fromDate, toDate }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the currency for the chosen monthly effect type, wrapped in an object with a
        /// single result property.
        /// </summary>
        public JsonResult GetMonthlyEffectsRequestCurrency(int? monthlyEffectTypeCode)
        {
            MonthlyEffectsRequestRepository monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            var result = monthlyEffectsRequestRepository.GetMonthlyEffectsRequestCurrency(monthlyEffectTypeCode);
            return Json(new { result }, JsonRequestBehavior.AllowGet);
        }
        #endregion


    }
}
