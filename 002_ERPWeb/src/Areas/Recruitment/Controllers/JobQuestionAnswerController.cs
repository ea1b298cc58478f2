/*
 * Runs the screening-question step of a foreign candidate's job application. Index shows a job's
 * questions with the candidate's saved answers. Save grades each posted answer against its
 * question type and stores it, and SubmitAnswers then checks the mandatory questions, marks the
 * application submitted with its total grade and killer status, emails the candidate and, for
 * non-killer outcomes, emails and notifies the job's evaluators. Every action except Endorsement
 * first checks the Recruitment module license. Audit records are written on background threads
 * from values copied off the request beforehand.
 */
using BLL.Common;
using BLL.Personal;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Recruitment.Services;
using Models.Base.Resources;
using Models.Personal;
using Models.Recruitment.Resources;
using SST.Integration;
using SSTArchitectureBase.Classes;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    [MyAuthorizeForeigner]
    public class JobQuestionAnswerController : BaseForeignerController
    {
        #region Fields

        readonly IRecruitJobQuestionService _recruitJobQuestionService;
        readonly IJobQuestionAnswerService _recruitAnswerService;
        readonly IApplyForJobService _applyForJobService;
        readonly IEndorsementService _endorsementService;
        /// <summary>
        /// Unlike the other services, this field is not readonly, because SubmitAnswers replaces it
        /// with a freshly constructed RecruitJobService before reading the job.
        /// </summary>
        private IRecruitJobService _recruitJobService;
        #endregion

        #region Ctor
        /// <summary>
        /// Only stores the five services; no lookups or checks happen at construction.
        /// </summary>
        public JobQuestionAnswerController(IRecruitJobQuestionService recruitJobQuestionService,
            IJobQuestionAnswerService recruitAnswerService, IApplyForJobService applyForJobService, IEndorsementService endorsementService, IRecruitJobService recruitJobService)
        {
            _recruitJobQuestionService = recruitJobQuestionService;
            _recruitAnswerService = recruitAnswerService;
            _applyForJobService = applyForJobService;
            _endorsementService = endorsementService;
            _recruitJobService = recruitJobService;
        }
        #endregion

        #region Actions
        [ForeignerAudit]
        public ActionResult Index(int recruitJobCode)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            // The count serves twice: as the guard for jobs without questions and as the basis of
            // the ViewBag value set below.
            int questionCount = _recruitJobQuestionService.GetRecruitJobQuestionsCount(recruitJobCode);

            if (questionCount == 0)
            {
                // A job with no questions sends the candidate back to job search instead of
                // rendering an empty answer form.
                return Redirect("JobSearch/Index");
            }

          
            var questionList = _recruitJobQuestionService.GetLstRecruitJobQuestion(CurrentLanguage, recruitJobCode);
            ViewBag.QuestionForRecruitJobAnswer = questionList;
            // Stores one less than the count, so 5 questions give 4, which equals the index of the
            // last question in a zero-based list.
            ViewBag.CountQuestionForRecruit = questionCount - 1;

            var recruitJobModel = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode, recruitJobCode);
            // A missing application row counts as not submitted, so the view treats a candidate
            // who never applied the same as an unsubmitted one.
            ViewBag.IsSubmitted = recruitJobModel != null && recruitJobModel.IsSubmitted;

            var answerList = _recruitAnswerService.GetLstRecruitJobAnswer(CurrentUser.ForeignerUserCode, recruitJobCode);
            List<JobQuestionAnswerModel> recruitJobAnswerList = new List<JobQuestionAnswerModel>();
            // With no saved answers the view still receives one item, a placeholder that carries
            // only the job code and the current user code, so the form always has these values to
            // post back.
            if (answerList != null && answerList.Count > 0)
            {
                recruitJobAnswerList = answerList;
            }
            else
            {
                recruitJobAnswerList.Add(new JobQuestionAnswerModel { RecruitJobCode = recruitJobCode, ForeignerUserCode = CurrentUser.ForeignerUserCode });
            }
            return View(recruitJobAnswerList);



        }

        /// <summary>
        /// The JsonFilter attribute names the parameter and the list type that the posted JSON is
        /// bound to.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "questionLst", JsonDataType = typeof(List<JobQuestionAnswerModel>))]
        public ActionResult Save(List<JobQuestionAnswerModel> questionLst)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            // Answers are processed and saved one at a time in posted order. A failure returns at
            // once, so answers saved earlier in the loop stay stored while later ones are never
            // attempted.
            foreach (JobQuestionAnswerModel questEntity in questionLst)
            {
                // The posted user code is always overwritten with the signed-in candidate's code,
                // so answers can only be stored and looked up under the current user.
                questEntity.ForeignerUserCode = CurrentUser.ForeignerUserCode;
                // The stored answer is read before saving so the audit can record the prior state;
                // a null result later marks the audit as an insert.
                JobQuestionAnswerModel questEntityOld = _recruitAnswerService.GetRecruitJobAnswer(questEntity.ForeignerUserCode, questEntity.QuestionTemplateCode, questEntity.RecruitJobCode);

                try
                {
                    // QuestionAnswer is a string whose meaning depends on the question type.
                    // Closed, numeric-range and multi-choice answers are parsed as integers, and
                    // date-range answers as a DateTime. A value that fails to convert, such as
                    // "abc", throws and is handled by the catch below as a save failure. Other
                    // question types skip all four checks and keep IsTrue as posted.
                    if (questEntity.QuestionTypeCode == (int)QuestionType.ClosedAnswer)
                    {
                        var questionTmpId = Convert.ToInt32(questEntity.QuestionAnswer);
                        var isCorrect = _recruitAnswerService.IsClosedAnswerCorrect(questEntity.QuestionTemplateCode, questionTmpId, questEntity.RecruitJobCode);
                        questEntity.IsTrue = isCorrect;
                    }

                    if (questEntity.QuestionTypeCode == (int)QuestionType.NumRange)
                    {
                        // The parsed number, held in a local named questionTemplateCode, is passed
                        // as the second argument of IsNumRangeAnswerCorrect alongside the real
                        // template code.
                        var questionTemplateCode = Convert.ToInt32(questEntity.QuestionAnswer);
                        var isCorrect = _recruitAnswerService.IsNumRangeAnswerCorrect(questEntity.QuestionTemplateCode, questionTemplateCode, questEntity.RecruitJobCode);
                        questEntity.IsTrue = isCorrect;
                    }

                    if (questEntity.QuestionTypeCode == (int)QuestionType.DateRange)
                    {
                        var date = Convert.ToDateTime(questEntity.QuestionAnswer);
                        var isCorrect = _recruitAnswerService.IsDateRangeAnswerCorrect(questEntity.QuestionTemplateCode, date, questEntity.RecruitJobCode);
                        questEntity.IsTrue = isCorrect;
                    }

                    if (questEntity.QuestionTypeCode == (int)QuestionType.MultiChoiceAnswer)
                    {
                        var choiceCode = Convert.ToInt32(questEntity.QuestionAnswer);
                        var isCorrect = _recruitAnswerService.IsMultiChoiceAnswerCorrect(questEntity.QuestionTemplateCode, choiceCode, questEntity.RecruitJobCode);
                        questEntity.IsTrue = isCorrect;
                    }

                    // The posted grade survives only when IsTrue is exactly true; false or null
                    // zeroes it. For example, a grade of 10 with IsTrue false is saved as 0.
                    questEntity.AnswerGrade = questEntity.IsTrue == true ? questEntity.AnswerGrade : 0;

                    #region LocalVariables
                    bool success;
                    string message;
                    #endregion

                    // OperationResult is state on the service set by this Save, so it must be read
                    // before any other call on the same service.
                    _recruitAnswerService.Save(questEntity);

                    if (_recruitAnswerService.OperationResult > 0)
                    {
                        success = true;
                        message = ValidationMessageRes.SaveSuccess;
                        #region Audit
                        // The answer is read back after saving so the audit's new entity reflects
                        // what the store now holds, not just what was posted.
                        var auditEntity = _recruitAnswerService.GetRecruitJobAnswer(questEntity.ForeignerUserCode, questEntity.QuestionTemplateCode, questEntity.RecruitJobCode);

                        if (AppSettings.AuditingDataEnabled)
                        {
                            LogDataSave(auditEntity, questEntityOld);
                        }
                        #endregion

                    }
                    else
                    {
                        success = false;
                        message = ValidationMessageRes.SaveFailed;
                        // Returning here ends the whole request on the first answer that does not
                        // save.
                        return Json(new { success, message });
                    }
                }
                catch (Exception exc)
                {
                    // Any exception for one answer, including a failed conversion, is logged and
                    // ends the request with a generic save failure.
                    BLL.Base.LogInterface.WriteLog(exc.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Job Question Answer Error");
                    return Json(new { success = false, message = ValidationMessageRes.SaveFailed });
                }
            }

            // Reached only when every posted answer saved successfully; an empty list also ends
            // here as a success.
            return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
        }

        /// <summary>
        /// The request, the user code and both branch connection strings are read on the request
        /// thread and captured by the closure, so the background thread works only with copied
        /// values and not with the controller's request context.
        /// </summary>
        private void LogDataSave(JobQuestionAnswerModel newEntity, JobQuestionAnswerModel oldEntity)
        {
            #region Audit

            System.Web.HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                LoggingModel loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = newEntity;
                // A null old entity means this answer did not exist before, which selects the
                // insert remarks and audit type; otherwise it is logged as an update.
                loggingModel.Remarks = oldEntity == null ? "Inserting Job Question Answer" : "Updating Job Question Answer";
                loggingModel.RemarksAr = oldEntity == null ? "إضافة إجابات الإسئلة " : "تعديل إجابات الإسئلة ";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(request, userCode, new List<LoggingModel>() { loggingModel }, connectionString, loggingConnectionString);
            });

            // As a background thread it does not keep the process alive, and the action returns
            // without waiting for the log write.
            thread.IsBackground = true;
            thread.Start();

            #endregion
        }

        /// <summary>
        /// Here id is the recruit job code. Submission fails if any mandatory question is
        /// unanswered; otherwise it finalizes the application and sends mail.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitAnswers(int id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            try
            {
                var questionList = _recruitJobQuestionService.GetLstRecruitJobQuestion(CurrentLanguage, id);
                var questionAnswerList = _recruitAnswerService.GetLstRecruitJobAnswer(CurrentUser.ForeignerUserCode, id);

                foreach (RecruitJobQuestionModel question in questionList)
                {
                    // A mandatory question counts as answered when any saved answer has its
                    // template code. If the answer list comes back null, Any throws and the outer
                    // catch returns the general error.
                    if (question.IsMandatoryQuestion && !questionAnswerList.Any(p => p.QuestionTemplateCode == question.QuestionTemplateCode))
                    {
                        return Json(new { success = false, message = RecruitJobQuestionRes.MsgMustAnswerQuestionRequired });
                    }

                }


                #region LocalVariables

                bool success;
                string message;
                var applyForJobModel = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode, id);
                // The submission time is the client's local time derived from the current UTC
                // time, and the same value is converted for the Hijri date, so both dates describe
                // one moment.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // Both the total grade and the killer status are computed by the service from the
                // answers already stored through Save, so answers must be saved before submitting.
                var totalGrade = _recruitAnswerService.GetRecruitJobAnswersTotalGradeForUser(id, CurrentUser.ForeignerUserCode);
                byte killerQuestion = _recruitAnswerService.KillerAnswerStatus(id, CurrentUser.ForeignerUserCode);

                var model = new ApplyForJobModel
                {
                    ForeignerUserCode = CurrentUser.ForeignerUserCode,
                    RecruitJobCode = id,
                    IsSubmitted = true,
                    SubmissionDate = clientDateTime,
                    SubmissionDateHijri = clientDateTime.ConvertDateToHijri(),
                    TotalGrade = totalGrade,
                    HaveQuestion = true,
                    killerQuestion = killerQuestion
                };

                _applyForJobService.Edit(model);
                if (_applyForJobService.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;

                    var applyForJobAuditModel = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode, id);
                }

                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }


                #endregion


                // Mail and notifications are sent only after the application row was updated; a
                // failed update returns the failure message without mailing anyone.
                if (success)


                {
                    var toList = new List<int> { CurrentUser.ForeignerUserCode };
                    var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                    // A candidate flagged by the killer status gets the killer-question template
                    // with name placeholders filled in. Every other status gets the
                    // submitted-answers template body unchanged, and evaluators are informed as
                    // well.
                    if (killerQuestion == (int)KillerStatus.Candidate)
                    {
                        var templateCode = EmailTemplateCodes.KillerQuestionAnswerEmailTemplateCode;
                        var template = emailTemplateRepo.GetEmailTemplate((int)templateCode);
                        var toMailAddressList = GetToMailingList(toList);
                        if (toMailAddressList != null && toMailAddressList.Any())
                        {

                            var emailBody = GetEmailBodyFields(CurrentUser.ForeignerUserCode, template.Body);
                            SendMailWithEmbeddedImagesAsync(ConnectionString, toMailAddressList, null, null, template.Subject,
                   emailBody, Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder ?? ""),
                   "RecruitmentEvaluation", id, (int)EntityTypes.RecruitmentJob);
                        }

                    }
                    else
                    {
                        var templateCode = EmailTemplateCodes.RecruitmentJobCandidateSubmittedAnswers;
                        var template = emailTemplateRepo.GetEmailTemplate((int)templateCode);
                        var toMailAddressList = GetToMailingList(toList);
                        if (toMailAddressList != null && toMailAddressList.Any())
                        {


                            SendMailWithEmbeddedImagesAsync(ConnectionString, toMailAddressList, null, null, template.Subject,
                   template.Body, Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder ?? ""),
                   "RecruitmentEvaluation", id, (int)EntityTypes.RecruitmentJob);
                        }
                        // The injected service is swapped for a new instance, and the field keeps
                        // that instance for the rest of this controller's lifetime.
                        _recruitJobService = new RecruitJobService();
                        var recruitJobModel = _recruitJobService.GetById(model.RecruitJobCode, CurrentLanguage);
                        // Evaluators are stored as comma-separated user codes, so "12,40" becomes
                        // [12, 40]. An empty value skips evaluator mail, and a non-numeric entry
                        // makes int.Parse throw, which ends in the general error response.
                        if (!string.IsNullOrEmpty(recruitJobModel.UserCodeResponsibleEvaluation))
                        {
                            var applyForJob = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode, model.RecruitJobCode);
                            var notificationType = EmailTemplateCodes.NotifyRecruitmentResponsibleOfCandidateSubmittedAnswers;
                            var emailTemplateModel = GetEmailTemplateForEvaluationStage(recruitJobModel, applyForJob, notificationType);
                            var toUsersList = recruitJobModel.UserCodeResponsibleEvaluation.Split(',').Select(int.Parse).ToList();
                            var userMailAddress = GetToUserMailingList(toUsersList);
                            if (userMailAddress != null && userMailAddress.Any())
                            {
                                SendMailWithEmbeddedImagesAsync(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, userMailAddress, null, null, emailTemplateModel.Subject,
                                 emailTemplateModel.Body, Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder ?? ""),
                                 "RecruitmentUserEvaluation", id, (int)EntityTypes.RecruitmentJob);
                                // The result of creating the notification replaces success, so the
                                // response can report false even though the application was
                                // already marked submitted and mail was queued. A missing
                                // ApplyForJobCode is passed as 0.
                                success = SendNotificationToUsers(GetClientDateTime(DateTime.UtcNow), applyForJob.ApplyForJobCode ?? 0, emailTemplateModel, notificationType, toUsersList);
                            }
                        }
                    }

                }
                return Json(new { success, message });
            }
            catch (Exception exc)
            {
                // Any exception during submission is logged and falls through to the general error
                // response below.
                BLL.Base.LogInterface.WriteLog(exc.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Job Question Answer Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Loads the given system users and keeps only those whose email passes
        /// IsValidEmailAddress, so each MailAddress built here has an address that passed that
        /// check.
        /// </summary>
        private List<System.Net.Mail.MailAddress> GetToUserMailingList(List<int> lstUser)
        {
            SecurityUserRepository securityUserRepo = new SecurityUserRepository(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection,CurrentLanguage);
            var SecurityUserList = securityUserRepo.GetUsersByIds(lstUser);
            return SecurityUserList.Where(p => IsValidEmailAddress(p.Email)).Select(user => new System.Net.Mail.MailAddress(user.Email, user.Name)).ToList();
        }

        /// <summary>
        /// Builds the evaluator message from the chosen template by filling in the candidate's
        /// English and Arabic names, the position's two names, and the submission date as
        /// yyyy-MM-dd. A missing submission date prints the default value, 0001-01-01.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForEvaluationStage(RecruitJobModel recruitModel,ApplyForJobModel applyForJob,EmailTemplateCodes emailTemplateCodes)
        {
            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var template = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes);
            PositionRepository positionRepo = new PositionRepository(ConnectionString,CurrentLanguage);
            PositionModel position = positionRepo.GetById(recruitModel.PositionCode);


            ForeignerUserRepository foreignerUserRepo = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            var foreignerUser = foreignerUserRepo.GetForeignerById(applyForJob.ForeignerUserCode);

            EvaluationStageFields fields = new EvaluationStageFields
            {
                CandidateName = foreignerUser.Name,
                CandidateNameAr = foreignerUser.Arabic_Name,
                RecruitmentJobNameAr = position.Arabic_Name,
                RecruitmentJobNameEn = position.Name,
                DateApply = applyForJob.SubmissionDate.GetValueOrDefault().ToString("yyyy-MM-dd")
            };
            // RazorParse fills the template's placeholders from the fields object; the subject is
            // returned as stored.
            template.Body = template.Body.RazorParse(fields);
            return template;
        }
        /// <summary>
        /// An empty or null user list is treated as success without creating any notification.
        /// </summary>
        private bool SendNotificationToUsers(DateTime clientDateTime, int applyForJobCode, EmailTemplateModel emailTemplate, EmailTemplateCodes notificationType, List<int> users)
        {
            if (users == null || users.Count == 0)
            {
                return true;
            }
            var notification = new NotificationModel
            {
                NotificationTypeCode = (int)notificationType,
                EntityCode = applyForJobCode,
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = 1,
                CreationDate = clientDateTime,
                NotificationUrl = Url.Action("Index", "RecruitJobCandidates", new { area = "Recruitment" }) + "?SrchApplyForJobCode=" + BLL.Base.EncryptionManager.EncryptUrl(applyForJobCode.ToString())
            };
            // One unread recipient entry is added per user code, and all of them share the single
            // notification record.
            foreach (int userCode in users)
            {
                notification.NotificationUsers.Add(new NotificationUserModel { UserCode = userCode, IsReaded = false });
            }

            var repo = new NotificationRepository(ConnectionString, CurrentLanguage);
            repo.Add(notification);
            // Success is read from the repository's OperationResult after Add, the same pattern
            // the services use.
            return repo.OperationResult > 0;
        }

        /// <summary>
        /// Fills only the candidate name placeholders (English and Arabic) in the given body and
        /// returns the result.
        /// </summary>
        private string GetEmailBodyFields(int foreignerUserCode, string body)
        {
            ForeignerUserRepository foreignerUserRepo = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            var foreignerUser = foreignerUserRepo.GetForeignerById(foreignerUserCode);

            RecruitmentEvaluationFields fields = new RecruitmentEvaluationFields
            {
                CandidateName = foreignerUser.Name,
                CandidateNameAr = foreignerUser.Arabic_Name
            };
            body = body.RazorParse(fields);
            return body;
        }
        /// <summary>
        /// Uses the same capture-then-start pattern as LogDataSave, but with fixed update remarks;
        /// the audit type is still chosen from whether the old entity is null.
        /// </summary>
        private void LogApplyForJobDataSave(ApplyForJobModel newEntity, ApplyForJobModel oldEntity)
        {
            #region Audit

            System.Web.HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                LoggingModel loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = newEntity;
                loggingModel.Remarks = "Updating Apply For Job After Save Job Question Answer";
                loggingModel.RemarksAr = "تعديل التقدم على الوظيفة بعد إجابات الإسئلة ";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(request, userCode, new List<LoggingModel>() { loggingModel }, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();

            #endregion
        }
        /// <summary>
        /// Resolves candidate user codes to mail addresses, dropping any whose email fails
        /// IsValidEmailAddress, so the result can be empty and callers send nothing in that case.
        /// </summary>
        private List<System.Net.Mail.MailAddress> GetToMailingList(List<int> lstForeignerUser)
        {
            ForeignerUserRepository foreignerUserRepo = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            var foreignerUserList = foreignerUserRepo.GetEmailForeignerUser(lstForeignerUser);
            return foreignerUserList.Where(p => IsValidEmailAddress(p.Email)).Select(user => new System.Net.Mail.MailAddress(user.Email, user.Name)).ToList();
        }

        /// <summary>
        /// Unlike the other actions, no license check runs here. A null endorsement is replaced by
        /// an empty model so the partial view always receives one, and the job code is passed on
        /// through ViewBag.
        /// </summary>
        public ActionResult Endorsement(int id)
        {
            
            var endorsementModel = _endorsementService.GetEndorsement(CurrentLanguage) ?? new EndorsementModel();
            ViewBag.RecruitJobCode = id;

            return PartialView(endorsementModel);
        }

        #endregion
    }
}
