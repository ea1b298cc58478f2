/*
 * Runs the public, foreigner-facing job board: Index builds the search page and its lookup lists,
 * JobSearch_Read supplies the grid with online jobs, JobDetails shows one posting, and ApplyForJob
 * checks the applicant against the job's rules before saving an application. The branch context
 * comes from CommonHelper.CurrentForeignerSelectedBranch, which Index fills from its branch
 * argument when none is selected yet. ApplyForJob and the other actions then use that branch's
 * connection for lookups, emails and audit logging. When a job has no questions, ApplyForJob
 * submits the application at once, emails the applicant, and emails and notifies the users
 * responsible for evaluation.
 */
using AutoMapper;
using Kendo.Mvc.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.Recruitment;
using BLL.Recruitment.Services;
using BLL.WorkFlow;
using ERPWeb.Helper;
using ERPWeb.Utility;
using Models.Base;
using Models.Common;
using Models.Recruitment;
using Resources = Models.Recruitment.Resources.RecruitJobRes;
namespace ERPWeb.Areas.Recruitment.Controllers
{
    /// <summary>
    /// Relies on members inherited from BaseForeignerController, such as CurrentUser,
    /// CurrentLanguage, ConnectionString, GetClientDateTime, SendMailWithEmbeddedImagesAsync,
    /// LogAsync and IsValidEmailAddress. The actions return either views or JSON for client-side
    /// handling.
    /// </summary>
    public class JobSearchController : ERPWeb.Controllers.BaseForeignerController
    {
        /// <summary>
        /// The actions read these service fields only after assigning a new concrete instance to
        /// them. So the instances passed to the injecting constructor are replaced before any call
        /// is made on them.
        /// </summary>
        private IRecruitJobService _recruitJobService;
        private IApplyForJobService _applyForJobService;
        private IWorkSiteService _workSiteService;
        private IRecruitJobQuestionService _recruitJobQuestionService;
        private IRecruitEmployeeService _recruitEmployeeService;
        private IRecruitmentServiceWithQuickSearch<JobCategoryModel> _jobCategoryService;
        private IRecruitmentServiceWithQuickSearch<JobRoleModel> _jobRoleService;
        private IRecruitmentServiceWithQuickSearch<JobTypeModel> _jobTypeService;
        /// <summary>
        /// Leaves every service field null. This does not break the actions, because each one
        /// creates the services it needs before using them.
        /// </summary>
        public JobSearchController()
        {
        }
        public JobSearchController(IRecruitJobService recruitJobService,
            IApplyForJobService applyForJobService,
            IRecruitJobQuestionService recruitJobQuestionService,
            IRecruitmentServiceWithQuickSearch<JobCategoryModel> jobCategoryService,
            IWorkSiteService workSiteService,
            IRecruitEmployeeService recruitEmployeeService,
            IRecruitmentServiceWithQuickSearch<JobRoleModel> jobRoleService,
            IRecruitmentServiceWithQuickSearch<JobTypeModel> jobTypeService
            )
        {
            this._jobCategoryService = jobCategoryService;
            this._recruitJobService = recruitJobService;
            this._applyForJobService = applyForJobService;
            this._recruitJobQuestionService = recruitJobQuestionService;
            this._workSiteService = workSiteService;
            this._recruitEmployeeService = recruitEmployeeService;
            this._jobRoleService = jobRoleService;
            this._jobTypeService = jobTypeService;
        }
        /// <summary>
        /// Chooses between the unauthorized view and the search page, then loads the lookup lists
        /// in the current language. The id is passed through as ViewBag.JobCode.
        /// </summary>
        public ActionResult Index(string branch, int? id)
        {
            // If a branch is already selected, a branch argument is ignored and the existing
            // selection stays. For example, branch "B" with a selection already present keeps that
            // selection. With no argument and no selection, the user is refused.
            if (System.String.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
                return View(UnAuthorizedForeigner);
            else
            {
                if (System.String.IsNullOrEmpty(branch) == false && CommonHelper.CurrentForeignerSelectedBranch == null)
                    FillForeignerBranch(branch);
                // The license check comes after FillForeignerBranch, so a branch can end up
                // selected even when the page is then refused.
                if (AppSettings.ModulesLicenses[SystemModules.Recruitment] == false)
                    return View(UnAuthorizedForeigner);
                // Anonymous visitors get the anonymous layout, and signed-in foreigners get the
                // foreigner layout. JobDetails makes the same choice.
                ViewBag.LayoutUrl = CurrentUser == null ? "~/Views/Shared/_AnonymousLayoutNew.cshtml" :
                "~/Views/Shared/_ForeignerLayoutNew.cshtml";

                ViewBag.ImgPath = "../assets/Online/images/bg-5.jpg";

                _recruitJobService = new RecruitJobService();
                ViewBag.OnlineJobs = _recruitJobService.OnlineJobsNotClose(CurrentLanguage);

                _jobCategoryService = new JobCategoryService();
                ViewBag.JobCategories = _jobCategoryService.GetAll(CurrentLanguage);

                _jobRoleService = new JobRoleService();
                ViewBag.JobRoles = _jobRoleService.GetAll(CurrentLanguage);

                _jobTypeService = new JobTypeService();
                ViewBag.JobTypes = _jobTypeService.GetAll(CurrentLanguage);

                _workSiteService = new WorkSiteService();
                ViewBag.WorkSites = _workSiteService.GetAll(CurrentLanguage);

                // Education statuses are read through the selected branch's application
                // connection, not through ConnectionString.
                LookupRepository lookupRepository = new LookupRepository(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
                ViewBag.EducationStatus = lookupRepository.GetEducationStatus();

                ViewBag.JobCode = id;
                return View();
            }
        }

        /// <summary>
        /// Serves the Kendo grid. The service returns the matching jobs, and ToDataSourceResult
        /// applies the request's paging, sorting and filtering to them.
        /// </summary>
        public ActionResult JobSearch_Read([DataSourceRequest] DataSourceRequest request, RecruitOnlineJobSearch search)
        {
            // A missing search model becomes an empty one, so the service always receives a
            // criteria object.
            if (search == null)
                search = new RecruitOnlineJobSearch();

            // Forced to true after model binding, so a caller cannot use this action to list jobs
            // that are not online.
            search.SrchOnlineStatus = true;
            _recruitJobService = new RecruitJobService();
            var source = _recruitJobService.SearchOnlineJobs(CurrentLanguage, search);
            var result = source.ToDataSourceResult(request);
            // AllowGet is required because the grid may read its data with a GET request.
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Builds the details view for job id. It sets flags for whether the apply deadline has
        /// passed and, for a signed-in user, which existing application belongs to them. Unlike
        /// Index, this action does not check whether a branch is selected.
        /// </summary>
        public ActionResult JobDetails(int id)
        {
            if (AppSettings.ModulesLicenses[SystemModules.Recruitment] == false)
                return View(UnAuthorizedForeigner);

            ViewBag.IsAuthenticated = CurrentUser != null;
            ViewBag.ApplyForJobCode = null;

            _recruitJobService = new RecruitJobService();
            var result = _recruitJobService.GetJobDetails(id, CurrentLanguage);
            // Stays false when the job has no last apply date.
            ViewBag.LastApplayDatePassed = false;
            if (result.LastApplayDate != null)
            {
                // The deadline is compared with the client's local time, not with UTC. For
                // example, a deadline of 10:00 and a client time of 10:05 set the flag to true.
                if (result.LastApplayDate < GetClientDateTime(DateTime.UtcNow))
                {
                    ViewBag.LastApplayDatePassed = true;
                }
            }

            // ViewBag.ApplyForJobCode stays null for anonymous visitors and for users who have not
            // applied to this job.
            if (CurrentUser != null)
            {
                 _applyForJobService = new ApplyForJobService();
                var appliedForJob = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode,id);
                
                if (appliedForJob != null)
                {
                    ViewBag.ApplyForJobCode = appliedForJob.ApplyForJobCode;
                }
            }

            ViewBag.LayoutUrl = CurrentUser == null ? "~/Views/Shared/_AnonymousLayoutNew.cshtml" :
                "~/Views/Shared/_ForeignerLayoutNew.cshtml";

            ViewBag.ImgPath = "../assets/Online/images/bg-5.jpg";
            ViewBag.RecruitJobOnlineColumns = _recruitJobService.GetRecruitJobOnlineColumns(CurrentLanguage, id);
            ViewBag.RecruitJobCountries = _recruitJobService.GetRecruitJobCountry(CurrentLanguage, id);
            ViewBag.RecruitEducationStatus = _recruitJobService.GetRecruitJobEducations(CurrentLanguage, id);
            ViewBag.RecruitNationalities = _recruitJobService.GetRecruitJobNationalities(CurrentLanguage, id);


            // Position conditions are read through ConnectionString, with the security structure
            // link code fixed at 0.
            NewHireRequestRepository hireRequestRepository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);

            String positionCode = result.PositionCode;
            int SecurityStructureLinkCode = 0;

            ViewBag.positionCondition = hireRequestRepository.GetNewHirePositionCondition(positionCode, SecurityStructureLinkCode);

            return View(result);
        }

        /// <summary>
        /// Requires a signed-in foreigner, is audited and accepts POST only. Checks run in a fixed
        /// order, and the first failure returns JSON with a message. When urlRedirect is true,
        /// urlRedirectType names the profile area to fix: 1 for profile, 2 for contact, 3 for
        /// experience, 4 for qualifications, 5 for skills, 6 for training and 7 for certificates.
        /// </summary>
        [MyAuthorizeForeigner]
        [ForeignerAudit]
        [HttpPost]
        public ActionResult ApplyForJob(RecruitJobModel model)
        {
            // This outcome is a view, while every other outcome of this action is JSON.
            if (AppSettings.ModulesLicenses[SystemModules.Recruitment] == false)
                return View(UnAuthorizedForeigner);
            try
            {
                _recruitEmployeeService = new RecruitEmployeeService();
                bool result;
                string msg;
                // A foreigner without a recruitment employee profile is sent to fill one in before
                // any job rule is checked.
                var checkEmployeeExist = _recruitEmployeeService.CheckEmployeeExistByForeignerUser(CurrentUser.ForeignerUserCode);
                if (checkEmployeeExist == false)
                {
                    msg = Resources.MsgFillYourProfile;
                    return Json(new { result = false, msg = msg, urlRedirect = true, urlRedirectType = 1 });
                }


                _recruitJobService = new RecruitJobService();
                // A null RecruitJobCode is passed as 0, both here and in every later use.
                bool checkEmployeeCountry = _recruitJobService.CheckEmployeeRecruitJobCountry(CurrentUser.ForeignerUserCode, model.RecruitJobCode ?? 0);
                // Country, education and nationality failures set urlRedirect to false, because no
                // profile area is named for them.
                if (checkEmployeeCountry == false)
                {
                    msg = Resources.MsgEmployeeCountryNotInCountriesAllowedToApply;
                    return Json(new { result = false, msg = msg, urlRedirect = false });
                }

                bool checkEmployeeEducationStatus = _recruitJobService.CheckEmployeeRecruitJobEducationStatus(CurrentUser.ForeignerUserCode, model.RecruitJobCode ?? 0);
                if (checkEmployeeEducationStatus == false)
                {
                    msg = Resources.MsgEmployeeEducationNotAllowedToApply;
                    return Json(new { result = false, msg = msg, urlRedirect = false });
                }


                bool checkEmployeeNationality = _recruitJobService.CheckEmployeeRecruitJobNationalities(CurrentUser.ForeignerUserCode, model.RecruitJobCode ?? 0);
                if (checkEmployeeNationality == false)
                {
                    msg = Resources.MsgEmployeeNationalityNotAllowedToApply;
                    return Json(new { result = false, msg = msg, urlRedirect = false });
                }

                // Loaded once and reused for each profile-section check below.
                var recruitEmployee = _recruitEmployeeService.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode);
                bool btnTabChecked = false;

                // A profile section is checked only when both its Required and its Display config
                // values are true. Convert.ToBoolean turns a null value into false. Any text other
                // than "True" or "False" throws, which the catch below turns into the general
                // error response.
                ConfigParameterRepository configRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);


                bool recContactInformationRequired = Convert.ToBoolean(configRepository.GetById("RecContactInformationRequired").ConfigValue);
                bool recContactInformationDisplay = Convert.ToBoolean(configRepository.GetById("RecContactInformationDisplay").ConfigValue);

                if (recContactInformationRequired && recContactInformationDisplay)
                {
                    btnTabChecked = _recruitJobService.CheckEmployeeRecruitInformation(recruitEmployee.RecruitEmployeeCode, (int)RecruitInformationTypes.Contact);
                    if (!btnTabChecked)
                    {
                        return Json(new { result = false, msg = Resources.MsgEnterContactInfoInProfile, urlRedirect = true, urlRedirectType = 2 });
                    }
                }
                bool RecPreviousExperienceRequired = Convert.ToBoolean(configRepository.GetById("RecPreviousExperienceRequired").ConfigValue);
                bool RecPreviousExperienceDisplay = Convert.ToBoolean(configRepository.GetById("RecPreviousExperienceDisplay").ConfigValue);

                if (RecPreviousExperienceRequired && RecPreviousExperienceDisplay)
                {
                    btnTabChecked = _recruitJobService.CheckEmployeeRecruitInformation(recruitEmployee.RecruitEmployeeCode, (int)RecruitInformationTypes.Experience);
                    if (!btnTabChecked)
                    {
                        return Json(new { result = false, msg = Resources.MsgEnterExperienceInfoInProfile, urlRedirect = true, urlRedirectType = 3 });
                    }
                }

                bool RecQualificationsInformationRequired = Convert.ToBoolean(configRepository.GetById("RecQualificationsInformationRequired").ConfigValue);
                bool RecQualificationsInformationDisplay = Convert.ToBoolean(configRepository.GetById("RecQualificationsInformationDisplay").ConfigValue);

                if (RecQualificationsInformationRequired && RecQualificationsInformationDisplay)
                {
                    btnTabChecked = _recruitJobService.CheckEmployeeRecruitInformation(recruitEmployee.RecruitEmployeeCode, (int)RecruitInformationTypes.Qualifications);
                    if (!btnTabChecked)
                    {
                        return Json(new { result = false, msg = Resources.MsgEnterQualificationsInfoInProfile, urlRedirect = true, urlRedirectType = 4 });
                    }
                }

                bool RecSkillsInformationRequired = Convert.ToBoolean(configRepository.GetById("RecSkillsInformationRequired").ConfigValue);
                bool RecSkillsInformationDisplay = Convert.ToBoolean(configRepository.GetById("RecSkillsInformationDisplay").ConfigValue);
                if (RecSkillsInformationRequired && RecSkillsInformationDisplay)
                {
                    btnTabChecked = _recruitJobService.CheckEmployeeRecruitInformation(recruitEmployee.RecruitEmployeeCode, (int)RecruitInformationTypes.Skills);
                    if (!btnTabChecked)
                    {
                        return Json(new { result = false, msg = Resources.MsgEnterSkillsInfoInProfile, urlRedirect = true, urlRedirectType = 5 });
                    }
                }


                bool RecTrainingInformationRequired = Convert.ToBoolean(configRepository.GetById("RecTrainingInformationRequired").ConfigValue);
                bool RecTrainingInformationDisplay = Convert.ToBoolean(configRepository.GetById("RecTrainingInformationDisplay").ConfigValue);

                if (RecTrainingInformationRequired && RecTrainingInformationDisplay)
                {
                    btnTabChecked = _recruitJobService.CheckEmployeeRecruitInformation(recruitEmployee.RecruitEmployeeCode, (int)RecruitInformationTypes.Training);
                    if (!btnTabChecked)
                    {
                        return Json(new { result = false, msg = Resources.MsgEnterTrainingInfoInProfile, urlRedirect = true, urlRedirectType = 6 });
                    }
                }


                bool RecCertificatesInformationRequired = Convert.ToBoolean(configRepository.GetById("RecCertificatesInformationRequired").ConfigValue);
                bool RecCertificatesInformationDisplay = Convert.ToBoolean(configRepository.GetById("RecCertificatesInformationDisplay").ConfigValue);

                if (RecCertificatesInformationRequired && RecCertificatesInformationDisplay)
                {
                    btnTabChecked = _recruitJobService.CheckEmployeeRecruitInformation(recruitEmployee.RecruitEmployeeCode, (int)RecruitInformationTypes.Certificates);
                    if (!btnTabChecked)
                    {
                        return Json(new { result = false, msg = Resources.MsgEnterCertificatesInfoInProfile, urlRedirect = true, urlRedirectType = 7 });
                    }
                }




                
                // The number of job questions decides the application's state. With no questions,
                // the application is saved already submitted, with client-time Gregorian and Hijri
                // dates, HaveQuestion false and killerQuestion 3. Otherwise only the job and user
                // codes are saved.
                _recruitJobQuestionService = new RecruitJobQuestionService();
                var qustionsCount = _recruitJobQuestionService.GetRecruitJobQuestionsCount(model.RecruitJobCode ?? 0);
                var entity = new ApplyForJobModel
                {
                    RecruitJobCode = model.RecruitJobCode ?? 0,
                    ForeignerUserCode = CurrentUser.ForeignerUserCode
                };
                if (qustionsCount == 0)
                {
                    entity.IsSubmitted = true;
                    var submissionDate = GetClientDateTime(DateTime.UtcNow);
                    entity.SubmissionDate = submissionDate;
                    entity.SubmissionDateHijri = DateUtilities.ConvertDateToHijri(submissionDate);
                    entity.HaveQuestion = false;
                    entity.killerQuestion = 3;
                }
                _applyForJobService = new ApplyForJobService();
                _applyForJobService.Add(entity);
                // OperationResult above zero means the insert succeeded.
                if (_applyForJobService.OperationResult > 0)
                {
                    result = true;
                    msg = Resources.SavedApplyForJob;
                    // With auditing on, the saved row is read back so the log holds its stored
                    // values, and the log is written on a background thread.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newEntity = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode, (model.RecruitJobCode ?? 0));
                        LogDataSave(newEntity);
                    }
                }
                else
                {
                    result = false;
                    msg = global::Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                // Emails go out only for applications that were saved already submitted. When
                // questions exist, the client instead receives qustionsExist = true.
                if (result && qustionsCount == 0)
                {
                    ApplyForJobModel applyForJobModel = _applyForJobService.GetByAppliedJob(CurrentUser.ForeignerUserCode, (model.RecruitJobCode ?? 0));
                    var lstUsers = new List<int> { };
                    lstUsers.Add(CurrentUser.ForeignerUserCode);
                    // The applicant's template comes from the branch connection, while
                    // GetEmailTemplateForEvaluationStage reads its template through
                    // ConnectionString.
                    EmailTemplateRepository emailTeRepository = new EmailTemplateRepository(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
                    EmailTemplateModel emailTemplate = emailTeRepository.GetEmailTemplate((int)EmailTemplateCodes.RecruitmentEvaluation);
                    var toUsers = GetToMailingList(lstUsers);
                    // The send is skipped when none of the applicant's addresses passes
                    // IsValidEmailAddress.
                    if (toUsers != null && toUsers.Any())
                        SendMailWithEmbeddedImagesAsync(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, toUsers, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder??""), "RecruitmentEvaluation", applyForJobModel.ApplyForJobCode ?? 0, (int)AttachmentsCategories.RecruitmentEvaluation);



                    var recruitModel = _recruitJobService.GetById(model.RecruitJobCode ?? 0, CurrentLanguage);

                    if (!String.IsNullOrEmpty(recruitModel.UserCodeResponsibleEvaluation)) 
                    {
                        EmailTemplateCodes emailTemplateCodes = EmailTemplateCodes.RecruitmentUserEvaluation;
                        EmailTemplateModel mailTemplateModel = GetEmailTemplateForEvaluationStage(recruitModel, applyForJobModel, emailTemplateCodes);

                        // The field holds comma-separated user codes, so "4,17" becomes [4, 17]. A
                        // non-numeric entry throws here, and the catch then returns the general
                        // error even though the application is already saved.
                        var lstUsersIds = recruitModel.UserCodeResponsibleEvaluation.Split(',').Select(int.Parse).ToList();
                        var toMailAdressUsers = GetToUserMailingList(lstUsersIds);
                        if (toMailAdressUsers != null && toMailAdressUsers.Any())
                        {
                            SendMailWithEmbeddedImagesAsync(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, toMailAdressUsers, null, null, mailTemplateModel.Subject, mailTemplateModel.Body, Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder??""), "RecruitmentUserEvaluation", applyForJobModel.ApplyForJobCode ?? 0, (int)AttachmentsCategories.RecruitmentEvaluation);

                            // This overwrites result with the notification outcome. A failed
                            // notification therefore returns result false together with the
                            // SavedApplyForJob message. Notifications are created only when at
                            // least one responsible user has a valid email address.
                            result = SendNotificationToUsers(GetClientDateTime(DateTime.UtcNow), applyForJobModel.ApplyForJobCode ?? 0, mailTemplateModel, emailTemplateCodes, lstUsersIds);
                        }
                    }
                }
                
