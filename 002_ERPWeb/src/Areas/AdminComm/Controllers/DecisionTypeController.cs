/*
 * Serves the admin screens for decision types: a guarded index page, a paged grid read, the
 * create/edit form and its post, delete, and remote checks for the serial and the two names. Each
 * action builds a fresh DecisionTypeRepository from the connection string and current language,
 * calls one repository operation, and reads OperationResult to choose a success or failure
 * message. When data auditing is on, Save and Delete read the stored record before changing it.
 * Only after a successful change do they pass that record to a background thread, which writes an
 * audit entry through LogAsync. Exceptions in Save and Delete are logged and answered with a
 * generic failure JSON instead of being rethrown.
 */
using BLL.AdminComm;
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Mvc;
using System.Web.UI;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class DecisionTypeController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Check Authorization
            if (!CheckAuthorization((int)AdminCommPrivileges.DecisionTypeView))
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// Converts the grid's DataSourceRequest into the repository's paging request, then wraps
        /// the returned page and its total count in a DataSourceResult so the grid can page without
        /// loading every row.
        /// </summary>
        public ActionResult DecisionType_Read([DataSourceRequest] DataSourceRequest request)
        {
            DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);
            PagingResult<DecisionTypeModel> ds = repository.GetAll(ConvertDataSourceRequestToPagingRequest(request));

            DataSourceResult result = new DataSourceResult
            {
                Data = ds.Items,
                Total = ds.Count
            };

            // AllowGet is required because MVC otherwise refuses to return JSON to a GET request.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // A null id means a new record, so the add privilege is checked; any id needs the
            // update privilege. For example, Save(null) checks DecisionTypeAdd and Save(5) checks
            // DecisionTypeUpdate.
            AdminCommPrivileges privilege = id == null ? AdminCommPrivileges.DecisionTypeAdd : AdminCommPrivileges.DecisionTypeUpdate;

            // Check Authorization
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            DecisionTypeModel decisionType;
            DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);

            if (id != null)
            {
                decisionType = repository.GetById((int)id);
            }
            else
            {
                decisionType = new DecisionTypeModel();
            }

            // Ajax callers get only the partial markup, while direct navigation gets the full view
            // with layout.
            if (Request.IsAjaxRequest())
                return PartialView(decisionType);

            return View(decisionType);
        }

        [HttpPost]
        public ActionResult Save(DecisionTypeModel model)
        {
            // Check Authorization
            if (!CheckAuthorization((int)AdminCommPrivileges.DecisionTypeSave))
                return View(UnAuthorized);

            // Invalid input is answered as JSON with success false rather than by redisplaying the
            // form, so the caller must handle the JSON reply.
            if (!ModelState.IsValid)
                return Json(new { success = false, responseText = GetModelError() });

            try
            {
                DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);
                DecisionTypeModel oldEntity = null;

                // The stored record is read before Edit so the audit entry can hold the pre-change
                // values. It is read only when editing with auditing on, so a null oldEntity later
                // marks an insert.
                if (model.DecisionTypeCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetById((int)model.DecisionTypeCode);
                }

                if (model.DecisionTypeCode != null)
                {
                    repository.Edit(model);
                }
                else
                {
                    // Add returns the new key, which is stored back into the model so the audit
                    // step can reload the row by its code.
                    model.DecisionTypeCode = repository.Add(model);
                }

                bool success;
                string responseText;

                // Any positive OperationResult counts as success; zero or negative counts as
                // failure.
                if (repository.OperationResult > 0)
                {
                    success = true;
                    responseText = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    responseText = ValidationMessageRes.SaveFailed;
                }

                // Insert event log
                if (success && AppSettings.AuditingDataEnabled)
                {
                    // By this point DecisionTypeCode has a value, either from the posted model or
                    // from Add.
                    LogDataSave(model.DecisionTypeCode.Value, oldEntity);
                }
                return Json(new { success, responseText });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Decision Type Error");
            }

            // Reached only when an exception was caught above, since both normal paths return
            // earlier.
            return Json(new { success = false, responseText = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The request, user code and connection strings are copied into locals on the request
        /// thread, and the thread body uses those copies. The parameter named actionTypeCode
        /// carries the decision type code.
        /// </summary>
        private void LogDataSave(int actionTypeCode, DecisionTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int currentUserCode = CurrentUser.UserCode;
            var conString = ConnectionString;
            var logConString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                DecisionTypeRepository repository = new DecisionTypeRepository(conString, CurrentLanguage);
                // The row is re-read inside the thread so the log records what was actually
                // stored, not the posted model.
                DecisionTypeModel newEntity = repository.GetById(actionTypeCode);
                var logModel = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting new Decision Type" : "Updating Decision Type",
                    RemarksAr = oldEntity == null ? "إضافة نوع قرار جديد" : "تعديل نوع القرار",
                    AuditType = oldEntity == null ? AuditTypes.Inserting : AuditTypes.Updating
                };

                LogAsync(request, currentUserCode, SystemMenus.AdminComm_DecisionType, new List<LoggingModel> { logModel }, conString, logConString);
            });
            // As a background thread it does not keep the process alive, and Save returns without
            // waiting for the log to be written.
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Check Authorization
            if (!CheckAuthorization((int)AdminCommPrivileges.DecisionTypeDelete))
                return View(UnAuthorized);

            try
            {
                DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);
                DecisionTypeModel oldEntity = null;

                if (AppSettings.AuditingDataEnabled)
                {
                    // The record must be read before Delete, because afterwards there is nothing
                    // left to capture for the audit entry.
                    oldEntity = repository.GetById(id);
                }

                repository.Delete(id);

                bool success;
                string responseText;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    responseText = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    switch (repository.OperationResult)
                    {
                        // An OperationResult of -1 is reported as the type still being tied to
                        // decisions; any other non-positive result gets the generic delete
                        // failure.
                        case -1:
                            responseText = DecisionTypeRes.MsgDecisionTypeRelatedToDecision;
                            break;
                        default:
                            responseText = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                // Insert event log
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { success, responseText });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete DecisionType Error");
            }

            return Json(new { success = false, responseText = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Deletion logs only the old entity; there is no new state to record.
        /// </summary>
        private void LogDataDelete(DecisionTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int currentUserCode = CurrentUser.UserCode;
            var conString = ConnectionString;
            var logConString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var logModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Decision Type",
                    RemarksAr = "حذف نوع القرار",
                    AuditType = AuditTypes.Deleting
                };

                LogAsync(request, currentUserCode, SystemMenus.AdminComm_DecisionType, new List<LoggingModel> { logModel }, conString, logConString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Output caching is disabled so the validation answer always reflects current data. The
        /// repository reports whether the serial exists, and the result is negated so the client
        /// receives true when the value is free.
        /// </summary>
        [OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsDecisionTypeSerialAvailable(int? decisionTypeCode, string decisionTypeSerial)
        {
            DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);

            var result = repository.IsDecisionTypeSerialExist(decisionTypeCode, decisionTypeSerial);

            return Json(!result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Works the same way as the serial check, for the English name.
        /// </summary>
        [OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsEnglishNameAvailable(int? decisionTypeCode, string name)
        {

            DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);

            var result = repository.IsEnglishNameAvailableExist(decisionTypeCode, name);

            return Json(!result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Works the same way as the serial check, for the Arabic name.
        /// </summary>
        [OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsArabicNameAvailable(int? decisionTypeCode, string arabic_name)
        {

            DecisionTypeRepository repository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);

            var result = repository.IsArabicNameAvailableExist(decisionTypeCode, arabic_name);

            return Json(!result, JsonRequestBehavior.AllowGet);
        }
    }
}
