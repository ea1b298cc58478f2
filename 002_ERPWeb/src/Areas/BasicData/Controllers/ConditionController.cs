/*
 * Serves the condition maintenance screens: an index page, a paged grid read, a get/post pair for
 * adding or editing one condition, a delete, and a cached JSON list. Page and write actions check
 * a privilege with CheckAuthorization first and return the UnAuthorized view on failure. A
 * ConditionRepository is created per call from ConnectionString and CurrentLanguage, and writes
 * are judged by repository.OperationResult. When AppSettings.AuditingDataEnabled is on, Save and
 * Delete read the stored record around the write and pass it to a background thread that records
 * the audit entry under SystemMenus.Conditions.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class ConditionController : BaseController
    {
        /// <summary>
        ///  Index Page
        /// </summary>
        /// <returns></returns>
        [Audit()]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewCondition))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        /// <summary>
        /// Read Conditions with Type List Action [Infinit Scroll]
        /// </summary>
        /// <param name="request"></param>
        /// <param name="quickSearch"></param>
        /// <returns></returns>
        public ActionResult Condition_Read([DataSourceRequest] DataSourceRequest request, CommonQuickSearchModel quickSearch)
        {
            // The Kendo grid request is turned into the repository's paging request, and the quick
            // search narrows the rows. The paged result is converted back for the grid.
            ConditionRepository repository = new ConditionRepository(ConnectionString,CurrentLanguage);

            var data = repository.GetConditionQuickSearch(quickSearch, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Save Action Get
        /// </summary>
        /// <param name="id">Condition Id</param>
        /// <returns>View</returns>
        public ActionResult Save(int? id)
        {
            //setting user priviliage according to the operation
            var privilegeCode = id.HasValue ? CommonPrivileges.EditCondition : CommonPrivileges.AddCondition;

            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }

            ConditionModel model;

            var repository = new ConditionRepository(ConnectionString, CurrentLanguage);

            // With an id the stored condition is loaded for editing. Without one an empty model is
            // used, so one form handles both add and edit.
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);
            }
            else
            {
                model = new ConditionModel();
            }

            // Ajax requests receive only the partial form, and others receive the full page.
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
        /// Save Condition 
        /// </summary>
        /// <param name="model">Condition model</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(ConditionModel model)
        {
            // Submitting needs SaveCondition, which is separate from the Add or Edit privilege
            // checked when the form opens.
            if (!CheckAuthorization((int)CommonPrivileges.SaveCondition))
            {
                return View(UnAuthorized);
            }
            // Validation errors come back as JSON, not as a view.
            if (!ModelState.IsValid)
            {
                return Json(BuildFailedJsonResult(GetModelError()));
            }


            var repository = new ConditionRepository(ConnectionString, CurrentLanguage);

            // A null ConditionCode means add. For example, ConditionCode 7 means an edit of
            // condition 7.
            var isAddOperation = !model.ConditionCode.HasValue;

            // Get old entity to log its data.
            ConditionModel oldEntity = null;
            // The old record is read before the write so the audit can compare before and after.
            // For an add it stays null, and LogDataSave treats that null as an insert.
            if (!isAddOperation && AppSettings.AuditingDataEnabled)
                oldEntity = repository.GetById(model.ConditionCode.Value);

            try
            {

                //"add" operation
                if (!model.ConditionCode.HasValue)
                {
                    // The key returned by Add is kept on the model so the reload after the save
                    // can find the new row.
                    model.ConditionCode = repository.Add(model);
                }
                //"edit" operation
                else
                {
                    repository.Edit(model);
                }

                // Only a positive OperationResult counts as success. Zero or a negative value
                // yields SaveFailed.
                var sucsess = repository.OperationResult > 0;
                var msg = sucsess ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                // check if save operation succeeds then log the minimum changed fields.
                if (sucsess && AppSettings.AuditingDataEnabled)
                {
                    // Logging the reloaded record captures what the store actually holds after the
                    // save.
                    var newEntity = repository.GetById(model.ConditionCode.Value);
                    LogDataSave(newEntity, oldEntity);
                }

                return Json(BuildJsonResult(sucsess, msg));
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and control falls through to the general error JSON.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Condition Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Captures the request, user code and connection strings on the request thread for the
        /// worker lambda. A null oldEntity chooses the insert remarks and AuditTypes.Insert, and
        /// anything else chooses update. The thread runs in the background, so the action does not
        /// wait for it.
        /// </summary>
        private void LogDataSave(ConditionModel newEntity, ConditionModel oldEntity)
        {
            var request = HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                var loggingData = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Condition" : "Updating Condition",
                    RemarksAr = oldEntity == null ? "إضافة بيانات الشرط " : "تعديل بيانات الشرط",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userId, SystemMenus.Conditions, new List<LoggingModel> { loggingData }, connectionString, loggingConnectionString);
            }
            );

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Delete Condition
        /// </summary>
        /// <param name="id">Condition Id</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteCondition))
            {
                return View(UnAuthorized);
            }

            var repository = new ConditionRepository(ConnectionString, CurrentLanguage);

            // Get old entity to log its data.
            ConditionModel oldEntity = null;
            // The record is read before Delete runs, since only those values can describe what was
            // removed.
            if (AppSettings.AuditingDataEnabled)
                oldEntity = repository.GetById(id);
            try
            {
                repository.Delete(id);

                var success = repository.OperationResult > 0;
                // There are three outcomes. Above zero gives DeleteSuccess, exactly -1 gives
                // JobConditionRes.MsgConditioRelatedToJob, and any other value gives DeleteFailed.
                // For example, 0 yields DeleteFailed and -1 yields the job message, and success is
                // false in both cases.
                var message = success ? ValidationMessageRes.DeleteSuccess :
                       repository.OperationResult == -1 ? JobConditionRes.MsgConditioRelatedToJob  : ValidationMessageRes.DeleteFailed;
                        

                // An audit entry is written only when the delete succeeded and auditing is on. A
                // -1 result writes none.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(BuildJsonResult(success, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Condition Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }


        /// <summary>
        /// Builds one delete entry that holds only the old entity, then logs it on a background
        /// thread after capturing the request data first.
        /// </summary>
        private void LogDataDelete(ConditionModel oldEntity)
        {
            var request = HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                string remarks = "Removing Condition";
                string remarksAr = "حذف بيانات الشرط ";
                var loggingData = new List<LoggingModel>{ new LoggingModel { OldEntity = oldEntity, Remarks = remarks,RemarksAr=remarksAr,
                         AuditType = AuditTypes.Delete} };

                LogAsync(request, userId, SystemMenus.Conditions, loggingData, connectionString, loggingConnectionString);
            }
         );

            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Get Conditions
        /// </summary>
        /// <returns>JsonResult of conditions</returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetConditions()
        {
            var repository = new ConditionRepository(ConnectionString, CurrentLanguage);

            var conditions = repository.GetConditions();

            return Json(conditions, JsonRequestBehavior.AllowGet);

        }
    }
}
