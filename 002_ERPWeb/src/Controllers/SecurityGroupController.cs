/*
 * Manages security groups through MVC actions: a grid read, a form load, a default-group check,
 * save, delete, a report view and JSON lookups. Each changing action first checks a privilege,
 * then calls SecurityGroupRepository and reads its OperationResult to choose success and the
 * message. When data auditing is enabled, save and delete read the group before changing it. They
 * then hand the snapshots to a background thread that writes the audit entry, so the response does
 * not wait for logging. Exceptions are logged and answered with a general-error JSON result.
 */
namespace ERPWeb.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Web;
    using System.Web.Mvc;
    using BLL.AdminComm;
    using BLL.Base;
    using BLL.Common;
    using ERPWeb.Helper;
    using global::Models.AdminComm;
    using global::Models.Base;
    using global::Models.Common;
    using global::Models.WorkFlow;
    using Kendo.Mvc.UI;
    using SSTArchitectureBase.Paging;
    using Resources = global::Models.Common.Resources.SecurityGroupRes;
    using ValidationMessageRes = global::Models.Base.Resources.ValidationMessageRes;
    using LookupRepository = BLL.Common.LookupRepository;

    /// <summary>
    /// Provides functionality for SecurityGroup
    /// </summary>
    public class SecurityGroupController : BaseController
    {
        #region Views

        /// <summary>
        /// Manage SecurityGroups View
        /// </summary>
        /// <returns>View</returns>
        [Audit]
        public ActionResult Index()
        {
            // Without the manage privilege the UnAuthorized view is returned instead of the page;
            // the grid's rows come from SecurityGroup_Read.
            if (!CheckAuthorization((int)CommonPrivileges.Security_SecurityGroup_Manage))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// Read SecurityGroups.
        /// </summary>
        /// <param name="request">DataSourceRequest Object</param>
        /// <param name="search">search filter</param>
        /// <returns>SecurityGroups.</returns>
        public ActionResult SecurityGroup_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel search)
        {
            SecurityGroupRepository repository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            // The Kendo grid request is converted into the repository's paging request, and the
            // result is converted back into a grid result; the current user code is passed along
            // to GetAll with the search filter.
            PagingResult<SecurityGroupModel> paging = repository.GetAll(search, CurrentUser.UserCode, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(paging), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Add or Edit SecurityGroup Partial View
        /// </summary>
        /// <param name="id">SecurityGroup ID</param>
        /// <returns>View Model</returns>
        public ActionResult Save(int? id)
        {
            // check view permission
            CommonPrivileges privilegeId = id.HasValue ? CommonPrivileges.Security_SecurityGroup_Modify : CommonPrivileges.Security_SecurityGroup_Add;
            // Opening an existing group (id given) needs the modify privilege and opening a new
            // one needs the add privilege, so one action serves both forms.
            if (!CheckAuthorization((int)privilegeId))
            {
                return View(UnAuthorized);
            }

            SecurityGroupModel model;
            SecurityGroupRepository repository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);
            }
            else
            {
                // A new group starts editable; an existing group keeps whatever IsEditable value
                // GetById returns.
                model = new SecurityGroupModel();
                model.IsEditable = true;
            }

            // AJAX callers get only the partial form, while a normal navigation gets the full view
            // with the same model.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult CheckDefaultGroup(SecurityGroupModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.Security_SecurityGroup_Default))
            {
                return View(UnAuthorized);
            }

            // Only a group being marked as default is checked against the repository; for any
            // other group the answer is always true.
            if (model.IsDefault)
            {
                SecurityGroupRepository repository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
                // The repository result is negated, so true is returned when CheckDefaultGroup
                // reports false, and false when it reports true.
                return Json(new AjaxResult<bool>(!repository.CheckDefaultGroup(model)));
            }
            return Json(new AjaxResult<bool>(true));
        }
        #endregion

        #region Operations
        [HttpPost]
        public ActionResult Save(SecurityGroupModel model)
        {
            // As in the GET form, a model with a SecurityGroupCode is treated as an edit and one
            // without as an add, and the matching privilege is required.
            if (!CheckAuthorization((int)(model.SecurityGroupCode.HasValue ? CommonPrivileges.Security_SecurityGroup_Modify : CommonPrivileges.Security_SecurityGroup_Add)))
            {
                return View(UnAuthorized);
            }

            // Validation failures go back as a JSON failure carrying the model errors, before any
            // database call.
            if (!ModelState.IsValid)
            {
                return Json(new AjaxResult<bool, string>(false, GetModelError()));
            }

            SecurityGroupRepository repository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);

            // get old entity
            bool isEdit = model.SecurityGroupCode.HasValue;
            SecurityGroupModel oldEntity = null;

            // The stored group is read before Edit runs because afterwards the row holds the new
            // values. It is read only for edits with auditing on, so oldEntity stays null for adds
            // and when auditing is off.
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                oldEntity = repository.GetById(model.SecurityGroupCode.Value);
            }

            try
            {
                // A group whose level and general type duplicate another's is rejected before
                // writing. The message is built from the localized "Level" and "GeneralType"
                // labels, using the Arabic names when the current language is Arabic.
                bool duplicatedLevelGenralType = repository.CheckDuplicatedSecurityGroupLevelAndGenralType(model);
                if (duplicatedLevelGenralType)
                {
                    var level = CurrentLanguage == Languages.Arabic
                            ? CommonHelper.GetLabelName("Level").Arabic_Name
                            : CommonHelper.GetLabelName("Level").Name;
                    var genralType = CurrentLanguage == Languages.Arabic
                            ? CommonHelper.GetLabelName("GeneralType").Arabic_Name
                            : CommonHelper.GetLabelName("GeneralType").Name;

                    var duplicatedMsg = string.Format(Resources.MsgHaveDuplicatedLevelWithGeneralType,
                              level, genralType);

                    return Json(new AjaxResult<bool, string>(false, duplicatedMsg));
                }

                if (isEdit)
                {
                    repository.Edit(model);
                }
                else
                {
                    // Add returns the new code, which is stored on the model so the audit step
                    // below can reload the created group.
                    model.SecurityGroupCode = repository.Add(model);
                }

                bool success;
                string msg;
                // The outcome comes from OperationResult rather than a return value; only a
                // positive value counts as saved, and only then is an audit entry started.
                if (repository.OperationResult > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(model.SecurityGroupCode.GetValueOrDefault(), oldEntity);
                    }
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                return Json(new AjaxResult<bool, string>(success, msg));
            }
            catch (Exception ex)
            {
                // Any exception, including one from the duplicate check, is written to the log.
                // The request then falls through to the general-error result below instead of
                // rethrowing.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Security Group Error");
            }

            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        // Method to handle logging and insertion of Audit Data
        private void LogDataSave(int securityGroupCode, SecurityGroupModel oldEntity)
        {
            // The request, user code and both connection strings are copied into locals on the
            // request thread, so the thread below works from values read while the request was
            // live.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // The audit runs on a new thread so the save response does not wait for it; the thread
            // parameter t is not used.
            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                SecurityGroupRepository repository = new SecurityGroupRepository(connectionString, CurrentLanguage);
                // The group is reloaded from the database, so the audit stores what was saved
                // rather than the posted model.
                SecurityGroupModel newEntity = repository.GetById(securityGroupCode);

                // A null oldEntity marks the entry as an insert and a non-null one as an update,
                // which relies on Save reading oldEntity only for edits.
                LoggingModel logging = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Security Group " : "Updating Security Group ",
                    RemarksAr = oldEntity == null ? "إضافة مجموعة المستخدمين " : "تعديل مجموعة المستخدمين ",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(request, userCode, SystemMenus.UserGroups, new List<LoggingModel> { logging }, connectionString, loggingConnectionString);
            }));

            // As a background thread it does not keep the process alive, so an audit still running
            // at shutdown can be cut off.
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.Security_SecurityGroup_Delete))
            {
                return View(UnAuthorized);
            }

            SecurityGroupRepository repository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            SecurityGroupModel oldEntity = null;
            // The group must be read before Delete because it no longer exists afterwards; with
            // auditing off, oldEntity stays null and is never used.
            if (AppSettings.AuditingDataEnabled)
            {
                // Get old privilege data for auditing   
                oldEntity = repository.GetById(id);
            }

            try
            {
                repository.Delete(id);

                bool success;
                string msg;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;

                    // A non-positive OperationResult is mapped to a message: -1 gives the
                    // related-to-users message, -2 the cannot-delete-default message, and any
                    // other value the generic delete failure.
                    switch (repository.OperationResult)
                    {
                        case -1:
                            msg = Resources.MsgSecurityGroupRelatedToSecurityUsers;
                            break;

                        case -2:
                            msg = Resources.MsgCannotDeleteDefaultGroup;
                            break;

                        default:
                            msg = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                // An audit entry is written only for a successful delete with auditing enabled,
                // using the snapshot taken before Delete.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    // Log data
                    LogDataDelete(oldEntity);
                }

                return Json(new AjaxResult<bool, string>(success, msg));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Security Group Error");
            }

            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        // Method to handle logging and insertion of Audit Data
        private void LogDataDelete(SecurityGroupModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // As in LogDataSave, the audit is written on a background thread; the entry carries
            // only an old entity, since nothing remains after a delete.
            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                string remarks = "Removing Security Group";
                string remarksAr = "حذف مجموعة المستخدمين  ";
                var logList = new List<LoggingModel>();
                logList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, SystemMenus.UserGroups, logList, connectionString, loggingConnectionString);
            }));

            thread.IsBackground = true;
            thread.Start();
        }
        #endregion
        #region Reports
        /// <summary>
        /// Security Group report.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <returns>View.</returns>
        public ActionResult Report(int id)
        {
            // The filter reaches the report view through ViewBag; for id 7 it is " where
            // [SecurityGroup].[SecurityGroupCode]=7".
            ViewBag.Filter = @" where [SecurityGroup].[SecurityGroupCode]=" + id.ToString();
            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }

            return View("Report");
        }
        #endregion

        #region Common Lookups
        /// <summary>
        /// Gets the securityGroups.
        /// </summary>
        /// <returns>SecurityGroups.</returns>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.None)]
        public JsonResult GetSecurityGroups()
        {
            // The OutputCache location is None, so this list is built on each request from the
            // current user's code.
            SecurityGroupRepository repository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            var data = repository.GetSecurityGroups(CurrentUser.UserCode);
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetUserTypes()
        {
            // Unlike the other two lookups, this result may be served from the output cache for up
            // to 60 seconds.
            LookupRepository repository = new LookupRepository(ConnectionString, CurrentLanguage);
            // Only these four workflow user types are offered; GetUserTypesAvailable receives
            // their integer values.
            int[] userTypes =
            {
                     (int)WorkFlowUserTypes.SystemAdministrator,
                     (int)WorkFlowUserTypes.HrAdministrator,
                     (int)WorkFlowUserTypes.ShowAttendanceReport,
                     (int)WorkFlowUserTypes.ShowLeaveReport
            };
            List<UserTypeModel> data = repository.GetUserTypesAvailable(userTypes);
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.None)]
        public JsonResult GetAuthorities()
        {
            AuthorityRepository repository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            // Authorities are limited to those returned for the current user's location code.
            List<AuthorityModel> data = repository.GetAuthoritiesByLocation(CurrentUser.LocationCode);
            return Json(data, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
