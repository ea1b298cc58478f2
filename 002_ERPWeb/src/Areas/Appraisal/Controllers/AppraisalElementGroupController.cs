/*
 * Runs the appraisal element group screen. It checks privileges, pages groups into a Kendo grid,
 * opens an add or edit form, saves and deletes records through IAppraisalElementGroupAppService,
 * and returns an unpaged list for lookups. When data auditing is on, Save and Delete read the
 * record before and after the change. They then pass those snapshots to a background thread that
 * writes the audit entry, so the response does not wait on logging. Every mutating action answers
 * with JSON holding a success flag and a localized message. Exceptions are written to the error
 * log and turned into the general error message.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.Appraisal;
using ERPWeb.Controllers;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BLL.Recruitment;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Logging;
using System.Threading;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class AppraisalElementGroupController : BaseController
    {
        #region Fields

        /// <summary>
        /// The only data dependency. Every read, save, delete and audit snapshot goes through this
        /// service.
        /// </summary>
        private readonly IAppraisalElementGroupAppService _appraisalElementGroupAppService;
        #endregion

        #region Constructor
        public AppraisalElementGroupController(IAppraisalElementGroupAppService appraisalElementGroupAppService)
        {
            _appraisalElementGroupAppService = appraisalElementGroupAppService;
        }
        #endregion

        #region Index
        [Audit]
        public ActionResult Index()
        {
            // Without the screen privilege the view named by UnAuthorized is rendered instead of
            // the page.
            if (!CheckAuthorization((int)AppraisalPrivileges.AppraisalElementGroup))
                return View(UnAuthorized);

            return View();
        }
        #endregion

        #region Read

        /// <summary>
        /// Converts the Kendo grid request into the paging request the service expects, filters by
        /// the quick search text and current language, and converts the paged result back. AllowGet
        /// is needed because the grid reads with GET.
        /// </summary>
        public ActionResult AppraisalElementGroup_Read([DataSourceRequest] DataSourceRequest request, Models.Base.QuickSearchModel search)
        {

            var appraisalElementGroup = _appraisalElementGroupAppService.GetAll(search, CurrentLanguage, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult<AppraisalElementGroupModel>(appraisalElementGroup), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        public ActionResult Save(int? id)
        {
            // The privilege depends on whether an id is present. Save(5) requires
            // EditAppraisalElementGroup, while Save() with no id requires
            // AddAppraisalElementGroup.
            AppraisalPrivileges actionName = id != null ? AppraisalPrivileges.EditAppraisalElementGroup : AppraisalPrivileges.AddAppraisalElementGroup;

            if (!CheckAuthorization((int)actionName))
                return View(UnAuthorized);
            AppraisalElementGroupModel model;
            DateTime currentDateTime = GetClientDateTime(DateTime.UtcNow);
            if (id != null)
            {
                
                // In this branch id is non-null, so GetValueOrDefault yields the real id.
                model = _appraisalElementGroupAppService.GetById(id.GetValueOrDefault());
            }
            else
            {
                model = new AppraisalElementGroupModel();
            }

            // Ajax callers, such as a popup form, get the partial view without layout. Direct
            // navigation gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// Inserts and updates both go through here under the single SaveAppraisalElementGroup
        /// privilege, whichever form privilege was checked on the GET.
        /// </summary>
        [HttpPost]
        public ActionResult Save(AppraisalElementGroupModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveAppraisalElementGroup))
                return View(UnAuthorized);

            // Validation errors come back as JSON rather than a view, so the Ajax caller can show
            // the message in place.
            if (!ModelState.IsValid)
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });
            try
            {
                AppraisalElementGroupModel oldEntity = null;

                // A non-null AppraisalElementGroupCode means an existing record. Its stored state
                // is read before Save overwrites it, so the audit entry can hold the old values.
                // The extra read is skipped when auditing is off.
                if (model.AppraisalElementGroupCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _appraisalElementGroupAppService.GetById(model.AppraisalElementGroupCode.GetValueOrDefault());
                }

                int returnValue = _appraisalElementGroupAppService.Save(model);

                // Any positive count from the service counts as success. Zero or a negative value
                // gives SaveFailed.
                bool success = returnValue > 0 ? true : false;
                string message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                if (success && AppSettings.AuditingDataEnabled)
                {
                    
                    // Re-reads the stored record so the audit entry holds what was persisted
                    // rather than the posted model.
                    AppraisalElementGroupModel newEntity = _appraisalElementGroupAppService.GetById(model.AppraisalElementGroupCode.GetValueOrDefault());
                    LogDataSave(oldEntity, newEntity);

                }


                return Json(new
                {
                    success = success,
                    message = message,
                });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Appraisal Element Group Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError,
            });
        }

        /// <summary>
        /// The request, user code and both connection strings are copied into locals on the request
        /// thread. The worker thread closes over these values and never reads controller state,
        /// which may be gone once the response ends.
        /// </summary>
        private void LogDataSave(AppraisalElementGroupModel oldEntity, AppraisalElementGroupModel newEntity)
        {
            HttpRequestBase httpRequestBase = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread workerThread = new Thread(delegate (object t)
            {
                List<LoggingModel> logModels = new List<LoggingModel>();


                // No old snapshot means an insert entry with only NewEntity. Otherwise an update
                // entry carries both snapshots so the change can be compared.
                if (oldEntity == null)
                {
                    logModels.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Appraisal Element Group",
                        RemarksAr = "إضافة مجموعة عناصر التقييم",
                        AuditType = AuditTypes.Insert,
                    });
                }
                else
                {
                    var remarks = "Updating Appraisal Element Group";
                    var remarksAr = "تعديل مجموعة عناصر التقييم";
                    logModels.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,

                    });
                }
                LogAsync(httpRequestBase, userCode, SystemMenus.AppraisalElementGroup, logModels, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, so an entry still pending when
            // the process stops is not written.
            workerThread.IsBackground = true;
            workerThread.Start();

        }

        #endregion

        #region Detail
        #endregion

        #region Edit
        #endregion

        #region Delete
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteAppraisalElementGroup))
                return View(UnAuthorized);

            try
            {
                bool success = false;
                string message;

                AppraisalElementGroupModel oldEntity = null;

                // The snapshot must be taken before Remove, since the record cannot be read
                // afterwards.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _appraisalElementGroupAppService.GetById(id);
                }

                int returnValue = _appraisalElementGroupAppService.Remove(id);

                if (returnValue > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    message = ValidationMessageRes.DeleteFailed;
                }
                // An audit entry is written only for a delete the service reported as done.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new
                {
                    success = success,
                    message = message,
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Appraisal Category Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError,
            });
        }

        /// <summary>
        /// Same capture-then-thread pattern as LogDataSave, with a single Delete entry carrying
        /// only OldEntity.
        /// </summary>
        private void LogDataDelete(AppraisalElementGroupModel oldEntity)
        {
            HttpRequestBase httpRequestBase = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread workerThread = new Thread(delegate (object t)
            {
                var remarks = "Removing Appraisal Element Group";
                var remarksAr = "حذف  مجموعةعناصر التقييم";

                List<LoggingModel> logModels = new List<LoggingModel>();

                logModels.Add(new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(httpRequestBase, userCode, SystemMenus.AppraisalElementGroup, logModels, connectionString, loggingConnectionString);
            });
            workerThread.IsBackground = true;
            workerThread.Start();
        }
        #endregion

        #region Helper


        /// <summary>
        /// Returns every group unpaged as JSON over GET, for lookups such as dropdowns.
        /// </summary>
        public JsonResult GetAppraisalElementGroup()
        {
            var appraisalElementGroupList = _appraisalElementGroupAppService.GetAllAppraisalElementGroup();

            return Json(appraisalElementGroupList, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
