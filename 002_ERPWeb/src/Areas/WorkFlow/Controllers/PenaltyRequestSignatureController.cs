/*
 * Serves the penalty request signature screen of the workflow. It lists the requests waiting for
 * the signed-in user, shows one signature form with discount figures and employee details, and
 * saves one or more signature decisions. Saving validates each row and writes the discount,
 * penalty code and signature changes inside a transaction for that row. When the request type
 * sends email or mobile notifications, each committed row also goes into a PenaltySendMailThread
 * list. After the loop, that list feeds the Firebase and email senders, and audit snapshots taken
 * before the loop feed the change log, each on its own background thread. The remaining actions
 * recompute discount amounts and repeat counts for the form and return the penalty list.
 */
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Transactions;
using Models.WorkFlow.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class PenaltyRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes the request type for every lookup in this controller. RequestTypeInt is the same
        /// value as an int, for repository calls and notification payloads.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.PenaltyRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Only the view permission is checked here. Saving checks separate add and update
            // permissions.
            if (!CheckAuthorization((int)SystemPermissions.ViewWorkFlowPenaltyRequestSignature))
            {
                return View(UnAuthorized);
            }

            var repository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The two mandatory-comment flags are read from the request type record so the page
            // can require a comment before posting. validateSaveSignature checks them again on the
            // server.
            var requestType = repository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // RequestId goes into ViewBag only when the caller supplied one, so the view can tell
            // a direct link to a request from a plain visit.
            if (requestId.HasValue) ViewBag.RequestId = requestId;
            return View();
        }

        /// <summary>
        /// Kendo grid read endpoint. The full list is fetched from the database once and paged from
        /// TempData on later calls.
        /// </summary>
        public ActionResult PenaltyRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            //keep request in session
            if (request.Page == 1 || isSearch == true)
            {
                // The user filter is always replaced with the signed-in user's code, whatever the
                // client sent, so the query is limited to that user's signatures.
                searchModel.SrchUserId = CurrentUser.UserCode;
                BLL.WorkFlow.PenaltyRequestSignatureRepository repository = new BLL.WorkFlow.PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
                // Refills the cached list only on page 1 or on an explicit search. Paging to later
                // pages reuses this list, so those calls rely on an earlier page-1 or search call
                // in the same session.
                TempData["PenaltyRequestSignatures"] = repository.GetPenaltyRequestsByUser(searchModel);
            }

            // Peek reads the TempData entry without marking it for removal, so the next grid call
            // can still page through it.
            var lst = TempData.Peek("PenaltyRequestSignatures") as List<PenaltyRequestModel>;
            return Json(lst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the signing form for one signature: id is the signature row and requestId is its
        /// penalty request.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> Save(int id, int requestId)
        {
            if (!CheckAuthorization((int)SystemPermissions.AddWorkFlowPenaltyRequestSignature))
            {
                return View(UnAuthorized);
            }
            string messageCheckDiscount = string.Empty;
            double amountValue = 0;
            var repositorySig = new BLL.WorkFlow.PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Only StepNumber is taken from the loaded signature, and it is copied into the
            // returned model.
            var sig = repositorySig.GetById(id);

            var repository = new BLL.WorkFlow.PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            var PenaltyRequest = repository.GetDetails(requestId);
            // CheckDiscount fills messageCheckDiscount and amountValue through ref. Both are
            // copied onto the request so the form opens with the amount already computed from the
            // stored discount, penalty code and repeat count.
            repository.CheckDiscount(PenaltyRequest.DiscountByDay, PenaltyRequest.DiscountByValue, PenaltyRequest.PenaltyCode, PenaltyRequest.PenaltyRepeat, ref messageCheckDiscount, ref amountValue);
            PenaltyRequest.AmountValue = amountValue;
            PenaltyRequest.MessageCheckDiscount = messageCheckDiscount;
            ViewBag.PenaltyRequest = PenaltyRequest;

            int employeeCode = repository.GetByEmployeeCodeByRequest(requestId);
            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeInfo = empRepository.GetEmployeeInfo(employeeCode);
            // The employee image is the only awaited call in this action. The repository calls
            // before and after it are synchronous.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            // Users who may edit the discount also get the monthly penalty limit from
            // configuration and the days already penalized this month. Convert.ToInt32 throws if
            // the config value isn't numeric.
            if (CheckAuthorization((int)SystemPermissions.UpdateWorkFlowPenaltyRequestiSgnatureDiscount))
            {
                var wfMaximumPenaltiesPerMonth = CommonHelper.GetConfigParameter("WFMaximumPenaltiesPerMonth");
                ViewBag.MaximumPenaltiesPerMonth = Convert.ToInt32(wfMaximumPenaltiesPerMonth.ConfigValue);
                ViewBag.DaysCountPerMonth = repository.GetPenalitesDaysCountPerMonth(employeeCode, requestId);
            }
            else
            {
                // Without the discount permission both figures are 0, so the view gets no limit
                // data.
                ViewBag.MaximumPenaltiesPerMonth = 0;
                ViewBag.DaysCountPerMonth = 0;
            }

            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            var model = new PenaltyRequestSignatureModel()
            {
                PenaltyRequestSignatureCode = id,
                PenaltyRequestCode = requestId,
                StepNumber = sig.StepNumber
            };

            // AJAX callers, such as a dialog, get the form as a partial view. Direct navigation
            // gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);

        }

        /// <summary>
        /// Returns false and sets errorMessage on the first rule that fails. The comment rules run
        /// first, then the Pending check, then the stored state of the signature, and last whether
        /// it belongs to the current user.
        /// </summary>
        private bool validateSaveSignature(PenaltyRequestSignatureModel dto, ref string errorMessage)
        {
            // A hard reject with an empty comment fails only when the request type makes refusal
            // comments mandatory. A rejection with a comment skips this whole else-if chain.
            if (dto.Approved == (byte)ApprovedType.HardReject && string.IsNullOrEmpty(dto.SignatureComment))
            {
                var repository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool signatureRefusedComentMandatory = repository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (signatureRefusedComentMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)ApprovedType.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                var repository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool signatureApprovedCommentMandatory = repository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (signatureApprovedCommentMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }

            }
            else if (dto.Approved == (byte)ApprovedType.InverseApproval && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)ApprovedType.Pending)
            {
                errorMessage = WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            var repo = new BLL.WorkFlow.PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Re-reads the stored signature instead of trusting the posted Turn and UserCode. This
            // catches rows that changed after the form was loaded.
            var oldSign = repo.GetById(dto.PenaltyRequestSignatureCode);

            // The stored Turn must be neither AllreadyApproved nor YourTurn to pass. Each of those
            // values has its own message.
            if (oldSign.Turn == (int)SignatureTurn.AllreadyApproved)
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (oldSign.Turn == (int)SignatureTurn.YourTurn)
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }

            // The stored signature must belong to the signed-in user. A posted row that points at
            // another user's signature fails here.
            if (oldSign.UserCode != CurrentUser.UserCode)
            {
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }

        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<PenaltyRequestSignatureModel>))]
        public ActionResult Save(List<PenaltyRequestSignatureModel> lstRequestSignatureModel, bool fromSaveIndex)
        {
            if (!CheckAuthorization((int)SystemPermissions.UpdateWorkFlowPenaltyRequestiSgnature))
            {
                return View(UnAuthorized);
            }

            var isError = false;
            string message = string.Empty;

            // One client-local timestamp is taken for the whole batch, so every row saved in this
            // call gets the same date, time and Hijri date.
            var clientDate = GetClientDateTime(DateTime.UtcNow);

            var repo = new BLL.WorkFlow.PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            var repoSig = new BLL.WorkFlow.PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, CurrentLanguage);

            // A Pending decision in any row rejects the whole batch before anything is written.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)ApprovedType.Pending))
                return Json(new
                {
                    Status = false,
                    Message = ValidationMessageRes.SelectAnotherOption
                });

            // request is reassigned for each row that sends notifications. penaltySendMailLst
            // collects the rows to notify after all transactions finish.
            PenaltyRequestModel request = null;
            List<PenaltySendMailThread> penaltySendMailLst = new List<PenaltySendMailThread>();
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            List<PenaltyRequestModel> lstAuditOldRequest = new List<PenaltyRequestModel>();
            List<PenaltyRequestSignatureModel> lstAuditOldEntity = new List<PenaltyRequestSignatureModel>();

            var emailNotStatus = false;

            // The audit snapshots are taken before any row is saved, so they keep the values from
            // before this batch. LogDataLstSave compares them with the values read after the loop.
            if (AppSettings.AuditingDataEnabled)
            {
                // GetAllByIdz is given penalty request codes, not signature codes. The old
                // signatures are therefore looked up by their requests.
                lstAuditOldEntity.AddRange(repoSig.GetAllByIdz(lstRequestSignatureModel.Select(x => x.PenaltyRequestCode).ToList()));
                lstAuditOldRequest.AddRange(repo.GetByIdz(lstRequestSignatureModel.Select(x => x.PenaltyRequestCode).ToList()));
            }
            foreach (var singModel in lstRequestSignatureModel)
            {
                try
                {
                    // emailNotStatus first holds the validation result. After that it acts as the
                    // success flag for the rest of this row's steps.
                    emailNotStatus = validateSaveSignature(singModel,ref message);
                    if (!emailNotStatus)
                    {
                        isError = true;
                        continue;
                    }
                    singModel.SignatureDate = clientDate;
                    // The time is stored as 24-hour text, for example 14:05:09, alongside the date
                    // fields.
                    singModel.SignatureTime = clientDate.ToString("HH:mm:ss");
                    singModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDate);
                    singModel.UserCode = CurrentUser.UserCode;
                    // Marks the signature as acted on. This is the value validateSaveSignature
                    // rejects on a second save of the same signature.
                    singModel.Turn = (int)SignatureTurn.AllreadyApproved;

                    int nextUserId = 0;
                    int NextSignatureId = 0;
                    // Required joins an ambient transaction or starts one. Every repository call
                    // inside this block rolls back unless Complete is reached.
                    using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required))
                    {

                        bool permission = CheckAuthorization((int)SystemPermissions.UpdateWorkFlowPenaltyRequestiSgnatureDiscount);
                        if (permission)
                        {
                            // The list page posts no discount fields. In that case the values
                            // already stored on the request are copied onto the row first, so the
                            // update below writes back the current values.
                            if(fromSaveIndex)
                            {
                                var PncychData = repo.GetDetails(singModel.PenaltyRequestCode);
                                singModel.PenaltyRepeat = PncychData.PenaltyRepeat;
                                singModel.DiscountByDay = PncychData.DiscountByDay;
                                singModel.DiscountByValue = PncychData.DiscountByValue;
                            }
                            repo.UpdatePenaltyRequestDiscountInfo(singModel);
                            // emailNotStatus is already true from validation at this point, so a
                            // zero OperationResult here leaves it unchanged.
                            if (repo.OperationResult > 0)
                                emailNotStatus = true;
                        }

                        // The penalty code is changed only from the single-signature form, and
                        // only for users with the index-code permission.
                        if (CheckAuthorization((int)SystemPermissions.UpdatePenaltyIndexCode) && !fromSaveIndex)
                        {
                            repo.UpdatePenaltyCode(singModel);
                        }

                        if (emailNotStatus)
                        {
                            // SaveSignature returns the next signer's user id, 0 when none
                            // follows. It also gives the next signature's id through out. The row
                            // counts as saved only if OperationResult is positive.
                            nextUserId = repoSig.SaveSignature(singModel, out NextSignatureId);
                            if (repoSig.OperationResult > 0)
                                emailNotStatus = true;
                            else
                                emailNotStatus = false;
                        }

                        if (emailNotStatus && requestType.SendEmailNotification)
                        {
                            // Reloads the request so the signature list it carries reflects this
                            // save before the after-track check runs.
                            request = repo.GetById(singModel.PenaltyRequestCode);

                            // May set emailNotStatus to false and replace message. When that
                            // happens the transaction is not completed and this row's changes roll
                            // back.
                            CheckSendEmailAfterTrackToUserType(ref message, empRepository, trackRepo, request, singModel, ref emailNotStatus);
                        }

                        // Queues the row for notifications when email or mobile push is on. The
                        // stored request, next signer, next signature id and its step number are
                        // captured now for the background senders.
                        if (emailNotStatus && (requestType.SendEmailNotification || requestType.IsMobile))
                        {
                            request = repo.GetById(singModel.PenaltyRequestCode);
                            // Looks up the step of the next signature, not the one just signed.
                            int stepNumber = repoSig.GetSignatureStepNumber(NextSignatureId);

                            var obj = new PenaltySendMailThread();
                            obj.penaltyRequest = request;
                            obj.RequestSignatureModel = singModel;
                            obj.NextUserId = nextUserId;
                            obj.NextSignId = NextSignatureId;
                            obj.StepNumber = stepNumber;
                            obj.SignatureLink = GetSignatureLink(RequestTypeInt, request.PenaltyRequestCode.GetValueOrDefault());
                            penaltySendMailLst.Add(obj);
                        }
                        // This is the only Complete call, so the row commits only when every
                        // step above succeeded.
                        if (emailNotStatus)
                            transaction.Complete();
                    }

                    // Marks the batch as partly failed when validation, saving or the after-track
                    // check failed. The exception path below does the same.
                    if (emailNotStatus == false)
                        isError = true;
                }
                catch (Exception ex)
                {
                    isError = true;
                    // An exception fails only this row. The transaction scope is disposed without
                    // Complete, so its changes roll back, and the loop goes on with the next row.
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Penalty Request Signature Error", false);
                }
            }

            // A single failed row gets Status false. With several rows, failures instead produce
            // Status true with a partial-success message further down.
            if (isError && lstRequestSignatureModel.Count == 1)
            {
                //single 
                return Json(new { Status = false, Message = ValidationMessageRes.SaveFailed });
            }

            // Notifications, the hub signal, audit logging and mail follow the loop, so they only
            // see rows whose transactions finished. Each sender starts its own background thread
            // and returns at once.
            if (requestType.IsMobile)
                SendFirebaseNotification(penaltySendMailLst);

            StartWorkFlowHub(RequestTypeEnum);

            if (AppSettings.AuditingDataEnabled)
                LogDataLstSave(lstAuditOldEntity, lstAuditOldRequest);

            if (requestType.SendEmailNotification)
                SendMailInThread(penaltySendMailLst);
            // The partial-success message is returned when at least one row failed. Rows that
            // succeeded are still committed and notified.
            if (isError)
                return Json(new { Status = true, Message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { Status = true, Message = ValidationMessageRes.SaveSuccessWithSendingEmail });

        }

        private void CheckSendEmailAfterTrackToUserType(ref string message, BLL.Personal.EmployeeRepository empRepository, BLL.WorkFlow.TrackRepository trackRepo, PenaltyRequestModel request,
            PenaltyRequestSignatureModel model, ref bool status)
        {
            // Runs the after-track check only when the signed signature has the highest step on
            // the request. For steps 1, 2 and 3, only signing step 3 triggers it.
            var maxRequestSig = request.PenaltyRequestSignatures.Max(x => x.StepNumber);
            // If the signature code is not among the request's signatures, FirstOrDefault returns
            // null and reading StepNumber throws. Save's catch turns that into a row error.
            var currentRequestSig = request.PenaltyRequestSignatures.FirstOrDefault(x => x.PenaltyRequestSignatureCode == model.PenaltyRequestSignatureCode).StepNumber;
            if (maxRequestSig == currentRequestSig)
            {
                var track = trackRepo.GetById(request.TrackCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    var empAuth = empRepository.GetEmployeeByUserType(0, (int)DashboardUserTypes.SuperAdmin, CurrentUser.UserCode);
                    // SendEmailAfterTrackToUserTypes is a comma-separated list of user type
                    // numbers, so "3,5" becomes [3, 5]. A non-numeric entry makes int.Parse throw.
                    var userTypeLst = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                    foreach (var userType in userTypeLst)
                    {
                        var emp = empRepository.GetEmployeeByUserType(request.EmployeeCode, userType);
                        // Each listed user type must resolve to an employee for the request's
                        // employee unless the track allows skipping. One missing type sets status
                        // false, and later types can't set it back.
                        if (emp == null && !track.SkippSendEmailAfterTrack)
                        {
                            status = false;
                            message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }

                    }
                }
            }
        }

        private void SendFirebaseNotification(List<PenaltySendMailThread> penaltySendMailLst)
        {
            // One notification object is created and reused for every queued row. Each iteration
            // overwrites its fields before sending.
            var firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            // The data used by the error log inside the thread is read here on the request thread.
            var dataThread = GetSendEmailDataThread();
            var thread = new System.Threading.Thread((t) =>
            {
              try
              {
                int notificationTemplateCode = 0;
                foreach (var penaltySendMail in penaltySendMailLst)
                {
                    firebaseNotification.NextUserId = penaltySendMail.NextUserId;
                    firebaseNotification.AddBy = penaltySendMail.penaltyRequest.CreatedBy;
                    firebaseNotification.EmployeeCode = penaltySendMail.penaltyRequest.EmployeeCode;
                    firebaseNotification.RequestDate = penaltySendMail.penaltyRequest.CreationDate;
                    firebaseNotification.TrackCode = penaltySendMail.penaltyRequest.TrackCode;
                    // Starts from the template chosen for the previous row, or 0 for the first
                    // row. A row that matches none of the branches below keeps that code.
                    firebaseNotification.NotificationTemplateCode = notificationTemplateCode;
                    // No next signer means the track is finished, so the final approved template
                    // is used unless this signature refused the request.
                    if (penaltySendMail.NextUserId == 0 && penaltySendMail.RequestSignatureModel.Approved != (byte)ApprovedType.HardReject)
                    {
                        firebaseNotification.NotificationTemplateCode = notificationTemplateCode = (int)NotificationTemplateEnum.ApprovedNotification;
                    }
                    else
                    {
                        // A row with a next signer, or a hard reject, uses the signatory template
                        // for its decision. Approved and HardReject have their own templates.
                        if (penaltySendMail.RequestSignatureModel.Approved == (byte)ApprovedType.Approved)
                        {
                            firebaseNotification.NotificationTemplateCode = notificationTemplateCode = (int)NotificationTemplateEnum.SignatoryNotificationApproved;

                        }
                        else if (penaltySendMail.RequestSignatureModel.Approved == (byte)ApprovedType.HardReject)
                        {
                            firebaseNotification.NotificationTemplateCode = notificationTemplateCode = (int)NotificationTemplateEnum.SignatoryNotificationHardReject;
                        }
                    }

                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel
                    {
                        RequestId = penaltySendMail.penaltyRequest.PenaltyRequestCode.GetValueOrDefault(),
                        SignatureId = penaltySendMail.NextSignId,
                        StepNumber = penaltySendMail.StepNumber,
                        RequestStatus = penaltySendMail.NextUserId > 0 ? (byte)0 : penaltySendMail.RequestSignatureModel.Approved,
                        RequestType = RequestTypeInt
                    };
                    firebaseNotification.SignatureLink = penaltySendMail.SignatureLink;
                    // Fills the template text for this row before sending, using the fields set on
                    // the shared object just above.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(penaltySendMail.penaltyRequest, firebaseNotification);

                    SendFirebaseNotificationSig(firebaseNotification);

                }
              }
              catch (Exception ex)
              {
                  BLL.Base.LogInterface.WriteLogThread(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
              }
            });
            // A background thread doesn't keep the process alive, so pushes still in progress can
            // be cut off when the application shuts down.
            thread.IsBackground = true;

            thread.Start();
        }

        /// <summary>
        /// Loads the push template for the chosen template code and request type, then fills its
        /// English and Arabic bodies with the request's fields.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(PenaltyRequestModel penaltyRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            var _empRepository = new BLL.Personal.EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            // Only the request's employee, the current user and the next signer are loaded here.
            var empInfo = _empRepository.GetEmpInfoForEmailTemplate(penaltyRequest.EmployeeCode);

            var authEmp = _empRepository.GetEmployeeByUserType(0, (int)DashboardUserTypes.SuperAdmin, firebaseNotification.CurrentUserCode);
            var empMini = _empRepository.GetEmpMiniInfo(penaltyRequest.EmployeeCode);


            var mobileNotificationRepo = new BLL.Common.MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var templateModelModel = mobileNotificationRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            EmployeeModel signatoryEmployee;
            // With a next signer, the receiver is that user's employee. When the track has ended,
            // the request's own employee is the receiver.
            if (firebaseNotification.NextUserId != 0)
            {
                signatoryEmployee = _empRepository.GetEmployeeByUserType(0, (int)DashboardUserTypes.SuperAdmin, firebaseNotification.NextUserId);
            }
            else
                signatoryEmployee = empInfo; //current emp 

            // Arguments go in by position: authEmp fills the signatory fields, signatoryEmployee
            // the receiver fields, and empInfo the employee fields.
            var fields = GetTemplateFields(firebaseNotification.SignatureLink, penaltyRequest, authEmp, signatoryEmployee, empInfo);
            // Both language bodies are rendered with the same field set.
            templateModelModel.Body = templateModelModel.Body.RazorParse(fields);
            templateModelModel.Arabic_Body = templateModelModel.Arabic_Body.RazorParse(fields);

            return templateModelModel;
        }

        /// <summary>
        /// Maps request and employee data onto the placeholders used by email and push templates. A
        /// null signatory or receiver gives empty names, while employee must be non-null.
        /// </summary>
        private static PenaltyRequestFields GetTemplateFields(string signatureLink, PenaltyRequestModel penaltyRequest, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {
            var fields = new PenaltyRequestFields();
            fields.EmployeeName = employee.English_Name;
            fields.EmployeeNameAr = employee.Arabic_Name;
            fields.DepartmentName = employee.DepartmentName;
            fields.DepartmentNameAr = employee.DepartmentNameAr;
            fields.SectionName = employee.SectionName;
            fields.SectionNameAr = employee.SectionNameAr;
            // The penalty date is formatted as a four-digit year, month and day joined by hyphens,
            // whatever the culture.
            fields.PenaltyDate = penaltyRequest.PenaltyDate.ToString("yyyy-MM-dd");
            fields.PositionName = employee.PositionName;
            fields.PositionNameAr = employee.PositionNameAr;
            fields.EmployeeCode = employee.EmployeeCode.ToString();
            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            fields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            fields.SignatureLink = signatureLink;
            return fields;
        }

        /// <summary>
        /// Sends every email for the queued rows on one background thread. The whole loop is inside
        /// one try, so an exception on one row stops mail for the rows after it.
        /// </summary>
        private void SendMailInThread(List<PenaltySendMailThread> penaltySendMailLst)
        {
            // Thread data, such as connection string, language and user, is captured before the
            // thread starts. The repositories inside are built from it.
            var dataThread = GetSendEmailDataThread();

            var thread = new System.Threading.Thread((t) =>
            {
                try
                {
                    var _empRepository = new BLL.Personal.EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    var _emailTemplateRepo = new BLL.Common.EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    var authEmp = _empRepository.GetEmployeeByUserType(0, (int)DashboardUserTypes.SuperAdmin, dataThread.UserCode);
                    var _trackRepository = new BLL.WorkFlow.TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    var _commonRepositry = new BLL.WorkFlow.LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    foreach (var penaltySendMail in penaltySendMailLst)
                    {
                        var penaltyRequest = penaltySendMail.penaltyRequest;
                        var requestSignatureModel = penaltySendMail.RequestSignatureModel;
                        var SignatureLink = penaltySendMail.SignatureLink;
                        // empInfo is the employee behind the request's creator, found by the
                        // CreatedBy user code. It receives the reject and approve copies further
                        // down.
                        var empInfo = _empRepository.GetEmployeeByUserType(0, (int)DashboardUserTypes.SuperAdmin, penaltyRequest.CreatedBy);

                        // Mail after the track goes out only when the request was sent to the
                        // department authority.
                        if (penaltyRequest.DepartmentApproval == (int)DepartmentApproval.SendToDepartmentAuthority)
                        {
                            var track = _trackRepository.GetById(penaltyRequest.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // Same comma-separated user type list as the save-time check.
                                // Types without a matching employee are skipped here instead of
                                // failing.
                                var userTypeLst = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                                foreach (var userType in userTypeLst)
                                {
                                    var empAfterTrackInfo = _empRepository.GetEmployeeByUserType(penaltyRequest.EmployeeCode, userType);
                                    if (empAfterTrackInfo != null)
                                    {
                                        // The track's own template code replaces the status
                                        // template inside MailBody.
                                        var mailBodyAfterTrackUserType = MailBody(SignatureLink, penaltyRequest, requestSignatureModel.Approved, authEmp, empAfterTrackInfo, _empRepository, _emailTemplateRepo, _commonRepositry, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(empAfterTrackInfo, mailBodyAfterTrackUserType, penaltyRequest.TrackCode, penaltyRequest.PenaltyRequestCode.GetValueOrDefault(), dataThread);
                                    }
                                }
                            }

                            // SendEmailAfterTrack is used directly as a recipient address. A blank
                            // EmployeeModel is created to carry only that email.
                            if(!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                var emp = new EmployeeModel();
                                // receiverUser is null here, so the receiver name placeholders
                                // render as empty strings.
                                var mailBodyAfterTrackUserType = MailBody(SignatureLink, penaltyRequest, requestSignatureModel.Approved, authEmp, null, _empRepository, _emailTemplateRepo, _commonRepositry);
                                emp.EMail = track.SendEmailAfterTrack;
                                SendMail(emp, mailBodyAfterTrackUserType, penaltyRequest.TrackCode, penaltyRequest.PenaltyRequestCode.GetValueOrDefault(), dataThread);
                            }

                        }

                        // The request's employee gets a status mail for every queued row, whatever
                        // the decision.
                        EmployeeModel empMini = _empRepository.GetEmpMiniInfo(penaltyRequest.EmployeeCode);
                        var mailBodyNoti = MailBody(SignatureLink, penaltyRequest, requestSignatureModel.Approved, authEmp, empMini, _empRepository, _emailTemplateRepo, _commonRepositry);
                        SendMail(empMini, mailBodyNoti, penaltyRequest.TrackCode, penaltyRequest.PenaltyRequestCode.GetValueOrDefault(), dataThread);


                        if (penaltySendMail.NextUserId != 0)
                        {
                            var _employeeNext = _empRepository.GetEmployeeByUserType(0, (int)DashboardUserTypes.SuperAdmin, penaltySendMail.NextUserId);
                            // The next signer gets the template selected by emptype 0, the
                            // NewPenaltyRequest template, because the request is now waiting on
                            // them.
                            var _mailBody = MailBody(SignatureLink, penaltyRequest, (byte)0, authEmp, _employeeNext, _empRepository, _emailTemplateRepo, _commonRepositry);
                            SendMail(_employeeNext, _mailBody, penaltyRequest.TrackCode, penaltyRequest.PenaltyRequestCode.GetValueOrDefault(), dataThread);
                        }
                        // Copies to the creator below are sent only when the creator is not the
                        // request's own employee, or when that employee has no user id.
                        var userIdOfOwner = _empRepository.GetUserIdByEmployeeCode(penaltyRequest.EmployeeCode);
                        if (requestSignatureModel.Approved == (byte)ApprovedType.HardReject && (userIdOfOwner == null || penaltyRequest.CreatedBy != userIdOfOwner))
                        {
                            var _mailBody1 = MailBody(SignatureLink, penaltyRequest, requestSignatureModel.Approved, authEmp, empInfo, _empRepository, _emailTemplateRepo, _commonRepositry);
                            SendMail(empInfo, _mailBody1, penaltyRequest.TrackCode, penaltyRequest.PenaltyRequestCode.GetValueOrDefault(), dataThread);
                        }
                        // An approval reaches the creator only when the request went to the
                        // department authority. A hard reject reaches the creator in every case.
                        if (penaltyRequest.DepartmentApproval == (int)DepartmentApproval.SendToDepartmentAuthority && requestSignatureModel.Approved == (byte)ApprovedType.Approved && (userIdOfOwner == null || penaltyRequest.CreatedBy != userIdOfOwner))
                        {
                            var _mailBody2 = MailBody(SignatureLink, penaltyRequest, requestSignatureModel.Approved, authEmp, empInfo, _empRepository, _emailTemplateRepo, _commonRepositry);
                            SendMail(empInfo, _mailBody2, penaltyRequest.TrackCode, penaltyRequest.PenaltyRequestCode.GetValueOrDefault(), dataThread);
                        }

                        // The in-app notification goes to the employee's own user account, so an
                        // employee with no user id gets none.
                        if ((penaltyRequest.DepartmentApproval == (byte)DepartmentApproval.SendToDepartmentAuthority || penaltyRequest.DepartmentApproval == (byte)DepartmentApproval.SendToEmployee) && empMini.UserId > 0)
                        {
                            var message = MailBody(SignatureLink, penaltyRequest, requestSignatureModel.Approved, authEmp, empInfo, _empRepository, _emailTemplateRepo, _commonRepositry);
                            // PenaltyRequestCode.Value throws when the code is null, which ends
                            // the loop through the catch below.
                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), penaltyRequest.PenaltyRequestCode.Value, message, empMini.UserId.GetValueOrDefault(), dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    BLL.Base.LogInterface.WriteLogThread(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Error  Send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });
            thread.IsBackground = true;
            thread.Start();

        }
        /// <summary>
        /// Writes audit entries that compare the snapshots taken before the save with the data read
        /// again after it. The comparison and the write run on a background thread.
        /// </summary>
        private void LogDataLstSave(List<PenaltyRequestSignatureModel> oldSignatures, List<PenaltyRequestModel> oldRequestEntityLst)
        {
            var logDataThread = GetLogDataThread();
            var repoRequest = new BLL.WorkFlow.PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            var repo = new BLL.WorkFlow.PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);

            // Several signatures can belong to one request, so the request codes are de-duplicated
            // and each request is read once.
            var PenaltyRequestIdLst = oldSignatures.Select(x => x.PenaltyRequestCode).Distinct().ToList();
            var thread = new System.Threading.Thread((t) =>
            {

                try
                {
                    var lstLogging = new List<LoggingModel>();

                    foreach (var oldRequest in oldRequestEntityLst)
                    {
                        // Each old request is compared with a fresh read of the same request,
                        // which now includes the committed changes.
                        var newRequest = repoRequest.GetById(oldRequest.PenaltyRequestCode.GetValueOrDefault());
                        lstLogging.Add(new LoggingModel
                        {
                            Remarks = " Updating Penalty request Signatures ",
                            RemarksAr = "تعديل اعتمادات طلب الجزاء ",
                            AuditType = AuditTypes.PenaltyRequestSignatures,
                            OldEntity = oldRequest,
                            NewEntity = newRequest
                        });
                    }

                    foreach (var penaltyRequestId in PenaltyRequestIdLst)
                    {
                        var newRequest = repoRequest.GetById(penaltyRequestId);
                        var newSigListCollect = newRequest.PenaltyRequestSignatures;
                        foreach (var newEntity in newSigListCollect)
                        {
                            // Single throws when no old snapshot, or more than one, matches a
                            // current signature. The catch then drops the whole log batch.
                            var old = oldSignatures.Single(p => p.PenaltyRequestSignatureCode == newEntity.PenaltyRequestSignatureCode);
                            lstLogging.Add(new LoggingModel
                            {
                                Remarks = " Updating Penalty request Signatures ",
                                RemarksAr = "تعديل اعتمادات طلب الجزاء ",
                                AuditType = AuditTypes.PenaltyRequestSignatures,
                                OldEntity = old,
                                NewEntity = newEntity
                            });
                        }
                        //if department is change
                        if (newRequest.DepartmentApproval != (byte)DepartmentApproval.Null)
                        {
                            lstLogging.Add(new LoggingModel
                            {
                                Remarks = " Updating Penalty request Signatures ",
                                RemarksAr = "تعديل اعتمادات طلب الجزاء ",
                                AuditType = AuditTypes.PenaltyRequestSignatures,
                                OldEntity = new PenaltyRequestModel { PenaltyRequestCode = penaltyRequestId, DepartmentApproval = (byte)DepartmentApproval.Null },
                                NewEntity = new PenaltyRequestModel { PenaltyRequestCode = penaltyRequestId, DepartmentApproval = newRequest.DepartmentApproval },
                            });
                        }
                    }

                    // All entries are sent in one LogAsyncThread call, together with the context
                    // captured before the thread started.
                    if (lstLogging.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.PenaltyRequestSignatures, lstLogging,
                            logDataThread.ConnectionString, logDataThread.LoggingConnectionString, logDataThread.AppConnectionString,
                            logDataThread.BranchId);

                }
                catch (Exception e)
                {

                    BLL.Base.LogInterface.WriteLogThread(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Log Data Thread Error From Menu :PenaltyRequestSignature  ", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Wraps the single recipient in a list, because the shared sender takes a list, and passes
        /// the template's subject and body.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long PenaltyRequestId, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> lstEmployeeModels = new List<EmployeeModel>();
            lstEmployeeModels.Add(employee);
            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, trackId, lstEmployeeModels, null, null, emailTemplate.Subject, emailTemplate.Body, PenaltyRequestId, dataThread);
        }

        /// <summary>
        /// Chooses a template by emptype: 0 gives NewPenaltyRequest, 1 gives ApprovedPenaltyRequest
        /// and 2 gives RejectedPenaltyRequest, each at the employee's level. Any other value leaves
        /// an empty template.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, PenaltyRequestModel penaltyRequest, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, BLL.Personal.EmployeeRepository empRepository, BLL.Common.EmailTemplateRepository emailTemplateRepo, BLL.WorkFlow.LookupRepository commonRepositry, int? afterTrackEmailTemplateCode = null)
        {
            var employee = empRepository.GetEmpInfoForEmailTemplate(penaltyRequest.EmployeeCode);
            var emailTemplate = new EmailTemplateModel();

            switch (emptype)
            {
                case (0):
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateEnum.NewPenaltyRequest, employee.LevelCode.GetValueOrDefault());
                    break;
                case (1):
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateEnum.ApprovedPenaltyRequest, employee.LevelCode.GetValueOrDefault());
                    break;
                case (2):
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateEnum.RejectedPenaltyRequest, employee.LevelCode.GetValueOrDefault());
                    break;
            }

            // A track template code, when given, replaces whichever template the switch chose.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }

            var fields = GetTemplateFields(signatureLink, penaltyRequest, signatoryEmployee, receiverUser, employee);
            // Only the body is rendered with the template fields. The subject is only extended
            // below.
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            if (emailTemplate.SubjectAppendCode != null)
            {
                String subjectAppend = String.Empty;
                // The subject gets a space and then the employee's Arabic or English name, for
                // example "Subject Name". Any other append code adds only the trailing space.
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicName:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishNAme:
                        subjectAppend = employee.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppend;
            }

            return emailTemplate;


        }

        [HttpPost]
        public ActionResult CheckDiscount(decimal? DiscountByDay, decimal? DiscountByValue, byte? PenaltyCode, int? PenaltyRepeatType)
        {
            var repository = new BLL.WorkFlow.PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            double amountValue = 0;
            bool isValid = false;
            string messageCheckDiscount = string.Empty;
            isValid = repository.CheckDiscount(DiscountByDay, DiscountByValue, PenaltyCode, PenaltyRepeatType, ref messageCheckDiscount, ref amountValue);
            return Json(new { status = isValid, message = messageCheckDiscount, amountValue = amountValue });
        }

        [HttpPost]
        public ActionResult GetPenaltyRepeat(int PenaltyRequestCode, DateTime PenaltyDate, short PenaltyCode, int EmployeeCode, decimal? DiscountByDay, decimal? DiscountByValue)
        {
            bool isValid = false;
            string messageCheckDiscount = string.Empty;
            double amountValue = 0;
            var repository = new BLL.WorkFlow.PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            // Counts the repeat for this employee, penalty code and date first. That count then
            // drives the discount check and is returned so the form can show it.
            var penaltyRepeat = repository.GetPenaltyRepeat(PenaltyRequestCode, PenaltyDate, PenaltyCode, EmployeeCode);

            isValid = repository.CheckDiscount(DiscountByDay, DiscountByValue, PenaltyCode, penaltyRepeat, ref messageCheckDiscount, ref amountValue);

            return Json(new { status = isValid, message = messageCheckDiscount, penaltyRepeat = penaltyRepeat, amountValue = amountValue });
        }

        /// <summary>
        /// The response is cached for 60 seconds, so changes to the penalty list can take up to
        /// that long to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetPenalitiesRequest()
        {
            var repo = new BLL.Common.PenaltiesListRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetPenalitiesRequest();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

    }
}
