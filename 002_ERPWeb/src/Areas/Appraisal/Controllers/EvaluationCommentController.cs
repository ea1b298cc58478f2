/*
 * Lets a privileged user review comments on evaluation items for an evaluation type and period,
 * optionally narrowed by employee and department. The user can also toggle whether each comment is
 * shown to the employee. The read first resolves the evaluation category codes through the
 * evaluation service, then loads the comments of those categories. Save reloads each posted
 * comment, copies only its show-to-employee flag and updates it. With auditing on, it logs before
 * and after snapshots from a background thread.
 */
using BLL.Base;
using BLL.Common;
using BLL.Appraisal;
using ERPWeb.Controllers;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class EvaluationCommentController : BaseController
    {
        #region Fields
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        private readonly IEmployeeEvaluationItemAppService _employeeEvaluationItemAppService;
        #endregion

        #region Constructor
        public EvaluationCommentController(IEmployeeEvaluationAppService employeeEvaluationAppService, IEmployeeEvaluationItemAppService employeeEvaluationItemAppService)
        {
            _employeeEvaluationAppService = employeeEvaluationAppService;
            _employeeEvaluationItemAppService = employeeEvaluationItemAppService; ;
        }
        #endregion

        #region Index
        [Audit]
        public ActionResult Index()
        {

            if (!CheckAuthorization((int)AppraisalPrivileges.EvaluationItemComment))
                return View(UnAuthorized);
            return View();
        }
        #endregion

        #region Reads
        /// <summary>
        /// Both type and period are required. If either is missing the grid gets an empty list.
        /// </summary>
        public ActionResult EvaluationItemComment_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode, int? evaluationPeriodCode, int? employeeId, string departmentCode)
        {
            if (evaluationPeriodCode == null || evaluationTypeCode == null)
                return Json(new List<EvaluationItemCommentModel>(), JsonRequestBehavior.AllowGet);

            PositionsAppraisalElementSrch search = new PositionsAppraisalElementSrch();
            search.EvaluationTypeCode = evaluationTypeCode.GetValueOrDefault();
            search.EvaluationPeriodCode = evaluationPeriodCode.GetValueOrDefault();
            // employeeId is passed through unchanged, including null.
            search.EmployeeIdNull = employeeId;

            List<int> evaluationCategoryCodes = _employeeEvaluationAppService.GetAllemployeeEvaluationCategories(search);

            // departmentCode and employeeId go straight to the comment query together with the
            // category codes resolved above.
            List<EvaluationItemCommentModel> employeeEvaluationCommentLst = _employeeEvaluationItemAppService.
                                                                            GetEmployeeEvaluationCommentLst(evaluationCategoryCodes,
                                                                                                            employeeId,
                                                                                                            departmentCode,
                                                                                                            CurrentLanguage);

            return Json(employeeEvaluationCommentLst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save
        [HttpPost]
        [JsonFilter(Param = "evaluationItemCommentLst", JsonDataType = typeof(List<EvaluationItemCommentModel>))]
        public ActionResult Save(List<EvaluationItemCommentModel> evaluationItemCommentLst)
        {
            // Without the edit privilege the UnAuthorized view is returned, not JSON.
            if (!CheckAuthorization((int)AppraisalPrivileges.EditEvaluationItemComment))
                return View(UnAuthorized);
            try
            {
                bool success = false;
                string message = string.Empty;
                int returnValue = 0;

                // Only EvaluationItemCommentCode and IsShowForEmployee of each posted row are
                // used. The stored record is reloaded and only the flag is copied, so other posted
                // fields have no effect. An empty list skips the loop and returns success false
                // with no message text.
                foreach (var entitie in evaluationItemCommentLst)
                {
                    EvaluationItemCommentModel oldEntitie = null;

                    var entity = _employeeEvaluationItemAppService.GetEvaluationCommentByCode(entitie.EvaluationItemCommentCode.GetValueOrDefault());

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // A separate read taken before the flag is changed serves as the audit
                        // snapshot.
                        oldEntitie = _employeeEvaluationItemAppService.GetEvaluationCommentByCode(entitie.EvaluationItemCommentCode.GetValueOrDefault());
                    }

                    entity.IsShowForEmployee = entitie.IsShowForEmployee;

                    // returnValue accumulates across rows, and success and message are set after
                    // each row. If row 1 returns 1 and row 2 returns 0, the total is 1, so the
                    // final response reports success.
                    returnValue += _employeeEvaluationItemAppService.UpdateComment(entity);
                    if (returnValue > 0)
                    {
                        success = true;
                        message = ValidationMessageRes.SaveSuccess;
                        if (AppSettings.AuditingDataEnabled)
                        {
                            EvaluationItemCommentModel newEntitie = _employeeEvaluationItemAppService.GetEvaluationCommentByCode(entitie.EvaluationItemCommentCode.GetValueOrDefault());
                            LogDataSave(oldEntitie, newEntitie);
                        }
                    }
                    else
                    {
                        success = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                }
                return Json(new
                {
                    success = success,
                    message = message,
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Evaluation Item Comment Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError,
            });
        }
        /// <summary>
        /// Writes two entries sharing the same remarks: an Insert entry with the new snapshot and a
        /// Delete entry with the old one. Request data is copied to locals first, so the thread
        /// never reads controller state.
        /// </summary>
        private void LogDataSave(EvaluationItemCommentModel oldEntitie, EvaluationItemCommentModel newEntitie)
        {
            HttpRequestBase httpRequestBase = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread workerThread = new Thread(delegate (object t)
            {
                List<LoggingModel> logModels = new List<LoggingModel>();

                var remarks = "Saving Evaluation Item Comment Model";
                var remarksAr = "حفظ عرض ملاحظات الموظف";
                logModels.Add(new LoggingModel()
                {
                    NewEntity = newEntitie,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Insert,
                });

                logModels.Add(new LoggingModel()
                {
                    OldEntity = oldEntitie,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete,
                });
                LogAsync(httpRequestBase, userCode, SystemMenus.EvaluationItemComment, logModels, connectionString, loggingConnectionString);
            });
            workerThread.IsBackground = true;
            workerThread.Start();

        }

        #endregion
        #region Helper
        #endregion
    }
}
