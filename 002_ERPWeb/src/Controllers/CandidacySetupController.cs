/*
 * Serves the candidacy setup screens and the JSON lookups other pages use to pick a setup for a
 * candidacy type. There is an index page with dropdown data, a Kendo grid read, add/edit and
 * delete actions, and several filtered list queries. Each action builds a fresh
 * CandidacySetupRepository from the base controller's connection string and language. Writes are
 * checked against a privilege first and judged afterwards by the repository's OperationResult.
 * When data auditing is on, the stored record is read before the change and an audit entry is
 * written on a background thread once it succeeds.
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

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class CandidacySetupController : BaseController
    {
        [Audit]
        // GET: CandidacySetup
        public ActionResult Index()
        {
            // A failed privilege check renders the UnAuthorized view instead of the page.
            if (!CheckAuthorization((int)CommonPrivileges.ViewCandidacySetup))
                return View(UnAuthorized);

            CandidacyTypeRepository vRepo = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);

            // Both lists go through ViewBag so the index view can fill its candidacy type and
            // annual/monthly dropdowns.
            ViewBag.CandidacyType = vRepo.GetCandidacyType();

            ViewBag.AnnualMonthly = Helper.CommonHelper.GetAnnualMonthly();

            return View();
        }

        public ActionResult CandidacySetup_Read([DataSourceRequest] DataSourceRequest request)
        {
            CandidacySetupRepository vRepo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            // ToDataSourceResult applies the grid's paging, sorting and filtering from the request
            // to what GetAll returns, producing the shape the Kendo grid expects.
            return Json(vRepo.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // A null id means a new record, so adding and editing are guarded by different
            // privileges. The POST below checks a third one, SaveCandidacySetup.
            var Privilege = id == null ? CommonPrivileges.AddCandidacySetup : CommonPrivileges.UpdateCandidacySetup;

            if (!CheckAuthorization((int)Privilege))
                return View(UnAuthorized);

            CandidacySetupModel model;

            var _Repo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);

            if (id != null)
            {
                model = _Repo.GetById(id.Value);

                // ViewBag.Year holds the stored year when editing and the current year for a new
                // record.
                ViewBag.Year = model.Year;
            }
            else
            {
                model = new CandidacySetupModel();

                ViewBag.Year = DateTime.Now.Year;
            }

            // Ajax requests get the form as a partial view without the layout; direct navigation
            // gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(CandidacySetupModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SaveCandidacySetup))
                return View(UnAuthorized);

            // Model validation errors return as JSON with Success false, before any repository
            // call.
            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Msg = GetModelError() });
            }

            // A posted CandidacySetupCode marks an edit; without one the model is added as a new
            // setup.
            var isEdit = model.CandidacySetupCode.HasValue;

            CandidacySetupModel oldEntity = null;

            var rep = new CandidacySetupRepository(ConnectionString, CurrentLanguage);

            // The stored record must be read before Edit overwrites it, because it is the "old"
            // side of the audit entry. It is skipped for adds and when auditing is off.
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                oldEntity = rep.GetById(model.CandidacySetupCode.GetValueOrDefault());
            }

            try
            {
                string msg;

                // Only a result of -1 rejects the save; any other value goes on to Edit or Add.
                var result = rep.ValidateSave(model);

                if (result == -1)
                {
                    // With AnnualMonthly equal to 1 the conflict is reported as overlapping months
                    // within the same candidacy type. Any other value reports a clash of year and
                    // candidacy type.
                    msg = model.AnnualMonthly == 1 ? Models.Common.Resources.CandidacySetupRes.MsgMonthsThatSelectedIsExistWithAnotherSetupWithSameCandidacyType : Models.Common.Resources.CandidacySetupRes.MsgYearAndCandidacyTypeAreExistInOtherCandidacySetup;

                    return Json(new { Success = false, Msg = msg });
                }

                if (model.CandidacySetupCode.HasValue)
                {
                    rep.Edit(model);
                }
                else
                {
                    rep.Add(model);
                }

                bool _Success;
                // A positive OperationResult counts as success; zero or a negative value returns
                // SaveFailed without auditing.
                if (rep.OperationResult > 0)
                {
                    _Success = true;

                    msg = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // For an add, oldEntity is still null, which LogDataSave reads as an
                        // insert rather than an update.
                        LogDataSave(model.CandidacySetupCode.GetValueOrDefault(), oldEntity);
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
                // The exception is logged and swallowed, so control falls through to the
                // general-error JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Candidacy Setup Type Error");
            }

            return Json(new { Success = false, Msg = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteCandidacySetup))
                return View(UnAuthorized);

            try
            {
                var rep = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
                CandidacySetupModel oldEntity = null;

                if (AppSettings.AuditingDataEnabled)
                {
                    // The snapshot is taken before Delete because afterwards there is no row left
                    // to read for the audit entry.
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

                // The delete is audited only when it succeeded and auditing is on, so oldEntity is
                // set whenever this runs.
                if (_Success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { Success = _Success, Msg = msg });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Candidacy Setup  Error");
            }

            return Json(new { Success = false, Msg = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Records the saved setup's before/after state on a background thread so the save response
        /// does not wait for audit logging.
        /// </summary>
        private void LogDataSave(int candidacySetupCode, CandidacySetupModel oldEntity)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread, and the delegate below closes over these copies.
            HttpRequestBase _httpRequest = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;

            string loggingConnectionString = LoggingConnectionString;

            var th = new System.Threading.Thread(delegate ()
            {
                var rep = new CandidacySetupRepository(connectionString, CurrentLanguage);

                // The entity is re-read by code so the audit holds the values as stored after the
                // save, not just as posted.
                var newEntity = rep.GetById(candidacySetupCode);

                LoggingModel entityLog = new LoggingModel();

                entityLog.OldEntity = oldEntity;
                entityLog.NewEntity = newEntity;
                // A null oldEntity marks an insert; both the English and Arabic remarks and the
                // AuditType follow from that one check.
                entityLog.Remarks = oldEntity == null ? "Inserting Candidacy Setup " : "Updating Candidacy Setup";
                entityLog.RemarksAr = oldEntity == null ? "إعداد الترشيح " : "تعديل إعداد الترشيح";
                entityLog.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(_httpRequest, userCode, SystemMenus.Candidacy_Setup, new List<LoggingModel>() { entityLog }, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive, so an audit still running at
            // shutdown is abandoned.
            th.IsBackground = true;

            th.Start();
        }


        /// <summary>
        /// Writes the delete audit entry from the pre-delete snapshot, using the same
        /// background-thread pattern as LogDataSave.
        /// </summary>
        private void LogDataDelete(CandidacySetupModel oldEntity)
        {
            HttpRequestBase _httpRequest = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;

            string loggingConnectionString = LoggingConnectionString;

            var th = new System.Threading.Thread(delegate ()
            {
                string _remarks = "Removing Candidacy Setup";
                string _remarksAr = "حذف إعداد الترشيح";

                List<LoggingModel> AuditLoggingModelList = new List<LoggingModel>();

                AuditLoggingModelList.Add(new LoggingModel { OldEntity = oldEntity, Remarks = _remarks, RemarksAr = _remarksAr, AuditType = AuditTypes.Delete });

                LogAsync(_httpRequest, userCode, SystemMenus.Candidacy_Type, AuditLoggingModelList, connectionString, loggingConnectionString);
            });

            th.IsBackground = true;

            th.Start();
        }

        public JsonResult GetAvailableCandidacySetup(int candidacyTypeCode)
        {
            CandidacySetupRepository vRepo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            // Returns the repository's list for the type directly as JSON, with GET allowed so
            // client-side dropdowns can call it.
            List<CandidacySetupModel> model = vRepo.GetAvailableCandidacySetup(candidacyTypeCode);

            return Json(model, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetCandidacySetup(int employeeCandidacyID, int candidacyTypeCode)
        {
            CandidacySetupRepository vRepo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            List<CandidacySetupModel> model;

            // A positive employeeCandidacyID means an existing candidacy, which gets
            // GetCandidacySetup's list for the type. Zero or less means a new one, which gets only
            // GetAvailableCandidacySetup's list.
            if (employeeCandidacyID > 0)
            {
                model = vRepo.GetCandidacySetup(candidacyTypeCode);
            }
            else
            {
                model = vRepo.GetAvailableCandidacySetup(candidacyTypeCode);
            }

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCandidacySetupDate(int candidacySetupCode)
        {
            CandidacySetupRepository vRepo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            DateTime toDate = vRepo.GetToDateFromCandidacySetup(candidacySetupCode);

            // The to-date is split into plain integers so the client gets no serialized DateTime.
            // For example, a to-date of the 31st of March gives day 31 and month 3.
            int vday = toDate.Date.Day;
            int vmonth = toDate.Date.Month;
            int vyear = toDate.Date.Year;

            return Json(new { day = vday, month = vmonth, year = vyear }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCandidacySetupByType(int candidacyTypeCode)
        {
            CandidacySetupRepository vRepo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            var model = vRepo.GetCandidacySetup(candidacyTypeCode);

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCandidacySetupSortByYear(int? year, int candidacyTypeCode)
        {
            CandidacySetupRepository vRepo = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            List<CandidacySetupModel> model;

            // Without a year this returns the same list as GetCandidacySetupByType; with one it
            // uses the year-sorted query.
            if (year == null)
            {
                model = vRepo.GetCandidacySetup(candidacyTypeCode);
            }
            else
            {
                model = vRepo.GetCandidacySetupSortByYear(year, candidacyTypeCode);
            }

            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
