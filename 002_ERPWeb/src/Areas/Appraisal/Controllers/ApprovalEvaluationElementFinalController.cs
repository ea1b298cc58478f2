/*
 * Serves the screens where evaluation elements, and later the final evaluation, are approved for
 * one employee record. Grid reads turn Kendo requests into service queries. The two POST saves
 * stamp approval fields, save through the element service, then send in-app notifications and
 * emails. One of them also copies the approved actual values into the employee's evaluation items.
 * When AppSettings.AuditingDataEnabled is on, each save or delete reads the record before and
 * after the change, and audit entries are written on a background thread that uses values captured
 * from the request.
 */
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Net.Mail;
using System.Threading;
using System.Data.SqlClient;
using Models.Recruitment;
using Models.Appraisal;
using Models.Personal;
using Models.Base;
using Models.Common;
using Models.Logging;
using BLL.Base;
using Models.Base.Resources;
using Newtonsoft.Json;
using ERPWeb.Helper;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using BLL.Appraisal;
using System.Data;
using BLL.Common;
using BLL.Personal;
using BLL.Logging;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Authorization, client time conversion, paging conversion, connection strings, the current
    /// user and the async audit and mail helpers come from the base class chain, so every action
    /// here depends on those inherited members.
    /// </summary>
    public class ApprovalEvaluationElementFinalController : BaseController
    {
        #region Fields

        /// <summary>
        /// The services are injected once through the constructor and never replaced. This element
        /// service does most of the reading and saving of the record and its detail and
        /// final-detail rows.
        /// </summary>
        private readonly BLL.Appraisal.IEvaluationTypeEmployeeElementAppService _evaluationTypeEmployeeElementAppService;
        private readonly BLL.Appraisal.IEvaluationTypeAppService _evaluationTypeAppService;
        /// <summary>
        /// Used only by EmployeeEvaluationElements_Read to list the elements defined for an
        /// employee's department, position and section.
        /// </summary>
        private readonly BLL.Appraisal.IDepartmentAppraisalElementAppService _departmentAppraisalElement;
        private readonly BLL.Appraisal.IEvaluationTypeElementCategoryAppService _evaluationTypeElementCategoryAppService;
        /// <summary>
        /// This service and the item service below are used only by SaveEmployeeFinalEvaluation, to
        /// find the employee's evaluation items and write approved actual values into them.
        /// </summary>
        private readonly BLL.Appraisal.IEmployeeEvaluationAppService _employeeEvaluationAppService;
        private readonly BLL.Appraisal.IEmployeeEvaluationItemAppService _employeeEvaluationItemAppService;
        #endregion

        #region Constructors
        /// <summary>
        /// Stores each dependency without checks, so a missing service shows up only when an action
        /// first uses it.
        /// </summary>
        public ApprovalEvaluationElementFinalController(BLL.Appraisal.IEvaluationTypeEmployeeElementAppService evaluationTypeEmployeeElementAppService, BLL.Appraisal.IEvaluationTypeAppService evaluationTypeAppService, BLL.Appraisal.IDepartmentAppraisalElementAppService departmentAppraisalElement, BLL.Appraisal.IEvaluationTypeElementCategoryAppService evaluationTypeElementCategoryAppService, BLL.Appraisal.IEmployeeEvaluationAppService employeeEvaluationAppService, BLL.Appraisal.IEmployeeEvaluationItemAppService employeeEvaluationItemAppService)
        {
            _evaluationTypeEmployeeElementAppService = evaluationTypeEmployeeElementAppService;
            _evaluationTypeAppService = evaluationTypeAppService;
            _departmentAppraisalElement = departmentAppraisalElement;
            _evaluationTypeElementCategoryAppService = evaluationTypeElementCategoryAppService;
            _employeeEvaluationAppService = employeeEvaluationAppService;
            _employeeEvaluationItemAppService = employeeEvaluationItemAppService;
        }

        #endregion

        #region Main Action Methods
        /// <summary>
        /// Without the final-view privilege the user gets the UnAuthorized view instead of the
        /// page.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ApprovalEvaluationElementsFinalView))
            {
                return View(UnAuthorized);
            }
            return View();
        }


        /// <summary>
        /// isFromFinal is forced to true whatever the client sent, so every grid query from this
        /// controller reaches GetAll with the final flag set. Kendo paging is converted to the
        /// service's paging request, and the paged result is converted back for the grid.
        /// </summary>
        public ActionResult EvaluationEmployeeElement_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            search.isFromFinal = true;
            var paggingData = _evaluationTypeEmployeeElementAppService.GetAll(CurrentLanguage, search, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(paggingData), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the element rows shown in the detail grid. If the record already has
        /// final-detail rows, those are returned. Otherwise the original detail rows are returned.
        /// For example, a record with three final details shows those three, and a record with none
        /// shows the employee's original elements.
        /// </summary>
        [HttpPost]
        public ActionResult EvaluationEmployeeElementFinalDetail_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            var dataRes = new List<EvaluationTypeEmployeeElementDetailModel>();
            var model = _evaluationTypeEmployeeElementAppService.GetById(search.Id.GetValueOrDefault());
            if (model.EvaluationTypeEmployeeElementFinalDetails.Any())
            {
                dataRes = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElementFinalDetail(CurrentLanguage, search);
            }
            else
            {
                dataRes = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElementDetail(CurrentLanguage, search);
            }
            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory to the
            // full list that was loaded.
            return Json(dataRes.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Lists the elements that can still be added to the record: those defined for the
        /// employee's department, position and section, minus those already present.
        /// </summary>
        public ActionResult EmployeeEvaluationElements_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            var appraisalSearch = new PositionsAppraisalElementSrch();
            // The employee's department, position and section codes are read from the employee
            // record, not from the search, so the client only has to send the employee code.
            var employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
            appraisalSearch.EmployeeId = search.EmployeeId.GetValueOrDefault();
            var emp = employeeRepo.GetById(search.EmployeeId.GetValueOrDefault());
            appraisalSearch.DepartmentCode = emp.DepartmentCode;
            appraisalSearch.PositionCode = emp.PositionCode;
            appraisalSearch.SectionCode = emp.SectionCode;
            // The element type is fixed to 1 for this lookup, so only elements of that type are
            // candidates.
            appraisalSearch.ElementTypeCode = 1;
            appraisalSearch.EvaluationTypeCode = search.EvaluationTypeCode.GetValueOrDefault();
            appraisalSearch.EvaluationPeriodCode = search.EvaluationPeriodCode.GetValueOrDefault();
            // Limits the lookup to the category codes the service returns for this evaluation
            // type. They are copied into a fresh list on the search object.
            var appraisalCategoryManagerLst = _evaluationTypeEmployeeElementAppService.GetEvaluationCategoryForManager(search.EvaluationTypeCode.GetValueOrDefault()).ToList();
            appraisalSearch.appraisalCategoryCodesList = new List<int>();
            appraisalSearch.appraisalCategoryCodesList.AddRange(appraisalCategoryManagerLst);
            var employeeEvaluationItems = _departmentAppraisalElement.GetPositionsAppraisalElements(CurrentLanguage, appraisalSearch).ToList();
            var elementDetailExcludeList = new List<int>();
            // Uses the same final-versus-original test as the detail read, so the exclusion list
            // matches the rows the user currently sees in the grid.
            var model = _evaluationTypeEmployeeElementAppService.GetById(search.Id.GetValueOrDefault());
            if (model.EvaluationTypeEmployeeElementFinalDetails.Any())
            {
                elementDetailExcludeList = _evaluationTypeEmployeeElementAppService.GetElementFinalLst(search);
            }
            else
            {
                elementDetailExcludeList = _evaluationTypeEmployeeElementAppService.GetEmployeeElementDetailLst(search);
            }
            // Drops elements whose code is already used and maps the rest to detail rows. For
            // example, position elements 10, 11 and 12 with an exclusion list of [11] give rows
            // for 10 and 12. The int cast on TargetValue drops any fractional part, so 7.9 would
            // become 7.
            var empEvalEle = employeeEvaluationItems.Where(p => !elementDetailExcludeList.Contains(p.AppraisalElementCode)).Select(p => new EvaluationTypeEmployeeElementDetailModel()
            {
                AppraisalCategoryCode = p.AppraisalCategoryCode,
                AppraisalElementCode = p.AppraisalElementCode,
                ElementDescription = p.AppraisalElementDescName,
                CategoryName = p.AppraisalCategoryName,
                ElementName = p.AppraisalElementName,
                TargetValue = (int)p.TargetValue
            }).ToList();
            return Json(empEvalEle.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The GET form asks for the edit privilege when an id is given and the add privilege when
        /// it is not. It then loads the record and pre-stamps modifier, modification time and
        /// IsFinalSentToEmployee = true, so the form posts back with the send flag already set
        /// unless the user clears it.
        /// </summary>
        public ActionResult Save(int? id)
        {
            AppraisalPrivileges PermissionID;
            if (id.HasValue)
            {
                PermissionID = AppraisalPrivileges.ApprovalEvaluationElementsFinalEdit;
            }
            else
            {
                PermissionID = AppraisalPrivileges.ApprovalEvaluationElementsFinalAdd;
            }
            if (!CheckAuthorization((int)PermissionID))
            {
                return View(UnAuthorized);
            }

            // The stored time is the value returned by GetClientDateTime for the current UTC time,
            // not raw server UTC.
            var date = GetClientDateTime(DateTime.UtcNow);

            EvaluationTypeEmployeeElementModel model;
            model = _evaluationTypeEmployeeElementAppService.GetById(id.GetValueOrDefault());
            model.ModifiedBy = CurrentUser.UserCode;
            model.ModificationDate = date;
            model.IsFinalSentToEmployee = true;
            // Ajax calls get a partial view for a popup. Direct navigation gets the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }


        /// <summary>
        /// Approving requires the approve privilege for both new and existing records. The order of
        /// steps is: optional audit snapshot, approval stamps, save, notifications, then the audit
        /// write.
        /// </summary>
        [HttpPost]
        public ActionResult Save(EvaluationTypeEmployeeElementModel model)
        {
            if (!CheckAuthorization((int)Models.Base.AppraisalPrivileges.ApprovalEvaluationElementsFinalApprove))
            {
                return View(UnAuthorized);
            }
            // Invalid posted data returns a JSON failure with the model errors, before any read or
            // write.
            if (!ModelState.IsValid)
            {
                return Json(new { result = false, message = GetModelError() });
            }
            try
            {
                EvaluationTypeEmployeeElementModel newModelOldValue = null;
                // The old copy is read from storage before saving, so the audit can compare before
                // and after. When auditing is off, or the record has no code yet, this extra read
                // is skipped and the old value stays null.
                if (model.EvaluationTypeEmployeeElementCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    newModelOldValue = _evaluationTypeEmployeeElementAppService.GetById(model.EvaluationTypeEmployeeElementCode.GetValueOrDefault());
                }
                // Approval date, approver type 2 and approver user are stamped only when the send
                // flag is set. Otherwise the model is saved as posted.
                if (model.IsFinalSentToEmployee)
                {
                    DateTime date = GetClientDateTime(DateTime.UtcNow);
                    model.FinalSentToEmployeeDate = date;
                    model.ApprovedByTypeCode = 2;
                    model.ApprovedByUserCode = CurrentUser.UserCode;
                }
                var res = _evaluationTypeEmployeeElementAppService.SaveElementFinalDetail(model);
                // Any count above zero counts as success. Zero or negative returns the SaveFailed
                // message.
                bool result = res > 0;
                string message = result ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.SaveFailed;
                // Notification happens only after a successful save with the send flag set.
                // SendEmailAndNotifications catches its own errors and returns false, which is not
                // checked here, so a mail failure does not change the JSON result.
                if (result && model.IsFinalSentToEmployee)
                {
                    SendEmailAndNotifications(model);
                }
                // Re-reading after the save gives the stored state for the new side of the audit
                // entry, not the posted model.
                if (result & AppSettings.AuditingDataEnabled)
                {
                    var newModel = _evaluationTypeEmployeeElementAppService.GetById(model.EvaluationTypeEmployeeElementCode.GetValueOrDefault());
                    LogDataSave(newModelOldValue, newModel);
                }
                return Json(new { result, message });
            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text, and the client gets only the general
                // error message with result false.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Approval Evaluation Elements Employee Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Builds the audit entries for a save and writes them on a background thread. Request,
        /// user code and both connection strings are copied into locals before the thread starts,
        /// so the lambda uses these captured values instead of reading controller properties later.
        /// </summary>
        private void LogDataSave(EvaluationTypeEmployeeElementModel oldEntity, EvaluationTypeEmployeeElementModel newEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var loggings = new List<Models.Base.LoggingModel>();
                // A null old value means no snapshot was taken, so the record is logged as a
                // single Create entry.
                if (oldEntity == null)
                {
                    loggings.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Employee Express an opinion in Evaluation Elements ",
                        RemarksAr = "ابداء رأى الموظف فى عناصر التقييم",
                        AuditType = AuditTypes.Create
                    });
                }
                else
                {
                    // The child lists are copied before the parents' collections are cleared. This
                    // way the parent Modify entry carries only header fields, while the children
                    // are still logged one by one. For example, 2 old details and 3 new ones give
                    // 1 Modify, 2 Delete and 3 Create entries, 6 in all.
                    var oldEvalEmpChild = new List<EvaluationTypeEmployeeElementDetailModel>(oldEntity.EvaluationTypeEmployeeElementDetails);
                    var newEvalEmpChild = new List<EvaluationTypeEmployeeElementDetailModel>(newEntity.EvaluationTypeEmployeeElementDetails);
                    // This clears the collections on the model instances themselves. These
                    // instances were loaded only for auditing.
                    oldEntity.EvaluationTypeEmployeeElementDetails = null;
                    newEntity.EvaluationTypeEmployeeElementDetails = null;
                    var Modificationremarks = "Updating Employee Express an opinion in Evaluation Elements";
                    var ModificationremarksAR = "تعديل ابداء رأى الموظف فى عناصر التقييم";
                    loggings.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = Modificationremarks,
                        RemarksAr = ModificationremarksAR,
                        AuditType = AuditTypes.Modify
                    });

                    // Children are not matched by key. Every old detail is logged as deleted and
                    // every new one as created, which records the change as a full replacement.
                    foreach (var oldEntityChild in oldEvalEmpChild)
                    {
                        loggings.Add(new Models.Base.LoggingModel
                        {
                            OldEntity = oldEntityChild,
                            Remarks = Modificationremarks,
                            RemarksAr = ModificationremarksAR,
                            AuditType = AuditTypes.Delete
                        });
                    }

                    foreach (var attachment in newEvalEmpChild)
                    {
                        loggings.Add(new Models.Base.LoggingModel
                        {
                            NewEntity = attachment,
                            Remarks = Modificationremarks,
                            RemarksAr = ModificationremarksAR,
                            AuditType = AuditTypes.Create
                        });
                    }
                }
                LogAsync(request, userCode, SystemMenus.ApprovalEvaluationElementFinal, loggings, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive, so audit entries still
            // pending at shutdown are not written.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Deleting needs the delete privilege. The old record is read first, and only when
        /// auditing is on. A Remove count above zero is success, and the audit is written only
        /// after a successful delete.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)Models.Base.AppraisalPrivileges.ApprovalEvaluationElementsFinalDelete))
            {
                return View(UnAuthorized);
            }
            try
            {
                bool result = false;
                var message = "";
                EvaluationTypeEmployeeElementModel oldRec = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldRec = _evaluationTypeEmployeeElementAppService.GetById(id);
                }
                var res = _evaluationTypeEmployeeElementAppService.Remove(id);

                if (res > 0)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldRec);
                }
                return Json(new { result, message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Approval Evaluation Elements Employee Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Writes a single Delete entry holding the removed record. It runs on a background thread
        /// with the same captured request values as LogDataSave.
        /// </summary>
        private void LogDataDelete(EvaluationTypeEmployeeElementModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var Modificationremarks = "Removing Employee Express an opinion in Evaluation Elements";
                var ModificationremarksAR = "حذف ابداء رأى الموظف فى عناصر التقييم";
                var loggings = new List<Models.Base.LoggingModel>();
                loggings.Add(new Models.Base.LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = Modificationremarks,
                    RemarksAr = ModificationremarksAR,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(request, userCode, SystemMenus.ApprovalEvaluationElementFinal, loggings, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Recipients are the user accounts linked to the evaluated employee, plus all HR users
        /// when the stage setting asks for it. The template is filled with the evaluation type and
        /// period, and then the notification and email are sent. Any exception is written to the
        /// console and gives false instead of propagating.
        /// </summary>
        public bool SendEmailAndNotifications(EvaluationTypeEmployeeElementModel model)
        {
            try
            {
                var emplst = new List<int?>();
                emplst.Add(model.EmployeeCode);
                var securityUserRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                // The user lookup takes a list of employee codes. Here it holds only the evaluated
                // employee.
                var notifiedUsers = securityUserRepo.GetEmployeesUsers(emplst);
                // The AfterApprovalFinialEvaluation stage setting decides whether HR users are
                // added. No de-duplication is done, so a user returned by both lookups appears
                // twice in the recipient list.
                var notifSetting = _evaluationTypeEmployeeElementAppService.GetNotifEvaluationStageById((int)Models.Base.NotifEvaluationStages.AfterApprovalFinialEvaluation);
                if (notifSetting.IsSendToHr)
                {
                    var securityUserHrRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    var notifiedUsersHr = securityUserHrRepo.GetUsersIsHr();
                    notifiedUsers.AddRange(notifiedUsersHr);
                }
                var evaluationType = _evaluationTypeAppService.GetById(model.EvaluationTypeCode);
                var evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode);
                var emailTemplate = GetEmailTemplate(evaluationType, evaluationPeriod);
                SendEmailAndNotification(model.EvaluationTypeEmployeeElementCode.GetValueOrDefault(), notifiedUsers, emailTemplate);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }
        /// <summary>
        /// Loads the ApprovalEvaluationElementsEmployee template and renders its body with
        /// RazorParse. The fields are the type name in Arabic and English and the period dates
        /// formatted yyyy-MM-dd. A missing period date becomes default(DateTime) and is still
        /// formatted. Only the body is rendered; the subject is used as stored.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(EvaluationTypeModel evaluationType, EvaluationPeriodModel evaluationPeriod)
        {
            var emailTemplateCode = (int)Models.Base.EmailTemplateTypes.ApprovalEvaluationElementsEmployee;
            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate(emailTemplateCode);
            var sendNotificationToMangerFields = new SendNotificationToMangerFields();
            sendNotificationToMangerFields.EvaluationTypeAr = evaluationType.Arabic_Name;
            sendNotificationToMangerFields.EvaluationTypeEn = evaluationType.Name;
            sendNotificationToMangerFields.PeriodFromDate = evaluationPeriod.PeriodFromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            sendNotificationToMangerFields.PeriodToDate = evaluationPeriod.PeriodToDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            emailTemplate.Body = ExtentionMethods.RazorParse(emailTemplate.Body, sendNotificationToMangerFields);
            return emailTemplate;
        }

        /// <summary>
        /// The in-app notification is written first. Email is sent only when that write reports
        /// success.
        /// </summary>
        private void SendEmailAndNotification(int entityCode, List<SecurityUserModel> notifiedUsers, EmailTemplateModel emailTemplate)
        {
            var connectionString = ConnectionString;
            // Despite its name, this local holds the current language. SendNotificationToUsers
            // passes it to NotificationRepository as its second argument.
            var loggingConnectionString = CurrentLanguage;
            // When the selected branch has no email files folder, an empty string is mapped
            // instead of null.
            var serverPath = Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.EmailFilesFolder ?? "");
            var result = SendNotificationToUsers(connectionString, loggingConnectionString, entityCode, emailTemplate, notifiedUsers);
            //Notfied Users by email
            if (result)
            {
                var toEmailMailingList = GetToMailingList(notifiedUsers);
                // Mail is sent only when the recipients yield at least one address.
                if (toEmailMailingList != null && toEmailMailingList.Any())
                {
                    // Sends asynchronously with Normal importance, passing the template subject,
                    // rendered body, server path and record code. The remaining null and boolean
                    // arguments are fixed values.
                    SendMailWithEmbeddedImagesAsync(connectionString, toEmailMailingList, null, null,
                        emailTemplate.Subject, emailTemplate.Body, serverPath, "ApprovalEvaluationElementsEmployee", entityCode, (int)Models.Base.MailImportance.Normal, null, false, true);
                }
            }
        }

        /// <summary>
        /// A null or empty recipient list returns true without writing anything. Otherwise one
        /// notification is built with one unread NotificationUser per recipient, and success is the
        /// repository's OperationResult being above zero.
        /// </summary>
        private bool SendNotificationToUsers(string connectionString, Languages loggingConnectionString, int entityCode, EmailTemplateModel emailTemplate, List<SecurityUserModel> users)
        {
            if (users == null || users.Count == 0)
            {
                return true;
            }

            // CreatedBy is fixed at 1 rather than the current user. The link points to the
            // EvaluationEmployeeElement index in the Appraisal area.
            var notification = new NotificationModel
            {
                NotificationTypeCode = emailTemplate.EmailTemplateTypeCode,
                EntityCode = entityCode,
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = 1,
                CreationDate = GetClientDateTime(DateTime.UtcNow),
                NotificationUrl = Url.Action("Index", "EvaluationEmployeeElement", new { area = "Appraisal" })
            };

            foreach (var user in users)
            {
                // A recipient with a null SecurityUserCode is added with user code 0.
                notification.NotificationUsers.Add(new NotificationUserModel
                {
                    UserCode = user.SecurityUserCode.GetValueOrDefault(),
                    IsReaded = false
                });
            }
            var notificationRepository = new BLL.Common.NotificationRepository(connectionString, loggingConnectionString);
            notificationRepository.Add(notification);
            return (notificationRepository.OperationResult > 0);
        }

        /// <summary>
        /// Shows the final evaluation data for one record, found by setting only the Id on a new
        /// search. Ajax calls get a partial view.
        /// </summary>
        public ActionResult Details(int id)
        {
            var search = new EvaluationTypeEmployeeSearch();
            search.Id = id;
            var data = _evaluationTypeEmployeeElementAppService.GetEmployeeEvaluationEvaluateFinal(CurrentLanguage, search);
            if (Request.IsAjaxRequest())
            {
                return PartialView(data);
            }
            return View(data);
        }
        #endregion


        #region "Final Evaluation by employee"

        /// <summary>
        /// Loads the record by id and renders the final evaluation form, as a partial view for ajax
        /// calls.
        /// </summary>
        public ActionResult EmployeeFinalEvaluation(int id)
        {
            var search = new EvaluationTypeEmployeeSearch();
            search.Id = id;
            var data = _evaluationTypeEmployeeElementAppService.GetById(id);
            if (Request.IsAjaxRequest())
            {
                return PartialView(data);
            }
            return View(data);
        }

        /// <summary>
        /// Grid read for the final evaluation rows. The client's search is passed to the service
        /// unchanged.
        /// </summary>
        public ActionResult EmployeeFinalEvaluation_Read([DataSourceRequest] DataSourceRequest request, EvaluationTypeEmployeeSearch search)
        {
            var data = _evaluationTypeEmployeeElementAppService.GetEmployeeEvaluationEvaluateFinal(CurrentLanguage, search);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Saves the final evaluation. It stamps evaluator, flag and time, saves the final details,
        /// and on success notifies, copies each approved NewActualValue into the matching employee
        /// evaluation item, and writes the audit. It needs the same approve privilege as Save.
        /// </summary>
        [HttpPost]
        public ActionResult SaveEmployeeFinalEvaluation(EvaluationTypeEmployeeElementModel model)
        {
            if (!CheckAuthorization((int)Models.Base.AppraisalPrivileges.ApprovalEvaluationElementsFinalApprove))
            {
                return View(UnAuthorized);
            }
            try {
                // The stamps are set on the posted model before the snapshot is read. The snapshot
                // comes from storage, so it still shows the state before the stamps.
                model.EvaluateApprovedByUserCode = CurrentUser.UserCode;
                model.IsFinalEvaluated = true;
                model.FinalEvaluateDate = GetClientDateTime(DateTime.UtcNow);
                EvaluationTypeEmployeeElementModel newModelOldValue = null;
                if (model.EvaluationTypeEmployeeElementCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    newModelOldValue = _evaluationTypeEmployeeElementAppService.GetById(model.EvaluationTypeEmployeeElementCode.GetValueOrDefault());
                }

                var res = _evaluationTypeEmployeeElementAppService.SaveElementFinalDetail(model);
                bool result = res > 0;
                string message = result ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.SaveFailed;
                if (result)
                {
                    // Notification runs before the items are updated. Its errors are caught inside
                    // it, so they do not stop the update.
                    SendEmailAndNotificationForEvaluation(model);

                    // Collects the distinct category and element codes from the posted final
                    // details. For example, details (cat 1, el 10), (cat 1, el 11) and (cat 2, el
                    // 20) give categories [1, 2] and elements [10, 11, 20].
                    var catCodes = model.EvaluationTypeEmployeeElementFinalDetails.Select(x => x.AppraisalCategoryCode).Distinct().ToList();
                    var appraisalElementCodes = model.EvaluationTypeEmployeeElementFinalDetails.Select(x => x.AppraisalElementCode).Distinct().ToList();
                    // Finds the evaluated employee's category records for this evaluation type and
                    // period, limited to the posted categories.
                    var categoryLst = _employeeEvaluationAppService.GetEmployeeEvaluationCategoryList(model.EvaluationTypeCode, model.EvaluationPeriodCode, model.EmployeeCode, catCodes);
                    // Items are fetched with the signed-in user's employee code, with null
                    // becoming 0. The result is then narrowed to the posted elements.
                    var items = _employeeEvaluationItemAppService.GetEmployeeEvaluationItem(categoryLst, this.CurrentUser.EmployeeCode.GetValueOrDefault());
                    items = items.Where(x => appraisalElementCodes.Contains(x.AppraisalElementCode)).ToList();
                    // Each item takes NewActualValue from the first posted detail with the same
                    // element code, with null stored as 0. For example, element 10 with 85 saves
                    // ActualValue 85. Each item is saved by its own call, so an error partway
                    // leaves earlier items saved and the catch returns GeneralError even though
                    // the main save succeeded.
                    items.ForEach(x =>
                    {
                        var newAcc = model.EvaluationTypeEmployeeElementFinalDetails.FirstOrDefault(w => w.AppraisalElementCode == x.AppraisalElementCode).NewActualValue;
                        x.ActualValue = newAcc.GetValueOrDefault();
                        _employeeEvaluationItemAppService.Save(x);
                    });
                }
                // As in Save, the stored record is re-read after a successful save to supply the
                // new side of the audit.
                if (result & AppSettings.AuditingDataEnabled)
                {
                    var newModel = _evaluationTypeEmployeeElementAppService.GetById(model.EvaluationTypeEmployeeElementCode.GetValueOrDefault());
                   LogEvaluationDataSave(newModelOldValue, newModel);
                }
                return Json(new { result, message });

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Approval Evaluation Elements Employee Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }

        }
        /// <summary>
        /// Same recipient logic as SendEmailAndNotifications. It uses the
        /// AfterApprovalFinalEvaluation22 stage setting to decide whether HR users are added, and
        /// the completed-evaluation template.
        /// </summary>
        public bool SendEmailAndNotificationForEvaluation(EvaluationTypeEmployeeElementModel model)
        {
            try
            {
                var emplst = new List<int?>();
                emplst.Add(model.EmployeeCode);
                var securityUserRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                var notifiedUsers = securityUserRepo.GetEmployeesUsers(emplst);
                var notifSetting = _evaluationTypeEmployeeElementAppService.GetNotifEvaluationStageById((int)Models.Base.NotifEvaluationStages.AfterApprovalFinalEvaluation22);
                if (notifSetting.IsSendToHr)
                {
                    var securityUserHrRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    var notifiedUsersHr = securityUserHrRepo.GetUsersIsHr();
                    notifiedUsers.AddRange(notifiedUsersHr);
                }
                var evaluationType = _evaluationTypeAppService.GetById(model.EvaluationTypeCode);
                var evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode);
                var emailTemplate = GetEmailTemplateForEvaluation(evaluationType, evaluationPeriod);
                SendEmailAndNotification(model.EvaluationTypeEmployeeElementCode.GetValueOrDefault(), notifiedUsers, emailTemplate);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }
        /// <summary>
        /// Renders the ApprovalEvaluationElementsEmployeeDone template with the same fields and
        /// yyyy-MM-dd date format as GetEmailTemplate.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForEvaluation(EvaluationTypeModel evaluationType, EvaluationPeriodModel evaluationPeriod)
        {
            var emailTemplateCode = (int)Models.Base.EmailTemplateTypes.ApprovalEvaluationElementsEmployeeDone;
            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate(emailTemplateCode);
            var sendNotificationToMangerFields = new SendNotificationToMangerFields();
            sendNotificationToMangerFields.EvaluationTypeAr = evaluationType.Arabic_Name;
            sendNotificationToMangerFields.EvaluationTypeEn = evaluationType.Name;
            sendNotificationToMangerFields.PeriodFromDate = evaluationPeriod.PeriodFromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            sendNotificationToMangerFields.PeriodToDate = evaluationPeriod.PeriodToDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            emailTemplate.Body = ExtentionMethods.RazorParse(emailTemplate.Body, sendNotificationToMangerFields);
            return emailTemplate;
        }

        /// <summary>
        /// Logs one Modify entry per old final detail, paired with the new detail that has the same
        /// FinalDetailCode, then one Modify entry for the record header. For example, old codes 5
        /// and 6 with only 5 left give an entry for 5 with both sides, one for 6 with a null new
        /// side, and the header entry: 3 in all. New details whose codes were not in the old list
        /// get no entry.
        /// </summary>
        private void LogEvaluationDataSave(EvaluationTypeEmployeeElementModel oldEntity, EvaluationTypeEmployeeElementModel newEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var loggings = new List<Models.Base.LoggingModel>();
               
                    var Modificationremarks = " Employee given an opinion in Evaluation";
                    var ModificationremarksAR = " ابداء رأى الموظف فى  التقييم";
                    foreach (var oldEntityChild in oldEntity.EvaluationTypeEmployeeElementFinalDetails)
                    {
                        loggings.Add(new Models.Base.LoggingModel
                        {
                            NewEntity = newEntity.EvaluationTypeEmployeeElementFinalDetails.FirstOrDefault(x => x.FinalDetailCode == oldEntityChild.FinalDetailCode),
                            OldEntity = oldEntityChild,
                            Remarks = Modificationremarks,
                            RemarksAr = ModificationremarksAR,
                            AuditType = AuditTypes.Modify
                        });
                    }

                   // The collections are cleared only after the child entries are built. Clearing
                   // them first would leave the loop nothing to read, and keeping them would put
                   // every child inside the header entry.
                   newEntity.EvaluationTypeEmployeeElementDetails = null;
                    oldEntity.EvaluationTypeEmployeeElementDetails = null;
                newEntity.EvaluationTypeEmployeeElementFinalDetails = null;
                oldEntity.EvaluationTypeEmployeeElementFinalDetails = null;
                loggings.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = Modificationremarks,
                        RemarksAr = ModificationremarksAR,
                        AuditType = AuditTypes.Modify
                    });

               
               
                // The entries are written through LogAsync using the request, user code and
                // connection strings captured before the thread started.
                LogAsync(request, userCode, SystemMenus.ApprovalEvaluationElementFinal, loggings, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion
    }
}
