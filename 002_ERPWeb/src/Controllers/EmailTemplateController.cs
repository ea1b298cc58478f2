/*
 * Backs the email template administration screen: the Kendo grid listing, the add/edit form and
 * its post, deletion, and JSON lookups for modules, template types, templates and the placeholders
 * a template body may contain. Every action builds its own repository from ConnectionString and
 * CurrentLanguage, so no repository state is kept between requests. Save and Delete check a
 * CommonPrivileges value through CheckAuthorization and turn the repository's OperationResult into
 * a success flag and message. With AppSettings.AuditingDataEnabled on, they read the old row
 * before changing it and pass it to LogDataSave or LogDataDelete, which write the audit entry on a
 * background thread.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.Dashboard.Personnel;
using Models.PMS;
using Models.Recruitment;
using Models.Training;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ClientRequestsDto;
using Models.WorkFlow.RecruitRequests.Dto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using Models.Appraisal;
using Models.Personal;
using ERPWeb.Helper;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// CheckAuthorization, ConnectionString, LoggingConnectionString, CurrentLanguage, CurrentUser,
    /// UnAuthorized, GetModelError and LogAsync are not declared in this class, so they come from
    /// BaseController or its bases. Each action that changes data repeats the same pattern:
    /// authorize, build a repository, act, map OperationResult to a message, then audit only on
    /// success.
    /// </summary>
    public class EmailTemplateController : BaseController
    {
        /// <summary>
        /// Shows the list page only to users holding the View privilege and otherwise returns the
        /// UnAuthorized view. Before rendering, it loads the active request types in the current
        /// language into ViewBag.RequestTypes, so the page has them without a separate request.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (CheckAuthorization((int)CommonPrivileges.View))
            {
                var request_types = new RequestTypeRepository(ConnectionString, CurrentLanguage).GetAllActiveTypes();
                ViewBag.RequestTypes = request_types;
                return View();
            }
            return View(UnAuthorized);
         }


        /// <summary>
        /// Supplies the grid's data. The three optional filters go to the repository's GetAll, and
        /// a null filter is passed through as null. ToDataSourceResult then applies the paging,
        /// sorting and filtering that the grid sent in request to that result. AllowGet is required
        /// because MVC refuses to return JSON to a GET request without it.
        /// </summary>
        public ActionResult EmailTemplate_Read([DataSourceRequest] DataSourceRequest request, int? srchAppModuleCode, int? srchEmailTemplateTypeCode, int? srchRequestTypeCode)
        {
            EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            return Json(_repo.GetAll(srchAppModuleCode, srchEmailTemplateTypeCode, srchRequestTypeCode).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Serves the form for both adding and editing. A present id means edit and needs the Edit
        /// privilege, and a missing id means add and needs Add. For example, Save(12) loads
        /// template 12 and checks Edit, while Save() builds a blank model and checks Add.
        /// </summary>
        public ActionResult Save(int? id)
        {
            CommonPrivileges priv = id.HasValue ? CommonPrivileges.Edit : CommonPrivileges.Add;
            if (CheckAuthorization((int)priv))
            {
                EmailTemplateModel model;
                EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                if (id.HasValue)
                {
                    model = _repo.GetById(id.Value);
                    // The module and request type are copied from the template's
                    // EmailTemplateType, so the edit form opens with the module and request type
                    // of the type the stored template already uses. This relies on GetById
                    // returning the template together with its EmailTemplateType.
                    model.AppModuleCode = model.EmailTemplateType.AppModuleCode;
                    model.RequestTypeCode = model.EmailTemplateType.RequestTypeCode;
                }
                else
                {
                    model = new EmailTemplateModel();
                    // New templates start out as non-default, so the form's default flag is off
                    // until the user sets it.
                    model.IsDefault = false;
                }
                // Ajax callers receive only the partial markup of the form. A normal navigation
                // receives the full view with its layout, built from the same model.
                if (Request.IsAjaxRequest())
                {
                    return PartialView(model);
                }
                return View(model);
            }
            return View(UnAuthorized);
        }

        /// <summary>
        /// Handles both insert and update and tells them apart only by whether EmailTemplateCode
        /// has a value. Once the user is authorized, every path answers with JSON carrying success
        /// and Message. This post checks the Save privilege rather than the Add or Edit privilege
        /// that the GET form checks. A model that fails validation returns early with
        /// GetModelError's text and touches no data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(EmailTemplateModel model)
        {
            if (CheckAuthorization((int)CommonPrivileges.Save))
            {
                if (!ModelState.IsValid)
                    return Json(new { success = false, Message = GetModelError() });
                bool success;
                string message;
                EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                // isUpdate is fixed here, before any repository call, because the Add branch below
                // assigns EmailTemplateCode. After that assignment HasValue would be true for
                // inserts as well, so it could no longer tell an insert from an update.
                var isUpdate = model.EmailTemplateCode.HasValue;
                EmailTemplateModel oldEntity = null;
                // The previous state is read only for updates while auditing is on. It must be
                // read before Edit runs, or the audit would record the new values as the old ones.
                // For inserts oldEntity stays null, and LogDataSave relies on that null to record
                // the entry as an insert.
                if (isUpdate && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _repo.GetById(model.EmailTemplateCode.Value);
                }

                // For type code 46, a template that carries a JobTypeCode may exist only once per
                // job type. GetEmailTemplateJobType returns the stored templates for that type and
                // job type. On insert any match rejects the save. On update one match is
                // tolerated, because the row being edited can itself be that match, and only a
                // second match rejects it. Example: an edit that finds 1 row passes, while an add
                // that finds 1 row fails with EmailTemplateForJobTypeExist.
                if (model.EmailTemplateTypeCode == 46 && model.JobTypeCode.HasValue)
                {
                    var emailTemplate = _repo.GetEmailTemplateJobType(model.EmailTemplateTypeCode, model.JobTypeCode.Value);
                    if (isUpdate && emailTemplate.Count > 1)
                    {
                        return Json(new { success = false, Message = EmailTemplateRes.EmailTemplateForJobTypeExist });
                    }
                    if (!isUpdate && emailTemplate.Count > 0)
                    {
                        return Json(new { success = false, Message = EmailTemplateRes.EmailTemplateForJobTypeExist });
                    }
                }

                try
                {
                    // Edit and Add report their outcome through the repository's OperationResult
                    // rather than through a returned flag. Add's return value is stored as the
                    // model's EmailTemplateCode so the audit step below can reload the new row by
                    // its code.
                    if (model.EmailTemplateCode.HasValue)
                    {
                        _repo.Edit(model);
                    }
                    else
                    {
                        model.EmailTemplateCode = _repo.Add(model);
                    }
                    // Only a positive OperationResult counts as a saved row. Zero or a negative
                    // value gives SaveFailed, with no audit entry and no exception.
                    if (_repo.OperationResult > 0)
                    {
                        success = true;
                        message = ValidationMessageRes.SaveSuccess;
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // The saved row is read back from storage so the audit records what
                            // was actually stored rather than what was posted. For an insert this
                            // uses the code that Add just returned. The audit runs only after a
                            // successful save, so a failed save is never audited.
                            var newEntityId = _repo.GetById(model.EmailTemplateCode.Value);
                            LogDataSave(newEntityId, oldEntity);
                        }
                    }
                    else
                    {
                        success = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                }
                catch (Exception exc)
                {
                    // Any exception thrown by the repository or the audit step is written to the
                    // error log with its full text. The client receives only the generic
                    // GeneralError message and success false.
                    success = false;
                    message = ValidationMessageRes.GeneralError;
                    LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Email Template Error");
                }
                return Json(new { success = success, Message = message });
            }
            // An unauthorized post receives the UnAuthorized view rather than the JSON shape that
            // the authorized paths return.
            return View(UnAuthorized);
        }


        /// <summary>
        /// Records one insert or update audit entry without holding up the response. The request,
        /// the user code and both connection strings are copied into locals first, so the thread's
        /// lambda works from these captured values instead of reading controller members after the
        /// action has returned. Whether the entry is an insert or an update depends only on
        /// oldEntity: null gives AuditTypes.Insert with the insert remarks, and anything else gives
        /// Update.
        /// </summary>
        private void LogDataSave(EmailTemplateModel newEntity, EmailTemplateModel oldEntity)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var ConnectionString = this.ConnectionString;
            var LoggingConnectionString = this.LoggingConnectionString;
            // Each call starts a new dedicated thread and does not use the thread pool. The entry
            // is passed to LogAsync as a single-element list tagged with
            // SystemMenus.EmailTemplate, together with the captured request, user code and
            // connection strings.
            var saveBackgroundList = new Thread(new ParameterizedThreadStart((object t) =>
            {
                var log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = (oldEntity == null) ? "Inserting Email Template " : "Updating Email Template",
                    RemarksAr = (oldEntity == null) ? "إضافة نماذج البريد الالكترونى " : "تعديل نماذج البريد الالكترونى",
                    AuditType = (oldEntity == null) ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(request, currentUserCode, SystemMenus.EmailTemplate, new List<LoggingModel> { log },
                    ConnectionString, LoggingConnectionString);
            }));
            // Because this is a background thread, a pending log write does not keep the process
            // alive, and a write still running when the process shuts down is abandoned.
            saveBackgroundList.IsBackground = true;
            saveBackgroundList.Start();
        }


        /// <summary>
        /// Deletes a template by id under the Delete privilege and answers with JSON carrying
        /// success and Message. When auditing is on, the row is read before deleting, because after
        /// a successful Delete there is nothing left to read for the audit's old state.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (CheckAuthorization((int)CommonPrivileges.Delete))
            {
                bool success;
                string message;
                EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                EmailTemplateModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _repo.GetById(id);
                }
                try
                {
                    // A positive OperationResult means the row was deleted. Non-positive values
                    // are refusals reported by the repository without an exception, and the switch
                    // below turns them into specific messages.
                    _repo.Delete(id);
                    if (_repo.OperationResult > 0)
                    {
                        success = true;
                        message = ValidationMessageRes.DeleteSuccess;
                    }
                    else
                    {
                        success = false;
                        // Known refusal codes: -2 gives MsgEmailTemplateRelatedToLevel and -1
                        // gives MsgCannotDeleteDefaultTemplate. Any other value, including 0,
                        // falls back to DeleteFailed. For example, an OperationResult of -1 yields
                        // success false with the default-template message.
                        switch (_repo.OperationResult)
                        {
                            case -2:
                                message = EmailTemplateRes.MsgEmailTemplateRelatedToLevel;
                                break;
                            case -1:
                                message = EmailTemplateRes.MsgCannotDeleteDefaultTemplate;
                                break;
                            default:
                                message = ValidationMessageRes.DeleteFailed;
                                break;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // An exception during the delete is logged with its full text under its own
                    // category label, and the client receives GeneralError with success false.
                    success = false;
                    message = ValidationMessageRes.GeneralError;
                    LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Delete Email Template Error");
                }

                // The audit runs outside the try and only after a confirmed delete, so a refused
                // or failed delete writes no Remove entry. It uses oldEntity, which was read
                // before the delete only when auditing was on.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { success = success, Message = message });
            }
            return View(UnAuthorized);
        }
        /// <summary>
        /// Follows the same background-thread pattern as LogDataSave but always records
        /// AuditTypes.Remove. The entry carries only the old entity, with NewEntity left unset, and
        /// fixed English and Arabic remarks. The request, user code and connection strings are
        /// again copied into locals so the thread does not read controller members after the action
        /// has returned.
        /// </summary>
        private void LogDataDelete(EmailTemplateModel oldEntity)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var ConnectionString = this.ConnectionString;
            var LoggingConnectionString = this.LoggingConnectionString;
            var saveBackgroundList = new Thread(new ParameterizedThreadStart((object t) =>
            {
                string remarks = "Removing Email Template";
                string remarksAr = "حذف  نماذج البريد الالكترونى ";
                List<LoggingModel> logList = new List<LoggingModel>();
                logList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Remove
                });
                LogAsync(request, currentUserCode, SystemMenus.EmailTemplate, logList,
                    ConnectionString, LoggingConnectionString);
            }));
            // Marked as a background thread, like the save audit, so an unfinished write does not
            // keep the process running.
            saveBackgroundList.IsBackground = true;
            saveBackgroundList.Start();
        }


        /// <summary>
        /// Returns the template types for an optional module filter and passes the current user's
        /// code to the repository along with it. OutputCache lets a repeat request within 60
        /// seconds receive a cached response, so changes to the types can take up to a minute to
        /// show.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEmailTemplateTypes(int? appModuleCode)
        {
            EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var list = _repo.GetEmailTemplateTypes(appModuleCode, CurrentUser.UserCode);
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetEmailTemplateAfterTrack(int? requestTypeCode)
        {
            // A missing requestTypeCode returns an empty JSON array at once, without creating a
            // repository, so the caller always receives a list.
            if (!requestTypeCode.HasValue)
            {
                return Json(new List<EmailTemplateModel>(), JsonRequestBehavior.AllowGet);
            }
            EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var list = _repo.GetEmailTemplateAfterTrack(requestTypeCode.Value);
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Performs the same lookup as GetEmailTemplateTypes, but through the overload that also
        /// takes requestTypeCode. That overload lets the repository narrow the types to one request
        /// type as well as to the module and user.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEmailTemplateTypeByRequestType(int? appModuleCode, int? requestTypeCode)
        {
            EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var list = _repo.GetEmailTemplateTypes(appModuleCode, CurrentUser.UserCode, requestTypeCode);
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the repository's GetEmailTemplateByType list for one template type. A null type
        /// code is passed to the repository unchanged, and the result is cached for 60 seconds like
        /// the other lookups.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEmailTemplateTypesByType(int? emailTemplateTypeCode)
        {
            EmailTemplateRepository _repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var list = _repo.GetEmailTemplateByType(emailTemplateTypeCode);
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the list of placeholders that can be inserted into a template body for a given
        /// template type. The switch picks a fields class, and only its type matters. Stacked case
        /// labels share one class, so every stage of a request flow offers the same placeholders.
        /// Reflection then turns each public property carrying a DisplayAttribute into a pair of a
        /// display label and an insertable token. A type code with no case goes to default and
        /// gives an empty array.
        /// </summary>
        public JsonResult GetDynamicFieldsByType(int templateType)
        {
            object fieldTemplate;
            switch (templateType)
            {
                // The switch is on a plain int, so each enum member is cast to int. C# rejects
                // duplicate case labels, so a template type can map to only one fields class.
                // Every inbox transaction event listed here uses TransactionFields, from creation
                // and assignment through cancellation, notification, the whistle-blower suggestion
                // and the after-move notices.
                case (int)EmailTemplateTypes.CreateInboxTransaction:
                case (int)EmailTemplateTypes.AssignInboxTransaction:
                case (int)EmailTemplateTypes.CancelInboxTransaction:
                case (int)EmailTemplateTypes.NotificationInboxTransaction:
                case (int)EmailTemplateTypes.EmpSuggestionWhisleBlower:
                case (int)EmailTemplateTypes.AfterMoveMassTransaction:
                case (int)EmailTemplateTypes.AfterMoveInboxTransactionEmp:
                case (int)EmailTemplateTypes.AfterMoveInboxTransactionManager:
                case (int)EmailTemplateTypes.AfterMoveInboxTransactionHr:
                    fieldTemplate = new TransactionFields();
                    break;

                // All six reply notices use TransactionReplyFields, whether confidential or not
                // and whatever the recipient. Their placeholders can therefore differ from those
                // of the inbox events above.
                case (int)EmailTemplateTypes.ReplyTransactionEmp:
                case (int)EmailTemplateTypes.ReplyTransactionManager:
                case (int)EmailTemplateTypes.ReplyTransactionHr:
                case (int)EmailTemplateTypes.ConfidentialReplyTransactionEmp:
                case (int)EmailTemplateTypes.ConfidentialReplyTransactionManager:
                case (int)EmailTemplateTypes.ConfidentialReplyTransactionHr:
                    fieldTemplate = new TransactionReplyFields();

                    break;

                // Signing a decision is the only type mapped to DecisionFields.
                case (int)EmailTemplateTypes.SignDecisionInboxTransaction:
                    fieldTemplate = new DecisionFields();
                    break;

                // Request flows follow one shape: create, move to manager, move to HR and
                // approve/reject. Many also have create-by-manager and create-by-HR variants. The
                // vacation request lists only the first four, so its manager-created and
                // HR-created variants, if they exist as enum members, fall to default.
                case (int)EmailTemplateTypes.CreateVacationRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerVacationRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrVacationRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectVacationRequestEmp:
                    fieldTemplate = new VacationRequestFields();

                    break;

                case (int)EmailTemplateTypes.CreatePermissionRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerPermissionRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPermissionRequest:
                case (int)EmailTemplateTypes.ApproveRejectPermissionRequestEmp:
                case (int)EmailTemplateTypes.CreatePermissionRequestManager:
                case (int)EmailTemplateTypes.CreatePermissionRequestHr:
                    fieldTemplate = new PermissionRequestFields();

                    break;

                // The sign-transaction notices for employee, manager and HR, plus the confidential
                // employee variant, share EmpTransactionFields.
                case (int)EmailTemplateTypes.SignTransactionEmp:
                case (int)EmailTemplateTypes.SignTransactionManager:
                case (int)EmailTemplateTypes.SignTransactionHr:
                case (int)EmailTemplateTypes.ConfidentialSignTransactionEmp:
                    fieldTemplate = new EmpTransactionFields();

                    break;

                // Overtime covers the most stages of any request here, including the mass-request
                // and mass-HR variants, and all ten use OverTimeRequestFields.
                case (int)EmailTemplateTypes.CreateOvertimeRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerOvertimeRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrOvertimeRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectOvertimeRequestEmp:
                case (int)EmailTemplateTypes.CreateOvertimeRequestMass:
                case (int)EmailTemplateTypes.ApproveRejectOvertimeRequestMass:
                case (int)EmailTemplateTypes.CreateOvertimeRequestManager:
                case (int)EmailTemplateTypes.CreateOvertimeRequestHr:
                case (int)EmailTemplateTypes.MoveToHrOvertimeRequestMass:
                case (int)EmailTemplateTypes.CreateOvertimeRequestMassHr:
                    fieldTemplate = new OverTimeRequestFields();

                    break;

                case (int)EmailTemplateTypes.CreateAirticketRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerAirticketRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrAirticketRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectAirticketRequestEmp:
                case (int)EmailTemplateTypes.CreateAirticketRequestManager:
                case (int)EmailTemplateTypes.CreateAirticketRequestHr:
                    fieldTemplate = new AirTicketRequestFields();

                    break;

                case (int)EmailTemplateTypes.CreateFingerPrintRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerFingerPrintRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrFingerPrintRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectFingerPrintRequestEmp:
                case (int)EmailTemplateTypes.CreateFingerPrintRequestManager:
                case (int)EmailTemplateTypes.CreateFingerPrintRequestHr:
                    fieldTemplate = new FingerPrintRequestFields();

                    break;

                case (int)EmailTemplateTypes.CreateNewHireRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerNewHireRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrNewHireRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectNewHireRequestEmp:
                case (int)EmailTemplateTypes.CreateNewHireRequestManager:
                case (int)EmailTemplateTypes.CreateNewHireRequestHr:
                    fieldTemplate = new NewHireRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateResignationRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerResignationRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrResignationRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectResignationRequestEmp:
                case (int)EmailTemplateTypes.CreateResignationRequestManager:
                case (int)EmailTemplateTypes.CreateResignationRequestHr:
                    fieldTemplate = new ResignationRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateCasualRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerCasualRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrCasualRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectCasualRequestEmp:
                case (int)EmailTemplateTypes.CreateCasualRequestManager:
                case (int)EmailTemplateTypes.CreateCasualRequestHr:
                    fieldTemplate = new CasualRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateLoanRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerLoanRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrLoanRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectLoanRequestEmp:
                case (int)EmailTemplateTypes.CreateLoanRequestManager:
                case (int)EmailTemplateTypes.CreateLoanRequestHr:
                    fieldTemplate = new LoanRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreatePromotionRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerPromotionRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPromotionRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectPromotionRequestEmp:
                case (int)EmailTemplateTypes.CreatePromotionRequestManager:
                case (int)EmailTemplateTypes.CreatePromotionRequestHr:
                    fieldTemplate = new PromotionRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateCombinedVacationEmp:
                case (int)EmailTemplateTypes.MoveToManagerCombinedVacationEmp:
                case (int)EmailTemplateTypes.MoveToHrCombinedVacationEmp:
                case (int)EmailTemplateTypes.ApproveRejectCombinedVacationEmp:
                case (int)EmailTemplateTypes.CreateCombinedVacationManager:
                case (int)EmailTemplateTypes.CreateCombinedVacationHr:
                    fieldTemplate = new CombinedVacationsRequestFields();
                    break;

                // All fourteen document and period expiry notices share ExpiryNotificationFields.
                // A new expiry type must be added to this group, or it will produce an empty
                // placeholder list.
                case (int)EmailTemplateTypes.ExpiryNotificaionResidency:
                case (int)EmailTemplateTypes.ExpiryNotificaionPassport:
                case (int)EmailTemplateTypes.ExpiryNotificaionHealthCertificate:
                case (int)EmailTemplateTypes.ExpiryNotificaionDriverLicense:
                case (int)EmailTemplateTypes.ExpiryNotificaionGosiInsurance:
                case (int)EmailTemplateTypes.ExpiryNotificaionEmployeeContract:
                case (int)EmailTemplateTypes.ExpiryNotificaionInsurance:
                case (int)EmailTemplateTypes.ExpiryNotificaionVehicleInsurance:
                case (int)EmailTemplateTypes.ExpiryNotificaionVehicleInspection:
                case (int)EmailTemplateTypes.ExpiryNotificaionIdentity:
                case (int)EmailTemplateTypes.ExpiryNotificaionWorkPermit:
                case (int)EmailTemplateTypes.ExpiryNotificaionVehicleLicense:
                case (int)EmailTemplateTypes.ExpiryNotificaionVehicleOperatingCard:
                case (int)EmailTemplateTypes.ExpiryNotificaionProbationPeriod:
                    fieldTemplate = new ExpiryNotificationFields();
                    break;

                // Birthday and required-documents notices each have a single type and their own
                // fields class.
                case (int)EmailTemplateTypes.EmployeeBirthDay:
                    fieldTemplate = new EmployeeBirthDayFields();
                    break;

                case (int)EmailTemplateTypes.EmployeeDocsReq:
                    fieldTemplate = new EmployeeRequiredDocumentFields();
                    break;

                case (int)EmailTemplateTypes.CreateMaintenanceRequestEmp:
                case (int)EmailTemplateTypes.MoveToMaintenancRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectMaintenanceRequestEmp:
                case (int)EmailTemplateTypes.CreateMaintenanceRequestManager:
                case (int)EmailTemplateTypes.MoveToManagerMaintenanceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrMaintenanceRequestEmp:
                    fieldTemplate = new MaintenanceRequestFields();
                    break;

                // The three event notices share EventFields.
                case (int)EmailTemplateTypes.EventCarriedOut:
                case (int)EmailTemplateTypes.EventConfirm:
                case (int)EmailTemplateTypes.EventSure:
                    fieldTemplate = new EventFields();
                    break;

                case (int)EmailTemplateTypes.CreatePenaltylRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrPenaltyRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPenaltyRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectPenaltyRequestEmp:
                case (int)EmailTemplateTypes.CreatePenaltyRequestManager:
                case (int)EmailTemplateTypes.CreatePenaltyRequestHr:
                    fieldTemplate = new PenaltyRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateNewEmployeesRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerNewEmployeesRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrNewEmployeesRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectNewEmployeesRequestEmp:
                case (int)EmailTemplateTypes.CreateNewEmployeesRequestManager:
                case (int)EmailTemplateTypes.CreateNewEmployeesRequestHr:
                    fieldTemplate = new NewEmployeesRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateBonusRequestEmp:
                case (int)EmailTemplateTypes.MoveToMnagrBonusRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrBonusRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectBonusRequestEmp:
                case (int)EmailTemplateTypes.CreateBonusRequestManager:
                case (int)EmailTemplateTypes.CreateBonusRequestHr:
                    fieldTemplate = new BonusRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateVehicleRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerVehicleRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrVehicleRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectVehicleRequestEmp:
                case (int)EmailTemplateTypes.CreateVehicleRequestManager:
                case (int)EmailTemplateTypes.CreateVehicleRequestHr:
                    fieldTemplate = new VehicleRequestFields();
                    break;

                // Both the job-candidate and the initiator variants of the transaction content
                // notice use TransactionContentFields.
                case (int)EmailTemplateTypes.TransactionForJobCandidate:
                case (int)EmailTemplateTypes.TransactionForInitiator:
                    fieldTemplate = new TransactionContentFields();
                    break;

                case (int)EmailTemplateTypes.CreateGeneralRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerGeneralRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrGeneralRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectGeneralRequestEmp:
                case (int)EmailTemplateTypes.CreateGeneralRequestManager:
                case (int)EmailTemplateTypes.CreateGeneralRequestHr:
                    fieldTemplate = new GeneralRequestFields();
                    break;

                // This group also contains the three MoveToManagerTransaction types, so those
                // transaction moves offer the same placeholders as compensation requests.
                case (int)EmailTemplateTypes.CreateCompensationRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrCompensationRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrCompensationRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectCompensationRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerTransactionEmp:
                case (int)EmailTemplateTypes.MoveToManagerTransactionManager:
                case (int)EmailTemplateTypes.MoveToManagerTransactionHr:
                case (int)EmailTemplateTypes.CreateCompensationRequestManager:
                case (int)EmailTemplateTypes.CreateCompensationRequestHr:
                case (int)EmailTemplateTypes.CreateCompensationRequestMassHr:
                    fieldTemplate = new CompensationRequestDayFields();
                    break;

                case (int)EmailTemplateTypes.CreatePurchasesRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerPurchasesRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPurchasesRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectPurchasesRequestEmp:
                case (int)EmailTemplateTypes.CreatePurchasesRequestManager:
                case (int)EmailTemplateTypes.CreatePurchasesRequestHr:
                    fieldTemplate = new PurchasesRequestFields();
                    break;

                // First-level and up-level notifications, and employee delegation, each map to
                // their own class.
                case (int)EmailTemplateTypes.NotificationFirstLevel:
                    fieldTemplate = new NotificationFirstLevelFields();
                    break;

                case (int)EmailTemplateTypes.NotificationUpLevel:
                    fieldTemplate = new NotificationUpLevelFields();
                    break;

                case (int)EmailTemplateTypes.EmpDelegation:
                    fieldTemplate = new EmpDelegationFields();
                    break;

                case (int)EmailTemplateTypes.CreateFinancialPaymentRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerFinancialPaymentRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrFinancialPaymentRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectFinancialPaymentRequestEmp:
                case (int)EmailTemplateTypes.CreateFinancialPaymentRequestManager:
                case (int)EmailTemplateTypes.CreateFinancialPaymentRequestHr:
                    fieldTemplate = new FinancialPaymentRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateFinancialPaymentHrRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerFinancialPaymentHrRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrFinancialPaymentHrRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectFinancialPaymentHrRequestEmp:
                case (int)EmailTemplateTypes.CreateFinancialPaymentHrRequestManager:
                case (int)EmailTemplateTypes.CreateFinancialPaymentHrRequestHr:
                    fieldTemplate = new FinancialPaymentHrRequestFields();
                    break;

                case (int)EmailTemplateTypes.RecruitmentEvaluationEmp:
                case (int)EmailTemplateTypes.RecruitmentEvaluationManager:
                    fieldTemplate = new RecruitmentEvaluationFields();
                    break;

                case (int)EmailTemplateTypes.RecruitmentEvaluationAccepted:
                case (int)EmailTemplateTypes.RecruitmentEvaluationRejected:
                    fieldTemplate = new EvaluationStatusFields();
                    break;

                // Research profile requests map to AcademicResearchProfileModel rather than to a
                // dedicated fields class, so every Display-annotated property of that model
                // becomes a placeholder.
                case (int)EmailTemplateTypes.CreateResearchProfileRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerResearchProfileRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrResearchProfileRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectResearchProfileRequestEmp:
                    fieldTemplate = new AcademicResearchProfileModel();
                    break;

                case (int)EmailTemplateTypes.CreatePublicationRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerPublicationRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPublicationRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectPublicationRequestEmp:
                    fieldTemplate = new PublicationRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateScientificActivityRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerScientificActivityRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrScientificActivityRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectScientificActivityRequestEmp:
                    fieldTemplate = new ScientificActivityRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateCommitteeRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerCommitteeRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrCommitteeRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectCommitteeRequestEmp:
                    fieldTemplate = new CommitteeRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateProfDevCommunityServiceRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerProfDevCommunityServiceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrProfDevCommunityServiceRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectProfDevCommunityServiceRequestEmp:
                    fieldTemplate = new ProfDevCommunityServiceFields();
                    break;

                case (int)EmailTemplateTypes.CreateAwardRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerAwardRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrAwardRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectAwardRequestEmp:
                    fieldTemplate = new AwardRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateSponserRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerSponserRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrSponserRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectSponserRequestEmp:
                    fieldTemplate = new SponserRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreatePgSupervisionRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerPgSupervisionRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPgSupervisionRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectPgSupervisionRequestEmp:
                    fieldTemplate = new PgSupervisionRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateNewSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerNewSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrNewSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectNewSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.CreateNewSectionDepartRequestManager:
                case (int)EmailTemplateTypes.CreateNewSectionDepartRequestHr:
                    fieldTemplate = new NewSectionDepartRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateScholarshipRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerScholarshipRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrScholarshipRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectScholarshipRequestEmp:
                case (int)EmailTemplateTypes.CreateScholarshipRequestManager:
                case (int)EmailTemplateTypes.CreateScholarshipRequestHr:
                    fieldTemplate = new ScholarshipRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreatePrintBusinessCardRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerPrintBusinessCardRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrPrintBusinessCardRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectPrintBusinessCardRequestEmp:
                case (int)EmailTemplateTypes.CreatePrintBusinessCardRequestManager:
                case (int)EmailTemplateTypes.CreatePrintBusinessCardRequestHr:
                    fieldTemplate = new PrintBusinessCardRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateBackToWorkRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerBackToWorkRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrBackToWorkRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectBackToWorkRequestEmp:
                case (int)EmailTemplateTypes.CreateBackToWorkRequestManager:
                case (int)EmailTemplateTypes.CreateBackToWorkRequestHr:
                    fieldTemplate = new BackToWorkRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateIntroductionLetterRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerIntroductionLetterRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrIntroductionLetterRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectIntroductionLetterRequestEmp:
                case (int)EmailTemplateTypes.CreateIntroductionLetterRequestManager:
                case (int)EmailTemplateTypes.CreateIntroductionLetterRequestHr:
                    fieldTemplate = new IntroductionLetterRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateMedicalInquiryRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerMedicalInquiryRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrMedicalInquiryRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectMedicalInquiryRequestEmp:
                case (int)EmailTemplateTypes.CreateMedicalInquiryRequestManager:
                case (int)EmailTemplateTypes.CreateMedicalInquiryRequestHr:
                    fieldTemplate = new MedicalInquiryRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateReimbursementRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerReimbursementRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrReimbursementRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectReimbursementRequestEmp:
                case (int)EmailTemplateTypes.CreateReimbursementRequestManager:
                case (int)EmailTemplateTypes.CreateReimbursementRequestHr:
                    fieldTemplate = new ReimbursementRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateHireCandidateRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerHireCandidateRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrHireCandidateRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectHireCandidateRequestEmp:
                case (int)EmailTemplateTypes.CreateHireCandidateRequestManager:
                case (int)EmailTemplateTypes.CreateHireCandidateRequestHr:
                    fieldTemplate = new HireCandidateRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateTaskForceRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerTaskForceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrTaskForceRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectTaskForceRequestEmp:
                case (int)EmailTemplateTypes.CreateTaskForceRequestManager:
                case (int)EmailTemplateTypes.CreateTaskForceRequestHr:
                    fieldTemplate = new TaskForceRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateTimeSheetRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerTimeSheetRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrTimeSheetRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectTimeSheetRequestEmp:
                case (int)EmailTemplateTypes.CreateTimeSheetRequestManager:
                case (int)EmailTemplateTypes.CreateTimeSheetRequestHr:
                    fieldTemplate = new TimeSheetRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateTargetRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerTargetRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrTargetRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectTargetRequestEmp:
                case (int)EmailTemplateTypes.CreateTargetRequestHr:
                    fieldTemplate = new TargetRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateDisclaimerRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerDisclaimerRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrDisclaimerRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectDisclaimerRequestEmp:
                case (int)EmailTemplateTypes.CreateDisclaimerRequestManager:
                case (int)EmailTemplateTypes.CreateDisclaimerRequestHr:
                    fieldTemplate = new DisclaimerRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateChangeDayoffRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerChangeDayoffRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrChangeDayoffRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectChangeDayoffRequestEmp:
                case (int)EmailTemplateTypes.CreateChangeDayoffRequestManager:
                case (int)EmailTemplateTypes.CreateChangeDayoffRequestHr:
                    fieldTemplate = new ChangeDayoffRequestFields();
                    break;

                // Transfer requests and the Hr3 transfer requests in the next group both use
                // RequisitionFormRequestFields, so the two flows offer identical placeholders.
                case (int)EmailTemplateTypes.CreateTransferRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerTransferRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrTransferRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectTransferRequestEmp:
                case (int)EmailTemplateTypes.CreateTransferRequestManager:
                case (int)EmailTemplateTypes.CreateTransferRequestHr:
                    fieldTemplate = new RequisitionFormRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateTransferRequestHr3:
                case (int)EmailTemplateTypes.MoveToManagerTransferRequestHr3:
                case (int)EmailTemplateTypes.MoveToHrTransferRequestHr3:
                case (int)EmailTemplateTypes.ApproveRejectTransferRequestHr3:
                case (int)EmailTemplateTypes.CreateTransferRequestHr3Manager:
                case (int)EmailTemplateTypes.CreateTransferRequestHr3Hr:
                    fieldTemplate = new RequisitionFormRequestFields();
                    break;

                // Secondment requests use TransferRequestFields.
                case (int)EmailTemplateTypes.CreateSecondmentRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerSecondmentRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrSecondmentRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectSecondmentRequestEmp:
                case (int)EmailTemplateTypes.CreateSecondmentRequestManager:
                case (int)EmailTemplateTypes.CreateSecondmentRequestHr:
                    fieldTemplate = new TransferRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateNewJobRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerNewJobRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrNewJobRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectNewJobRequestEmp:
                case (int)EmailTemplateTypes.CreateNewJobRequestManager:
                case (int)EmailTemplateTypes.CreateNewJobRequestHr:
                    fieldTemplate = new NewJobRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateMonthlyEffectRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerMonthlyEffectRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrMonthlyEffectRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectMonthlyEffectRequestEmp:
                case (int)EmailTemplateTypes.CreateMonthlyEffectRequestManager:
                case (int)EmailTemplateTypes.CreateMonthlyEffectRequestHr:
                    fieldTemplate = new MonthlyEffectsRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateStoreRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerStoreRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrStoreRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectStoreRequestEmp:
                case (int)EmailTemplateTypes.CreateStoreRequestManager:
                case (int)EmailTemplateTypes.CreateStoreRequestHr:
                    fieldTemplate = new StoreRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateResidenceRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerResidenceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrResidenceRequestEmp:
                case (int)EmailTemplateTypes.ApproveResidenceStoreRequestEmp:
                case (int)EmailTemplateTypes.CreateResidenceRequestManager:
                case (int)EmailTemplateTypes.CreateResidenceRequestHr:
                    fieldTemplate = new ResidenceRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateChangeEmployeeDataRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerChangeEmployeeDataRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrChangeEmployeeDataRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectChangeEmployeeDataRequestEmp:
                case (int)EmailTemplateTypes.CreateChangeEmployeeDataRequestManager:
                case (int)EmailTemplateTypes.CreateChangeEmployeeDataRequestHr:
                    fieldTemplate = new ChangeEmployeeDataRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateChangeSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagChangeSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrChangeSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectChangeSectionDepartRequestEmp:
                case (int)EmailTemplateTypes.CreateChangeSectionDepartRequestManager:
                case (int)EmailTemplateTypes.CreateChangeSectionDepartRequestHr:
                    fieldTemplate = new ChangeSectionDepartRequestFields();
                    break;

                // Medical insurance registration, deletion and extraction, across all twelve
                // listed stages, share MedicalInsuranceRegisterRequestFields.
                case (int)EmailTemplateTypes.CreateMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.ManagerInsuranceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.CreateDeleteMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.CreateExtractMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.ManagerDeleteInsuranceRequestEmp:
                case (int)EmailTemplateTypes.ManagerExtractInsuranceRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectDeleteMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectExtractMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrManagerDeleteMedicalInsuranceRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrManagerExtractMedicalInsuranceRequestEmp:

                    fieldTemplate = new MedicalInsuranceRegisterRequestFields();
                    break;

                // Consolidated purchase requests, with and without estimation, share
                // ConslidatedPurchasesRequestFields.
                case (int)EmailTemplateTypes.CreateConsolidatedPurchasesRequestEmp:
                case (int)EmailTemplateTypes.MoveToManagerConsolidatedPurchasesRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrConsolidatedPurchasesRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectConsolidatedPurchasesRequestEmp:
                case (int)EmailTemplateTypes.CreateConsolidatedPurchasesRequestEmpWithOutEstimation:
                case (int)EmailTemplateTypes.MoveToManagerConsolidatedPurchasesRequestEmpWithOutEstimation:
                    fieldTemplate = new ConslidatedPurchasesRequestFields();
                    break;

                // An authority change notice uses SendMailAfterPrivilageFields.
                case (int)EmailTemplateTypes.EmpAuthorityChange:
                    fieldTemplate = new SendMailAfterPrivilageFields();
                    break;
                //---------------- FORGET PASSWORD--------------------//
                case (int)EmailTemplateTypes.ForgotPassword:
                    fieldTemplate = new ForgotPasswordFields();
                    break;
                case (int)EmailTemplateTypes.ResetPasswordRandom:
                    fieldTemplate = new ResetPasswordRandomFields();
                    break;
                //---------------- FORGET PASSWORD--------------------//


                case (int)EmailTemplateTypes.EvaluationNotificationRecruitment:
                    // The recruitment evaluation and interview notices each use a stage-specific
                    // fields class.
                    fieldTemplate = new EvaluationStageFields();
                    break;

                case (int)EmailTemplateTypes.InterviewNotificationRecruitment:
                    fieldTemplate = new InterviewStageFields();
                    break;

                // The security authority, salary notification and reset password types each map to
                // a single class of their own.
                case (int)EmailTemplateTypes.SecurityUserAccountAuthority:
                    fieldTemplate = new SecurityUserAuthorityFields();
                    break;

                case (int)EmailTemplateTypes.SendSalaryNotification:
                    fieldTemplate = new SendSalaryNotificationFields();
                    break;

                // All nine evaluation-time notices to the manager share
                // SendNotificationToMangerFields, whether the time has started or ended and
                // whether the employee or manager has finished.
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeStartedEmp:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeStartedManagerFinished:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeStartedManagerIsNOTFinished:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeEndedEmpFinished:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeEndedEmpIsNOTFinished:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeEndedManagerFinished:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeEndedManagerIsNOTFinished:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeEndedEmp:
                case (int)EmailTemplateTypes.SendNotificationToMangerEvalTimeEndedManager:
                    fieldTemplate = new SendNotificationToMangerFields();
                    break;

                case (int)EmailTemplateTypes.ResetPassword:
                    fieldTemplate = new ResetPasswordFields();
                    break;

                case (int)EmailTemplateTypes.SendOfferForCndidateEmail:
                    fieldTemplate = new SendOfferForCndidateFields();
                    break;
                // Assignment requests include create variants for employee, manager and HR,
                // followed by the move and approve/reject stages.
                case (int)EmailTemplateTypes.CreateAssignmentRequestEmp:
                case (int)EmailTemplateTypes.CreateAssignmentRequestManager:
                case (int)EmailTemplateTypes.CreateAssignmentRequestHr:
                case (int)EmailTemplateTypes.MoveToMgrAssignmentRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrAssignmentRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectAssignmentRequestEmp:
                    fieldTemplate = new AssignmentRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateRenewContractRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrRenewContractRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrRenewContractRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectRenewContractRequestEmp:
                case (int)EmailTemplateTypes.CreateRenewContractRequestManager:
                case (int)EmailTemplateTypes.CreateRenewContractRequestHr:
                    fieldTemplate = new RenewContractRequestFields();
                    break;
                case (int)EmailTemplateTypes.CreateHousingEmployeeRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrHousingEmployeeRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrHousingEmployeeRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectHousingEmployeeRequestEmp:
                case (int)EmailTemplateTypes.CreateHousingEmployeeRequestManager:
                case (int)EmailTemplateTypes.CreateHousingEmployeeRequestHr:
                    fieldTemplate = new HousingEmployeeRequestFields();
                    break;

                case (int)EmailTemplateTypes.CreateJobOfferRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrJobOfferRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrJobOfferRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectJobOfferRequestEmp:
                case (int)EmailTemplateTypes.CreateJobOfferRequestHr:
                    fieldTemplate = new JobOfferRequestFields();
                    break;

                // Client production types include a move to the coordinator and a move to the
                // client, as well as to the manager, and all six use ClientTransferRequestFields.
                case (int)EmailTemplateTypes.CreateClientProduction:
                case (int)EmailTemplateTypes.MoveToToCoordClientProdution:
                case (int)EmailTemplateTypes.MoveToToMgrClientProdution:
                case (int)EmailTemplateTypes.MoveToClientProdution:
                case (int)EmailTemplateTypes.ApproveRejectClientProdution:
                case (int)EmailTemplateTypes.CreateClientProductionHr:
                    fieldTemplate = new ClientTransferRequestFields();

                    break;

                // Client task force types follow the same coordinator, manager and client stages
                // and use ClientTaskForceRequestFields.
                case (int)EmailTemplateTypes.CreateClientTaskForceRequestEmpWithClient:
                case (int)EmailTemplateTypes.MoveToCoordTaskForceRequestEmpWithClient:
                case (int)EmailTemplateTypes.MoveToMgrTaskForceRequestEmpWithClient:
                case (int)EmailTemplateTypes.ApproveRejectTaskForceRequestEmpWithClient:
                case (int)EmailTemplateTypes.MoveToClientTaskForceRequestEmpWithClient:
                case (int)EmailTemplateTypes.CreateClientTaskForceRequestHr:
                    fieldTemplate = new ClientTaskForceRequestFields();

                    break;
                // Each of the four course plan events (publication, registration, cancellation and
                // status change) has its own fields class.
                case (int)EmailTemplateTypes.CoursePlanPublished:
                    fieldTemplate = new CoursePlanPublishedFields();
                    break;
                case (int)EmailTemplateTypes.CoursePlanRegistration:
                    fieldTemplate = new CoursePlanRegistrationFields();
                    break;
                case (int)EmailTemplateTypes.CoursePlanRegistrationCancel:
                    fieldTemplate = new CoursePlanRegistrationCancelFields();
                    break;
                case (int)EmailTemplateTypes.CoursePlanRegistrationStatusChange:
                    fieldTemplate = new CoursePlanRegistrationStatusChangeFields();
                    break;
                // The newcomer HR request shares SocialCareRequestFields with the social care
                // stages.
                case (int)EmailTemplateTypes.CreateSocialCarelRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrSocialCareRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrSocialCareRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectSocialCareRequestEmp:
                case (int)EmailTemplateTypes.CreateNwecomerRequestHr:
                case (int)EmailTemplateTypes.CreateSocialCareRequestHr:
                    fieldTemplate = new SocialCareRequestFields();

                    break;
                // The evaluation start and end notices sent to users share SendEmailToUserFields,
                // and the two evaluation-time extension notices share
                // SendNotificationToEvaluatioFields.
                case (int)EmailTemplateTypes.EmpEvaluationTimeStartedNotificationUser:
                case (int)EmailTemplateTypes.EmpEvaluationTimeEndedNotificationUser:
                    fieldTemplate = new SendEmailToUserFields();
                    break;
                case (int)EmailTemplateTypes.SendNotificationToMangerExtendEmpEvalTime:
                case (int)EmailTemplateTypes.SendNotificationToMangerExtendMgrEvalTime:
                    fieldTemplate = new SendNotificationToEvaluatioFields();
                    break;
                case (int)EmailTemplateTypes.CreateManpowerBudgetRequestEmp:
                case (int)EmailTemplateTypes.MoveToMgrManpowerBudgetRequestEmp:
                case (int)EmailTemplateTypes.MoveToHrManpowerBudgetRequestEmp:
                case (int)EmailTemplateTypes.ApproveRejectManpowerBudgetRequestEmp:
                case (int)EmailTemplateTypes.CreateManpowerBudgetRequestHr:
                    fieldTemplate = new ManpowerBudgetRequestFields();
                    break;
                case (int)EmailTemplateTypes.DeleteRequestNotification:
                    fieldTemplate = new DeletedRequestFields();
                    break;

                // Appraisal notices use several classes: goal-setting modification, structure
                // setting, objective modification for the manager and the employee, objective
                // approval for the employee and HR, and KPI monitoring.
                case (int)EmailTemplateTypes.AppraisalGoalsSettingModification:
                    fieldTemplate = new AppraisalGoalSettingFields();
                    break;
                case (int)EmailTemplateTypes.AppraisalStructureSettingToManager:
                    fieldTemplate = new AppraisalSettingFields();
                    break;
                case (int)EmailTemplateTypes.AppraisalGoalsObjectiveModificationToManager:
                case (int)EmailTemplateTypes.AppraisalGoalsObjectiveModificationToEmp:
                    fieldTemplate = new AppraisalGoalObjectiveFields();
                    break;
                case (int)EmailTemplateTypes.ApproveAppraisalGoalObjectiveToEmp:
                case (int)EmailTemplateTypes.ApproveAppraisalGoalObjectiveToHr:
                    fieldTemplate = new ApproveAppraisalObjectiveDetailFields();
                    break;
                case (int)EmailTemplateTypes.MonitorAppraisalEmployeesKPI:
                    fieldTemplate = new MonitorEmployeesKPIFields();
                    break;
                // The visa and air ticket cancellation notices to authorized users each use their
                // own follow-request class.
                case (int)EmailTemplateTypes.NotifyAuthorizedAfterCancelingRequestVisa:
                    fieldTemplate = new FollowRequestVisaFields();
                    break;
                case (int)EmailTemplateTypes.NotifyAuthorizedAfterCancelingRequestAirticket:
                    fieldTemplate = new FollowRequestAirTicketFields();
                    break;

                // All five salary advance stages share SalaryAdvanceRequestRequestFields.
                case (int)EmailTemplateTypes.SalaryAdvanceRequestMovingEmp:
                case (int)EmailTemplateTypes.SalaryAdvanceRequestMovingMgr:
                case (int)EmailTemplateTypes.SalaryAdvanceRequestMovingHr:
                case (int)EmailTemplateTypes.SalaryAdvanceRequestApproveRejectEmp:
                case (int)EmailTemplateTypes.SalaryAdvanceRequestCreateHr:
                    fieldTemplate = new SalaryAdvanceRequestRequestFields();
                    break;

                // Any other int, including a value that matches no enum member, selects a plain
                // object. It has no public properties, so the loop below adds nothing and the
                // caller receives an empty JSON array.
                default:
                    fieldTemplate = new object();
                    break;
            }
            // Only the runtime type of fieldTemplate is used, and its property values are never
            // read. GetProperties returns the public properties, inherited ones included, so a
            // fields class that derives from another also offers its base class's placeholders.
            // .NET does not guarantee that they come back in declaration order.
            var properties = fieldTemplate.GetType().GetProperties();

            var list = new List<object>();

            foreach (PropertyInfo property in properties)
            {
                // Properties without a DisplayAttribute are skipped, so only annotated properties
                // become placeholders.
                var attr = property.GetCustomAttribute(typeof(DisplayAttribute)) as DisplayAttribute;
                string custResourceName = "";
                if (attr != null)
                {
                    // A ResourceManager is built for each property from the attribute's
                    // ResourceType, and the attribute's Name is used as the resource key rather
                    // than as display text.
                    var resmgr = new ResourceManager(attr.ResourceType);
                    // Four TransRepResources label keys are not looked up in their own resource.
                    // For these, the label comes from CommonHelper.GetLabelName for the matching
                    // department or section key, choosing between its Arabic_Name and Name
                    // according to CurrentLanguage. Every other key leaves custResourceName empty.
                    switch (attr.Name)
                    {
                        case (nameof(TransRepResources.DepartmentNameLabel)):
                            custResourceName = CurrentLanguage == Languages.English ? CommonHelper.GetLabelName(nameof(DepartmentResources.DepartmentNameEn)).Arabic_Name : CommonHelper.GetLabelName(nameof(DepartmentResources.DepartmentNameEn)).Name;
                            break;
                        case (nameof(TransRepResources.DepartmentNameLabelAr)):
                            custResourceName = CurrentLanguage == Languages.English ? CommonHelper.GetLabelName(nameof(DepartmentResources.DepartmentNameAr)).Arabic_Name : CommonHelper.GetLabelName(nameof(DepartmentResources.DepartmentNameAr)).Name;
                            break;
                        case (nameof(TransRepResources.SectionNameLabel)):
                            custResourceName = CurrentLanguage == Languages.English ? CommonHelper.GetLabelName(nameof(SectionResources.SectionNameEn)).Arabic_Name : CommonHelper.GetLabelName(nameof(SectionResources.SectionNameEn)).Name;
                            break;
                        case (nameof(TransRepResources.SectionNameLabelAr)):
                            custResourceName = CurrentLanguage == Languages.English ? CommonHelper.GetLabelName(nameof(SectionResources.SectionNameAr)).Arabic_Name : CommonHelper.GetLabelName(nameof(SectionResources.SectionNameAr)).Name;
                            break;
                        default:
                            custResourceName = "";
                            break;
                    }
                    // An empty custResourceName means no override, so the label is read from the
                    // resource, and an override that came back empty would also fall through to
                    // the resource. The value is the token inserted into the body: the C# property
                    // name wrapped as @Raw(Model.Name) inside a non-editable span. For example, a
                    // property P labelled by key K gives name = the resource string K and value
                    // <span contenteditable='false'>@Raw(Model.P)</span>. Renaming a property
                    // therefore changes its token, while templates saved earlier keep the old
                    // text.
                    list.Add(new { name = (custResourceName != "") ? (custResourceName) : (resmgr.GetString(attr.Name)), value = "<span contenteditable='false'>@Raw(Model." + property.Name + ")</span>" });
                }
            }

            // AllowGet lets the editor fetch the list with GET. This action has no OutputCache, so
            // every call reflects over the fields class again.
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the app modules from GetLicensedAppModulesForEmailTemplate for the current
        /// user's code. Like the other lookups, it is cached for 60 seconds, so a repeat call
        /// within that time can receive the earlier list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetLicensedAppModulesForEmailTemplate()
        {
            AppModuleRepository _repo = new AppModuleRepository(ConnectionString, CurrentLanguage);
            var list = _repo.GetLicensedAppModulesForEmailTemplate(CurrentUser.UserCode);
            return Json(list, JsonRequestBehavior.AllowGet);
        }
    }
}
