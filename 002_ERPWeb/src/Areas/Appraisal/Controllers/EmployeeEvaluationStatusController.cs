/*
 * Serves the appraisal screen that lists employees' evaluation status for one evaluation type and
 * period, and the actions that change that status. The read action narrows rows in one of two
 * ways. It either uses the employees tied to the current user as manager, when a config switch is
 * on, or it uses department codes. It then lets Kendo page and sort the list. Save and Calculation
 * both refuse a batch unless the service confirms the targeted records have evaluations. They
 * stamp each record with the user, one client-time timestamp and its Hijri form, update through
 * the evaluation service, and report success when any row changed. Save's audit entries are
 * written on a background thread.
 */
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using BLL.Personal;
using ERPWeb.Controllers;
using ERPWeb.Filters;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base.Resources;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Common;
using Models.EmployeeProfile;
using Models.Personal;
using NotificationService;
using NotificationService.Appraisal.BLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class EmployeeEvaluationStatusController : BaseController
    {
        /// <summary>
        /// Injected service used for every read, check and update here; the repositories, by
        /// contrast, are created per call from the controller's connection string.
        /// </summary>
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        #region Init

        public EmployeeEvaluationStatusController(IEmployeeEvaluationAppService employeeEvaluationAppService)
        {
            _employeeEvaluationAppService = employeeEvaluationAppService;
        }

        #endregion Init

        // GET: Appraisal/EmployeeEvaluationStatus
        [Audit]
        public ActionResult Index()
        {
            // Users lacking permission 10038 get the UnAuthorized view, not an error status.
            if (!CheckAuthorization(10038))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        public ActionResult EmployeeEvaluation_Read([DataSourceRequest]DataSourceRequest request, bool isPending, int? evaluationTypeCode, int? evaluationPeriodCode, bool? showAllEmployee, int? blockEvaluateStatus, string departmentCode,int? evaluateStatus, byte? locationCode)
        {
            // Both codes scope the query, so when either is missing an empty JSON list is returned
            // instead of a DataSourceResult and the grid shows no rows.
            if (evaluationPeriodCode == null || evaluationTypeCode == null)
                return Json(new List<EmployeeEvaluationModel>(), JsonRequestBehavior.AllowGet);

            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            #region evaluation Of Managers

            // Manager-based branch, taken only when the config value parses as true and the caller
            // did not ask for all employees; a null showAllEmployee counts as false.
            // Convert.ToBoolean throws FormatException if the config value is not a boolean
            // string.
            if (Convert.ToBoolean(CommonHelper.GetConfigParameter("APPrDisplayEmployeesDependOnMangers").ConfigValue) && !(showAllEmployee ?? false))
            {
                var employeeIdzByEvaluationType =
                    _employeeEvaluationAppService.GetEmployeeIdzByEvaluationType(evaluationTypeCode.GetValueOrDefault(),
                        evaluationPeriodCode.GetValueOrDefault());

                // Narrows the type's employee IDs relative to the current user's employee code and
                // country; a user without an employee code is passed as 0.
                var managersByEmployeeToEvaluate = employeeRepository.GetTargetEmployeeForEvaluation(employeeIdzByEvaluationType, 1, CurrentUser.EmployeeCode.GetValueOrDefault(), null, CurrentCountry, null, null);

                var managersCodes = managersByEmployeeToEvaluate.Select(x => x.EmployeeCode).ToList();

                // This branch skips the permission-10048 and department-manager checks below, and
                // filters by both the chosen department code and the manager-derived employee
                // codes.
                var model = _employeeEvaluationAppService.GetEmployeeEvaluationStatusLst(isPending,
                    evaluationTypeCode.GetValueOrDefault(), CurrentLanguage,
                    evaluationPeriodCode.GetValueOrDefault(), departmentCode, managersCodes,blockEvaluateStatus, evaluateStatus, locationCode);
                return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);


            }
            #endregion



            // Fallback branch: the user must be a department manager or hold permission 10048,
            // otherwise an empty list is returned.
            var hasAllEmployeesPermission = CheckAuthorization(10048);

            if (!employeeRepository.IsDepartmentManager(CurrentUser.EmployeeCode.GetValueOrDefault()) &&
                !hasAllEmployeesPermission)
            {
                return Json(new List<EmployeeEvaluationModel>(), JsonRequestBehavior.AllowGet);
            }


            var depsString = departmentCode;
            // With no department chosen, the filter becomes a comma-separated list of codes, for
            // example departments 3, 7 and 12 give "3,7,12". The list covers all departments when
            // showAllEmployee is true, otherwise the departments the repository returns for the
            // user's departments and employee code.
            if (string.IsNullOrEmpty(departmentCode))
            {
                var departmentRepository = new DepartmentRepository(ConnectionString, CurrentLanguage);

                List<DepartmentModel> dept;

                if (showAllEmployee == true)
                {

                    dept = departmentRepository.GetAllDepartments(); 
                }
                else
                {
                    dept = departmentRepository.GetUserDepartmentsByManagerCode(CurrentUser.UserDepartments,
                        CurrentUser.EmployeeCode.GetValueOrDefault());
                }

                depsString = string.Join(",", dept.Select(s => s.DepartmentCode).ToList());

            }
          

            // Null is passed for the employee-code list, so here only the department string scopes
            // the rows.
            var datamodel = _employeeEvaluationAppService.GetEmployeeEvaluationStatusLst(isPending, evaluationTypeCode.GetValueOrDefault(), CurrentLanguage,
                                                  evaluationPeriodCode.GetValueOrDefault(), depsString,null, blockEvaluateStatus, evaluateStatus, locationCode);
            return Json(datamodel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// JsonFilter binds the posted JSON for lstEmployeeEvaluation as a list of evaluation
        /// record IDs.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstEmployeeEvaluation", JsonDataType = typeof(List<int>))]
        public ActionResult Save(List<int> lstEmployeeEvaluation)
        {
            if (!CheckAuthorization(10039))
            {
                return View(UnAuthorized);
            }
            // The check covers the whole batch before any update, so a single failing record stops
            // every change.
            var employeeIsHaveEvaluation = _employeeEvaluationAppService.EmployeeIsHaveEvaluation(lstEmployeeEvaluation);
            if (!employeeIsHaveEvaluation)
            {
                return Json(new EditResultModel<bool, string>(false, EmployeeEvaluationRes.MsgShouldBeEvaluateAllEmployee));
            }

            // Read once per request and passed to each update, where it decides whether the
            // service calculates the evaluation from weighted elements.
            var enableCalculateEvaluationbyWeightedElementes =
                Convert.ToBoolean(CommonHelper.GetConfigParameter("APPrCalcEvaluationByWeightElements").ConfigValue);

            // One client-local timestamp and its Hijri conversion are shared by every record in
            // the batch, so all carry identical modification times.
            var date = GetClientDateTime(DateTime.UtcNow);
            DateTime recordTime = date;

            var converttedDate = DateUtilities.ConvertDateToHijri(date);
            int rowAffected = 0;
            foreach (var item in lstEmployeeEvaluation)
            {
                var empEvluationModel = _employeeEvaluationAppService.GetById(item);
                // Loaded by a separate GetById call before the working record's fields are set, so
                // the log receives a record read before the update.
                var oldEntity = AppSettings.AuditingDataEnabled ? _employeeEvaluationAppService.GetById(item) : null;
                empEvluationModel.ModifiedBy = CurrentUser.UserCode;
                empEvluationModel.ModificationDate = recordTime;
                empEvluationModel.ModificationDateHijri = converttedDate;
                empEvluationModel.Status = 1;


                // The update returns an affected-row count, which is summed for the overall
                // result. Audit logging happens only for records whose update reported changed
                // rows and only when auditing is enabled.
                var actionResult = _employeeEvaluationAppService.UpdateEmployeeEvaluationStatus(empEvluationModel, enableCalculateEvaluationbyWeightedElementes);
                rowAffected += actionResult;
                if (actionResult > 0 && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(oldEntity, empEvluationModel);

                }
            }

            bool isSuccess = false;
            string Result = "";
            // Success needs just one changed row across the batch, so partial failures still
            // report SaveSuccess.
            if (rowAffected > 0)
            {
                isSuccess = true;
                Result = ValidationMessageRes.SaveSuccess;
            }
            else
            {
                Result = ValidationMessageRes.SaveFailed;
            }

            var model = new EditResultModel<bool, string>(isSuccess, Result);

            return Json(model);
        }

        /// <summary>
        /// Binds full domain records, but only EmployeeEvaluationCode and BlockEvaluate are read
        /// from them.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstEmployeeEvaluation", JsonDataType = typeof(List<Domain.Appraisal.DomainModels.EmployeeEvaluation>))]
        public ActionResult Calculation(List<Domain.Appraisal.DomainModels.EmployeeEvaluation> lstEmployeeEvaluation, int evaluationTypeCode, int evaluationPeriodCode)
        {

            if (!CheckAuthorization(10040))
            {
                return View(UnAuthorized);
            }


             // Only records flagged for blocking must already have an evaluation; unflagged ones
             // are not checked.
             var lstEmployeeIdzToCheckEvaluation = lstEmployeeEvaluation.Where(x => x.BlockEvaluate == true).Select(x => x.EmployeeEvaluationCode).ToList();

            var employeeIsHaveEvaluation = _employeeEvaluationAppService.EmployeeIsHaveEvaluation(lstEmployeeIdzToCheckEvaluation);

            if (!employeeIsHaveEvaluation)
            {
                return Json(new EditResultModel<bool, string>(false, EmployeeEvaluationRes.MsgShouldBeEvaluateAllEmployeeBeforBlockEvaluate));
            }

            var date = GetClientDateTime(DateTime.UtcNow);
            DateTime recordTime = date;
            var converttedDate = DateUtilities.ConvertDateToHijri(date);

            var enableCalculateEvaluationbyWeightedElementes =
               Convert.ToBoolean(CommonHelper.GetConfigParameter("APPrCalcEvaluationByWeightElements").ConfigValue);

            int rowAffected = 0;
            #region Calculate Appraisal 
             

            // Built with Arabic language and the application time zone regardless of the current
            // user's language.
            var appraisalHelper = new EvaluationRepositry(ConnectionString, Languages.Arabic, AppSettings.TimeZoneInfo, "");


            var lstEmployeeIdz = lstEmployeeEvaluation.Select(x => x.EmployeeEvaluationCode).ToList();

            // Incentive calculation, then attendance processing, run for every posted record,
            // blocked or not, before any status update; their outcomes are not checked here.
            appraisalHelper.CalcStaffIncentiveByEvaluationPeriodCode(lstEmployeeIdz, evaluationTypeCode, evaluationPeriodCode);

            appraisalHelper.ProcessAttendanceByEvaluationPeriodCode(lstEmployeeIdz, evaluationTypeCode, evaluationPeriodCode);

            #endregion
            #region Save Evaluation Grades and Block the Evaluation
            foreach (var item in lstEmployeeEvaluation)
            {
                var record = _employeeEvaluationAppService.GetById(item.EmployeeEvaluationCode);

                record.ModifiedBy = CurrentUser.UserCode;
                record.ModificationDate = recordTime;
                record.ModificationDateHijri = converttedDate;
                // Status is reset to 0, and BlockEvaluate is copied from the posted item, so an
                // unflagged record is saved as unblocked. This path writes no audit log.
                record.Status = 0;
                record.BlockEvaluate = item.BlockEvaluate;


                var updateResult = _employeeEvaluationAppService.UpdateEmployeeEvaluationStatus(record, enableCalculateEvaluationbyWeightedElementes);
                rowAffected += updateResult;
            }

            #endregion Save Evaluation Grades and Block the Evaluation

            bool isSuccess = false;
            string Result = "";
            if (rowAffected > 0)
            {
                isSuccess = true;
                Result = ValidationMessageRes.SaveSuccess;
            }
            else
            {
                Result = ValidationMessageRes.SaveFailed;
            }
            var model = new EditResultModel<bool, string>(isSuccess, Result);

            return Json(model);
        }


        /// <summary>
        /// Request, user code and connection strings are captured into locals on the request
        /// thread, so the background work uses the values current when logging was requested.
        /// </summary>
        private void LogDataSave(EmployeeEvaluationModel oldEntity, EmployeeEvaluationModel newEntity)
        {
            var request = HttpContext.Request;

            var currentUserCode = CurrentUser.UserCode;

            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                var lstLogs = new List<LoggingModel>();

                string RemarkArabic = $"تعديل حالة تقيم الموظف";

                string RemarkEnglish = $"Updating Employee Evaluation Status";

                lstLogs.Add(new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = RemarkEnglish,
                    RemarksAr = RemarkArabic,
                    AuditType = AuditTypes.EmployeeEvaluationStatusUpdate
                });

                this.LogAsync(request, currentUserCode, SystemMenus.EmployeeEvaluationStatus, lstLogs, connectionString, loggingConnectionString, null);
            }));
            // A background thread does not keep the process alive, and the calling action returns
            // without waiting for the log to be written.
            thread.IsBackground = true;
            thread.Start();
        }


        #region Category Details
        public ActionResult CategoryDetails(int employeeEvaluationCode, int employeeCode)
        {
            // Uses the same permission as Index, so anyone who can open the list can open a
            // record's category details.
            if (!CheckAuthorization(10038))
            {
                return View(UnAuthorized);
            }
            var AppraiserData = _employeeEvaluationAppService.GetemployeeEvaluationCategory(employeeEvaluationCode, CurrentLanguage, employeeCode);

            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeCode = employeeCode;
            var employeeName = employeeRepository.GetEmployeeName(employeeCode);
            // The displayed name follows the current language: Arabic_Name for Arabic, Name
            // otherwise.
            ViewBag.EmployeeName = CurrentLanguage == Languages.Arabic ? employeeName.Arabic_Name : employeeName.Name;
            // AJAX requests get the partial view, for loading into a window or panel; direct
            // navigation gets the full view with the same model.
            if (Request.IsAjaxRequest())
            {
                return PartialView(AppraiserData);
            }
            return View(AppraiserData);
        }
        #endregion

        #region Evaluation Status Report
        /// <summary>
        /// Parameters arrive encrypted in the URL and are decrypted, then parsed: the type code as
        /// int, the period and location as long. A malformed value makes Convert throw. Location is
        /// optional and stays unset in ViewBag when empty.
        /// </summary>
        public ActionResult EvaluationStatusReport(string evaluationTypeCode, string evaluationPeriod, string locationCode)
        {
            ViewBag.EvaluationTypeCode = Convert.ToInt32(EncryptionManager.DecryptUrl(evaluationTypeCode));
            ViewBag.EvaluationPeriod = Convert.ToInt64(EncryptionManager.DecryptUrl(evaluationPeriod));
            if (!string.IsNullOrEmpty(locationCode))
                ViewBag.LocationCode = Convert.ToInt64(EncryptionManager.DecryptUrl(locationCode));

            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }
        #endregion


        #region Performance Final Appraisal Report
        /// <summary>
        /// Unlike the status report, these values arrive as plain integers and are handed to the
        /// view unchanged.
        /// </summary>
        public ActionResult PerformanceFinalAppraisalReport(int evaluationTypeCode, int evaluationPeriod, int employeeCode)
        {
            ViewBag.EvaluationTypeCode = evaluationTypeCode;
            ViewBag.EvaluationPeriod = evaluationPeriod;
            ViewBag.EmployeeCode = employeeCode;

            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }

            return View();
        }
        #endregion
    }
}
