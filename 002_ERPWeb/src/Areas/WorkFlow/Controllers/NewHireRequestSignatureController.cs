/*
 * Runs the signing step of the new-hire request workflow for the signed-in user. It lists the
 * requests waiting on that user, shows the sign form, and bulk-saves approve, reject or return
 * replies. It also serves the files attached to a request. The POST Save checks each row with
 * validateSaveSignature and saves it in its own transaction. When notifications are on, it also
 * runs CheckSendEmailAfterTrackToUserType and collects a NewHireSendMailThread for every committed
 * row. After the loop it notifies the workflow hub and passes the pre-save signature snapshots to
 * LogDataLstSave and the collected rows to SendMailInThread. Both of those do their work on
 * background threads, where MailBody builds each message and SendMail dispatches it.
 */
using System;
using Models.ERP;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using BLL.WorkFlow;
using BLL.Personal;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Kendo.Mvc.UI;
using BLL.Base;
using BLL.Common;
using System.Net.Mail;
using System.IO;
using Models.Common;
using Models.AdminComm;
using BLL.AdminComm;
using Models.Personal;
using ERPWeb.Models;
using Models.Attendance;
using System.Threading;
using System.Transactions;
using Models.Logging;
using BLL.Logging;
using static ERPWeb.Enums;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class NewHireRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Every repository lookup, template lookup, file path and mail call in this controller
        /// uses this request type, so the controller handles only new-hire requests.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.NewHireRequest;
        const int RequestTypeInt = (int)RequestType.NewHireRequest;

        /// <summary>
        /// Checks the page permission first, then loads the request type's settings. The view needs
        /// the two comment-mandatory flags to decide which reply requires a comment. The optional
        /// requestId is passed through so the view can target one request.
        /// </summary>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            if (!CheckAuthorization((int)SystemPages.NewHireRequestSignatures))
                return View(UnAuthorized);

            RequestTypeRepository RequestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel RequestTypeModel = RequestTypeRepo.GetById((int)RequestTypeEnum);

            ViewBag.SignatureRefusedComentMandatory = RequestTypeModel.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = RequestTypeModel.SignatureApprovedCommentMandatory;

            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        /// <summary>
        /// The list is loaded from the database only on the first page or when isSearch is true,
        /// and then cached in TempData. Later paging and sorting calls read that cached list with
        /// Peek, which keeps it for the next call, and ToDataSourceResult pages it in memory.
        /// </summary>
        public ActionResult NewHireRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            if (request.Page == 1 || isSearch == true)
            {
                // reading the list.
                searchModel.SrchUserId = CurrentUser.UserCode;
                NewHireRequestSignatureRepository NewHireRequestSignatureRepo = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["NewHireRequestSignatures"] = NewHireRequestSignatureRepo.GetNewHireRequestsByUser(searchModel);
            }

            List<NewHireRequestModel> NewHireRequestSignatures = TempData.Peek("NewHireRequestSignatures") as List<NewHireRequestModel>;
            return Json(NewHireRequestSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the form model from the signature id and request id. The step number comes from
        /// the stored signature, so the form shows the saved step rather than a value from the
        /// client.
        /// </summary>
        public ActionResult Save(int id, int requestId)
        {
            if (!CheckAuthorization((int)SystemPages.NewHireRequestSignatureDetails))
            {
                return View(UnAuthorized);
            }

            // Create New Hire Signature Model
            NewHireRequestSignatureModel dto = new NewHireRequestSignatureModel();
            dto.NewHireRequestSignatureCode = id;
            dto.NewHireRequestCode = requestId;

            //Get New Hire Request
            NewHireRequestRepository NewHireRequestRepo = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            NewHireRequestModel NewHireRequest = NewHireRequestRepo.GetById(requestId);

            //Get New Hire Request Signature
            NewHireRequestSignatureRepository NewHireSignatureRepo = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
            NewHireRequestSignatureModel NewHireSignature = NewHireSignatureRepo.GetById(id);
            dto.StepNumber = NewHireSignature.StepNumber;
            
            //Get Employee Track
            TrackRepository trackRepo = new TrackRepository(ConnectionString, Languages.Arabic);
            TrackModel trackModel = trackRepo.GetById(NewHireRequest.TrackCode);
            ViewBag.TrackIsOrdered = trackModel.IsOrdered;

            //Check Fields
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var AttRequestTypeModel = requestTypeRepo.GetById((int)RequestTypeEnum);

            ViewBag.SignatureRefusedComentMandatory = AttRequestTypeModel.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentmandatory = AttRequestTypeModel.SignatureApprovedCommentMandatory;

            // Ajax callers get the form as a partial view without the layout; normal navigation
            // gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(dto);

            return View(dto);

        }

        /// <summary>
        /// Returns false with errorMessage set at the first rule that fails. A rejection or an
        /// approval with an empty comment fails only when the request type makes that comment
        /// mandatory. A return with an empty comment always fails, and a reply of None always
        /// fails. The stored signature must then be neither Pass nor Pending in its turn, and it
        /// must belong to the current user.
        /// </summary>
        private bool validateSaveSignature(NewHireRequestSignatureModel dto, ref string errorMessage)
        {
            if (dto.Approved == (byte)RequestSignatureReply.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository repo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool canrefused = repo.CheckSignatureRefusedComentMandatory((int)RequestTypeEnum);

                if (canrefused)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository repo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var approved = repo.CheckSignatureApprovedComentMandatory((int)RequestTypeEnum);
                if (approved)
                {
                    errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Return && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)RequestSignatureReply.None)
            {
                errorMessage = WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            // The turn and owner checks read the stored row, not the dto. Save has already set
            // dto.Turn to Pass before calling this method, so checking the dto would always report
            // the action as taken.
            NewHireRequestSignatureRepository NewHireSignatureRepo = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
            NewHireRequestSignatureModel Signature = NewHireSignatureRepo.GetById(dto.NewHireRequestSignatureCode);

            if (Signature.Turn == (int)Turn.Pass)
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (Signature.Turn == (int)Turn.Pending)
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            else if (Signature.UserCode != CurrentUser.UserCode)
            {
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;

        }

        /// <summary>
        /// JsonFilter binds the request body to the list parameter, so the client posts a JSON
        /// array of signature rows.
        /// </summary>
        [HttpPost]
       [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<NewHireRequestSignatureModel>))]
        public ActionResult Save(List<NewHireRequestSignatureModel> lstRequestSignatureModel)
        {
            if (!CheckAuthorization((int)SystemPages.ApproveRejectNewHireRequestSignature))
            {
                return View(UnAuthorized);
            }

            NewHireRequestSignatureRepository requestSignatureRepo = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
            NewHireRequestRepository requestRepo = new NewHireRequestRepository(ConnectionString, CurrentLanguage);

            bool hasErrors = false;
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // One row with no reply rejects the whole batch before anything is read or saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RequestSignatureReply.None))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption), JsonRequestBehavior.AllowGet);

            // When auditing is on, old values are read before any row is saved, so LogDataLstSave
            // can compare them with the saved state afterwards.
            List<NewHireRequestSignatureModel>  oldSignatures = new List<NewHireRequestSignatureModel>();
            if (AppSettings.AuditingDataEnabled)
                oldSignatures.AddRange(requestSignatureRepo.GetAllByIdz(lstRequestSignatureModel.Select(x => x.NewHireRequestCode).ToList()));

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel HRbyUserTypeEmp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);
            RequestTypeModel requestTypeModel = requestTypeRepo.GetById((int)RequestTypeEnum);

            NewHireRequestModel HireRequestModel = null;
            List<NewHireSendMailThread> HireSendMailLst = new List<NewHireSendMailThread>();
            // resultOnBreak is the per-row success flag. validateSaveSignatureErrorMessage is
            // shared by all rows, so only the last error written is kept.
            bool resultOnBreak = false;
            string validateSaveSignatureErrorMessage = string.Empty;
            foreach (var dto in lstRequestSignatureModel)
            {
                try
                {
                    // The signature time is the client's local time, stored three ways. For a
                    // client time of 2:05:09 PM, SignatureTime is "14:05:09", and the Hijri date
                    // comes from the same value.
                    dto.SignatureDate = GetClientDateTime(DateTime.UtcNow);
                    dto.SignatureTime = dto.SignatureDate.Value.ToString("HH:mm:ss");
                    dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.Value);
                    dto.UserCode = CurrentUser.UserCode;
                    // Marks the saved row as acted on. This has no effect on validation, which
                    // reads the stored turn.
                    dto.Turn = (int)Turn.Pass;
                    int NextUserId = 0;
                    
                    resultOnBreak = validateSaveSignature(dto, ref validateSaveSignatureErrorMessage);
                    if (!resultOnBreak)
                    {
                        hasErrors = true;
                        continue;
                    }

                    // Each row has its own transaction, so a failed row does not undo rows already
                    // committed. If the scope is disposed without Complete, because the
                    // after-track check failed or an exception was thrown, that row's save is
                    // rolled back.
                    using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                    {
                        // Both values are reset for every row, so a row whose save reports no
                        // result never reuses the previous row's request or success flag.
                        resultOnBreak = false;
                        HireRequestModel = null;
                        // SaveSignature also sets OperationResult, which is checked below. The
                        // returned next user id is sent with the mail data, and zero means no next
                        // signer is emailed.
                        NextUserId = requestSignatureRepo.SaveSignature(dto);

                        if (requestSignatureRepo.OperationResult > 0)
                        {
                            resultOnBreak = true;
                            if (requestTypeModel.SendEmailNotification)
                            {
                                HireRequestModel = requestRepo.GetNewHireRequestWithSig(dto.NewHireRequestCode);
                                // At the last step this call can set resultOnBreak to false and
                                // write an error message, which rolls back this row's save.
                                CheckSendEmailAfterTrackToUserType(empRepository, HireRequestModel, dto, ref resultOnBreak, ref validateSaveSignatureErrorMessage);
                            }
                        }

                        // Only committed rows are queued for mail. When notifications are off,
                        // HireRequestModel stays null and the link is built with request code 0.
                        if (resultOnBreak)
                        {
                            HireSendMailLst.Add(new NewHireSendMailThread()
                            {
                                NewHireRequest = HireRequestModel,
                                RequestSignatureModel = dto,
                                NextUserId = NextUserId,
                                SignatureLink = GetSignatureLink((int)RequestTypeEnum, (double)(HireRequestModel?.NewHireRequestCode).GetValueOrDefault())
                            });

                            scope.Complete();
                        }
                    }

                    if (!resultOnBreak)
                        hasErrors = true;
                }
                catch (Exception ex)
                {
                    hasErrors = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save New Hire Signature Error");
                }
            }

            // A one-row batch that fails returns SaveFailed and skips the hub, the audit log and
            // the mail. A larger batch always continues and reports success, even when every row
            // failed.
            if (hasErrors && lstRequestSignatureModel.Count == 1)
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed), JsonRequestBehavior.AllowGet);
            }

            StartWorkFlowHub(RequestTypeEnum);

            // Auditing uses the snapshot taken before the loop, and LogDataLstSave reads the new
            // state on its own thread.
            if (AppSettings.AuditingDataEnabled)
                LogDataLstSave(oldSignatures);

            // Mail is sent after the response data is ready. SendMailInThread starts a background
            // thread and returns at once, so the action does not wait for SMTP.
            if (requestTypeModel.SendEmailNotification)
                SendMailInThread(HireSendMailLst);
            
            if(hasErrors)
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows),JsonRequestBehavior.AllowGet);
            
            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Runs only when this row is the request's highest step. It then needs a recipient for
        /// every user type listed on the track, unless the track sets SkippSendEmailAfterTrack. A
        /// missing recipient sets status to false, and a later user type that is found never sets
        /// it back to true.
        /// </summary>
        private void CheckSendEmailAfterTrackToUserType(EmployeeRepository empRepository, NewHireRequestModel newHireRequest, NewHireRequestSignatureModel model, ref bool status, ref string Message)
        {
            var MaxStepNumber = newHireRequest.NewHireRequestSignatures.Max(x => x.StepNumber);
            var currentStepNumber = newHireRequest.NewHireRequestSignatures.FirstOrDefault(x => x.NewHireRequestSignatureCode == model.NewHireRequestSignatureCode).StepNumber;

            if (MaxStepNumber == currentStepNumber)
            {
                TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                TrackModel trackModel = trackRepo.GetById(newHireRequest.TrackCode);

                if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrackToUserTypes))
                {
                    // The track stores user types as a comma-separated list, so "3,5" becomes [3,
                    // 5]. A non-numeric entry makes int.Parse throw, and Save's catch then records
                    // the row as an error and rolls it back.
                    List<int> sendemailusertype = trackModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                    foreach (int usertype in sendemailusertype)
                    {
                        // Each user type is looked up relative to the employee who created the
                        // request, found from the creator's user id.
                        var empcode = empRepository.GetEmployeeCodeByUserId(newHireRequest.CreatedBy);
                        var afterTrackEmp = empRepository.GetEmployeeByUserType(empcode, usertype);

                        if (afterTrackEmp == null 
                            && !trackModel.SkippSendEmailAfterTrack)
                        {
                            Message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                            status = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serves one image from the request's EmployeeImage folder. The folder path is the
        /// workflow folder, then the request type number padded to three digits, then the request
        /// code padded to seven digits. For example, code 42 becomes "0000042". Any failure, such
        /// as a missing file, is logged and returns empty content.
        /// </summary>
        public ActionResult ShowEmployeeImage(int code, string filePath)
        {
            try
            {
                string FolderPath = System.IO.Path.Combine(Server.MapPath($@"{CommonHelper.SelectedBranch.WorkFlowFolder}/{(int)RequestTypeEnum:000}/{code.ToString("0000000")}"), "EmployeeImage");

                //Concating Final Path of the file.
                string FinalPath = System.IO.Path.Combine(FolderPath, filePath);
                // Path.Combine returns filePath unchanged when it is absolute, and ".." segments
                // can climb out of the folder. In both cases the resolved path falls outside
                // FolderPath and the action returns empty content.
                if (!IsInsideFolder(FolderPath, FinalPath))
                    return Content(string.Empty);

                // An inline disposition lets the browser display the file instead of downloading
                // it. The MIME type below comes from the file name's extension.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(FinalPath), MimeMapping.GetMimeMapping(filePath));

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show Employee Image New Hire File Error");
            }
            return Content(string.Empty);
        }

        /// <summary>
        /// Serves a document from the request's own folder, which has no EmployeeImage subfolder.
        /// Empty content is returned on any failure or when the resolved path falls outside the
        /// folder.
        /// </summary>
        public ActionResult ShowDocumentsTypeFile(string filePath, int code, int documentsTypeCode)
        {
            try
            {
                string FolderPath = System.IO.Path.Combine(Server.MapPath($@"{CommonHelper.SelectedBranch.WorkFlowFolder}/{(int)RequestTypeEnum:000}"), code.ToString("0000000"));

                // Typed documents are stored with their type code as a prefix, so type 7 with
                // "passport.pdf" reads "7_passport.pdf". Any directory part of filePath is dropped
                // in that case. With a type code of zero or less, the name is used as given.
                filePath = documentsTypeCode > 0 ? documentsTypeCode.ToString() + "_" +
                    System.IO.Path.GetFileNameWithoutExtension(filePath) + System.IO.Path.GetExtension(filePath) : filePath;

                //Concating Final Path of the file.
                string FinalPath = System.IO.Path.Combine(FolderPath, filePath);
                if (!IsInsideFolder(FolderPath, FinalPath))
                    return Content(string.Empty);

                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(FinalPath), MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show Employee Document New Hire File Error");

            }
            return Content(string.Empty);
        }

        /// <summary>
        /// Both paths go through GetFullPath, which resolves "." and "..". The base path is made to
        /// end with exactly one separator, so "C:\w\001" does not match "C:\w\0010\x". The
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folderPath, string fullPath)
        {
            string basePath = System.IO.Path.GetFullPath(folderPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(fullPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The lambda reads its connection string, language and user only from dataThread, which is
        /// captured on the request thread before the thread starts. Each queued row is handled in
        /// its own try block, so one failing row is logged and the rest are still sent.
        /// </summary>
        private void SendMailInThread(List<NewHireSendMailThread> NewHireSendMailLst)
        {
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            //call background to send email
            var thread = new Thread(t =>
            {
                EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                // The signing user, resolved as an employee, is named as the signatory in every
                // message this thread builds.
                EmployeeModel HRbyUserTypeEmp = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, dataThread.UserCode);

                TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                
                foreach (NewHireSendMailThread model in NewHireSendMailLst)
                {
                    try
                    {
                    NewHireRequestModel HireRequestModel = model.NewHireRequest;
                    NewHireRequestSignatureModel signatureModel = model.RequestSignatureModel;
                    string signatureLink = model.SignatureLink;
                    #region Emails for TrackModel
                    // Track-level emails go out only when the request's DepartmentApproval equals
                    // 1.
                    if (HireRequestModel.DepartmentApproval == 1)
                    {
                        TrackModel trackModel = trackRepo.GetById(HireRequestModel.TrackCode);

                        if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrackToUserTypes))
                        {
                            List<int> sendemailusertype = trackModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                            foreach (int usertype in sendemailusertype)
                            {
                                // Unlike the pre-save check, this lookup is relative to the
                                // request's EmployeeCode. A user type with no match is skipped
                                // silently.
                                EmployeeModel afterTrackEmp = empRepository.GetEmployeeByUserType((int)HireRequestModel.EmployeeCode, usertype);
                                if (afterTrackEmp != null)
                                {
                                    // Passing the track's template code makes MailBody use that
                                    // template instead of the one chosen by the reply.
                                    EmailTemplateModel afterTrackMailBody = MailBody(signatureLink, HireRequestModel, signatureModel.Approved, HRbyUserTypeEmp, afterTrackEmp, empRepository, emailTemplateRepo, trackModel.EmailUserTypeAfterTrackTemplateCode);
                                    SendMail(afterTrackEmp, afterTrackMailBody, HireRequestModel.TrackCode, HireRequestModel.NewHireRequestCode.GetValueOrDefault(), dataThread);
                                }
                            }
                        }

                        // SendEmailAfterTrack holds a raw address. It is placed on an otherwise
                        // empty EmployeeModel, and the receiver passed to MailBody is null, so the
                        // receiver names in the body are empty.
                        if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrack))
                        {
                            EmployeeModel emp = new EmployeeModel();
                            EmailTemplateModel mailBody = MailBody(signatureLink, HireRequestModel, signatureModel.Approved, HRbyUserTypeEmp, null, empRepository, emailTemplateRepo);

                            emp.EMail = trackModel.SendEmailAfterTrack;
                            SendMail(emp, mailBody, HireRequestModel.TrackCode, HireRequestModel.NewHireRequestCode.GetValueOrDefault(), dataThread);
                        }
                    }
                    #endregion

                    #region Send Email To User CreatedBy

                    // The creator of the request is always emailed, and the reply byte itself is
                    // the template selector in MailBody.
                    EmployeeModel employee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, HireRequestModel.CreatedBy);
                    EmailTemplateModel MailBodyModel = MailBody(signatureLink, HireRequestModel, signatureModel.Approved, HRbyUserTypeEmp, employee, empRepository, emailTemplateRepo);

                    SendMail(employee, MailBodyModel, HireRequestModel.TrackCode, HireRequestModel.NewHireRequestCode.GetValueOrDefault(), dataThread);

                    #endregion
                    #region Send Email To Next Sequence
                    // A next signer exists only when SaveSignature returned a non-zero user id.
                    // That signer always gets template selector 0.
                    if (model.NextUserId != 0)
                    {
                        EmployeeModel HireEmployeeModel = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, model.NextUserId);

                        EmailTemplateModel MailBodyModel2 = MailBody(signatureLink, HireRequestModel, 0, HRbyUserTypeEmp, HireEmployeeModel, empRepository, emailTemplateRepo);

                        SendMail(HireEmployeeModel, MailBodyModel2, HireRequestModel.TrackCode, HireRequestModel.NewHireRequestCode.GetValueOrDefault(), dataThread);
                    }
                    #endregion

                    #region Send Email When Refused
                    // EmployeeCode.Value throws when the request has no employee code, and the
                    // exception lands in this item's catch. Rejection and approval mails go to the
                    // creator only when the creator is not the employee's own user.
                    int? HireRequestModelEmployeeUserId = empRepository.GetUserIdByEmployeeCode(HireRequestModel.EmployeeCode.Value);
                    if (signatureModel.Approved == (byte)RequestSignatureReply.Rejected && HireRequestModel.CreatedBy != HireRequestModelEmployeeUserId)
                    {
                        EmployeeModel HireEmployeeModel = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, HireRequestModel.CreatedBy);
                        EmailTemplateModel MailBodyModel2 = MailBody(signatureLink, HireRequestModel, 2, HRbyUserTypeEmp, HireEmployeeModel, empRepository, emailTemplateRepo);

                        SendMail(HireEmployeeModel, MailBodyModel2, HireRequestModel.TrackCode, HireRequestModel.NewHireRequestCode.GetValueOrDefault(), dataThread);
                    }

                    if (HireRequestModel.DepartmentApproval == 1)
                    {
                        if (signatureModel.Approved == (byte)RequestSignatureReply.Approved && HireRequestModel.CreatedBy != HireRequestModelEmployeeUserId)
                        {
                            EmployeeModel HireEmployeeModel = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, HireRequestModel.CreatedBy);
                            EmailTemplateModel MailBodyModel2 = MailBody(signatureLink, HireRequestModel, 1, HRbyUserTypeEmp, HireEmployeeModel, empRepository, emailTemplateRepo);

                            SendMail(HireEmployeeModel, MailBodyModel2, HireRequestModel.TrackCode, HireRequestModel.NewHireRequestCode.GetValueOrDefault(), dataThread);
                        }
                    }

                    #endregion
                    }
                    catch (Exception ex)
                    {
                        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Send New Hire Signature Mail Error");
                    }
                }
            });
            // As a background thread it does not keep the process alive, and nothing waits for it
            // or observes its result.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Request, user and connection values are copied to locals on the request thread before
        /// the worker starts. The worker reads the saved state of every affected request and pairs
        /// each new signature with its old snapshot by signature code. Single requires exactly one
        /// old snapshot per new signature.
        /// </summary>
        private void LogDataLstSave(List<NewHireRequestSignatureModel> oldSignatures)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            NewHireRequestRepository requestRepo = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            NewHireRequestSignatureRepository signatureRepo = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Distinct collapses several signatures on the same request to one id, so each request
            // is read and logged once.
            List<int> NewHireRequestIdLst = oldSignatures.Select(x => x.NewHireRequestCode).Distinct().ToList();
            var thread = new Thread(t =>
            {
                List<LoggingModel> loggingList = new List<LoggingModel>();
                List<NewHireRequestModel> newHireRequestLst = requestRepo.GetNewHireRequestByRequestIdz(NewHireRequestIdLst);

                foreach (int newHireRequestId in NewHireRequestIdLst)
                {
                    NewHireRequestModel newEntity = newHireRequestLst.FirstOrDefault(p => p.NewHireRequestCode == newHireRequestId);
                    List<NewHireRequestSignatureModel> newSignatureLst = newEntity.NewHireRequestSignatures;
                    foreach (NewHireRequestSignatureModel newSignature in newSignatureLst)
                    {
                        NewHireRequestSignatureModel oldSignature = oldSignatures.Single(p => p.NewHireRequestSignatureCode == newSignature.NewHireRequestSignatureCode);
                        //ضافة سجلات تدقيق لجدول اعتمادات طلب توظيف جديد 
                        loggingList.Add(new LoggingModel()
                        {
                            Remarks = "Updating New Hire request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب توظيف جديد ",
                            AuditType = AuditTypes.Updated,
                            OldEntity = oldSignature,
                            NewEntity = newSignature
                        });
                    }

                    // An extra record logs the DepartmentApproval change. Its old side is always
                    // built as Draft rather than read from the snapshot.
                    if (newEntity.DepartmentApproval != (int)DepartmentApprovalType.Draft)
                    {
                        //تعديل خاصية تحويل الطلب إلى مسؤول القسم في سجل تدقيق 
                        loggingList.Add(new LoggingModel()
                        {
                            Remarks = "Updating New Hire request Signatures",
                            RemarksAr = "تعديل اعتمادات طلب توظيف جديد ",
                            AuditType = AuditTypes.Updated,
                            OldEntity = new NewHireRequestModel()
                            {
                                NewHireRequestCode = newHireRequestId,
                                DepartmentApproval = (int)DepartmentApprovalType.Draft
                            },
                            NewEntity = new NewHireRequestModel()
                            {
                                NewHireRequestCode = newHireRequestId,
                                DepartmentApproval = newEntity.DepartmentApproval
                            }
                        });
                    }
                }
                
                // LogAsync is skipped when no request produced a record.
                if (loggingList.Count > 0)
                    LogAsync(request, userCode, SystemMenus.NewHireRequestSignatures, loggingList, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Chooses a template by the reply selector: 0 for a notice to the signatory, 1 for
        /// approval, 2 for rejection. Any other value leaves a blank template. The lookup also uses
        /// the creator's LevelCode, with 0 when it has none. A given afterTrackEmailTemplateCode
        /// replaces that choice, the body is rendered through RazorParse with the request and name
        /// fields, and the subject may get a name appended.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, NewHireRequestModel newHireRequest, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser,
            EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            // The employee loaded here is always the request's creator, not the receiver. The
            // template level and the subject name both come from it.
            EmployeeModel EmployeeModel = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, newHireRequest.CreatedBy);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailsTypes.NewHireHiringToSignatory, EmployeeModel.LevelCode ?? 0);
                    break;
                case 1:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailsTypes.NewHireHiringApprove, EmployeeModel.LevelCode ?? 0);
                    break;
                case 2:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailsTypes.NewHireHiringReject, EmployeeModel.LevelCode ?? 0);
                    break;
            }

            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = emailTemplateRepo.GetById((int)afterTrackEmailTemplateCode);
            }

            NewHireRequestFields mailFields = new NewHireRequestFields()
            {
                EmployeeCode = newHireRequest.EmployeeCode.ToString(),
                Name = newHireRequest.Name,
                Arabic_Name = newHireRequest.Arabic_Name,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                SignatureLink = signatureLink,
            };
            emailTemplate.Body = emailTemplate.Body.RazorParse(mailFields);
            // A subject append code adds a space and the creator's Arabic or English name, so
            // "Hiring" becomes "Hiring " plus the name. Any other code adds only the space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string username = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        username = EmployeeModel.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        username = EmployeeModel.English_Name;
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + username;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Wraps the one recipient in a list and passes the request type, track and request code
        /// along with the rendered subject and body.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long newHireRequestId, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> employeeLst = new List<EmployeeModel> { employee };
            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, trackId, employeeLst, null, null, emailTemplate.Subject, emailTemplate.Body, newHireRequestId, dataThread);
        }
    }
}
