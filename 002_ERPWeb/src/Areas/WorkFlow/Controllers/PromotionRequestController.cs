/*
 * Handles the promotion-request workflow screens: listing, the add/edit form and its grids,
 * saving, deleting, cancelling, HR confirmation, details and report views, plus bulk creation from
 * appraisal results. A save writes the request row through SavePromotionRequest, then builds
 * approval signature rows from the employee's track in SaveRequestSignatures, inside one
 * TransactionScope so either both land or neither does. Only after the transaction commits does it
 * send email, mobile push notifications and audit records, each on a background thread or async
 * helper so the HTTP response does not wait for them. SaveRequestSignatures fills the recipient
 * and user-id lists by ref, and the notification steps that follow reuse them.
 */
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Kendo.Mvc.UI;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Models.AdminComm;
using Models.Logging;
using System.Collections.Generic;
using ERPWeb.Helper;
using SSTArchitectureBase.ExtensionMethods;
using System.Transactions;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Privilege checks, client time, signature links, mail sending and file storage come from
    /// WorkFlowBaseController members. This class only decides the promotion-specific rules and the
    /// order in which they are applied.
    /// </summary>
    public class PromotionRequestController : WorkFlowBaseController
    {

        /// <summary>
        /// Fixes the request type for every lookup here, so track, template and attachment-folder
        /// queries all resolve to promotion requests.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PromotionRequest;
        /// <summary>
        /// The integer form is what the repositories take and what SaveAttachment and
        /// DeleteAttachments format into a three-digit folder segment.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;

        [Audit]
        public ActionResult Index()
        {
            // Without the index privilege, the page is replaced by the shared UnAuthorized view
            // rather than returning an HTTP error code.
            if (!CheckAuthorization((int)WorkFlowPrivileges.PromotionRequest_Index))
            {
                return View(UnAuthorized);
            }
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            // Print settings for this request type reach the view through ViewBag, because the
            // view model here is empty.
            ViewBag.RequestTypeRepoPrint = requestTypeRepository.GetRequestTypeRepoPrint(RequestTypeInt);
            return View();
        }

        public ActionResult PromotionRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {

            // Whatever user id the client posted is overwritten, so the grid is always filtered by
            // the signed-in user's code.
            searchModel.SrchUserId = CurrentUser.UserCode;

            PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            // Kendo's sort, filter and page state is converted to the repository's paging request,
            // so paging happens in the data layer rather than in memory.
            SSTArchitectureBase.Paging.PagingResult<PromotionRequestModel> pagingResult = promotionRequestRepo.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));
            // Items and total count are repacked into Kendo's DataSourceResult shape so the grid
            // can show the page and the overall total.
            DataSourceResult result = new DataSourceResult
            {
                Data = pagingResult.Items,
                Total = pagingResult.Count
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // Editing an existing request and adding a new one are guarded by different
            // privileges. The presence of an id is what decides which one applies.
            WorkFlowPrivileges previlege = id != null ? WorkFlowPrivileges.PromotionRequest_Edit : WorkFlowPrivileges.PromotionRequest_Add;
            if (!CheckAuthorization((int)previlege))
            {
                return View(UnAuthorized);
            }

            PromotionRequestModel promotionRequestModel;

            PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            // One client-adjusted timestamp is used for every date stamped in this action, so the
            // Gregorian and Hijri values always describe the same moment.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            if (id != null)
            {
                // For edits, the stored request is loaded and then marked as modified by the
                // current user. Nothing is persisted here; the stamps only travel to the form.
                promotionRequestModel = promotionRequestRepo.GetById((int)id);

                promotionRequestModel.ModifiedBy = CurrentUser.UserCode;
                promotionRequestModel.ModificationDate = clientDateTime;
                promotionRequestModel.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                EmployeeRepository emp = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // Position, level, location and hiring display values are refreshed from the
                // employee's current record, not taken from what was stored with the request.
                EmployeeModel currentEmployee = emp.GetDetails(promotionRequestModel.EmployeeCode);

                promotionRequestModel.PositionName = currentEmployee.PositionName;
                promotionRequestModel.LevelName = currentEmployee.LevelName;
                promotionRequestModel.LocationName = currentEmployee.LocationName;
                // Here OldSectionCode receives the section name, for display only. On post,
                // SavePromotionRequest overwrites it with the employee's actual section code.
                promotionRequestModel.OldSectionCode = currentEmployee.SectionName;
                promotionRequestModel.HiringDate = currentEmployee.HiringDate;
                promotionRequestModel.HiringDateHijri = currentEmployee.HiringDateHijri;

                PromotionRequestModel Promotionrequest = promotionRequestRepo.GetDetails((int)id);
                // The form is locked when any approver has acted, when the request is not of the
                // New main type (for example a cancellation), or when someone other than the
                // creator opens it. The POST Save repeats this rule on the server.
                if (Promotionrequest.HaveAnyApproval || Promotionrequest.MainType != MainTransactionTypes.New || (Promotionrequest.CreatedBy != CurrentUser.UserCode))
                {
                    promotionRequestModel.CantEdit = true;
                }
            }
            else
            {
                // A new request starts with zero main type and zero department and HR approvals.
                // The effect date defaults to the current client date.
                promotionRequestModel = new PromotionRequestModel();
                promotionRequestModel.MainType = 0;
                promotionRequestModel.DepartmentApproval = 0;
                promotionRequestModel.HRApproval = 0;
                promotionRequestModel.CreatedBy = CurrentUser.UserCode;
                promotionRequestModel.CreationDate = clientDateTime;
                promotionRequestModel.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                promotionRequestModel.EffectDate = clientDateTime;
                promotionRequestModel.EffectDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // A user with no linked employee gets employee code 0, and the track and employee
                // lookups below are skipped entirely.
                promotionRequestModel.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

                if ((CurrentUser.EmployeeCode != null))
                {
                    EmployeeTrackRepository empTrackRepo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    // The employee's promotion track decides who must sign the request later in
                    // SaveRequestSignatures. TrackCode falls back to 0 when the track has no id.
                    EmployeeTrackModel empTrackModel = empTrackRepo.GetEmployeeTrack(promotionRequestModel.EmployeeCode, RequestTypeInt, false);
                    promotionRequestModel.TrackName = empTrackModel.TrackName;
                    promotionRequestModel.TrackCode = empTrackModel.TrackId.GetValueOrDefault();
                    promotionRequestModel.IsOverloadBudgetTrack = empTrackModel.IsOverloadBudget;

                    EmployeeRepository emp = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    EmployeeModel currentEmployee = emp.GetDetails(promotionRequestModel.EmployeeCode);

                    promotionRequestModel.PositionName = currentEmployee.PositionName;
                    promotionRequestModel.CurrentPositionCode = currentEmployee.PositionCode;
                    promotionRequestModel.LevelName = currentEmployee.LevelName;
                    promotionRequestModel.LocationName = currentEmployee.LocationName;
                    promotionRequestModel.OldSectionCode = currentEmployee.SectionName;
                    promotionRequestModel.HiringDate = currentEmployee.HiringDate;
                    promotionRequestModel.HiringDateHijri = currentEmployee.HiringDateHijri;

                    // The target section, location, position and level start equal to the
                    // employee's current ones, so the form opens describing no change.
                    promotionRequestModel.SectionCode = currentEmployee.SectionCode;
                    promotionRequestModel.LocationCode = currentEmployee.LocationCode;
                    promotionRequestModel.PositionCode = currentEmployee.PositionCode;
                    promotionRequestModel.LevelCode = currentEmployee.LevelCode;

                    promotionRequestModel.CostCenter = emp.GetEmployeeCostCenter((int)CurrentUser.EmployeeCode);
                }
            }

            // These lookup lists are loaded for both the add and edit paths. The view reads them
            // from ViewBag to build salary, basis and condition selectors.
            EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<SalaryItemDetailModel> allSalaryDetails = employeeRepo.GetAllSalaryDetails();
            ViewBag.allSalaryDetails = allSalaryDetails;

            LookupRepository lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            List<BasisModel> Basis = lookupRepo.GetSalaryBasis(true);
            ViewBag.Basis = Basis;

            ConditionCategoryRepository conditionCategoryRepository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);
            List<ConditionCategoryModel> ConditionCategory = conditionCategoryRepository.GetAll();
            ViewBag.ConditionCategory = ConditionCategory;

            // AJAX callers get the form as a partial for embedding in a popup, while direct
            // navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(promotionRequestModel);
            }
            else
            {
                return View(promotionRequestModel);
            }
        }

        /// <summary>
        /// Feeds the salary grid on the request form. Zero promotionRequestCode means a new
        /// request, so current salary items are shown; otherwise the items saved with that request
        /// are shown.
        /// </summary>
        public ActionResult EmployeeSalaryDetails_Read([DataSourceRequest]DataSourceRequest request, int? empcode, int promotionRequestCode)
        {
            // With no employee chosen yet, an empty Kendo result is returned so the grid renders
            // with no rows instead of failing.
            if (empcode == null)
            {
                List<SalaryItemModel> emptyItems = new List<SalaryItemModel>();
                return Json(emptyItems.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            //  create promotion
            if (promotionRequestCode == 0)
            {
                // New request: the grid starts from the employee's live salary items.
                EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                TempData["SalaryDetails"] = employeeRepo.GetEmployeeSalaryDetails(empcode);
                List<SalaryItemModel> salaryItems = employeeRepo.GetEmployeeSalaryDetails(empcode);
            }
            //  Edit promotion
            else
            {
                PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
                // Existing request: the salary details stored with the request are shown instead
                // of the employee's current ones.
                TempData["SalaryDetails"] = promotionRequestRepo.GetEmpSalaryDetails(promotionRequestCode);
            }

            // Peek reads the TempData entry without marking it for removal, so the stored salary
            // list stays available to a later request in the same session.
            var items = TempData.Peek("SalaryDetails") as List<SalaryItemModel>;
            return Json(items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult gridPositionCondition_Read([DataSourceRequest]DataSourceRequest request, string positionCode, int? promotionRequestCode)
        {
            // No position selected yields a JSON null rather than an empty Kendo result.
            if (string.IsNullOrEmpty(positionCode))
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }

            PromotionRequestRepository repo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            // promotionRequestCode may be null for a new request; the repository receives it as
            // given together with the position code.
            List<PromotionRequestConditionModel> items = repo.GetPromotionPositionCondition(positionCode, promotionRequestCode);

            return Json(items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult gridPromotionPenalty_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode)
        {
            // Without an employee the penalty grid receives JSON null, mirroring the
            // position-condition grid.
            if (employeeCode == null)
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }
            PromotionRequestRepository repo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            List<PromotionPenaltyCategoryModel> items = repo.GetPromotionPenalty(employeeCode);

            return Json(items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Checks run in order: privilege, edit lock, model state, back-date rule, repository
        /// validation, effect-date validation. Then the transactional save runs, and post-commit
        /// notifications and audit follow. Each failure returns JSON with success false and a
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(PromotionRequestModel model)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.PromotionRequest_Save))
            {
                return View(UnAuthorized);
            }

            // Repeats the edit lock from the GET form on the server side, so a request that
            // already has approvals, is not a New request, or belongs to another creator cannot be
            // changed.
            if (model.PromotionRequestCode != null)
            {
                PromotionRequestRepository Promrepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
                PromotionRequestModel Promotionrequest = Promrepo.GetDetails((int)model.PromotionRequestCode);
                if (Promotionrequest.HaveAnyApproval || Promotionrequest.MainType != MainTransactionTypes.New || (Promotionrequest.CreatedBy != CurrentUser.UserCode))
                {
                    return Json(new { success = false, errorMessage = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            RequestTypeRepository wfRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request-type settings are loaded before saving because SendEmailNotification and
            // IsMobile decide the steps that run after the commit.
            RequestTypeModel requestTypeModel = wfRepository.GetById(RequestTypeInt);
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, errorMessage = GetModelError() });
            }

            // Users holding the RequestBackDate privilege skip the date check entirely. For
            // everyone else, RequestDateIsValid judges the effect date against today for this
            // request type.
            if (!CheckAuthorization((int)WorkFlowPrivileges.RequestBackDate))
            {
                DateTime requestDate = model.EffectDate.Date;
                // This uses the server clock's date, unlike the client-adjusted times used for the
                // creation and modification stamps.
                DateTime currentDate = DateTime.Now.Date;
                bool requestDateVaild = wfRepository.RequestDateIsValid(requestDate, currentDate, RequestTypeInt);
                if (!requestDateVaild)
                {
                    string requestDateNotValidMsg = WFCommonRes.MsgRequestDateNotValid;
                    return Json(new { success = false, errorMessage = requestDateNotValidMsg });
                }
            }

            PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);

            // The repository returns 1 when the request passes. -1 maps to the
            // overlapping-requests message, and any other code maps to the general error.
            int resultValidation = promotionRequestRepo.ValidatePromotionRequest(model);

            if (resultValidation != 1)
            {
                string errMessage;

                switch (resultValidation)
                {
                    case -1:
                        errMessage = PromotionRequestRes.MsgEmployeeHaveOverlappedRequests;
                        break;
                    default:
                        errMessage = ValidationMessageRes.GeneralError;
                        break;
                }
                return Json(new { success = false, errorMessage = errMessage });
            }
            // A separate check compares the effect date with the location and position effect
            // dates. It runs only after the overlap validation has passed.
            bool promotionDateIsValid = promotionRequestRepo.ValidatePromotionDate(model);
            if (!promotionDateIsValid) //Validate promotion  effect date with Location & position effect date
            {
                return Json(new { success = false, errorMessage = PromotionRequestRes.MsgPromotionEffectDateNotVaild });
            }

            bool result;
            string errorMessage = string.Empty;
            List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
            // Both lists are filled by SaveRequestSignatures through ref and then reused for the
            // email recipients and the push-notification targets.
            List<int> userIdz = new List<int>();

            // This must be computed before saving, because SavePromotionRequest assigns
            // PromotionRequestCode on insert, after which the null test could no longer tell add
            // from edit.
            bool isAdd = model.PromotionRequestCode == null;

            PromotionRequestModel oldEntity = null;
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                // The pre-save snapshot is taken before the transaction, so the audit log can
                // compare the old state with the state reloaded after commit.
                oldEntity = promotionRequestRepo.GetByIdForLogData(model.PromotionRequestCode.Value);
            }

            // The request row, the signature rows and the attachment share one ambient
            // transaction. Complete is called only when both database steps succeed; leaving the
            // using block without it rolls everything back.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                result = SavePromotionRequest(model, ref errorMessage);
                if (result)
                {
                    // Signatures are built only after the request row exists, because each
                    // signature row takes the PromotionRequestCode that an add has just assigned.
                    result = SaveRequestSignatures(model, isAdd, ref errorMessage, ref lstMailAddresses, ref userIdz);
                    // A failed attachment returns from inside the using block, so the scope is
                    // disposed without Complete and the request and signatures are rolled back.
                    bool resultFile = SaveAttachment(model);
                    if (!resultFile)
                        return Json(new { success = false, errorMessage = ValidationMessageRes.FileNotSaved });
                }
                if (result)
                {
                    transactionScope.Complete();
                }
            }

            // Email and audit run only after the commit. A failure in them therefore cannot undo a
            // saved request.
            if (result)
            {
                if (requestTypeModel.SendEmailNotification)
                {
                    // The recipient list comes from SaveRequestSignatures: only the first signer
                    // in an ordered track, or every signer in an unordered one.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(model, EmailTemplateCodes.NewPromotionRequest, lstMailAddresses);

                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, model.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, (int)model.PromotionRequestCode);
                }
                errorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail;

                if (AppSettings.AuditingDataEnabled)
                {
                    // The new state is reloaded on the logging thread. oldEntity is null for adds,
                    // which makes LogDataSave record an insert instead of an edit.
                    LogDataSave((int)model.PromotionRequestCode, oldEntity);
                }
            }

            // Push notifications go out only for newly added requests and only when the request
            // type is enabled for mobile.
            if (result && isAdd)
            {
                if (requestTypeModel.IsMobile)
                {
                    PromotionRequestSignatureRepository repo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    // The first signature's id is sent in the push payload together with step 1,
                    // so the app can open the first pending approval directly.
                    long firstSignatureIdNotificatonForRequestCode =
                        repo.GetSignatureIdForNotificationFirstSign((int)model.PromotionRequestCode);
                    // Template code 33 and the user ids gathered by SaveRequestSignatures are
                    // passed through unchanged. GetNotificationFieldForRequest uses the code to
                    // look up the notification template.
                    FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                    {
                        UserIdz = userIdz,
                        RequestType = RequestTypeInt,
                        TrackCode = model.TrackCode,
                        MailingList = lstMailAddresses,
                        NotificationTemplateCode = 33,
                        SignatureLink = GetSignatureLink(RequestTypeInt, (int)model.PromotionRequestCode),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel()
                        {
                            RequestId = model.PromotionRequestCode.GetValueOrDefault(),
                            SignatureId = firstSignatureIdNotificatonForRequestCode,
                            RequestType = RequestTypeInt,
                            StepNumber = 1
                        }
                    };
                    SendFirebaseNotification(model, firebaseNotification);
                    // After the push is queued, the workflow hub is started for this request type.
                    StartWorkFlowHub(RequestTypeEnum);
                }
            }

            return Json(new { success = result, errorMessage = errorMessage });
        }

        /// <summary>
        /// Connection string, language and employee code are copied onto the notification model,
        /// and the worker thread reads them from there. Being a background thread, it is not waited
        /// on and does not keep the process alive.
        /// </summary>
        private void SendFirebaseNotification(PromotionRequestModel promotionRequest,
            FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            System.Threading.Thread sendMailThread = new System.Threading.Thread(delegate (object t)
            {
                // The template is built inside the worker, so its employee and template lookups
                // also run off the request thread.
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(promotionRequest, firebaseNotification);
                SendFirebaseNotification(firebaseNotification);
            });
            sendMailThread.IsBackground = true;
            sendMailThread.Start();
        }

        /// <summary>
        /// Builds the localized push text from the template matching the notification code and
        /// request type. Every repository here uses the connection settings carried on the
        /// notification model.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(PromotionRequestModel promotionRequest,
            FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepo = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = empRepo.GetEmpInfoForEmailTemplate(promotionRequest.EmployeeCode);
            MobileNotificationTemplateRepository mobileNotificationTemplateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel mobileNotificationTemplateModel =
                mobileNotificationTemplateRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            // The signatory is the user who triggered the notification. A missing employee code is
            // looked up as 0.
            EmployeeModel currentEmployee = empRepo.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());

            PromotionRequestFields bodyFields =
                GetTemplateFieldsForRequest(firebaseNotification.SignatureLink,
                    promotionRequest, firebaseNotification.MailingList, currentEmployee, employee);
            // The English and Arabic bodies are both rendered with RazorParse against the same
            // field object.
            mobileNotificationTemplateModel.Body = mobileNotificationTemplateModel.Body.RazorParse(bodyFields);
            mobileNotificationTemplateModel.Arabic_Body = mobileNotificationTemplateModel.Arabic_Body.RazorParse(bodyFields);
            return mobileNotificationTemplateModel;
        }

        /// <summary>
        /// Shared by the email and push paths. The receiver name depends on the recipient count:
        /// more than one gives the generic "All" text and its Arabic counterpart, exactly one gives
        /// that person's names, and none gives empty strings.
        /// </summary>
        private PromotionRequestFields GetTemplateFieldsForRequest(string signatureLink, PromotionRequestModel promotionRequest,
            List<EmployeeModel> lstReceiverUser, EmployeeModel currentEmployee, EmployeeModel employee)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;
            // For example, a track resolving to two approvers produces "All". A single approver
            // produces that approver's English and Arabic names.
            if (lstReceiverUser.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstReceiverUser.Count == 1)
            {
                receiverUserNameAr = lstReceiverUser[0].Arabic_Name;
                receiverUserNameEn = lstReceiverUser[0].English_Name;
            }
            else
            {
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }

            PromotionRequestFields bodyFields = new PromotionRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink,
            };
            return bodyFields;
        }

        /// <summary>
        /// The request, user id and connection strings are copied into locals before the worker
        /// starts, and the worker uses these copies. Each audit run goes through LogAsync against
        /// the logging database.
        /// </summary>
        private void LogDataSave(int promotionRequestCode, PromotionRequestModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userId = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string dbName = LoggingConnectionString;

            System.Threading.Thread sendMailThread = new System.Threading.Thread(delegate (object t)
            {
                PromotionRequestRepository repo = new PromotionRequestRepository(connectionString, CurrentLanguage);
                // The entity is re-read after the save has committed, so the log shows what was
                // actually stored rather than what was posted.
                PromotionRequestModel entity = repo.GetByIdForLogData(promotionRequestCode);
                List<LoggingModel> loggingList = new List<LoggingModel>();

                // A null oldEntity marks an insert: one add entry holding the whole new entity.
                if (oldEntity == null)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        NewEntity = entity,
                        Remarks = $"Inserting Promotion request for Employee {entity.EmployeeCode}",
                        RemarksAr = $"إضافة طلب ترقية للموظف {entity.EmployeeCode}",
                        AuditType = AuditTypes.AddItem
                    });
                }
                else
                {
                    // The detail lists are copied, then cleared on both headers, so the header
                    // edit entry compares only header fields. Details are logged as all old
                    // removed and all new added, not as a diff: for example, 2 old and 3 new
                    // details give 1 edit, 2 delete and 3 add entries.
                    var oldDetails = new List<PromotionRequestDetailModel>(oldEntity.LstPromotionRequestDetail);
                    var newDetails = new List<PromotionRequestDetailModel>(entity.LstPromotionRequestDetail);
                    oldEntity.LstPromotionRequestDetail = null;
                    entity.LstPromotionRequestDetail = null;

                    string remarks = $"Updating Promotion request for Employee {entity.EmployeeCode}";
                    string remarksAr = $"تعديل طلب ترقية للموظف {entity.EmployeeCode}";
                    loggingList.Add(new LoggingModel()
                    {
                        NewEntity = entity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.EditItem
                    });

                    foreach (var d in oldDetails)
                    {
                        loggingList.Add(new LoggingModel()
                        {
                            OldEntity = d,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.DeleteItem
                        });
                    }

                    foreach (var d in newDetails)
                    {
                        loggingList.Add(new LoggingModel()
                        {
                            NewEntity = d,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.AddItem
                        });
                    }
                }

                LogAsync(request, userId, SystemMenus.EmployeePromotionRequest, loggingList, connectionString, dbName);
            });
            sendMailThread.IsBackground = true;
            sendMailThread.Start();
        }

        /// <summary>
        /// Completes the posted model from master data, then inserts or updates it. It returns
        /// false with a message on a non-positive OperationResult or on any exception, and the
        /// exception is written to the error log.
        /// </summary>
        private bool SavePromotionRequest(PromotionRequestModel model, ref string errorMessage)
        {
            try
            {
                using (PromotionRequestRepository repo = new PromotionRequestRepository(ConnectionString, CurrentLanguage))
                {
                    SectionRepository sectionRepoistory = new SectionRepository(ConnectionString, CurrentLanguage);
                    SectionModel selectedSection = sectionRepoistory.GetSectionByCode(model.SectionCode, DropDownTextKinds.NameOnly);

                    // If the section is not found, the posted department and division codes stay
                    // as they were.
                    if (selectedSection != null)
                    {
                        model.DepartmentCode = selectedSection.DepartmentCode;
                        model.DivisionCode = selectedSection.DivisionCode;
                    }

                    EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    // The old location, section, level, division, department and current position
                    // always come from the employee's record, whatever the client posted. Missing
                    // location or level codes become 0.
                    EmployeeModel emp = employeeRepository.GetDetails(model.EmployeeCode);
                    model.OldLocationCode = emp.LocationCode ?? 0;
                    model.OldSectionCode = emp.SectionCode;
                    model.OldLevelCode = emp.LevelCode ?? 0;
                    model.OldDivisionCode = emp.DivisionCode;
                    model.OldDepartmentCode = emp.DepartmentCode;
                    model.CurrentPositionCode = emp.PositionCode;

                    if (model.PromotionRequestCode != null)
                    {
                        repo.Edit(model);
                    }
                    else
                    {
                        // On insert, the repository returns the new key and it is written back
                        // onto the model. SaveRequestSignatures, SaveAttachment and the
                        // notifications all read it from there.
                        model.PromotionRequestCode = repo.Add(model);
                    }
                    // An OperationResult of zero or less counts as failure even when no exception
                    // was thrown.
                    if (repo.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Promotion Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Used only to name an inactive user or delegator in error messages.
        /// </summary>
        private string GetUserName(int userId)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            return securityUserRepository.GetById(userId).UserName;
        }

        /// <summary>
        /// Resolves every step of the request's track to a user, or to that user's delegate, and
        /// writes one signature row per resolved step. Recipients go to lstMailAddresses, and the
        /// ids to notify go to userIdz. Any unresolved, non-skippable step aborts with a message
        /// naming the step's user type.
        /// </summary>
        private bool SaveRequestSignatures(PromotionRequestModel model, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {

                // When this configuration flag is true, signature rows are rebuilt on edits too.
                // When false, an edit still fills the recipient list but adds no rows.
                bool deleteSignatureAndAddInRequestModify = Convert.ToBoolean(CommonHelper.GetConfigParameter(ConfigParams.WFDeleteSignatureAndAddInRequestModified).ConfigValue);
                TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                TrackModel track = trackRepo.GetById(model.TrackCode);

                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeDelegationRepositry delegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                int skippedTracks = 0;
                var signatures = new List<PromotionRequestSignatureModel>();



                // Ordered tracks check delegation and active status only for the first step.
                // Unordered tracks check delegation for every step.
                if (track.IsOrdered)
                {
                    // The lowest step number opens an ordered track. First throws on a track with
                    // no details, and the catch below turns that into the general error.
                    var trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();

                    var otherUser = employeeRepository.GetEmployeeByUserType(model.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId, model.SectionCode);
                    if (otherUser == null || otherUser.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    // Delegation is resolved as of the request's creation date. A non-null result
                    // means the user delegated to someone.
                    var firstTrackDelegatorId = delegationRepositry.GetDelegatorId(model.CreationDate, otherUser.EmployeeCode, RequestType.PromotionRequest, model.EmployeeCode);
                    // A delegation record without a user id is treated like a missing approver.
                    if (firstTrackDelegatorId != null && firstTrackDelegatorId.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // An inactive delegate blocks the request even though the original approver
                    // may be active.
                    if (firstTrackDelegatorId?.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(firstTrackDelegatorId.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    // The original approver must also be active. This check runs whether or not a
                    // delegate was found.
                    if (otherUser.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    // Mail goes to the delegate when there is one, otherwise to the resolved
                    // approver.
                    lstMailAddresses.Add(firstTrackDelegatorId ?? otherUser);

                    if (isAdd || deleteSignatureAndAddInRequestModify)
                    {

                        // The first step's row gets Turn 0 and names the delegate when one exists.
                        signatures.Add(new PromotionRequestSignatureModel
                        {
                            UserCode = firstTrackDelegatorId?.UserId ?? otherUser.UserId,
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            Approved = 0,
                            PromotionRequestCode = model.PromotionRequestCode.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId
                        });

                        // Later steps of an ordered track are resolved without any delegation
                        // lookup.
                        foreach (var trackDetails in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            otherUser = employeeRepository.GetEmployeeByUserType(model.EmployeeCode, trackDetails.UserTypeId, trackDetails.UserId, model.SectionCode);
                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                // A skippable step with no resolved user is dropped. The count of
                                // dropped steps is later subtracted from the step numbers that
                                // follow.
                                if (trackDetails.Skippable)
                                {
                                    skippedTracks++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetails.UserTypeName);
                                return false;
                            }

                            if (otherUser.Active == false)
                            {
                                if (trackDetails.Skippable)
                                {
                                    skippedTracks++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId.GetValueOrDefault()), trackDetails.UserTypeName);
                                return false;
                            }

                            //Add another employee once

                            if (otherUser != null && (!track.IgnoreDuplicateUser || !signatures.Any(x => x.UserCode == otherUser.UserId)))
                            {

                                // With IgnoreDuplicateUser set, a user who already holds a row is
                                // not added again. Such a skip does not increase skippedTracks, so
                                // step numbers keep a gap. Example: steps 1, 2, 3 with step 2
                                // skippable and unresolved store step 3 as step 2, each later row
                                // with Turn 2.
                                signatures.Add(new PromotionRequestSignatureModel
                                {
                                    UserCode = otherUser.UserId,
                                    StepNumber = trackDetails.StepNumber - skippedTracks,
                                    Approved = 0,
                                    Turn = 2,
                                    PromotionRequestCode = model.PromotionRequestCode.GetValueOrDefault(),
                                    UserTypeCode = trackDetails.UserTypeId,
                                });
                            }
                        }
                    }
                }
                else
                {
                    // An unordered track adds every resolved step as a row with Turn 0, and every
                    // resolved approver or delegate becomes a mail recipient.
                    foreach (var trackDetail in track.WF_TrackDetail)
                    {
                        var otherUser = employeeRepository.GetEmployeeByUserType(model.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId, model.SectionCode);
                        if (otherUser == null || otherUser.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                skippedTracks++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }

                        var otherUserDelegatorId = delegationRepositry.GetDelegatorId(model.CreationDate, otherUser.EmployeeCode, RequestType.PromotionRequest, model.EmployeeCode);
                        // A delegation without a user id is skipped when the step allows it;
                        // otherwise it fails like a missing approver.
                        if (otherUserDelegatorId != null && otherUserDelegatorId.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                skippedTracks++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }

                        lstMailAddresses.Add(otherUserDelegatorId ?? otherUser);

                        if (isAdd || deleteSignatureAndAddInRequestModify)
                        {
                            // The same renumbering applies here: with step 1 skipped, steps 2 and
                            // 3 are stored as 1 and 2.
                            signatures.Add(new PromotionRequestSignatureModel
                            {
                                UserCode = otherUserDelegatorId?.UserId ?? otherUser.UserId,
                                StepNumber = trackDetail.StepNumber - skippedTracks,
                                Approved = 0,
                                Turn = 0,
                                PromotionRequestCode = model.PromotionRequestCode.GetValueOrDefault(),
                                UserTypeCode = trackDetail.UserTypeId,
                            });
                        }
                    }
                }

                // Rows are written in one AddRange. With no rows, which is what an edit without
                // the rebuild flag produces, the method succeeds without touching the database.
                if (signatures.Any())
                {
                    PromotionRequestSignatureRepository repo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    repo.AddRange(signatures);
                    // For ordered tracks, only users at stored step 1 are notified; for unordered
                    // tracks, all signers are. Duplicates are removed, so one user holding two
                    // rows appears once.
                    userIdz = signatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode.GetValueOrDefault()).Distinct().ToList();
                    return repo.OperationResult > 0;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Selects the email template by code and by the employee's level (a missing level is sent
        /// as 0), renders the body with the shared template fields, and may append the employee's
        /// name to the subject.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(PromotionRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {

            string signatureLink = GetSignatureLink(RequestTypeInt, (int)model.PromotionRequestCode);
            EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = empRepo.GetEmpInfoForEmailTemplate(model.EmployeeCode);
            EmployeeModel currentEmployee = empRepo.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());


            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // The third argument is passed as null.
            EmailTemplateModel emailTemplate = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode ?? 0, null);

            PromotionRequestFields bodyFields =
                GetTemplateFieldsForRequest(signatureLink, model, lstMailAddresses, currentEmployee, employee);
            emailTemplate.Body = emailTemplate.Body.RazorParse(bodyFields);
            // A subject append code other than the two name options still adds a trailing space
            // followed by empty text.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedTxt = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedTxt = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendedTxt = employee.English_Name;
                        break;
                }
                emailTemplate.Subject += " " + appendedTxt;
            }
            return emailTemplate;
        }

        /// <summary>
        /// Deleting requires that no approver has acted and that the caller created the request.
        /// Unlike editing, the main type is not checked, so a creator can delete a cancellation
        /// request too.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.PromotionRequest_Delete))
            {
                return View(UnAuthorized);
            }

            bool result;
            string message;

            try
            {

                PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);

                PromotionRequestModel Promotionrequest = promotionRequestRepo.GetDetails(id);
                if (Promotionrequest.HaveAnyApproval || (Promotionrequest.CreatedBy != CurrentUser.UserCode))
                {
                    return Json(new { success = false, errorMessage = WFCommonRes.MsgCantDeleteRequestHaveAction });
                }

                PromotionRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The audit snapshot is taken before deletion because the row cannot be
                    // reloaded afterwards.
                    oldEntity = promotionRequestRepo.GetByIdForLogData(id);
                }

                promotionRequestRepo.Delete(id);


                if (promotionRequestRepo.OperationResult > 0)
                {
                    // Files are removed only after the database delete reports success. The file
                    // name comes from the details loaded before the delete.
                    DeleteAttachments(Promotionrequest);
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
            }
            catch (Exception ex)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Promotion Request Error");
            }

            // The workflow hub is started only after a successful delete; on failure the JSON
            // message alone reports the result.
            if (result) StartWorkFlowHub(RequestTypeEnum);

            return Json(new { success = result, errorMessage = message });
        }

        /// <summary>
        /// Logs the removal. When the deleted request was a cancellation of another request, it
        /// also logs that original request going from Closed true to Closed false.
        /// </summary>
        private void LogDataDelete(PromotionRequestModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userId = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string dbName = LoggingConnectionString;

            System.Threading.Thread sendMailThread = new System.Threading.Thread(delegate (object t)
            {
                string remarks = $"Removing Promotion request for Employee {oldEntity.EmployeeCode}";
                string remarksAr = $"حذف طلب ترقية للموظف {oldEntity.EmployeeCode}";
                List<LoggingModel> loggingList = new List<LoggingModel>();
                loggingList.Add(new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.DeleteItem,
                });
                if (oldEntity.CancelRequestNumber != null)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        OldEntity = new PromotionRequestModel()
                        {
                            PromotionRequestCode = oldEntity.CancelRequestNumber,
                            Closed = true
                        },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.EditItem,
                        NewEntity = new PromotionRequestModel()
                        {
                            PromotionRequestCode = oldEntity.CancelRequestNumber,
                            Closed = false
                        },
                    });
                }
                LogAsync(request, userId, SystemMenus.EmployeePromotionRequest, loggingList, connectionString, dbName);
            });
            sendMailThread.IsBackground = true;
            sendMailThread.Start();
        }

        /// <summary>
        /// Cancelling does not change the original request. It inserts a new request copied from
        /// it, of main type Cancel, that points back through CancelRequestNumber and goes through
        /// its own approval track.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.PromotionRequest_Cancel))
            {
                return View(UnAuthorized);
            }

            bool result;
            string errorMessage = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
                PromotionRequestModel promotionRequestModel = promotionRequestRepo.GetById(id);
                // Clearing the key makes the copy an insert. Approvals reset to NotSpecified and
                // the file name is cleared, so the copy carries no attachment.
                promotionRequestModel.PromotionRequestCode = null;
                promotionRequestModel.MainType = MainTransactionTypes.Cancel;
                promotionRequestModel.Closed = false;
                promotionRequestModel.CancelRequestNumber = id;
                promotionRequestModel.CreatedBy = CurrentUser.UserCode;
                promotionRequestModel.CreationDate = clientDateTime;
                promotionRequestModel.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                promotionRequestModel.DepartmentApproval = (int)SignatureApproval.NotSpecified;
                promotionRequestModel.HRApproval = (int)SignatureApproval.NotSpecified;
                promotionRequestModel.FileName = null;

                List<int> userIdz = new List<int>();

                List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();

                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // The repository returns the new cancellation request's key, which the
                    // signatures, email and notification then use.
                    promotionRequestModel.PromotionRequestCode = promotionRequestRepo.CancelPromotionRequest(promotionRequestModel);

                    if (promotionRequestRepo.OperationResult > 0)
                    {
                        // isAdd is passed as true, so signature rows are always built for the
                        // cancellation, whatever the rebuild flag says.
                        result = SaveRequestSignatures(promotionRequestModel, true, ref errorMessage, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        result = false;
                        errorMessage = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    }

                    if (result)
                    {
                        transactionScope.Complete();
                    }

                }

                if (result)
                {
                    // The cancellation email uses its own template and the recipients resolved for
                    // the cancellation's track.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(promotionRequestModel, EmailTemplateCodes.EmployeeCancelPromotionRequest, lstMailAddresses);

                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, promotionRequestModel.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, (int)promotionRequestModel.PromotionRequestCode);
                    errorMessage = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
                    if (requestTypeModel.IsMobile)
                    {
                        PromotionRequestSignatureRepository repo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                        long firstSignatureIdNotificatonForRequestCode =
                            repo.GetSignatureIdForNotificationFirstSign((int)promotionRequestModel.PromotionRequestCode);
                        // Template code 36 is sent for cancellations, with the same step-1 payload
                        // shape as a new request.
                        FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                        {
                            UserIdz = userIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = promotionRequestModel.TrackCode,
                            MailingList = lstMailAddresses,
                            NotificationTemplateCode = 36,
                            SignatureLink = GetSignatureLink(RequestTypeInt, (int)promotionRequestModel.PromotionRequestCode),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel()
                            {
                                RequestId = promotionRequestModel.PromotionRequestCode.GetValueOrDefault(),
                                SignatureId = firstSignatureIdNotificatonForRequestCode,
                                RequestType = RequestTypeInt,
                                StepNumber = 1
                            }
                        };
                        SendFirebaseNotification(promotionRequestModel, firebaseNotification);
                    }

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The audit receives both the original id and the new cancellation id.
                        LogDataCancel(id, (int)promotionRequestModel.PromotionRequestCode);
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                errorMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Promotion Request Error");
            }

            if (result) StartWorkFlowHub(RequestTypeEnum);

            return Json(new { success = result, errorMessage = errorMessage });
        }

        /// <summary>
        /// Logs two entries: an edit showing the original request moving from Closed false to
        /// Closed true, and an add holding the reloaded cancellation request.
        /// </summary>
        private void LogDataCancel(int promotionRequestId, int promotionRequestIdCancelled)
        {
            HttpRequestBase request = HttpContext.Request;
            int userId = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string dbName = LoggingConnectionString;

            System.Threading.Thread sendMailThread = new System.Threading.Thread(delegate (object t)
            {
                //assuming it's saved
                PromotionRequestRepository repo = new PromotionRequestRepository(connectionString, CurrentLanguage);
                PromotionRequestModel newEntity = repo.GetByIdForLogData(promotionRequestIdCancelled);
                string remarks = $"Cancelling Promotion request for Employee {newEntity.EmployeeCode}";
                string remarksAr = $"إلغاء طلب ترقية للموظف {newEntity.EmployeeCode}";
                List<LoggingModel> loggingList = new List<LoggingModel>();

                loggingList.Add(new LoggingModel()
                {
                    OldEntity = new PromotionRequestModel() { PromotionRequestCode = promotionRequestId, Closed = false },
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.EditItem,
                    NewEntity = new PromotionRequestModel() { PromotionRequestCode = promotionRequestId, Closed = true }
                });

                loggingList.Add(new LoggingModel()
                {
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.AddItem,
                    NewEntity = newEntity
                });

                LogAsync(request, userId, SystemMenus.EmployeePromotionRequest, loggingList, connectionString, dbName);
            });
            sendMailThread.IsBackground = true;
            sendMailThread.Start();
        }

        /// <summary>
        /// Records HR approval by the current user at the client's current time, in both calendars,
        /// through ConfirmApproval, then audits it as an edit when auditing is on.
        /// </summary>
        [HttpPost]
        public ActionResult ConfirmApproval(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.PromotionRequest_ConfirmApproval))
            {
                return View(UnAuthorized);
            }

            bool result;
            string message;

            try
            {
                PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);

                PromotionRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = promotionRequestRepo.GetById(id);
                }

                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // The request is loaded a second time so that the stamped approval fields do not
                // alter the audit snapshot taken above.
                PromotionRequestModel promotionRequestModel = promotionRequestRepo.GetById(id);
                promotionRequestModel.HRApproval = (int)SignatureApproval.Approve;
                promotionRequestModel.HRApprovalUserCode = CurrentUser.UserCode;
                promotionRequestModel.HRApprovalDate = clientDateTime;
                promotionRequestModel.HRApprovalDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                promotionRequestRepo.ConfirmApproval(promotionRequestModel);

                if (promotionRequestRepo.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    // A non-null oldEntity makes LogDataSave write an edit entry comparing it with
                    // the reloaded state.
                    LogDataSave(id, oldEntity);
                }
            }
            catch (Exception ex)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Confirm Approval Request Error");
            }

            return Json(new { success = result, errorMessage = message });
        }

        /// <summary>
        /// Lists the signature rows of one request for the approval-history view, as a partial for
        /// AJAX callers.
        /// </summary>
        public ActionResult PromotionRequestSignatures(int id)
        {
            PromotionRequestSignatureRepository promoRequestSignRepo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            List<PromotionRequestSignatureModel> items = promoRequestSignRepo.GetPromotionRequestSignatures(id);

            if (Request.IsAjaxRequest())
            {
                return PartialView(items);
            }
            else
            {
                return View(items);
            }
        }

        /// <summary>
        /// Stored request details are overlaid with the employee's current position name and hiring
        /// dates before display.
        /// </summary>
        public ActionResult Details(int id)
        {
            PromotionRequestRepository promotionRequestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            PromotionRequestModel model = promotionRequestRepo.GetDetails(id);

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetDetails(model.EmployeeCode);

            model.PositionName = employee.PositionName;
            model.HiringDate = employee.HiringDate;
            model.HiringDateHijri = employee.HiringDateHijri;

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Returns the sum of new salary amounts and the difference from the old sum. For example,
        /// new 5000 and old 4200 give DiffAmount 800. A null sum makes the difference null, and a
        /// code of 0 or less returns zeros.
        /// </summary>
        [HttpPost]
        public ActionResult GetNewAmountTotal(int promotionRequestCode)
        {

            double? newAmount = 0;
            double? diffAmount = 0;

            if (promotionRequestCode > 0)
            {
                PromotionRequestRepository repo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
                newAmount = repo.GetSumNewAmountSalary(promotionRequestCode);

                double? oldAmount = repo.GetSumOldAmountSalary(promotionRequestCode);

                diffAmount = newAmount - oldAmount;
            }
            return Json(new { NewAmount = newAmount, DiffAmount = diffAmount });
        }

        /// <summary>
        /// Resolves the employee's overload-budget track for promotions and returns its code, name
        /// and flag to the client.
        /// </summary>
        public JsonResult GetEmployeeTrackOverLoadBudget(int employeeId)
        {
            OtherEmployeeTrackRepository otherrepo = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeTrackModel result = otherrepo.GetEmployeeTrackOverLoadBudget(employeeId, RequestTypeInt);

            return Json(new { TrackCode = result.TrackId, TrackName = result.TrackName, IsOverloadBudgetTrack = result.IsOverloadBudget }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ReportPromotionRequestDetails(long id, int trackId)
        {
            OtherEmployeeTrackRepository otherrepo = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            ViewBag.PromotionRequestCode = id;
            // The report view receives the request code and whether the given track is an
            // overload-budget track.
            ViewBag.IsOverloadBudget = otherrepo.IsOverloadBudget(trackId);

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            else
            {
                return View("Report");
            }
        }
        /// <summary>
        /// Creates one promotion request per employee from appraisal results, each in its own
        /// transaction, so a failed employee does not roll back the others. The response always
        /// reports success true; partial failure shows only in the message.
        /// </summary>
        [HttpPost]
        public ActionResult AddPromotionCalculatedFromAppraisal(PromotionCalculatedFromAppraisalModel promotionCalculatedFromAppraisalModel)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.IncreasePromotionAfterAppraisal))
                return View(UnAuthorized);
            LookupRepository lookuprepo = new LookupRepository(ConnectionString, CurrentLanguage);
            // The appraisal promotion reason is read once and narrowed to a byte for every created
            // request.
            byte PromotionReasonCode = (byte)lookuprepo.GetPromotionResonForApparisal().PromotionReasonCode;
            int prmorequestregularTrackCode = promotionCalculatedFromAppraisalModel.TrackCode;
            List<PromotionCalculatedFromAppraisalModel> ListCalculatingAnnualIncreases = promotionCalculatedFromAppraisalModel.ListCalculatingAnnualIncreases;
            bool errormessge = false;
            try
            {
                EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // All employees are loaded in one query, and each row is matched in memory below.
                var empListFullData = empRepo.GetEmployeesByEmpCodesList(
                    ListCalculatingAnnualIncreases.Select(p => p.EmployeeCode).ToList());
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                string ClientdateHij = DateUtilities.ConvertDateToHijri(clientDateTime);
                foreach (var emp in ListCalculatingAnnualIncreases)
                {
                    PromotionRequestDetailModel requestDetailModel = new PromotionRequestDetailModel();
                    // Each request gets a single detail line with band code 1, whose old and new
                    // amounts are the salary before and after the bonus, converted to decimal.
                    requestDetailModel.BandCode = 1;
                    requestDetailModel.OldAmount = (decimal)emp.Salary;
                    requestDetailModel.NewAmount = (decimal)emp.SalaryAfterBonus;
                    List<PromotionRequestDetailModel> promotionRequestDetailModelList = new List<PromotionRequestDetailModel> { requestDetailModel };
                    // If no loaded employee matches, reading empData's properties throws. The
                    // outer catch then flags a partial error, and the remaining employees are not
                    // processed.
                    var empData = empListFullData.Where(p => p.EmployeeCode == emp.EmployeeCode).FirstOrDefault();
                    PromotionRequestModel promotionRequestModel = new PromotionRequestModel()
                    {
                        MainType = 0,
                        DepartmentApproval = 0,
                        HRApproval = 0,
                        CreatedBy = CurrentUser.UserCode,
                        CreationDate = clientDateTime,
                        CreationDateHijri = ClientdateHij,
                        EffectDate = clientDateTime,
                        EffectDateHijri = ClientdateHij,
                        EmployeeCode = emp.EmployeeCode,
                        TrackCode = prmorequestregularTrackCode,
                        IsFromAppraisal = true,
                        SectionCode = empData.SectionCode,
                        CurrentPositionCode = empData.PositionCode,

                        OldSectionCode = empData.SectionCode,
                        HiringDate = empData.HiringDate,
                        HiringDateHijri = empData.HiringDateHijri,
                        LocationCode = empData.LocationCode,
                        PositionCode = empData.PositionCode,
                        PromotionReasonCode = PromotionReasonCode,
                        LevelCode = empData.LevelCode,
                        LstPromotionRequestDetail = promotionRequestDetailModelList
                    };
                    string errorMessage = string.Empty;
                    List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
                    // The new model has no key, so isAdd is always true and signature rows are
                    // always built.
                    bool isAdd = promotionRequestModel.PromotionRequestCode == null;
                    List<int> userIdz = new List<int>();
                    bool result;
                    using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required))
                    {
                        // Unlike the single Save, this path runs none of the overlap, date or
                        // back-date checks and saves no attachment.
                        result = SavePromotionRequest(promotionRequestModel, ref errorMessage);
                        if (result)
                        {
                            result = SaveRequestSignatures(promotionRequestModel, isAdd, ref errorMessage, ref lstMailAddresses, ref userIdz);
                        }
                        if (result)
                        {
                            transactionScope.Complete();
                        }
                    }
                    if (!result)
                    {
                        errormessge = true;
                    }
                    if (result && AppSettings.AuditingDataEnabled)
                    {
                        // Each successfully saved request is audited as an insert.
                        LogDataSave((int)promotionRequestModel.PromotionRequestCode, null);
                    }

                }
            }
            catch (Exception ex)
            {
                errormessge = true;
            }

            if (errormessge)
            {
                return Json(new { success = true, errorMessage = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
            }
            else
            {
                return Json(new { success = true, errorMessage = ValidationMessageRes.SaveSuccess });
            }

        }

        /// <summary>
        /// Stores the uploaded file in a folder keyed by the request type padded to three digits
        /// and the request code padded to seven, so code 42 becomes "0000042".
        /// </summary>
        private bool SaveAttachment(PromotionRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                string errorToUploadFile;
                string physicalPath = GetWorkFlowPathAttachment(model.FileName, (int)model.PromotionRequestCode, RequestType.PromotionRequest, out errorToUploadFile);

                bool result = SaveRequestFile(CommonHelper.WorkFlowModuel, PromotionRequestController.RequestTypeInt.ToString("000"),
                    model.PromotionRequestCode.Value.ToString("0000000"), model.FileName, errorToUploadFile, physicalPath);
                return result;
            }
            else
                return string.IsNullOrEmpty(model.FileName);
        }

        /// <summary>
        /// Removes the request's stored file using the same folder formatting as SaveAttachment. It
        /// does nothing when the request has no file name.
        /// </summary>
        private void DeleteAttachments(PromotionRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                DeleteRequestFile(CommonHelper.WorkFlowModuel, PromotionRequestController.RequestTypeInt.ToString("000"),
                    model.PromotionRequestCode.GetValueOrDefault().ToString("0000000"));
            }
        }
    }
}
