/*
 * Lets workflow signers view, list and sign overtime requests, then sends the follow-up
 * notifications and audit entries. Index and the GET Save prepare pages from the request type's
 * comment rules and the request's data. OverTimeRequest_Read caches the current user's signature
 * list in TempData and pages it for a Kendo grid. The POST Save checks each submitted signature
 * with validateSaveSignature and saves it in its own transaction, possibly adding final-approval
 * signatures. Each saved row becomes an OverTimeSendMailThread item. After the loop, that list
 * drives Firebase pushes and mail/WhatsApp on background threads, and the pre-save copies drive
 * audit logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers;
/// <summary>
/// Every action builds fresh repositories from ConnectionString and CurrentLanguage; the class
/// keeps no repository or per-user state in fields, only the two request-type constants.
/// </summary>
public class OverTimeRequestSignatureController : WorkFlowBaseController
{

    const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
    /// <summary>
    /// The integer form is what repository lookups, mobile payloads and template queries take for
    /// this request type.
    /// </summary>
    const int RequestTypeInt = (int)RequestType.OverTimeRequest;

    [Audit]
    public ActionResult Index(int? requestId)
    {
        // Permission is checked before any data is read; a failed check returns the UnAuthorized
        // view rather than a JSON result.
        if (!CheckAuthorization(3060))
            return View(UnAuthorized);

        RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
        RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
        // The same two flags are re-read from the repository by validateSaveSignature on POST, so
        // the server check does not depend on what the view does with them.
        ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
        ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

        // The config text goes through Convert.ToBoolean, so a value it cannot read makes Index
        // throw before any view is returned.
        bool workingByAllowanceTypeMoneyAndBalance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
        ViewBag.OvertimeEffect = CommonHelper.GetOverTimeAllowanceType(workingByAllowanceTypeMoneyAndBalance);
        // ViewBag.RequestId is set only when a request id came in the query; otherwise the view
        // sees null.
        if (requestId.HasValue)
            ViewBag.RequestId = requestId;
        return View();
    }

    public ActionResult OverTimeRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
    {
        // The query runs only for the first grid page or an explicit search. Later pages, sorts
        // and filters reuse the list cached in TempData. For example, page 1 loads 45 rows, and a
        // page 2 call with isSearch false pages those same 45 rows in memory.
        if (request.Page == 1 || (isSearch.HasValue && isSearch.Value))
        {
            // The user id sent by the client is overwritten, so the list always belongs to the
            // signed-in user.
            searchModel.SrchUserId = CurrentUser.UserCode;
            OverTimeRequestSignatureRepository overTimeSignatureRepo = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // The cached value is the whole unpaged result; paging happens later in
            // ToDataSourceResult.
            TempData["OverTimeRequestSignatures"] = overTimeSignatureRepo.GetOverTimeRequestByUser(searchModel);
        }
        // Peek reads the entry without marking it for removal, so it survives to the next grid
        // request; a plain indexer read would drop it after this request.
        List<OverTimeRequestModel> lastOverTimeSignatures =
            TempData.Peek("OverTimeRequestSignatures") as List<OverTimeRequestModel>;

        // ToDataSourceResult applies the grid's page, sort and filter to the in-memory list.
        var gridResult = lastOverTimeSignatures.ToDataSourceResult(request);
        return Json(gridResult, JsonRequestBehavior.AllowGet);
    }

    public async Task<ActionResult> Save(string strId, string strRequestId)
    {
        // The GET signing page has its own permission code, separate from the list page and the
        // POST save.
        if (!CheckAuthorization(3061))
            return View(UnAuthorized);

        // Both ids arrive URL-encrypted; text that does not decrypt to a number makes Convert
        // throw here. strId is the signature row and strRequestId the overtime request.
        int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
        long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
        OverTimeRequestRepository overTimeRequestRepos = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
        OverTimeRequestModel overtimeRequest = overTimeRequestRepos.GetById(requestId);
        // The cost center name is looked up only when the request has a cost center code;
        // otherwise CostCenterName keeps whatever GetById loaded.
        if (!string.IsNullOrEmpty(overtimeRequest.CostCenter))
        {
            LookupRepository lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            string costCenter = lookupRepository.GetCostCenterName(overtimeRequest.CostCenter);
            overtimeRequest.CostCenterName = costCenter;
        }
        OverTimeRequestSignatureRepository repositorySig = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
        OverTimeRequestSignatureModel sig = repositorySig.GetById(id);

        // The track is always read in English; only its IsOrdered flag is used, so the language
        // does not affect the page.
        TrackRepository trackRepo = new TrackRepository(ConnectionString, Languages.English);
        TrackModel track = trackRepo.GetById(overtimeRequest.TrackCode);

        overtimeRequest.TrackIsOrdered = track.IsOrdered;

        // Counts only the detail rows whose OverTimeRequestId matches the decrypted id, not every
        // row in the collection.
        ViewBag.DaysCount = overtimeRequest.OverTimeRequestDetails.Count(p => p.OverTimeRequestId == requestId);
        ViewBag.RequestModel = overtimeRequest;

        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
        EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(overtimeRequest.EmployeeId);
        // The employee image is the only awaited step; the other lookups are synchronous.
        employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
        ViewBag.EmployeeModel = employeeInfo;

        // Request Type
        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
        // Reloaded for this view because it is a separate page from Index and needs the same
        // comment-mandatory flags.
        RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
        ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
        ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

        // The returned model carries only ids, the file name, the employee code and the
        // signature's StepNumber; the rest of the page data travels through ViewBag.
        return View(new OverTimeRequestSignatureModel
        {
            OverTimeRequestSignatureId = id,
            OverTimeRequestId = requestId,
            RequestFileName = overtimeRequest.FileName,
            EmployeeCode = overtimeRequest.EmployeeId,
            StepNumber = sig.StepNumber

        });
    }

    // function to Validate the Signature Dto
    bool validateSaveSignature(OverTimeRequestSignatureModel dto, ref string errorMessage)
    {
        // Check if the signature Approval not equal Approved and the Signature Comment is Null or empty and the Signature must be Mandatory when it not approved
        if (dto.Approved == (byte)RequestActions.Refused && string.IsNullOrEmpty(dto.SignatureComment))
        {
            // A refusal without a comment fails only when the request type marks refusal comments
            // mandatory; the flag is read from the repository on every call. The chain is else-if,
            // so a refusal that has a comment skips all four action checks and goes straight to
            // the turn checks.
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            bool requiredComment = requestTypeRepo.CheckSignatureRefusedComentMandatory(RequestTypeInt);
            if (requiredComment)
            {
                errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                return false;
            }
        }
        else
            if (dto.Approved == (byte)RequestActions.Approved && string.IsNullOrEmpty(dto.SignatureComment))
        {
            // Same rule for an approval without a comment, driven by the separate approved-comment
            // flag.
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            bool requiredComment = requestTypeRepo.CheckSignatureApprovedComentMandatory(RequestTypeInt);
            if (requiredComment)
            {
                errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
                return false;
            }

        }
        else
            if (dto.Approved == (byte)RequestActions.InternalIssues && string.IsNullOrEmpty(dto.SignatureComment))
        {
            // InternalIssues always needs a comment, whatever the request type settings say.
            errorMessage = WFCommonRes.SignatureCommentInverseRequired;
            return false;
        }
        else if (dto.Approved == (byte)RequestActions.Waiting)
        {
            // Waiting is rejected even with a comment, because a saved signature cannot stay
            // pending. The POST action also rejects a batch containing Waiting before this runs.
            errorMessage = WFCommonRes.ApprovedActionCantBePending;
            return false;
        }

        #region Check Signature Pending
        // Check if the signature is already approved or not
        OverTimeRequestSignatureRepository repo = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
        // The second stage reloads the stored signature by id and checks three things in order:
        // already acted on, not yet this step's turn, assigned to another user. For example, a row
        // already marked ActionTaken fails with SignatureActionTaken even when its UserId matches
        // the current user.
        OverTimeRequestSignatureModel sigModel = repo.GetById((int)dto.OverTimeRequestSignatureId);

        if (sigModel.Turn == (int)TurnStatus.ActionTaken)  // Action Taken 
        {
            errorMessage = WFCommonRes.SignatureActionTaken;
            return false;
        }
        else
            if (sigModel.Turn == (int)OverTimeRequestTurn.Second) // Not Pending Turn
        {
            // A signature whose Turn equals OverTimeRequestTurn.Second is refused as not yet at
            // this signer.
            errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
            return false;
        }
        else
            if (sigModel.UserId != CurrentUser.UserCode)
        {
            // Only the user the signature row is assigned to may sign it.
            errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
            return false;
        }

        // On success errorMessage is left untouched. In the POST loop it is shared across rows, so
        // a later valid row does not clear an earlier row's message.
        return true;
        #endregion
    }

    // Create Method to Handle the POST of the Signature
    [HttpPost]
    [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<OverTimeRequestSignatureModel>))]
    public ActionResult Save(List<OverTimeRequestSignatureModel> lstRequestSignatureModel)
    {
        // Saves a batch of signatures one row at a time. Each row commits or rolls back alone, and
        // the response reports whether any row failed.
        if (!CheckAuthorization(3062))
            return View(UnAuthorized);

        // These repositories are created once and shared by every row of the batch.
        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
        OverTimeRequestSignatureRepository repositorySig = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
        OverTimeRequestRepository overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
        TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
        // hasSaveError records whether any row failed. errorMessage holds the last message set by
        // validation or the save steps, whichever row set it.
        bool hasSaveError = false;
        string errorMessage = string.Empty;

        // One timestamp serves the whole batch, so every row saved in this request gets the same
        // SignatureDate and SignatureTime.
        DateTime currDateTime = GetClientDateTime(DateTime.UtcNow);
        EmployeeModel currEmp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);

        // Decides whether a department-approved request must also pass a final approval track.
        bool overTimeFinalRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFOverTimeFinalRequired").ConfigValue);
        RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
        // The final request type is loaded only for its id, which builds the final-approval
        // signature link.
        RequestTypeModel requestTypeModelFinal = requestTypeRepository.GetById((int)RequestType.OverTimeRequestForAll);
        List<OverTimeRequestSignatureModel> oldObjList = new List<OverTimeRequestSignatureModel>();
        List<OverTimeSendMailThread> overTimeSendMailLst = new List<OverTimeSendMailThread>();

        // Pre-save copies are taken only when auditing is on, and before any row is saved. They
        // are fetched by the request ids of the submitted rows, so LogDataLstSave can pair every
        // signature of those requests with its old state.
        if (AppSettings.AuditingDataEnabled)
            oldObjList.AddRange(repositorySig.GetAllByIdz(lstRequestSignatureModel.Select(x => x.OverTimeRequestId).ToList()));


        // Any Waiting action rejects the whole batch before anything is saved. For example, with
        // three rows of which one is Waiting, none are saved.
        if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RequestActions.Waiting))
            return Json(new { Id = false, ErrorMessage = ValidationMessageRes.SelectAnotherOption });

        // A failing row sets hasSaveError and moves on; rows already committed stay committed.
        foreach (OverTimeRequestSignatureModel dto in lstRequestSignatureModel)
        {
            try
            {
                // Validation failures skip the row without opening a transaction.
                if (!validateSaveSignature(dto, ref errorMessage))
                {
                    hasSaveError = true;
                    continue;
                }

                dto.SignatureDate = currDateTime;
                // The time is stored as 24-hour text, for example 14:05:09, next to the date and
                // its Hijri form.
                dto.SignatureTime = currDateTime.ToString("HH:mm:ss");
                dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(currDateTime,(byte)DateTypes.Hijri);
                // Marking the row ActionTaken is what makes a second submission of the same
                // signature fail the turn check in validateSaveSignature.
                dto.Turn = (int)TurnStatus.ActionTaken;
                dto.UserId = CurrentUser.UserCode;
                // These per-row values are filled inside the transaction and read afterwards to
                // build the notification item.
                int userIdforNotification = 0;
                bool status = false;
                long nextSignIdforNotification = 0;
                int stepNumberForNotification = 0;
                OverTimeRequestModel overTimeRequest = new OverTimeRequestModel();
                List<EmployeeModel> employeeMailingFinalList = new List<EmployeeModel>();
                List<int> UserIdzForFinal = new List<int>();

                // Changes made inside the scope are committed only if Complete is called, which
                // happens only when status ends true. Otherwise disposing the scope rolls back the
                // signature and any final signatures saved for this row.
                using (var tscope = new TransactionScope())
                {

                    // The return value is the next signer's user id; the notification code treats
                    // 0 as no next signer. The next signature id and step number come back through
                    // the out parameters.
                    userIdforNotification = repositorySig.SaveSignature(dto, out nextSignIdforNotification, out stepNumberForNotification);

                    #region Check and Save then send To Direct manager and department Director
                    // A non-positive OperationResult leaves status false, so the row is rolled
                    // back and counted as an error.
                    if (repositorySig.OperationResult > 0)
                    {
                        // The request is re-read after the signature is saved so that
                        // DepartmentApproval reflects the new state.
                        overTimeRequest = overTimeRequestRepository.GetById(dto.OverTimeRequestId);

                        status = true;
                        // A missing final track code becomes 0.
                        int finalApprovalTrackCode = overTimeRequest.FinalApprovalTrackCode.GetValueOrDefault();
                        // When final approval is required and the department has approved but no
                        // final track is set, the row fails. For example, FinalApprovalTrackCode
                        // null gives 0, so status turns false with
                        // MsgOverTimeRequestFinalApprovalTrack.
                        if (overTimeFinalRequired && overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved
                            && finalApprovalTrackCode == 0)
                        {
                            status = false;
                            errorMessage = OverTimeRequestRes.MsgOverTimeRequestFinalApprovalTrack;
                        }

                        if (status && overTimeFinalRequired
                            && overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved)
                        {
                            // The final signatures are created only if the previous check passed.
                            // The same call fills the mailing list and the user ids later used for
                            // final-approval notices.
                            status = repositorySig.SaveOverTimeFinalSignatures(overTimeRequest, true, ref errorMessage, ref employeeMailingFinalList, ref UserIdzForFinal);
                        }

                        // This may turn status false when an after-track user type has no
                        // employee; it runs even if status is already false.
                        CheckSendEmailAfterTrackToUserType(empRepository, trackRepo, ref errorMessage, overTimeFinalRequired, dto, ref status, overTimeRequest);
                    }


                    #endregion
                    // The notification item is queued only for a successful row, and before
                    // Complete, so the send list holds exactly the rows that are about to commit.
                    if (status)
                    {
                        OverTimeSendMailThread overTimeSendMailThread = new OverTimeSendMailThread();
                        overTimeSendMailThread.OverTimeRequest = overTimeRequest;
                        overTimeSendMailThread.RequestSignatureModel = dto;
                        overTimeSendMailThread.NextUserId = userIdforNotification;
                        overTimeSendMailThread.NextSignId = nextSignIdforNotification;
                        overTimeSendMailThread.StepNumber = stepNumberForNotification;
                        overTimeSendMailThread.EmployeeMailingFinalList = employeeMailingFinalList;
                        overTimeSendMailThread.OverTimeFinalRequired = overTimeFinalRequired;
                        overTimeSendMailThread.UserIdzForFinal = UserIdzForFinal;
                        // Both links use the same request id, once with this request type and once
                        // with the final request type.
                        overTimeSendMailThread.SignatureLink = GetSignatureLink(requestTypeModel.RequestTypeId.GetValueOrDefault(), (double)overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                        overTimeSendMailThread.SignatureLinkFinal = GetSignatureLink(requestTypeModelFinal.RequestTypeId.GetValueOrDefault(), (double)overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                        overTimeSendMailLst.Add(overTimeSendMailThread);

                        tscope.Complete();
                    }
                }

                if (!status)
                    hasSaveError = true;
            }
            catch (Exception ex)
            {
                hasSaveError = true;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save OverTime Request Signature Error");
            }
        }

        // Only a one-row batch reports failure with its message. A larger batch goes on to
        // notifications even if every row failed: two failing rows return Id true with the
        // partial-error message.
        if (hasSaveError && lstRequestSignatureModel.Count == 1)
        {
            // Falls back to SaveFailed when no message was set, as happens after an exception.
            return Json(new { Id = false, ErrorMessage = (string.IsNullOrEmpty(errorMessage) ? ValidationMessageRes.SaveFailed : errorMessage) });

        }
        else
        {
            #region Send Notification to mobile 
            // Mobile notices go only to rows queued in overTimeSendMailLst, and only when the
            // request type is marked for mobile.
            if (requestTypeModel.IsMobile)
                SendFirebaseNotification(overTimeSendMailLst);
            #endregion
            #region Start Work Flow Notification
            StartWorkFlowHub(RequestType.OverTimeRequest);
            #endregion

            #region Log Data
            // Audit logging uses the copies taken before the loop.
            if (AppSettings.AuditingDataEnabled)
                LogDataLstSave(oldObjList);
            #endregion

            #region Send Email
            // The second argument is always true inside this branch; WhatsApp needs both the
            // service and the request type's AsyncWhatsAppMessage flag.
            if (requestTypeModel.SendEmailNotification)
                SendMailInThread(overTimeSendMailLst, requestTypeModel.SendEmailNotification, HasWhatsAppService && requestTypeModel.AsyncWhatsAppMessage);
            #endregion

            // hasSaveError here means at least one row of a multi-row batch failed.
            if (hasSaveError)
            {
                return Json(new { Id = true, ErrorMessage = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            }
            else
                return Json(new
                {
                    Id = true,
                    ErrorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail
                });
        }

    }

    // function to Check whether we will send email after signature is done to the User with specific type if it was done in the track
    private static void CheckSendEmailAfterTrackToUserType(EmployeeRepository empRepository, TrackRepository trackRepo, ref string message,
         bool overTimeFinalRequired, OverTimeRequestSignatureModel requestSignatureModel, ref bool status, OverTimeRequestModel overTimeRequest)
    {
        // The check applies only when the saved signature is at the highest step of the request,
        // the department has approved, and no final approval is required.
        int maxStepNumber = overTimeRequest.OvertimeRequestSignatures.Max(x => x.StepNumber);
        // The saved signature's step is found by matching its signature id in the request's
        // reloaded signature list.
        int currentStepNumber = overTimeRequest.OvertimeRequestSignatures
            .FirstOrDefault(x => x.OverTimeRequestSignatureId == requestSignatureModel.OverTimeRequestSignatureId).StepNumber;

        // The track is loaded whether or not the condition below holds.
        TrackModel track = trackRepo.GetById(overTimeRequest.TrackCode);

        if (maxStepNumber == currentStepNumber && overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved && !overTimeFinalRequired)
            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
            {
                // SendEmailAfterTrackToUserTypes is a comma-separated list of integers. For
                // example, "3,5" gives [3, 5]. An empty entry such as "3,,5" makes int.Parse
                // throw, which the caller's catch turns into a failed row.
                List<int> lstUsersType = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                foreach (int userType in lstUsersType)
                {
                    EmployeeModel empEmployeeByUserType = empRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId, userType);
                    // A user type with no employee fails the signature unless the track sets
                    // SkippSendEmailAfterTrack; the message is overwritten for each missing type.
                    if (empEmployeeByUserType == null && !track.SkippSendEmailAfterTrack)
                    {
                        status = false;
                        message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                    }
                }
            }

    }

    #region Send Mail
    /// <summary>
    /// Request-bound values are copied into dataThread on the request thread, and the thread body
    /// reads only from that copy, the queued items and repositories it builds itself. Being a
    /// background thread, it does not keep the process alive.
    /// </summary>
    void SendMailInThread(List<OverTimeSendMailThread> overTimeSendMailLst, bool isSendEmailNotification, bool isSendWhatsAppMessage)
    {
        SendEmailDataThread dataThread = GetSendEmailDataThread();
        Thread workFlowThread = new Thread(delegate (object t)
        {
            try
            {
                EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                // The signer's employee record is looked up once and used as the signatory in
                // every body built below.
                EmployeeModel currEmp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, dataThread.UserCode);
                TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                foreach (OverTimeSendMailThread item in overTimeSendMailLst)
                {
                    OverTimeRequestModel overTimeRequest = item.OverTimeRequest;
                    OverTimeRequestSignatureModel requestSignatureModel = item.RequestSignatureModel;
                    string signatureLink = item.SignatureLink;
                    string signatureLinkFinal = item.SignatureLinkFinal;

                    // This employee is looked up by the request's RecordAddBy user, not by the
                    // requesting employee.
                    EmployeeModel empDepartmentManager = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, overTimeRequest.RecordAddBy);

                    // After-track mails go out only for department-approved requests that need no
                    // final approval, matching the condition checked in
                    // CheckSendEmailAfterTrackToUserType.
                    if (overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved && !item.OverTimeFinalRequired)
                    {
                        TrackModel track = trackRepo.GetById(overTimeRequest.TrackCode);

                        if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                        {
                            // Same parsing as the pre-save check, but here a user type with no
                            // employee is skipped instead of failing anything.
                            List<int> lstUsersType = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                            foreach (int userType in lstUsersType)
                            {
                                EmployeeModel empEmployeeByUserType = empRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId, userType);
                                // The track's EmailUserTypeAfterTrackTemplateCode is passed
                                // through, so MailBody uses that template instead of the
                                // action-based one.
                                if (empEmployeeByUserType != null)
                                    SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequest, overTimeRequest.TrackCode, new List<EmployeeModel> { empEmployeeByUserType }, null, null,
                                        MailBody(signatureLink, overTimeRequest, requestSignatureModel.Approved, currEmp, empEmployeeByUserType, empRepository, emailTemplateRepo, track.EmailUserTypeAfterTrackTemplateCode), overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);
                            }
                        }

                        // SendEmailAfterTrack is used as a raw address in an EmployeeModel that
                        // has only EMail set; with a null receiver, the receiver names in the body
                        // come out empty.
                        if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequest, overTimeRequest.TrackCode, new List<EmployeeModel> { new EmployeeModel { EMail = track.SendEmailAfterTrack } }, null, null,
                                 MailBody(signatureLink, overTimeRequest, requestSignatureModel.Approved, currEmp, null, empRepository, emailTemplateRepo), overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);

                    }


                    // The requesting employee is told about every saved action.
                    EmployeeModel empOverTimeRequest = empRepository.GetEmpMiniInfo(overTimeRequest.EmployeeId);
                    var mailBody = MailBody(signatureLink, overTimeRequest, requestSignatureModel.Approved, currEmp, empOverTimeRequest, empRepository, emailTemplateRepo);
                    SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequest, overTimeRequest.TrackCode, new List<EmployeeModel> { empOverTimeRequest }, null, null, mailBody, overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);

                    // A next signer exists only when SaveSignature returned a non-zero user id;
                    // passing 0 as the action makes MailBody pick the next-signer template.
                    if (item.NextUserId != 0)
                    {

                        EmployeeModel emp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, item.NextUserId);
                        SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequest, overTimeRequest.TrackCode, new List<EmployeeModel> { emp }, null, null,
                             MailBody(signatureLink, overTimeRequest, 0, currEmp, emp, empRepository, emailTemplateRepo), overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);
                    }

                    //CreatorUser

                    int? UserIdOverTimeRequestComment = empRepository.GetUserIdByEmployeeCode(overTimeRequest.EmployeeId);
                    // On refusal, the RecordAddBy user is also told, but only when that user is
                    // not the employee's own user.
                    if (requestSignatureModel.Approved == (byte)RequestActions.Refused && overTimeRequest.RecordAddBy != UserIdOverTimeRequestComment)
                        SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequest, overTimeRequest.TrackCode, new List<EmployeeModel> { empDepartmentManager }, null, null,
                            MailBody(signatureLink, overTimeRequest, requestSignatureModel.Approved, currEmp, empDepartmentManager, empRepository, emailTemplateRepo), overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);

                    // The same extra notice goes out on an approval that completed the department
                    // decision.
                    if (overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved && requestSignatureModel.Approved == (byte)RequestActions.Approved
                            && overTimeRequest.RecordAddBy != UserIdOverTimeRequestComment)
                        SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequest, overTimeRequest.TrackCode, new List<EmployeeModel> { empDepartmentManager }, null, null,
                            MailBody(signatureLink, overTimeRequest, requestSignatureModel.Approved, currEmp, empDepartmentManager, empRepository, emailTemplateRepo), overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);

                    // The in-app notice goes only when the department decision is final, Approved
                    // or Refused, and the employee has a positive user id.
                    if ((overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved
                        || overTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Refused) && empOverTimeRequest.UserId > 0)
                        SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)overTimeRequest.OverTimeRequestId, MailBody(signatureLink, overTimeRequest, requestSignatureModel.Approved, currEmp, empDepartmentManager, empRepository, emailTemplateRepo), empOverTimeRequest.UserId.GetValueOrDefault(), dataThread);


                    // The final-approval group is mailed only when SaveOverTimeFinalSignatures
                    // filled the list, under the final request type and final track code.
                    if (item.EmployeeMailingFinalList.Any())
                    {
                        var mailBodyFinal = GetEmailTemplateForRequest(signatureLinkFinal, overTimeRequest, EmailTemplateCodes.OverTimeEmployeeRequestNotificationForAll, item.EmployeeMailingFinalList,
                         empRepository, emailTemplateRepo, dataThread.CurrEmployeeCode);

                        SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestType.OverTimeRequestForAll, overTimeRequest.FinalApprovalTrackCode.GetValueOrDefault(), item.EmployeeMailingFinalList, null, null,
                        mailBodyFinal, overTimeRequest.OverTimeRequestId.GetValueOrDefault(), dataThread);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole thread, so items after the failing one in the batch
                // get no mail.
                LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error in send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
            }
        });

        workFlowThread.IsBackground = true;
        workFlowThread.Start();
    }


    // Build the email template for the final approval signatories
    private EmailTemplateModel GetEmailTemplateForRequest(string finalSignatureLink, OverTimeRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses,
        EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int currEmployeeCode)
    {
        // The template is chosen by code and by the requesting employee's level. The signatory
        // name comes from the current employee code carried in dataThread.
        var empModel = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeId);
        var emp = empRepository.GetEmployeeName(currEmployeeCode);
        EmailTemplateModel template = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, empModel.LevelCode.GetValueOrDefault());

        string senderAr;
        string senderEn;

        // Several receivers get a collective "All" label in both languages; a single receiver gets
        // that person's names. The caller passes a non-empty list, because it checks Any() first.
        if (lstMailAddresses.Count > 1)
        {
            senderAr = "جميعاً";
            senderEn = "All";
        }
        else
        {
            senderAr = lstMailAddresses[0].Arabic_Name;
            senderEn = lstMailAddresses[0].English_Name;
        }

        // Unlike GetTemplateFields, these fields leave the hour and minute totals unset.
        OverTimeRequestFields fields = new OverTimeRequestFields
        {
            EmployeeName = empModel.English_Name,
            EmployeeNameAr = empModel.Arabic_Name,

            DepartmentName = empModel.DepartmentName,
            DepartmentNameAr = empModel.DepartmentNameAr,

            SectionName = empModel.SectionName,
            SectionNameAr = empModel.SectionNameAr,

            RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),

            SignatoryName = emp.English_Name,
            SignatoryNameAr = emp.Arabic_Name,

            ReceiverUserNameAr = senderAr,
            ReceiverUserNameEn = senderEn,

            SignatureLink = finalSignatureLink
        };

        // Only the body is run through RazorParse; the subject gets at most the appended name
        // below.
        template.Body = template.Body.RazorParse(fields);

        // A SubjectAppendCode other than the two name codes appends a lone space to the subject.
        if (template.SubjectAppendCode is not null)
        {
            string subjectAppend = string.Empty;

            switch (template.SubjectAppendCode)
            {
                case (int)SubjectAppendItems.EmployeeNameAr:
                    subjectAppend = empModel.Arabic_Name;
                    break;
                case (int)SubjectAppendItems.EmployeeNameEn:
                    subjectAppend = empModel.English_Name;
                    break;
            }
            template.Subject = template.Subject + " " + subjectAppend;

        }

        return template;
    }
    #endregion

    #region LogData
    // function to Handle the data logging of updating all the saved signatures
    private void LogDataLstSave(List<OverTimeRequestSignatureModel> oldSignatures)
    {
        // Repositories and logging context are built on the request thread and then used by the
        // background thread.
        LogDataThread logDataThread = GetLogDataThread();
        OverTimeRequestRepository overTimeRequestRepo = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
        OverTimeRequestSignatureRepository repository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
        OverTimeRequestFinalSignatureRepository finalRepository = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);

        // Distinct keeps one entry per request even when the batch held several of its signatures.
        List<long> OverTimeRequestIdLst = oldSignatures.Select(x => x.OverTimeRequestId).Distinct().ToList();

        Thread logDataThreadDelegate = new Thread(delegate (object t)
        {
            try
            {
                List<LoggingModel> lstLoggingModel = new List<LoggingModel>();

                // The reads run after the save loop, so they see the committed state of every
                // request in the batch.
                List<OverTimeRequestModel> overTimeRequests = repository.GetRequestWithSigByRequestIdz(OverTimeRequestIdLst);
                List<OverTimeRequestFinalSignatureModel> overTimeRequestFinal = finalRepository.GetAllByRequestIdz(OverTimeRequestIdLst);

                foreach (long overtimeRequestId in OverTimeRequestIdLst)
                {
                    OverTimeRequestModel requestModel = overTimeRequests
                        .FirstOrDefault(p => p.OverTimeRequestId == overtimeRequestId);

                    List<OverTimeRequestFinalSignatureModel> requestFinalSig = overTimeRequestFinal
                        .Where(p => p.OverTimeRequestId == overtimeRequestId).ToList();

                    var newEntities = requestModel.OvertimeRequestSignatures;
                    foreach (var newEntity in newEntities)
                    {
                        // Single needs exactly one pre-save copy per current signature. Otherwise
                        // it throws, the catch logs the error, and no audit entries are written
                        // for the batch.
                        var oldEntity = oldSignatures.Single(p => p.OverTimeRequestSignatureId == newEntity.OverTimeRequestSignatureId);

                        lstLoggingModel.Add(new LoggingModel
                        {
                            Remarks = "Updating Overtime request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب الوقت الإضافي",
                            AuditType = AuditTypes.Update,
                            OldEntity = oldEntity,
                            NewEntity = newEntity
                        });
                    }

                    // The old side of this entry is built with only the id and Waiting, not read
                    // from storage.
                    if (requestModel.DepartmentApproval != (byte)RequestDepartmentApproval.Waiting)
                        lstLoggingModel.Add(new LoggingModel
                        {
                            Remarks = "Updating Overtime request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب الوقت الإضافي",
                            AuditType = AuditTypes.Update,
                            OldEntity = new OverTimeRequestModel { OverTimeRequestId = overtimeRequestId, DepartmentApproval = (byte)RequestDepartmentApproval.Waiting },
                            NewEntity = new OverTimeRequestModel { OverTimeRequestId = overtimeRequestId, DepartmentApproval = requestModel.DepartmentApproval }
                        });

                    // Every final signature of the request is logged as an insert, whether or not
                    // this batch created it.
                    foreach (var itemSig in requestFinalSig)
                    {
                        lstLoggingModel.Add(new LoggingModel
                        {
                            Remarks = "Updating Overtime request Final Signatures",
                            RemarksAr = "  تعديل اعتمادات طلب الوقت الإضافي النهائى",
                            AuditType = AuditTypes.Insert,
                            OldEntity = null,
                            NewEntity = itemSig
                        });
                    }

                }

                // The log call is made only when at least one entry was built.
                if (lstLoggingModel.Count > 0)
                    LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.WF_OverTimeRequestSignature, lstLoggingModel, logDataThread.ConnectionString,
                        logDataThread.LoggingConnectionString, logDataThread.AppConnectionString, logDataThread.BranchId);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Log Data Error from Menu :OvertimeRequestSignature ", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
            }

        });
        logDataThreadDelegate.IsBackground = true;
        logDataThreadDelegate.Start();
    }
    #endregion

    #region [CMS] - Notification
    // function to prepare the Send mail Notification fields to be send in the email template
    private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long overTimeRequestId, SendEmailDataThread dataThread = null)
    {
        // The single employee is wrapped in a list because the send helper takes a recipient list;
        // subject and body are taken from the template as they are.
        List<EmployeeModel> lstEmp = new List<EmployeeModel>() { employee };
        SendMailWithEmbeddedImagesAsync(RequestType.OverTimeRequest, trackId, lstEmp, null,
            null, emailTemplate.Subject, emailTemplate.Body, overTimeRequestId, dataThread);
    }


    // Build the mail body once the signature is approved or rejected with the email template codes
    private EmailTemplateModel MailBody(string signatureLink, OverTimeRequestModel overTimeRequest, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeRepository empRepository,
        EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
    {
        // emptype is the action byte. 0 picks the next-signer template, and 1 and 2 pick the
        // requester's approved and disapproved templates. Any other value leaves an empty new
        // EmailTemplateModel unless an after-track code is given.
        var employee = empRepository.GetEmpInfoForEmailTemplate(overTimeRequest.EmployeeId);
        EmailTemplateModel template = new EmailTemplateModel();
        switch (emptype)
        {
            case 0:
                template = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeReqForNextEmp, employee.LevelCode.GetValueOrDefault());
                break;
            case 1:
                template = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeEmpRequestApprovedNotificationForRequester, employee.LevelCode.GetValueOrDefault());
                break;
            case 2:
                template = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeEmpRequestDisApprovedNotificationForRequester, employee.LevelCode.GetValueOrDefault());
                break;
        }

        // An after-track template code overrides whatever the switch chose, although the
        // level-based lookup still runs first.
        if (afterTrackEmailTemplateCode is not null)
        {
            template = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
        }

        OverTimeRequestFields fields = GetTemplateFields(signatureLink, overTimeRequest, signatoryEmployee, receiverUser, employee);
        template.Body = template.Body.RazorParse(fields);
        // MessageTemplate is filled from the same fields and then stripped of HTML; when it is
        // empty it is left as it is.
        if (!string.IsNullOrEmpty(template.MessageTemplate))
        {
            template.MessageTemplate = template.MessageTemplate.RazorParse(fields);
            template.MessageTemplate = template.MessageTemplate.HTMLStripper();
        }
        // The subject suffix follows the same rule as in GetEmailTemplateForRequest: an unknown
        // code appends only a space.
        if (template.SubjectAppendCode is not null)
        {
            string subjectAppend = string.Empty;
            switch (template.SubjectAppendCode)
            {
                case (int)SubjectAppendItems.EmployeeNameAr:
                    subjectAppend = employee.Arabic_Name;
                    break;
                case (int)SubjectAppendItems.EmployeeNameEn:
                    subjectAppend = employee.English_Name;
                    break;
            }
            template.Subject = template.Subject + " " + subjectAppend;
        }
        return template;
    }

    private static OverTimeRequestFields GetTemplateFields(string signatureLink, OverTimeRequestModel overTimeRequest, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
    {
        // A null signatory or receiver gives empty names instead of throwing. RequestDate uses the
        // yyyy-MM-dd format, and a null date becomes DateTime's default value.
        return new OverTimeRequestFields
        {
            EmployeeName = employee.English_Name,
            EmployeeNameAr = employee.Arabic_Name,

            DepartmentName = employee.DepartmentName,
            DepartmentNameAr = employee.DepartmentNameAr,

            SectionName = employee.SectionName,
            SectionNameAr = employee.SectionNameAr,

            RequestDate = overTimeRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
            TotalMinutes = overTimeRequest.MinutesCount.ToString(),
            TotalHours = overTimeRequest.TotalHours.ToString(),

            SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
            SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

            ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
            ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,

            SignatureLink = signatureLink
        };
    }

    #endregion

    #region Notification - Firebase
    // Send the mobile notifications in a background thread
    private void SendFirebaseNotification(List<OverTimeSendMailThread> overTimeSendMailLst)
    {
        // Both notification models are built once on the request thread, then reused and
        // overwritten for every queued item inside the thread.
        FirebaseNotificationCommenModel firebaseNotification = new();
        firebaseNotification.RequestType = RequestTypeInt;
        firebaseNotification.ConnectionString = ConnectionString;
        firebaseNotification.CurrentLanguage = CurrentLanguage;
        firebaseNotification.CurrentUserCode = CurrentUser.UserCode;

        FirebaseNotificationCommenModel firebaseNotificationForFinal = new();
        firebaseNotificationForFinal.ConnectionString = ConnectionString;
        firebaseNotificationForFinal.CurrentLanguage = CurrentLanguage;
        firebaseNotificationForFinal.CurrentUserCode = CurrentUser.UserCode;

        SendEmailDataThread dataThread = GetSendEmailDataThread();
        Thread threadForLog = new Thread(delegate (object t)
        {
            try
            {
            // message holds the template code chosen for the latest item; each item starts from
            // that value before the branches below pick a new one.
            int message = 0;
            foreach (var item in overTimeSendMailLst)
            {
                firebaseNotification.NextUserId = item.NextUserId;
                firebaseNotification.AddBy = item.OverTimeRequest.RecordAddBy;
                firebaseNotification.EmployeeCode = item.OverTimeRequest.EmployeeId;
                firebaseNotification.RequestDate = item.OverTimeRequest.RequestDate;
                firebaseNotification.TrackCode = item.OverTimeRequest.TrackCode;

                firebaseNotification.NotificationTemplateCode = message;

                // With no next signer the employee is told the outcome, a refusal as refused.
                // Otherwise an approval goes to the next signer.
                if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != (byte)RequestActions.Refused)
                {
                    // For example, NextUserId 0 with an approval picks the employee template, and
                    // NextUserId 12 with an approval picks the next-employee template.
                    firebaseNotification.NotificationTemplateCode = message = (byte)MobileNotificationTemplates.NotificationForEmployee;
                }
                else if (item.RequestSignatureModel.Approved == (byte)RequestActions.Approved)
                {
                    firebaseNotification.NotificationTemplateCode = message = (byte)MobileNotificationTemplates.NotificationForNextEmployee;
                }
                else if (item.RequestSignatureModel.Approved == (byte)RequestActions.Refused)
                {
                    firebaseNotification.NotificationTemplateCode = message = (byte)MobileNotificationTemplates.NotificationForRefusedEmployee;
                }

                // RequestStatus is Pending while a next signer exists; otherwise it is the action
                // byte that was just saved.
                firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel
                {
                    RequestId = item.OverTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                    SignatureId = item.NextSignId,
                    StepNumber = item.StepNumber,
                    RequestStatus = item.NextUserId > 0 ? (byte)RequestStatus.Pending : item.RequestSignatureModel.Approved,
                    RequestType = RequestTypeInt
                };

                firebaseNotification.SignatureLink = item.SignatureLink;

                #region AR EN
                // Must run after NotificationTemplateCode, RequestType and SignatureLink are set,
                // because the template lookup and field fill read them from the model.
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.OverTimeRequest, firebaseNotification);
                #endregion

                SendFirebaseNotificationSig(firebaseNotification);


                #region Final Request For ALL
                // The final-approval push goes out under the same condition that made the POST
                // Save create final signatures.
                if (item.OverTimeFinalRequired && item.OverTimeRequest.DepartmentApproval == (byte)RequestDepartmentApproval.Approved)
                {
                    OverTimeRequestFinalSignatureRepository overTimeFinalSignaturesRepos =
                        new OverTimeRequestFinalSignatureRepository(firebaseNotificationForFinal.ConnectionString, firebaseNotificationForFinal.CurrentLanguage);
                    // The payload points at the first final signature of the request.
                    long finalSignatureId = overTimeFinalSignaturesRepos.GetFinalSignatureIdForNotificationFirstSign(item.OverTimeRequest.OverTimeRequestId.GetValueOrDefault());

                    firebaseNotificationForFinal.UserIdz = item.UserIdzForFinal;
                    firebaseNotificationForFinal.RequestType = (int)RequestType.OverTimeRequestForAll;// 20;
                    firebaseNotificationForFinal.TrackCode = item.OverTimeRequest.FinalApprovalTrackCode.GetValueOrDefault();
                    firebaseNotificationForFinal.MailingList = item.EmployeeMailingFinalList;

                    // The template code here is a fixed literal, not a MobileNotificationTemplates
                    // member.
                    firebaseNotificationForFinal.NotificationTemplateCode = 73;
                    firebaseNotificationForFinal.SignatureLink = item.SignatureLinkFinal;

                    #region AR EN
                    // RequestType and the template code are set above, so this lookup uses the
                    // final request type's template.
                    firebaseNotificationForFinal.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.OverTimeRequest, firebaseNotificationForFinal);
                    #endregion

                    firebaseNotificationForFinal.FirebaseRequestDataModel = new FirebaseRequestDataModel
                    {
                        RequestId = item.OverTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                        SignatureId = finalSignatureId,
                        StepNumber = 1,
                        RequestType = (int)RequestType.OverTimeRequestForAll
                    };

                    // This call takes a FirebaseNotificationCommenModel, so it goes to the other
                    // overload, not back into this method.
                    SendFirebaseNotification(firebaseNotificationForFinal);
                }
                #endregion
            }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so later items in the batch get no push.
                LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
            }

        });
        threadForLog.IsBackground = true;
        threadForLog.Start();
    }

    // function to prepare the firebase Notification fields to be send in the mobile notification template
    MobileNotificationTemplateModel GetNotificationFieldForRequest(OverTimeRequestModel overTimeRequest, FirebaseNotificationCommenModel firebaseNotification)
    {
        // The repositories use the connection data stored in the notification model, so this can
        // run on the background thread.
        EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
        var employee = empRepository.GetEmpInfoForEmailTemplate(overTimeRequest.EmployeeId);
        EmployeeModel currEmp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, firebaseNotification.CurrentUserCode);
        EmployeeModel empOverTimeMini = empRepository.GetEmpMiniInfo(overTimeRequest.EmployeeId);
        MobileNotificationTemplateRepository templateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
        MobileNotificationTemplateModel mobileNotificationTemplateModel = templateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
        EmployeeModel signatoryEmployee;
        // With a next signer, that user's employee record fills the receiver names; otherwise the
        // requesting employee does.
        if (firebaseNotification.NextUserId != 0)
        {
            signatoryEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, firebaseNotification.NextUserId);
        }
        else
        {
            signatoryEmployee = employee;
        }
        // The current user is the signatory and the record chosen above is the receiver.
        OverTimeRequestFields fields = GetTemplateFields(firebaseNotification.SignatureLink, overTimeRequest, currEmp, signatoryEmployee, employee);
        // Both language bodies are filled from the same fields.
        mobileNotificationTemplateModel.Body = mobileNotificationTemplateModel.Body.RazorParse(fields);
        mobileNotificationTemplateModel.Arabic_Body = mobileNotificationTemplateModel.Arabic_Body.RazorParse(fields);

        return mobileNotificationTemplateModel;
    }

    #endregion

}
