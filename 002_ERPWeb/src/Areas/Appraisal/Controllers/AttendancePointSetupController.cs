/*
 * Manages attendance point setups: it lists them in a paged grid, serves the add and edit form,
 * and saves and deletes them, with audit logging when enabled. The GET Save loads a setup and
 * reshapes its child collections into the flat fields and separate lists the form binds to. It
 * also adds every lookup penalty the setup does not have yet, while a new setup starts with all
 * penalties at zero. The POST Save runs ValidateSetup, which uses the service's duplicate checks,
 * before stamping dates and saving. Delete maps the service's result codes to messages, and
 * LogDataSave and LogDataDelete write audit entries on background threads.
 */
using AutoMapper;
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using SSTArchitectureBase.Paging;
using ERPWeb.Controllers;
using BLL.WorkFlow;
using Models.Logging;
using System.Net.Http.Headers;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    /// <Summary>
    /// Attendance Point Setup controller
    /// </Summary>
    public class AttendancePointSetupController : BaseController
    {
        /// <summary>
        /// The service used for every read, save, delete and duplicate check in this controller.
        /// </summary>
        private readonly IAttendancePointSetupAppService _attendancePointSetupAppService;

        public AttendancePointSetupController(IAttendancePointSetupAppService attendancePointSetupAppService)
        {
            _attendancePointSetupAppService = attendancePointSetupAppService;
        }
        [Audit]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.ViewAttendancePointSetup)) return View(UnAuthorized);
            return View();
        }
        #region Actions
        public ActionResult AttendancePointSetup_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The quick-search filter and language go to the service as they are. The Kendo
            // request is converted to the service's paging request, and the paged result is
            // converted back into the shape the grid expects.
            var data = _attendancePointSetupAppService.GetAll(search, CurrentLanguage, ConvertDataSourceRequestToPagingRequest(request));

            return Json(this.ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // Having an id means editing an existing setup, so the edit privilege is checked.
            // Without an id the add privilege is checked.
            AppraisalPrivileges PrivilageName = (id != null) ? AppraisalPrivileges.EditAttendancePointSetup : AppraisalPrivileges.AddAttendancePointSetup;
            if (!CommonHelper.CheckAuthorization((int)PrivilageName)) return View(UnAuthorized);

            // A single lookup repository, built with the current connection and language, supplies
            // the penalty list and every dropdown list for this form.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            AttendancePointSetupModel attendancePointSetupMdo;
            if (id != null)
            {
                attendancePointSetupMdo = _attendancePointSetupAppService.GetById(id.Value);
                // The fingerprint row with code 1 fills the entry fields and the row with code 2
                // fills the exit fields. If a code has no row, its form fields keep their default
                // values.
                var missingFingerEntry = attendancePointSetupMdo.AttendancePointMissingFingerprints.FirstOrDefault(p => p.MissingFingerprintCode == 1);
                if (missingFingerEntry != null)
                {
                    attendancePointSetupMdo.PointMissingFingerEntry = missingFingerEntry.Points;
                    attendancePointSetupMdo.ExemptionMissingFingerEntry = missingFingerEntry.Exemption;
                }
                var missingFingerExit = attendancePointSetupMdo.AttendancePointMissingFingerprints.FirstOrDefault(p => p.MissingFingerprintCode == 2);
                if (missingFingerExit != null)
                {
                    attendancePointSetupMdo.PointMissingFingerExit = missingFingerExit.Points;
                    attendancePointSetupMdo.ExemptionMissingFingerExit = missingFingerExit.Exemption;
                }

                // Rows with TypeCode 2 go to the short list and rows with TypeCode 1 go to the
                // late list. Rows with any other type code appear in neither list.
                if (attendancePointSetupMdo.AttendancePointShortAndLate != null)
                {
                    attendancePointSetupMdo.AttendancePointShortList = attendancePointSetupMdo.AttendancePointShortAndLate.Where(p => p.TypeCode == 2).ToList();
                    attendancePointSetupMdo.AttendancePointLateList = attendancePointSetupMdo.AttendancePointShortAndLate.Where(p => p.TypeCode == 1).ToList();
                }

                // The setup's penalties are padded with every lookup penalty it lacks, so the form
                // lists them all. For example, if the lookup has codes 1, 2 and 3 and the setup
                // has 2, entries for 1 and 3 are added with zero points, zero exemption and zero
                // keys.
                var existingPenaltyCodes = attendancePointSetupMdo.AttendancePointPenalties.Select(x => x.PenaltyCode).ToList();

                var allPenalties = lookupRepository.GetPenalitiesList();

                // Filter out penalties that already exist in the AttendancePointPenalties list
                allPenalties.RemoveAll(x => existingPenaltyCodes.Contains((int)x.PenaltyCode));

                var penaltyCodes = allPenalties.Select(x => x.PenaltyCode).ToList();

                var newPenalties = penaltyCodes.Select(code => new AttendancePointPenaltyModel { PenaltyCode = code, Exemption = 0, Points = 0, AttendancePointPenaltyCode = 0, AttendancePointSetupCode = 0 }).ToList();

                attendancePointSetupMdo.AttendancePointPenalties.AddRange(newPenalties);

            }
            else
            {
                // A new setup starts with every lookup penalty at zero points and zero exemption.
                attendancePointSetupMdo = new AttendancePointSetupModel();
                attendancePointSetupMdo.AttendancePointPenalties = GetPointPenalties();
            }

            //Bind VacationTypes 
            ViewBag.VacationTypes = lookupRepository.GetVacationTypesEffectInAppraisal();
            ViewBag.TimePermissionsTypes = lookupRepository.GetTimePermissionsTypeEffectInAppraisal();
            // The dropdown receives the full penalty list, including penalties the setup already
            // has.
            ViewBag.PenaltyTypes = lookupRepository.GetPenalitiesList();

            // An AJAX request gets only the partial view. A normal request gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(attendancePointSetupMdo);
            }

            return View(attendancePointSetupMdo);
        }

        [System.Web.Mvc.HttpPost]
        public ActionResult Save(AttendancePointSetupModel model)
        {
            // Authorization is checked before model validation, so an unauthorized caller never
            // sees validation errors.
            if (!CommonHelper.CheckAuthorization(10070)) return View(UnAuthorized);
            if (!ModelState.IsValid)
            {
                return Json(new AjaxResult<bool, string>(false, GetModelError()));
            }
            try
            {
                string validationMessage = string.Empty;

                // ValidateSetup sets validationMessage through ref. When it fails, that message
                // goes straight back to the client and nothing is saved.
                bool Saved = ValidateSetup(model, ref validationMessage);

                if (Saved == false)
                {
                    return Json(new AjaxResult<bool, string>(false, validationMessage));
                }

                // Get old value if found
                AttendancePointSetupModel oldEntity = null;
                // The old snapshot is taken only when editing with auditing on. Otherwise it stays
                // null, and LogDataSave then treats the save as an insert.
                if (model.AttendancePointSetupCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _attendancePointSetupAppService.GetById(model.AttendancePointSetupCode.Value);
                }

                // Every save stamps both the creation and the modification fields with the same
                // user and the same instant, whether adding or editing.
                var currentdate = GetClientDateTime(DateTime.UtcNow);
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = currentdate;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentdate);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = currentdate;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(currentdate);

                // Any positive result is success. Every other value returns SaveFailed, because
                // this action has no special result codes.
                int resultCode = _attendancePointSetupAppService.Save(model);
                bool success = resultCode > 0;
                validationMessage = success ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.SaveFailed;


                // Audit Log 
                if (success & AppSettings.AuditingDataEnabled)
                {
                    // The setup is read again after saving, so the audit log gets the values as
                    // they are now stored.
                    AttendancePointSetupModel newEntity = _attendancePointSetupAppService.GetById(model.AttendancePointSetupCode.GetValueOrDefault());
                    LogDataSave(oldEntity, newEntity);
                }

                return Json(new AjaxResult<bool, string>(success, validationMessage));
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Attendance Point Setup Error");
            }
            return Json(new AjaxResult<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Builds a single audit entry: an insert when there is no old snapshot, otherwise an
        /// update holding both snapshots. The entry is written on a background thread from values
        /// copied while the request was live.
        /// </summary>
        private void LogDataSave(AttendancePointSetupModel oldEntity, AttendancePointSetupModel newEntity)
        {
            HttpRequestBase httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConencationString = LoggingConnectionString;

            var thr = new System.Threading.Thread((t) =>
            {
                List<LoggingModel> pAuditLogs = new List<LoggingModel>();
                if (oldEntity == null)
                {
                    // New Entity
                    pAuditLogs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Attendance Point Setup",
                        RemarksAr = "إعداد نقاط الحضور والانصراف",
                        AuditType = Models.Base.AuditTypes.Insert
                    });
                }
                else
                {
                    var rem = "Updating Attendance Point Setup";
                    var remAr = "تعديل إعداد نقاط الحضور والانصراف";
                    pAuditLogs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = rem,
                        RemarksAr = remAr,
                        AuditType = Models.Base.AuditTypes.Update
                    });

                }

                LogAsync(httpRequest, userCode, SystemMenus.AttendancePointSetup, pAuditLogs, connectionString, loggingConencationString);
            });
            thr.IsBackground = true;
            thr.Start();
        }
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.DeleteAttendancePointSetup)) return View(UnAuthorized);
            try
            {
                bool success = false;
                string validationMessage;

                // Get old value if found
                AttendancePointSetupModel oldEntity = null;
                // The snapshot must be read before Remove, because the row cannot be read once it
                // has been deleted.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _attendancePointSetupAppService.GetById(id);
                }

                // A positive result means the setup was deleted, and -1 means it is still used in
                // an evaluation. Any other value means the delete failed, and success stays false
                // in both failure cases.
                int resCode = _attendancePointSetupAppService.Remove(id);
                if (resCode > 0)
                {
                    success = true;
                    validationMessage = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else if (resCode == -1)
                {
                    validationMessage = Models.Appraisal.Resources.AttendancePointSetupRes.AttendancePointSetupIsUsedInEvaluation;
                }
                else
                {
                    validationMessage = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                // Audit Log 
                if (success && AppSettings.AuditingDataEnabled)
                {
                    // Only a successful delete is logged, using the snapshot taken before removal.
                    LogDataDelete(oldEntity);
                }

                return Json(new AjaxResult<bool, string>(success, validationMessage));
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Delete Attendance Point Setup Error");
            }
            return Json(new AjaxResult<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));

        }
        /// <summary>
        /// Writes one Delete audit entry holding the snapshot taken before removal. The request
        /// data and connection strings are copied before the background thread starts.
        /// </summary>
        void LogDataDelete(AttendancePointSetupModel oldEntity)
        {
            HttpRequestBase httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConencationString = LoggingConnectionString;

            var thr = new System.Threading.Thread((t) =>
            {
                var rem = "Removing Attendance Point Setup";
                var remAr = "حذف  إعداد نقاط الحضور والانصراف";
                var pAuditLogs = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = rem,
                        RemarksAr = remAr,
                        AuditType = Models.Base.AuditTypes.Delete
                    }
                };
                LogAsync(httpRequest, userCode, SystemMenus.AttendancePointSetup, pAuditLogs, connectionString, loggingConencationString);
            });
            thr.IsBackground = true;
            thr.Start();
        }
        #endregion

        #region Checks
        /// <summary>
        /// The duplicate-minutes check runs first, and the duplicate-type check runs only if that
        /// one returns 0. errorMessage therefore holds the message from the first check that
        /// failed. The method returns true only when both checks return 0.
        /// </summary>
        public bool ValidateSetup(AttendancePointSetupModel model, ref string errorMessage)
        {
            byte min = _attendancePointSetupAppService.CheckDuplicateMinuts(model, ref errorMessage);

            if (min == 0)
            {
                byte type = _attendancePointSetupAppService.CheckDuplicateTyps(model, ref errorMessage);

                if (type == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns every lookup penalty into a point-penalty row with zero points and zero exemption,
        /// casting PenaltyCode to int. The GET Save uses it to fill a new setup.
        /// </summary>
        public List<AttendancePointPenaltyModel> GetPointPenalties()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);

            var listPenalities = lookupRepository.GetPenalitiesList();

            var listPenalitiesMap = listPenalities.Select(x => new AttendancePointPenaltyModel { PenaltyCode = (int)x.PenaltyCode, Points = 0.0, Exemption = 0 }).ToList();

            return listPenalitiesMap;
        }
        #endregion
    }
}
