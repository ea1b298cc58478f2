/*
 * Manages archive tags: the list page, the paged grid read, the add/edit form, save, delete and a
 * full lookup list, all through the injected ITageService. Each write action checks its own
 * ArchivePrivileges value, calls the service and then reads the service's OperationResult to
 * decide success. Save or Remove must therefore run before that property is read. When
 * AuditingDataEnabled is on, the old entity is fetched before the change, and a successful change
 * is recorded by LogDataSave or LogDataDelete on a background thread. Results go back as JSON with
 * success and msg for the AJAX forms.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Archive.Services;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Base;
using Models.Base.Resources;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.Archive.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Tags Controller
    /// </summary>
    public class ArcTageController : BaseController
    {
        /// <summary>
        /// Tag service that also holds operation state; OperationResult reflects its last Save or
        /// Remove call.
        /// </summary>
        private readonly ITageService _tageService;

        public ArcTageController(ITageService tageService)
        {
            _tageService = tageService;
        }

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ArchivePrivileges.ArchiveTagsList))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        public ActionResult ArcTage_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo request becomes a PagingRequest, and the service returns a paged result in
            // the current language. That result is converted back into a DataSourceResult for the
            // grid.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var result = _tageService.GetTages(CurrentLanguage, search);
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // Opening the form needs AddArchiveTag for a new tag (null id) and UpdateArchiveTag
            // for an existing one.
            var privilege = id == null ? ArchivePrivileges.AddArchiveTag : ArchivePrivileges.UpdateArchiveTag;

            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            var currentTime = GetClientDateTime(DateTime.UtcNow);

            TageModel model;

            // Before the form is shown, existing tags get modification stamps and new ones get
            // creation stamps. Both use the client-adjusted current time and the current user
            // code.
            if (id != null)
            {
                model = _tageService.GetById((int)id, CurrentLanguage);
                model.ModificationDate = currentTime;
                model.ModifiedBy = CurrentUser.UserCode;
            }
            else
            {
                model = new TageModel
                {
                    CreationDate = currentTime,
                    CreatedBy = CurrentUser.UserCode
                };
            }

            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }


        [HttpPost]
        public async Task<ActionResult> Save(TageModel model)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.SaveArchiveTagSubmit))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });

            try
            {
                bool status = false;
                TageModel oldTage = null;

                // A name that is already used is rejected before anything is written.
                var IsExistName = _tageService.ValidateNameIsExist(model);

                if (IsExistName)
                    return Json(new { success = false, msg = Models.Archive.Resources.ArcTageRes.NameUsedBeforeValidation });

                // For edits, the stored tag is loaded before saving so the audit log can compare
                // it with the new version. For new tags, oldTage stays null.
                if (model.TageCode != null)
                    oldTage = _tageService.GetById((int)model.TageCode, CurrentLanguage);

                _tageService.Save(model);

                string msg;

                if (_tageService.OperationResult > 0)
                {
                    status = true;
                    msg = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                // Auditing happens only after a successful save and only when AuditingDataEnabled
                // is set.
                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.TageCode.GetValueOrDefault(), oldTage);
                }

                return Json(new { success = status, msg = msg });
            }

            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Tage Error");
            }


            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Reads the saved tag back from the service on the request thread, then a background
        /// thread writes one log entry. A null oldEntity marks the entry as Added; otherwise it is
        /// Modified.
        /// </summary>
        private void LogDataSave(int tageCode, TageModel oldEntity)
        {
            // Captured up front so the worker uses values taken while the request is active.
            var currentRequest = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var currentConnection = ConnectionString;
            var currentLoggingConnection = LoggingConnectionString;

            var newEntity = _tageService.GetById(tageCode, CurrentLanguage);

            var thread = new Thread(t =>
            {
                var log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = (oldEntity == null) ? "Inserting new Tage" : "Updating Tage",
                    RemarksAr = (oldEntity == null) ? "إضافة كلمة افتتاحية" : "تعديل كلمة افتتاحية",
                    AuditType = (oldEntity == null) ? AuditTypes.Added : AuditTypes.Modified
                };

                LogAsync(currentRequest,
                    currentUserCode,
                    SystemMenus.ArchiveTag,
                    new List<LoggingModel> { log },
                    currentConnection,
                    currentLoggingConnection);
            });
            thread.IsBackground = true;
            thread.Start();
        }


        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.DeleteArchiveTagSubmit))
                return View(UnAuthorized);
            try
            {
                bool status = false;
                // oldTage is filled from the service only when auditing is enabled, because its
                // only use is the delete log.
                TageModel oldTage = new TageModel();
                if (AppSettings.AuditingDataEnabled)
                    oldTage = _tageService.GetById(id, CurrentLanguage);

                _tageService.Remove(id);
                string msg;

                if (_tageService.OperationResult > 0)
                {
                    status = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else
                    msg = ValidationMessageRes.DeleteFailed;

                // The delete is logged only on success, with the removed tag as OldEntity and no
                // NewEntity.
                if (status && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldTage);

                return Json(new { success = status, msg = msg });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Tage Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        private void LogDataDelete(TageModel oldEntity)
        {
            var currentRequest = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var currentConnection = ConnectionString;
            var currentLoggingConnection = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Tage",
                    RemarksAr = "حذف كلمة افتتاحية",
                    AuditType = AuditTypes.Deleted
                };
                LogAsync(currentRequest,
                    currentUserCode,
                    SystemMenus.ArchiveTag,
                    new List<LoggingModel> { log },
                    currentConnection,
                    currentLoggingConnection);
            });

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns every tag in the current language, without paging, for lookup lists.
        /// </summary>
        public JsonResult GetArcTage()
        {
            var result = _tageService.GetAll(CurrentLanguage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
