/*
 * MVC controller for requisition form requests, a workflow request type stored as a store
 * transaction request. Index and the Read action list the user's requests. Save (GET) and Details
 * load one request into a form. The item lines being edited live in a TempData dictionary keyed by
 * item code: Save/Details fill it, the Add/Remove/Details_Read JSON actions edit and show it, and
 * Save (POST) validates it and persists it as the request's details. Save, Delete and Cancel check
 * privileges and ownership, send notification emails, write audit entries on background threads
 * when auditing is enabled, and notify the workflow hub on success.
 */
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class RequisitionFormRequestController : WorkFlowBaseController
    {
        #region Private Properties

        /// <summary>
        /// Fixed request type for every repository, track, email and hub call in this controller;
        /// RequestTypeInt is its integer form for the repository and search parameters.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.RequisitionFormRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        /// <summary>
        /// Pending item lines for the form currently open, keyed by item code so each item appears
        /// at most once. It is read with Peek, so it stays in TempData across the AJAX calls that
        /// add, remove and read lines. It is cleared by assigning null.
        /// </summary>
        private Dictionary<int, StoreTransactionRequestsDetailsModel> RequisitionFormRequestsDetailsList
        {
            // When nothing is stored, a new empty dictionary is returned but not saved, so changes
            // to it persist only after it is assigned back through the setter.
            get { return (Dictionary<int, StoreTransactionRequestsDetailsModel>)TempData.Peek("RequisitionFormRequestsDetailsList") ?? new Dictionary<int, StoreTransactionRequestsDetailsModel>(); }
            set { TempData["RequisitionFormRequestsDetailsList"] = value; }
        }
        #endregion

        #region Action
        [Audit]
        public ActionResult Index()
        {
            // Users without the show privilege get the UnAuthorized view instead of the list page.
            return !CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.ShowRequisitionFormRequest) ? View(UnAuthorized) : View();
        }

        public ActionResult RequisitionFormRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is always limited to requests of the current user and of this request
            // type, whatever the client sent. A missing main type becomes 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // Loading the list discards any item lines left from a form opened earlier.
            RequisitionFormRequestsDetailsList = null;

            var requestRepository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var data = requestRepository.GetAll(searchModel);

            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Replaces the TempData lines with the given detail lines, after filling their display
        /// names in the current language. Used when an existing request is opened for editing or
        /// viewing.
        /// </summary>
        private void FillRequisitionFormRequestsDetailsList(List<StoreTransactionRequestsDetailsModel> list)
        {
            RequisitionFormRequestsDetailsList = null;
            BLL.WorkFlow.CommonRepository cmRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            list.ForEach(p =>
            {
                // Drops each line's reference to its parent request, so the stored lines carry
                // only their own fields.
                p.WF_StoreTransactionRequests = null;

                var item = cmRepository.GetItem(p.ItemCode);
                // The unit shown is the item's default unit, or unit code 0 when the item has
                // none, not a unit stored on the line.
                var unit = cmRepository.GetAllUnits(item.DefaultItemUnitCode ?? 0);

                p.ItemName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name;

                p.UnitName = CurrentLanguage == Languages.Arabic ? unit.Arabic_Name : unit.Name;
            });

            // Two lines with the same ItemCode make ToDictionary throw an ArgumentException, and
            // the list then stays cleared.
            RequisitionFormRequestsDetailsList = list.ToDictionary(p => p.ItemCode, p => p);
        }

        public ActionResult Save(int? id)
        {
            // Opening the form always starts from an empty line list. For an existing request it
            // is then refilled from the database.
            RequisitionFormRequestsDetailsList = null;
            // Example: with no id the Add privilege is checked, and with id 5 the Edit privilege
            // is checked.
            WorkFlowPrivileges w = id.HasValue ? WorkFlowPrivileges.EditRequisitionFormRequest : WorkFlowPrivileges.AddRequisitionFormRequest;
            if (!CommonHelper.CheckAuthorization((int)w))
                return View(UnAuthorized);

            MasterRequestsModel model;
            var repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            // All create and modify stamps use the client's local time, with its Hijri equivalent
            // computed from the same value.
            DateTime dt = GetClientDateTime(DateTime.UtcNow);

            if (id.HasValue)
            {
                model = repository.GetById(id.GetValueOrDefault());
                FillRequisitionFormRequestsDetailsList(model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails);

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = dt;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(dt);

                // GetDetails is a separate lookup used only for the lock rules below.
                MasterRequestsModel requestModel = repository.GetDetails(id.GetValueOrDefault());

                // A request is read-only once it has any approval, has a main type above 0, or was
                // created by someone else. The same rule is enforced again by Save (POST).
                if (requestModel.HaveAnyApproval || requestModel.MainType > 0 || requestModel.CreatedBy != CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                // A new request starts as a plain request, not yet approved by the department,
                // created and dated now by the current user.
                model = new MasterRequestsModel
                {
                    MainType = (byte)RequestMainTypes.Request,
                    DepartmentApproval = (byte)RequestDepartmentApproval.NotApproved,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = dt,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(dt),
                    RequestDate = dt,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(dt)
                };

                // Users not linked to an employee get the form without a workflow track.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);

                var repositoryTrack = new BLL.WorkFlow.EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                // The track is resolved from the employee and this request type. A missing TrackId
                // becomes 0.
                EmployeeTrackModel empTrackModel = repositoryTrack.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                model.TrackName = empTrackModel.TrackName;
                model.TrackCode = empTrackModel.TrackId ?? 0;
            }

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult Save(MasterRequestsModel model)
        {
            // Saving, whether new or edited, needs the send privilege rather than the add/edit
            // privileges checked when the form was opened.
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.SendRequisitionFormRequest))
                return View(UnAuthorized);

            if (model.MasterRequestCode != null)
            {
                BLL.WorkFlow.StoreTransactionRequestsRepository repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                MasterRequestsModel requestModel = repository.GetDetails(model.MasterRequestCode.GetValueOrDefault());

                // Rechecks the lock rule from the GET Save on the server, so a locked request
                // cannot be changed even if the form was submitted anyway.
                if (requestModel.HaveAnyApproval || requestModel.MainType > 0 || requestModel.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            // Whether the user may supply the workflow at any time is decided here from the
            // privilege and not taken from the posted value.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)MainAdminPrivileges.ProvideWorkflowAtAnyTime);

            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
            // Validates the TempData lines, not posted details. Any line with quantity 0 or less
            // rejects the whole save.
            if (RequisitionFormRequestsDetailsList.Select(p => p.Value).Any(p => p.Quantity <= 0))
                return Json(new { success = false, message = RequisitionFormRequestRes.MsgNotAllowedToAddItemsWithMinusQuantity });

            BLL.WorkFlow.CommonRepository cmRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            // The repository compares the requested quantities with the selected store's balances
            // and returns a non-empty string naming the items that don't match. That string is
            // inserted into the localized message.
            string itemsNotMatchQty = cmRepository.GetItemsNotMatchQuantity(model.WF_StoreTransactionRequests.StoreCode, RequisitionFormRequestsDetailsList.Select(p => p.Value));
            if (!string.IsNullOrEmpty(itemsNotMatchQty))
            {
                string s = string.Format(RequisitionFormRequestRes.MsgRequestedQuantitiesNotMatchBalances, itemsNotMatchQty);
                return Json(new { success = false, message = s });
            }

            // The request's details are always replaced by the TempData lines, so lines posted
            // with the form are not used.
            model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails = RequisitionFormRequestsDetailsList.Select(p => p.Value).ToList();
            string errorMessage = string.Empty;
            var userEmails = new List<EmployeeModel>();
            var userIdz = new List<int>();

            bool updateMode = model.MasterRequestCode != null;
            MasterRequestsModel logOldEntity = null;
            // The stored state before the edit is read before saving, so the audit entry can hold
            // both old and new values.
            if (updateMode && AppSettings.AuditingDataEnabled)
            {
                var brepository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                logOldEntity = brepository.GetByIdForLogData(model.MasterRequestCode.GetValueOrDefault());
            }

            // On edit, each line is tied to the existing request code before saving.
            if (updateMode)
                model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails.ForEach(p => p.MasterRequestCode = model.MasterRequestCode.Value);

            // The repository fills userEmails and userIdz through the ref parameters. userEmails
            // then supplies the email recipients below.
            var saveResult = SaveRequisitionFormRequest(model, ref errorMessage, ref userEmails, ref userIdz);
            if (!saveResult)
                return Json(new { success = false, message = errorMessage });

            //email
            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypeModel = requestTypeRepository.GetById(model.RequestTypeCode);

            // Email is sent only when the request type is configured for notifications. The
            // success message is set either way.
            if (requestTypeModel.SendEmailNotification)
            {
                var genModel = GetEmailTemplateForRequest(model, EmailTemplateCodes.SendRequisitionFormRequest, userEmails);

                SendMailWithEmbeddedImagesAsync((RequestType)RequestTypeInt, model.TrackCode, userEmails, null, null, genModel.Subject, genModel.Body, model.MasterRequestCode.GetValueOrDefault());
            }
            errorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail;

            if (AppSettings.AuditingDataEnabled)
                LogDataSave(model.MasterRequestCode.GetValueOrDefault(), logOldEntity);

            // The hub is notified only for new requests. Edits don't trigger it.
            if (saveResult && !updateMode)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = true, message = errorMessage });
        }

        /// <summary>
        /// Writes the insert or update audit entry on a background thread, so the response does not
        /// wait for logging.
        /// </summary>
        private void LogDataSave(int maintenanceRequestId, MasterRequestsModel oldEntity)
        {
            // The request, user and connection strings are read into locals on the request thread,
            // and the thread uses those copies.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string logConString = LoggingConnectionString;

            System.Threading.Thread thread = new System.Threading.Thread((object t) =>
            {
                var mrepository = new BLL.WorkFlow.StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
                // The new state is reloaded from the database by request code, so the log holds
                // what was actually stored.
                var MaintenanceRequestsModel = mrepository.GetByIdForLogData(maintenanceRequestId);

                LoggingModel logEntity = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = MaintenanceRequestsModel,
                    Remarks = oldEntity == null ? $"Inserting new RequisitionForm request" : $"Updating RequisitionForm request",
                    RemarksAr = oldEntity == null ? $"إضافة طلب صرف جديد" : $"تعديل طلب صرف",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.ShowRequisitionFormRequest, new List<LoggingModel> { logEntity }, connectionString, logConString);
            })
            { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Persists the request with Edit when it has a MasterRequestCode and with Add otherwise.
        /// Returns true only when the repository reports an OperationResult above 0. Failures and
        /// exceptions leave a localized message in errorMessage. Exceptions are also written to the
        /// error log.
        /// </summary>
        private bool SaveRequisitionFormRequest(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                // The request type is forced here, so a posted value cannot change it.
                model.RequestTypeCode = RequestTypeInt;

                // A new request passes 0 as the child record's master code.
                model.WF_StoreTransactionRequests.MasterRequestCode = model.MasterRequestCode ?? 0;

                using (var repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage))
                {

                    if (model.MasterRequestCode != null)
                        repository.Edit(model, ref errorMessage, ref lstMailAddresses, ref userIdz);
                    else
                        repository.Add(model, ref errorMessage, ref lstMailAddresses, ref userIdz);

                    if (repository.OperationResult > 0)
                        return true;

                    errorMessage = ValidationMessageRes.SaveFailed;
                    return false;
                }
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save RequisitionForm Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Builds the email for a request from the template selected by code and by the current
        /// user's employee level. The body is rendered from the request fields, and the subject
        /// optionally has an employee name appended.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(MasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            BLL.Personal.EmployeeRepository empRepo = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            BLL.Common.EmailTemplateRepository emailRepository = new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);

            // Users without an employee code are looked up with code 0. When no employee is found,
            // the template level falls back to 0 and the signatory to the logged-in user's names.
            EmployeeModel societyEmpModel = empRepo.GetEmpInfoForEmailTemplate(CurrentUser.EmployeeCode ?? 0);
            EmailTemplateModel genModel = emailRepository.GetEmailTemplate((int)emailTemplateCodes, societyEmpModel?.LevelCode ?? 0);

            string reciver_UserNameAR;
            string reciver_UserNameEN;

            // The receiver name depends on the recipient count: more than one gives a group label
            // in each language, exactly one gives that employee's names, and none gives empty
            // strings.
            if (lstMailAddresses.Count > 1)
            {
                reciver_UserNameAR = "جميعاً";
                reciver_UserNameEN = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                reciver_UserNameAR = lstMailAddresses[0].Arabic_Name;
                reciver_UserNameEN = lstMailAddresses[0].English_Name;
            }
            else
            {
                reciver_UserNameAR = string.Empty;
                reciver_UserNameEN = string.Empty;
            }

            RequisitionFormRequestFields requisitionFormRequestTempale = new RequisitionFormRequestFields
            {
                RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = model.Notes,
                SignatoryName = societyEmpModel != null ? societyEmpModel.English_Name : CurrentUser.Name,
                SignatoryNameAr = societyEmpModel != null ? societyEmpModel.Arabic_Name : CurrentUser.Arabic_Name,
                ReceiverUserNameAr = reciver_UserNameAR,
                ReceiverUserNameEn = reciver_UserNameEN
            };

            // RazorParse fills the template body with the field values above.
            genModel.Body = genModel.Body.RazorParse(requisitionFormRequestTempale);

            // add signer name to end of subject
            if (genModel.SubjectAppendCode != null)
            {
                string appendSubject = string.Empty;

                // Only the two employee-name codes append text. Any other code, or a missing
                // employee, appends nothing but still adds the space.
                switch ((SubjectAppendItems)genModel.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendSubject = societyEmpModel?.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendSubject = societyEmpModel?.English_Name;
                        break;
                }

                // Example: subject "Request" with the English-name code and employee "Name"
                // becomes "Request Name".
                genModel.Subject = genModel.Subject + " " + appendSubject;
            }

            return genModel;
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deleting needs the delete privilege, and is refused once the request has any
            // approval or belongs to another user.
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.DeleteRequisitionFormRequest))
                return View(UnAuthorized);

            bool result;
            string message;

            try
            {
                var repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                var logEntity = repository.GetByIdForLogData(id);

                if (logEntity.HaveAnyApproval || logEntity.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });
                }

                MasterRequestsModel oldEntity = null;
                // The full old record is loaded only when auditing is on, since only LogDataDelete
                // uses it.
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = repository.GetById(id);

                repository.Delete(id);
                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // The delete is audited only when the repository reports success.
                if (result && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldEntity);
            }
            catch (Exception ex)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete RequisitionForm Request Error");
            }

            if (result)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = result, message });
        }

        /// <summary>
        /// Logs the deletion on a background thread. When the deleted request carried a
        /// CancelRequestNumber, it also logs that referenced request's Canceled flag changing from
        /// true to false.
        /// </summary>
        private void LogDataDelete(MasterRequestsModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string logConString = LoggingConnectionString;

            System.Threading.Thread thread = new System.Threading.Thread((object t) =>
            {
                List<LoggingModel> logModel = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = $"Removing RequisitionForm request",
                        RemarksAr = $"حذف طلب صرف",
                        AuditType = AuditTypes.Delete
                    }
                };
                // Only deleted requests that reference a canceled request produce this second
                // entry.
                if (oldEntity.CancelRequestNumber != null)
                    logModel.Add(new LoggingModel
                    {
                        OldEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = oldEntity.CancelRequestNumber,
                            Canceled = true
                        },
                        Remarks = $"Removing RequisitionForm request",
                        RemarksAr = $"حذف طلب صرف",
                        AuditType = AuditTypes.Update,
                        NewEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = oldEntity.CancelRequestNumber,
                            Canceled = false
                        }
                    });

                LogAsync(request, userCode, SystemMenus.ShowRequisitionFormRequest, logModel, connectionString, logConString);
            })
            { IsBackground = true };
            thread.Start();
        }

        [HttpPost]
        public ActionResult Cancel(int id)
        {
            //أمر صرف
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.CancelRequisitionFormRequest))
                return View(UnAuthorized);

            bool result;
            string message = string.Empty;

            DateTime dt = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                // The request is loaded before cancelling, so its track, code, notes and date are
                // available for the email afterwards.
                MasterRequestsModel model = repository.GetWithOutSigById(id);

                var userEmails = new List<EmployeeModel>();
                var userIdz = new List<int>();
                // CancelRequest returns success, puts its own message in message and fills the
                // recipient lists. When it fails, its message is returned as is.
                result = repository.CancelRequest(id, CurrentUser.UserCode, dt, DateUtilities.ConvertDateToHijri(dt), ref message, ref userEmails, ref userIdz);

                if (result)
                {
                    // email
                    var genModel = GetEmailTemplateForRequest(model, EmailTemplateCodes.CancelRequisitionFormRequest, userEmails);

                    SendMailWithEmbeddedImagesAsync((RequestType)RequestTypeInt, model.TrackCode, userEmails, null, null, genModel.Subject, genModel.Body, model.MasterRequestCode.GetValueOrDefault());

                    // On success, the repository's message is replaced by the localized
                    // cancel-and-email text.
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;

                    if (AppSettings.AuditingDataEnabled)
                        LogDataCancel(id, model.MasterRequestCode.GetValueOrDefault());
                }
            }
            catch (Exception ex)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Requisition Form Request Error");
            }

            if (result)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = result, message });
        }

        /// <summary>
        /// Logs a cancel as two entries on a background thread. The first is an update of the
        /// request with the first id, with Canceled going from false to true. The second is an
        /// insert holding the record reloaded by the second code.
        /// </summary>
        private void LogDataCancel(int maintenanceRequestId, int maintenanceRequestIdCancelled)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string logConString = LoggingConnectionString;

            System.Threading.Thread thread = new System.Threading.Thread((object t) =>
            {
                var mrepository = new BLL.WorkFlow.StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
                var MaintenanceRequestsModel = mrepository.GetByIdForLogData(maintenanceRequestIdCancelled);

                var remarks = $"Cancelling RequisitionForm request";
                var remarksAr = $"إلغاء طلب صرف";
                var lstLogRecords = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = maintenanceRequestId,
                            Canceled = false
                        },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = maintenanceRequestId,
                            Canceled = true
                        }
                    },
                    new LoggingModel
                    {
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insert,
                        NewEntity = MaintenanceRequestsModel
                    }
                };
                LogAsync(request, userCode, SystemMenus.ShowRequisitionFormRequest, lstLogRecords, connectionString, logConString);
            })
            { IsBackground = true };
            thread.Start();
        }



        /// <summary>
        /// Lists the approval signatures of a request, for display as a partial view.
        /// </summary>
        public ActionResult RequisitionFormRequestSignatures(int id)
        {
            var repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            // The explicit cast reaches GetMasterRequestsSignatures through the
            // MasterRequestsSignatureRepository type.
            var list = ((BLL.WorkFlow.MasterRequestsSignatureRepository)repository).GetMasterRequestsSignatures(id);
            return PartialView(list);
        }

        /// <summary>
        /// Shows a request read-only, loading its lines into TempData so the details grid can read
        /// them.
        /// </summary>
        public ActionResult Details(int id)
        {
            var repository = new BLL.WorkFlow.StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            MasterRequestsModel model = repository.GetById(id);

            // Requests with a main type above 0 show the store data and lines of their parent
            // request. The parent link is cleared after the lines are copied.
            if (model != null && model.MainType > 0)
            {
                model.WF_StoreTransactionRequests = model.ParentRequestNavigation.WF_StoreTransactionRequests;
                model.ParentRequestNavigation = null;
            }

            FillRequisitionFormRequestsDetailsList(model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails);

            BLL.Common.SecurityUserRepository securityUserRepository = new BLL.Common.SecurityUserRepository(ConnectionString, CurrentLanguage);

            // Supplies the view with the users found for the current user's location and user
            // code.
            ViewBag.SecurityUsers = securityUserRepository.FindUsersByGroup(CurrentUser.LocationCode, CurrentUser.UserCode);

            return PartialView(model);
        }

        #endregion

        #region JSON
        public JsonResult GetCustomers()
        {
            var repository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);

            var customers = repository.GetCustomers();

            return Json(customers, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetStores()
        {
            var repository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            var stores = repository.GetStores();

            return Json(stores, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// A null item code is passed through to the repository unchanged.
        /// </summary>
        public JsonResult GetUnits(int? itemCode = null)
        {
            var repository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            var units = repository.GetUnits(itemCode);

            return Json(units, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Only items of the given store are returned, matching the store chosen on the form.
        /// </summary>
        public JsonResult GetItems(int storeCode)
        {
            var repository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);

            var items = repository.GetItemsByStoreCode(storeCode);

            return Json(items, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Adds an item line to the pending TempData list. Returns true in both branches.
        /// </summary>
        public JsonResult AddRequisitionFormRequestDetails(int itemCode, double qty, double cost, int unitCode)
        {
            BLL.WorkFlow.CommonRepository cmRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);

            // Example: an existing item with quantity 5, added again with quantity 3 and cost 10,
            // becomes quantity 8 with cost 10. The new cost replaces the old one and the
            // quantities are summed.
            if (RequisitionFormRequestsDetailsList.ContainsKey(itemCode))
            {
                RequisitionFormRequestsDetailsList[itemCode].AverageCost = cost;
                RequisitionFormRequestsDetailsList[itemCode].Quantity += qty;
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var item = cmRepository.GetItem(itemCode);
                var unit = cmRepository.GetAllUnits(unitCode);

                // Works on a local reference and assigns it back below, because the getter may
                // return a new dictionary that is not yet in TempData.
                var detailsList = RequisitionFormRequestsDetailsList;
                detailsList.Add(itemCode,
                    new StoreTransactionRequestsDetailsModel
                    {
                        ItemCode = item.ItemCardCode.GetValueOrDefault(),

                        ItemName = (bool)ViewBag.IsRTL ? item.Arabic_Name : item.Name,

                        UnitName = (bool)ViewBag.IsRTL ? unit.Arabic_Name : unit.Name,

                        Quantity = qty,
                        AverageCost = cost,

                        ItemNumber = item.ItemCardSerial
                    });
                RequisitionFormRequestsDetailsList = detailsList;

                return Json(true, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Removes the item's line when present. An unknown item code still returns true.
        /// </summary>
        public JsonResult RemoveRequisitionFormRequestDetails(int itemCode)
        {
            if (RequisitionFormRequestsDetailsList.ContainsKey(itemCode))
                RequisitionFormRequestsDetailsList.Remove(itemCode);

            return Json(true, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Supplies the pending lines to the details grid. Kendo applies the grid's paging, sorting
        /// and filtering in memory.
        /// </summary>
        public ActionResult RequisitionFormRequestDetails_Read([DataSourceRequest] DataSourceRequest request)
        {
            return Json(RequisitionFormRequestsDetailsList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
