/*
 * MVC controller for an employee's opinion on the appraisal elements of an evaluation type and
 * period, and for the employee's later answer on the final evaluated elements. Grid reads go
 * through the employee element service. They either load saved detail rows or, for a new record,
 * build candidate rows from the current employee's department, section and position elements.
 * Saves check privileges, validate, derive an approval code from the per-row flags, persist, then
 * notify managers or the evaluator (plus HR when the notification stage asks for it) by stored
 * notification and email. With data auditing on, each record is loaded before and after the
 * change, and the difference is written from a background thread.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using BLL.Appraisal;
using BLL.Base;
using BLL.Personal;
using BLL.Recruitment;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using BLL.Common;
using Models.Base.Resources;

#endregion

namespace ERPWeb.Areas.Appraisal.Controllers
{
    /// <summary>
    /// Controller over the employee evaluation element record and its two child lists: working
    /// details, and final details that replace them once the code chooses the final path. All data
    /// access goes through the injected services or repositories built from the base controller's
    /// connection string and current language.
    /// </summary>
    public class EvaluationEmployeeElementController : BaseController
    {
        /// <summary>
        /// Injected services: the employee element service backs reads, saves, deletes, the
        /// duplicate and permission checks and the notification stage lookup. The rest supply
        /// evaluation types and periods, position appraisal elements, categories and the managers
        /// to notify.
        /// </summary>
        private readonly IEvaluationTypeEmployeeElementAppService _evaluationTypeEmployeeElementAppService;
        private readonly IEvaluationTypeAppService _evaluationTypeAppService;
        private readonly IDepartmentAppraisalElementAppService _departmentAppraisalElement;
        private readonly IAppraisalCategoryAppService _appraisalCategoryAppService;
        private readonly IEvaluationTypeElementCategoryAppService _evaluationTypeElementCategoryAppService;

        public EvaluationEmployeeElementController(IEvaluationTypeEmployeeElementAppService evaluationTypeEmployeeElementAppService, IEvaluationTypeAppService evaluationTypeAppService, IDepartmentAppraisalElementAppService departmentAppraisalElement, IAppraisalCategoryAppService appraisalCategoryAppService, IEvaluationTypeElementCategoryAppService evaluationTypeElementCategoryAppService)
        {
            _evaluationTypeEmployeeElementAppService = evaluationTypeEmployeeElementAppService;
            _evaluationTypeAppService = evaluationTypeAppService;
            _departmentAppraisalElement = departmentAppraisalElement;
            _appraisalCategoryAppService = appraisalCategoryAppService;
            _evaluationTypeElementCategoryAppService = evaluationTypeElementCategoryAppService;
        }


        #region Index

        [Audit]
         
        public ActionResult Index()
        {
            // Browsing needs the browse privilege; without it the unauthorized view is returned
            // instead of the page.
            if (!CheckAuthorization((int) AppraisalPrivileges.BrowseApprovalEvaluationElementEmployee))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        #endregion

        #region Evaluation Element Employee Methods

        public ActionResult EvaluationEmployeeElement_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            // The employee filter is always overwritten with the signed-in user's code, so
            // whatever the client sent there is ignored and the grid lists only that user's
            // records.
            search.EmployeeId = CurrentUser.EmployeeCode;
            var result = _evaluationTypeEmployeeElementAppService.GetAll(CurrentLanguage, search, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult EvaluationEmployeeElementDetail_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            List<EvaluationTypeEmployeeElementDetailModel> evaluationTypeEmployeeElementDetails = new List<EvaluationTypeEmployeeElementDetailModel>();
            // An existing record (non-null, non-zero Id) is read from storage. Otherwise a
            // non-empty evaluation type builds fresh rows. With neither, the empty list is
            // returned.
            if (search.Id != null && search.Id != 0)
            {
                var evaluationTypeEmpElement = _evaluationTypeEmployeeElementAppService.GetById((int)search.Id);
                // Save stores rows as final details when ApprovedByTypeCode is 1 and as working
                // details otherwise, so the read must pick the matching list.
                if (evaluationTypeEmpElement.ApprovedByTypeCode == 1)
                {
                    evaluationTypeEmployeeElementDetails = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElementFinalDetailLst(CurrentLanguage, search);

                }
                else
                {
                    evaluationTypeEmployeeElementDetails = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElementDetail(CurrentLanguage, search);
                }

                return Json(evaluationTypeEmployeeElementDetails.ToDataSourceResult(request));
            }
            else if (search.EvaluationTypeCode != null && search.EvaluationTypeCode > 0)
            {
                // New record: the position element search is filled from the current employee's
                // own department, position and section, looked up through the employee repository.
                var s = new PositionsAppraisalElementSrch();
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                s.EmployeeId = (int)CurrentUser.EmployeeCode;
                var employee = employeeRepository.GetById(s.EmployeeId);
                s.DepartmentCode = employee.DepartmentCode;
                s.PositionCode = employee.PositionCode;
                s.SectionCode = employee.SectionCode;
                s.ElementTypeCode = 1;
                // A missing period code becomes 0 through default; the type code is already known
                // to be positive in this branch.
                s.EvaluationTypeCode = search.EvaluationTypeCode != null ? (int)search.EvaluationTypeCode : default;
                s.EvaluationPeriodCode = search.EvaluationPeriodCode != null ? (int)search.EvaluationPeriodCode : default;
                // Only categories returned for this evaluation type are searched, so elements from
                // other categories never appear.
                var appraisalCategoryCodes = _evaluationTypeEmployeeElementAppService.GetEvaluationCategoryForManager((int)search.EvaluationTypeCode).ToList();
                s.appraisalCategoryCodesList = new List<int>();
                s.appraisalCategoryCodesList.AddRange(appraisalCategoryCodes);
                var res = _departmentAppraisalElement.GetPositionsAppraisalElements(CurrentLanguage, s).ToList();
                var evTypeElementCategoryDetailElementList = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeElementCategoryDetailElements(search);
                // Keeps a position element only if its element code is also in the type's category
                // detail element list. For example, position elements 4, 7 and 9 against a list
                // holding 7 and 9 give two rows. Each row starts with IsApproved true.
                evaluationTypeEmployeeElementDetails = res.Where(p => evTypeElementCategoryDetailElementList.Contains(p.AppraisalElementCode))
                    .Select(p => new EvaluationTypeEmployeeElementDetailModel
                    {
                        AppraisalCategoryCode = p.AppraisalCategoryCode,
                        AppraisalElementCode = p.AppraisalElementCode,
                        ElementDescription = p.AppraisalElementDescName,
                        CategoryName = p.AppraisalCategoryName,
                        ElementName = p.AppraisalElementName,
                        TargetValue = (int)p.TargetValue,
                        IsApproved = true,
                    }).ToList();
            }
            // Reached by the new-record branch or when no usable key was given, in which case the
            // grid gets an empty result.
            return Json(evaluationTypeEmployeeElementDetails.ToDataSourceResult(request));
        }

        public ActionResult Save(int? id)
        {
            // Editing an existing id and adding a new record are guarded by different privileges.
            var privileges = id.HasValue
                ? AppraisalPrivileges.EditApprovalEvaluationElementEmployee
                : AppraisalPrivileges.AddApprovalEvaluationElementEmployee;
            if (!CheckAuthorization((int) privileges))
            {
                return View(UnAuthorized);
            }

            EvaluationTypeEmployeeElementModel model;
            // One client-local timestamp stamps either the modification fields of a loaded record
            // or the creation fields of a new one.
            var createDate = GetClientDateTime(DateTime.UtcNow);
            if (id != null)
            {
                model = _evaluationTypeEmployeeElementAppService.GetById(id.GetValueOrDefault());
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = createDate;
            }
            else
            {
                model = new EvaluationTypeEmployeeElementModel();
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = createDate;
            }

            // Ajax callers get the partial view for a dialog; normal requests get the full view
            // with the same model.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(EvaluationTypeEmployeeElementModel model)
        {
            // The POST save checks a privilege by its numeric code rather than through the
            // privileges enum used elsewhere.
            if (!CheckAuthorization(10143))
            {
                return View(UnAuthorized);
            }

            // Validation errors return as a JSON failure and nothing is stored.
            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Message = GetModelError() });
            }

            try
            {
                // A record for the same evaluation type and period is rejected before any other
                // step, with the already-saved message.
                bool evaluationTypeIsExist = _evaluationTypeEmployeeElementAppService.CheckEvaluationTypeExistWithPeriod(model);
                if (evaluationTypeIsExist)
                {
                    return Json(new { Success = false, Message = EvaluationTypeRes.MsgEvaluationTypeEmployeeElementSavedBefor });
                }

                // The service decides whether the employee may give an opinion for this type and
                // period; if not, the save stops with its message.
                bool IsApprovedEmp = _evaluationTypeEmployeeElementAppService.CheckEmpCanAddOpinionEvaluationElement(model.EvaluationTypeCode, model.EvaluationPeriodCode);
                if (!IsApprovedEmp)
                {
                    return Json(new { Success = false, Message = EvaluationTypeRes.MsgEmpCantAddOpinionEvaluationElement });
                }

                // The stored record is loaded before saving so the audit log can compare old and
                // new. This happens only for existing records and only when auditing is on.
                EvaluationTypeEmployeeElementModel oldModel = null;
                if (model.EvaluationTypeEmployeeElementCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldModel = _evaluationTypeEmployeeElementAppService.GetById((int)model.EvaluationTypeEmployeeElementCode);
                }
                // If any row is still flagged approved, the record keeps working details with code
                // 2. Otherwise it becomes code 1 and the rows are moved to final details.
                if (model.EvaluationTypeEmployeeElementDetails.Any(p => p.IsApproved))
                {
                    model.ApprovedByTypeCode = 2;
                    // Every flag is inverted before storage. For example, rows flagged true,
                    // false, true are stored as false, true, false.
                    model.EvaluationTypeEmployeeElementDetails.ForEach(p => p.IsApproved = !p.IsApproved);
                }
                else
                {
                    // No row flagged: each working detail is copied into a final detail, with a
                    // missing parent code turned into 0 by GetValueOrDefault.
                    model.ApprovedByTypeCode = 1;
                    model.EvaluationTypeEmployeeElementFinalDetails = model.EvaluationTypeEmployeeElementDetails.Select(p =>
                            new EvaluationTypeEmployeeElementFinalDetailModel
                            {
                                EvaluationTypeEmployeeElementCode = p.EvaluationTypeEmployeeElementCode.GetValueOrDefault(),
                                AppraisalCategoryCode = p.AppraisalCategoryCode,
                                AppraisalElementCode = p.AppraisalElementCode,
                                Comment = p.Comment,
                                TargetValue = p.TargetValue
                            })
                        .ToList();
                    // Clearing the working list makes the final list the only child collection
                    // saved for this record.
                    model.EvaluationTypeEmployeeElementDetails = null;
                }

                // The send date is set only when the record is being sent to the manager, using
                // the client-local clock.
                if (model.IsSentToManger)
                {
                    var newDate = GetClientDateTime(DateTime.UtcNow);
                    model.SendToMangerDate = newDate;
                }
                // Success means the service reported at least one affected record. Zero gives the
                // save-failed message.
                int recordsAffected = _evaluationTypeEmployeeElementAppService.Save(model);
                bool success = recordsAffected > 0;
                string message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                // Notifications follow only a successful save that was sent to the manager. A
                // failure inside them is caught there and does not change the JSON result.
                if (success && model.IsSentToManger == true)
                {
                    SendEmailAndNotifications(model);
                }

                // The new state is reloaded after saving and paired with the earlier snapshot.
                // isFinal tells the logger which child list to compare.
                if (success & AppSettings.AuditingDataEnabled)
                {
                    // A new record has no code on the model, so default 0 is passed to GetById.
                    var newEntity = _evaluationTypeEmployeeElementAppService.GetById(model.EvaluationTypeEmployeeElementCode != null ? (int)model.EvaluationTypeEmployeeElementCode : default);
                    var isFinal = model.ApprovedByTypeCode == 1;
                    LogDataSave(oldModel, newEntity, isFinal);
                }

                return Json(new { Success = success, Message = message });
            }
            catch (Exception e)
            {
                // Any exception is written to the error log and falls through to the general error
                // response below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Approval Evaluation Elements Employee Error");
            }
            // Only reached after a caught exception; every normal path has already returned.
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Builds audit entries for a save and writes them without holding up the response: an
        /// addition entry when there was no earlier record, otherwise the edit entries from the
        /// helper that matches isFinal.
        /// </summary>
        private void LogDataSave(EvaluationTypeEmployeeElementModel oldEntity, EvaluationTypeEmployeeElementModel newEntity, bool isFinal)
        {
            // Request, user code and both connection strings are read here on the request thread.
            // The closure then uses these captured values instead of reading controller state
            // later.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var logs = new List<LoggingModel>();
                // No snapshot means the save created the record, so a single addition entry
                // holding the new entity is logged.
                if (oldEntity == null)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Employee Express an opinion in Evaluation Elements ",
                        RemarksAr = "ابداء رأى الموظف فى عناصر التقييم",
                        AuditType = AuditTypes.Adding
                    });
                }
                else
                {
                    if (isFinal)
                    {
                        LogDataEditFinalDetails(oldEntity, newEntity, logs);
                    }
                    else
                    {
                        LogDataEditDetails(oldEntity, newEntity, logs);
                    }
                }
                // The collected entries are passed to the shared asynchronous logger under a fixed
                // system menu value.
                LogAsync(request, userCode, SystemMenus.SalaryDistributions, logs, connectionString, loggingConnectionString);
            }) { IsBackground = true };
            // IsBackground lets the process exit without waiting for this thread, so pending logs
            // may be dropped at shutdown.
            thread.Start();
        }
        /// <summary>
        /// Logs an edit of working details as one modification of the parent plus a full replace of
        /// the children: every old row as a deletion and every new row as an addition.
        /// </summary>
        private static void LogDataEditDetails(EvaluationTypeEmployeeElementModel oldEntity, EvaluationTypeEmployeeElementModel newEntity, List<LoggingModel> logs)
        {
            // The child lists are copied first because the next lines null the properties on both
            // entities. The parent entry then holds no children while the loops still see them.
            var oldChildEntityList = new List<EvaluationTypeEmployeeElementDetailModel>(oldEntity.EvaluationTypeEmployeeElementDetails);
            var newChildEntityList = new List<EvaluationTypeEmployeeElementDetailModel>(newEntity.EvaluationTypeEmployeeElementDetails);
            oldEntity.EvaluationTypeEmployeeElementDetails = null;
            newEntity.EvaluationTypeEmployeeElementDetails = null;
            string remarks = "Updating Employee Express an opinion in Evaluation Elements";
            string remarksAr = "تعديل ابداء رأى الموظف فى عناصر التقييم";
            logs.Add(new LoggingModel
            {
                NewEntity = newEntity,
                OldEntity = oldEntity,
                Remarks = remarks,
                RemarksAr = remarksAr,
                AuditType = AuditTypes.Modifying
            });
            // Children are not matched by key, so an unchanged row still appears as one deletion
            // and one addition.
            foreach (var oldEntityChild in oldChildEntityList)
            {
                logs.Add(new LoggingModel
                {
                    OldEntity = oldEntityChild,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Deletion
                });

            }
            foreach (var newEntityChild in newChildEntityList)
            {
                logs.Add(new LoggingModel
                {
                    NewEntity = newEntityChild,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Adding
                });
            }
        }
        /// <summary>
        /// Same replace-style logging as the working-detail version, applied to the final detail
        /// lists of both entities.
        /// </summary>
        private static void LogDataEditFinalDetails(EvaluationTypeEmployeeElementModel oldEntity, EvaluationTypeEmployeeElementModel newEntity, List<LoggingModel> logs)
        {
            var oldChildEntityList = new List<EvaluationTypeEmployeeElementFinalDetailModel>(oldEntity.EvaluationTypeEmployeeElementFinalDetails);
            var newChildEntityList = new List<EvaluationTypeEmployeeElementFinalDetailModel>(newEntity.EvaluationTypeEmployeeElementFinalDetails);
            oldEntity.EvaluationTypeEmployeeElementDetails = null;
            newEntity.EvaluationTypeEmployeeElementDetails = null;
            string remarks = "Updating Employee Express an opinion in Evaluation Elements";
            string remarksAr = "تعديل ابداء رأى الموظف فى عناصر التقييم";
            logs.Add(new LoggingModel
            {
                NewEntity = newEntity,
                OldEntity = oldEntity,
                Remarks = remarks,
                RemarksAr = remarksAr,
                AuditType = AuditTypes.Modifying
            });
            foreach (var oldEntityChild in oldChildEntityList)
            {
                logs.Add(new LoggingModel
                {
                    OldEntity = oldEntityChild,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Deletion
                });

            }
            foreach (var newEntityChild in newChildEntityList)
            {
                logs.Add(new LoggingModel
                {
                    NewEntity = newEntityChild,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Adding
                });
            }
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeletApprovalEvaluationElementEmployee))
            {
                return View(UnAuthorized);
            }

            try
            {
                bool success = false;
                string message;
                // The record is loaded before removal, only when auditing is on, because it is
                // needed as the old entity in the deletion log.
                EvaluationTypeEmployeeElementModel entity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    entity = _evaluationTypeEmployeeElementAppService.GetById(id);
                }
                // A return of zero affected records gives the delete-failed message and skips the
                // audit log.
                int recordsAffected = _evaluationTypeEmployeeElementAppService.Remove(id);
                if (recordsAffected > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    message = ValidationMessageRes.DeleteFailed;
                }

                // Only a delete that succeeded, with auditing on, writes a log.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(entity);
                }
                return Json(new { Success = success, Message = message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Approval Evaluation Elements Employee Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Writes a single deletion entry holding the removed record, on a background thread, with
        /// the request values captured first as in the save logger.
        /// </summary>
        private void LogDataDelete(EvaluationTypeEmployeeElementModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                string remarks = "Removing Employee Express an opinion in Evaluation Elements";
                string remarksAr = "حذف ابداء رأى الموظف فى عناصر التقييم";
                var logs = new List<LoggingModel>();
                logs.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Deletion
                });
                LogAsync(request, userCode, SystemMenus.SalaryDistributions, logs, connectionString, loggingConnectionString);
            })
            { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Notifies the managers returned for the record's evaluation type and period, plus HR
        /// users when stage 3 is set to send to HR. Returns false instead of throwing if any step
        /// fails.
        /// </summary>
        public bool SendEmailAndNotifications(EvaluationTypeEmployeeElementModel model)
        {
            try
            {
                // The manager list is later extended in place with HR users, so one notification
                // covers both groups.
                var managerUsers = _evaluationTypeElementCategoryAppService.GetManger(ConnectionString, model.EvaluationTypeCode, model.EvaluationPeriodCode);
                var evaluationType = _evaluationTypeAppService.GetById(model.EvaluationTypeCode);
                var evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode);
                bool isApproved = model.ApprovedByTypeCode == 1;
                var emailTemplateModel = GetEmailTemplate(evaluationType, evaluationPeriod, isApproved);
                // Stage id 3 selects which notification stage settings apply to this send.
                var TypeStagId = 3;
                var notificationEvaluationStage = _evaluationTypeEmployeeElementAppService.GetNotifEvaluationStageById(TypeStagId);
                if (notificationEvaluationStage.IsSendToHr)
                {
                    SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    var users = securityUserRepository.GetUsersIsHr();
                    managerUsers.AddRange(users);

                }
                // A missing record code is passed as 0.
                SendEmailAndNotification(
                    model.EvaluationTypeEmployeeElementCode.GetValueOrDefault(),
                    managerUsers, emailTemplateModel);
                return true;
            }
            catch (Exception e)
            {
                // The exception is written to the console only; the caller gets false.
                Console.WriteLine(e);
                return false;
            }
        }
        /// <summary>
        /// Loads the email template (type 336 when approved, 335 otherwise) and renders its body
        /// with the evaluation type names and the period bounds.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(EvaluationTypeModel evaluationType, EvaluationPeriodModel evaluationPeriod, bool isApproved)
        {
            int emailTemplateType = 0;
            if (isApproved)
                emailTemplateType = 336;
            else
                emailTemplateType= 335;

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepository.GetEmailTemplate(emailTemplateType);
            SendNotificationToMangerFields fields = new SendNotificationToMangerFields();
            fields.EvaluationTypeAr = evaluationType.Arabic_Name;
            fields.EvaluationTypeEn = evaluationType.Name;
            // A missing period date falls back to DateTime's default value before formatting as
            // year-month-day.
            fields.PeriodFromDate = evaluationPeriod.PeriodFromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.PeriodToDate = evaluationPeriod.PeriodToDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            // The body is replaced with its Razor-rendered form, so the returned template holds
            // the final text for both notification and email.
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);
            return emailTemplate;
        }

        /// <summary>
        /// Stores an in-app notification first, then emails the same users only if storing it
        /// succeeded.
        /// </summary>
        private void SendEmailAndNotification(int entityCode, List<SecurityUserModel> notifiedUsers, EmailTemplateModel emailTemplate)
        {
            var connectionString = ConnectionString;
            var currentLanguage = CurrentLanguage;
            // The branch's email files folder, or an empty path when it has none, is mapped to a
            // server path for the embedded-image mailer.
            var serverPath = Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "");
            // An empty user list counts as success here, so the mailing step still runs and sends
            // nothing unless addresses are found.
            var isSendNotification = SendNotificationToUsers(connectionString, currentLanguage, entityCode, emailTemplate, notifiedUsers);
            if (isSendNotification)
            {
                var toMailingList = GetToMailingList(notifiedUsers);
                // Mail goes out only when the mailing list has at least one entry; subject and
                // body come from the rendered template.
                if (toMailingList != null && toMailingList.Any())
                {
                    SendMailWithEmbeddedImagesAsync(connectionString, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, serverPath, "OpinionWasExpressedInTheEvaluation", entityCode, 8, null, false, true);
                }
            }
        }

        /// <summary>
        /// Builds one notification with a user row for each recipient, unread, and reports whether
        /// the repository stored it. The second parameter holds the language passed to the
        /// repository.
        /// </summary>
        private bool SendNotificationToUsers(string connectionString, Languages loggingConnectionString, int entityCode, EmailTemplateModel emailTemplate, List<SecurityUserModel> users)
        {
            // With nobody to notify, nothing is stored and true is returned.
            if (users == null || users.Count == 0)
            {
                return true;
            }
            // The notification link points to the Index action of the
            // ApprovalEvaluationElementFinal controller in the Appraisal area.
            var notificationModel = new NotificationModel
            {
                NotificationTypeCode = emailTemplate.EmailTemplateTypeCode,
                EntityCode = entityCode,
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = CurrentUser.UserCode,
                CreationDate = GetClientDateTime(DateTime.UtcNow),
                NotificationUrl = Url.Action("Index", "ApprovalEvaluationElementFinal", new { Area = "Appraisal" })
            };
            // A user with no security code is added as user 0.
            foreach (var user in users)
            {
                notificationModel.NotificationUsers.Add(new NotificationUserModel
                {
                    UserCode = user.SecurityUserCode.GetValueOrDefault(),
                    IsReaded = false
                });
            }
            var notificationRepository = new NotificationRepository(connectionString, loggingConnectionString);
            notificationRepository.Add(notificationModel);
            // Success is judged from the repository's OperationResult after Add, not from a return
            // value.
            return notificationRepository.OperationResult > 0;
        }

        /// <summary>
        /// Loads the record by id for the employee's evaluation page, as a partial view for Ajax
        /// requests.
        /// </summary>
        public ActionResult EmployeeEvaluation(int id)
        {
            EvaluationTypeEmployeeSearch search = new EvaluationTypeEmployeeSearch();
            search.Id = id;
            var model = _evaluationTypeEmployeeElementAppService.GetById(id);
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        /// <summary>
        /// Returns the final detail rows to evaluate from the service, then lets Kendo apply the
        /// grid's paging and sorting in memory.
        /// </summary>
        public ActionResult EmployeeEvaluation_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            var evaluationTypeEmployeeElementDetails = _evaluationTypeEmployeeElementAppService.GetEmployeeEvaluationEvaluateFinal(CurrentLanguage, search);
            return Json(evaluationTypeEmployeeElementDetails.ToDataSourceResult(request));
        }

        /// <summary>
        /// Stores the employee's answer on the final details. It follows the same flag-inversion
        /// pattern as Save, but sets EvaluateApprovedByTypeCode.
        /// </summary>
        [HttpPost]
        public ActionResult SaveEmployeeEvaluation(EvaluationTypeEmployeeElementModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.EditApprovalEvaluationElementEmployee))
            {
                return View(UnAuthorized);
            }

            try
            {
                // The snapshot for auditing is taken before saving, only for an existing record
                // with auditing on.
                EvaluationTypeEmployeeElementModel oldModel = null;
                if (model.EvaluationTypeEmployeeElementCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldModel = _evaluationTypeEmployeeElementAppService.GetById((int)model.EvaluationTypeEmployeeElementCode);
                }
               
                // Any row still flagged gives code 2 with all flags inverted. For example, true,
                // false becomes false, true.
                if (model.EvaluationTypeEmployeeElementFinalDetails.Any(p => p.IsApproved))
                {
                    model.EvaluateApprovedByTypeCode = 2;
                    model.EvaluationTypeEmployeeElementFinalDetails.ForEach(p => p.IsApproved = !p.IsApproved);
                }
                else
                {
                    // With no row flagged, code 1 is set and the current user is recorded as the
                    // approver.
                    model.EvaluateApprovedByTypeCode = 1;
                    model.EvaluateApprovedByUserCode = CurrentUser.UserCode;
                }

                int recordsAffected = _evaluationTypeEmployeeElementAppService.SaveElementFinalDetail(model);
                bool success = recordsAffected > 0;
                string message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                // Every successful save notifies, whichever approval code was set.
                if (success)
                {
                    SendEmailAndNotificationForEvaluation(model);
                }

                // The record is reloaded after saving and compared with the snapshot on a
                // background thread.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    var newEntity = _evaluationTypeEmployeeElementAppService.GetById(model.EvaluationTypeEmployeeElementCode != null ? (int)model.EvaluationTypeEmployeeElementCode : default);
                    LogEvaluationDataSave(oldModel, newEntity);
                }
                return Json(new { Success = success, Message = message });

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Approval Evaluation Elements Employee Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Notifies the user recorded as evaluator, plus HR users when stage 6 is set to send to
        /// HR. It uses the evaluation email templates and returns false on any exception.
        /// </summary>
        public bool SendEmailAndNotificationForEvaluation(EvaluationTypeEmployeeElementModel model)
        {
            try
            {
                var notifiedUserCodes = new List<int>();
                // A missing evaluator code becomes 0 and is still passed to the user lookup.
                notifiedUserCodes.Add(model.EvaluatedByUserCode.GetValueOrDefault());
                var securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                var notifiedUsers = securityUserRepository.GetUsersByIds(notifiedUserCodes);
                var TypeStagId = 6;
                var notificationEvaluationStage = _evaluationTypeEmployeeElementAppService.GetNotifEvaluationStageById(TypeStagId);
                // A separate repository instance fetches the HR users, who are appended to the
                // evaluator list.
                if (notificationEvaluationStage.IsSendToHr)
                {
                    SecurityUserRepository securityUserRepository1 = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    var users = securityUserRepository1.GetUsersIsHr();
                    notifiedUsers.AddRange(users);

                }

                var evaluationType = _evaluationTypeAppService.GetById(model.EvaluationTypeCode);
                var evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode);
                bool isApproved = model.EvaluateApprovedByTypeCode == 1;
                // isApproved is true only for EvaluateApprovedByTypeCode 1, which selects the
                // approval template.
                var emailTemplateModel = GetEmailTemplateForEvaluation(evaluationType, evaluationPeriod, isApproved);
                SendEmailAndNotification(
                    model.EvaluationTypeEmployeeElementCode.GetValueOrDefault(),
                    notifiedUsers, emailTemplateModel);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Same rendering as GetEmailTemplate, but picks template type 339 when approved and 340
        /// otherwise.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForEvaluation(EvaluationTypeModel evaluationType, EvaluationPeriodModel evaluationPeriod, bool isApproved)
        {
            int emailTemplateType = 0;
            if (isApproved)
                emailTemplateType = 339;
            else
                emailTemplateType = 340;

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepository.GetEmailTemplate(emailTemplateType);
            SendNotificationToMangerFields fields = new SendNotificationToMangerFields();
            fields.EvaluationTypeAr = evaluationType.Arabic_Name;
            fields.EvaluationTypeEn = evaluationType.Name;
            fields.PeriodFromDate = evaluationPeriod.PeriodFromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.PeriodToDate = evaluationPeriod.PeriodToDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);
            return emailTemplate;
        }

        /// <summary>
        /// Logs one modification per old final detail, paired with the new detail of the same
        /// FinalDetailCode, and then one modification of the parent.
        /// </summary>
        private void LogEvaluationDataSave(EvaluationTypeEmployeeElementModel oldEntity, EvaluationTypeEmployeeElementModel newEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var logs = new List<LoggingModel>();
                var remarks = " Employee given an opinion in Evaluation";
                var remarksAr = " ابداء رأى الموظف فى  التقييم";
                // FirstOrDefault gives null as the new entity when no new detail has the old row's
                // FinalDetailCode.
                foreach (var oldEntityChild in oldEntity.EvaluationTypeEmployeeElementFinalDetails)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity.EvaluationTypeEmployeeElementFinalDetails.FirstOrDefault(x => x.FinalDetailCode == oldEntityChild.FinalDetailCode),
                        OldEntity = oldEntityChild,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Modifying
                    });
                }
                // Both child lists are cleared only after the per-row entries are built, so the
                // parent entry below holds no children.
                newEntity.EvaluationTypeEmployeeElementDetails = null;
                oldEntity.EvaluationTypeEmployeeElementDetails = null;
                newEntity.EvaluationTypeEmployeeElementFinalDetails = null;
                oldEntity.EvaluationTypeEmployeeElementFinalDetails = null;
                logs.Add(new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Modifying
                });
                LogAsync(request, userCode, SystemMenus.SalaryDistributions, logs, connectionString, loggingConnectionString);
            })
            { IsBackground = true };
            thread.Start();
        }
        #endregion
    }
}
