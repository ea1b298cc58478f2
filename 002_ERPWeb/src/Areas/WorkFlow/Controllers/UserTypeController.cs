/*
 * MVC controller for workflow user types. It serves a Kendo grid, an add/edit form, save and
 * delete endpoints, and a plain JSON list. Saving assigns new codes above a fixed range, and
 * forces the employee flag for codes below 50. When data auditing is on, Save and Delete take a
 * snapshot before the write and hand it to a background thread that writes the audit entry.
 * Repository or other exceptions are logged and turned into a general error JSON result.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;

using ERPWeb.Controllers;
using ERPWeb.Helper;

using global::Models.Base;
using global::Models.Common;
using global::Models.Base.Resources;
using global::Models.WorkFlow;

using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class UserTypeController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            // The page only needs the Display privilege; rows are fetched later by UserType_Read.
            if (!CheckAuthorization((int)WorkFlowPrivileges.Display))
            {
                return View(UnAuthorized);
            }
            return View();
        }
       
        /// <summary>
        /// ToDataSourceResult applies the grid's paging, sorting and filtering to the GetAll result
        /// and returns it as JSON with GET allowed.
        /// </summary>
        public ActionResult UserType_Read([DataSourceRequest] DataSourceRequest request)
        {
            UserTypeRepository rep = new UserTypeRepository(ConnectionString, CurrentLanguage);

            var result = rep.GetAll();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // No id means a new record, which needs Add; an id means editing, which needs Edit.
            var privilege = id.HasValue == false ? WorkFlowPrivileges.Add : WorkFlowPrivileges.Edit;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            UserTypeModel model;
            UserTypeRepository repo = new UserTypeRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                // GetValueOrDefault is safe here because HasValue was checked just above.
                model = repo.GetById(id.GetValueOrDefault());
            }
            else
            {
                model = new UserTypeModel();
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult Save(UserTypeModel userType)
        {
            // The post checks the Save privilege for both adding and editing.
            if (!CheckAuthorization((int)WorkFlowPrivileges.Save))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                return Json(new { Result = false, Message = GetModelError() });
            }

            UserTypeModel oldEntity = null;
            // A before snapshot is taken only for edits with auditing on, so a null oldEntity
            // later marks an insert.
            if (userType.UserTypeCode.HasValue && AppSettings.AuditingDataEnabled)
            {
                UserTypeRepository repo = new UserTypeRepository(ConnectionString, CurrentLanguage);
                oldEntity = repo.GetById(userType.UserTypeCode.GetValueOrDefault());
            }

            try
            {
                using UserTypeRepository repo = new UserTypeRepository(ConnectionString, CurrentLanguage);
                // Codes below 50 are treated as fixed types whose HaveEmployee flag overrides what
                // was posted. Code 15 gets false and every other code below 50 gets true.
                if (userType.UserTypeCode < 50 && userType.UserTypeCode.HasValue)
                {
                    if (userType.UserTypeCode.GetValueOrDefault() == 15)
                    {
                        userType.HaveEmployee = false;
                    }
                    else
                    {
                        userType.HaveEmployee = true;
                    }
                }

                if (userType.UserTypeCode.HasValue)
                {
                    repo.Edit(userType);
                }
                else
                {
                    // New codes start above 50. A maximum of 60 gives 61, while a maximum of 50 or
                    // less, for example 12, gives 51.
                    int code = repo.GetMaxCode();
                    userType.UserTypeCode = code > 50 ? code + 1 : 51;
                    // Add's return value replaces the code, and LogDataSave later uses that code
                    // to read the stored row back.
                    userType.UserTypeCode = repo.Add(userType);
                }

                bool isSuccess;
                string message;
                // Here zero or more counts as success, whereas Delete requires a value greater
                // than zero.
                if (repo.OperationResult >= 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // Auditing happens only after a successful write, so failed saves leave no audit
                // entry.
                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(userType.UserTypeCode.GetValueOrDefault(), oldEntity);
                }

                return Json(new { Result = isSuccess, Message = message });
            }
            catch (Exception ex)
            {
                // The exception is only logged here; control falls through to the general-error
                // JSON result.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save userType Error", false);
            }

            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });

        }

        #region Log
        /// <summary>
        /// On a background thread this reloads the saved row by code as the new snapshot. It
        /// records Add when there is no old snapshot and Update otherwise, using the request and
        /// connection strings captured at call time.
        /// </summary>
        private void LogDataSave(int userTypeCode, UserTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread((t) =>
            {
                UserTypeRepository repo = new UserTypeRepository(connectionString, CurrentLanguage);
                var newEntity = repo.GetById(userTypeCode);
                var logging = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? $"Inserting new userType" : "Updating userType",
                    RemarksAr = oldEntity == null ? $"إضافة نوع المستخدم" : "تعديل نوع المستخدم",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.UserType, new List<LoggingModel> { logging }, connectionString, loggingConnectionString);
            });
            // Background so logging neither blocks the response nor keeps the process alive.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.Delete))
            {
                return View(UnAuthorized);
            }

            try
            {
                UserTypeRepository repo = new UserTypeRepository(ConnectionString, CurrentLanguage);
                UserTypeModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The snapshot must be read before Delete, because the row is gone afterwards.
                    oldEntity = repo.GetById(id);
                }
                repo.Delete(id);

                bool isSuccess;
                string message;

                // Only a positive OperationResult counts as deleted; zero, for example an unknown
                // id, reports DeleteFailed.
                if (repo.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    // Auditing runs only when the delete succeeded.
                    LogDataDelete(oldEntity);
                }

                return Json(new { Result = isSuccess, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete userType Error", false);
            }

            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });

        }

        #region Log
        /// <summary>
        /// The delete entry carries only the old snapshot, with no new entity, and is written on a
        /// background thread from captured request and connection values.
        /// </summary>
        private void LogDataDelete(UserTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread((t) =>
            {
                var logging = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = $"Removing userType",
                    RemarksAr = $"حذف نوع المستخدم",
                    AuditType = AuditTypes.Delete
                };

                LogAsync(request, userCode, SystemMenus.UserType, new List<LoggingModel> { logging }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #endregion

        #region Functions

        /// <summary>
        /// Returns every user type as JSON without paging, with GET allowed.
        /// </summary>
        public JsonResult GetUserTypes()
        {
            UserTypeRepository repo = new UserTypeRepository(ConnectionString, CurrentLanguage);
            var values = repo.GetAll();
            return Json(values, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
