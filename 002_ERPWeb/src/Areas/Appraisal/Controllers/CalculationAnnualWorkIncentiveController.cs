/*
 * Serves the annual work incentive calculation screen: a grid read, a save, and a check for an
 * earlier add request, each keyed by evaluation type, evaluation period and curve code. The read
 * returns stored rows when a calculation for that key was already saved, and otherwise asks the
 * service to compute fresh rows. Save uses the same saved-check to choose between update and
 * insert and stamps audit fields on every row. When data auditing is on, Save reads the rows
 * before and after saving and hands both sets to LogDataSave, which writes the audit entries on a
 * background thread.
 */
using BLL.Common;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class CalculationAnnualWorkIncentiveController : BaseController
    {
        #region Service

        private readonly BLL.Appraisal.ICalculationAnnualWorkIncentiveAppService _calcAnnualWorkIncentiveAppService;

        public CalculationAnnualWorkIncentiveController(BLL.Appraisal.ICalculationAnnualWorkIncentiveAppService calcAnnualWorkIncentiveAppService)
        {
            _calcAnnualWorkIncentiveAppService = calcAnnualWorkIncentiveAppService;
        }
        #endregion
        #region Methods
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewCalculationAnnualWorkIncentive)) return View(UnAuthorized);

            return View();
        }

        public ActionResult AnnualWorkIncentive_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode, int? evaluationPeriod, int? curveCode)
        {

            var result = new List<CalculationAnnualWorkIncentiveModel>();
            // All three filters are needed to identify a calculation, so if any is missing the
            // grid gets an empty result rather than an error.
            if (!evaluationTypeCode.HasValue || !evaluationPeriod.HasValue || !curveCode.HasValue)
                return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // Whether a saved calculation exists for this key decides where the rows come from:
            // the stored rows or a new computation.
            var IsSaved = _calcAnnualWorkIncentiveAppService.CheckIfCalForEvaluationTypeIsSaved(evaluationTypeCode.Value, evaluationPeriod.Value, curveCode.Value);

            if (IsSaved)
            {
                result = _calcAnnualWorkIncentiveAppService.GetSavedCalculationAnnualWorkIncentive(CurrentLanguage,evaluationTypeCode.Value, evaluationPeriod.Value, curveCode.Value);

            }
            else
            {
                // Decimal places for the computation come from the APPCalcAnnualWorkIncentive
                // config parameter. Convert.ToInt32 throws on a non-integer value, and since this
                // action has no catch, the exception leaves the action.
                var maxDecPlaces = System.Convert.ToInt32(CommonHelper.GetConfigParameter("APPCalcAnnualWorkIncentive").ConfigValue);
                result = _calcAnnualWorkIncentiveAppService.GetCalculationAnnualWorkIncentive(ConnectionString, CurrentLanguage, evaluationTypeCode.Value, evaluationPeriod.Value, curveCode.Value, maxDecPlaces);
            }


            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
 
        [HttpPost]
        public ActionResult Save(CalculationAnnualWorkIncentiveModel calcAnnualWorkIncentive)
        {
            #region Validate

            // Saving needs the separate CalculationAnnualWorkIncentive privilege, and a failed
            // check returns the UnAuthorized view even though every other outcome returns JSON.
            if (!CheckAuthorization((int)AppraisalPrivileges.CalculationAnnualWorkIncentive)) return View(UnAuthorized);
            #endregion

            try
            {
                var clientDateTime = GetClientDateTime(System.DateTime.UtcNow);
                // The posted model acts as a header whose ListCalcAnnualWorkIncentive holds the
                // rows to persist. If that list is null, the ForEach below throws, the catch logs
                // it and the caller gets the GeneralError message.
                var ListcalcAnnualWorkIncentive = calcAnnualWorkIncentive.ListCalcAnnualWorkIncentive;
                // Each row's own nested list is cleared so only flat rows are passed to the
                // service.
                ListcalcAnnualWorkIncentive.ForEach(p => p.ListCalcAnnualWorkIncentive = null);

                // This is decided before any stamping: an existing calculation for the header key
                // makes every row an update, and otherwise every row is an insert.
                bool isUpdate = _calcAnnualWorkIncentiveAppService.CheckIfCalForEvaluationTypeIsSaved(calcAnnualWorkIncentive.EvaluationTypeCode, calcAnnualWorkIncentive.EvaluationPeriodCode, calcAnnualWorkIncentive.CurveCode);

                if (isUpdate)
                {
                    ListcalcAnnualWorkIncentive.ForEach(p => p.ModifiedBy = CurrentUser.UserCode);
                    ListcalcAnnualWorkIncentive.ForEach(p => p.ModificationDate = clientDateTime);

                }
                else
                {
                    // New rows copy the header's evaluation type, period and curve so each row
                    // carries the full key. They also get the creator, the creation time and the
                    // header's AddRequest value, while updated rows only get modifier fields.
                    ListcalcAnnualWorkIncentive.ForEach(p => p.EvaluationTypeCode = calcAnnualWorkIncentive.EvaluationTypeCode);
                    ListcalcAnnualWorkIncentive.ForEach(p => p.EvaluationPeriodCode = calcAnnualWorkIncentive.EvaluationPeriodCode);
                    ListcalcAnnualWorkIncentive.ForEach(p => p.CurveCode = calcAnnualWorkIncentive.CurveCode);

                    ListcalcAnnualWorkIncentive.ForEach(p => p.CreatedBy = CurrentUser.UserCode);
                    ListcalcAnnualWorkIncentive.ForEach(p => p.CreationDate = clientDateTime);
                    ListcalcAnnualWorkIncentive.ForEach(p => p.AddRequest = calcAnnualWorkIncentive.AddRequest);
                }
                List<CalculationAnnualWorkIncentiveModel> oldEntities = null;
                // Old rows are read before Save overwrites them, and only when updating with
                // auditing on. For an insert oldEntities stays null, which LogDataSave never reads
                // on its insert path.
                if (isUpdate && AppSettings.AuditingDataEnabled)
                {
                    oldEntities = _calcAnnualWorkIncentiveAppService.GetCalcAnnualWorkByEvaluationType(calcAnnualWorkIncentive.EvaluationTypeCode, calcAnnualWorkIncentive.EvaluationPeriodCode, calcAnnualWorkIncentive.CurveCode);
                }
                var resultCode = _calcAnnualWorkIncentiveAppService.Save(ListcalcAnnualWorkIncentive, isUpdate);
                var result = resultCode > 0;
                var resultMessage = result ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.SaveFailed;
                if (result && AppSettings.AuditingDataEnabled)
                {
                    // Rows are re-read after saving so the audit log records what the store now
                    // holds.
                    var newEntities = _calcAnnualWorkIncentiveAppService.GetCalcAnnualWorkByEvaluationType(calcAnnualWorkIncentive.EvaluationTypeCode, calcAnnualWorkIncentive.EvaluationPeriodCode, calcAnnualWorkIncentive.CurveCode);

                    LogDataSave(oldEntities, newEntities, !isUpdate);
                }
                return Json(new { result, message = resultMessage });
            }
            catch (System.Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception
                           , "Save Calculation Annual Work Incentive Error");
            }

            return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });


        }
        /// <summary>
        /// The request, user code and both connection strings are read here on the request thread,
        /// and the background thread works only with these captured values.
        /// </summary>
        private void LogDataSave(List<CalculationAnnualWorkIncentiveModel> oldEntities, List<CalculationAnnualWorkIncentiveModel> newEntities, bool isAdd)
        {
            var request = ControllerContext.RequestContext.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread thread = new System.Threading.Thread((t) =>
            {
                var log = new List<LoggingModel>();
                if (isAdd)
                {
                    foreach (var newEntity in newEntities)
                    {
                        log.Add(new LoggingModel
                        {
                            NewEntity = newEntity,
                            Remarks = "Inserting Calculation Annual Work Incentive",
                            RemarksAr = "إضافة احتساب حافز العمل السنوي ",
                            AuditType = AuditTypes.Insert
                        });
                    }
                }
                else
                {
                    // An update pairs each old row with the first new row that has the same
                    // EmployeeCode. newEntity is null when none matches, and new rows without an
                    // old counterpart get no entry.
                    foreach (var oldEntity in oldEntities)
                    {
                        var newEntity = newEntities.Where(x => x.EmployeeCode == oldEntity.EmployeeCode).FirstOrDefault();
                        var Remarks = "Updating Calculation Annual Work Incentive";
                        var RemarksAr = "تعديل احتساب حافز العمل السنوي";

                        log.Add(new LoggingModel
                        {
                            NewEntity = newEntity,
                            OldEntity = oldEntity,
                            Remarks = Remarks,
                            RemarksAr = RemarksAr,
                            AuditType = AuditTypes.Modify
                        });
                    }
                }

                LogAsync(request, userCode, SystemMenus.CalculateWorkIncentive, log, connectionString, loggingConnectionString);
            })
            {
                IsBackground = true
            };

            thread.Start();
        }


        /// <summary>
        /// Reports, wrapped in ResultModel, whether an add request was already made for the given
        /// key. Missing filters answer false without calling the service.
        /// </summary>
        public ActionResult CheckIfAddRequestBefor(int? evaluationTypeCode, int? evaluationPeriod, int? curveCode)
        {
            if (!evaluationTypeCode.HasValue || !evaluationPeriod.HasValue || !curveCode.HasValue)
                return Json(new ResultModel<bool>(false), JsonRequestBehavior.AllowGet);

            var result = _calcAnnualWorkIncentiveAppService.CheckIfAddRequestBefor(evaluationTypeCode.Value, evaluationPeriod.Value, curveCode.Value);

            return Json(new ResultModel<bool>(result), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #endregion
    }
}
