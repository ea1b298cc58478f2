/*
 * Serves the same promotion status screens by calling the in-process application service
 * synchronously, with optional audit logging. When AppSettings.AuditingDataEnabled is set, Save
 * reads the record before and after writing and Delete reads it before removal. The snapshots then
 * go to LogDataSave or LogDataDelete. Those helpers copy the request, user code and connection
 * strings into locals, then build LoggingModel entries and call LogAsync on a background thread.
 * The response therefore does not wait for the audit write. A service return value above zero
 * counts as success for both saving and deleting.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Appraisal;
using ERPWeb.Controllers;
using BLL.Base;
using BLL.Appraisal;
using Models.Base.Resources;
using System.Threading;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class PromotionStatusController : BaseController
    {
        private readonly IPromotionStatusAppService _promotionStatusAppService;


        public PromotionStatusController(IPromotionStatusAppService PromotionStatusAppService)
        {
            _promotionStatusAppService = PromotionStatusAppService;
        }

		[Audit]
		public ActionResult Index()
        {
			// Check Authorization
            return CheckAuthorization((int)AppraisalPrivileges.UPS_View) ? View() : View(UnAuthorized);
        }

        public ActionResult PromotionStatus_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's paging request is converted for the service, and the paging result is
            // converted back to the data source format the Kendo grid reads, filtered by the
            // current language.
            var result = _promotionStatusAppService.GetAll(search, CurrentLanguage, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            AppraisalPrivileges privilegeCode = id == null ? AppraisalPrivileges.UPS_Add : AppraisalPrivileges.UPS_Update;
            if (!CheckAuthorization((int) privilegeCode)) return View(UnAuthorized);

            PromotionStatusModel model;
			// The timestamp is taken once from UTC now through GetClientDateTime, so both branches
			// stamp the same value.
			var currentDateTime = GetClientDateTime(DateTime.UtcNow);
            if (id != null)
            {
                model = _promotionStatusAppService.GetById(id.GetValueOrDefault());
				// Editing stamps the modifier and modification date onto the loaded record, and
				// creating stamps the creator and creation date, so the form carries these values.
				model.ModifiedBy = CurrentUser.UserCode;
				model.ModificationDate = currentDateTime;
            }
            else
            {
				model = new PromotionStatusModel();
				model.CreatedBy = CurrentUser.UserCode;
				model.CreationDate = currentDateTime;
			}

            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        public ActionResult Save(PromotionStatusModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.UPS_Save)) return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));

            try
            {
                PromotionStatusModel oldModel = null;
                // The old snapshot is read only for existing records with auditing on, and it
                // stays null for inserts, which LogDataSave treats as an insert.
                if (model.PromotionStatusCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldModel = _promotionStatusAppService.GetById(model.PromotionStatusCode.GetValueOrDefault());
                }

                int retVal = _promotionStatusAppService.Save(model);

                // Any positive count is success, and zero or a negative value yields the
                // SaveFailed message.
                bool success = retVal > 0;
                string msg = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                if (success && AppSettings.AuditingDataEnabled)
                {
                    // The record is read again after saving, so the audit entry holds the stored
                    // state rather than the posted form.
                    var newModel = _promotionStatusAppService.GetById(model.PromotionStatusCode.GetValueOrDefault());
                    LogDataSave(oldModel, newModel);
                }

                return Json(new Tuple<bool, string>(success, msg));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Promotion Status Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        private void LogDataSave(PromotionStatusModel oldEntity, PromotionStatusModel newEntity)
        {
            // Request, user and connection values are captured on the request thread, so the
            // worker uses values taken while the request was being handled.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                var logModels = new List<LoggingModel>();

                // With no old snapshot, an insert entry carrying only the new entity is logged.
                // Otherwise an update entry carries both versions for comparison.
                if (oldEntity == null)
                {
                    logModels.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Promotion Status",
                        RemarksAr = "إضافة حالة الترقية",
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    string remarks = "Updating Promotion Status";
                    string remarksAr = "تعديل حالة الترقية";
                    logModels.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });
                }

                // Entries are recorded under SystemMenus.UserStory together with the captured
                // request and user code.
                LogAsync(request, userCode, SystemMenus.UserStory, logModels,
                    connectionString, loggingConnectionString);
            }));
            // As a background thread it does not keep the process alive, and the action returns
            // without waiting for the log write.
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.UPS_Remove)) return View(UnAuthorized);

            try
            {
                bool success = false;
                string msg;
                PromotionStatusModel oldModel = null;
                // The snapshot is read before Remove, so the audit entry can carry the record's
                // state prior to deletion.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldModel = _promotionStatusAppService.GetById(id);
                }

                int retVal = _promotionStatusAppService.Remove(id);

                // For example, a return of 1 gives DeleteSuccess, while 0 leaves success false and
                // gives DeleteFailed.
                if (retVal > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    msg = ValidationMessageRes.DeleteFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    // Only successful deletes are audited, using the snapshot taken earlier.
                    LogDataDelete(oldModel);
                }
                return Json(new Tuple<bool, string>(success, msg));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Delete Promotion Status Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        private void LogDataDelete(PromotionStatusModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                string remarks = "Removing Promotion Status";
                string remarksAr = "حذف حالة الترقية";

                var logModels = new List<LoggingModel>();
                // A delete entry carries only the old entity and no new one.
                logModels.Add(new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, SystemMenus.UserStory, logModels,
                    connectionString, loggingConnectionString);
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        public JsonResult GetPromotionStatus()
        {
            BLL.Common.ReportsRepository reposit = new BLL.Common.ReportsRepository(ConnectionString, CurrentLanguage);
            // The full list is returned without paging, serialized for GET callers such as
            // dropdowns.
            var model = _promotionStatusAppService.GetAllPromotionStatus();
            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