                return Json(new { result = result, msg = msg, urlRedirect = false, qustionsExist = qustionsCount > 0 });
            }
            catch (Exception ex)
            {
                // Exceptions are logged and control falls through to the general error response
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Apply For Job Error", true);
            }
            return Json(new { result = false, msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Loads the template, the job's position and the applicant, and fills the evaluation
        /// fields. Only the template's Body is run through RazorParse; the Subject is returned
        /// unchanged. A null SubmissionDate becomes DateTime.MinValue, formatted as yyyy-MM-dd.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForEvaluationStage(RecruitJobModel recruitModel, ApplyForJobModel applyForJob, EmailTemplateCodes emailTemplateCodes)
        {
            EmailTemplateRepository emailTeRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = emailTeRepository.GetEmailTemplate((int)emailTemplateCodes);

            PositionRepository positionRepository = new PositionRepository(ConnectionString, CurrentLanguage);
            var positionModel = positionRepository.GetById(recruitModel.PositionCode);

            ForeignerUserRepository userRepository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            var foreignerModel = userRepository.GetForeignerById(applyForJob.ForeignerUserCode);

            EvaluationStageFields fields = new EvaluationStageFields();
            fields.CandidateName = foreignerModel.Name;
            fields.CandidateNameAr = foreignerModel.Arabic_Name;

            fields.RecruitmentJobNameAr = positionModel.Arabic_Name;
            fields.RecruitmentJobNameEn = positionModel.Name;
            fields.DateApply = applyForJob.SubmissionDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);
            return emailTemplate;
        }

        /// <summary>
        /// Builds one notification with one unread recipient row per user code and saves it through
        /// ConnectionString. It returns whether the insert succeeded. A repeated user code produces
        /// a repeated recipient row.
        /// </summary>
        private bool SendNotificationToUsers(DateTime clientDateTime, int applyForJobCode, EmailTemplateModel emailTemplate, EmailTemplateCodes notificationType, List<int> users)
        {
            // An empty or null list counts as success without writing anything.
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
                CreatedBy = (int)UserConstantInfo.SystemAdmin,
                CreationDate = clientDateTime,
                NotificationUrl = Url.Action("Index", "RecruitJobCandidates", new { area = "Recruitment" }) + "?SrchApplyForJobCode=" + EncryptionManager.EncryptUrl(applyForJobCode.ToString()),
            };

            foreach (var _userCode in users)
            {
                notification.NotificationUsers.Add(
                   new NotificationUserModel
                   {
                       UserCode = _userCode,
                       IsReaded = false
                   }
                );
            }
            NotificationRepository notificationsRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
            notificationsRepository.Add(notification);
            return notificationsRepository.OperationResult > 0;
        }

