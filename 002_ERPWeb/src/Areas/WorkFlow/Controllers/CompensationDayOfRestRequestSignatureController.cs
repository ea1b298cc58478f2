/*
 * Runs the signer's side of compensation requests for a day of rest: the inbox page, the paged
 * list of requests, the single-signature form, and saving one or many approve or refuse decisions.
 * The POST Save checks each row, writes its signature inside a transaction, may start
 * final-approval signatures, and records one CompensationRequestForADayOfRestSendMailThread per
 * saved row. After the loop, that list is the only thing handed to the senders: push notifications
 * and e-mails each run on their own background thread, and audit logging does the same from a
 * snapshot of the old signatures. E-mail and push text are built by MailBody,
 * GetEmailTemplateForRequest and GetNotificationFieldForRequest, which fill a
 * CompensationRequestDayFields object (two of them through GetTemplateFields) and Razor-parse the
 * template.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Models;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using BLL.Common;
using System.Web;
using System.Security.Policy;
using ERPWeb.Helper;
using SST.Integration;
using Models.Training;
using BLL.Logging;
using System.Transactions;
using NodaTime;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// CheckAuthorization, ConnectionString, CurrentUser, CurrentLanguage, GetClientDateTime and
    /// the mail and notification helpers are not declared in this class. They are used unqualified,
    /// so they come from WorkFlowBaseController.
    /// </summary>
    public class CompensationDayOfRestRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// RequestTypeEnum and RequestTypeInt are the same department-stage request type, one as
        /// the enum and one as its int. Final-approval mail, links and push use
        /// RequestType.CompensationRequestFinalDayRest instead.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.CompensationRequestForADayOfRest;
        const int RequestTypeInt = (int)RequestType.CompensationRequestForADayOfRest;

        #region Index
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Without the inbox permission the action returns the UnAuthorized view, not an HTTP
            // error, and nothing is loaded.
            if (!CheckAuthorization(Operations.InboxCompensationRequestForADayOfRest)) return View(UnAuthorized);
            // The request type row supplies the two comment-mandatory flags for the view.
            // ValidateSaveSignature reads the same settings again from the repository when saving,
            // so the flags shown here do not decide the server check.
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepo.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.AllowanceType = CommonHelper.GetAllowanceType();
            // ViewBag.RequestId is set only when a request id arrives, so the view can tell a
            // plain inbox visit from one opened for a given request.
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }
            return View();
        }
        #endregion

        #region Read
        /// <summary>
        /// The grid pages through a list cached in TempData. The database is queried only for page
        /// 1 or an explicit search, and later pages reuse that cached list.
        /// </summary>
        public ActionResult CompensationRequestForADayOfRest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            if (request.Page == 1 || isSearch == true)
            {
                // The signer filter is always overwritten with the logged-in user, whatever the
                // client sent, so the list holds only requests waiting on the current user.
                searchModel.SrchUserId = CurrentUser.UserCode;
                CompensationRequestForADayOfRestSignatureRepository repo = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["CompensationRequestForADayOfRestSignatures"] = repo.GetCompensationRequestForADayOfRestByUser(searchModel);
            }

            // Peek reads the cached list without marking it for removal, so the next page request
            // still finds it. A plain TempData index read would drop it after this request.
            List<CompensationRequestForADayOfRestModel> data = TempData.Peek("CompensationRequestForADayOfRestSignatures") as List<CompensationRequestForADayOfRestModel>;

            // Kendo applies the grid's paging, sorting and filtering to the in-memory list, then
            // returns it as JSON. AllowGet lets the grid read it with a GET.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (!CheckAuthorization(Operations.SaveCompensationRequestForADayOfRestSignature)) return View(UnAuthorized);
            // Both ids arrive encrypted in the URL. Each is decrypted before conversion, and
            // Convert throws if the decrypted text is not numeric.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            CompensationRequestForADayOfRestSignatureRepository repository = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
            var requestModel = repository.GetCompensationRequestForADayOfRestById(requestId);
            ViewBag.requestModel = requestModel;

            CompensationRequestForADayOfRestSignatureRepository repositorySig = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
            // A second repository instance loads the signature row itself. Only its StepNumber is
            // carried into the form model.
            var sig = repositorySig.GetById(id);

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(requestModel.EmployeeCode);

            // The employee's image is the only awaited call. Everything else in this action runs
            // synchronously.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            // The track is always read with Languages.English, whatever the current language. Only
            // its IsOrdered flag reaches the view, as ViewBag.TrackIsOrdered.
            TrackRepository trackRepo = new TrackRepository(ConnectionString, Languages.English);
            TrackModel track = trackRepo.GetById(requestModel.TrackCode);
            ViewBag.TrackIsOrdered = track.IsOrdered;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // The form model starts with just the two ids and the step number. The decision and
            // comment come back from the user through the POST Save.
            return View(new CompensationRequestForADayOfRestSignatureModel()
            {
                CompensationRequestForADayOfRestSignatureId = id,
                CompensationRequestForADayOfRestId = requestId,
                StepNumber = sig.StepNumber,
            });
        }
        /// <summary>
        /// Builds the completion mail for the final-approval recipients and is called only from
        /// SendMailInThread. Unlike MailBody, the template level and the names come from the
        /// request's employee (EmployeeCode), not from the user who created the record. The
        /// signatory is looked up from the employee code passed in.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(string signatureLinkFinal, CompensationRequestForADayOfRestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int currEmployeeCode)
        {
            var employeeData = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode);
            var signatoryEmployee = empRepository.GetEmployeeName(currEmployeeCode);

            // A missing LevelCode falls back to level 0 for the template lookup.
            EmailTemplateModel body = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employeeData.LevelCode ?? 0);
            string receiverUserNameAr;
            string receiverUserNameEn;

            // With several recipients the greeting names are the fixed words for "all" (Arabic and
            // English). With one, it uses that recipient's names. The caller checks that the list
            // is not empty first, so index 0 exists.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }

            CompensationRequestDayFields fields = new CompensationRequestDayFields()
            {
                EmployeeName = employeeData.English_Name,
                EmployeeNameAr = employeeData.Arabic_Name,
                DepartmentName = employeeData.DepartmentName,
                DepartmentNameAr = employeeData.DepartmentNameAr,
                SectionName = employeeData.SectionName,
                SectionNameAr = employeeData.SectionNameAr,
                RequestDate = model.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLinkFinal
            };
            // RazorParse fills the template's placeholders from the fields object and replaces the
            // stored body with the result.
            body.Body = body.Body.RazorParse(fields);
            // When a subject-append code is set, the owner's Arabic or English name is added to
            // the subject after a space. Example: subject "Request approved" with the English-name
            // code becomes "Request approved Ali". A code matching neither case leaves
            // subjectAppend empty, so only a trailing space is added.
            if (body.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)body.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.RequestOwnerArabicName:
                        subjectAppend = employeeData.Arabic_Name;
                        break;
                    case SubjectAppendItems.RequestOwnerEnglishName:
                        subjectAppend = employeeData.English_Name;
                        break;
                }

                body.Subject = body.Subject + " " + subjectAppend;
            }

            return body;
        }


        /// <summary>
        /// JsonFilter deserializes the posted JSON into the list parameter. Each element is one
        /// signature decision, and a batch may cover many requests.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<CompensationRequestForADayOfRestSignatureModel>))]
        public ActionResult Save(List<CompensationRequestForADayOfRestSignatureModel> lstRequestSignatureModel)
        {
            if (!CheckAuthorization(Operations.SaveMultipleCompensationRequestForADayOfRestSignatures)) return View(UnAuthorized);
            // This list collects one entry for each row that saved successfully. It is the only
            // data passed to the push, e-mail and notification steps after the loop.
            List<CompensationRequestForADayOfRestSendMailThread> CompensationRequestForADayOfRestSendMailLst = new List<CompensationRequestForADayOfRestSendMailThread>();
            // Here status means failure: it becomes true as soon as any row fails validation,
            // fails to save, or throws.
            bool status = false;
            var message = string.Empty;

            CompensationRequestForADayOfRestSignatureRepository repo = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
            List<CompensationRequestForADayOfRestSignatureModel> oldSignatures = new List<CompensationRequestForADayOfRestSignatureModel>();
            EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            CompensationRequestForADayOfRestModel request = null;
            List<int> UserIdzForFinal = new List<int>();
            List<EmployeeModel> EmployeeMailingFinalList = new List<EmployeeModel>();
            // Signatures are captured before any save so the audit log can compare old and new
            // values. They are fetched by request id, so every signature of each request is
            // included.
            if (AppSettings.AuditingDataEnabled)
            {
                oldSignatures.AddRange(repo.GetAllByIdz(lstRequestSignatureModel.Select(x => x.CompensationRequestForADayOfRestId).ToList()));
            }

            // A single row left pending (Approved 0) rejects the whole batch before anything is
            // written.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
            }

            // Rows are handled one by one, each in its own transaction. A failing row is counted
            // and skipped, and the rest continue.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int nextUserId = 0;
                    bool result = false;
                    long nextSignId = 0;
                    // Both final-approval lists are recreated for each row. Save fills them by
                    // ref, and each row's send record keeps references to its own lists.
                    UserIdzForFinal = new List<int>();
                    EmployeeMailingFinalList = new List<EmployeeModel>();

                    result = ValidateSaveSignature(model, ref message);
                    if (result)
                    {
                        // The signature time is the client's local time derived from UTC. It is
                        // stored three ways: as a date, as an HH:mm:ss string, and as a Hijri
                        // date.
                        DateTime signDateCurrent = GetClientDateTime(DateTime.UtcNow);
                        model.SignatureDate = signDateCurrent;
                        model.SignatureTime = signDateCurrent.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(signDateCurrent, 0);
                        // Turn 1 marks this signature as acted on. ValidateSaveSignature rejects
                        // any later attempt on a row with Turn 1.
                        model.Turn = 1;
                        // The signer is always recorded as the logged-in user, whatever the posted
                        // model contained.
                        model.UserId = CurrentUser.UserCode;

                        // Saving the signature, running the track check and creating the final
                        // signatures all share this scope. If Complete is not reached, for example
                        // because a check set result to false or an exception was thrown, disposal
                        // rolls all of it back.
                        using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required))
                        {
                            // SaveSignature returns the next signer's user id, or 0 when none
                            // follows. The out parameter gives the id of that next signature row.
                            nextUserId = repo.SaveSignature(model, out nextSignId);
                            if (repo.OperationResult > 0)
                            {
                                result = true;

                                // The request is reloaded with all its signatures after the save.
                                // The step comparison in CheckSendEmailAfterTrackToUserType and
                                // the DepartmentApproval test below need the updated state.
                                request = repo.GetRequestWithSigById(model.CompensationRequestForADayOfRestId);

                                // When e-mail is enabled, the after-track check can set result to
                                // false and supply the message. That stops Complete, so this row's
                                // signature is rolled back.
                                if (requestType.SendEmailNotification) CheckSendEmailAfterTrackToUserType(ref message, empRepo, trackRepo, request, model, ref result);
                                // A department status of 1 on a request that has a final-approval
                                // track creates its final signatures. The same call fills the
                                // mailing list and the user-id list used later for the final mail
                                // and push.
                                if (request.DepartmentApproval == 1 && request.FinalApprovalTrackCode > 0)
                                {
                                    result = repo.SaveCompensationRequestFinalSignatures(request, true, ref message, ref EmployeeMailingFinalList, ref UserIdzForFinal);
                                }
                            }

                            if (result)
                            {
                                // The step number is read for the next signature row, not for the
                                // one just signed, because push notifications point the next
                                // signer at that row.
                                var stepNumber = repo.GetSignatureStepNumber(nextSignId);
                                CompensationRequestForADayOfRestSendMailThread compensationRequestForADayOfRestSendMail = new CompensationRequestForADayOfRestSendMailThread();
                                compensationRequestForADayOfRestSendMail.CompensationRequestForADayOfRest = request;
                                compensationRequestForADayOfRestSendMail.RequestSignatureModel = model;
                                compensationRequestForADayOfRestSendMail.NextUserId = nextUserId;
                                compensationRequestForADayOfRestSendMail.NextSignId = nextSignId;
                                compensationRequestForADayOfRestSendMail.StepNumber = stepNumber;
                                // This flag is true only when this save started final approval.
                                // Push sending uses it together with
                                // DepartmentApproval to decide on the final-approval notification.
                                compensationRequestForADayOfRestSendMail.CompensationforADayofRestFinalRequired = request.DepartmentApproval == 1 && request.FinalApprovalTrackCode > 0;
                                compensationRequestForADayOfRestSendMail.UserIdzForFinal = UserIdzForFinal;
                                compensationRequestForADayOfRestSendMail.EmployeeMailingFinalList = EmployeeMailingFinalList;

                                // Two links are kept for each request: one to the department
                                // signature screen and one to the final-approval screen. Both are
                                // keyed by the request id, with 0 when the id is null.
                                compensationRequestForADayOfRestSendMail.SignatureLink = GetSignatureLink((int)RequestType.CompensationRequestForADayOfRest, request.CompensationRequestForADayOfRestId.GetValueOrDefault());
                                compensationRequestForADayOfRestSendMail.SignatureLinkFinal = GetSignatureLink((int)RequestType.CompensationRequestFinalDayRest, request.CompensationRequestForADayOfRestId.GetValueOrDefault());

                                CompensationRequestForADayOfRestSendMailLst.Add(compensationRequestForADayOfRestSendMail);

                                transaction.Complete();
                            }
                        }
                    }
                    // Only rows whose result ended false, or that threw, count as failures.
                    // Everything after the loop still runs for the rows that succeeded.
                    if (!result) status = true;

                }
                catch (Exception ex)
                {
                    // The exception is logged and the row counts as failed. Its transaction scope
                    // was disposed without Complete, so its writes are rolled back.
                    status = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Compensation Request For A Day Of Rest Signature Error", false);
                }
            }

            // A failed single-row save returns the specific message, or SaveFailed when there is
            // none, and sends nothing. A batch with several rows always reports success. Example:
            // 3 rows with 1 failure returns true and SaveSuccessWithEmailAndErrorinSomeRows, and
            // the senders still run for the other two.
            if (status == true && lstRequestSignatureModel.Count == 1)
            {
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));
            }
            else
            {
                // Push notifications go out only for request types marked IsMobile.
                if (requestType.IsMobile)
                    SendFirebaseNotification(CompensationRequestForADayOfRestSendMailLst);

                StartWorkFlowHub(RequestType.CompensationRequestForADayOfRest);
                if (AppSettings.AuditingDataEnabled)
                {
                    // Audit logging receives the pre-save snapshot and reads the current state
                    // again on its own thread.
                    LogDataLstSave(oldSignatures);
                }

                // E-mail sending is controlled by the request type's SendEmailNotification flag,
                // the same flag that decided whether the after-track check ran inside the loop.
                if (requestType.SendEmailNotification)
                    SendMailInThread(CompensationRequestForADayOfRestSendMailLst);
                if (status == true)
                {
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
                }
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
            }
        }
        /// <summary>
        /// Comment rules come first, then the signature's state. Approved 2 without a comment fails
        /// only when refusal comments are mandatory for this request type, and Approved 1 only when
        /// approval comments are. Approved 3 always needs a comment, and 0 is never accepted. The
        /// signature row itself must then have a Turn other than 1 or 2 and belong to the current
        /// user.
        /// </summary>
        private bool ValidateSaveSignature(CompensationRequestForADayOfRestSignatureModel dto, ref string errorMessage)
        {
            // The refusal check is a separate if. The approve, 3 and 0 cases form their own
            // else-if chain below, which also covers a refusal that already has a comment.
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                // The mandatory flag is read from the database on each call, once for each row
                // that triggers this branch.
                bool mandatory = requestTypeRepo.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (mandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            if (dto.Approved == 1 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool mandatory = requestTypeRepo.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (mandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }

            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == 0)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            CompensationRequestForADayOfRestSignatureRepository repo = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
            var signature = repo.GetById(dto.CompensationRequestForADayOfRestSignatureId);
            // Turn 1 means someone already acted on this signature, and Turn 2 means the signature
            // is not yet this signer's turn. Only other Turn values go on to the ownership check.
            if (signature.Turn == 1)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (signature.Turn == 2)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            else if (signature.UserId != CurrentUser.UserCode)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Runs only when the signature being saved is at the highest step of the department track
        /// and the request has no final-approval track. It then checks that each user type listed
        /// on the track resolves to an employee of the request's owner. If one does not and the
        /// track does not allow skipping, it sets status to false and the message. Example: with
        /// steps 1, 2 and 3, signing step 3 on a request with no final track triggers the check.
        /// </summary>
        private void CheckSendEmailAfterTrackToUserType(ref string message, EmployeeRepository empRepository, TrackRepository trackRepo, CompensationRequestForADayOfRestModel request, CompensationRequestForADayOfRestSignatureModel requestSignatureModel, ref bool status)
        {
            int MAXStepNumber = request.CompensationRequestForADayOfRestSignatures.Select(x => x.StepNumber).Max();
            int ThisStepNumber = request.CompensationRequestForADayOfRestSignatures.FirstOrDefault(x => x.CompensationRequestForADayOfRestSignatureId == requestSignatureModel.CompensationRequestForADayOfRestSignatureId).StepNumber;

            if (MAXStepNumber == ThisStepNumber && request.FinalApprovalTrackCode.GetValueOrDefault() == 0)
            {
                TrackModel track = trackRepo.GetById(request.TrackCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    EmployeeModel employeeCreator = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, CurrentUser.UserCode);
                    // The track stores user types as comma-separated integers, for example "3,5".
                    // An entry that is not an integer makes int.Parse throw, and Save's per-row
                    // catch logs it and counts the row as failed.
                    var listUserTypesOnTrack = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                    foreach (int userType in listUserTypesOnTrack)
                    {
                        EmployeeModel employee = empRepository.GetEmployeeByUserType(request.EmployeeCode, userType);
                        // The loop does not stop at the first missing type. Later types may set
                        // the same message again, but status is never set back to true.
                        if (employee == null && !track.SkippSendEmailAfterTrack)
                        {
                            message = Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                            status = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends every mail for the saved rows on one background thread. Values from the request
        /// context are captured into dataThread before the thread starts, and the worker reads
        /// connection strings, language and user codes only from that snapshot. An exception logs
        /// and stops the remaining items of the whole batch.
        /// </summary>
        private void SendMailInThread(List<CompensationRequestForADayOfRestSendMailThread> CompensationRequestForADayOfRestSendMailLst)
        {
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            var thread = new Thread(delegate ()
            {
                try
                {
                    EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    // currEmployee is the signer, looked up from the current user's code. It is
                    // used as the signatory in every template built below.
                    var currEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, dataThread.UserCode);
                    TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    List<EmployeeModel> employees = new List<EmployeeModel>();
                    foreach (var item in CompensationRequestForADayOfRestSendMailLst)
                    {
                        CompensationRequestForADayOfRestModel request = item.CompensationRequestForADayOfRest;
                        CompensationRequestForADayOfRestSignatureModel requestSignatureModel = item.RequestSignatureModel;
                        // currEmployeeCode is the employee code of the user who created the
                        // request, RecordAddBy, not of the signer.
                        var currEmployeeCode = empRepository.GetEmployeeCodeByUserId(request.RecordAddBy);

                        string signatureLink = item.SignatureLink;
                        string signatureLinkFinal = item.SignatureLinkFinal;

                        // A department status of 1 sends the track's after-track mails. User types
                        // are resolved against the creator's employee code, and every mail uses
                        // the track's after-track template code, so the status-based template
                        // choice in MailBody is replaced.
                        if (request.DepartmentApproval == 1) //send template to users after finish tack
                        {
                            TrackModel track = trackRepo.GetById(request.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                var listUserTypesOnTrack = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (int userType in listUserTypesOnTrack)
                                {
                                    EmployeeModel employee = empRepository.GetEmployeeByUserType(currEmployeeCode, userType);

                                    if (employee != null)
                                    {
                                        EmailTemplateModel emailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved, currEmployee, employee, empRepository, emailTemplateRepo, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(employee, emailTemplate, request.TrackCode, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);
                                    }
                                }
                            }

                            // A fixed address stored on the track receives the after-track mail
                            // too. The receiver passed to MailBody is null, so the greeting names
                            // in that mail are empty.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel employee = new EmployeeModel();
                                EmailTemplateModel emailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved, currEmployee, null, empRepository, emailTemplateRepo);

                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplate, request.TrackCode, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);
                            }
                        }

                        // emp and creatorEmployee are the same lookup; both resolve the
                        // user who created the request.
                        var emp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, request.RecordAddBy);

                        var creatorEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, request.RecordAddBy);
                        // Every saved row sends the creator a mail chosen by the action taken.
                        var creatorMailBody = MailBody(signatureLink, request, requestSignatureModel.Approved, currEmployee, creatorEmployee, empRepository, emailTemplateRepo);
                        //------------------------------------send mail to creator-----------------------
                        SendMail(creatorEmployee, creatorMailBody, request.TrackCode, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);

                        // When another signer follows, that user gets the waiting template: the
                        // action value 0 falls to MailBody's waiting case.
                        if (item.NextUserId != 0)
                        {
                            var nextEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, item.NextUserId);
                            var nextUserMailBody = MailBody(signatureLink, request, 0, currEmployee, nextEmployee, empRepository, emailTemplateRepo);
                            SendMail(nextEmployee, nextUserMailBody, request.TrackCode, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);
                        }
                        // usersInLevel is the user id mapped back from the creator's employee
                        // code. The refusal and approval mails below go out only when it differs
                        // from RecordAddBy.
                        var usersInLevel = empRepository.GetUserIdByEmployeeCode(currEmployeeCode);

                        if (requestSignatureModel.Approved == (int)ApprovalStatus.Reject && request.RecordAddBy != usersInLevel)
                        {
                            var refusalMailBody = MailBody(signatureLink, request, requestSignatureModel.Approved, currEmployee, emp, empRepository, emailTemplateRepo);
                            SendMail(emp, refusalMailBody, request.TrackCode, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);
                        }

                        if (request.DepartmentApproval == 1 && requestSignatureModel.Approved == 1 && request.RecordAddBy != usersInLevel)
                        {
                            var approvalMailBody = MailBody(signatureLink, request, requestSignatureModel.Approved, currEmployee, emp, empRepository, emailTemplateRepo);
                            SendMail(emp, approvalMailBody, request.TrackCode, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);
                        }

                        // The mailing list is non-empty only when this save created final-approval
                        // signatures. The completion mail goes to all of those recipients as a
                        // single final-approval-type message.
                        if (item.EmployeeMailingFinalList.Any())
                        {
                            EmailTemplateModel mailBodyForFinal = GetEmailTemplateForRequest(signatureLinkFinal, request, EmailTemplateCodes.CompletionApprovalCompensationRequestForADayOfRest, item.EmployeeMailingFinalList, empRepository, emailTemplateRepo, dataThread.CurrEmployeeCode);
                            SendMailWithEmbeddedImagesAsync(RequestType.CompensationRequestFinalDayRest, request.FinalApprovalTrackCode.GetValueOrDefault(), item.EmployeeMailingFinalList, null, null, mailBodyForFinal.Subject, mailBodyForFinal.Body, request.CompensationRequestForADayOfRestId.GetValueOrDefault(), dataThread);
                        }

                        // An in-app workflow notification reaches the creator when the department
                        // status is 1 or 2 and the creator has a user id.
                        if ((request.DepartmentApproval == 1 || request.DepartmentApproval == 2) && creatorEmployee.UserId > 0)
                        {
                            var notificationMailBody = MailBody(signatureLink, request, requestSignatureModel.Approved, currEmployee, emp, empRepository, emailTemplateRepo);
                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)request.CompensationRequestForADayOfRestId, notificationMailBody, creatorEmployee.UserId.GetValueOrDefault(), dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });

            // As a background thread, it does not keep the process alive. Mail still in progress
            // can be cut off when the application shuts down.
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Builds audit entries per distinct request: each current signature is paired with its
        /// pre-save copy, and the department status and final signatures are added. The
        /// repositories and the log context are created on the request thread, and the database
        /// reads happen on the worker thread.
        /// </summary>
        private void LogDataLstSave(List<CompensationRequestForADayOfRestSignatureModel> oldSignatures)
        {
            LogDataThread logDataThread = GetLogDataThread();
            CompensationRequestForADayOfRestRepository requestRepo = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
            CompensationRequestForADayOfRestSignatureRepository repo = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
            CompensationRequestFinalDayRestSignatureRepository finalRepository = new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);
            // Distinct matters because the snapshot holds one entry for every signature of a
            // request. Without it, the same request would be logged once per signature.
            List<long> CompensationRequestForADayofRestIdLst = oldSignatures.Select(x => x.CompensationRequestForADayOfRestId).Distinct().ToList();

            var thread = new Thread(delegate ()
            {
                try
                {
                    List<CompensationRequestForADayOfRestModel> CompensationRequestForADayOfRests = requestRepo.GetRequestWithSignByRequestIdz(CompensationRequestForADayofRestIdLst);
                    List<CompensationRequestFinalDayRestSignatureModel> listCompensationRequestFinalDayRestSignatures = finalRepository.GetAllFinalByRequestIdz(CompensationRequestForADayofRestIdLst);
                    List<LoggingModel> lstLogging = new List<LoggingModel>();
                    foreach (var CompensationRequestForADayOfRestId in CompensationRequestForADayofRestIdLst)
                    {
                        var CompensationRequestForADayOfRest = CompensationRequestForADayOfRests.FirstOrDefault(p => p.CompensationRequestForADayOfRestId == CompensationRequestForADayOfRestId);
                        List<CompensationRequestForADayOfRestSignatureModel> newSignatures = CompensationRequestForADayOfRest.CompensationRequestForADayOfRestSignatures;
                        List<CompensationRequestFinalDayRestSignatureModel> finalSignatures = listCompensationRequestFinalDayRestSignatures.Where(p => p.CompensationRequestForADayOfRestId == CompensationRequestForADayOfRestId).ToList();
                        foreach (var newEntity in newSignatures)
                        {
                            // Single requires exactly one old copy for each current signature. If
                            // none or several match, it throws, the catch below logs the error,
                            // and no audit entries are written for the batch.
                            var oldSignature = oldSignatures.Single(p => p.CompensationRequestForADayOfRestSignatureId == newEntity.CompensationRequestForADayOfRestSignatureId);
                            lstLogging.Add(new LoggingModel()
                            {
                                Remarks = "Updating Compensation Request For ADay Of Rest Id Signatures",
                                RemarksAr = "تعديل اعتمادات طلب نعويض عن يوم راحه ",
                                AuditType = AuditTypes.Edit,
                                OldEntity = oldSignature,
                                NewEntity = newEntity
                            });
                        }
                        // Any non-pending department status is logged as a change from 0 to the
                        // current value. The old entity is built here rather than taken from the
                        // database.
                        if (CompensationRequestForADayOfRest.DepartmentApproval != (byte)ApprovalStatus.Pending)
                        {
                            lstLogging.Add(new LoggingModel()
                            {
                                Remarks = "Updating Compensation Request For ADay Of Rest Id Signatures",
                                RemarksAr = "تعديل اعتمادات طلب نعويض عن يوم راحه ",
                                AuditType = AuditTypes.Edit,
                                OldEntity = new CompensationRequestForADayOfRestModel() { CompensationRequestForADayOfRestId = CompensationRequestForADayOfRestId, DepartmentApproval = 0 },
                                NewEntity = new CompensationRequestForADayOfRestModel() { CompensationRequestForADayOfRestId = CompensationRequestForADayOfRestId, DepartmentApproval = CompensationRequestForADayOfRest.DepartmentApproval }
                            });

                        }
                        // Final signatures are logged as additions with no old entity, whether or
                        // not they existed before this save.
                        foreach (var newEntity in finalSignatures)
                        {
                            lstLogging.Add(new LoggingModel()
                            {
                                Remarks = "Updating CompensationRequestForADayOfRest Final Signatures",
                                RemarksAr = "  تعديل اعتمادات طلب تعويض الراحة النهائى",
                                AuditType = AuditTypes.Add,
                                OldEntity = null,
                                NewEntity = newEntity
                            });
                        }
                    }
                    //---------------------------Log Update Multiple---------------------------------  

                    if (lstLogging.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.CompensationRequestForADayOfRestSignature, lstLogging, logDataThread.ConnectionString, logDataThread.LoggingConnectionString, logDataThread.AppConnectionString, logDataThread.BranchId);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Log Data Error From Menu:CompensationRequestForADayOfRestSignature", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Picks the template from the action value: waiting (0, and any other such as a return),
        /// approved or refused. The after-track template code, when given, replaces that choice.
        /// Template level and subject name always come from the request creator.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, CompensationRequestForADayOfRestModel requestModel, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            var employeeData = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, requestModel.RecordAddBy);
            EmailTemplateModel body = new EmailTemplateModel();
            switch (emptype)
            {
                case (byte)UserTypesMsg.Waiting:
                default:
                    body = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.WaitingCompensationRequestForADayOfRest, employeeData.LevelCode ?? 0);
                    break;
                case (byte)UserTypesMsg.Approved:
                    body = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.ApprovalCompensationRequestForADayOfRest, employeeData.LevelCode ?? 0);
                    break;
                case (byte)UserTypesMsg.Reject:
                    body = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.DisapprovalCompensationRequestForADayOfRest, employeeData.LevelCode ?? 0);
                    break;
            }

            if (afterTrackEmailTemplateCode.HasValue)
            {
                body = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }

            // The creator supplies the employee fields. A null signatory or receiver, as in the
            // fixed-address case, gives empty names.
            CompensationRequestDayFields fields = GetTemplateFields(signatureLink, requestModel, signatoryEmployee, receiverUser, employeeData);

            body.Body = body.Body.RazorParse(fields);
            if (body.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)body.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.RequestOwnerArabicName:
                        subjectAppend = employeeData.Arabic_Name;
                        break;
                    case SubjectAppendItems.RequestOwnerEnglishName:
                        subjectAppend = employeeData.English_Name;
                        break;
                }

                body.Subject = body.Subject + " " + subjectAppend;
            }

            return body;
        }
        /// <summary>
        /// Wraps one recipient in a list and sends under the department-stage request type. The
        /// track id and request id go along with it.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long compensationRequestForADayofRestId, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> lstEmployee = new List<EmployeeModel>()
            {
                employee
            };
            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, trackId, lstEmployee, null, null, emailTemplate.Subject, emailTemplate.Body, compensationRequestForADayofRestId, dataThread);
        }

        /// <summary>
        /// Sends a push for each saved row and, where final approval just started, a second push
        /// for the final stage, all on one background thread. The two notification models are
        /// created once on the request thread and changed item by item in the worker, so every
        /// field read for a send must be set inside the loop.
        /// </summary>
        private void SendFirebaseNotification(List<CompensationRequestForADayOfRestSendMailThread> compensationForADayofRestSendMailLst)
        {
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;

            FirebaseNotificationCommenModel firebaseNotificationFinal = new FirebaseNotificationCommenModel();
            firebaseNotificationFinal.RequestType = (int)RequestType.CompensationRequestFinalDayRest;
            firebaseNotificationFinal.ConnectionString = ConnectionString;
            firebaseNotificationFinal.CurrentLanguage = CurrentLanguage;
            firebaseNotificationFinal.CurrentUserCode = CurrentUser.UserCode;
            SendEmailDataThread dataThread = GetSendEmailDataThread();
            var thread = new Thread(delegate ()
            {
                try
                {
                // lastNotificationTemplateCode carries the last chosen code into the next item. It
                // is the default when none of the branches below matches, and it is 0 for the
                // first item.
                int lastNotificationTemplateCode = 0;
                foreach (var item in compensationForADayofRestSendMailLst)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.CompensationRequestForADayOfRest.RecordAddBy;
                    firebaseNotification.EmployeeCode = item.CompensationRequestForADayOfRest.EmployeeCode;
                    firebaseNotification.RequestDate = item.CompensationRequestForADayOfRest.RecordAddDate;
                    firebaseNotification.TrackCode = item.CompensationRequestForADayOfRest.TrackCode;
                    firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode;
                    // No next signer means the department track is complete. This is checked
                    // before the action, so completion wins over approve, but not over refuse.
                    if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = (int)NotificationTemplateCodes.RequestFinalApprovalComplete;
                    }
                    else if (item.RequestSignatureModel.Approved == 1)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = (int)NotificationTemplateCodes.RequestFinalApproval;
                    }
                    else if (item.RequestSignatureModel.Approved == 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode = (int)NotificationTemplateCodes.RequestFinalRefused;
                    }

                    // Request status is Pending while another signer follows. Otherwise it is the
                    // action taken, the Approved value.
                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                    {
                        RequestId = item.CompensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                        SignatureId = item.NextSignId,
                        StepNumber = item.StepNumber,
                        RequestStatus = item.NextUserId > 0 ? (byte)ApprovalStatus.Pending : item.RequestSignatureModel.Approved,
                        RequestType = RequestTypeInt

                    };
                    firebaseNotification.SignatureLink = item.SignatureLink;
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.CompensationRequestForADayOfRest, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification); //not as Thread (Faster)


                    // The final-stage push goes out only when this save created final signatures
                    // and the department status is 1. It points at the request's first final
                    // signature.
                    if (item.CompensationforADayofRestFinalRequired && item.CompensationRequestForADayOfRest.DepartmentApproval == 1)
                    {
                        CompensationRequestFinalDayRestSignatureRepository repo = new CompensationRequestFinalDayRestSignatureRepository(firebaseNotificationFinal.ConnectionString, firebaseNotificationFinal.CurrentLanguage);
                        long FinalSignId = repo.GetFinalSignatureIdForNotificationFirstSign(item.CompensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());
                        firebaseNotificationFinal.NextUserId = item.NextUserId;
                        firebaseNotificationFinal.RequestType = (int)RequestType.CompensationRequestFinalDayRest;
                        firebaseNotificationFinal.TrackCode = item.CompensationRequestForADayOfRest.FinalApprovalTrackCode.GetValueOrDefault();
                        firebaseNotificationFinal.MailingList = item.EmployeeMailingFinalList;
                        firebaseNotificationFinal.UserIdz = item.UserIdzForFinal;
                        // Before the branches run, both models' codes are reset to the carried
                        // code. The branches then pick FinalRequestPending or
                        // FinalRequestRejected, and that choice also becomes the carried code for
                        // the next item's department push.
                        firebaseNotificationFinal.NotificationTemplateCode = firebaseNotification.NotificationTemplateCode = lastNotificationTemplateCode;

                        if (item.NextUserId == 0)
                        {
                            firebaseNotificationFinal.NotificationTemplateCode = lastNotificationTemplateCode = (int)NotificationTemplateCodes.FinalRequestPending;
                        }
                        else if (item.RequestSignatureModel.Approved == 1)
                        {
                            firebaseNotificationFinal.NotificationTemplateCode = lastNotificationTemplateCode = (int)NotificationTemplateCodes.FinalRequestPending;
                        }
                        else if (item.RequestSignatureModel.Approved == 2)
                        {
                            firebaseNotificationFinal.NotificationTemplateCode = lastNotificationTemplateCode = (int)NotificationTemplateCodes.FinalRequestRejected;
                        }
                        firebaseNotificationFinal.SignatureLink = item.SignatureLinkFinal;
                        firebaseNotificationFinal.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.CompensationRequestForADayOfRest, firebaseNotificationFinal);
                        firebaseNotificationFinal.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                        {
                            RequestId = item.CompensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                            SignatureId = FinalSignId,
                            StepNumber = 1,
                            RequestType = (int)RequestType.CompensationRequestFinalDayRest

                        };

                        // base. calls the base controller's single-notification sender. This
                        // class's private SendFirebaseNotification of the same name takes a list.
                        base.SendFirebaseNotification(firebaseNotificationFinal);
                    }

                }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }

            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Loads the push template for the model's notification code and request type, then fills
        /// both the English and Arabic bodies. The recipient is the next signer when NextUserId is
        /// set, otherwise the request's employee. The signatory is the user in CurrentUserCode.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(CompensationRequestForADayOfRestModel compensationforadayOfRestRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);

            var employeeData = empRepository.GetEmpInfoForEmailTemplate(compensationforadayOfRestRequest.EmployeeCode);
            var signatoryEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, firebaseNotification.CurrentUserCode);
            var employeeMiniData = empRepository.GetEmpMiniInfo(compensationforadayOfRestRequest.EmployeeCode);

            MobileNotificationTemplateRepository notificationrepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var body = notificationrepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            EmployeeModel emailToEmployee;

            if (firebaseNotification.NextUserId != 0)
            {
                emailToEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Creator, firebaseNotification.NextUserId);

            }
            else
            {
                emailToEmployee = employeeData;

            }
            CompensationRequestDayFields fields = GetTemplateFields(firebaseNotification.SignatureLink, compensationforadayOfRestRequest, signatoryEmployee, emailToEmployee, employeeData);

            body.Body = body.Body.RazorParse(fields);
            body.Arabic_Body = body.Arabic_Body.RazorParse(fields);

            return body;
        }

        /// <summary>
        /// The employee argument supplies the name, department and section fields and must not be
        /// null. A null signatory or receiver gives empty names. The request date is formatted as
        /// yyyy-MM-dd.
        /// </summary>
        private static CompensationRequestDayFields GetTemplateFields(string signatureLink, CompensationRequestForADayOfRestModel compensationforadayOfRestRequest, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {
            var fields = new CompensationRequestDayFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = compensationforadayOfRestRequest.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                SignatureLink = signatureLink
            };
            return fields;
        }

        #endregion
    }
}
