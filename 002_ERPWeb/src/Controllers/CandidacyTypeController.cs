/*
 * Serves the candidacy type screens and lookups, following the same pattern as the candidacy setup
 * controller. There is an index page, Kendo grid reads for the types and for a type's penalty
 * rows, add/edit and delete actions, and JSON lists of candidacy and candidate types. Each action
 * creates its own CandidacyTypeRepository with the controller's connection string and language.
 * Saves and deletes check a privilege, then read OperationResult to decide between the success and
 * failure messages. When auditing is enabled, the record as it was before the change is captured
 * and logged on a background thread after a successful write.
 */
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Common;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class CandidacyTypeController : BaseController
    {
        [Audit]
        // GET: CandidacyType
        public ActionResult Index()
        {
            // Without the view privilege the UnAuthorized view is returned and the grid page never
            // loads.
            if (!CheckAuthorization((int)CommonPrivileges.ViewCandidacyType))
                return View(UnAuthorized);

            return View();
        }

        public ActionResult CandidacyType_Read([DataSourceRequest] DataSourceRequest request)
        {
            CandidacyTypeRepository vRepo = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);
            // Grid paging, sorting and filtering from the DataSourceRequest are applied to
            // GetAll's result by ToDataSourceResult.
            return Json(vRepo.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// candidacyTypeCode is nullable so the penalty grid can be read before a type is chosen or
        /// saved. The null is passed on to the repository unchanged.
        /// </summary>
        public ActionResult gridPenaltyCategory_Read([DataSourceRequest] DataSourceRequest request, int? candidacyTypeCode)
        {
            CandidacyTypeRepository vRepo = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);
            List<CandidacyTypePenaltyModel> model = vRepo.GetCandidacyTypePenalty(candidacyTypeCode);

            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // A missing id selects the add privilege and a present one the update privilege;
            // posting the form is checked separately against SaveCandidacyType.
            var Privilege = id == null ? CommonPrivileges.AddCandidacyType : CommonPrivileges.UpdateCandidacyType;

            if (!CheckAuthorization((int)Privilege))
                return View(UnAuthorized);

            CandidacyTypeModel model;

            var _Repo = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);

            if (id != null)
            {
                model = _Repo.GetById(id.Value);
            }
            else
            {
                model = new CandidacyTypeModel();
            }

            // Ajax calls receive the form as a partial view without the layout, while a normal
            // request gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(CandidacyTypeModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SaveCandidacyType))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Msg = GetModelError() });
            }

            // Whether this is an edit depends only on CandidacyTypeCode being set in the posted
            // model.
            var isEdit = model.CandidacyTypeCode.HasValue;

            CandidacyTypeModel oldEntity = null;

            var rep = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);

            // The pre-edit record is loaded here, outside the try, so the audit can compare it
            // with the saved state. Adds have no prior record and keep oldEntity null.
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                oldEntity = rep.GetById(model.CandidacyTypeCode.GetValueOrDefault());
            }

            try
            {
                // Unlike candidacy setups, no conflict validation runs before the write; the
                // repository call decides the outcome.
                if (model.CandidacyTypeCode.HasValue)
                {
                    rep.Edit(model);
                }
                else
                {
                    rep.Add(model);
                }

                bool _Success;
                string msg;

                // Only a positive OperationResult reports SaveSuccess and triggers auditing;
                // anything else returns SaveFailed.
                if (rep.OperationResult > 0)
                {
                    _Success = true;

                    msg = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(model.CandidacyTypeCode.GetValueOrDefault(), oldEntity);
                    }
                }
                else
                {
                    _Success = false;

                    msg = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                return Json(new { Success = _Success, Msg = msg });
            }
            catch (Exception ex)
            {
                // Errors are logged and then suppressed, so the caller receives GeneralError
                // instead of an exception.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Candidacy Type Type Error");
            }

            return Json(new { Success = false, Msg = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteCandidacyType))
                return View(UnAuthorized);

            try
            {
                var rep = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);
                CandidacyTypeModel oldEntity = null;

                if (AppSettings.AuditingDataEnabled)
                {
                    // The record must be fetched before Delete removes it, since the delete audit
                    // logs only the old entity.
                    oldEntity = rep.GetById(id);
                }

                rep.Delete(id);

                bool _Success;
                string msg;

                if (rep.OperationResult > 0)
                {
                    _Success = true;
                    msg = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    _Success = false;
                    msg = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                // Auditing runs only after a successful delete, which guarantees oldEntity was
                // loaded above.
                if (_Success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { Success = _Success, Msg = msg });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Candidacy Type  Error");
            }

            return Json(new { Success = false, Msg = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Builds the insert or update audit entry off the request thread, choosing between them by
        /// whether oldEntity is null.
        /// </summary>
        private void LogDataSave(int candidacyTypeCode, CandidacyTypeModel oldEntity)
        {
            // These locals are taken while the request is still active, and the thread's delegate
            // uses the copies.
            HttpRequestBase _httpRequest = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;

            string loggingConnectionString = LoggingConnectionString;

            var th = new System.Threading.Thread(delegate ()
            {
                var rep = new CandidacyTypeRepository(connectionString, CurrentLanguage);

                // The saved type is reloaded so the audit's new side reflects the stored row.
                var newEntity = rep.GetById(candidacyTypeCode);

                LoggingModel entityLog = new LoggingModel();

                entityLog.OldEntity = oldEntity;
                entityLog.NewEntity = newEntity;
                entityLog.Remarks = oldEntity == null ? "Inserting Candidacy Type " : "Updating Candidacy Type";
                entityLog.RemarksAr = oldEntity == null ? "أنواع الترشيح " : "تعديل أنواع الترشيح";
                entityLog.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(_httpRequest, userCode, SystemMenus.Candidacy_Setup, new List<LoggingModel>() { entityLog }, connectionString, loggingConnectionString);
            });

            // Marking the thread as background means it will not hold up process shutdown; any
            // unfinished audit is lost then.
            th.IsBackground = true;

            th.Start();
        }

        /// <summary>
        /// Sends a single Delete audit entry built from the snapshot taken before the row was
        /// removed.
        /// </summary>
        private void LogDataDelete(CandidacyTypeModel oldEntity)
        {
            HttpRequestBase _httpRequest = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;

            string loggingConnectionString = LoggingConnectionString;

            var th = new System.Threading.Thread(delegate ()
            {
                string _remarks = "Removing Candidacy Type";
                string _remarksAr = "حذف أنواع الترشيح";

                List<LoggingModel> AuditLoggingModelList = new List<LoggingModel>();

                AuditLoggingModelList.Add(new LoggingModel { OldEntity = oldEntity, Remarks = _remarks, RemarksAr = _remarksAr, AuditType = AuditTypes.Delete });

                LogAsync(_httpRequest, userCode, SystemMenus.Candidacy_Type, AuditLoggingModelList, connectionString, loggingConnectionString);
            });

            th.IsBackground = true;

            th.Start();
        }

        public JsonResult GetCandidatesTypes()
        {
            CandidacyTypeRepository vRepo = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);

            // Returns the repository's candidate types as JSON, with GET allowed so client-side
            // code can fetch them.
            List<CandidatesTypeModel> model = vRepo.GetCandidatesTypes();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCandidacyType()
        {
            CandidacyTypeRepository vRepo = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);

            // The same list the setup index page puts in ViewBag, returned as JSON for client-side
            // dropdowns.
            List<CandidacyTypeModel> model = vRepo.GetCandidacyType();

            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
