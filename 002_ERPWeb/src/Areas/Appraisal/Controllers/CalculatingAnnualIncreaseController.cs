/*
 * Serves the annual-increase calculation screen. It has a grid read that returns either a stored
 * calculation or a freshly computed one, a save that inserts or updates the rows for one
 * evaluation type, period and curve, and a check for an existing add request. Save asks the
 * service whether that key triple is already saved and stamps the audit fields to match. When data
 * auditing is on, it reads the rows before and after saving so that a background thread can log
 * the changes. The same saved-check drives both the read and the save, so the key triple is the
 * unit of storage.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using BLL.Appraisal;
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using Models.Logging;
using ConfigurationManager = System.Configuration.ConfigurationManager;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class CalculatingAnnualIncreaseController : BaseController
    {
        /// <summary>
        /// Injected service behind every read, calculation, save and check here; the controller
        /// keeps no other state between requests.
        /// </summary>
        private readonly ICalculatingAnnualIncreaseAppService _calculatingAnnualIncreaseAppService;

        public CalculatingAnnualIncreaseController(ICalculatingAnnualIncreaseAppService calculatingAnnualIncreaseAppService)
        {
            _calculatingAnnualIncreaseAppService = calculatingAnnualIncreaseAppService;
        }
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.CalculatingAnnualIncrease))
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// curveCode is optional here and a null curve is sent to the service as 0. A missing
        /// evaluation type or period returns an empty grid without any service call.
        /// </summary>
        public ActionResult CalculatingAnnualIncrease_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode, int? evaluationPeriod, int? curveCode)
        {
            List<CalculatingAnnualIncreaseModel> result = new List<CalculatingAnnualIncreaseModel>();

            if (evaluationTypeCode == null || evaluationPeriod == null)
            {
                return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }


            // Once a calculation for this key triple has been saved, the stored rows are shown.
            // Otherwise the result is computed on the fly, and this read persists nothing.
            bool isSaved = _calculatingAnnualIncreaseAppService.CheckIfCalForEvaluationTypeIsSaved(evaluationTypeCode ?? 0, evaluationPeriod ?? 0, curveCode??0);
            if (isSaved)
            {
                result = _calculatingAnnualIncreaseAppService.GetSaveCalculatingAnnualIncrease(CurrentLanguage, evaluationTypeCode ?? 0, evaluationPeriod ?? 0, curveCode??0);
            }
            else
            {
                // The configuration value is parsed as an integer and passed straight to the
                // calculation along with the connection string.
                var calcAnnualWorkIncentiveParameter = Convert.ToInt32(CommonHelper.GetConfigParameter("APPCalcAnnualWorkIncentive").ConfigValue);
                result = _calculatingAnnualIncreaseAppService.GetCalculatingAnnualIncrease(ConnectionString, CurrentLanguage, evaluationTypeCode ?? 0, evaluationPeriod ?? 0, curveCode??0, calcAnnualWorkIncentiveParameter);
            }

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Save(CalculatingAnnualIncreaseModel calculatingAnnualIncrease)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.CalculatingAnnualIncrease))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });
            try
            {
                // Insert versus update is decided on the server from the stored data for the
                // posted key triple, not from anything the client sends.
                bool isUpdate = _calculatingAnnualIncreaseAppService.CheckIfCalForEvaluationTypeIsSaved(calculatingAnnualIncrease.EvaluationTypeCode, calculatingAnnualIncrease.EvaluationPeriodCode, calculatingAnnualIncrease.CurveCode);
                var currentDate = GetClientDateTime(DateTime.UtcNow);
                var inputModel = calculatingAnnualIncrease.ListCalculatingAnnualIncreases;
                // Each row is the same model type as the posted wrapper; its own nested list is
                // cleared so only the flat rows reach Save.
                inputModel.ForEach(p => p.ListCalculatingAnnualIncreases = null);
                // On update, only the modifier, the modification time and the AddRequest flag are
                // stamped, so the rows must already carry their evaluation type, period and curve.
                // On insert, those keys are copied from the wrapper to every row, together with
                // the creator and creation time.
                if (isUpdate)
                {
                    inputModel.ForEach(p => p.ModifiedBy = CurrentUser.UserCode);
                    inputModel.ForEach(p => p.ModificationDate = currentDate);
                    inputModel.ForEach(p => p.AddRequest = calculatingAnnualIncrease.AddRequest);
                }
                else
                {
                    inputModel.ForEach(p => p.EvaluationTypeCode = calculatingAnnualIncrease.EvaluationTypeCode);
                    inputModel.ForEach(p => p.EvaluationPeriodCode = calculatingAnnualIncrease.EvaluationPeriodCode);
                    inputModel.ForEach(p => p.CurveCode = calculatingAnnualIncrease.CurveCode);
                    inputModel.ForEach(p => p.AddRequest = calculatingAnnualIncrease.AddRequest);
                    inputModel.ForEach(p => p.CreatedBy = CurrentUser.UserCode);
                    inputModel.ForEach(p => p.CreationDate = currentDate);
                }

                List<CalculatingAnnualIncreaseModel> oldEntities = null;
                // The old rows are read before Save overwrites them. They are needed only for
                // update audit entries, so they stay null on insert.
                if (isUpdate && AppSettings.AuditingDataEnabled)
                {
                    oldEntities = _calculatingAnnualIncreaseAppService.GetCalcAnnualWorkByEvaluationType(calculatingAnnualIncrease.EvaluationTypeCode, calculatingAnnualIncrease.EvaluationPeriodCode, calculatingAnnualIncrease.CurveCode);
                }
                  
                int result = _calculatingAnnualIncreaseAppService.Save(inputModel, isUpdate);
                // Any positive count from Save counts as success; zero means nothing was written
                // and the failure message is returned.
                var success = result > 0;
                var msg = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                // Audit logging runs only after a successful save, re-reading the rows as stored
                // so the log reflects what the database now holds.
                if (success & AppSettings.AuditingDataEnabled)
                {
                    var newEntities = _calculatingAnnualIncreaseAppService.GetCalcAnnualWorkByEvaluationType(calculatingAnnualIncrease.EvaluationTypeCode, calculatingAnnualIncrease.EvaluationPeriodCode, calculatingAnnualIncrease.CurveCode);
                    LogDataSave(oldEntities, newEntities, !isUpdate);
                }

                return Json(new { success, msg });

            }
            catch (Exception ex)
            {
                // Any exception is logged and the client gets the general error message rather
                // than the details.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Save Calculation Annual Increases Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Builds one audit entry per row and hands them to LogAsync on a background thread so the
        /// response is not held up. On insert every new row is logged as an add; on update each old
        /// row is paired with the new row of the same EmployeeCode. Example: old rows for employees
        /// 5 and 7 and new rows for 5 only give two update entries, the second with a null
        /// NewEntity.
        /// </summary>
        private void LogDataSave(List<CalculatingAnnualIncreaseModel> oldEntities, List<CalculatingAnnualIncreaseModel> newEntities, bool isAdd)
        {
            // Request, user and connection strings are read here on the request thread and
            // captured, so the background thread never touches the controller's request state.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            // A background thread does not keep the process alive, so pending log writes can be
            // dropped if the application shuts down first.
            new Thread(t =>
            {
                var logsList = new List<LoggingModel>();

                if (isAdd)
                {
                    foreach (var newEntity in newEntities)
                    {
                        logsList.Add(new LoggingModel
                        {
                            NewEntity = newEntity,
                            Remarks = "Inserting Calculation Annual Work Increases",
                            RemarksAr = "إضافة احتساب الزياده  السنوي ",
                            AuditType = AuditTypes.Add
                        });
                    }
                }
                else
                {
                    foreach (var oldEntity in oldEntities)
                    {
                        // FirstOrDefault takes the first match when an employee appears more than
                        // once and returns null when none does. New rows with no old counterpart
                        // get no entry.
                        CalculatingAnnualIncreaseModel newEntity = newEntities.Where(x => x.EmployeeCode == oldEntity.EmployeeCode).FirstOrDefault();
                        logsList.Add(new LoggingModel
                        {
                            NewEntity = newEntity,
                            OldEntity = oldEntity,
                            Remarks = "Updating Calculation Annual Work Increases",
                            RemarksAr = "تعديل احتساب الزياده  السنوي",
                            AuditType = AuditTypes.Update
                        });
                    }
                }

                LogAsync(request, userCode, SystemMenus.CalculatingAnnualIncrease, logsList, connectionString,
                    loggingConnectionString);

            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Unlike the grid read, this check requires all three codes; if any is missing it answers
        /// data false without asking the service.
        /// </summary>
        public ActionResult CheckIfAddRequestBefor(int? evaluationTypeCode, int? evaluationPeriod, int? curveCode)
        {
            if (evaluationTypeCode == null || evaluationPeriod == null||curveCode==null)
            {
                return Json(new { data = false }, JsonRequestBehavior.AllowGet);

            }
            bool result = _calculatingAnnualIncreaseAppService.CheckIfAddRequestBefor(evaluationTypeCode ?? 0, evaluationPeriod ?? 0, curveCode??0);

            return Json(new { data = result }, JsonRequestBehavior.AllowGet);
        }
    }
}
