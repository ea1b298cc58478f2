/*
 * MVC controller for appraisal curve levels. It serves the list page, the grid's paged read, a
 * create/edit form, and JSON endpoints for saving and deleting. Each action checks a privilege
 * first and returns the unauthorized view if the check fails. Delete also asks the curve service
 * whether any curve still uses the level, and refuses the delete if one does. When data auditing
 * is enabled, the entity is read before and after each change and handed to a background thread,
 * which writes the audit entry so the response does not wait on logging.
 */
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using Models.Appraisal.Resources;
using Models.Appraisal;
using Models.Base.Resources;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using System.Threading;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class CurvelevelController : BaseController
    {
        /// <summary>
        /// Reads, saves and removes curve levels, and supplies the before and after snapshots used
        /// for auditing.
        /// </summary>
        private readonly ICurvelevelAppService _curvelevelAppService;
        /// <summary>
        /// Used only by Delete, to test whether a curve still references the level.
        /// </summary>
        private readonly ICurveAppService _curveAppService;

        public CurvelevelController(ICurvelevelAppService curvelevelAppService, ICurveAppService curveAppService)
        {
            _curvelevelAppService = curvelevelAppService;
            _curveAppService = curveAppService;
        }

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewCurvelevel))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        /// <summary>
        /// Turns the Kendo grid request into a paging request and fetches one page filtered by the
        /// quick search in the current language. The paged result is then converted back into the
        /// shape the grid expects.
        /// </summary>
        public ActionResult Curvelevel_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel search)
        {
            var data = _curvelevelAppService.GetAll(search, CurrentLanguage, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// A present id means edit: it requires ModifyCurvelevel and loads the stored level. A
        /// missing id means create: it requires AddCurvelevel and starts an empty model. Both are
        /// stamped with the current user and the client's local time.
        /// </summary>
        public ActionResult Save(int? id)
        {
            var permission = id.HasValue ? AppraisalPrivileges.ModifyCurvelevel : AppraisalPrivileges.AddCurvelevel;
            if (!CheckAuthorization((int)permission))
            {
                return View(UnAuthorized);
            }

            AppraisallevelModel model;
            var clientTime = GetClientDateTime(DateTime.UtcNow);

            if (id.HasValue)
            {
                model = _curvelevelAppService.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientTime;
                model.CanUpdate = true;
            }
            else
            {
                model = new AppraisallevelModel { CreatedBy = CurrentUser.UserCode, CreationDate = clientTime };
                model.CanUpdate = true;
            }


            // Ajax callers get the form without the layout so it can be placed into the current
            // page, while direct navigation gets the full view.
            if (Request.IsAjaxRequest())
            {

                return PartialView(model);
            }
            return View(model);

        }

        [HttpPost]

        public ActionResult Save(AppraisallevelModel model)
        {

            // One privilege covers both insert and update here, unlike the GET form, which picks
            // Add or Modify.
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveCurvelevel))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Message = GetModelError() });
            }

            try
            {
                AppraisallevelModel oldEntity = null;
                // The before-snapshot is taken only for an existing level with auditing on. Its
                // staying null later tells LogDataSave to record an insert.
                if (model.AppraisallevelCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _curvelevelAppService.GetById(model.AppraisallevelCode.Value);
                }

                var result = _curvelevelAppService.Save(model);
                // The service's return value counts as success when it is above zero, so a result
                // of 0 reports SaveFailed.
                var isSuccessResult = result > 0;
                var message = isSuccessResult ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                if (isSuccessResult && AppSettings.AuditingDataEnabled)
                {
                    // Re-reads by the posted code so the audit records the values as stored, not
                    // as posted.
                    var newEntity = _curvelevelAppService.GetById(model.AppraisallevelCode.GetValueOrDefault());
                    LogDataSave(oldEntity, newEntity);
                }

                return Json(new { Success = isSuccessResult, Message = message });
            }
            catch (Exception ex)
            {
                // The exception is only logged, and control falls through to the generic error
                // response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Curve level Error");
            }

            var errorMsg = ValidationMessageRes.GeneralError;
            return Json(new { Success = false, Message = errorMsg });
        }

        /// <summary>
        /// Builds one audit entry: an Insert holding only the new entity when there is no
        /// before-snapshot, otherwise an Update holding both.
        /// </summary>
        private void LogDataSave(AppraisallevelModel oldEntity, AppraisallevelModel newEntity)
        {
            // Request, user code and both connection strings are read here on the request thread
            // and captured, so the background thread does not go through the controller to get
            // them.
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                List<LoggingModel> logModel = new List<LoggingModel>();
                if (oldEntity == null)
                {
                    logModel.Add(new LoggingModel() { NewEntity = newEntity, Remarks = "Inserting Curve level", RemarksAr = "إضافة مستويات المنحني", AuditType = AuditTypes.Insert });
                }
                else
                {
                    var remarksEn = "Updating Curve level";
                    var remarksAr = "تعديل مستويات المنحني";
                    logModel.Add(new LoggingModel() { NewEntity = newEntity, OldEntity = oldEntity, Remarks = remarksEn, RemarksAr = remarksAr, AuditType = AuditTypes.Update });
                }

                LogAsync(request, currentUserCode, SystemMenus.CurveLevel, logModel, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive on shutdown.
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteCurvelevel))
            {
                return View(UnAuthorized);
            }
            try
            {
                bool successResult = false;
                string message;
                AppraisallevelModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _curvelevelAppService.GetById(id);
                }


                var levelInCurve = _curveAppService.levelExistInCurve(id);
                // A level still used by a curve is never removed, and no audit entry is written in
                // that case.
                if (levelInCurve)
                {
                    return Json(new { Success = false, Message = CurvelevelRes.MsgCantDeleteRelatedToCurve });
                }
                var result = _curvelevelAppService.Remove(id);
                if (result > 0)
                {
                    successResult = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    message = ValidationMessageRes.DeleteFailed;
                }


                if (successResult && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { Success = successResult, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Curve level Error");
            }

            var errorMsg = ValidationMessageRes.GeneralError;
            return Json(new { Success = false, Message = errorMsg });
        }

        /// <summary>
        /// Records a single Delete entry that holds only the pre-removal snapshot, on a background
        /// thread with context values captured as in LogDataSave.
        /// </summary>
        private void LogDataDelete(AppraisallevelModel oldEntity)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var remarksEn = "Removing Curve level";
                var remarksAr = "حذف مستويات المنحني";
                List<LoggingModel> logModel = new List<LoggingModel>();
                logModel.Add(new LoggingModel() { OldEntity = oldEntity, Remarks = remarksEn, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });


                LogAsync(request, currentUserCode, SystemMenus.CurveLevel, logModel, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
