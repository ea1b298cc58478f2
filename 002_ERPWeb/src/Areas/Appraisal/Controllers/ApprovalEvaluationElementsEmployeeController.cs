/*
 * Supports approving the evaluation element categories set for an evaluation type and period, and
 * optionally pushing them to employees. The grid and detail reads pass straight through to the
 * element-category service. The GET Save prepares a model stamped with user and client time. The
 * POST Save validates the model, rejects a duplicate type-and-period, saves, and then notifies and
 * audits. Notification gathers the users tied to the type and period, optionally adds HR users,
 * renders an email template, records an in-app notification and only then sends mail. Audit
 * entries for saves and deletes are written on background threads.
 */
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class ApprovalEvaluationElementsEmployeeController : BaseController
    {
        /// <summary>
        /// Reads, saves, removes and duplicate-checks element-category records, and resolves which
        /// users to notify for a type and period.
        /// </summary>
        private readonly IEvaluationTypeElementCategoryAppService _evaluationTypeElementCategoryAppService;
        /// <summary>
        /// Supplies the evaluation type and period whose names and dates fill the email template.
        /// </summary>
        private readonly IEvaluationTypeAppService _evaluationTypeAppService;
        /// <summary>
        /// Used here only to fetch the notification settings of the approval-employees stage.
        /// </summary>
        private readonly IEvaluationTypeEmployeeElementAppService _evaluationTypeEmployeeElementAppService;
        public ApprovalEvaluationElementsEmployeeController(IEvaluationTypeElementCategoryAppService evaluationTypeElementCategoryAppService,
            IEvaluationTypeAppService evaluationTypeAppService,
            IEvaluationTypeEmployeeElementAppService evaluationTypeEmployeeElementAppService)
        {
            _evaluationTypeElementCategoryAppService = evaluationTypeElementCategoryAppService;
            _evaluationTypeAppService = evaluationTypeAppService;
            _evaluationTypeEmployeeElementAppService = evaluationTypeEmployeeElementAppService;
        }

        [Audit]
        public ActionResult Index()
        {
            // A user without the view privilege gets the unauthorized view instead of the page.
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewApprovalEvaluationElementsEmployees))
                return View(UnAuthorized);
            return View();
        }

        public ActionResult ApprovalEvaluationElementsEmployee_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            // The Kendo grid request is turned into the service's paging request, so the service
            // returns one page, and that page is turned back into a DataSourceResult.
            var lst = _evaluationTypeElementCategoryAppService.GetAll(base.CurrentLanguage, search, base.ConvertDataSourceRequestToPagingRequest(request));
            return base.Json(base.ConvertPagingResultToDataSourceResult(lst), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult EvaluationTypeElementCategoryDetail_Read([DataSourceRequest] DataSourceRequest request, int? srchEvaluationTypeCode, int? evaluationTypeElementCategoryCode)
        {
            // Unlike the main grid, the whole detail list is fetched, and Kendo's
            // ToDataSourceResult applies the grid request to it in memory.
            var lst = _evaluationTypeElementCategoryAppService.GetEvaluationTypeElementCategoryDetail(base.CurrentLanguage, srchEvaluationTypeCode, evaluationTypeElementCategoryCode);
            return Json(lst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // An id means an existing record is being edited, which needs the edit privilege;
            // without an id the add privilege is needed.
            var privilegeCode = ((id.HasValue) ? AppraisalPrivileges.EditApprovalEvaluationElementsEmployee : AppraisalPrivileges.AddApprovalEvaluationElementsEmployee);
            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            EvaluationTypeElementCategoryModel model;
            // Client-local time is worked out once and used by whichever branch runs below.
            var now = base.GetClientDateTime(DateTime.UtcNow);
            if (id.HasValue)
            {
                // The edit branch stamps only the modifier and modification time; the creator
                // fields keep what GetById returned.
                model = _evaluationTypeElementCategoryAppService.GetById(id.Value);
                model.ModifiedBy = base.CurrentUser.UserCode;
                model.ModificationDate = now;
            }
            else
            {
                model = new EvaluationTypeElementCategoryModel();
                model.CreatedBy = base.CurrentUser.UserCode;
                model.CreationDate = now;
            }
            // Ajax callers, such as a popup, get only the partial form; ordinary navigation gets
            // the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Posting is authorized by the approve privilege whether the record is new or existing.
        /// The result is a JSON tuple of a success flag and a message, except in the unauthorized
        /// case, which returns a view.
        /// </summary>
        [HttpPost]
        public ActionResult Save(EvaluationTypeElementCategoryModel model)
        {
            ActionResult jsonResult;
            if (!CheckAuthorization((int)AppraisalPrivileges.ApproveApprovalEvaluationElementsEmployee))
            {
                jsonResult = View(UnAuthorized);
            }
            else if (!ModelState.IsValid)
            {
                jsonResult = Json(new Tuple<bool, string>(false, GetModelError()));
            }
            else
            {
                try
                {
                    EvaluationTypeElementCategoryModel oldEntity = null;
                    // A snapshot is taken only for an existing record while auditing is on; a null
                    // oldEntity later tells LogDataSave to log an insert.
                    if (model.EvaluationTypeElementCategoryCode != null && AppSettings.AuditingDataEnabled)
                    {
                        oldEntity = _evaluationTypeElementCategoryAppService.GetById(model.EvaluationTypeElementCategoryCode.Value);
                    }
                    // If a record already exists for this evaluation type and period, the method
                    // returns the duplicate message before anything is written.
                    var isEvaluationTypeExistWithPeriod = _evaluationTypeElementCategoryAppService.CheckEvaluationTypeExistWithPeriod(model);
                    if (isEvaluationTypeExistWithPeriod)
                    {
                        jsonResult = Json(new Tuple<bool, string>(false, EvaluationTypeRes.MsgEvaluationTypeExistWithPeriod));
                        return jsonResult;
                    }
                    // The send date is set only when the record is being sent to employees, so it
                    // is stored by the same save.
                    if (model.IsSentToEmployees)
                    {
                        var now = base.GetClientDateTime(DateTime.UtcNow);
                        model.SendToEmployeeDate = now;
                    }
                    // Save's return is treated as an affected count: any positive value is
                    // success, and zero or below is failure.
                    var active = _evaluationTypeElementCategoryAppService.Save(model);
                    var success = active > 0;
                    var message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                    // Notification runs only after a successful save. SendEmailAndNotifications
                    // catches and logs its own exceptions, so they never change the save result.
                    if (success && model.IsSentToEmployees)
                    {
                        SendEmailAndNotifications(model);
                    }
                    if (success & AppSettings.AuditingDataEnabled)
                    {
                        // The record is read again after saving so the audit records stored
                        // values. The code is read through Value without a check, so it must be
                        // set by this point, including for a new record.
                        var newEntity = _evaluationTypeElementCategoryAppService.GetById(model.EvaluationTypeElementCategoryCode.Value);
                        LogDataSave(oldEntity, newEntity);
                    }
                    jsonResult = Json(new Tuple<bool, string>(success, message));
                }
                catch (Exception ex)
                {
                    // Any exception from the duplicate check, the save, the notification lookups
                    // or the audit reads is logged and reported as the general error message.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Approval Evaluation Elements Employee Error");
                    jsonResult = Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
                }
            }

            return jsonResult;
        }

        /// <summary>
        /// Turns the before and after snapshots into audit entries and hands them to LogAsync on a
        /// background thread, so the response does not wait for logging.
        /// </summary>
        void LogDataSave(EvaluationTypeElementCategoryModel oldEntity, EvaluationTypeElementCategoryModel newEntity)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread, and the lambda uses these copies instead of reading controller properties
            // from another thread.
            var req = this.HttpContext.Request;
            var userCode = this.CurrentUser.UserCode;
            var connectionString = this.ConnectionString;
            var loggingConnectionString = this.LoggingConnectionString;

            Thread tLoggingThread = new Thread(new ParameterizedThreadStart((t) =>
            {

                var loggingModels = new List<LoggingModel>();
                // A null old snapshot means there was no prior record, so a single insert entry is
                // logged.
                if (oldEntity == null)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Approval Evaluation Elements Employee",
                        RemarksAr = "إضافة إعتماد عناصر التقيم للموظف",
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    // Detail lines are copied out and then cleared on both headers, so the header
                    // entry carries no lines and each line is logged separately. Both detail
                    // collections must be non-null here. For example, 3 old lines and 2 new lines
                    // give 1 update entry, 3 removed entries and 2 inserted entries, 6 in all.
                    var _oldLines = new List<EvaluationTypeElementCategoryDetailModel>(oldEntity.EvaluationTypeElementCategoryDetails);
                    var _newLines = new List<EvaluationTypeElementCategoryDetailModel>(newEntity.EvaluationTypeElementCategoryDetails);
                    oldEntity.EvaluationTypeElementCategoryDetails = null;
                    newEntity.EvaluationTypeElementCategoryDetails = null;

                    var remarks = "Updating Approval Evaluation Elements Employee";
                    var remarksAr = "تعديل إعتماد عناصر التقيم للموظف";
                    loggingModels.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });

                    // Lines are not matched by key: every old line is logged as removed and every
                    // new line as inserted, as if the whole set were replaced.
                    foreach (var line in _oldLines)
                    {
                        loggingModels.Add(new LoggingModel
                        {
                            OldEntity = line,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Removed
                        });
                    }
                    foreach (var line in _newLines)
                    {
                        loggingModels.Add(new LoggingModel
                        {
                            NewEntity = line,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insert
                        });
                    }
                }

                LogAsync(req, userCode, SystemMenus.ApprovalEvaluationElementsEmployee, loggingModels, connectionString, loggingConnectionString);
            }));

            // As a background thread, a pending log write does not keep the process alive when it
            // shuts down.
            tLoggingThread.IsBackground = true;
            tLoggingThread.Start();
        }


        /// <summary>
        /// Needs the delete privilege and answers with a success flag and message. When auditing is
        /// on, the record is read before removal so there is something to log once it is gone.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            ActionResult jsonResult;
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteApprovalEvaluationElementsEmployee))
            {
                jsonResult = View(UnAuthorized);
            }
            else
            {
                try
                {
                    bool success = false;
                    string message;
                    EvaluationTypeElementCategoryModel oldEntity = null;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        oldEntity = _evaluationTypeElementCategoryAppService.GetById(id);
                    }
                    // Remove's return is treated as an affected count; zero means nothing was
                    // deleted, and no audit entry is written.
                    var active = _evaluationTypeElementCategoryAppService.Remove(id);
                    if (active > 0)
                    {
                        success = true;
                        message = ValidationMessageRes.DeleteSuccess;
                    }
                    else
                    {
                        message = ValidationMessageRes.DeleteFailed;
                    }
                    if (success && AppSettings.AuditingDataEnabled)
                    {
                        LogDataDelete(oldEntity);
                    }
                    jsonResult = Json(new Tuple<bool, string>(success, message));
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Approval Evaluation Elements Employee Error");
                    jsonResult = Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
                }
            }

            return jsonResult;
        }
        /// <summary>
        /// Logs a single removed entry holding the full snapshot, detail lines included. As in
        /// LogDataSave, request-bound values are copied before the background thread starts.
        /// </summary>
        void LogDataDelete(EvaluationTypeElementCategoryModel oldEntity)
        {
            var req = this.HttpContext.Request;
            var userCode = this.CurrentUser.UserCode;
            var connectionString = this.ConnectionString;
            var loggingConnectionString = this.LoggingConnectionString;

            Thread tLoggingThread = new Thread(new ParameterizedThreadStart((t) =>
            {
                var remarks = "Removing Approval Evaluation Elements Employee";
                var remarksAr = "حذف إعتماد عناصر التقيم للموظف";
                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Removed
                });
                LogAsync(req, userCode, SystemMenus.ApprovalEvaluationElementsEmployee, loggingModels, connectionString, loggingConnectionString);
            }));

            tLoggingThread.IsBackground = true;
            tLoggingThread.Start();
        }

        /// <summary>
        /// Returns true only if every step finished without throwing. Errors are only logged, and
        /// the Save caller ignores the returned value.
        /// </summary>
        public bool SendEmailAndNotifications(EvaluationTypeElementCategoryModel model)
        {
            try
            {
                // The recipient list starts with the users tied to this type and period and is
                // then extended in place.
                var notifiedUsers = _evaluationTypeElementCategoryAppService.GetNotifiedUsers(this.ConnectionString, model.EvaluationTypeCode,
                   model.EvaluationPeriodCode);

                // The approval-employees stage settings decide whether HR users are added as well;
                // AddRange appends them, so a user found by both lookups appears twice.
                var notificationModel = _evaluationTypeEmployeeElementAppService.GetNotifEvaluationStageById((int)Stages.ApprovalEmployees);
                if (notificationModel.IsSendToHr)
                {
                    //add Hr
                    var repUser = new SecurityUserRepository(this.ConnectionString, this.CurrentLanguage);
                    var hrUsers = repUser.GetUsersIsHr();
                    notifiedUsers.AddRange(hrUsers);
                }

                var evaluationType = _evaluationTypeAppService.GetById(model.EvaluationTypeCode);
                var evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode);
                var emailTemplate = GetEmailTemplate(evaluationType, evaluationPeriod);
                // A missing category code becomes 0 as the entity code on both the notification
                // and the mail.
                SendEmailAndNotification(model.EvaluationTypeElementCategoryCode.GetValueOrDefault(), notifiedUsers, emailTemplate);
                return true;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "SendEmailAndNotifications Error");
                return false;
            }
        }

        /// <summary>
        /// Loads the push-elements template in the current language and fills it with the type's
        /// Arabic and English names and the period dates.
        /// </summary>
        EmailTemplateModel GetEmailTemplate(EvaluationTypeModel evaluationType, EvaluationPeriodModel evaluationPeriod)
        {
            var templateLinkCode = EmailTemplateCodes.PushEvaluationElementsEmployee;
            var repEmailTemplate = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = repEmailTemplate.GetEmailTemplate((int)templateLinkCode);
            var fields = new SendNotificationToMangerFields();
            fields.EvaluationTypeAr = evaluationType.Arabic_Name;
            fields.EvaluationTypeEn = evaluationType.Name;
            // A missing date falls back to DateTime.MinValue, which prints as 0001-01-01.
            fields.PeriodFromDate = evaluationPeriod.PeriodFromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.PeriodToDate = evaluationPeriod.PeriodToDate.GetValueOrDefault().ToString("yyyy-MM-dd");

            // Only the body goes through RazorParse; the subject is returned as stored.
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);
            return emailTemplate;
        }
        /// <summary>
        /// The in-app notification is written first. Email is attempted only if that write
        /// succeeded and the mailing list has at least one entry.
        /// </summary>
        void SendEmailAndNotification(int entityCode, List<SecurityUserModel> notifiedUsers, EmailTemplateModel emailTemplate)
        {
            var connectionString = this.ConnectionString;
            var language = this.CurrentLanguage;
            // A branch with no email files folder passes an empty string to MapPath rather than
            // null.
            var filesFolder = Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "");
            var isSendNotificationOk = SendNotificationToUsers(connectionString, language, entityCode, emailTemplate, notifiedUsers);
            if (isSendNotificationOk)
            {
                var toMailingList = GetToMailingList(notifiedUsers);
                if (toMailingList != null && toMailingList.Any())
                {
                    // The mail reuses the notification's subject and body and is tagged with this
                    // screen's name and the record's entity code.
                    SendMailWithEmbeddedImagesAsync(
                                        connectionString,
                                        toMailingList,
                                        null,
                                        null,
                                        emailTemplate.Subject,
                                        emailTemplate.Body,
                                        filesFolder,
                                        "PushEvaluationElementsEmployee",
                                        entityCode,
                                        (int)CommonModuleRoles.RoleRelatedToMyApproval
                                    );
                }
            }
        }

        private bool SendNotificationToUsers(string connectionString, Languages language,
             int entityCode, EmailTemplateModel emailTemplate, List<SecurityUserModel> users)
        {
            // With no users, nothing is written and false is returned, which also stops the email.
            if (users == null || users.Count == 0) return false;

            var modelNotification = new NotificationModel
            {
                NotificationTypeCode = (int)EmailTemplateCodes.PushEvaluationElementsEmployee,
                EntityCode = entityCode,
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = CurrentUser.UserCode,
                CreationDate = GetClientDateTime(DateTime.UtcNow),
                NotificationUrl = Url.Action("Index", "EvaluationEmployeeElement", new { Area = "Appraisal" })
            };
            //add users
            foreach (var user in users)
            {
                // Each user gets an unread entry; a user without a code is stored with code 0.
                modelNotification.NotificationUsers.Add(new NotificationUserModel
                {
                    UserCode = user.SecurityUserCode.GetValueOrDefault(),
                    IsReaded = false
                });
            }
            var repNotification = new NotificationRepository(connectionString, language);
            repNotification.Add(modelNotification);
            // Success is judged by the repository's operation result after Add, with any positive
            // value counting.
            return repNotification.OperationResult > 0;
        }


    }
}
