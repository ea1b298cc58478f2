/*
 * Provides the MVC screens and actions through which a signer reviews and approves or refuses
 * employee overtime requests. Index and OverTimeRequest_Read fill the signer's grid, caching the
 * query result in TempData so paging reuses it. Save (GET) builds the popup with localized request
 * details, and Save (POST) or SaveOverTimeSignatureLst stores one or many signatures inside a
 * transaction. Only after a committed save do they email the employee, the request creator or the
 * next signer through MailBody and SendMail, and when auditing is on they queue a background
 * LogData that compares signatures captured before the save with those read after it.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    #region References
    using BLL.Common;
    using BLL.Personal;
    using BLL.WorkFlow;
    using ERPWeb.Helper;
    using Kendo.Mvc.UI;
    using global::Models.Base;
    using global::Models.Common;
    using global::Models.Personal;
    using global::Models.WorkFlow;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Transactions;
    using System.Web.Mvc;
    using LogInterface = BLL.Base.LogInterface;
    using Resources = global::Models.Base.Resources;
    using LookupModel = global::Models.Base.LookupModel;
    using Kendo.Mvc.Extensions;
    using PositionModel = global::Models.Personal.PositionModel;
    using static ERPWeb.Enums;
    #endregion
    /// <summary>
    /// Employee Request Signatures Controller
    /// </summary>
    public class OverTimeSymphonyRequestSignatureController : WorkFlowBaseController
    {
        #region variables
        /// <summary>
        /// Request type UI
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.EmployeeOvertime;

        /// <summary>
        /// Request Type Int
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;

        /// <summary>
        /// Request type used when looking up employees
        /// </summary>
        private const int EmployeeLookupRequestTypeInt = 15;

        /// <summary>
        /// Request type code of a hotel request
        /// </summary>
        private const byte HotelRequestTypeCode = 1;
        #endregion

        #region Actions
        /// <summary>
        /// Gets Index View
        /// </summary>
        /// <returns>Index View</returns>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Each action checks its own system page, so viewing, single approval and multi
            // approval can be granted separately.
            if (!CheckAuthorization((int)SystemPages.OverTimeSignature))
            {
                return View(UnAuthorized);
            }
            var requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            // The request type row supplies two flags that tell the view whether a comment is
            // mandatory when refusing or when approving.
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            this.ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            this.ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            //Get Employee Request Types
            this.ViewBag.RequestEmployeeTypes = CommonHelper.GetEmployeeOverTimeRequestType();
            // A requestId arrives from the link built in MailBody, so an emailed signer can land
            // on the grid with that request passed to the view.
            if (requestId != null)
            {
                this.ViewBag.RequestId = requestId;
            }

            return View();
        }

        /// <summary>
        /// gets signature data
        /// </summary>
        /// <param name="request">Data Source Request</param>
        /// <param name="searchModel"> Employee Search </param>
        /// <param name="isSearch">if is search</param>
        /// <returns>signature data</returns>
        public ActionResult OverTimeRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            List<OverTimeSymphonyRequestModel> lstOverTimeRequestSignatures;
            // The repository is queried only on the first page or an explicit search, and the list
            // is stored in TempData; later pages re-read that cached list and are paged in memory
            // by ToDataSourceResult.
            if (request.Page == 1 || isSearch == true)
            {
                // The search is always forced to the logged-in user, whatever user id the client
                // sent.
                searchModel.SrchUserId = this.CurrentUser.UserCode;
                var overtimeRequestSignatureRepository = new OverTimeSymphonyRequestSignatureRepository(this.ConnectionString, this.CurrentLanguage);
                this.TempData["OverTimeRequestSignatures"] = overtimeRequestSignatureRepository.GetOverTimeSymphonyRequestByUser(searchModel);
            }
            // Peek reads the cached list without marking it for removal, so it survives for the
            // next page request.
            lstOverTimeRequestSignatures = this.TempData.Peek("OverTimeRequestSignatures") as List<OverTimeSymphonyRequestModel>;
            return Json(lstOverTimeRequestSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Edit Action
        /// </summary>
        /// <param name="id">The Signature Id</param>
        /// <param name="requestId">The Request Id</param>
        /// <returns>Edit view</returns>
        public async Task<ActionResult> Save(int? id, int? requestId)
        {
            if (!CheckAuthorization((int)SystemPages.OverTimeSignatureDetails))
            {
                return this.View(UnAuthorized);
            }

            // get request data
            var overtimeRequestRepository = new OverTimeSymphonyRequestSignatureRepository(this.ConnectionString, this.CurrentLanguage);
            // A missing requestId is looked up as 0.
            var overtimeRequest = overtimeRequestRepository.GetOvertimeSymphonyRequestById(requestId ?? 0);

            // set employee image if it is hotel request
            var empRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);
            // Only hotel requests load the employee's profile and image for the view.
            if (overtimeRequest.RequestTypeCode == HotelRequestTypeCode)
            {
                var employeeModel = empRepository.GetEmployeeInfo(overtimeRequest.EmployeeId ?? 0);
                employeeModel.UserImage = await this.GetEmployeeImage(overtimeRequest.EmployeeId ?? 0);
                ViewBag.EmployeeModel = employeeModel;
            }

            // PositionCode is overwritten with the localized position name, so after this point
            // the field holds display text and not a code.
            if (!string.IsNullOrEmpty(overtimeRequest.PositionCode))
            {
                var positionRepository = new PositionRepository(this.ConnectionString, this.CurrentLanguage);
                overtimeRequest.PositionCode = this.CurrentLanguage == Languages.Arabic ? positionRepository.GetById(overtimeRequest.PositionCode).Arabic_Name : positionRepository.GetById(overtimeRequest.PositionCode).Name;
            }

            // gender name
            if (overtimeRequest.GenderCode != null)
            {
                // Any non-null gender code that is not Male is shown as Female.
                overtimeRequest.GenderName = overtimeRequest.GenderCode == (int)EmployeeGender.Male ? Resources.CommonRes.Male : Resources.CommonRes.Female;
            }

            // get section name
            if (!string.IsNullOrEmpty(overtimeRequest.SectionCodeRequest))
            {
                var sectionRepository = new SectionRepository(this.ConnectionString, this.CurrentLanguage);
                // As with the position, SectionCodeRequest is replaced by the Arabic or English
                // section name according to the current language.
                overtimeRequest.SectionCodeRequest = this.CurrentLanguage == Languages.Arabic ? sectionRepository.GetSectionByCode(overtimeRequest.SectionCodeRequest).Arabic_Name : sectionRepository.GetSectionByCode(overtimeRequest.SectionCodeRequest).Name;
            }

            // request type name
            overtimeRequest.RequestTypeName = overtimeRequest.RequestTypeCode == HotelRequestTypeCode ? global::Models.WorkFlow.Resources.OverTimeRequestRes.IsHotelLabel : global::Models.WorkFlow.Resources.OverTimeRequestRes.IsCasualLabel;

            // event name
            var eventTypeRepository = new OvertimeEventTypeRepository(this.ConnectionString, this.CurrentLanguage);
            // A missing event type code is looked up as 0.
            overtimeRequest.EventTypeName = eventTypeRepository.GetOvertimeEventTypeName(overtimeRequest.EventTypeCode ?? 0);

            ViewBag.OverTimeRequest = overtimeRequest;

            var requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            this.ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            this.ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            // The popup model carries the signature and request ids (null becomes 0), the
            // request's attached file name and the employee code so the form can post them back to
            // Save.
            var requestSignatureModel = new OverTimeSymphonyRequestSignatureModel
            {
                OverTimeRequestSignatureId = id ?? 0,
                OverTimeRequestId = requestId ?? 0,
                RequestFileName = overtimeRequest.FileName,
                EmployeeCode = overtimeRequest.EmployeeId ?? 0
            };

            return PartialView(requestSignatureModel);
        }

        /// <summary>
        /// Save approval
        /// </summary>
        /// <param name="requestSignatureModel"> request model </param>
        /// <returns>save action</returns>
        [HttpPost]
        public ActionResult Save(OverTimeSymphonyRequestSignatureModel requestSignatureModel)
        {
            if (!this.CheckAuthorization((int)SystemPages.OverTimeApproval))
            {
                return this.View(this.UnAuthorized);
            }

            try
            {
                // A NotComplete choice is not a decision; it skips saving and returns a prompt to
                // pick another option.
                if (requestSignatureModel.Approved != (byte)RequestState.NotComplete)
                {
                    var overtimeRequestSignatureRepository = new OverTimeSymphonyRequestSignatureRepository(this.ConnectionString, this.CurrentLanguage);
                    var oldSignatures = new List<OverTimeSymphonyRequestSignatureModel>();
                    // Signatures are read before the save only when auditing is on, so LogData can
                    // compare them with the rows read afterwards.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        oldSignatures.AddRange(overtimeRequestSignatureRepository.GetAll(requestSignatureModel.OverTimeRequestId));
                    }

                    // The signature time is the client's local time, stored as a date, an HH:mm:ss
                    // string and a Hijri string.
                    var signatureDate = this.GetClientDateTime(DateTime.UtcNow);
                    requestSignatureModel.SignatureDate = signatureDate;
                    requestSignatureModel.SignatureTime = signatureDate.ToString("HH:mm:ss");
                    requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(signatureDate, (int)DateFormatOutput.String);
                    requestSignatureModel.Turn = 1;
                    requestSignatureModel.UserId = this.CurrentUser.UserCode;

                    bool operationStatus = false;
                    string returnMessage;
                    var empTypeFirstTurn = 0;
                    using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
                    {
                        // Add Signature
                        empTypeFirstTurn = overtimeRequestSignatureRepository.SaveSignature(requestSignatureModel);
                        if (overtimeRequestSignatureRepository.OperationResult > 0)
                        {
                            operationStatus = true;
                        }

                        if (operationStatus)
                        {
                            // Complete is called only when the save wrote rows; otherwise
                            // disposing the scope rolls the signature back.
                            transactionScope.Complete();
                        }
                    }

                    // Send Mail :
                    if (overtimeRequestSignatureRepository.OperationResult > 0)
                    {
                        // Workflow listeners are notified only when the save succeeded.
                        this.StartWorkFlowHub(RequestType.EmployeeOvertime);
                        var empRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);
                        // The current user as an employee record, used as the signatory name in
                        // every mail below.
                        var employee = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, this.CurrentUser.UserCode);
                        var overtimeRequest = overtimeRequestSignatureRepository.GetOvertimeSymphonyRequestById(requestSignatureModel.OverTimeRequestId);
                        // send mail for employee
                        var empUserId = empRepository.GetUserIdByEmployeeCode(overtimeRequest.EmployeeId ?? 0);

                        var requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                        var requestType = requestTypeRepository.GetById(RequestTypeInt);
                        // The request owner is always mailed the decision when notifications are
                        // enabled for this request type.
                        if (requestType.SendEmailNotification)
                        {
                            var empTo = empRepository.GetEmpMiniInfo(overtimeRequest.EmployeeId ?? 0);
                            var model = this.MailBody(overtimeRequest, (byte)requestSignatureModel.Approved, employee, empTo);
                            this.SendMail(empTo, model, overtimeRequest);
                        }

                        // send mail for delegation mail
                        if (requestSignatureModel.Approved == (byte)RequestState.Refused && empUserId != overtimeRequest.RecordAddBy && requestType.SendEmailNotification)
                        {
                            var empDeligateTo = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, overtimeRequest.RecordAddBy);
                            var model = this.MailBody(overtimeRequest, (byte)requestSignatureModel.Approved, employee, empDeligateTo);
                            this.SendMail(empDeligateTo, model, overtimeRequest);
                        }

                        // A non-zero next-signer code means the workflow continues, so that signer
                        // gets the NotComplete notification template; otherwise, on a final
                        // approval, a creator who is not the owner is informed.
                        if (empTypeFirstTurn != 0 && requestType.SendEmailNotification)
                        {
                            var empSignature = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, empTypeFirstTurn);
                            var model = this.MailBody(overtimeRequest, (byte)RequestState.NotComplete, employee, empSignature);
                            this.SendMail(empSignature, model, overtimeRequest);
                        }
                        else
                        {
                            if (requestSignatureModel.Approved == (byte)RequestState.Approved && empUserId != overtimeRequest.RecordAddBy && requestType.SendEmailNotification)
                            {
                                var empDeligateTo = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, overtimeRequest.RecordAddBy);
                                var model = this.MailBody(overtimeRequest, (byte)requestSignatureModel.Approved, employee, empDeligateTo);
                                this.SendMail(empDeligateTo, model, overtimeRequest);
                            }
                        }

                        // Saves the data into the Auditing
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // The request's DepartmentApproval is passed so the audit can also
                            // record its change.
                            this.LogData(requestSignatureModel.OverTimeRequestId, oldSignatures, overtimeRequest.DepartmentApproval);
                        }

                        operationStatus = true;
                        // Success is reported even if mails are skipped because notifications are
                        // disabled.
                        returnMessage = Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
                    }
                    else
                    {
                        operationStatus = false;
                        returnMessage = Resources.ValidationMessageRes.SaveFailed;
                    }

                    return Json(new { flag = operationStatus, message = returnMessage });
                }

                return Json(new { flag = false, message = Resources.ValidationMessageRes.SelectAnotherOption });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save OverTime Request Signature Error");
            }

            // Reached only when an exception was caught and logged.
            return this.Json(new { flag = false, message = Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Logs the changes of the request signatures
        /// </summary>
        /// <param name="overtimeRequestId">The OverTime Request Id</param>
        /// <param name="oldSignatures">The signatures for the request</param>
        /// <param name="departmentApproval">The department approval of the request</param>
        private void LogData(long overtimeRequestId, List<OverTimeSymphonyRequestSignatureModel> oldSignatures, byte departmentApproval)
        {
            // Request data, user code and connection strings are captured on the request thread,
            // because the worker thread runs after the action may have returned.
            var request = this.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = this.ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var th = new Thread(data =>
            {
                var overtimeRequestSignatureRepository = new OverTimeSymphonyRequestSignatureRepository(connectionString, this.CurrentLanguage);
                // Read inside the thread, after the save, so these are the updated signatures.
                var newSignatures = overtimeRequestSignatureRepository.GetAll(overtimeRequestId);
                var log = new List<LoggingModel>();

                foreach (var newEntity in newSignatures)
                {
                    // Single requires exactly one pre-save signature with the same id, pairing
                    // each row's before and after state for an Update entry.
                    var oldEntity = oldSignatures.Single(p => p.OverTimeRequestSignatureId == newEntity.OverTimeRequestSignatureId);
                    log.Add(new LoggingModel
                    {
                        Remarks = "Updating Overtime request Signatures",
                        RemarksAr = "تعديل اعتمادات طلب الوقت الإضافي",
                        AuditType = AuditTypes.Update,
                        OldEntity = oldEntity,
                        NewEntity = newEntity
                    });
                }

                // A non-zero approval is logged as a change from 0 to that value on the request
                // itself.
                if (departmentApproval != 0)
                {
                    log.Add(new LoggingModel
                    {
                        Remarks = "Updating Overtime request Signatures",
                        RemarksAr = "تعديل اعتمادات طلب الوقت الإضافي",
                        AuditType = AuditTypes.Update,
                        OldEntity = new OverTimeSymphonyRequestModel
                        {
                            OverTimeRequestId = overtimeRequestId,
                            DepartmentApproval = 0
                        },
                        NewEntity = new OverTimeSymphonyRequestModel
                        {
                            OverTimeRequestId = overtimeRequestId,
                            DepartmentApproval = departmentApproval
                        }
                    });
                }

                LogAsync(request, userCode, SystemMenus.WorkFlow_EmployeeSignature, log, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive at shutdown, so a pending audit
            // write can be lost then.
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// Sends the mail
        /// </summary>
        /// <param name="employee">The Employee</param>
        /// <param name="emailTemplate">The Email</param>
        /// <param name="model">The OverTime Request</param>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, OverTimeSymphonyRequestModel model)
        {
            // Each mail goes to one recipient; the two null arguments pass nothing else to the
            // mail helper.
            var listTo = new List<EmployeeModel> { employee };
            this.SendMailWithEmbeddedImagesAsync(
                RequestType.EmployeeOvertime,
                model.TrackCode,
                listTo,
                null,
                null,
                emailTemplate.Subject,
                emailTemplate.Body,
                model.OverTimeRequestId ?? 0);
        }

        /// <summary>
        /// Builds the mail for one receiver: picks the template by decision state, fills its Razor
        /// body with request fields, names and a link back to the signature grid, and may append
        /// the creator's name to the subject.
        /// </summary>
        private EmailTemplateModel MailBody(OverTimeSymphonyRequestModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            var redirectLinkSetting = CommonHelper.GetConfigParameter("RedirectLinkText");
            var redirectLinkText = redirectLinkSetting.ConfigValue;
            // Absolute link to Index with the request id and the encrypted selected branch, e.g.
            // request 57 gives "...?requestId=57&branchId=" followed by the encrypted branch id,
            // shown with the configured link text.
            var link = "<a href='" + this.Url.Action("Index", "OverTimeSymphonyRequestSignature", new { Area = "WorkFlow" }, this.Request.Url.Scheme) + "?requestId=" + (model.OverTimeRequestId ?? 0) + $"&branchId={BLL.Base.EncryptionManager.EncryptUrl(this.CurrentUser.SelectedBranchId.ToString())}" + "'>" + redirectLinkText + "</a>";
            var empRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);
            // Template level and subject suffix come from the request creator (RecordAddBy), not
            // from the receiver.
            var employee = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, model.RecordAddBy);
            // Approved selects the accepting template, Refused the refusing one, and any other
            // state, such as the NotComplete passed for the next signer, the notification
            // template.
            var emailTemplateCode = emptype == (byte)RequestState.Approved ? EmailTemplateCodes.OvertimeSymphonyUserAcceptingCode : emptype == (byte)RequestState.Refused ? EmailTemplateCodes.OvertimeSymphonyUserRefusingCode : EmailTemplateCodes.OvertimeSymphonyUserNotificationCode;
            var emailTemplateRepository = new EmailTemplateRepository(this.ConnectionString, this.CurrentLanguage);
            var emailTemplateModel = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCode, employee.LevelCode ?? 0);
            var body = new OverTimeRequestFields
            {
                RequestDate = model.RequestDate.ToString("yyyy-MM-dd"),
                EventLocation = model.EventLocation,
                Comment = model.Comment,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                SignatureLink = link
            };

            emailTemplateModel.Body = emailTemplateModel.Body.RazorParse(body);
            // SubjectAppendCode only adds the creator's Arabic or English name; any other code
            // appends just a trailing space.
            if (emailTemplateModel.SubjectAppendCode != null)
            {
                var subjectAppends = string.Empty;
                switch ((SubjectAppendItems)emailTemplateModel.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        subjectAppends = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectAppends = employee.English_Name;
                        break;
                }
                emailTemplateModel.Subject = emailTemplateModel.Subject + " " + subjectAppends;
            }

            return emailTemplateModel;
        }

        /// <summary>
        /// Shows Request Files
        /// </summary>
        /// <param name="code">The Item Code</param>
        /// <param name="filePath">The File Path</param>
        /// <returns>Reads the File Content</returns>
        public ActionResult ShowRequstFile(int code, string filePath)
        {
            if (!this.CheckAuthorization((int)SystemPages.OverTimeSignatureDetails))
            {
                return this.View(this.UnAuthorized);
            }

            try
            {

                // IF FILE ALREADY EXIST IN THE SERVER ON THE CURRENT BRANCH that means the file got updated
                var filePhysicalPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.WorkFlowFolder + "/OverTimeSymphonyRequest/"), code.ToString("0000000"));
                // The normalized folder path gets exactly one trailing separator so the prefix
                // check below cannot match a sibling folder such as "00000421".
                var baseFullPath = Path.GetFullPath(filePhysicalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string requestFileName = Path.GetFullPath(Path.Combine(filePhysicalPath, filePath));
                // A filePath that resolves outside the request folder, for example one using "..",
                // returns empty content instead of a file.
                if (!requestFileName.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return Content(string.Empty);
                }

                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);

                // Sent inline with a MIME type inferred from the file name's extension.
                return File(System.IO.File.ReadAllBytes(requestFileName), System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show Requst OverTime File Error");
            }

            // Also the result after any read error, which is logged above.
            return Content(string.Empty);
        }

        /// <summary>
        /// Gets Details View
        /// </summary>
        /// <param name="requestId">Request Id Param</param>
        /// <returns>Details View</returns>
        public ActionResult Details(int requestId)
        {
            if (!this.CheckAuthorization((int)(SystemPages.OverTimeSignatureDetails)))
            {
                return this.View(this.UnAuthorized);
            }

            var overtimeRequestRepository = new OverTimeSymphonyRequestRepository(this.ConnectionString, this.CurrentLanguage);
            // Employees and total cost are both fetched by the request's UnitNumber.
            var overtimeRequest = overtimeRequestRepository.GetById(requestId);

            // get request employees
            var overtimeRequestAddModel = overtimeRequestRepository.GetOverTimeRequestEmployees(requestId, overtimeRequest.UnitNumber);
            overtimeRequestAddModel.TotalCost = overtimeRequestRepository.GetTotalCost(overtimeRequest.UnitNumber);

            // get employee types
            ViewBag.RequestEmployeeTypes = CommonHelper.GetEmployeeOverTimeRequestType();

            // get genders
            ViewBag.GenderType = CommonHelper.GetGender();

            // get positions
            var positionRepository = new PositionRepository(this.ConnectionString, this.CurrentLanguage);
            ViewBag.Positions = positionRepository.GetAll();

            // get section name
            var sectionRepository = new SectionRepository(this.ConnectionString, this.CurrentLanguage);
            // The section comes from the employee model, and its name is localized for the view.
            var sectionModel = sectionRepository.GetSectionByCode(overtimeRequestAddModel.SectionCodeRequest);
            ViewBag.SectionNameRequest = this.CurrentLanguage == Languages.Arabic ? sectionModel.Arabic_Name : sectionModel.Name;

            // get budget and actual
            var budgetRepository = new BudgetRepository(this.ConnectionString, this.CurrentLanguage);
            // Budget and actual figures for the same section are shown beside the request.
            ViewBag.Budget = budgetRepository.GetBudgetBySection(overtimeRequestAddModel.SectionCodeRequest);
            ViewBag.Actual = budgetRepository.GetActualBySection(overtimeRequestAddModel.SectionCodeRequest);

            // Ajax calls get the partial view for a popup; direct navigation gets the full page.
            return this.Request.IsAjaxRequest() ? (ActionResult)this.PartialView(overtimeRequestAddModel) : this.View(overtimeRequestAddModel);
        }

        /// <summary>
        /// Save multiple approval
        /// </summary>
        /// <param name="lstRequestSignatureModel"> request model </param>
        /// <returns>multiple save action</returns>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<OverTimeSymphonyRequestSignatureModel>))]
        public ActionResult SaveOverTimeSignatureLst(List<OverTimeSymphonyRequestSignatureModel> lstRequestSignatureModel)
        {
            if (!this.CheckAuthorization((int)SystemPages.OverTimeApprovalMulti))
            {
                return this.View(this.UnAuthorized);
            }

            var isError = false;
            // Each item has its own try, so one failing request is logged and flagged while the
            // rest are still processed.
            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    // NotComplete items are skipped silently and do not count as errors.
                    if (requestSignatureModel.Approved != (byte)RequestState.NotComplete)
                    {
                        var overtimeRequestSignatureRepository = new OverTimeSymphonyRequestSignatureRepository(this.ConnectionString, this.CurrentLanguage);
                        var oldSignatures = new List<OverTimeSymphonyRequestSignatureModel>();
                        if (AppSettings.AuditingDataEnabled)
                        {
                            oldSignatures.AddRange(overtimeRequestSignatureRepository.GetAll(requestSignatureModel.OverTimeRequestId));
                        }

                        var signatureDate = this.GetClientDateTime(DateTime.UtcNow);
                        requestSignatureModel.SignatureDate = signatureDate;
                        requestSignatureModel.SignatureTime = signatureDate.ToString("HH:mm:ss");
                        requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(signatureDate, (int)DateFormatOutput.String);
                        requestSignatureModel.Turn = 1;
                        requestSignatureModel.UserId = this.CurrentUser.UserCode;
                        var empTypeFirstTurn = 0;
                        bool operationStatus = false;
                        // Each item gets its own transaction, so successful items stay committed
                        // when a later one fails.
                        using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
                        {
                            // Add Signature
                            empTypeFirstTurn = overtimeRequestSignatureRepository.SaveSignature(requestSignatureModel);
                            if (overtimeRequestSignatureRepository.OperationResult > 0)
                            {
                                operationStatus = true;
                            }

                            if (operationStatus)
                            {
                                transactionScope.Complete();
                            }
                        }

                        // Send Mail :
                        if (overtimeRequestSignatureRepository.OperationResult > 0)
                        {
                            var empRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);
                            var employee = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, this.CurrentUser.UserCode);
                            var overtimeRequest = overtimeRequestSignatureRepository.GetOvertimeSymphonyRequestById(requestSignatureModel.OverTimeRequestId);
                            // send mail for employee
                            var empUserId = empRepository.GetUserIdByEmployeeCode(overtimeRequest.EmployeeId ?? 0);
                            var requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                            var requestType = requestTypeRepository.GetById(RequestTypeInt);
                            // Fetched even when notifications are off; only the send is
                            // conditional.
                            var empTo = empRepository.GetEmpMiniInfo(overtimeRequest.EmployeeId ?? 0);
                            EmailTemplateModel model;
                            if (requestType.SendEmailNotification)
                            {
                                model = this.MailBody(overtimeRequest, (byte)requestSignatureModel.Approved, employee, empTo);
                                this.SendMail(empTo, model, overtimeRequest);
                            }

                            // Same recipient rules as the single Save: creator on refusal, next
                            // signer while the workflow continues, creator on final approval when
                            // the creator is not the owner.
                            if (requestSignatureModel.Approved == (byte)RequestState.Refused && empUserId != overtimeRequest.RecordAddBy && requestType.SendEmailNotification)
                            {
                                // send mail for delegation mail
                                var empDeligateTo = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, overtimeRequest.RecordAddBy);
                                model = this.MailBody(overtimeRequest, (byte)requestSignatureModel.Approved, employee, empDeligateTo);
                                this.SendMail(empDeligateTo, model, overtimeRequest);
                            }

                            if (empTypeFirstTurn != 0 && requestType.SendEmailNotification)
                            {
                                var empSignature = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, empTypeFirstTurn);
                                model = this.MailBody(overtimeRequest, (byte)RequestState.NotComplete, employee, empSignature);
                                this.SendMail(empSignature, model, overtimeRequest);
                            }
                            else
                            {
                                if (requestSignatureModel.Approved == (byte)RequestState.Approved && empUserId != overtimeRequest.RecordAddBy && requestType.SendEmailNotification)
                                {
                                    var empDeligateTo = empRepository.GetEmployeeByUserType((int)RequestUserTypes.RequestUser, EmployeeLookupRequestTypeInt, overtimeRequest.RecordAddBy);
                                    model = this.MailBody(overtimeRequest, (byte)requestSignatureModel.Approved, employee, empDeligateTo);
                                    this.SendMail(empDeligateTo, model, overtimeRequest);
                                }
                            }

                            // Saves the data into the Auditing
                            if (AppSettings.AuditingDataEnabled)
                            {
                                this.LogData(requestSignatureModel.OverTimeRequestId, oldSignatures, overtimeRequest.DepartmentApproval);
                            }
                        }
                        else
                        {
                            // A save that wrote no rows counts as an error without stopping the
                            // loop.
                            isError = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    isError = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Overtime Request Signature Error");
                }
            }

            // Failure is reported only when a single item was sent; with several items any error
            // still returns flag true with the partial-success message.
            if (isError && lstRequestSignatureModel.Count == 1)
            {
                return this.Json(new { flag = false, message = Resources.ValidationMessageRes.SaveFailed });
            }

            // Listeners are notified once for the whole batch, whether or not some items failed.
            this.StartWorkFlowHub(RequestType.EmployeeOvertime);
            return isError ? this.Json(new { flag = true, message = Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows }) : this.Json(new { flag = true, message = Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
        #endregion
    }
}
