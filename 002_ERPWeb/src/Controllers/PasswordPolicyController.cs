/*
 * Serves the web screens for maintaining password policies: a list page, a grid data feed, a
 * create/edit form, save and delete endpoints, and a plain list feed. Each action builds its own
 * PasswordPolicyRepository from the controller's connection string and current language. Save and
 * delete read the repository's OperationResult after the write to decide whether it succeeded.
 * When data auditing is enabled, the record is loaded before the write, and after a successful
 * write the change is logged on a background thread. Save and delete answer with a Reply holding a
 * success flag and a localized message, and exceptions are logged and become a general error
 * reply.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using System.Threading;
using static BLL.Base.LogInterface;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Relies on BaseController for the connection strings, current user, language, client time
    /// conversion, model error text and LogAsync.
    /// </summary>
    public class PasswordPolicyController : BaseController
    {
        #region methods

        [Audit]

        public ActionResult Index()
        {
            // Index checks the Read privilege itself and returns the UnAuthorized view instead of
            // the page when the check fails.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Read))
                return View(UnAuthorized);
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.Read })]

        public ActionResult PasswordPolicy_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {

            PasswordPolicyRepository repository = new PasswordPolicyRepository(ConnectionString, CurrentLanguage);
            // GetAll(search) applies the quick search, then ToDataSourceResult applies the grid
            // request's paging, sorting and filtering to that result; AllowGet lets MVC return
            // JSON to a GET request, which it otherwise refuses.
            return Json(repository.GetAll(search).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.Add, (int)CommonPrivileges.Edit })]
        public ActionResult Save(int? id)
        {
            // A missing id means a new policy, so Add is checked; any id means editing, so Edit is
            // checked. For example, Save(5) requires Edit and Save() requires Add.
            var permission = id == null ? CommonPrivileges.Add : CommonPrivileges.Edit;

            if (!CommonHelper.CheckAuthorization((int)permission))
                return View(UnAuthorized);

            PasswordPolicyModel PasswordPolicy;
            // Creation or modification stamps use the client's local time derived from UtcNow.
            DateTime today = GetClientDateTime(DateTime.UtcNow);
            var repository = new PasswordPolicyRepository(ConnectionString, CurrentLanguage);

            if (id != null)
            {
                PasswordPolicy = repository.GetById((int)id);
                PasswordPolicy.ModificationDate = today;
                PasswordPolicy.ModifiedBy = CurrentUser.UserCode;
                PasswordPolicy.ModifiedBy = CurrentUser.UserCode;
                PasswordPolicy.ModificationDate = today;
            }
            else
            {
                PasswordPolicy = new PasswordPolicyModel();
                PasswordPolicy.CreationDate = today;
                PasswordPolicy.CreatedBy = CurrentUser.UserCode;
            }

            // Ajax requests get only the form markup as a partial view, while normal requests get
            // the full page.
            if (Request.IsAjaxRequest())
            {

                return PartialView(PasswordPolicy);

            }

            return View(PasswordPolicy);
        }

        [HttpPost]
        public ActionResult Save(PasswordPolicyModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Save))
                return View(UnAuthorized);

            // Validation failures return a false reply carrying the model error text, without
            // touching the repository.
            if (!ModelState.IsValid)
            {
                return Json(new Reply<bool, string>(false, GetModelError()));
            }

            // A posted PasswordPolicyCode means an existing record; null means an insert.
            var isEditMode = model.PasswordPolicyCode != null;

            PasswordPolicyModel oldPasswordPolicy = null;
            var repository = new PasswordPolicyRepository(ConnectionString, CurrentLanguage);
            // The old version is read before Edit so the audit entry can hold both states; for
            // inserts oldPasswordPolicy stays null, which LogDataSave treats as an insert.
            if (isEditMode && AppSettings.AuditingDataEnabled)
            {
                oldPasswordPolicy = repository.GetById((int)model.PasswordPolicyCode);
            }

            try
            {
                if (model.PasswordPolicyCode != null)
                {
                    repository.Edit(model);

                }
                else
                {
                    // Add returns the new key, stored in the model so the audit step can reload
                    // the saved record by it.
                    model.PasswordPolicyCode = repository.Add(model);
                }

                bool result = false;
                string message;

                // Success is judged only by OperationResult being positive after Edit or Add.
                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Audit logging runs only after a successful save.
                        LogDataSave((int)model.PasswordPolicyCode, oldPasswordPolicy);
                    }
                }
                else
                {
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new Reply<bool, string>(result, message));
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the general error reply
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Password Policy  Error", false);
            }
            return Json(new Reply<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Delete))
                return View(UnAuthorized);

            try
            {
                var repository = new PasswordPolicyRepository(ConnectionString, CurrentLanguage);
                PasswordPolicyModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // Loaded before Delete because the row is gone afterwards and the audit entry
                    // needs its contents.
                    oldEntity = repository.GetById(id);
                }
                repository.Delete(id);

                bool result = false;
                string message;

                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                // Failed deletes are not audited, so oldEntity is used only when the delete
                // succeeded.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new Reply<bool, string>(result, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Password Policy Error", false);
            }
            return Json(new Reply<bool, string>(false, ValidationMessageRes.GeneralError));
        }



        /// <summary>
        /// Reloads the saved record by newsCode as the new entity and pairs it with oldEntity; a
        /// null oldEntity marks an insert, otherwise an update.
        /// </summary>
        private void LogDataSave(int newsCode, PasswordPolicyModel oldEntity)
        {
            //read the editing data before the thread starts as context will be unavailable at the thread time 
            HttpRequestBase httpRequest = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string securityConnectionString = LoggingConnectionString;

            PasswordPolicyRepository repository = new PasswordPolicyRepository(connectionString, CurrentLanguage);
            // The new entity is read on the request thread too, so the background thread only
            // builds and writes the log entry.
            PasswordPolicyModel newEntity = repository.GetById(newsCode);

            // The thread's parameter t is not used, and Start is called without an argument.
            Thread oThread = new Thread(new ParameterizedThreadStart((t) =>
            {
                LoggingModel logging = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Password Policy  " : "Updating Password Policy",
                    RemarksAr = oldEntity == null ? " اضافة سياسة كلمة المرور " : "تعديل سياسة كلمة المرور",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };




                LogAsync(httpRequest, userCode, SystemMenus.PasswordPolicy, new List<LoggingModel> { logging }, connectionString, securityConnectionString);
            }));
            // A background thread does not keep the process alive, so a log write still running at
            // application shutdown can be cut off.
            oThread.IsBackground = true;
            oThread.Start();
        }

        private void LogDataDelete(PasswordPolicyModel oldEntity)
        {
            //read data before the thread as the current context will not exsists
            HttpRequestBase httpRequest = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string securityConnectionString = LoggingConnectionString;

            //log the deleting operation in separate thread for better performance 
            Thread oThread = new Thread(new ParameterizedThreadStart((t) =>
            {
                // Delete entries carry only OldEntity, since no new state exists.
                string remarks = "Removing Password Policy";
                string remarksAr = "حذف  سياسة كلمة المرور";
                var list = new List<LoggingModel>();
                list.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(httpRequest, userCode, SystemMenus.PasswordPolicy, list, connectionString, securityConnectionString);
            }));
            oThread.IsBackground = true;
            oThread.Start();
        }


        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.Read })]
        public JsonResult GetPasswordPolicies()
        {
            // GetAll is called without a search argument, and the whole list is returned as JSON
            // without grid paging.
            var repository = new PasswordPolicyRepository(ConnectionString, CurrentLanguage);
            var data = repository.GetAll();
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
