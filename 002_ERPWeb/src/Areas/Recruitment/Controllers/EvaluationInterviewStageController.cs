/*
 * Manages the evaluation parameters attached to a personal interview stage. Index decodes an
 * encrypted stage id and loads the stage name and parameter types. Two Read actions feed Kendo
 * grids: one gets rows from the stage service, the other from the evaluation-parameter service.
 * Save (GET) opens the entry form for a stage, Save (POST) inserts a list of rows, and Delete
 * removes one row. Each write checks a privilege first and judges success by the service's
 * OperationResult right after the call. When auditing is enabled, audit records are written on a
 * background thread so the response does not wait for them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.Recruitment;
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Common;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class EvaluationInterviewStageController : BaseController
    {

        /// <summary>
        /// This stage service does both the stage lookups and the insert and delete of evaluation
        /// rows. Its OperationResult is read right after each write to decide success.
        /// </summary>
        private readonly IPersonalInterviewStagesService _jobApplyStepsService;
        private readonly IEvaluationParameterService _evaluationParameterService;

        public EvaluationInterviewStageController(IPersonalInterviewStagesService jobApplyStepsService,
            IEvaluationParameterService evaluationParameterService)
        {
            _jobApplyStepsService = jobApplyStepsService;
            _evaluationParameterService = evaluationParameterService;
        }

        [Audit]
        public ActionResult Index(string strId)
        {
            RecruitmentPrivileges? privilege = RecruitmentPrivileges.ViewEvaluationInterviewStage;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            // Starting at 0 and mapping 0 to null leaves the view with no stage selected when
            // strId is absent or decrypts to 0. For example, with no strId the code stays 0,
            // becomes null, and the name lookup below is asked for stage 0.
            int? personalInterviewStageCode = 0; 
            if (!String.IsNullOrEmpty(strId))
                personalInterviewStageCode = GetDecryptedParam(strId);
            personalInterviewStageCode = personalInterviewStageCode == 0 ? null : personalInterviewStageCode;

            ViewBag.PersonalInterviewStageCode = personalInterviewStageCode;
            ViewBag.personalInterviewStageName = _jobApplyStepsService.GetPersonalInterviewStageName(personalInterviewStageCode ?? 0, CurrentLanguage);
            // Parameter types are loaded for the view; both Read actions accept an optional
            // parameterTypeCode.
            ViewBag.ParameterTypes =  _evaluationParameterService.GetParameterType();
            return View();
        }

        /// <summary>
        /// Returns the evaluation rows for the given stage, optionally narrowed by parameter type,
        /// shaped by Kendo for the grid's paging, sorting and filtering.
        /// </summary>
        public ActionResult EvaluationInterview_Read([DataSourceRequest] DataSourceRequest request,
           int? parameterTypeCode,int personalInterviewStageCode)
        {
            List<EvaluationParameterModel> evaluationInterviewStageModels = _jobApplyStepsService.GetEvaluationInterviewStage(CurrentLanguage, parameterTypeCode, personalInterviewStageCode);
            return Json(evaluationInterviewStageModels.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Takes the same inputs as EvaluationInterview_Read, but the rows come from
        /// IEvaluationParameterService instead of the stage service.
        /// </summary>
        public ActionResult EvaluationInterviewTemplate_Read([DataSourceRequest] DataSourceRequest request, int? parameterTypeCode, int personalInterviewStageCode)
        {
            var interviewTemplateModel = _evaluationParameterService.GetEvaluationParameterForInterviewStage(CurrentLanguage, parameterTypeCode, personalInterviewStageCode);
            return Json(interviewTemplateModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the entry form, whose new model carries only the stage code taken from id.
        /// Parameter types are reloaded for the form, and Ajax callers get a partial view.
        /// </summary>
        public ActionResult Save(int id)
        {
            RecruitmentPrivileges? privilege = RecruitmentPrivileges.CreateEvaluationInterviewStage;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            var model = new EvaluationInterviewStageModel();
            model.PersonalInterviewStageCode = id;
            ViewBag.ParameterTypes = _evaluationParameterService.GetParameterType();
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }


        /// <summary>
        /// JsonFilter binds the JSON request data to lstEvaluationInterviewStage as a
        /// List&lt;EvaluationInterviewStageModel&gt;.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstEvaluationInterviewStage", JsonDataType = typeof(List<EvaluationInterviewStageModel>))]
        public ActionResult Save(List<EvaluationInterviewStageModel> lstEvaluationInterviewStage)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.EditEvaluationInterviewStage))
                return View(UnAuthorized);
            try
            {
                List<int> evaluationInterviewStageCodes;
                // The service fills evaluationInterviewStageCodes with codes that are used below
                // only to reload the saved rows for auditing.
                _jobApplyStepsService.AddLstEvaluationInterview(lstEvaluationInterviewStage, out evaluationInterviewStageCodes);

                bool success;
                string message;
                // Success comes from the OperationResult set by the call above, so this check must
                // stay directly after AddLstEvaluationInterview. A value of 0 or less reports
                // SaveFailed.
                if (_jobApplyStepsService.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The rows are read back by code so the audit records what the service
                        // returns for them, not the posted models.
                        var newEntity = _jobApplyStepsService.GetByIdz(evaluationInterviewStageCodes);
                        LogDataSave(newEntity);
                    }
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new AjaxResult<bool, string>(success, message));
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so control falls through to the
                // GeneralError result and the client always receives an AjaxResult.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Evaluation Interview Stage Error");
            }
            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Builds one Insert audit entry per saved row, with no old entity, and hands the list to
        /// LogAsync on a separate thread.
        /// </summary>
        private void LogDataSave(List<EvaluationInterviewStageModel> newEntityLst)
        {

            // The request, user code and both connection strings are read here, before the thread
            // starts, and the delegate captures these locals for later use.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var conString = ConnectionString;
            var logconString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart(delegate
            {
                List<LoggingModel> lVM = new List<LoggingModel>();


                foreach (var _newEntity in newEntityLst)
                {
                    lVM.Add(new LoggingModel
                    {
                        OldEntity = null,
                        NewEntity = _newEntity,
                        Remarks = "Inserting Evaluation Interview Stage ",
                        RemarksAr = "إضافة  عناصر تقيم لمراحل التقدم للوظيفة ",
                        AuditType = AuditTypes.Insert
                    });
                }
                LogAsync(request, userCode, SystemMenus.ManagePersonalInterviewSteps, lVM, conString, logconString);
            }));
            // A background thread does not keep the process alive. It is started and never joined,
            // so the action returns without waiting for the log write.
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// Deletes one evaluation row by id. When auditing is on, the row is loaded before removal
        /// so the audit can record what was removed.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.DeleteEvaluationInterviewStage))
                return View(UnAuthorized);
            // Get the Old Model for Audit
            EvaluationInterviewStageModel oldEntity = null;

            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = _jobApplyStepsService.GetEvaluationInterviewStageId(id);
            }
            try
            {
                _jobApplyStepsService.RemoveEvaluationInterviewStage(id);

                bool success;
                string message;
                if (_jobApplyStepsService.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // Only a successful delete is audited; oldEntity is null whenever auditing is off,
                // and this branch is then skipped.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new AjaxResult<bool, string>(success, message));
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Evaluation Interview Error");
            }
            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Writes a single Delete audit entry with the old row and no new entity, using the same
        /// background-thread pattern as LogDataSave.
        /// </summary>
        private void LogDataDelete(EvaluationInterviewStageModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var conString = ConnectionString;
            var logconString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart(delegate
            {
                string remarks = "Removing Evaluation Interview Stage  ";
                string remarksAr = "حذف عناصر تقيم لمراحل التقدم للوظيفة ";
                List<LoggingModel> lVM = new List<LoggingModel>();
                lVM.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(request, userCode, SystemMenus.ManagePersonalInterviewSteps, lVM, conString, logconString);
            }));
            thread.IsBackground = true;
            thread.Start();
        }


    }
}
