/*
 * Handles a loan-request approver's part of the workflow: it lists the requests awaiting the
 * current user's signature, opens one request for signing, and saves one or more signature
 * replies. The POST Save validates each row, writes it inside its own transaction, and queues a
 * LoanSendMailThread item for every row that commits. After the loop, that queue feeds background
 * threads that send Firebase pushes, emails and in-app notifications, and a separate thread writes
 * audit entries that compare the pre-save signature snapshot with the reloaded rows. MailBody and
 * GetNotificationFieldForRequest both fill templates through GetTemplateFields, so emails and
 * mobile notifications share the same field set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Threading;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using BLL.Personal;
using BLL.Common;
using Models.Personal;
using ERPWeb.Helper;
using BLL.Base;
using System.Transactions;
using LoanRequestRes = Models.WorkFlow.Resources.LoanRequestRes;
using Models.Base;
using Models.Common;
using Models.Base.Resources;
using System.Threading.Tasks;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Controller for the loan-request signature screens. Every repository is built per call from
    /// ConnectionString and CurrentLanguage, so no repository state is shared between actions.
    /// </summary>
    public class LoanRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes the request type for every lookup in this controller; the int copy is used where
        /// repositories and notification models take a plain number.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.LoanRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Viewing the signature list needs its own menu permission, separate from the edit and
            // save permissions checked by the Save actions.
            if (!CheckAuthorization((int)SystemMenus.LoanRequestSignature))
                return View(UnAuthorized);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            // The request type's settings tell the view whether a comment is required when
            // refusing or approving, so the client can enforce the same rule that
            // ValidateSaveSignature checks on the server.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // When a request id arrives, for example from a signature link, it is passed on so the
            // view can focus on that request.
            if (requestId != null)
                ViewBag.RequestId = requestId;
            return View();
        }

        public ActionResult LoanRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The list is fetched from the repository only on page 1 or on an explicit search;
            // later pages reuse the cached list, so paging does not query the database again.
            if (request.Page == 1 || (isSearch.HasValue && isSearch.Value))
            {
                // The search is always narrowed to the logged-in user, whatever user id the client
                // sent.
                searchModel.SrchUserId = CurrentUser.UserCode;
                LoanRequestSignatureRepository repository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["LoanRequestSignatures"] = repository.GetLoanRequestByUser(searchModel);
            }
            // Peek reads the cached list without marking it for removal, so it is still there for
            // the next page request.
            List<LoanRequestModel> results = TempData.Peek("LoanRequestSignatures") as List<LoanRequestModel>;
            return Json(results.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult LoadDataInCard(RequestSearch searchModel)
        {
            // Card view of the same pending list; the user filter is forced here too, and TempData
            // is refreshed so a later grid page reads the same data.
            searchModel.SrchUserId = CurrentUser.UserCode;
            LoanRequestSignatureRepository repository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            TempData["LoanRequestSignatures"] = repository.GetLoanRequestByUser(searchModel);
            List<LoanRequestModel> dtoList = repository.GetLoanRequestByUser(searchModel);
            List<Dictionary<string, string>> dicList = new List<Dictionary<string, string>>();
            // Each request becomes one dictionary for the card partial. Keys such as "Code",
            // "EmpCode" and "RequestId" are fixed, while the other keys are localized resource
            // labels, so the card shows them as captions.
            dtoList.ToList().ForEach(p =>
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("Code", p.LoanRequestSignatureId.ToString());
                d.Add("EmpCode", p.EmployeeId.ToString());
                d.Add("EmpName", p.EmployeeName);
                d.Add(LoanRequestRes.LoanDateLabel, p.RequestDate.ToString("yyyy-MM-dd"));
                d.Add(LoanRequestRes.LoanTypeLabel, p.LoanType);
                d.Add(LoanRequestRes.LoanAmountLabel, p.LoanAmount.ToString());
                d.Add(LoanRequestRes.NumberOfInstallmentLabel, p.NumberOfInstallments.ToString());
                d.Add(LoanRequestRes.RequestDateLabel, p.RecordAddDate.ToString("yyyy-MM-dd"));
                d.Add(LoanRequestRes.TrackApprovalLabel, p.DepartmentApprovalName);
                // MainType 0 marks a normal request; any other value is shown as a cancellation
                // request.
                d.Add(Models.WorkFlow.Resources.WFCommonRes.Type,p.MainType == 0? Models.WorkFlow.Resources.WFCommonRes.Request: Models.WorkFlow.Resources.WFCommonRes.CanceledRequest);
                d.Add("RequestId", p.LoanRequestId.ToString());
                dicList.Add(d);
            }
            );

            // Cards are laid out four Bootstrap columns wide, with the edit and delete buttons
            // turned on.
            CardIndexModel obj = new CardIndexModel();
            obj.BootstrabColumnCardSize = 4;
            obj.IsShowDeleteButton = true;
            obj.IsShowEditButton = true;
            obj.DataDictionary = dicList;
            return PartialView("_CardSignatureIndexWF", obj);
        }
        /// <summary>
        /// Opens one signature for signing. Both ids arrive encrypted in the URL and are decrypted
        /// before use, so the view works with the numeric signature id and request id.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (!CheckAuthorization((int)SystemMenus.LoanRequestEditSignature))
                return View(UnAuthorized);
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            LoanRequestRepository requestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);
            var loanRequest = requestRepository.GetById(requestId);
            // Each split line's discount is its share of the loan amount: LoanPercentage 25 on a
            // LoanAmount of 10000 gives 0.25 × 10000 = 2500. A missing amount counts as 0, so
            // every share becomes 0.
            if (loanRequest.LoanRequestSplitDetail != null && loanRequest.LoanRequestSplitDetail.Count > 0)
            {
                loanRequest.LoanRequestSplitDetail.ForEach(p => p.DiscountValue = (p.LoanPercentage / 100d) * loanRequest.LoanAmount.GetValueOrDefault());
            }
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeInfo = empRepository.GetEmployeeInfo(loanRequest.EmployeeId);
            // The photo is fetched asynchronously and attached to the employee info before the
            // view reads it.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            SecurityUserRepository userRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Loads the user who recorded the request, so the view can show who filed it.
            ViewBag.RecordAddByModel = userRepo.GetById(loanRequest.RecordAddBy);
            LoanRequestSignatureRepository repositorySig = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var sig = repositorySig.GetById(id);

            // Defaults apply when the approver has no full rights over this employee; the total
            // salary is loaded and shown only when the employee is in the current user's
            // full-option list.
            ViewBag.TotalSalary = 0;
            ViewBag.ShowTotalSalary = false;

            if (CurrentUser.UserEmployeesFullOption.Contains(loanRequest.EmployeeId))
            {
                ViewBag.ShowTotalSalary = true;
                ViewBag.TotalSalary = requestRepository.GetTotalSalaryForEmployee(loanRequest.EmployeeId, loanRequest.LoanTypeCode.GetValueOrDefault());
            }
            // The track is read with English whatever the current language; only its IsOrdered
            // flag is used here.
            TrackRepository trackRepo = new TrackRepository(ConnectionString, Languages.English);
            TrackModel track = trackRepo.GetById(loanRequest.TrackCode);
            ViewBag.TrackIsOrdered = track.IsOrdered;
            ViewBag.LoanRequest = loanRequest;
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // Lookup lists for the view's calculation-number, month and year pickers;
            // GetNextYears(1) limits the year choices.
            ViewBag.CalculationNumbers = CommonHelper.GetCalculationNumber();
            ViewBag.Months = CommonHelper.GetMonths();
            ViewBag.Years = CommonHelper.GetNextYears(1);
            // The returned model carries only the ids, the signature's current step and the
            // request dates; the full request travels through ViewBag.LoanRequest.
            return View(new LoanRequestSignatureModel
            {
                LoanRequestSignatureId = id,
                LoanRequestId = requestId,
                StepNumber = sig.StepNumber,
                RecordAddDate = loanRequest.RecordAddDate,
                RequestDateHijri = loanRequest.RequestDateHijri,
            });
        }

        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<LoanRequestSignatureModel>))]
        public ActionResult Save(List<LoanRequestSignatureModel> lstRequestSignatureModel)
        {
            if (!CheckAuthorization((int)SystemMenus.LoanRequestSaveSignature))
                return View(UnAuthorized);

            // oldSignatures holds the pre-save snapshot for auditing, and loanRequestSendMails
            // collects one queued item per committed row for the notification threads started
            // after the loop.
            List<LoanRequestSignatureModel> oldSignatures = new List<LoanRequestSignatureModel>();
            LoanRequestModel LoanRequest = new LoanRequestModel();
            // Despite its name, this flag becomes true when any row fails validation, fails to
            // save, or throws; the responses at the end of the method read it that way.
            bool isAllOperationsSuccess = false;
            string message = string.Empty;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var currentUserEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.DirectManager, CurrentUser.UserCode);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            List<LoanSendMailThread> loanRequestSendMails = new List<LoanSendMailThread>();
            RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);

            LoanRequestRepository loanRequestRepo = new LoanRequestRepository(ConnectionString, CurrentLanguage);
            //signatures
            LoanRequestSignatureRepository repository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);

            // The whole batch is refused up front when any row still has no reply chosen.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RequestSignatureReply.None))
            {
                return Json(new { isOk = false, message = ValidationMessageRes.SelectAnotherOption });
            }

            // The snapshot has to be taken before the loop changes the rows; it covers every
            // signature of each request in the batch, keyed by the request ids.
            if (AppSettings.AuditingDataEnabled)
                oldSignatures.AddRange(repository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.LoanRequestId).ToList()));

            foreach (LoanRequestSignatureModel dto in lstRequestSignatureModel)
            {
                try
                {
                    if (dto.Approved != (byte)RequestSignatureReply.None)
                    {
                        int nextUserId = 0;
                        bool isSuccess = false;
                        long nextSignId = 0;
                        // Validation may set message; with several rows, the message left at the
                        // end is the one from the last row that set it.
                        isSuccess = ValidateSaveSignature(dto, ref message);
                        if (isSuccess)
                        {
                            // The signature is stamped with the client's local time, derived from
                            // UTC, and the same moment is also stored as a time string and a Hijri
                            // date.
                            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                            dto.SignatureDate = clientDateTime;
                            dto.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                            // Turn is set to TaskAction on the saved row; ValidateSaveSignature
                            // rejects any signature already at TaskAction, so a second submission
                            // of the same row fails.
                            dto.Turn = (byte)Tasks.TaskAction;
                            dto.UserId = CurrentUser.UserCode;
                            using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required))
                            {
                                // SaveSignature returns the next approver's user id (0 when none)
                                // and gives the next signature row's id through nextSignId;
                                // OperationResult above 0 is the only success signal read here.
                                nextUserId = repository.SaveSignature(dto, out nextSignId);
                                isSuccess = false;
                                if (repository.OperationResult > 0)
                                {
                                    isSuccess = true;
                                    // LoanRequest is reloaded for every saved row, so the queued
                                    // item carries the current request.
                                    LoanRequest = loanRequestRepo.GetLoanRequestWithSigById(dto.LoanRequestId);
                                    if (requestTypeModel.SendEmailNotification)
                                    {
                                        // On the last step this check can set isSuccess back to
                                        // false when a required after-track recipient is missing,
                                        // and then the saved signature is rolled back.
                                        CheckSendEmailAfterTrackToUserType(LoanRequest, ref message, empRepository,
                                            trackRepo, dto, ref isSuccess);
                                    }
                                }
                                // Complete is called only on success; otherwise the scope is
                                // disposed without it and TransactionScope rolls back the
                                // signature save.
                                if (isSuccess)
                                {
                                    // The step number belongs to the next signature row, and the
                                    // Firebase payload uses it to point the next approver at that
                                    // step.
                                    int stepNumber = repository.GetSignatureStepNumber(nextSignId);
                                    LoanSendMailThread sendEmail = new LoanSendMailThread();
                                    sendEmail.LoanRequest = LoanRequest;
                                    sendEmail.RequestSignatureModel = dto;
                                    sendEmail.NextUserId = nextUserId;
                                    sendEmail.NextSignId = nextSignId;
                                    sendEmail.StepNumber = stepNumber;
                                    sendEmail.SignatureLink = GetSignatureLink((int)RequestType.LoanRequest, LoanRequest.LoanRequestId?? 0);
                                    loanRequestSendMails.Add(sendEmail);
                                    trans.Complete();
                                }
                            }
                        }
                        // A row that fails validation, fails to save, or fails the recipient check
                        // marks the batch as partly failed.
                        if (!isSuccess)
                            isAllOperationsSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    // An exception affects only this row; it is logged and the loop goes on with
                    // the next row.
                    isAllOperationsSuccess = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Loan Request Signature Error");
                }
            }
            // A single-row save that failed returns the error, falling back to a generic failure
            // text when no specific message was set. With several rows the method never fails as a
            // whole: it notifies for the rows that committed and reports success, with a note if
            // some rows failed.
            if (isAllOperationsSuccess && lstRequestSignatureModel.Count == 1)
            {
                return Json(new { isOk = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
            else
            {
                // Each notification channel is gated by its own request-type setting, while the
                // workflow hub is always signalled so open screens can refresh.
                if (requestTypeModel.IsMobile)
                    SendFirebaseNotification(loanRequestSendMails);
                StartWorkFlowHub(RequestType.LoanRequest);
                if (AppSettings.AuditingDataEnabled)
                    LogDataLstSave(oldSignatures);
                if (requestTypeModel.SendEmailNotification)
                    SendMailInThread(loanRequestSendMails);
                if (isAllOperationsSuccess)
                {
                    return Json(new { isOk = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                    return Json(new { isOk = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

        /// <summary>
        /// Returns false and sets errorMessage for the first rule that fails. Comment rules come
        /// first: an empty comment on a refusal fails only when the request type makes it
        /// mandatory, while an empty comment on a return always fails. The stored signature's state
        /// is checked afterwards.
        /// </summary>
        private bool ValidateSaveSignature(LoanRequestSignatureModel dto, ref string errorMessage)
        {
            // The else-if chain means only one comment rule is checked per reply, chosen by the
            // reply value.
            if (dto.Approved == (byte)RequestSignatureReply.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool isMandatory = requestTypeRepository.CheckSignatureRefusedComentMandatory((int)RequestType.LoanRequest);
                if (isMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Return && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (int)RequestSignatureReply.None)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.ApprovedActionCantBePending;
                return false;
            }
            LoanRequestSignatureRepository signatureRepository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // The stored signature is reread instead of trusting the posted row, so its Turn and
            // UserId reflect the database.
            var requestSignature = signatureRepository.GetById(dto.LoanRequestSignatureId);

            // TaskAction means someone has already acted on this signature, and Done means it is
            // not waiting for action; either way the save is refused.
            if (requestSignature.Turn == (int)Tasks.TaskAction)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureActionTaken;
                return false;
            }
            if (requestSignature.Turn == (int)Tasks.Done)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            // Only the user the signature is assigned to may sign it.
            if (requestSignature.UserId != CurrentUser.UserCode)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingInThisUser;
                return false;

            }
            return true;
        }

        /// <summary>
        /// Runs only when the signature being saved is on the highest step of the request, meaning
        /// it ends the track. For each user type listed on the track, the request's employee must
        /// have someone of that type, unless the track's skip flag is set; otherwise status is set
        /// to false so the caller rolls back.
        /// </summary>
        private static void CheckSendEmailAfterTrackToUserType(LoanRequestModel request, ref string message,
            EmployeeRepository empRepository, TrackRepository trackRepo, LoanRequestSignatureModel requestSignatureModel, ref bool status)
        {
            var track = trackRepo.GetById(request.TrackCode);

            // Example: with signatures on steps 1, 2 and 3, saving the step-3 signature triggers
            // the check, while saving step 1 or 2 skips it.
            int lastStepNumber = request.LoanRequestSignatures.Select(x => x.StepNumber).Max();
            int currentStepNumber = request.LoanRequestSignatures.FirstOrDefault(x => x.LoanRequestSignatureId == requestSignatureModel.LoanRequestSignatureId).StepNumber;
            if (lastStepNumber == currentStepNumber)
            {
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    // The setting is a comma-separated list of numeric user types, so "3,5"
                    // becomes [3, 5]; any entry that is not a whole number makes int.Parse throw.
                    var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse)
                        .ToList();
                    foreach (var userType in userTypes)
                    {
                        EmployeeModel emp = empRepository.GetEmployeeByUserType(request.EmployeeId,
                            userType);
                        if (emp == null && !track.SkippSendEmailAfterTrack)
                        {
                            // The loop keeps going after a miss, so the outcome is the same
                            // whether one or several types are missing.
                            status = false;
                            message = Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Sends the emails for all committed rows on one background thread so the HTTP response
        /// does not wait. The repositories inside are built from the connection string, language
        /// and user code captured in dataThread, and any exception stops the remaining mails and is
        /// logged through that same data.
        /// </summary>
        private void SendMailInThread(List<LoanSendMailThread> loanSendMailLst)
        {
            var dataThread = GetSendEmailDataThread();
            Thread mailthread = new Thread(t =>
            {
                try
                {
                    EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    EmailTemplateRepository templateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    // employee is the current signer, shown as the signatory in every mail body
                    // built in this thread.
                    EmployeeModel employee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.DirectManager, dataThread.UserCode);
                    TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    LookupRepository commonRepositry = new LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    foreach (var lnSendMail in loanSendMailLst)
                    {
                        var loanRequest = lnSendMail.LoanRequest;
                        var requestSignatureModel = lnSendMail.RequestSignatureModel;
                        string signatureLink = lnSendMail.SignatureLink;
                        // RequestEmployee is the user who recorded the request (RecordAddBy), who
                        // may differ from the employee the loan is for.
                        EmployeeModel RequestEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.DirectManager, loanRequest.RecordAddBy);

                        // Once the request is fully approved, the track's after-track recipients
                        // are emailed: each listed user type that resolves to an employee gets the
                        // track's own template code, and a fixed address from SendEmailAfterTrack
                        // gets the normal reply template.
                        if (loanRequest.DepartmentApproval == (int)TrackApproval.Approved)
                        {
                            var track = trackRepo.GetById(loanRequest.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse)
                                    .ToList();
                                foreach (var userType in userTypes)
                                {
                                    EmployeeModel emp = empRepository.GetEmployeeByUserType(loanRequest.EmployeeId, userType);
                                    if (emp != null)
                                    {
                                        EmailTemplateModel body = MailBody(signatureLink, loanRequest, requestSignatureModel.Approved, employee, emp, empRepository, templateRepo, commonRepositry, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(emp, body, loanRequest.TrackCode, loanRequest.LoanRequestId.GetValueOrDefault(), dataThread: dataThread);
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // The fixed address goes into an otherwise empty EmployeeModel
                                // because SendMail takes an employee, not a bare address.
                                EmployeeModel emp = new EmployeeModel();
                                EmailTemplateModel body = MailBody(signatureLink, loanRequest, requestSignatureModel.Approved, employee, null, empRepository, templateRepo, commonRepositry);
                                emp.EMail = track.SendEmailAfterTrack;
                                SendMail(emp, body, loanRequest.TrackCode, loanRequest.LoanRequestId.GetValueOrDefault(), dataThread: dataThread);
                            }
                        }

                        // The employee the loan is for is always emailed about this reply,
                        // whatever its outcome.
                        EmployeeModel reqEmp = empRepository.GetEmpMiniInfo(loanRequest.EmployeeId);
                        EmailTemplateModel empBody = MailBody(signatureLink, loanRequest, requestSignatureModel.Approved, employee, reqEmp, empRepository, templateRepo, commonRepositry);

                        SendMail(reqEmp, empBody, loanRequest.TrackCode, loanRequest.LoanRequestId.GetValueOrDefault(), dataThread: dataThread);

                        // When another approver follows, that approver gets the mail built with
                        // template type 0 instead of the current reply's type.
                        if (lnSendMail.NextUserId != 0)
                        {
                            EmployeeModel emprec = empRepository.GetEmployeeByUserType(0, (int)UserTypes.DirectManager, lnSendMail.NextUserId);
                            EmailTemplateModel recbody = MailBody(signatureLink, loanRequest, 0, employee, emprec, empRepository, templateRepo, commonRepositry);
                            SendMail(emprec, recbody, loanRequest.TrackCode, loanRequest.LoanRequestId.GetValueOrDefault(), dataThread: dataThread);
                        }

                        // The employee's own user id is compared with RecordAddBy below, so a
                        // requester who filed for themselves, and was already mailed as reqEmp, is
                        // not mailed a second time.
                        int? UserId = empRepository.GetUserIdByEmployeeCode(loanRequest.EmployeeId);

                        // to employee by reject this request 
                        if (requestSignatureModel.Approved == (byte)RequestSignatureReply.Rejected && loanRequest.RecordAddBy != UserId)
                        {
                            EmailTemplateModel Rejectbody = MailBody(signatureLink, loanRequest, requestSignatureModel.Approved, employee, RequestEmployee, empRepository, templateRepo, commonRepositry);
                            SendMail(RequestEmployee, Rejectbody, loanRequest.TrackCode, loanRequest.LoanRequestId.GetValueOrDefault(), dataThread: dataThread);
                        }
                        //to employee manual mode and final approval mode after arraived end signature
                        if (loanRequest.DepartmentApproval == (int)TrackApproval.Approved && requestSignatureModel.Approved == (byte)RequestSignatureReply.Approved && loanRequest.RecordAddBy != UserId)
                        {
                            EmailTemplateModel ApprovedBody = MailBody(signatureLink, loanRequest, requestSignatureModel.Approved, employee, RequestEmployee, empRepository, templateRepo, commonRepositry);
                            SendMail(RequestEmployee, ApprovedBody, loanRequest.TrackCode, loanRequest.LoanRequestId.GetValueOrDefault(), dataThread: dataThread);
                        }

                        //to element related in automatic mode or after arraived end signature in manual mode
                        if ((loanRequest.DepartmentApproval == (int)TrackApproval.Approved ||
                         loanRequest.DepartmentApproval == (int)TrackApproval.Related)
                            && reqEmp.UserId > 0)
                        {
                            EmailTemplateModel ApprovedBody = MailBody(signatureLink, loanRequest, requestSignatureModel.Approved, employee, RequestEmployee, empRepository, templateRepo, commonRepositry);
                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)loanRequest.LoanRequestId, ApprovedBody, reqEmp.UserId.GetValueOrDefault(), dataThread: dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error,
                        "Error Send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });
            mailthread.IsBackground = true;
            mailthread.Start();
        }
        /// <summary>
        /// Writes audit entries on a background thread after the batch. It reloads each affected
        /// request with its signatures and pairs each reloaded signature with its snapshot;
        /// signatures without a snapshot are not logged. The repositories are created on the
        /// request thread and used inside the thread.
        /// </summary>
        private void LogDataLstSave(List<LoanRequestSignatureModel> oldSignatures)
        {
            var logDataThread = GetLogDataThread();
            LoanRequestRepository repoRequest = new LoanRequestRepository(ConnectionString, CurrentLanguage);
            LoanRequestSignatureRepository signatureRepository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Each request id appears once, even when the snapshot holds many signatures for that
            // request.
            var LoanRequestIdLst = oldSignatures.Select(x => x.LoanRequestId).Distinct().ToList();
            Thread logthread = new Thread(t =>
            {
                try
                {
                    List<LoggingModel> newEntityLog = new List<LoggingModel>();

                    List<LoanRequestModel> newRequests = repoRequest.GetRequestWithSignByRequestIdz(LoanRequestIdLst);

                    foreach (var loanRequestId in LoanRequestIdLst)
                    {
                        var newRequest = newRequests.FirstOrDefault(p => p.LoanRequestId == loanRequestId);
                        List<LoanRequestSignatureModel> newSignatursList = newRequest.LoanRequestSignatures;
                        foreach (var newEntity in newSignatursList)
                        {
                            // Single expects at most one snapshot per signature id. A signature
                            // added by the save, such as the next approver's, has no snapshot and
                            // is skipped.
                            LoanRequestSignatureModel oldEntity = oldSignatures.SingleOrDefault(p => p.LoanRequestSignatureId == newEntity.LoanRequestSignatureId);
                            if (oldEntity == null)
                                continue;
                            newEntityLog.Add(new LoggingModel()
                            {
                                Remarks = " Updating Loan request Signatures ",
                                RemarksAr = "تعديل اعتمادات طلب السلفة ",
                                AuditType = AuditTypes.Edit,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }
                        // Any DepartmentApproval other than Manual is logged as a change from
                        // Manual to the current value, using minimal request models that carry
                        // only the id and the approval state.
                        if (newRequest.DepartmentApproval != (byte)TrackApproval.Manual)
                        {
                            newEntityLog.Add(new LoggingModel()
                            {
                                Remarks = " Updating Loan request Signatures ",
                                RemarksAr = "تعديل اعتمادات طلب السلفة ",
                                AuditType = AuditTypes.Edit,
                                OldEntity = new LoanRequestModel() { LoanRequestId = loanRequestId, DepartmentApproval = (byte)TrackApproval.Manual },
                                NewEntity = new LoanRequestModel() { LoanRequestId = loanRequestId, DepartmentApproval = newRequest.DepartmentApproval }
                            }
                            );
                        }
                    }
                    // The logging call is skipped when no entries were built.
                    if (newEntityLog.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.WorkFlowLoanRequestSignature, newEntityLog, logDataThread.ConnectionString, logDataThread.LoggingConnectionString,
                            logDataThread.AppConnectionString, logDataThread.BranchId);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Log Data Error Form Menu :LoanRequestSignature ", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }
            });
            logthread.IsBackground = true;
            logthread.Start();
        }
        /// <summary>
        /// Wraps the single recipient in a list because the shared mail sender takes a list; the
        /// two null arguments are passed unchanged to SendMailWithEmbeddedImagesAsync.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long LoanRequestId, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> employeeLst = new List<EmployeeModel>() { employee };
            SendMailWithEmbeddedImagesAsync(RequestType.LoanRequest, trackId, employeeLst, null, null, emailTemplate.Subject,
                emailTemplate.Body, LoanRequestId, dataThread: dataThread);
        }
        /// <summary>
        /// Picks an email template from emptype and the employee's level, renders its body with the
        /// request's fields, and may append the employee's name to the subject. emptype 0, 1 and 2
        /// choose the approval, reject and inverse templates; callers pass either the reply value
        /// or 0.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, LoanRequestModel LoanRequest, byte emptype,
            EmployeeModel signatoryEmployee, EmployeeModel receiverUser,
            EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, LookupRepository commonRepositry,
            int? afterTrackEmailTemplateCode = default)
        {
            EmployeeModel currentEmployee = empRepository.GetEmpInfoForEmailTemplate(LoanRequest.EmployeeId);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0: emailTemplate = emailTemplateRepo.GetEmailTemplate((int)SystemMenus.FormLoanRequestApprovalTransaction, currentEmployee.LevelCode.GetValueOrDefault()); break;
                case 1: emailTemplate = emailTemplateRepo.GetEmailTemplate((int)SystemMenus.FormLoanRequestRejectTransaction, currentEmployee.LevelCode.GetValueOrDefault()); break;
                case 2: emailTemplate = emailTemplateRepo.GetEmailTemplate((int)SystemMenus.FormLoanRequestInverseTransaction, currentEmployee.LevelCode.GetValueOrDefault()); break;

            }

            // A given after-track template code replaces whatever template the switch chose.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }

            var templateFields = GetTemplateFields(signatureLink, LoanRequest, signatoryEmployee, receiverUser, currentEmployee);

            // RazorParse fills the body placeholders from the LoanRequestFields model built by
            // GetTemplateFields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string subjectPart = string.Empty;
                // Only the Arabic and English name options add text; for any other code
                // subjectPart stays empty, and the subject still gets a trailing space.
                switch ((Models.Base.SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        subjectPart = currentEmployee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectPart = currentEmployee.English_Name;
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectPart;
            }
            return emailTemplate;
        }

        /// <summary>
        /// Builds the placeholder model shared by email and mobile templates. A null signatory or
        /// receiver turns into empty names, and a null loan amount leaves Amount null instead of
        /// "0".
        /// </summary>
        private static LoanRequestFields GetTemplateFields(string signatureLink, LoanRequestModel loanRequest,
            EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {
            LoanRequestFields templateFields = new LoanRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = loanRequest.RequestDate.ToString("yyyy-MM-dd"),

                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,

                Amount = loanRequest.LoanAmount?.ToString(),
                NumberOfInstallment = loanRequest.NumberOfInstallments.ToString(),
                Notes = loanRequest.RequestReason,
                SignatureLink = signatureLink
            };
            return templateFields;
        }
        /// <summary>
        /// Sends one push per committed row on a background thread. A single
        /// FirebaseNotificationCommenModel is reused and overwritten for each row, so every field
        /// read by GetNotificationFieldForRequest and SendFirebaseNotificationSig has to be set
        /// inside the loop before the send.
        /// </summary>
        private void SendFirebaseNotification(List<LoanSendMailThread> loanSendMailThread)
        {
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            var dataThread = GetSendEmailDataThread();
            Thread firbaseNotificationThread = new Thread(t =>
            {
              try
              {
                int notificationTemplate = 0;
                foreach (var lnSendMail in loanSendMailThread)
                {
                    firebaseNotification.NextUserId = lnSendMail.NextUserId;
                    firebaseNotification.AddBy = lnSendMail.LoanRequest.RecordAddBy;
                    firebaseNotification.EmployeeCode = lnSendMail.LoanRequest.EmployeeId;
                    firebaseNotification.RequestDate = lnSendMail.LoanRequest.RequestDate;
                    firebaseNotification.TrackCode = lnSendMail.LoanRequest.TrackCode;
                    firebaseNotification.NotificationTemplateCode = notificationTemplate;
                    // Choosing the template: no next approver and no rejection means final
                    // approval; otherwise an approval or a rejection picks its own template.
                    // notificationTemplate stores each choice, and its value is assigned to the
                    // model at the start of the next row before the checks run.
                    if (lnSendMail.NextUserId == 0 && lnSendMail.RequestSignatureModel.Approved != (byte)RequestSignatureReply.Rejected)
                    {
                        firebaseNotification.NotificationTemplateCode = notificationTemplate = (int)NotificationTemplate.LoanRequestFinalApproval;
                    }
                    else if (lnSendMail.RequestSignatureModel.Approved == (byte)RequestSignatureReply.Approved)
                    {
                        firebaseNotification.NotificationTemplateCode = notificationTemplate = (int)NotificationTemplate.LoanRequestApproval;
                    }
                    else if (lnSendMail.RequestSignatureModel.Approved == (byte)RequestSignatureReply.Rejected)
                    {
                        firebaseNotification.NotificationTemplateCode = notificationTemplate = (int)NotificationTemplate.LoanRequestReject;
                    }
                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                    {
                        RequestId = lnSendMail.LoanRequest.LoanRequestId.GetValueOrDefault(),
                        SignatureId = lnSendMail.NextSignId,
                        StepNumber = lnSendMail.StepNumber,
                        RequestStatus = lnSendMail.NextUserId > 0 ? (byte)RequestSignatureReply.None : lnSendMail.RequestSignatureModel.Approved,
                        RequestType = RequestTypeInt,
                    };
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(lnSendMail.LoanRequest, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
              }
              catch (Exception ex)
              {
                  LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error,
                      "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
              }
            });
            firbaseNotificationThread.IsBackground = true;
            firbaseNotificationThread.Start();
        }
        /// <summary>
        /// Renders the mobile template chosen by the notification code and request type. The
        /// receiver is the next approver when there is one, and otherwise the employee the loan is
        /// for; the current user is the signatory.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(LoanRequestModel loanRequest,
            FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);

            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(loanRequest.EmployeeId);
            EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.DirectManager, firebaseNotification.CurrentUserCode);
            EmployeeModel reqEmp = empRepository.GetEmpMiniInfo(loanRequest.EmployeeId);

            MobileNotificationTemplateRepository templateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);

            var templateModel = templateRepo
                .GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            EmployeeModel receiverUser;
            if (firebaseNotification.NextUserId != 0)
            {
                receiverUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.DirectManager, firebaseNotification.NextUserId);
            }
            else
            {
                receiverUser = employee;
            }
            var templateFields = GetTemplateFields(firebaseNotification.SignatureLink, loanRequest, currentEmployee, receiverUser, employee);


            // Both language bodies are rendered from the same field set, so the app can show
            // either one.
            templateModel.Body = templateModel.Body.RazorParse(templateFields);
            templateModel.Arabic_Body = templateModel.Arabic_Body.RazorParse(templateFields);
            return templateModel;
        }
    }
}
