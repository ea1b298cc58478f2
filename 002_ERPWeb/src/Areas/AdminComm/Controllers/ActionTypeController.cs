/*
 * Serves the admin screens that list, create, edit and delete action types, plus a cached JSON
 * list of them. Every action checks its privilege with CheckAuthorization and returns the
 * UnAuthorized view when the check fails. Each action creates its own ActionTypeRepository from
 * ConnectionString and CurrentLanguage, and reads the result of a write from OperationResult. When
 * AppSettings.AuditingDataEnabled is set, Save and Delete read the stored action type first. After
 * a successful write they pass it to LogDataSave or LogDataDelete, which log it through LogAsync
 * on a background thread.
 */
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Controller for Action Type
    /// </summary>
    public class ActionTypeController : BaseController
    {
        #region Action Type Screen

        /// <summary>
        /// Load View
        /// <b> Route Request (Get):</b> AdminComm/ActionType/Index
        /// </summary>
        /// <returns>Action Type View with Kendo Grid</returns>
        [Audit]
        public ActionResult Index()
        {
            #region Privileges

            if (!CheckAuthorization((int)AdminCommPrivileges.View_ActionType))
                return View(UnAuthorized);

            #endregion

            return View();
        }

        /// <summary>
        /// Bind Action Type from database to Kendo Grid
        /// <b> Route Request (Get):</b> /AdminComm/ActionType/ActionType_Read?take=20&skip=0&page=1&pageSize=20
        /// </summary>
        /// <param name="request">Kendo DataSourceRequest contains all parameters for paging,sorting,grouping and filter</param>
        /// <returns>Action Types List (Json Object), with number of all Action Types</returns>
        public ActionResult ActionType_Read([DataSourceRequest]DataSourceRequest request)
        {
            ActionTypeRepository actionTypeRepository = new ActionTypeRepository(ConnectionString, CurrentLanguage);

            // Kendo paging, sorting and filter parameters become the repository's paging request;
            // Count is returned as Total for the grid's pager.
            var actionTypes = actionTypeRepository.GetAll(ConvertDataSourceRequestToPagingRequest(request));

            var result = new DataSourceResult
            {
                Data = actionTypes.Items,
                Total = actionTypes.Count
            };

            // AllowGet is needed because MVC blocks JSON responses to GET requests otherwise.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Add, Edit or View Action Type

        /// <summary>
        /// Load a View of action type entity
        /// <b> Route Request (Get):</b> /AdminComm/ActionType/Save
        /// </summary>
        /// <returns>View of Action Type</returns>
        public ActionResult Save(int? id)
        {
            // No id means a new action type and needs the Add privilege; an id means editing and
            // needs the Edit privilege.
            AdminCommPrivileges privilege = id == null ? AdminCommPrivileges.Add_ActionType : AdminCommPrivileges.Edit_ActionType;

            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            ActionTypeModel model;
            var actionTypeRepository = new ActionTypeRepository(ConnectionString, CurrentLanguage);

            // For an id the stored action type is loaded; otherwise an empty model is shown.
            if (id != null)
                model = actionTypeRepository.GetById((int)id);
            else
                model = new ActionTypeModel();

            // Ajax requests get the form without the layout; other requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }


        /// <summary>
        /// Add or Edit
        /// <b> Route Request (Post):</b> /AdminComm/ActionType/Save
        /// </summary>  
        /// <param name="model">Action Type Entity</param>
        /// <returns>Json Result [ IsSuccessful, Message ]</returns>
        [HttpPost]
        public ActionResult Save(ActionTypeModel model)
        {
            #region Privileges

            // Add and Edit post to the same action, so one Save privilege covers both.
            if (!CheckAuthorization((int)AdminCommPrivileges.Save_ActionType))
                return View(UnAuthorized);
            #endregion

            // Invalid input is answered with the model errors before any repository is created.
            if (!ModelState.IsValid)
                return Json(new { IsSuccessful = false, Message = GetModelError() });

            try
            {
                #region Save Action Type

                ActionTypeRepository actionTypeRepository = new ActionTypeRepository(ConnectionString, CurrentLanguage);

                ActionTypeModel oldEntity = null;
                // The old state is read before Edit overwrites it. A null code is an insert with
                // no old state, and the read is skipped when auditing is off.
                if (model.ActionTypeCode != null && AppSettings.AuditingDataEnabled)
                    oldEntity = actionTypeRepository.GetById((int)model.ActionTypeCode);

                // A null ActionTypeCode marks an insert. The code returned by Add is stored on the
                // model so the audit thread can reload the new row.
                if (model.ActionTypeCode != null)
                    actionTypeRepository.Edit(model);
                else
                    model.ActionTypeCode = actionTypeRepository.Add(model);

                bool isSuccessful;
                string message;

                // Success here requires a positive OperationResult; zero counts as failure.
                if (actionTypeRepository.OperationResult > 0)
                {
                    isSuccessful = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccessful = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // Only successful saves are logged; a null oldEntity tells LogDataSave the save
                // was an insert.
                if (isSuccessful && AppSettings.AuditingDataEnabled)
                    LogDataSave((int)model.ActionTypeCode, oldEntity);

                return Json(new { IsSuccessful = isSuccessful, Message = message });
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged as fatal, and the client receives only the general error
                // message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Fatal, "Save Action Type Error");
            }
            return Json(new { IsSuccessful = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Log data 
        /// </summary>
        /// <param name="actionTypeCode">int - Action Type Code</param>
        /// <param name="oldEntity">Action Type Entity Old Data</param>
        private void LogDataSave(int actionTypeCode, ActionTypeModel oldEntity)
        {
            // Values tied to the current request are copied into locals on the request thread,
            // because the thread below can outlive the action.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            Thread thread = new Thread(delegate (object resultClaim)
            {
                ActionTypeRepository actionTypeRepository = new ActionTypeRepository(connectionString, CurrentLanguage);
                // Reloads the saved row by code so the log holds the stored values, not the posted
                // ones.
                ActionTypeModel newEntity = actionTypeRepository.GetById(actionTypeCode);

                // A null oldEntity selects the insert remarks and AuditTypes.Add; otherwise the
                // update remarks and AuditTypes.Update are used. Unlike the track log, the remarks
                // here do not include the record's name.
                LoggingModel loggingModel = new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting new Action Type" : "Updating Action Type",
                    RemarksAr = oldEntity == null ? "إضافة نوع إجراء جديد" : "تعديل نوع الإجراء",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.Action_Type, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process running, so a pending log write
            // can be lost on shutdown.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region Delete

        /// <summary>
        /// Delete Selected Action Type
        /// <b> Route Request (Post):</b> /AdminComm/ActionType/Delete
        /// </summary>  
        /// <param name="id">Action Type Code</param>
        /// <returns>Json Result [ IsSuccessful, Message ]</returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            #region Privileges

            if (!CheckAuthorization((int)AdminCommPrivileges.Delete_ActionType))
                return View(UnAuthorized);
            #endregion

            try
            {
                ActionTypeRepository actionTypeRepository = new ActionTypeRepository(ConnectionString, CurrentLanguage);
                ActionTypeModel oldEntity = null;

                // The record is read before Delete, since afterwards there is nothing left to log.
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = actionTypeRepository.GetById(id);

                actionTypeRepository.Delete(id);

                bool isSuccessful;
                string message;

                // A positive OperationResult is success. A result of -1 gets the message that the
                // action type is related to transactions, and any other value gets the generic
                // delete failure.
                if (actionTypeRepository.OperationResult > 0)
                {
                    isSuccessful = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccessful = false;
                    if (actionTypeRepository.OperationResult == -1)
                        message = ActionTypeRes.MsgActionTypeRelatedToTransactions;
                    else
                        message = ValidationMessageRes.DeleteFailed;
                }

                // Only successful deletes are logged, and only when auditing is on, which is also
                // when oldEntity was loaded.
                if (isSuccessful && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldEntity);

                return Json(new { IsSuccessful = isSuccessful, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Fatal, "Delete Action Type Error");
            }
            return Json(new { IsSuccessful = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Log data 
        /// </summary>
        /// <param name="oldEntity">Action Type Entity Old Data</param>
        private void LogDataDelete(ActionTypeModel oldEntity)
        {
            // Request-bound values are captured before the thread starts, for the same reason as
            // in LogDataSave.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            Thread thread = new Thread(delegate (object resultClaim)
            {
                // Only OldEntity is set, because the row is already gone; the audit type is
                // Remove.
                LoggingModel loggingModel = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Action Type",
                    RemarksAr = "حذف نوع الإجراء",
                    AuditType = AuditTypes.Remove
                };

                LogAsync(request, userCode, SystemMenus.Action_Type, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region Cached Data

        /// <summary>
        /// Load Action Type
        /// </summary>
        /// <returns>Json contains Action Type (Code and Name)</returns>
                [OutputCache(Duration = 60)]
        public JsonResult GetActionTypes()
        {
            // The OutputCache attribute keeps this response for 60 seconds, so added, edited or
            // deleted action types can take up to a minute to appear here.
            var actionTypeRepository = new ActionTypeRepository(ConnectionString, CurrentLanguage);

            var lstActionType = actionTypeRepository.GetActionTypes();

            // AllowGet lets clients fetch this list with a plain GET request.
            return Json(lstActionType, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