        /// <summary>
        /// Writes an Add audit entry for the new application without delaying the response.
        /// </summary>
        private void LogDataSave(ApplyForJobModel newEntity)
        {
            // The request, user code and connection strings are read here, on the request thread,
            // so the worker thread does not read them from the request context itself.
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                LoggingModel loggingEntity = new LoggingModel();
                loggingEntity.OldEntity = null;
                loggingEntity.NewEntity = newEntity;
                loggingEntity.Remarks = "Add Apply For Job ";
                loggingEntity.RemarksAr = "إضافة التقدم على الوظيفة ";
                loggingEntity.AuditType = AuditTypes.Add;

                LogAsync(request, userCode, new List<LoggingModel> { loggingEntity },
                    connectionString, loggingConnectionString);
            });
            // As a background thread, it does not keep the process alive. Its work is not awaited,
            // and any exception in it is not caught here.
            t.IsBackground = true;
            t.Start();
        }
       

        /// <summary>
        /// Looks up foreigner users by code through the branch connection. It drops addresses that
        /// fail IsValidEmailAddress and pairs each remaining address with the user's name as its
        /// display name.
        /// </summary>
        private List<MailAddress> GetToMailingList(List<int> lstForeignerUser)
        {
            ForeignerUserRepository repository = new ForeignerUserRepository(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
            var source = repository.GetEmailForeignerUser(lstForeignerUser);
            return source.Where(p => IsValidEmailAddress(p.Email)).Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }
        /// <summary>
        /// Same filtering as GetToMailingList, but it looks up internal security users, such as
        /// those responsible for evaluation, instead of foreigner users.
        /// </summary>
        private List<MailAddress> GetToUserMailingList(List<int> lstUser)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
            var source = securityUserRepository.GetUsersByIds(lstUser);
            return source.Where(p => IsValidEmailAddress(p.Email)).Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }
    }
}
