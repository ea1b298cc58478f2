/*
 * Runs the attendance-point calculation for an evaluation type and period, and shows the resulting
 * rows in a Kendo grid. Index checks the view privilege and fills the point-category and month
 * lists for the page. AttendanceEvaluation_Read returns the rows for the chosen type and period.
 * Save asks the injected service to calculate and reports the outcome as an AjaxResult. When data
 * auditing is on, Save reads the rows for that type and period before and after calculating, and
 * LogDataSave writes them as audit entries on a background thread.
 */
using AutoMapper;
using BLL.Appraisal;
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using BLL.Logging;
using Models.Logging;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class AttendanceEvaluationController : BaseController
    {
        /// <summary>
        /// The single service that both the grid read and the calculation go through.
        /// </summary>
        private readonly ICalculateAttendancePointAppService _calculateAttendancePointAppService;

        public AttendanceEvaluationController(ICalculateAttendancePointAppService calculateAttendancePointAppService,
            IEmployeeEvaluationItemAppService employeeEvaluationItemAppService)
        {
            _calculateAttendancePointAppService = calculateAttendancePointAppService;
        }

        [Audit]
        public ActionResult Index()
        {
            // A caller without the view privilege gets the unauthorized view instead of the page.
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewAttendanceEvaluation))
                return View(UnAuthorized);

            ViewBag.PointCategory = CommonHelper.GetPointCategory();
            ViewBag.Months = CommonHelper.GetMonths();

            return View();
        }

        #region Actions

        public ActionResult AttendanceEvaluation_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode, int? evaluationPeriodCode)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewAttendanceEvaluation))
                return View(UnAuthorized);
            // Both codes are needed to pick the rows. If either is missing, the grid gets an empty
            // list and shows no rows.
            if (!evaluationPeriodCode.HasValue || !evaluationTypeCode.HasValue)
            {
                return Json(new List<TimeAttendanceEvaluationModel>(), JsonRequestBehavior.AllowGet);
            }
            // CurrentLanguage is passed so the service can return text in the user's language.
            var data = _calculateAttendancePointAppService.GetAttendanceEvaluationDetails(evaluationTypeCode.Value, evaluationPeriodCode.Value, CurrentLanguage);

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the full list
            // the service returned.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        public ActionResult Save(int evaluationTypeCode, int evaluationPeriodCode)
        {
            // Calculating needs its own privilege, separate from the one that lets a user view the
            // page.
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.CalculateAttendancePoint)) return View(UnAuthorized);
            try
            {
                // Get old value if found
                List<TimeAttendanceEvaluationModel> oldEntityLst = null;
                // The snapshot must be taken before calculating so the audit log records the rows
                // being replaced. With auditing off it stays null and is never used.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntityLst = _calculateAttendancePointAppService.GetAttendanceEvaluation(evaluationTypeCode, evaluationPeriodCode);
                }
                TimeAttendanceEvaluationModel timeAttendanceEvaluationModel = new TimeAttendanceEvaluationModel();

                // Both creation dates come from one client-adjusted instant, so the Gregorian and
                // Hijri values always describe the same moment.
                var currentdate = GetClientDateTime(DateTime.UtcNow);
                timeAttendanceEvaluationModel.CreatedBy = CurrentUser.UserCode;
                timeAttendanceEvaluationModel.CreationDate = currentdate;
                timeAttendanceEvaluationModel.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentdate);
                timeAttendanceEvaluationModel.EvaluationTypeCode = evaluationTypeCode;
                timeAttendanceEvaluationModel.EvaluationPeriodCode = evaluationPeriodCode;
                // A positive result means success and -1 means the evaluation type has no
                // attendance point setup. Any other value counts as a failure, so a result of 0
                // returns false with SaveFailed.
                int resultCode = _calculateAttendancePointAppService.CalculateAttendancePoint(ConnectionString, timeAttendanceEvaluationModel);
                bool success = resultCode > 0;
                string validationMessage;
                if (resultCode > 0)
                {
                    validationMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                }
                else if (resultCode == -1)
                {
                    validationMessage = Models.Appraisal.Resources.EvaluationTypeRes.EvaluationTypeNotHaveAttendancePointSetup;
                }
                else
                {
                    validationMessage = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                // Audit Log 
                if (success & AppSettings.AuditingDataEnabled)
                {
                    // The rows are read again after calculating, so the audit log gets the values
                    // that are now stored.
                    List<TimeAttendanceEvaluationModel> newEntityLst = _calculateAttendancePointAppService.GetAttendanceEvaluation(evaluationTypeCode, evaluationPeriodCode);
                    LogDataSave(oldEntityLst, newEntityLst);
                }

                return Json(new AjaxResult<bool, string>(success, validationMessage));
            }
            catch (Exception exc)
            {
                // The exception is only logged. Control then falls through to the GeneralError
                // response below.
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Attendance Point Setup Error");
            }
            return Json(new AjaxResult<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }
        /// <summary>
        /// The request, user code and both connection strings are copied into locals before the
        /// thread starts. The thread then works from values taken while the request was still live,
        /// not from the controller.
        /// </summary>
        private void LogDataSave(List<TimeAttendanceEvaluationModel> oldEntityLst, List<TimeAttendanceEvaluationModel> newEntityLst)
        {
            HttpRequestBase httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConencationString = LoggingConnectionString;

            var thr = new System.Threading.Thread((t) =>
            {
                var pAuditLogs = new List<LoggingModel>();


                // With no earlier rows, each new row is logged as an insert. Otherwise every old
                // row is logged as a delete and every new row as an insert, without pairing them
                // up. For example, 3 old rows and 4 new rows give 7 entries.
                if (oldEntityLst == null || oldEntityLst.Count == 0)
                {
                    // New Entity
                    foreach (var newRecord in newEntityLst)
                    {

                        pAuditLogs.Add(new LoggingModel
                        {
                            NewEntity = newRecord,
                            Remarks = "Inserting Time Attendance Evaluation",
                            RemarksAr = "إضافة تقيم الحضور والإنصراف",
                            AuditType = Models.Base.AuditTypes.Insert
                        });
                    }
                }
                else
                {
                    var rem = "Updating Time Attendance Evaluation";
                    var remAr = "تعديل  تقيم الحضور والإنصراف";

                    foreach (var oldEntity in oldEntityLst)
                    {
                        pAuditLogs.Add(new LoggingModel
                        {
                            OldEntity = oldEntity,
                            Remarks = rem,
                            RemarksAr = remAr,
                            AuditType = Models.Base.AuditTypes.Delete
                        });
                    }
                    foreach (var newRecord in newEntityLst)
                    {

                        pAuditLogs.Add(new LoggingModel
                        {
                            NewEntity = newRecord,
                            Remarks = rem,
                            RemarksAr = remAr,
                            AuditType = Models.Base.AuditTypes.Insert
                        });
                    }
                }
                LogAsync(httpRequest, userCode, SystemMenus.TimeAtendanceEvaluation, pAuditLogs, connectionString, loggingConencationString);
            });
            // A background thread does not keep the process alive, and Save returns without
            // waiting for the log to be written.
            thr.IsBackground = true;
            thr.Start();
        }
        #endregion
    }
}
