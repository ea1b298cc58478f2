/*
 * Runs the resignation-request workflow screens: the list grid, create and edit, delete, cancel,
 * detail and signature views, and the vacation-balance lookup. A save checks an existing request's
 * status and owner, the model state, the notice-period or date rules, vacation overlap and
 * repository validation, in that order. It then writes the request and its signature rows in one
 * TransactionScope. Only after commit does it send e-mail, mobile notifications, audit logs and a
 * hub refresh. Signature rows come from the request's track, and a cancel inserts a new request
 * pointing at the original through CancelRequestNumber. Audit logging and Firebase notifications
 * run on background threads that use values captured on the request thread.
 */
using AutoMapper;
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web.Mvc;
using BLL.AdminComm;
using BLL.Common;
using BLL.Personal;
using Models.WorkFlow;
using BLL.Recruitment;
using Models.Common;
using SSTArchitectureBase.ExtensionMethods;
using SSTArchitectureBase.Paging;
using Models.Personal;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every action checks its privilege with CheckAuthorization first and returns the UnAuthorized
    /// view on failure. Most actions then build a fresh repository from ConnectionString and
    /// CurrentLanguage, so no repository state is shared between calls.
    /// </summary>
    public class ResignationRequestController : WorkFlowBaseController
    {

        #region Main Settings
        private const RequestType RequestTypeEnum = RequestType.ResignationRequests;
        /// <summary>
        /// The integer form of the request type is what the repositories, attachment folder names,
        /// signature links and notification payloads take, so it is kept as a constant.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.ResignationRequests;

        [Audit]
        public ActionResult Index()
        {
            // Listing needs only the View privilege; adding, editing, saving, deleting and
            // cancelling each check their own privilege further down.
            if (!CheckAuthorization((int)WorkFlowPrivileges.View))
            {
                return View(UnAuthorized);
            }
            BLL.WorkFlow.RequestTypeRepository requestTypeRepo = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The print settings for this request type go to the view through ViewBag; the page
            // model itself is empty.
            ViewBag.RequestTypeRepoPrint = requestTypeRepo.GetRequestTypeRepoPrint(RequestTypeInt);
            return View();
        }

        public ActionResult ResignationRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
        // Whatever SrchUserId the client sent is replaced with the current user's code before the
        // query, so the grid is always filtered by the signed-in user.
        searchModel.SrchUserId = CurrentUser.UserCode;
        ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);

            // The Kendo paging, sorting and filtering request is turned into the repository's
            // paging request. The repository returns one page of items plus the total count, which
            // the grid needs for its pager.
            PagingResult<ResignationRequestModel> p = repository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));

            DataSourceResult result = new DataSourceResult
            {
                Data = p.Items,
                Total = p.Count
            };
            // AllowGet is required because the Kendo grid may read this endpoint with GET, and MVC
            // refuses JSON on GET otherwise.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region CRUD Operations

        public ActionResult Save(int? id)
        {
            // A null id means a new request, so the Add privilege is checked; any id means
            // editing, which needs Edit.
            WorkFlowPrivileges privilege = id == null ? WorkFlowPrivileges.Add : WorkFlowPrivileges.Edit;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            ResignationRequestModel model;
            ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
            DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
            // For an existing request the modification stamp is set here so it travels through the
            // form and back to the POST. GetDetails is loaded separately because it carries the
            // approval and status data that decides CantEdit.
            if (id != null)
            {
                model = repository.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                ResignationRequestModel oldModel = repository.GetDetails(id.Value);
                // These are the same three conditions the POST re-checks: an approval exists, the
                // status is no longer New, or someone other than the creator opened it. Here they
                // only set CantEdit for the view.
                if (oldModel.HaveAnyApproval ||
                    oldModel.MainType != (byte)RequestStatus.New ||
                    oldModel.CreatedBy != CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                // A new request starts with the main status and all three approval stages set to
                // New. Every date uses the client's local time, with Hijri copies. When the user
                // has no employee code, EmployeeCode becomes 0.
                model = new ResignationRequestModel
                {
                    MainType = (byte)RequestStatus.New,
                    DepartmentApproval = (byte)RequestStatus.New,
                    DisclaimerDepartmentApproval = (byte)RequestStatus.New,
                    HRApproval = (byte)RequestStatus.New,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientTime,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(clientTime),
                    ResignationDate = clientTime,
                    ResignationDateHijri = DateUtilities.ConvertDateToHijri(clientTime),
                    PostingDate = clientTime,
                    PostingDateHijri = DateUtilities.ConvertDateToHijri(clientTime),
                    EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault()

                };
                // The track, and so the signature chain, is resolved only for users with an
                // employee code. Otherwise TrackCode keeps its default and the view must supply
                // it.
                if (CurrentUser.EmployeeCode != null)
                {
                    EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    EmployeeTrackModel employeeTrack = employeeTrackRepository.GetEmployeeTrack((int)CurrentUser.EmployeeCode, RequestTypeInt);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    // When this configuration flag is true, the disclaimer track is also resolved
                    // up front, and the same flag is passed to the view through ViewBag.
                    ViewBag.AddDisclaimerRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFAddDisclaimerRequestAfterResignationApproval").ConfigValue);
                    if (ViewBag.AddDisclaimerRequest == true)
                    {
                        EmployeeTrackModel employeeTrackDisclaimer = employeeTrackRepository.GetEmployeeTrack((int)CurrentUser.EmployeeCode, (int)RequestType.DisclaimerRequests);
                        model.DisclaimerTrackCode = employeeTrackDisclaimer.TrackId.GetValueOrDefault();
                    }
                }
            }

            // Ajax calls get the form as a partial for a dialog; direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(ResignationRequestModel model)
        {
            // Saving uses its own Save privilege, separate from the Add and Edit privileges the
            // GET form checks.
            if (!CheckAuthorization((int)WorkFlowPrivileges.Save))
            {
                return View(UnAuthorized);
            }
            // The edit lock is enforced again on the server, so a stale or forged form cannot
            // change a request that has an approval, has left New status, or belongs to another
            // creator.
            if (model.ResignationRequestCode != null)
            {
                ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
                ResignationRequestModel oldModel = repository.GetDetails(model.ResignationRequestCode.GetValueOrDefault());
                if (oldModel.HaveAnyApproval ||
                    oldModel.MainType != (byte)RequestStatus.New ||
                    oldModel.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new
                    {
                        success = false,
                        errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction
                    });
                }
            }
            // The edit lock is tested before model validation, so a locked request reports the
            // lock message even when the form also has field errors.
            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    success = false,
                    errorMessage = GetModelError()
                });
            }
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request type is loaded before saving because its SendEmailNotification and
            // IsMobile flags decide the work done after commit.
            RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);


            // The disclaimer date is the resignation date moved back by the configured number of
            // days. For example, 14 configured days and a resignation on the 30th of a month give
            // a disclaimer date on the 16th.
            int days = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDaysNumDisclaimerBeforResignationDate").ConfigValue);
            model.DisclaimerDate = model.ResignationDate.AddDays(-days);

            // SaveRequestSignatures fills this list with the users who must act first; it later
            // addresses the mobile notification.
            List<int> userIds = new List<int>();
            // Users holding the retroactive-request privilege skip every date rule below.
            if (!CheckAuthorization((int)BLL.Base.WFGeneralPrivilege.AddRetroactiveRequest))
            {
                // Both values are cut to midnight so the difference below counts whole days. The
                // current date comes from the server clock, while the form's dates were stamped
                // with client time.
                DateTime requestDate = model.ResignationDate.Date;
                DateTime currentDate = DateTime.Now.Date;
                int RequestTypeInt = (int)RequestType.ResignationRequests;

                EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                int? nationalityType = empRepo.GetNationalityTypeForEmp(model.EmployeeCode);
                int validationDaysCount = 0;

                // Local and foreign employees have separate notice-period settings. A null
                // nationality type is not Local, so it falls to the foreign setting.
                if (nationalityType == (int)NationalityType.Local)
                    validationDaysCount = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMustRequestBeforeDays").ConfigValue);
                else
                    validationDaysCount = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMustRequestBeforeDaysforeignUser").ConfigValue);

                // A positive notice period means the resignation date must be at least that many
                // days ahead. With 30 days required, a date 20 days away fails because 30 > 20,
                // and a date exactly 30 days away passes. Zero or less hands the check to the
                // request type's own date rule.
                if (validationDaysCount > 0)
                {
                    double dateDiff = (requestDate - currentDate).TotalDays;
                    if (validationDaysCount > dateDiff)
                    {
                        // The message resource takes the required number of days as its only
                        // format argument.
                        string messageDays = string.Format(Models.WorkFlow.Resources.ResignationRequestRes.MsgResignationDateShouldBeBeforDays, validationDaysCount);
                        return Json(new
                        {
                            success = false,
                            errorMessage = messageDays
                        });
                    }
                }
                else
                {
                    // RequestDateIsValid judges the resignation date against today using the date
                    // rules stored for this request type.
                    bool isValid = requestTypeRepo.RequestDateIsValid(requestDate, currentDate, RequestTypeInt);
                    if (!isValid)
                    {
                        string message = Models.WorkFlow.Resources.WFCommonRes.MsgRequestDateNotValid;
                        return Json(new
                        {
                            success = false,
                            errorMessage = message
                        });
                    }
                }
            }

            CombinedVacationsRequestRepository combinedVacationsRequestRepository = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            // The resignation date is passed as both start and end, so only a vacation covering
            // that single day counts as a conflict.
            bool isConflict = combinedVacationsRequestRepository.CheckEmpHaveVacationRequestInDateForResignation(model.ResignationDate, model.ResignationDate, model.EmployeeCode);
            if (isConflict)
            {
                return Json(new
                {
                    success = false,
                    errorMessage = Models.WorkFlow.Resources.PermissionRequestRes.MsgHaveConflictWithVacation
                });
            }
            ResignationRequestRepository resignationRequestRepository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
            // The repository returns 1 when the request is valid. -2 means the employee already
            // has a resignation request and -1 means an overlapping request; any other value gets
            // the general error.
            int validateResignationRequestNum = resignationRequestRepository.ValidateResignationRequest(model);
            if (validateResignationRequestNum != 1)
            {
                var errorMessage = "";
                switch (validateResignationRequestNum)
                {
                    case -2:
                        errorMessage = Models.WorkFlow.Resources.ResignationRequestRes.MsgEmployeeHaveResignationRequests;
                        break;
                    case -1:
                        errorMessage = Models.WorkFlow.Resources.ResignationRequestRes.MsgEmployeeHaveOverlappedRequests;
                        break;
                    default:
                        errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                        break;
                }
                return Json(new
                {
                    success = false,
                    errorMessage = errorMessage
                });
            }

            string resultMessage = string.Empty;
            List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
            // isAdd has to be captured now, because SaveResignationRequest writes the new code
            // into the model and the code would no longer be null afterwards.
            bool isAdd = model.ResignationRequestCode == null;
            ResignationRequestModel oldEntity = null;
            // The before-image for the audit log is read before anything is written. It stays null
            // for new requests, which later marks the log entry as an Add.
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                oldEntity = resignationRequestRepository.GetByIdForLogData(model.ResignationRequestCode.GetValueOrDefault());
            }
            bool result;
            // The request row and its signature rows commit together. If either step fails,
            // Complete is never called and disposing the scope rolls both back. Files written by
            // SaveAttachment are not part of this transaction.
            using (TransactionScope ts = new TransactionScope())
            {
                result = SaveResignationRequest(model, ref resultMessage);
                if (result)
                {
                    // Signatures run only after the request is saved, because each signature row
                    // needs the ResignationRequestCode that Add has just assigned.
                    result = SaveRequestSignatures(model, isAdd, ref resultMessage, ref lstMailAddresses, ref userIds);
                }
                if (result)
                {
                    ts.Complete();
                }
            }

            // E-mail, audit and notifications run only after the transaction is disposed, so they
            // never describe data that was rolled back.
            if (result)
            {
                // On success the message is replaced with one that mentions e-mail even when
                // SendEmailNotification is off, and the client receives it as errorMessage.
                resultMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
                if (requestType.SendEmailNotification)
                {
                    // The template addresses the recipients gathered while signatures were built:
                    // the first-step user or their delegate for ordered tracks, every step's user
                    // for unordered ones.
                    var template = GetEmailTemplateForRequest(model, EmailTemplateCodes.ResignationRequest, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestType.ResignationRequests, model.TrackCode, lstMailAddresses, null, null, template.Subject, template.Body, model.ResignationRequestCode.GetValueOrDefault());
                }
                if (AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.ResignationRequestCode.GetValueOrDefault(), oldEntity);
                }

            }

            // The non-short-circuit & evaluates both booleans, which gives the same result as &&
            // here. The mobile notification and the hub refresh happen only when a new request is
            // added, not on edits.
            if (result & isAdd)
            {
                if (requestType.IsMobile)
                {
                    ResignationRequestSignatureRepository resignationRequestSignatureRepository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    // The notification carries the id of the first signature to be signed, so the
                    // mobile app can open that signing step directly.
                    long signatureId = resignationRequestSignatureRepository.GetSignatureIdForNotificationFirstSign(model.ResignationRequestCode.GetValueOrDefault());
                    FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel
                    {
                        UserIdz = userIds,
                        RequestType = RequestTypeInt,
                        TrackCode = model.TrackCode,
                        MailingList = lstMailAddresses,
                        NotificationTemplateCode = (int)MobileNotificationTemplateCodes.AdvanceOrGeneralLoanRequestIsPending,
                        SignatureLink = GetSignatureLink(RequestTypeInt, model.ResignationRequestCode.GetValueOrDefault()),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel
                        {
                            RequestId = model.ResignationRequestCode.GetValueOrDefault(),
                            SignatureId = signatureId,
                            RequestType = RequestTypeInt,
                            StepNumber = (int)Track.StepNumber.ThisEmployee
                        }
                    };
                    SendFirebaseNotification(model, firebaseNotification);
                }
                // The workflow hub is told that resignation requests changed so connected clients
                // can refresh.
                StartWorkFlowHub(RequestType.ResignationRequests);
            }
            return Json(new
            {
                success = result,
                errorMessage = resultMessage
            });
        }

        /// <summary>
        /// The HTTP request, user code and both connection strings are copied into locals on the
        /// request thread. The logging thread can then use them without reading request-bound
        /// members after the response has finished.
        /// </summary>
        private void LogDataSave(int resignationRequestCode, ResignationRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            // The thread reloads the saved row to get the after-image and pairs it with the
            // before-image. A null oldEntity produces an Add entry with insert remarks, and
            // otherwise an Edit entry.
            System.Threading.Thread loggingThread = new System.Threading.Thread((object t) =>
            {
                ResignationRequestRepository resignationRequestRepository = new ResignationRequestRepository(connectionString, CurrentLanguage);
                ResignationRequestModel newEntity = resignationRequestRepository.GetByIdForLogData(resignationRequestCode);
                var log = new Models.Base.LoggingModel()
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Resignation request for Employee {0}", newEntity.EmployeeCode) : string.Format("Updating Resignation request for Employee {0}", newEntity.EmployeeCode),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب استقالة للموظف {0}", newEntity.EmployeeCode) : string.Format("تعديل طلب استقالة للموظف {0}", newEntity.EmployeeCode),
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Edit
                };
                this.LogAsync(request, userCode, SystemMenus.ResignationRequests, new List<Models.Base.LoggingModel>() { log }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive. An audit entry still in
            // progress is lost if the application shuts down.
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        /// <summary>
        /// Returns false with errorMessage set instead of throwing, so the caller can roll back its
        /// transaction. On Add, the new key is written into the model for the signature rows, the
        /// attachment path and notifications. The attachment result is not checked.
        /// </summary>
        private bool SaveResignationRequest(ResignationRequestModel model, ref string errorMessage)
        {
            try
            {
                using (ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage))
                {
                    if (model.ResignationRequestCode != null)
                    {
                        repository.Edit(model);
                    }
                    else
                    {
                        model.ResignationRequestCode = repository.Add(model);
                    }
                    // OperationResult is the repository's outcome of the last Edit or Add; zero or
                    // less is reported as a save failure.
                    if (repository.OperationResult <= 0)
                    {
                        errorMessage = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                        return false;
                    }
                    if (repository.OperationResult > 0)
                    {
                        SaveAttachment(model);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Resignation Request Error");
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                return false;
            }
        }
        /// <summary>
        /// Moves the uploaded attachment into the request's folder under the workflow module. The
        /// folder parts are zero-padded: a type value of 7 becomes 007 and code 42 becomes 0000042.
        /// When no attachment path was posted, it returns true.
        /// </summary>
        private bool SaveAttachment(ResignationRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.AttachementFilePath))
            {
                string newPath;
                // GetWorkFlowPathAttachment returns the source path and, through newPath, the
                // destination path built from the request code and type.
                string originalPath = GetWorkFlowPathAttachment(model.AttachementFilePath, model.ResignationRequestCode.GetValueOrDefault(), RequestType.ResignationRequests, out newPath);

                bool saveResult = SaveRequestFile(
                    CommonHelper.WorkFlowModuel,
                    RequestTypeInt.ToString("000"),
                    model.ResignationRequestCode.GetValueOrDefault().ToString("0000000"),
                    model.AttachementFilePath,
                    newPath,
                    originalPath);
                return saveResult;
            }
            return string.IsNullOrEmpty(model.AttachementFilePath);
        }
        /// <summary>
        /// Used only to put a readable user name into error messages. A null id is looked up as 0.
        /// </summary>
        private string GetUserName(int? userId)
        {
            BLL.Common.SecurityUserRepository _repository = new BLL.Common.SecurityUserRepository(ConnectionString, CurrentLanguage);
            SecurityUserModel user = _repository.GetById(userId.GetValueOrDefault());
            return user.UserName;
        }

        /// <summary>
        /// save request signatures for resignation request.
        /// </summary>
        private bool SaveRequestSignatures(ResignationRequestModel model, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                // On edits, new signature rows are built only when this flag is true. Otherwise
                // both branches still check the track's users and collect mail recipients, but add
                // nothing.
                bool DeleteSignatureAndAddInRequestModified = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);
                TrackRepository _trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                // The track's details list its steps with a user type or a fixed user id, and a
                // Skippable flag that decides whether a missing user is tolerated.
                TrackModel trackModel = _trackRepository.GetById(model.TrackCode);
                EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeDelegationRepositry empDelegationRepo = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
                List<ResignationRequestSignatureModel> lstRequestSignature = new List<ResignationRequestSignatureModel>();
                // Counts steps passed over because their user could not be found or was inactive
                // and the step was Skippable.
                int otherIgnoredStep = 0;

                // In an ordered track only the step with the lowest StepNumber gets the delegation
                // lookup, the activity checks and the e-mail; its user must exist, because the
                // first step is never skipped.
                if (trackModel.IsOrdered)
                {
                    var trackDetail = trackModel.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    //get employee code in step one
                    EmployeeModel user = empRepo.GetEmployeeByUserType(model.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId);
                    if (user == null || user.UserId == 0)
                    {
                        errorMessage = string.Format(
                            Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    // If the first-step user has delegated resignation requests to someone as of
                    // the request's creation date, the delegate signs and receives the e-mail in
                    // their place.
                    EmployeeModel delegatedUser = empDelegationRepo.GetDelegatorId(model.CreationDate, user.EmployeeCode, RequestType.ResignationRequests, model.EmployeeCode);
                    if (delegatedUser != null && delegatedUser.UserId == 0)
                    {
                        errorMessage = string.Format(
                            Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // A delegate counts as inactive only when Active is explicitly false. A null
                    // delegate or a null Active value passes.
                    if ((delegatedUser != null ? delegatedUser.Active : null) == false)
                    {
                        errorMessage = string.Format(
                            Models.Base.Resources.ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(delegatedUser.UserId), trackDetail.UserTypeName);
                        return false;
                    }
                    // The original user must also be active, even when a delegate will sign in
                    // their place.
                    if (user.Active == false)
                    {
                        errorMessage = string.Format(
                            Models.Base.Resources.ValidationMessageRes.MsgUserNotActive, GetUserName(user.UserId), trackDetail.UserTypeName);
                        return false;
                    }
                    lstMailAddresses.Add(delegatedUser ?? user);

                    if (isAdd || DeleteSignatureAndAddInRequestModified)
                    {
                        // The first-step row gets Turn 0 and status Created. Its UserCode is the
                        // delegate's id when there is a delegate, and otherwise the user's own id.
                        var resignationRequestSignatureModel = new ResignationRequestSignatureModel
                        {
                            UserCode = delegatedUser?.UserId ?? user.UserId.GetValueOrDefault(),
                            StepNumber = trackDetail.StepNumber,
                            ResignationRequestCode = model.ResignationRequestCode ?? 0,
                            UserTypeCode = trackDetail.UserTypeId,
                            Turn = 0,
                            Approved = (int)Status.Created,
                        };
                        lstRequestSignature.Add(resignationRequestSignatureModel);

                        //Add other in same priority
                        foreach (var item in trackModel.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            //get employee info.
                            EmployeeModel otherUser = empRepo.GetEmployeeByUserType(model.EmployeeCode, item.UserTypeId, item.UserId);
                            // Later steps get no delegation lookup and no e-mail. A missing user
                            // is skipped when the step is Skippable and otherwise fails the whole
                            // save.
                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                if (item.Skippable)
                                {
                                    otherIgnoredStep++;
                                    continue;
                                }
                                errorMessage = string.Format(
                                    Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, item.UserTypeName);
                                return false;
                            }

                            // An inactive later-step user is handled like a missing one: skipped
                            // if the step is Skippable, otherwise the save fails with that user's
                            // name.
                            if (otherUser.Active == false)
                            {
                                if (item.Skippable)
                                {
                                    otherIgnoredStep++;
                                    continue;
                                }
                                errorMessage = string.Format(
                                   Models.Base.Resources.ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId), item.UserTypeName);
                                return false;
                            }
                            // When the track sets IgnoreDuplicateUser, a user who already has a
                            // row is not added again. For example, a manager at steps 1 and 3
                            // signs only once, at step 1.
                            if (otherUser != null && !(trackModel.IgnoreDuplicateUser && lstRequestSignature.Any(x => x.UserCode == otherUser.UserId)))
                            {
                                // Rows after the first step get Turn 2 while the first step has
                                // Turn 0, which separates the waiting steps from the one currently
                                // due.
                                var ResignationRequestSignatureModel = new ResignationRequestSignatureModel()
                                {
                                    UserCode = otherUser.UserId.GetValueOrDefault(),
                                    StepNumber = item.StepNumber,
                                    Approved = (int)Status.Created,
                                    ResignationRequestCode = model.ResignationRequestCode ?? 0,
                                    UserTypeCode = item.UserTypeId,
                                    Turn = 2
                                };
                                lstRequestSignature.Add(ResignationRequestSignatureModel);
                            }
                        }
                    }
                }
                else
                {
                    // In an unordered track every step is resolved the same way. Each gets its own
                    // delegation lookup, a Turn 0 row and an e-mail, so all signers are asked at
                    // once.
                    foreach (var item in trackModel.WF_TrackDetail)
                    {
                        EmployeeModel user = empRepo.GetEmployeeByUserType(model.EmployeeCode, item.UserTypeId, item.UserId);
                        if (user == null || user.UserId == 0)
                        {
                            if (item.Skippable)
                            {
                                otherIgnoredStep++;
                                continue;
                            }
                            errorMessage = string.Format(
                                     Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, item.UserTypeName);
                            return false;
                        }
                        EmployeeModel delegatedUser = empDelegationRepo.GetDelegatorId(model.CreationDate, user.EmployeeCode, RequestType.ResignationRequests, model.EmployeeCode);
                        // A delegation record that resolves to UserId 0 is treated like a missing
                        // user: skipped for a Skippable step, otherwise an error.
                        if (delegatedUser != null && delegatedUser.UserId == 0)
                        {
                            if (item.Skippable)
                            {
                                otherIgnoredStep++;
                                continue;
                            }
                            errorMessage = string.Format(
                             Models.Base.Resources.ValidationMessageRes.EmployeeInTrackNotFound, item.UserTypeName);
                            return false;
                        }
                        lstMailAddresses.Add(delegatedUser ?? user);

                        if (isAdd || DeleteSignatureAndAddInRequestModified)
                        {
                            var resignationRequestSignatureModel = new ResignationRequestSignatureModel
                            {
                                UserCode = delegatedUser?.UserId ?? user.UserId.GetValueOrDefault(),
                                StepNumber = item.StepNumber,
                                ResignationRequestCode = model.ResignationRequestCode ?? 0,
                                UserTypeCode = item.UserTypeId,
                                Approved = (int)Status.Created,
                                Turn = 0,
                            };
                            lstRequestSignature.Add(resignationRequestSignatureModel);
                        }
                    }
                }

                // When no rows were built, which happens on an edit with the rebuild flag off,
                // nothing is written and the call still succeeds.
                if (lstRequestSignature.Any())
                {
                    ResignationRequestSignatureRepository resignationRequestSignatureRepository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    resignationRequestSignatureRepository.AddRange(lstRequestSignature);
                    // WhereIf applies the step-1 filter only for ordered tracks, so the
                    // notification goes to step-1 signers there and to every distinct signer in an
                    // unordered track.
                    userIdz = lstRequestSignature.WhereIf(trackModel.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode).Distinct().ToList();
                    return resignationRequestSignatureRepository.OperationResult > 0;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error");
                // The attachment was copied to disk before this step and the transaction cannot
                // undo that, so the request's attachment folder is removed here.
                DeleteAttachment(model.ResignationRequestCode);
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// The template is chosen by template code and the employee's level. Its body is
        /// Razor-rendered with the request fields, and the subject may get a name appended.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(ResignationRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            var signatureLink = GetSignatureLink(RequestTypeInt, model.ResignationRequestCode.GetValueOrDefault());
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode);
            EmployeeModel currentEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // GetEmailTemplate takes the employee's LevelCode; a null level is passed as 0.
            EmailTemplateModel template = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            ResignationRequestFields templateFields = GetTemplateFieldsForRequest(signatureLink, model, lstMailAddresses, currentEmployee, employee);
            template.Body = template.Body.RazorParse<ResignationRequestFields>(templateFields);
            if (template.SubjectAppendCode != null)
            {
                var appendRes = string.Empty;
                // Only the Arabic and English employee names are handled. Any other append code
                // leaves appendRes empty, though a trailing space is still added to the subject.
                switch ((SubjectAppendItems)template.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeArName:
                        appendRes = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnName:
                        appendRes = employee.English_Name;
                        break;
                }
                template.Subject += " " + appendRes;
            }
            return template;
        }


        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.Delete))
            {
                return View(UnAuthorized);
            }

            bool result = false;
            string message;
            try
            {
                ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
                ResignationRequestModel model = repository.GetDetails(id);
                // Only the creator may delete, and only while no approval exists. Unlike editing,
                // the main status is not checked here.
                if (model.HaveAnyApproval || model.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new
                    {
                        success = false,
                        errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgCantDeleteRequestHaveAction
                    });
                }

                ResignationRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The before-image is read before the delete because the row will be gone
                    // afterwards.
                    oldEntity = repository.GetByIdForLogData(id);
                }
                using (TransactionScope ts = new TransactionScope())
                {
                    // The attachment folder is removed only after the row delete reports success,
                    // and Complete is called only on that same success.
                    repository.Delete(id);
                    if (repository.OperationResult > 0)
                    {
                        DeleteAttachment(id);
                        result = true;
                    }
                    if (result)
                    {
                        ts.Complete();
                    }
                }
                message = result ? Models.Base.Resources.ValidationMessageRes.DeleteSuccess : Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                // Audit logging runs only after the transaction has ended with a successful
                // delete.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
            }
            catch (Exception ex)
            {
                result = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Resignation Request Error");
            }
            if (result)
                this.StartWorkFlowHub(RequestType.ResignationRequests);
            return Json(new
            {
                success = result,
                errorMessage = message
            });
        }

        /// <summary>
        /// The folder path is the branch's workflow folder, the type padded to three digits, then
        /// the code padded to seven digits; for example …/007/0000123. A null code maps to 0000000.
        /// The whole tree is deleted recursively.
        /// </summary>
        private void DeleteAttachment(int? requestCode)
        {
            string path = System.IO.Path.Combine(Server.MapPath(string.Format("{0}{1:000}/", CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt)), requestCode.GetValueOrDefault().ToString("0000000"));
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// One Delete entry records the removed request. If it was a cancellation request, a second
        /// Edit entry records the original request's Closed flag going from true back to false.
        /// </summary>
        private void LogDataDelete(ResignationRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread loggingThread = new System.Threading.Thread((object t) =>
            {
                string remarks = string.Format("Removing Resignation request for Employee {0}", oldEntity.EmployeeCode);
                string remarksAr = string.Format("حذف طلب استقالة للموظف {0}", oldEntity.EmployeeCode);
                List<Models.Base.LoggingModel> loggings = new List<Models.Base.LoggingModel>();

                loggings.Add(new Models.Base.LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });

                // CancelRequestNumber is set only on requests created by Cancel, so this second
                // entry appears only when a cancellation is deleted.
                if (oldEntity.CancelRequestNumber != null)
                {
                    loggings.Add(new Models.Base.LoggingModel()
                    {
                        OldEntity = new ResignationRequestModel() { ResignationRequestCode = oldEntity.CancelRequestNumber, Closed = true },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Edit,
                        NewEntity = new ResignationRequestModel() { ResignationRequestCode = oldEntity.CancelRequestNumber, Closed = false }
                    });
                }

                this.LogAsync(request, userCode, SystemMenus.ResignationRequests, loggings, connectionString, loggingConnectionString);
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }

        #endregion

        #region Cancel Request
        /// <summary>
        /// A cancel does not change the original row; it inserts a new request that starts its own
        /// approval chain.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.Cancel))
            {
                return View(UnAuthorized);
            }
            bool result;
            string message = string.Empty;
            DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
                // The original request's data is copied into the new one. Its code is cleared so
                // the repository inserts a new row, and CancelRequestNumber keeps the link back to
                // the original.
                ResignationRequestModel requestModel = repository.GetById(id);
                requestModel.ResignationRequestCode = null;
                requestModel.MainType = (byte)RequestStatus.Cancel;
                requestModel.Closed = false;
                requestModel.CancelRequestNumber = id;
                requestModel.CreatedBy = CurrentUser.UserCode;
                requestModel.CreationDate = clientTime;
                requestModel.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                // All approval stages restart at New and the attachment path is cleared, so the
                // cancellation carries no file of its own.
                requestModel.DepartmentApproval = (byte)RequestStatus.New;
                requestModel.HRApproval = (byte)RequestStatus.New;
                requestModel.DisclaimerDepartmentApproval = (byte)RequestStatus.New;
                requestModel.AttachementFilePath = null;
                List<int> userIdz = new List<int>();
                List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();

                using (TransactionScope ts = new TransactionScope())
                {
                    // CancelResignationRequest returns the new request's code. It must be set on
                    // the model before SaveRequestSignatures, which stamps it on every signature
                    // row.
                    requestModel.ResignationRequestCode = repository.CancelResignationRequest(requestModel);

                    if (repository.OperationResult > 0)
                    {
                        // isAdd is passed as true, so signature rows for the cancellation are
                        // always created, whatever the rebuild flag says.
                        result = SaveRequestSignatures(requestModel, true, ref message, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        result = false;
                        message = Models.WorkFlow.Resources.ResignationRequestRes.CancelResignationFailed;
                    }

                    if (result)
                    {
                        ts.Complete();
                    }
                }
                // As in Save, the cancellation e-mail, notification and audit happen only after
                // the transaction is disposed with success.
                if (result)
                {
                    var template = GetEmailTemplateForRequest(requestModel, EmailTemplateCodes.ResignationCancelRequest, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestType.ResignationRequests, requestModel.TrackCode, lstMailAddresses, null, null, template.Subject, template.Body, requestModel.ResignationRequestCode.Value);
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
                    if (requestType.IsMobile)
                    {
                        MasterRequestsSignatureRepository resignationRequestSignatureRepository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                        // The notification for a cancellation uses the first-sign signature id
                        // looked up in the master signature repository.
                        int signatureId = resignationRequestSignatureRepository.GetSignatureIdForNotificationFirstSign(requestModel.ResignationRequestCode.GetValueOrDefault());
                        FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel
                        {
                            UserIdz = userIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = requestModel.TrackCode,
                            MailingList = lstMailAddresses,
                            NotificationTemplateCode = (int)MobileNotificationTemplateCodes.CancelRequestIsPending,
                            SignatureLink = GetSignatureLink(RequestTypeInt, requestModel.ResignationRequestCode.GetValueOrDefault()),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel
                            {
                                RequestId = requestModel.ResignationRequestCode.GetValueOrDefault(),
                                SignatureId = signatureId,
                                RequestType = RequestTypeInt,
                                StepNumber = (int)Track.StepNumber.ThisEmployee
                            }
                        };
                        SendFirebaseNotification(requestModel, firebaseNotification);
                    }
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The original id and the new cancellation id are both logged, because the
                        // cancel affects both requests.
                        LogDataCancel(id, requestModel.ResignationRequestCode.GetValueOrDefault());
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Resignation Request Error");
            }

            if (result)
                this.StartWorkFlowHub(RequestType.ResignationRequests);
            return Json(new
            {
                success = result,
                errorMessage = message
            });
        }

        /// <summary>
        /// Logs two entries: an Edit recording the original request's Closed flag going from false
        /// to true, and an Add for the new cancellation request, reloaded on the background thread.
        /// </summary>
        private void LogDataCancel(int resignationRequestCode, int resignationRequestCodeCancelled)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread loggingThread = new System.Threading.Thread((object t) =>
            {
                ResignationRequestRepository resignationRequestRepository = new ResignationRequestRepository(connectionString, CurrentLanguage);
                ResignationRequestModel newEntity = resignationRequestRepository.GetByIdForLogData(resignationRequestCodeCancelled);
                string remarks = string.Format("Cancelling Resignation request for Employee {0}", newEntity.EmployeeCode);
                string remarksAr = string.Format("إلغاء طلب استقالة للموظف {0}", newEntity.EmployeeCode);
                List<Models.Base.LoggingModel> loggings = new List<Models.Base.LoggingModel>();
                loggings.Add(new Models.Base.LoggingModel()
                {
                    OldEntity = new ResignationRequestModel()
                    {
                        ResignationRequestCode = resignationRequestCode,
                        Closed = false
                    },
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Edit,
                    NewEntity = new ResignationRequestModel()
                    {
                        ResignationRequestCode = resignationRequestCode,
                        Closed = true
                    }
                });
                loggings.Add(new Models.Base.LoggingModel()
                {
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Add,
                    NewEntity = newEntity
                });
                this.LogAsync(request, userCode, SystemMenus.ResignationRequests, loggings, connectionString, loggingConnectionString);
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        #endregion

        #region Signatures

        /// <summary>
        /// Returns the signature rows of the given request, as a partial for Ajax calls and as a
        /// full view otherwise.
        /// </summary>
        public ActionResult ResignationRequestSignatures(int id)
        {
            ResignationRequestSignatureRepository resignationRequestSignatureRepository =
                new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var ResignationRequestSignatures = resignationRequestSignatureRepository.GetResignationRequestSignatures(id);
            if (Request.IsAjaxRequest())
                return PartialView(ResignationRequestSignatures);
            return View(ResignationRequestSignatures);
        }
        public ActionResult DisclaimerRequestSignatures(int id)
        {
            // The same request id is used to read the disclaimer signatures that belong to this
            // resignation request.
            DisclaimerRequestSignatureRepository disclaimerRequestSignatureRepository =
                   new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var DisclaimerRequestSignatures = disclaimerRequestSignatureRepository.GetDisclaimerRequestSignatures(id);
            if (Request.IsAjaxRequest())
                return PartialView(DisclaimerRequestSignatures);
            return View(DisclaimerRequestSignatures);
        }

        #endregion

        #region Details

        public ActionResult Details(int id)
        {
            ResignationRequestRepository requestRepository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
            ResignationRequestModel model = requestRepository.GetDetails(id);

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeModel = employeeRepository.GetEmployeeInfo(model.EmployeeCode);
            var disclaimerSignatureRepository = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Disclaimer signature files are loaded only for users with the request Status
            // privilege. Others get an empty list, so the view can iterate over it without a null
            // check.
            var CanChangeRequestStatus = CommonHelper.CheckAuthorization((int)WFRequestPrivileges.Status);
            if (CanChangeRequestStatus)
            {
                ViewBag.DisclaimerSignFils = disclaimerSignatureRepository.GetSignaturesFile(id);
            }
            else
            {
                ViewBag.DisclaimerSignFils = new List<RequestSignaturesFileModel>();
            }

            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        #endregion

        #region Calc Vacation Balance

        /// <summary>
        /// The balance is calculated as of the resignation date, passed both as a Gregorian date
        /// and as its Hijri text, and returned as JSON through GET.
        /// </summary>
        public JsonResult GetEmployeeVacationBalance(int employeeCode, DateTime requestDate, string requestDateHijri)
        {
            VacationDueRepository vacanctionRequestRepository = new VacationDueRepository(ConnectionString, CurrentLanguage);
            var balance = vacanctionRequestRepository.GetEmployeeVacationBalanceForResignation(employeeCode, requestDate, requestDateHijri);
            return Json(balance, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The report view gets only the request id and a status through ViewBag and loads its own
        /// data.
        /// </summary>
        public ActionResult ReportResignationRequestDetails(long id, int status)
        {
            ViewBag.ResignationRequestId = id;
            ViewBag.Status = status;
            if (Request.IsAjaxRequest())
                return PartialView("Report");
            return View("Report");
        }
        #endregion

        #region FireBase
        /// <summary>
        /// Connection string, language and employee code are copied onto the notification model
        /// before the thread starts, so the background work does not read them from the request.
        /// The template is built and sent on that thread.
        /// </summary>
        private void SendFirebaseNotification(ResignationRequestModel resignationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            System.Threading.Thread loggingThread = new System.Threading.Thread((object t) =>
            {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationTemplateFieldForRequest(resignationRequest, firebaseNotification);
                this.SendFirebaseNotification(firebaseNotification);
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        /// <summary>
        /// Builds the mobile template for this notification code and request type. The repositories
        /// use the connection data copied onto the notification model, and both the English and
        /// Arabic bodies are Razor-rendered with the same fields.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationTemplateFieldForRequest(ResignationRequestModel resignationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetEmpInfoForEmailTemplate(resignationRequest.EmployeeCode);
            BLL.Common.MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new BLL.Common.MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel template = mobileNotificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            EmployeeModel currentEmployee = employeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            ResignationRequestFields templateFields = GetTemplateFieldsForRequest(firebaseNotification.SignatureLink, resignationRequest, firebaseNotification.MailingList, currentEmployee, employee);
            template.Body = template.Body.RazorParse<ResignationRequestFields>(templateFields);
            template.Arabic_Body = template.Arabic_Body.RazorParse<ResignationRequestFields>(templateFields);
            return template;
        }

        /// <summary>
        /// Builds the field set shared by the e-mail and mobile templates. Only the receiver-name
        /// fields depend on the number of recipients.
        /// </summary>
        private ResignationRequestFields GetTemplateFieldsForRequest(string signatureLink, ResignationRequestModel resignationRequest, List<EmployeeModel> lstReceiverUser,
          EmployeeModel currentEmployee, EmployeeModel employee)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;
            // With more than one recipient the greeting uses "All" and its Arabic equivalent. With
            // exactly one it uses that user's names, and with none it uses empty strings.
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

            // The resignation date is formatted as yyyy-MM-dd. The signatory names are empty when
            // the current user's employee record is not found.
            ResignationRequestFields templateFields = new ResignationRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                ResignationDate = resignationRequest.ResignationDate.ToString("yyyy-MM-dd"),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
            return templateFields;
        }
        #endregion
    }
}
