/*
 * Serves the appraisal category screens: a privilege-guarded index view, a Kendo grid read
 * endpoint, a create/edit form, JSON save and delete endpoints, and cached lookup lists for
 * comboboxes. All data goes through the injected app service, and each action checks its own
 * privilege before doing any work. When data auditing is enabled, save reads the record before and
 * after writing and delete reads it before removing. Those snapshots become audit entries, which
 * are written on a background thread so the JSON response does not wait for logging.
 */
using BLL.Base;
using BLL.Appraisal;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Kendo.Mvc.Extensions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class AppraisalCategoryController : BaseController
    {

        /// <summary>
        /// The only dependency, and every read and write in the controller goes through it.
        /// </summary>
        private readonly IAppraisalCategoryAppService _appraisalCategoryAppService;

        public AppraisalCategoryController(IAppraisalCategoryAppService appraisalCategoryAppService)
        {
            _appraisalCategoryAppService = appraisalCategoryAppService;
        }

        #region Views
        [Audit]
        public ActionResult Index()
        {
            // A failed privilege check returns the UnAuthorized view instead of an HTTP error
            // status, so callers get a normal page back.
            if (!this.CheckAuthorization((int)AppraisalPrivileges.AppraisalsManagement))
                return View(UnAuthorized);
            return View();
        }

        public ActionResult AppraisalCategory_Read([DataSourceRequest] DataSourceRequest request,
            QuickSearchModel searchModel)
        {
            // The Kendo request is converted into the service's paging request, and the service
            // result is converted back into a DataSourceResult for the grid. The current language
            // is passed so the service can return localized rows.
            var appraisalCategories = _appraisalCategoryAppService.GetAll(searchModel, CurrentLanguage, this.ConvertDataSourceRequestToPagingRequest(request));
            return Json(this.ConvertPagingResultToDataSourceResult(appraisalCategories), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // The privilege depends on whether an id was given. For example, Save(5) checks Edit
            // and Save() checks Add.
            var privilege = id.HasValue ? AppraisalPrivileges.Edit : AppraisalPrivileges.Add;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            AppraisalCategoryModel model = null;
            // Client time is taken once so that the date and its Hijri counterpart, filled through
            // DateUtilities.ConvertDateToHijri, stamp the same moment.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            if (id.HasValue)
            {
                // An existing record keeps its stored creation fields and only gets the current
                // user and time as modifier.
                model = _appraisalCategoryAppService.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri =
                    DateUtilities.ConvertDateToHijri(clientDateTime, 0);
            }
            else
            {
                model = new AppraisalCategoryModel();
                // A new record starts with both minimum element counts at zero.
                model.MinPerformanceIndicatorElements = 0;
                model.MinCompetencyElements = 0;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = clientDateTime;
                model.CreationDateHijri =
                    DateUtilities.ConvertDateToHijri(clientDateTime, 0);
            }

            // An AJAX call receives a partial view for embedding in a popup, while a direct
            // navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        public ActionResult Save(AppraisalCategoryModel model)
        {
            // The posted form always checks the Save privilege, whether it is an insert or an
            // update.
            if (!CheckAuthorization((int)AppraisalPrivileges.Save))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                // Validation errors come back as JSON with Success false, so the client shows the
                // message instead of receiving a view.
                return Json(new { Success = false, Message = GetModelError() });
            }

            try
            {
                AppraisalCategoryModel oldModel = null;
                // The previous state is captured only for edits and only when auditing is on. A
                // null oldModel later tells LogDataSave to record an insert.
                if (model.AppraisalCategoryCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldModel = _appraisalCategoryAppService.GetById(model.AppraisalCategoryCode.Value);
                }

                var result = _appraisalCategoryAppService.Save(model);
                // Any positive service result counts as success, and zero or a negative value
                // reports SaveFailed.
                bool saveSuccess = result > 0;
                string message = saveSuccess
                    ? Models.Base.Resources.ValidationMessageRes.SaveSuccess
                    : Models.Base.Resources.ValidationMessageRes.SaveFailed;

                if (saveSuccess && AppSettings.AuditingDataEnabled)
                {
                    // The record is read again after saving so the audit entry reflects what was
                    // actually stored.
                    var newModel = _appraisalCategoryAppService.GetById(model.AppraisalCategoryCode.GetValueOrDefault());
                    LogDataSave(oldModel, newModel);
                }

                return Json(new { Success = saveSuccess, Message = message });
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then fall through to the general error response below,
                // so the client always gets JSON.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Appraisal Category Error");
            }

            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(AppraisalCategoryModel oldEntity, AppraisalCategoryModel newEntity)
        {
            // The request, user and connection strings are captured on the request thread, because
            // the worker thread runs outside the request and reads only these locals.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread t = new Thread((object state) =>
            {
                var logs = new List<LoggingModel>();
                if (oldEntity == null)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Appraisal Category",
                        RemarksAr = "إضافة فئة تقييم",
                        AuditType = AuditTypes.AddRecord
                    });
                }
                else
                {
                    // Child types are copied out and then cleared on both entities, so the
                    // parent's edit entry excludes them. Every old child is logged as a deletion
                    // and every new one as an addition, with no diff. For example, old types A,B
                    // and new B,C give five entries: the edit, delete A, delete B, add B, add C.
                    var oldAppraisalCategoryTypes = new List<AppraisalCategoryTypeModel>(oldEntity.AppraisalCategoryTypes);
                    var newAppraisalCategoryTypes = new List<AppraisalCategoryTypeModel>(newEntity.AppraisalCategoryTypes);

                    oldEntity.AppraisalCategoryTypes = null;
                    newEntity.AppraisalCategoryTypes = null;

                    string remarks = "Updating Appraisal Category";
                    string remarksAr = "تعديل فئة تقييم";
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.EditRecord
                    });
                    foreach (var item in oldAppraisalCategoryTypes)
                    {
                        logs.Add(new LoggingModel
                        {
                            OldEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.DeleteRecord
                        });
                    }
                    foreach (var item in newAppraisalCategoryTypes)
                    {
                        logs.Add(new LoggingModel
                        {
                            NewEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.AddRecord
                        });
                    }
                }
                LogAsync(request, userCode, SystemMenus.AppraisalCategory, logs, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive, and the response is
            // returned without waiting for the log write.
            t.IsBackground = true;
            t.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.Delete))
                return View(UnAuthorized);

            try
            {
                bool deleteSuccess = false;
                string returnMessage;
                AppraisalCategoryModel entity = null;
                // The record is read before removal because it is gone afterwards, and it is
                // needed for the delete audit entry.
                if (AppSettings.AuditingDataEnabled)
                {
                    entity = _appraisalCategoryAppService.GetById(id);
                }

                // The service result selects the message: positive means deleted, -1 gives the
                // category-specific cannot-delete message, and anything else means failed.
                int result = _appraisalCategoryAppService.Remove(id);

                if (result > 0)
                {
                    deleteSuccess = true;
                    returnMessage = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else if (result == -1)
                {
                    returnMessage = Models.Appraisal.Resources.AppraisalCategoryRes.MsgCantDeleteAppraisalCategory;
                }
                else
                {
                    returnMessage = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                if (deleteSuccess && AppSettings.AuditingDataEnabled)
                {
                    // Only a successful delete is audited.
                    LogDataDelete(entity);
                }

                return Json(new { Success = deleteSuccess, Message = returnMessage });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Appraisal Category Error");
            }

            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });


        }

        private void LogDataDelete(AppraisalCategoryModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread t = new Thread((object state) =>
            {
                // The removed record is logged as a single deletion, with English and Arabic
                // remarks.
                string remarks = "Removing Appraisal Category";
                string remarksAr = "حذف فئة تقييم";
                var logs = new List<LoggingModel>();
                logs.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.DeleteRecord
                });
                LogAsync(request, userCode, SystemMenus.AppraisalCategory, logs, connectionString, loggingConnectionString);
            });
            t.IsBackground = true;
            t.Start();
        }
        #endregion


        #region Combobox
        /// <summary>
        /// Results are output-cached for 60 seconds, so category changes may take up to a minute to
        /// appear in this list. The service is called with false.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetAppraisalCategoriesThatNotCalculated()
        {
            var helperList = _appraisalCategoryAppService.GetAppraisalCategories(false);
            return Json(helperList, JsonRequestBehavior.AllowGet);
        }


        [OutputCache(Duration = 60)]
        public JsonResult GetCategoryType(int appraisalCategoryCode)
        {
            var helperList = _appraisalCategoryAppService.GetCategoryType(appraisalCategoryCode);
            return Json(helperList, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetAppraisalCategoriesForManagers()
        {
            var helperList = _appraisalCategoryAppService.GetAppraisalCategoriesForManagers();
            return Json(helperList, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
