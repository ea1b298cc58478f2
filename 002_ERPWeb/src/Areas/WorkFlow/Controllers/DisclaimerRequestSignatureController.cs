/*
 * Drives the signing screen for disclaimer requests whose parent is either a resignation request
 * or a combined vacations request. Index and the grid read action show the caller's pending
 * signatures, and the grid read action caches the list in TempData between pages. The GET Save
 * decrypts URL ids and loads the parent request and signature into ViewBag for the form. The POST
 * Save checks and stores each submitted signature in its own transaction scope and queues a
 * DisclaimerSendMailThread entry for each success. Push notifications go out per row, and audit
 * logs and emails go out after the loop, all on background threads.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.IdentityModel.Tokens;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using DateTime = System.DateTime;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Members such as CheckAuthorization, ConnectionString, CurrentUser, GetClientDateTime,
    /// StartWorkFlowHub and SendMailWithEmbeddedImagesAsync are not declared here and are inherited
    /// from WorkFlowBaseController.
    /// </summary>
    public class DisclaimerRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// These constants fix every request-type settings lookup, hub call, signature link and
        /// mail to the disclaimer type. This holds even when the signature's parent request is a
        /// resignation or a vacation. RequestTypeInt is the int form that the repositories take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.DisclaimerRequest;
        private const int RequestTypeInt = (int)RequestType.DisclaimerRequest;

        /// <summary>
        /// Opens the signing page: checks access and passes the disclaimer type's comment-mandatory
        /// settings to the view.
        /// </summary>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // A caller without this function code gets the UnAuthorized view and no data is read.
            if (!CheckAuthorization((int)WFSystemFunctionCode.DisclaimerRequestSignature_Index)) return View(UnAuthorized);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            // The view reads these flags to know whether a refusal or an approval needs a comment.
            // ViewBag keys are matched by exact spelling, so renaming one breaks the view that
            // reads it.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // requestId is optional; ViewBag.RequestId is only set when the query string carries
            // one, so the view has to work without it.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        /// <summary>
        /// Feeds the Kendo grid of disclaimer signatures waiting on the current user. The list is
        /// read from the database only on the first page or a new search, and later grid requests
        /// reuse the TempData copy.
        /// </summary>
        public ActionResult DisclaimerRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            
            // For example, opening the grid queries on page 1 and moving to page 3 only re-slices
            // the cached list. A search with isSearch true reloads the list even when it is on a
            // later page.
            if (request.Page == 1 || isSearch == true)
            {
                // Whatever user id the client posted is overwritten with the logged-in user's
                // code, so the query is always scoped to the caller.
                searchModel.SrchUserId = CurrentUser.UserCode;
                var repository = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
                // The full result is kept in TempData so that paging, sorting and filtering can be
                // served without another query.
                TempData["DisclaimerRequestSignatures"] = repository.GetDisclaimerRequestsByUser(searchModel);
            }
            // Peek reads the TempData entry without marking it for removal, so it survives for the
            // next grid request.
            var DisclaimertRequests = TempData.Peek("DisclaimerRequestSignatures") as List<DisclaimerRequestModel>;
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the in-memory
            // list. AllowGet lets the JSON answer a GET request.
            return Json(DisclaimertRequests.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the signing form for one signature. All three ids arrive encrypted in the URL,
        /// and the parent request type decides which request and employee details the view
        /// receives.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId, string strequestTypeId)
        {
            if (!CheckAuthorization((int)WFSystemFunctionCode.DisclaimerRequestSignature_Save)) return View(UnAuthorized);

            // Each decrypted value must be numeric or Convert throws. The signature id is read as
            // int, and the request ids are read as long.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            long requestTypeId = Convert.ToInt64(EncryptionManager.DecryptUrl(strequestTypeId));

            DisclaimerRequestSignatureModel disclaimerRequestSignatureModel = new DisclaimerRequestSignatureModel();

            // Only the resignation type takes this branch; every other request type id is loaded
            // as a combined vacations request.
            if (requestTypeId == (int)RequestType.ResignationRequest)
            {
                var repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
                // GetDetails takes an int, so the long request id is narrowed here.
                ResignationRequestModel resignationRequestModel = repository.GetDetails((int)requestId);

                EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(resignationRequestModel.EmployeeCode);
                // The employee image is the only awaited call, and it is the reason this action is
                // async.
                employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
                ViewBag.EmployeeModel = employeeInfo;
                ViewBag.ResignationRequestModel = resignationRequestModel;
                var sigRepository = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
                // Both branches load the stored signature to expose its step number and to carry
                // its attached files into the form model.
                disclaimerRequestSignatureModel = sigRepository.GetById(id);
                ViewBag.StepNumber = disclaimerRequestSignatureModel.StepNumber;
                ViewBag.TrackIsOrdered = resignationRequestModel.TrackIsOrdered;
            }
            else
            {
                var repository = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                CombinedVacationsRequestModel vacationsRequestModel = repository.GetDetailsById(requestId);

                EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(vacationsRequestModel.EmployeeId);
                // The view gets the total of the detail rows' DaysCount values. The byte cast
                // keeps only the low byte in the default unchecked context, so details of 200 and
                // 100 days give 300, which is stored as 44.
                vacationsRequestModel.DaysCount = (byte)vacationsRequestModel.CombinedVacationsRequestDetails.Sum(p => p.DaysCount);
                ViewBag.VacationsRequestModel = vacationsRequestModel;

                var sigRepository = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
                disclaimerRequestSignatureModel = sigRepository.GetById(id);
                ViewBag.StepNumber = disclaimerRequestSignatureModel.StepNumber;
                ViewBag.TrackIsOrdered = vacationsRequestModel.TrackIsOrdered;
                LookupRepository vacTypesRepository = new LookupRepository(ConnectionString, CurrentLanguage);
                // Fills the vacation type list that only the vacation branch of the view uses.
                ViewBag.VacationTypes = vacTypesRepository.GetVacationTypeSearch(false, true, false);
            }


            // The comment-mandatory flags come from the disclaimer request type settings whichever
            // branch ran above.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // The form model holds only the identifying ids and the existing signature files; the
            // approval choice and comment come back from the user on POST.
            DisclaimerRequestSignatureModel model = new DisclaimerRequestSignatureModel
            {
                DisclaimerRequestSignatureCode = id,
                RequestCode = (int)requestId,
                RequestTypeId = (int)requestTypeId,
                RequestSignaturesFiles = disclaimerRequestSignatureModel.RequestSignaturesFiles

    };
            // Ajax and full-page requests get the same view with the same model.
            if (Request.IsAjaxRequest())
            {
                return View(model);
            }
            return View(model);
        }

        #region Save
        /// <summary>
        /// Returns false and sets errorMessage when a signature may not be stored. The chosen
        /// status and comment are checked first; then the stored signature row is checked to make
        /// sure it is still the caller's turn. The first failing rule decides the message.
        /// </summary>
        private bool validateSaveSignature(DisclaimerRequestSignatureModel dto, ref string errorMessage)
        {
            // A rejection without a comment fails only when the disclaimer type's settings make a
            // refusal comment mandatory, and those settings are re-read from the database on each
            // call.
            if (dto.Approved == (byte)SignatureStatus.Rejected && dto.SignatureComment.IsNullOrEmpty())
            {
                var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var commentRequired = requestTypeRepository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (commentRequired)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)SignatureStatus.Approved && dto.SignatureComment.IsNullOrEmpty())
            {
                // An approval without a comment is checked the same way against the
                // approval-comment setting.
                var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var commentRequired = requestTypeRepository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (commentRequired)
                {
                    errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)SignatureStatus.RejectWithInverse && dto.SignatureComment.IsNullOrEmpty())
            {
                // RejectWithInverse always needs a comment, whatever the type settings say.
                errorMessage = WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)SignatureStatus.Pending)
            {
                // Pending is never accepted as an action; this branch is reached for Pending
                // whether or not a comment was given.
                errorMessage = WFCommonRes.ApprovedActionCantBePending;
                return false;
            }
            // The turn and owner checks use the stored row, not the posted values.
            var repository = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var signature = repository.GetById(dto.DisclaimerRequestSignatureCode);

            // The POST Save stores Turn = 1 with each signature, so a second submission of the
            // same signature stops here.
            if (signature.Turn == 1) // actionTaken
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (signature.Turn == 2) // notTurnsForSigature
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            else if (signature.UserCode != CurrentUser.UserCode) // userNotSignatureThisRequest
            {
                // A signature that is pending but assigned to another user is refused, even when
                // the posted model carries that user's code.
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }


            // Any other Turn value passes once the stored user code matches the caller.
            return true;
        }

        /// <summary>
        /// Stores a batch of signatures. Each row is checked, stamped, saved in its own transaction
        /// scope and queued for mail. A failing row marks the batch as having errors and processing
        /// moves on to the next row. The response is false only when a single-row batch fails.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<DisclaimerRequestSignatureModel>))]
        public ActionResult Save(List<DisclaimerRequestSignatureModel> lstRequestSignatureModel)
        {
            // Access is checked by this numeric function code before anything is read.
            if (!CheckAuthorization(3292)) return View(UnAuthorized);
            // These holders are declared outside the loop. Each keeps the last request model
            // loaded, until a later row of the same kind replaces it, and every queued entry
            // carries both references.
            ResignationRequestModel resignationRequestModel = null;
            CombinedVacationsRequestModel vacationsRequestModel = null;
            // oldSignatures is filled only when auditing is on; it is the before-image for the log
            // threads.
            List<DisclaimerRequestSignatureModel> oldSignatures = new List<DisclaimerRequestSignatureModel>();
            // Each successful row adds one entry here. Firebase reads the newest entry during the
            // loop, and the email thread reads the whole list afterwards.
            var disclaimerSendMailLst = new List<DisclaimerSendMailThread>();
            // messageFrom keeps the most recent failure message; it is shown only when a
            // single-row batch fails.
            bool hasError = false;
            string messageFrom = string.Empty;

            // The disclaimer type settings are read once and decide about emails and mobile
            // notifications for every row.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            var repository = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var resignationRequestRepository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
            var vacationsRequestRepository = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            bool valid = false;

            // The snapshot is taken before any save, keyed by the submitted request codes, so the
            // log can compare before and after.
            if (AppSettings.AuditingDataEnabled)
                oldSignatures.AddRange(repository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.RequestCode).ToList()));

            // One Pending row rejects the whole batch before anything is written.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)SignatureStatus.Pending))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // The last step of the track is the highest StepNumber among the request's
                    // signatures. For steps 1, 2 and 3, a signer on step 3 is on the final step.
                    // An empty list makes Max throw, and a signature code missing from the list
                    // makes StepNumber throw on null. Both land in the catch and count as a row
                    // error.
                    var allSignatures = repository.GetAll(model.RequestCode);
                    int maxStepNumber = allSignatures.Select(x => x.StepNumber).Max();
                    int approverStepNumber = allSignatures.FirstOrDefault(x => x.DisclaimerRequestSignatureCode == model.DisclaimerRequestSignatureCode).StepNumber;

                    if (model.Approved != (byte)SignatureStatus.Pending)
                    {
                        // A row that fails validation skips saving, notifications and attachments.
                        valid = validateSaveSignature(model, ref messageFrom);
                        if (!valid)
                        {
                            hasError = true;
                            continue;
                        }

                        // The timestamp is converted to the client's time; SignatureTime uses a
                        // 24-hour HH:mm:ss string, and the Hijri date is computed from the same
                        // value.
                        DateTime currentDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SignatureDate = currentDateTime;
                        model.SignatureTime = currentDateTime.ToString("HH:mm:ss");
                        model.SignatureDateHijri =  DateUtilities.ConvertDateToHijri(currentDateTime,0);
                        model.UserCode = CurrentUser.UserCode;
                        // Setting Turn to 1 is what makes a repeat submission fail the
                        // validation's action-taken rule.
                        model.Turn = 1; // actionTaken

                        var approvedStatus = 0;
                        long signId = 0;
                        valid = false;
                        // Nothing is kept unless Complete is called before the scope is disposed.
                        // A row that fails the after-track recipient check therefore has its saved
                        // signature rolled back.
                        using (TransactionScope sc = new TransactionScope(TransactionScopeOption.Required))
                        {
                            // The returned value is later passed on as the next user id, and
                            // signId as the next signature id, for notifications.
                            approvedStatus = repository.SaveSignature(model, out signId);
                            // A positive OperationResult from the repository is the only success
                            // signal for the save.
                            if (repository.OperationResult > 0)
                            {
                                valid = true;
                                // Request type id 7 loads the resignation parent; any other id
                                // loads the combined vacations parent. The model is read after the
                                // save, so it shows the new state.
                                if (model.RequestTypeId == 7)
                                {
                                    resignationRequestModel = resignationRequestRepository.GetById(model.RequestCode);
                                }
                                else
                                {
                                    vacationsRequestModel = vacationsRequestRepository.GetDetailsById(model.RequestCode);
                                }

                                // The check only runs when this signer holds the highest step and
                                // the type sends email. Then every user type configured for
                                // after-track mail must resolve to an employee.
                                if (maxStepNumber == approverStepNumber && requestType.SendEmailNotification)
                                {
                                    int? TrackCode=0;
                                    int RequestUserCode=0;
                                    string resignationRequeseDate = "";
                                    if (model.RequestTypeId == 7)
                                    {
                                        TrackCode = resignationRequestModel.DisclaimerTrackCode;
                                        RequestUserCode = resignationRequestModel.EmployeeCode;
                                        resignationRequeseDate = resignationRequestModel.ResignationDate.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        TrackCode = vacationsRequestModel.DisclaimerTrackCode;
                                        RequestUserCode = vacationsRequestModel.EmployeeId;
                                    }
                                    // A request with no disclaimer track code looks up track 0.
                                    TrackModel trackModel = trackRepository.GetById(TrackCode.GetValueOrDefault());
                                    if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrackToUserTypes))
                                    {
                                        EmployeeModel currentUser = employeeRepository.GetEmployeeByUserType(0, 15, CurrentUser.UserCode, "", "");
                                        // The setting is a comma-separated list of user type ids,
                                        // for example "3,5" becomes [3, 5]. int.Parse throws on an
                                        // empty or non-numeric entry, and that is handled as a row
                                        // error.
                                        List<int> usersId = trackModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                        foreach (var item in usersId)
                                        {
                                            var mailTo = employeeRepository.GetEmployeeByUserType(RequestUserCode, item, null, "", "");
                                            // A missing recipient fails the row unless the track
                                            // allows skipping. The loop still checks the remaining
                                            // types, so messageFrom ends with the same message.
                                            if (mailTo == null && !trackModel.SkippSendEmailAfterTrack)
                                            {
                                                messageFrom = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                                                valid = false;
                                            }
                                        }
                                    }

                                    

                                }
                                // Only a row that is still valid is queued for mail and committed.
                                if (valid)
                                {
                                    // The step number is read for the new signature id while the
                                    // scope is still open.
                                    var stepNumber = repository.GetSignatureStepNumber(signId);
                                    var disMailThreadInstance = new DisclaimerSendMailThread();
                                    disMailThreadInstance.resignationRequestModel = resignationRequestModel;
                                    disMailThreadInstance.vacationRequestModel = vacationsRequestModel;
                                    disMailThreadInstance.RequestSignatureModel = model;
                                    disMailThreadInstance.NextUserId = approvedStatus; //next user Id
                                    disMailThreadInstance.NextSignId = signId;
                                    disMailThreadInstance.StepNumber = stepNumber;
                                    // The link is always built for the disclaimer request type and
                                    // this row's request code.
                                    disMailThreadInstance.SignatureLink = GetSignatureLink(RequestTypeInt, model.RequestCode);
                                    disclaimerSendMailLst.Add(disMailThreadInstance);
                                    // Complete marks the scope so the save commits when the using
                                    // block disposes it.
                                    sc.Complete();
                                }
                
                                // Firebase Notification
                                if (valid && requestType.IsMobile)
                                {
                                    // Only the entry just queued is pushed, taken with GetRange of
                                    // the last item. Request type 7 uses the resignation variant,
                                    // 11 uses the vacation variant, and any other id sends no
                                    // push.
                                    if (model.RequestTypeId == 7)
                                        SendFirebaseNotification(disclaimerSendMailLst.GetRange(disclaimerSendMailLst.Count - 1, 1));
                                    if (model.RequestTypeId == 11)
                                        SendFirebaseNotificationVac(disclaimerSendMailLst.GetRange(disclaimerSendMailLst.Count - 1, 1));
                                }
                            }
                        }
                        // Failing the save or the recipient check marks the batch as having
                        // errors, but the row still goes on to its attachments.
                        if (!valid)
                            hasError = true;
                    }
                    // Attachments are saved for every row that reached this point, whether or not
                    // its signature was committed. Rows skipped by validation or stopped by an
                    // exception do not save attachments.
                    SaveWorkflowSignatureAttachments(model.RequestSignaturesFiles, approverStepNumber, model.RequestCode, (RequestType)RequestTypeInt);
                }
                catch (Exception ex)
                {
                    // An exception in one row is logged and the loop goes on with the next row.
                    hasError = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                        "Save Disclaimer Request Signature Error");
                }
            }
            // Only a one-row batch reports failure. For example, a batch of three with one bad row
            // still returns true with the partial-success message.
            if (hasError && lstRequestSignatureModel.Count ==1)
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(messageFrom) ? ValidationMessageRes.SaveFailed : messageFrom));

            // The hub is told about the disclaimer request type after the loop, even when some
            // rows failed.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (AppSettings.AuditingDataEnabled)
            {
                // A logging pass starts for every submitted model of type 7 or 11, and each pass
                // gets the full snapshot.
                foreach (DisclaimerRequestSignatureModel model in lstRequestSignatureModel)
                {
                    if (model.RequestTypeId == 7)
                        LogDataLstSave(oldSignatures);
                    if (model.RequestTypeId == 11)
                        LogDataLstSaveVacation(oldSignatures);
                }
            }

            // Emails are sent after the loop, only for the queued successful rows, and on a
            // background thread.
            if (requestType.SendEmailNotification)
                SendMailInThread(disclaimerSendMailLst);

            // With errors in a multi-row batch, the result is still true, but the message says
            // some rows failed.
            if (hasError)
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            else
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
        }

        /// <summary>
        /// Builds one notification object, fills its per-item fields from each entry's resignation
        /// model, picks a template and sends it on a background thread. Request-bound values are
        /// copied before the thread starts.
        /// </summary>
        private void SendFirebaseNotification(List<DisclaimerSendMailThread> disclaimerSendMailLst)
        {
            var firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            // dataThread holds the connection and user details the thread needs for error logging.
            var dataThread = GetSendEmailDataThread();

            Thread bgThread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                try
                {
                // When no template branch matches an item, it keeps the template code of the item
                // before it; the first item starts at 0.
                int lastNotificationTemplateCode = 0;
                foreach (var item in disclaimerSendMailLst)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.resignationRequestModel.CreatedBy;
                    firebaseNotification.EmployeeCode = item.resignationRequestModel.EmployeeCode;
                    firebaseNotification.RequestDate = item.resignationRequestModel.CreationDate;
                    // The cast of the nullable track code throws when it is null, and the thread's
                    // catch logs that error.
                    firebaseNotification.TrackCode = (int)item.resignationRequestModel.DisclaimerTrackCode;
                    firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode;
                    // With no next user and Approved not 2, the final-approval template is used.
                    // With a next user, Approved 1 selects the approve template and 2 the reject
                    // template. Approved 2 selects the reject template even when there is no next
                    // user.
                    if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = MobileNotificationTemplate.DisclaimerRequestFinalApprove;
                    }
                    else if (item.RequestSignatureModel.Approved == 1)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = MobileNotificationTemplate.DisclaimerRequestApprove;
                    }
                    else if (item.RequestSignatureModel.Approved == 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = MobileNotificationTemplate.DisclaimerRequestReject;
                    }


                    // While a next signer exists the push reports Pending; otherwise it reports
                    // the signer's own Approved value.
                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                    {
                        RequestId = item.RequestSignatureModel.RequestCode,
                        SignatureId = item.NextSignId,
                        StepNumber = item.StepNumber,
                        RequestStatus = (item.NextUserId > 0 ? (byte)SignatureStatus.Pending : item.RequestSignatureModel.Approved),
                        RequestType = RequestTypeInt
                    };
                    // The same notification object is reused, so each item overwrites the fields
                    // set by the one before it.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.resignationRequestModel, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            }));
            bgThread.IsBackground = true;
            bgThread.Start();
        }


        /// <summary>
        /// Fills the mobile template for a resignation parent. The template is picked by the
        /// notification template code and request type, and both language bodies are rendered with
        /// the disclaimer fields.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(ResignationRequestModel resignationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString,firebaseNotification.CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(resignationRequest.EmployeeCode);
            EmployeeModel signatoryEmployee = empRepository.GetEmployeeByUserType(0, 15, firebaseNotification.CurrentUserCode, "", "");

            EmployeeModel receiverUser;
            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(resignationRequest.EmployeeCode);
            MobileNotificationTemplateRepository templateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            // The template is chosen by the notification template code set by the caller and the
            // request type.
            MobileNotificationTemplateModel mobileTemplateModel = templateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            // The resignation date, as yyyy-MM-dd, fills the disclaimer date field.
            var requestDate = resignationRequest.ResignationDate.ToString("yyyy-MM-dd");

            // A next user id of 0 means no further signer, so the requesting employee becomes the
            // receiver.
            if (firebaseNotification.NextUserId != 0)
            {
                receiverUser = empRepository.GetEmployeeByUserType(0, 15, firebaseNotification.NextUserId, "", "");
            }
            else
            {
                receiverUser = employee;
            }
            var fields = GetTemplateFields(firebaseNotification.SignatureLink, requestDate, signatoryEmployee, receiverUser, employee);
            // Both the English and Arabic bodies are rendered with the same field values.
            mobileTemplateModel.Body = mobileTemplateModel.Body.RazorParse(fields);
            mobileTemplateModel.Arabic_Body = mobileTemplateModel.Arabic_Body.RazorParse(fields);
            return mobileTemplateModel;
        }


        /// <summary>
        /// Maps employee details into the template fields. A null signatory or receiver gives empty
        /// names, but employee must not be null.
        /// </summary>
        private static DisclaimerRequestFields GetTemplateFields(string signatureLink, string disclaimerDate, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {
            DisclaimerRequestFields fields = new DisclaimerRequestFields();
            fields.EmployeeName = employee.English_Name;
            fields.EmployeeNameAr = employee.Arabic_Name;
            fields.DepartmentName = employee.DepartmentName;
            fields.DepartmentNameAr = employee.DepartmentNameAr;
            fields.SectionName = employee.SectionName;
            fields.SectionNameAr = employee.SectionNameAr;
            fields.DisclaimerDate = disclaimerDate;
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
        /// Does the same job as SendFirebaseNotification for vacation parents. The employee,
        /// creator and date come from the entry's vacation model, using EmployeeId, AddBy and
        /// AddDate.
        /// </summary>
        private void SendFirebaseNotificationVac(List<DisclaimerSendMailThread> disclaimerSendMailLst)
        {
            var firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            var dataThread = GetSendEmailDataThread();

            Thread bgThread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                try
                {
                int lastNotificationTemplateCode = 0;
                foreach (var item in disclaimerSendMailLst)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.vacationRequestModel.AddBy;
                    firebaseNotification.EmployeeCode = item.vacationRequestModel.EmployeeId;
                    firebaseNotification.RequestDate = item.vacationRequestModel.AddDate;
                    // As in the resignation variant, a null track code makes this cast throw and
                    // the catch logs it.
                    firebaseNotification.TrackCode = (int)item.vacationRequestModel.DisclaimerTrackCode;
                    firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode;
                    if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = MobileNotificationTemplate.DisclaimerRequestFinalApprove;
                    }
                    else if (item.RequestSignatureModel.Approved == 1)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = MobileNotificationTemplate.DisclaimerRequestApprove;
                    }
                    else if (item.RequestSignatureModel.Approved == 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = MobileNotificationTemplate.DisclaimerRequestReject;
                    }
                    // Each item's template is rendered from its vacation model before sending, and
                    // the shared object is reused for the next item.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequestVac(item.vacationRequestModel, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            }));
            bgThread.IsBackground = true;
            bgThread.Start();
        }

        /// <summary>
        /// Vacation counterpart of GetNotificationFieldForRequest; only the source of the employee
        /// and the date differ.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequestVac(CombinedVacationsRequestModel vacationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(vacationRequest.EmployeeId);
            EmployeeModel signatoryEmployee = empRepository.GetEmployeeByUserType(0, 15, firebaseNotification.CurrentUserCode, "", "");

            EmployeeModel receiverUser;
            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(vacationRequest.EmployeeId);
            MobileNotificationTemplateRepository templateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel mobileTemplateModel = templateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            // A missing FromDate falls back to DateTime's default, which formats as 0001-01-01.
            var requestDate = vacationRequest.FromDate.GetValueOrDefault().ToString("yyyy-MM-dd");

            if (firebaseNotification.NextUserId != 0)
            {
                receiverUser = empRepository.GetEmployeeByUserType(0, 15, firebaseNotification.NextUserId, "", "");
            }
            else
            {
                receiverUser = employee;
            }
            var fields = GetTemplateFields(firebaseNotification.SignatureLink, requestDate, signatoryEmployee, receiverUser, employee);
            mobileTemplateModel.Body = mobileTemplateModel.Body.RazorParse(fields);
            mobileTemplateModel.Arabic_Body = mobileTemplateModel.Arabic_Body.RazorParse(fields);
            return mobileTemplateModel;
        }

        #region Send mail Methods
        /// <summary>
        /// For each queued entry, sends emails on one background thread. Mail goes to the
        /// requesting employee and the next signer if there is one. Mail also goes to the creator
        /// on a rejection or final approval, when the creator is not that employee. When
        /// DisclaimerDepartmentApproval is 1, the track's after-track recipients and its fixed
        /// address are mailed as well.
        /// </summary>
        private void SendMailInThread(List<DisclaimerSendMailThread> disclaimerSendMailLst)
        {
            // Connection data is captured before the thread starts, and every repository inside
            // the thread is built from it.
            var dataThread = GetSendEmailDataThread();
            Thread bgThread = new Thread(new ParameterizedThreadStart((object t) =>
            {

                EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                // The signing user is looked up once and used as the signatory in every email.
                var currentUser = empRepository.GetEmployeeByUserType(0, 15, dataThread.UserCode, "", "");
                TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                LookupRepository lookupRepository = new LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                foreach (var oldSignAndEntity in disclaimerSendMailLst)
                {
                    int RequestUserCode = 0;
                    int? TrackCode;
                    string resignationRequeseDate = "";
                    int signerUserCode = 0;
                    byte? disclaimerDepartmentApproval;

                    var requestSignatureModel = oldSignAndEntity.RequestSignatureModel;

                    // Request type id 7 reads the resignation model; any other id reads the
                    // vacation model. signerUserCode is the request creator, taken from CreatedBy
                    // or AddBy.
                    if (requestSignatureModel.RequestTypeId == 7)
                    {
                        var model = oldSignAndEntity.resignationRequestModel;
                        RequestUserCode = model.EmployeeCode;
                        TrackCode = model.DisclaimerTrackCode;
                        resignationRequeseDate = model.ResignationDate.ToString("yyyy-MM-dd");
                        signerUserCode = model.CreatedBy;
                        disclaimerDepartmentApproval = model.DisclaimerDepartmentApproval;

                    }
                    else
                    {
                        var model = oldSignAndEntity.vacationRequestModel;
                        RequestUserCode = model.EmployeeId;
                        TrackCode = model.DisclaimerTrackCode;
                        signerUserCode = model.AddBy;
                        disclaimerDepartmentApproval = model.DisclaimerDepartmentApproval;
                        resignationRequeseDate = model.FromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
                    }
                    // The value tested is the one loaded after the save, so it reflects this
                    // signature.
                    if (disclaimerDepartmentApproval == 1)
                    {
                        TrackModel trackModel = trackRepo.GetById(TrackCode.GetValueOrDefault());
                        if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrackToUserTypes))
                        {
                            // The list is parsed the same way as in Save, and a bad entry throws
                            // here on the background thread.
                            List<int> usersIdArray = trackModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                            foreach (var item in usersIdArray)
                            {
                                // User types with no matching employee are skipped here, while
                                // Save refuses the row for them unless the track allows skipping.
                                var requestEmployee = empRepository.GetEmployeeByUserType(RequestUserCode, item, null, "", "");
                                if (requestEmployee != null)
                                {
                                    // Passing the track's template code makes MailBody use that
                                    // template instead of the status template.
                                    var emailTemplate = MailBody(RequestUserCode, resignationRequeseDate, requestSignatureModel.Approved, currentUser, requestEmployee, empRepository, emailTemplateRepo, trackModel.EmailUserTypeAfterTrackTemplateCode);
                                    SendMail(requestEmployee, emailTemplate, TrackCode.GetValueOrDefault(), requestSignatureModel.RequestCode, dataThread);
                                }
                            }
                        }
                        // SendEmailAfterTrack is used as a plain address; a blank EmployeeModel
                        // carries it with no name, and the body uses an empty receiver.
                        if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrack))
                        {
                            EmployeeModel emailToEmailAdd = new EmployeeModel();
                            var emailBody = MailBody(RequestUserCode, resignationRequeseDate, requestSignatureModel.Approved, currentUser, null, empRepository, emailTemplateRepo, null);
                            emailToEmailAdd.EMail = trackModel.SendEmailAfterTrack;
                            SendMail(emailToEmailAdd, emailBody, TrackCode.GetValueOrDefault(), requestSignatureModel.RequestCode, dataThread);
                        }
                    }



                    // The requesting employee gets a mail for every queued entry.
                    var employee = empRepository.GetEmpMiniInfo(RequestUserCode);
                    var mailEmployee = MailBody(RequestUserCode, resignationRequeseDate, requestSignatureModel.Approved, currentUser, employee, empRepository, emailTemplateRepo);
                    SendMail(employee, mailEmployee, TrackCode.GetValueOrDefault(), requestSignatureModel.RequestCode, dataThread);

                    // The next signer's mail passes 0 as the status, so MailBody uses whichever
                    // status case equals 0.
                    if (oldSignAndEntity.NextUserId != 0)
                    {//all request that have next users the we need to send email to the next user to sign
                        var nextUserData = empRepository.GetEmployeeByUserType(0, 15, oldSignAndEntity.NextUserId, "", "");
                        var mailNextUser = MailBody(RequestUserCode, resignationRequeseDate, 0, currentUser, nextUserData, empRepository, emailTemplateRepo);
                        SendMail(nextUserData, mailNextUser, TrackCode.GetValueOrDefault(), requestSignatureModel.RequestCode, dataThread);
                    }
                    // The requesting employee's user id is compared with the creator, so the
                    // creator is not mailed twice.
                    var userId=empRepository.GetUserIdByEmployeeCode(RequestUserCode);
                    // For example, when the employee's user id is 40 and the creator is 40, no
                    // extra rejection mail is sent. When the creator is 12, user 12 also gets the
                    // rejection mail, as does any creator when the employee has no user id.
                    if(requestSignatureModel.Approved == 2 && (!userId.HasValue || signerUserCode != userId.Value)) // if rejected and not the request creator
                    {
                        var sigUserData = empRepository.GetEmployeeByUserType(0, 15, signerUserCode, "", "");
                        var mailToSig = MailBody(RequestUserCode, resignationRequeseDate, requestSignatureModel.Approved, currentUser, sigUserData, empRepository, emailTemplateRepo);
                        SendMail(sigUserData, mailToSig, TrackCode.GetValueOrDefault(), requestSignatureModel.RequestCode, dataThread);
                    }
                    // The creator gets the approval mail only when department approval is 1 and
                    // this signature is an approval, with the same not-the-employee rule.
                    if ((disclaimerDepartmentApproval == 1 && requestSignatureModel.Approved == 1) && (!userId.HasValue || signerUserCode != userId.Value)) // if finally approved and not the request creator
                    {
                        var sigUserData = empRepository.GetEmployeeByUserType(0, 15, signerUserCode, "", "");
                        var mailToSig = MailBody(RequestUserCode, resignationRequeseDate, requestSignatureModel.Approved, currentUser, sigUserData, empRepository, emailTemplateRepo);
                        SendMail(sigUserData, mailToSig, TrackCode.GetValueOrDefault(), requestSignatureModel.RequestCode, dataThread);
                    }
                }
            }));
            bgThread.IsBackground = true;
            bgThread.Start();
        }

        #endregion

        #region Logging

        /// <summary>
        /// Logs the change to resignation-parent signatures on a background thread. For each
        /// distinct request code in the snapshot, it pairs every current signature with its
        /// snapshot entry and logs the request's department approval when it is non-zero.
        /// </summary>
        private void LogDataLstSave(List<DisclaimerRequestSignatureModel> oldSignatures)
        {
            // The request, user and connection strings are copied before the thread starts, so the
            // thread does not read them from the controller.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var requestRepo = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
            ResignationRequestSignatureRepository repository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var repoDisclaimer = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Distinct request codes keep each request to one comparison even when several of its
            // signatures were in the snapshot.
            List<int> disclaimerRequestIdLst = oldSignatures.Select(x => x.RequestCode).Distinct().ToList();

            List<LoggingModel> logs = new System.Collections.Generic.List<LoggingModel>();

            Thread bgThread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                foreach (var id in disclaimerRequestIdLst)
                {
                    // The department approval is read after the save. It is logged as a change
                    // from 0 to its current value.
                    byte? oldDepartmentApproval = requestRepo.GetById(id).DisclaimerDepartmentApproval;
                    var oldResignationSignatures = repository.GetAll(id);
                    var newSignatures = repoDisclaimer.GetAll(id);
                    foreach (var newEntity in newSignatures)
                    {
                        // Single requires exactly one snapshot entry per current signature code;
                        // the snapshot came from GetAllByIdz over the submitted request codes.
                        var oldEntity = oldSignatures.Single(p => p.DisclaimerRequestSignatureCode == newEntity.DisclaimerRequestSignatureCode);
                        logs.Add(new LoggingModel()
                        {
                            Remarks = "Updating Disclaimer request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب إخلاءالطرف ",
                            AuditType = AuditTypes.Edit,
                            OldEntity = oldEntity,
                            NewEntity = newEntity
                        });
                    }

                    if (oldDepartmentApproval != 0)
                    {
                        logs.Add(new LoggingModel()
                        {
                            Remarks = "Updating Disclaimer request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب إخلاءالطرف ",
                            AuditType = AuditTypes.Edit,
                            OldEntity = new ResignationRequestModel { ResignationRequestCode = id, DisclaimerDepartmentApproval = 0 },
                            NewEntity = new ResignationRequestModel { ResignationRequestCode = id, DisclaimerDepartmentApproval = oldDepartmentApproval }
                        });
                    }

                }

                // LogAsync is called only when there is at least one entry.
                if (logs.Count > 0)
                    LogAsync(request, userCode, SystemMenus.ResignationRequestSignature, logs, connectionString,
                             loggingConnectionString);
            }));
            bgThread.IsBackground = true;
            bgThread.Start();
        }

        /// <summary>
        /// The vacation counterpart of LogDataLstSave; the request-level entry stores the vacation
        /// id, and UnitNumber is set to the request code.
        /// </summary>
        private void LogDataLstSaveVacation(List<DisclaimerRequestSignatureModel> oldSignatures)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            VacationRequestSignatureRepository repository = new VacationRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var repositoryVacation = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            var repoDisclaimer = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            List<int> disclaimerRequestIdLst = oldSignatures.Select(x => x.RequestCode).Distinct().ToList();
            Thread bgThread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                List<LoggingModel> logs = new System.Collections.Generic.List<LoggingModel>();

                foreach (var id in disclaimerRequestIdLst)
                {
                    // The request is read through GetByIdForLog after the save, so its department
                    // approval is the new value.
                    var oldRequestModel = repositoryVacation.GetByIdForLog(id);
                    byte? oldDepartmentApproval = repositoryVacation.GetByIdForLog(id).DisclaimerDepartmentApproval;
                    var newSignatures = repoDisclaimer.GetAll(id);
                    foreach (var newEntity in newSignatures)
                    {
                        var oldEntity = oldSignatures.Single(p => p.DisclaimerRequestSignatureCode == newEntity.DisclaimerRequestSignatureCode);
                        logs.Add(new LoggingModel()
                        {
                            Remarks = "Updating Disclaimer request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب إخلاءالطرف ",
                            AuditType = AuditTypes.Edit,
                            OldEntity = oldEntity,
                            NewEntity = newEntity
                        });
                    }

                    // A non-zero department approval is logged as a change from 0, with the
                    // request code kept in UnitNumber.
                    if (oldRequestModel.DisclaimerDepartmentApproval != 0)
                    {
                        logs.Add(new LoggingModel()
                        {
                            Remarks = "Updating Disclaimer request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب إخلاءالطرف ",
                            AuditType = AuditTypes.Edit,
                            OldEntity = new CombinedVacationsRequestModel { VacationRequestId = oldRequestModel.VacationRequestId, UnitNumber = id, DisclaimerDepartmentApproval = 0 },
                            NewEntity = new CombinedVacationsRequestModel { VacationRequestId = oldRequestModel.VacationRequestId, UnitNumber = id, DisclaimerDepartmentApproval = oldRequestModel.DisclaimerDepartmentApproval }
                        });
                    }

                }
                if (logs.Count > 0)
                    LogAsync(request, userCode, SystemMenus.ResignationRequestSignature, logs, connectionString,
                             loggingConnectionString);
            }));
            bgThread.IsBackground = true;
            bgThread.Start();
        }
        #endregion

        /// <summary>
        /// Chooses a template by signature status, or by the after-track template code when one is
        /// given. It then renders the body with the employee, signatory and receiver names, and may
        /// append the employee's name to the subject.
        /// </summary>
        private EmailTemplateModel MailBody(int employeeCode, string disclaimerDate, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            var employee = empRepository.GetEmpInfoForEmailTemplate(employeeCode);
            var result = new EmailTemplateModel();

            // A status with no matching case leaves result as a new EmailTemplateModel.
            switch (emptype)
            {
                case (byte)RequestSigsStatus.InProgress:
                    // An employee with no level code looks templates up with level 0.
                    result = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateAction.DisclaimerRequestResignationOperations, employee.LevelCode ?? 0, null);
                    break;
                case (byte)RequestSigsStatus.FinalApproved:
                    result = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateAction.DisclaimerRequestResignationApproval, employee.LevelCode ?? 0, null);
                    break;

                case (byte)RequestSigsStatus.Rejected:
                    result = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateAction.DisclaimerRequestResignationrejected, employee.LevelCode ?? 0, null);
                    break;
            }
            // A given after-track template code replaces whatever template the status switch
            // chose.
            if (afterTrackEmailTemplateCode != null)
            {
                result = emailTemplateRepo.GetById((int)afterTrackEmailTemplateCode);
            }
            DisclaimerRequestFields fields = new DisclaimerRequestFields();
            fields.EmployeeName = employee.English_Name;
            fields.EmployeeNameAr = employee.Arabic_Name;
            fields.DepartmentName = employee.DepartmentName;
            fields.DepartmentNameAr = employee.DepartmentNameAr;
            fields.SectionName = employee.SectionName;
            fields.SectionNameAr = employee.SectionNameAr;
            fields.DisclaimerDate = disclaimerDate;
            fields.PositionName = employee.PositionName;
            fields.PositionNameAr = employee.PositionNameAr;
            fields.EmployeeCode = employee.EmployeeCode.ToString();
            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            fields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            // Only the body is rendered through Razor; the subject is changed only by the append
            // step below.
            result.Body = result.Body.RazorParse(fields);

            // ArEmpName appends the Arabic name and EnEmpName the English name after a space. So a
            // subject of X with EnEmpName becomes X, a space, then the English name. Any other
            // code appends only the space.
            if (result.SubjectAppendCode != null)
            {
                string detailEmployee = string.Empty;
                switch ((SubjectAppendItems)result.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArEmpName:
                        detailEmployee = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnEmpName:
                        detailEmployee = employee.English_Name;
                        break;
                }
                result.Subject = result.Subject + " " + detailEmployee;
            }

            return result;
        }

        /// <summary>
        /// Wraps the single recipient in a list and sends the template's subject and body under the
        /// disclaimer request type, along with the track and request id.
        /// </summary>
        private void SendMail(EmployeeModel employee,
                                EmailTemplateModel emailTemplate,
                                int trackId, long DisclaimerRequestId,
                                SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> employeeLst = new List<EmployeeModel>() { employee };
            SendMailWithEmbeddedImagesAsync((RequestType)RequestTypeInt, trackId,
                                            employeeLst, null, null, emailTemplate.Subject,
                                    emailTemplate.Body, DisclaimerRequestId, dataThread);
        }

        #endregion
    }
}
