/*
 * MVC controller for bulk maintenance of employee evaluation records. It lists evaluations for a
 * chosen type and period and lets the user reassign their division, department and section. It
 * also deletes evaluation data and runs a service-side update for one type and period. Save and
 * DeleteEvaluation receive a JSON list bound through JsonFilter, load the stored records through
 * the employee-evaluation service, and write through the update-evaluation service. With data
 * auditing enabled, snapshots from before and after a change go to a background thread, which logs
 * them under the SalaryIncrementUpdate menu.
 */
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Attendance;
using Models.Attendance.Resources;
using Models.Appraisal.Resources;
using Models.Appraisal;
using Models.Base.Resources;
using ERPWeb.Controllers;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class UpdateEvaluationDataController : BaseController
    {
        /// <summary>
        /// Reads evaluation data for the grid, saves reassigned records, deletes evaluation data
        /// and its items, and runs the bulk update.
        /// </summary>
        private readonly IUpdateEvaluationDataService _updateEvaluationDataService;
        /// <summary>
        /// Loads stored evaluation records by a list of codes, both for editing and for audit
        /// snapshots.
        /// </summary>
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;

        public UpdateEvaluationDataController(IUpdateEvaluationDataService updateEvaluationDataService, IEmployeeEvaluationAppService employeeEvaluationAppService)
        {
            _updateEvaluationDataService = updateEvaluationDataService;
            _employeeEvaluationAppService = employeeEvaluationAppService;
        }

        /// <summary>
        /// Loads every division, department and section in the current language into ViewBag so the
        /// view can offer them as choices.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewEvaluationUpdateData))
            {
                return View(UnAuthorized);
            }
            var model = new DivisionRepository(ConnectionString, CurrentLanguage);
            ViewBag.AllDivision = model.GetAllDivisions();
            var departmentModel = new DepartmentRepository(ConnectionString, CurrentLanguage);
            ViewBag.departmentModel = departmentModel.GetAllDepartments();
            var sectionModel = new SectionRepository(ConnectionString, CurrentLanguage);
            ViewBag.AllSection = sectionModel.GetAllSections();

            return View();
        }



        public ActionResult UpdateEvaluationData_Read([DataSourceRequest]DataSourceRequest request, PositionsAppraisalElementSrch srch)
        {

            if (!CheckAuthorization((int)AppraisalPrivileges.ViewEvaluationUpdateData)) return View(UnAuthorized);
            // Until a type or a period is chosen (both codes 0), it skips the query and returns an
            // empty JSON array.
            if (srch.EvaluationTypeCode == 0 && srch.EvaluationPeriodCode == 0) return Json(new List<EmployeeEvaluationModel>(), JsonRequestBehavior.AllowGet);
            var data = _updateEvaluationDataService.GetUpdateEvaluationData(srch, CurrentLanguage);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the list the
            // service returned.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }



        [HttpPost]
        [JsonFilter(Param = "lstEmployees", JsonDataType = typeof(List<EmployeeEvaluationModel>))]
        public ActionResult Save(List<EmployeeEvaluationModel> lstEmployees)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ModifyEvaluationUpdateData)) return View(UnAuthorized);


            try
            {

                // Collects the posted evaluation codes. For example, posted rows with codes 5 and
                // 9 load exactly those two stored records, and every later read uses the same
                // list.
                var entityLst = lstEmployees.Select(x => x.EmployeeEvaluationCode).ToList();
                var employeeEvaluationLst = _employeeEvaluationAppService.GetByIdz(entityLst);
                // A single client-local time, and its Hijri conversion, stamp every record in this
                // batch.
                var clientTime = GetClientDateTime(DateTime.UtcNow);
                var hijriDate = DateUtilities.ConvertDateToHijri(clientTime);

                List<EmployeeEvaluationModel> newEntityLst = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // A separate read taken before the edits below. It serves as the audit's
                    // before-state even though the variable is named as new.
                    newEntityLst = _employeeEvaluationAppService.GetByIdz(entityLst);
                }

                // Only the division, department and section come from the posted row matched by
                // code. Every other field keeps its stored value, and the modification stamps are
                // overwritten.
                employeeEvaluationLst.ForEach(p =>
                {
                    var upadateDDD = lstEmployees.Where(w => w.EmployeeEvaluationCode == p.EmployeeEvaluationCode).FirstOrDefault();

                    p.ModifiedBy = CurrentUser.UserCode;
                    p.ModificationDate = clientTime;
                    p.ModificationDateHijri = hijriDate;
                    p.DivisionCode = upadateDDD.DivisionCode;
                    p.DepartmentCode = upadateDDD.DepartmentCode;
                    p.SectionCode = upadateDDD.SectionCode;
                    p.EmployeeEvaluationCategories = null;

                });

                // From here on the name refers to the stored, updated records, so the delete loop
                // below walks those rather than the posted rows.
                lstEmployees = employeeEvaluationLst;

                var result = _updateEvaluationDataService.Save(employeeEvaluationLst);
                var isSuccessResult = result > 0;
                // The after-state is re-read by the same codes and paired with the earlier
                // snapshot for the audit.
                if (isSuccessResult && AppSettings.AuditingDataEnabled)
                {
                    var newEntityData = _employeeEvaluationAppService.GetByIdz(entityLst);
                    LogDataSave(newEntityLst, newEntityData);
                }
                if (isSuccessResult)
                {
                    // After a successful save, DeleteEvaluation runs for every saved record. Its
                    // return values are not checked, and none of these deletions is audited.
                    foreach (var EvaluationDataUpdated in lstEmployees)
                    {
                        _updateEvaluationDataService.DeleteEvaluation(EvaluationDataUpdated.EmployeeEvaluationCode);
                    }
                }

                var message = isSuccessResult ? EmployeeEvaluationRes.EvaluationDateHasBeenUpdatedSuccessfullyMsg : ValidationMessageRes.SaveFailed;

                return Json(new { Success = isSuccessResult, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save UpdateE valuation Data Error");
            }

            var errorMsg = ValidationMessageRes.GeneralError;
            return Json(new { Success = false, Message = errorMsg });
        }

        /// <summary>
        /// Writes one Update entry per re-read record, paired by evaluation code with its
        /// before-snapshot. A record with no match gets a null old entity from FirstOrDefault.
        /// </summary>
        private void LogDataSave(List<EmployeeEvaluationModel> oldEntityLst, List<EmployeeEvaluationModel> newEntityLst)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // Context values are captured above on the request thread, and the entries are built
            // and sent by a background thread that does not block shutdown.
            var thread = new Thread(t =>
            {
                List<LoggingModel> logModel = new List<LoggingModel>();
                var remarksEn = "Updating Employee Evaluation";
                var remarksAr = "تعديل تقيم الموظف";
                foreach (var newEntity in newEntityLst)
                {
                    var oldEntity = oldEntityLst.Where(x => x.EmployeeEvaluationCode == newEntity.EmployeeEvaluationCode).FirstOrDefault();
                    logModel.Add(new LoggingModel() { NewEntity = newEntity, OldEntity = oldEntity, Remarks = remarksEn, RemarksAr = remarksAr, AuditType = AuditTypes.Update });

                }

                LogAsync(request, currentUserCode, SystemMenus.SalaryIncrementUpdate, logModel, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }










        /// <summary>
        /// Handles each posted employee in turn. With auditing on, it snapshots that evaluation's
        /// items before the delete and logs them only when the delete reports more than zero rows.
        /// The success message is returned once the loop finishes without an exception, whatever
        /// each delete returned.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstEmployees", JsonDataType = typeof(List<EmployeeEvaluationModel>))]
        public ActionResult DeleteEvaluation(List<EmployeeEvaluationModel> lstEmployees)
        {

            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteEvaluationUpdateData))
            {
                return View(UnAuthorized);
            }

            try
            {
                foreach (var employeeEvaluationModel in lstEmployees)
                {
                    List<EmployeeEvaluationItemModel> oldEntityList = null;
                    // A missing evaluation code is passed to the item lookup as 0 through
                    // GetValueOrDefault.
                    if (AppSettings.AuditingDataEnabled) oldEntityList = _updateEvaluationDataService.GetEmployeeEvaluationItem(employeeEvaluationModel.EmployeeEvaluationCode.GetValueOrDefault());
                    var result = _updateEvaluationDataService.DeleteEvaluation(employeeEvaluationModel.EmployeeEvaluationCode);

                    if (result > 0 && AppSettings.AuditingDataEnabled)
                        LogDataDelete(oldEntityList);
                }

                var message = EmployeeEvaluationRes.EvaluationDataHasBeenDeletedSuccessfullyMsg;
                return Json(new { Success = true, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Delete Evaluation Data Error");
            }

            var errorMsg = ValidationMessageRes.GeneralError;
            return Json(new { Success = false, Message = errorMsg });
        }

        /// <summary>
        /// Writes one Delete entry per evaluation item removed, each holding only its old values.
        /// </summary>
        private void LogDataDelete(List<EmployeeEvaluationItemModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var remarksEn = "Removing Employee Evaluation";
                var remarksAr = "حذف تقيم الموظف";
                List<LoggingModel> logModel = new List<LoggingModel>();
                foreach (var oldEntity in oldEntityLst)
                {
                    logModel.Add(new LoggingModel() { OldEntity = oldEntity, Remarks = remarksEn, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                }

                LogAsync(request, currentUserCode, SystemMenus.SalaryIncrementUpdate, logModel, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }





        /// <summary>
        /// Hands the connection string, type code and period code to the service, which performs
        /// the update. Success is reported whenever the call returns without throwing.
        /// </summary>
        public ActionResult UpdateEmployeeEvaluation(int evaluationTypeCode, int evaluationPeriodCode)
        {

            if (!CheckAuthorization((int)AppraisalPrivileges.UpdateEmployeeEvaluation))
            {
                return View(UnAuthorized);
            }

            try
            {
                _updateEvaluationDataService.UpdateEmployeeEvaluation(ConnectionString, evaluationTypeCode, evaluationPeriodCode);
                return Json(new { Success = true, Message = EmployeeEvaluationRes.InformationUpdatedMsg });
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the generic error JSON below is returned instead.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Update Evaluation Data Error");
            }

            var errorMsg = ValidationMessageRes.GeneralError;
            return Json(new { Success = false, Message = errorMsg });

        }
    }
}
