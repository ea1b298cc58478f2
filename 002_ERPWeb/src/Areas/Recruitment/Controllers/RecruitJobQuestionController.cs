/*
 * Serves the screens for managing the questions attached to a recruitment job. It renders the
 * index page, feeds two Kendo grids (the job's questions and the templates available to it), saves
 * a batch of questions, deletes one, and loads or saves the answer settings of a single question.
 * Every read and write goes through the injected recruitment API service. Each service reply
 * carries IsSucceded, Response and Message, and the controller turns that reply into a view, a
 * grid result or a success/Message JSON object. Editing an answer follows one path: check whether
 * the job already has its own answer, then let a per-type helper build the model.
 */
namespace ERPWeb.Areas.Recruitment.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;
    using AutoMapper;
    using BLL.Base;
    using ERPWeb.Areas.Recruitment.IServices;
    using ERPWeb.Controllers;
    using global::Models.Base;
    using global::Models.Recruitment;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using SST.Integration.Dto;
    using SSTArchitectureBase.Paging;
    using Resources = global::Models.Base.Resources;

    public class RecruitJobQuestionController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and shared by every action; no action touches data by any
        /// other route.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService;

        public RecruitJobQuestionController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }

        #region Views

        /// <summary>
        /// Show Index.
        /// </summary>
        /// <returns></returns>
        [Audit()]
        public async Task<ActionResult> Index(int recruitJobCode)
        {
            // The privilege is checked before any service call, so an unauthorized user never
            // triggers the position or submission lookups.
            if (!CheckAuthorization((int)RecruitmentPrivileges.ShowRecruitJobQuestion))
            {
                return View(UnAuthorized);
            }

            // The job code goes to the view along with the position name and the submission flag
            // set below.
            this.ViewBag.RecruitJobCode = recruitJobCode;

            var recruitJobPositionNameResponse = await _recruitmentService.GetRecruitJobPositionName(recruitJobCode);

            // If the lookup fails, the name falls back to an empty string, so the page still
            // renders without a position title.
            this.ViewBag.PositionName = recruitJobPositionNameResponse.IsSucceded ? recruitJobPositionNameResponse.Response : string.Empty;

            var isRecJobSubmitedInApplyForJobResponse = await _recruitmentService.IsRecJobSubmitedInApplyForJob(recruitJobCode);
            // Both conditions must hold for the flag to be true; a failed call counts as "not
            // submitted".
            this.ViewBag.IsRecJobSubmitedInApplyForJob = isRecJobSubmitedInApplyForJobResponse.IsSucceded && isRecJobSubmitedInApplyForJobResponse.Response;

            return View();
        }

        /// <summary>
        /// Grid read for the job's questions. Paging is pushed to the service, and a null
        /// jobQuestionTypeCode is passed through unchanged into the search.
        /// </summary>
        public async Task<ActionResult> RecruitJobQuestion_Read(
            [DataSourceRequest()] DataSourceRequest request,
            int? jobQuestionTypeCode,
            int recruitJobCode)
        {
            // The Kendo request is turned into the service's paging request by the base helper, so
            // the service returns only the requested page.
            var search = new RecruitJobQuestionSearch
            {
                QuestionTypeCode = jobQuestionTypeCode,
                RecruitJobCode = recruitJobCode,
                PagingRequest = ConvertDataSourceRequestToPagingRequest(request)
            };

            var response = await _recruitmentService.GetRecruitJobQuestionSearch(search);

            // On success the paged result is converted back into the Kendo shape; on failure the
            // unconverted Response is serialized instead.
            return response.IsSucceded ? Json(this.ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet) : Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike the question grid, this read fetches the whole template list for the job. Kendo's
        /// ToDataSourceResult then pages, sorts and filters it in memory using the request.
        /// </summary>
        public async Task<ActionResult> QuestionTemplate_Read(
            [DataSourceRequest()] DataSourceRequest request,
            int? questionTypeCode,
            int recruitJobCode)
        {
            // Both the type code and the job code go to the service, so the templates offered
            // depend on the job as well as the type filter.
            var response = await _recruitmentService.GetQuestionTemplateForRecruitJob(questionTypeCode, recruitJobCode);

            return response.IsSucceded ? Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet) : Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        /// <summary>
        ///  Shows the Save page.
        /// </summary>
        /// <returns></returns>
        public ActionResult Save(int id)
        {
            // This uses the same privilege as the POST overload, so only users who can add
            // questions can open the form.
            if (!CheckAuthorization((int)RecruitmentPrivileges.AddRecruitJobQuestion))
                return View(UnAuthorized);

            var model = new RecruitJobQuestionModel();
            // The route id is taken as the recruit job code, so the new model starts bound to that
            // job.
            model.RecruitJobCode = id;

            // Script-loaded requests get only the partial markup, for example a dialog. A normal
            // browser request gets the full page with its layout.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }


        /// <summary>
        /// Save Function process (Insert) Record.
        /// </summary>
        /// <param name="lstRecruitJobQuestion"></param>
        /// <returns>Json Response</returns>
        [HttpPost()]
        [JsonFilter(Param = "lstRecruitJobQuestion", JsonDataType = typeof(List<RecruitJobQuestionModel>))]
        public async Task<ActionResult> Save(List<RecruitJobQuestionModel> lstRecruitJobQuestion)
        {
            // The privilege is checked again on POST, because the form can be posted without
            // passing through the GET overload.
            if (!CheckAuthorization((int)RecruitmentPrivileges.AddRecruitJobQuestion))
                return View(UnAuthorized);

            try
            {
                // The whole list goes to the service in a single call.
                var response = await _recruitmentService.AddRecruitJobQuestions(lstRecruitJobQuestion);

                // On success the client gets the localized save message; on failure it gets the
                // service's own message text.
                return response.IsSucceded ? Json(new { success = response.IsSucceded, Message = Resources.ValidationMessageRes.SaveSuccess }) :
                    Json(new { success = response.IsSucceded, Message = response.Message });
            }
            catch (Exception ex)
            {
                // The exception is written to the general log, and control falls through to the
                // generic error reply below. Either way the client receives the same
                // success/Message shape.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Recruit Job Question Error", false);
            }
            return Json(new { success = false, Message = Resources.ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(List<RecruitJobQuestionModel> newEntityLst, List<RecruitJobQuestionModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var audit = new Thread(delegate (object t)
            {
                var recruitJobQuestionLst = oldEntityLst.Select(p => p.RecruitJobQuestionCode).ToList();
                newEntityLst = newEntityLst.Where(p => !recruitJobQuestionLst.Contains(p.RecruitJobQuestionCode)).ToList();

                var loggingModelLst = new List<LoggingModel>();

                foreach (var newModel in newEntityLst)
                {
                    loggingModelLst.Add(new LoggingModel
                    {
                        OldEntity = null,
                        NewEntity = newModel,
                        Remarks = "Save Question For Recruit Job",
                        RemarksAr = "إضافة أسئلة للوظيفة ",
                        AuditType = AuditTypes.Insert
                    });
                }
                LogAsync(request, userCode, SystemMenus.RecruitJobQuestion, loggingModelLst, connectionString, loggingConnectionString);
            });

            audit.IsBackground = true;
            audit.Start();
        }

        #endregion

        #region Delete

        [HttpPost()]
        public async Task<ActionResult> Delete(int id)
        {
            // The id is the code of the job question to remove, not the job code.
            if (!CheckAuthorization((int)RecruitmentPrivileges.DealeteRecruitJobQuestion))
                return View(UnAuthorized);

            try
            {
                var response = await _recruitmentService.RemoveRecruitJobQuestion(id);

                // A successful delete replies with the SaveSuccess resource text.
                return response.IsSucceded ? Json(new { success = response.IsSucceded, Message = Resources.ValidationMessageRes.SaveSuccess }) :
                   Json(new { success = response.IsSucceded, Message = response.Message });

            }
            catch (Exception ex)
            {
                // The full exception text is logged under its own title, then control falls
                // through to the generic error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Recruit Job Question Error", false);
            }
            return Json(new { success = false, Message = Resources.ValidationMessageRes.GeneralError });
        }

        // Logs Audit of Delete function.
        private void LogDataDelete(RecruitJobQuestionModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var audit = new Thread(delegate (object t)
            {
                const string remarks = "Removing Recruit Job Question";
                const string remarksAr = "حذف سؤال الوظيفة الشاغرة ";
                var loggingModelLst = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Delete
                    }
                };
                LogAsync(request, userCode, SystemMenus.RecruitJobQuestion, loggingModelLst, connectionString, loggingConnectionString);
            });

            audit.IsBackground = true;
            audit.Start();
        }
        #endregion

        #region UpdateQuestionAnswer

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> UpdateQuestionAnswer(int recruitJobQuestionCode, int questionTemplateCode, int questionTypeCode)
        {
            // The question code is put in ViewBag so each partial can include it when the answer
            // is posted back.
            this.ViewBag.RecruitJobQuestionCode = recruitJobQuestionCode;

            // This result picks the source for every helper below. True loads the job's saved
            // answer; false starts from the template.
            var responseIsRecruitJobAnswerExist = await _recruitmentService.CheckRecruitJobAnswerExist(questionTypeCode, recruitJobQuestionCode);
            var isRecruitJobAnswerExist = responseIsRecruitJobAnswerExist.Response;

            ClosedQuestionTemplateModel closedQuestionModel;
            NumRangeQuestionTemplateModel numRangeQuestionModel;
            DateRangeQuestionTemplateModel dateRangeQuestionModel;
            MultiChoiceQuestionTemplateModel multiChoiceQuestionModel;
            // The integer code is cast to QuestionTypes. Any code outside the four handled cases
            // reaches the default branch.
            switch ((QuestionTypes)questionTypeCode)
            {
                case QuestionTypes.ClosedQuestion:
                    closedQuestionModel = await ClosedQuestion(recruitJobQuestionCode, questionTemplateCode, isRecruitJobAnswerExist);
                    // Each case awaits its helper and renders the partial view named after the
                    // question type with that model.
                    return PartialView("ClosedQuestion", closedQuestionModel);

                case QuestionTypes.NumRangeQuestion:
                    numRangeQuestionModel = await NumRangeQuestion(recruitJobQuestionCode, questionTemplateCode, isRecruitJobAnswerExist);
                    return PartialView("NumRangeQuestion", numRangeQuestionModel);

                case QuestionTypes.DateRangeQuestion:
                    dateRangeQuestionModel = await DateRangeQuestion(recruitJobQuestionCode, questionTemplateCode, isRecruitJobAnswerExist);
                    return PartialView("DateRangeQuestion", dateRangeQuestionModel);

                case QuestionTypes.MultiChoiceQuestion:
                    multiChoiceQuestionModel = await MultiChoiceQuestion(recruitJobQuestionCode, questionTemplateCode, isRecruitJobAnswerExist);
                    return PartialView("MultiChoiceQuestion", multiChoiceQuestionModel);
                default:
                    // PartialView(null) binds to the string overload with no view name, so MVC
                    // resolves the view from the action name and passes no model.
                    return PartialView(null);
            }
        }

        /// <summary>
        /// Returns the number of questions for a job. A failed call answers 0, so the caller always
        /// receives a number.
        /// </summary>
        public async Task<ActionResult> GetRecruitJobQuestionsCount(int recruitJobCode)
        {
            var response = await _recruitmentService.GetRecruitJobQuestionsCount(recruitJobCode);
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet) : Json(0, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// When the job already has an answer, a single call with both codes returns the saved
        /// model. Otherwise the template is loaded, then the job question is fetched, and its
        /// mandatory flag and grade are copied onto the template. That is two calls, and the job's
        /// settings win over the template's.
        /// </summary>
        private async Task<MultiChoiceQuestionTemplateModel> MultiChoiceQuestion(int recruitJobQuestionCode, int questionTemplateCode, bool isRecruitJobAnswerExist)
        {
            MultiChoiceQuestionTemplateModel multiChoiceQuestionModel;
            if (isRecruitJobAnswerExist)
            {
                var responseQuestionModel = await _recruitmentService.GetRecruitJobMultiChoiceQuestion(recruitJobQuestionCode, questionTemplateCode);
                multiChoiceQuestionModel = responseQuestionModel.Response;
            }
            else
            {
                var responseQuestionModel = await _recruitmentService.GetMultiChoiceQuestion(questionTemplateCode);
                multiChoiceQuestionModel = responseQuestionModel.Response;

                var recruitJobQuestionResponse = await _recruitmentService.GetRecruitJobQuestion(recruitJobQuestionCode);
                var recruitJobQuestion = recruitJobQuestionResponse.Response;

                // Only these two fields come from the job question; everything else stays as the
                // template defines it.
                multiChoiceQuestionModel.IsMandatoryQuestion = recruitJobQuestion.IsMandatoryQuestion;
                multiChoiceQuestionModel.QuestionGrade = recruitJobQuestion.QuestionGrade;
            }

            return multiChoiceQuestionModel;
        }

        /// <summary>
        /// Follows the same two-way load as MultiChoiceQuestion, using the date-range service
        /// calls.
        /// </summary>
        private async Task<DateRangeQuestionTemplateModel> DateRangeQuestion(int recruitJobQuestionCode, int questionTemplateCode, bool isRecruitJobAnswerExist)
        {
            DateRangeQuestionTemplateModel dateRangeQuestionModel;
            if (isRecruitJobAnswerExist)
            {
                var responseQuestionModel = await _recruitmentService.GetRecruitJobDateRangeQuestion(recruitJobQuestionCode, questionTemplateCode);
                dateRangeQuestionModel = responseQuestionModel.Response;
            }
            else
            {
                var responseQuestionModel = await _recruitmentService.GetDateRangeQuestion(questionTemplateCode);
                dateRangeQuestionModel = responseQuestionModel.Response;

                var recruitJobQuestionResponse = await _recruitmentService.GetRecruitJobQuestion(recruitJobQuestionCode);
                var recruitJobQuestion = recruitJobQuestionResponse.Response;

                dateRangeQuestionModel.IsMandatoryQuestion = recruitJobQuestion.IsMandatoryQuestion;
                dateRangeQuestionModel.QuestionGrade = recruitJobQuestion.QuestionGrade;
            }

            return dateRangeQuestionModel;
        }

        /// <summary>
        /// Follows the same two-way load again, using the numeric-range service calls.
        /// </summary>
        private async Task<NumRangeQuestionTemplateModel> NumRangeQuestion(int recruitJobQuestionCode, int questionTemplateCode, bool isRecruitJobAnswerExist)
        {
            NumRangeQuestionTemplateModel numRangeQuestionModel;
            if (isRecruitJobAnswerExist)
            {
                var responseQuestionModel = await _recruitmentService.GetRecruitJobNumRangeQuestion(recruitJobQuestionCode, questionTemplateCode);
                numRangeQuestionModel = responseQuestionModel.Response;
            }
            else
            {
                var responseQuestionModel = await _recruitmentService.GetNumRangeQuestion(questionTemplateCode);
                numRangeQuestionModel = responseQuestionModel.Response;

                var recruitJobQuestionResponse = await _recruitmentService.GetRecruitJobQuestion(recruitJobQuestionCode);
                var recruitJobQuestion = recruitJobQuestionResponse.Response;

                numRangeQuestionModel.IsMandatoryQuestion = recruitJobQuestion.IsMandatoryQuestion;
                numRangeQuestionModel.QuestionGrade = recruitJobQuestion.QuestionGrade;
            }


            return numRangeQuestionModel;
        }

        /// <summary>
        /// Same pattern as the other helpers, except that on the template path only QuestionGrade
        /// is copied from the job question.
        /// </summary>
        private async Task<ClosedQuestionTemplateModel> ClosedQuestion(int recruitJobQuestionCode, int questionTemplateCode, bool isRecruitJobAnswerExist)
        {
            ClosedQuestionTemplateModel closedQuestionModel;
            if (isRecruitJobAnswerExist)
            {
                var responseQuestionModel = await _recruitmentService.GetRecruitJobClosedQuestion(recruitJobQuestionCode, questionTemplateCode);
                closedQuestionModel = responseQuestionModel.Response;
            }
            else
            {
                var responseQuestionModel = await _recruitmentService.GetClosedQuestion(questionTemplateCode);
                closedQuestionModel = responseQuestionModel.Response;

                var recruitJobQuestionResponse = await _recruitmentService.GetRecruitJobQuestion(recruitJobQuestionCode);
                var recruitJobQuestion = recruitJobQuestionResponse.Response;

                closedQuestionModel.QuestionGrade = recruitJobQuestion.QuestionGrade;
            }

            return closedQuestionModel;
        }

        /// <summary>
        /// Save Function process (Update) Record.
        /// </summary>
        /// <param name="model"></param>
        /// <returns>Json Response</returns>
        [HttpPost()]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> UpdateQuestionAnswer(RecruitJobQuestionModel model)
        {
            // This needs the edit privilege, which is separate from the add and delete privileges
            // used above.
            if (!CheckAuthorization((int)RecruitmentPrivileges.EditRecruitJobQuestion))
                return View(UnAuthorized);

            try
            {

                // The key is passed separately from the model, taken from the model's own
                // RecruitJobQuestionCode.
                var response = await _recruitmentService.EditRecruitJobQuestion(model, model.RecruitJobQuestionCode);

                return response.IsSucceded ? Json(new { success = response.IsSucceded, Message = Resources.ValidationMessageRes.SaveSuccess }) :
                    Json(new { success = response.IsSucceded, Message = response.Message });
            }
            catch (Exception ex)
            {
                // The failure is logged under the update title, and the generic error reply below
                // is returned.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Update Question Answer Error", false);
            }
            return Json(new { success = false, Message = Resources.ValidationMessageRes.GeneralError });

        }

        private void LogDataUpdateQuestionAnswer(RecruitJobQuestionModel newEntity, RecruitJobQuestionModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var audit = new Thread(delegate (object t)
            {
                var loggingModelLst = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        NewEntity = newEntity,
                        Remarks = "Update Question Answer",
                        RemarksAr = "تعديل إجابة أسئلة الفحص ",
                        AuditType = AuditTypes.Insert
                    }
                };
                LogAsync(request, userCode, SystemMenus.RecruitJobQuestion, loggingModelLst, connectionString, loggingConnectionString);
            });

            audit.IsBackground = true;
            audit.Start();
        }

        #endregion

    }
}
