/*
 * Holds the relative request paths for the recruitment features and registers the MVC area that
 * routes Recruitment URLs. ApiEndPoints has one static prefix property per controller. Every
 * action property appends '/' and the action name to its prefix, so each value has the form
 * Controller/Action with no leading or trailing slash. RecruitmentAreaRegistration does not use
 * the path table: the framework calls RegisterArea at start-up to map
 * Recruitment/{controller}/{action}/{id}. Nothing here keeps state, and every getter builds its
 * string each time it is read.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Routing;

namespace  ERPWeb.Areas.Recruitment
{
    /// <summary>
    /// A static lookup of endpoint strings with no instance members, so callers read the properties
    /// directly, for example ApiEndPoints.GetCompanySizeList. Each action property joins its
    /// controller prefix when it is read, so changing one prefix property such as CompanySize
    /// renames every path built from it.
    /// </summary>
    public class ApiEndPoints
    {

        /// <summary>
        /// Controller prefix for company size. The three properties below read it, so
        /// GetCompanySizeList returns 'CompanySize/GetCompanySizeList'.
        /// </summary>
        public static string CompanySize { get => "CompanySize"; }
        public static string GetCompanySizeList { get => CompanySize + "/GetCompanySizeList"; }
        public static string GetCompanySizeSearch { get => CompanySize + "/GetCompanySizeSearch"; }
        /// <summary>
        /// Path for the from/to existence check on company sizes. The path carries no query values,
        /// so the caller has to add them.
        /// </summary>
        public static string IsFromToExist { get => CompanySize + "/IsFromToExist"; }


        /// <summary>
        /// Prefix for company domain paths, built the same way as the company size group.
        /// </summary>
        public static string CompanyDomain { get => "CompanyDomain"; }
        public static string GetCompanyDomainList { get => CompanyDomain + "/GetCompanyDomainList"; }
        public static string GetCompanyDomainSearch { get => CompanyDomain + "/GetCompanyDomainSearch"; }
        /// <summary>
        /// The action segment is copied exactly as written, casing included, giving
        /// 'CompanyDomain/IsCompanyDomainExistinJobs'.
        /// </summary>
        public static string IsCompanyDomainExistinJobs { get => CompanyDomain + "/IsCompanyDomainExistinJobs"; }


        /// <summary>
        /// Endorsement has a single action path under its prefix.
        /// </summary>
        public static string Endorsement { get => "Endorsement"; }
        public static string GetFirstEndorsement { get => Endorsement + "/GetFirstEndorsement"; }
       

        /// <summary>
        /// Evaluation parameter paths: list and search, the active subset, the subset for an
        /// interview stage, and the parameter type lookup.
        /// </summary>
        public static string EvaluationParameter { get => "EvaluationParameter"; }
        public static string GetEvaluationParameterList { get => EvaluationParameter + "/GetEvaluationParameterList"; }
        public static string GetEvaluationParameterSearch { get => EvaluationParameter + "/GetEvaluationParameterSearch"; }
        public static string GetActiveEvaluationParameters { get => EvaluationParameter + "/GetActiveEvaluationParameters"; }
        public static string GetEvaluationParameterForInterviewStage { get => EvaluationParameter + "/GetEvaluationParameterForInterviewStage"; }
        public static string GetParameterTypes { get => EvaluationParameter + "/GetParameterTypes"; }


        /// <summary>
        /// GetAllJobsList uses the JobCategory prefix, so it resolves to
        /// 'JobCategory/GetAllJobsList'.
        /// </summary>
        public static string JobCategory { get => "JobCategory"; }
        public static string GetJobCategorySearch { get => JobCategory + "/GetJobCategorySearch"; }
        public static string GetAllJobsList { get => JobCategory + "/GetAllJobsList"; }
        public static string GetJobCategoryList { get => JobCategory + "/GetJobCategoryList"; }

        /// <summary>
        /// Job offer parameter paths include ordering support: GetMaxOrderNo, the sorting read path
        /// and UpdateSorting all share this prefix.
        /// </summary>
        public static string JobOfferParameter { get => "JobOfferParameter"; }
        public static string GetJobOfferParameterSearch { get => JobOfferParameter + "/GetJobOfferParameterSearch"; }
        public static string GetMaxOrderNo { get => JobOfferParameter + "/GetMaxOrderNo"; }
        /// <summary>
        /// The underscore in SortingJobGroupParameter_Read is part of the action segment and is
        /// kept as written.
        /// </summary>
        public static string SortingJobGroupParameter_Read { get => JobOfferParameter + "/SortingJobGroupParameter_Read"; }
        public static string UpdateSorting { get => JobOfferParameter + "/UpdateSorting"; }
        public static string GetActiveJobOfferParameters { get => JobOfferParameter + "/GetActiveJobOfferParameters"; }

        /// <summary>
        /// Group prefix with a single search path, separate from the JobOfferParameter prefix
        /// above.
        /// </summary>
        public static string JobOfferParameterGroup { get => "JobOfferParameterGroup"; }
        public static string GetJobOfferParameterGroupSearch { get => JobOfferParameterGroup + "/GetJobOfferParameterGroupSearch"; }
        
        /// <summary>
        /// JobRole, JobType, RejectHiring, RecruitRequiredFile and VisaStatus each have one search
        /// path, built the same way.
        /// </summary>
        public static string JobRole { get => "JobRole"; }
        public static string GetJobRoleSearch { get => JobRole + "/GetJobRoleSearch"; }

        public static string JobType { get => "JobType"; }
        public static string GetJobTypeSearch { get => JobType + "/GetJobTypeSearch"; }

        public static string RejectHiring { get => "RejectHiring"; }
        /// <summary>
        /// The action text here is GetReasonsRejectHiringsSearch under the RejectHiring prefix, so
        /// the result is 'RejectHiring/GetReasonsRejectHiringsSearch'.
        /// </summary>
        public static string GetReasonsRejectHiringsSearch { get => RejectHiring + "/GetReasonsRejectHiringsSearch"; }

        public static string RecruitRequiredFile { get => "RecruitRequiredFile"; }
        public static string GetRecruitRequiredFilesSearch { get => RecruitRequiredFile + "/GetRecruitRequiredFilesSearch"; }

        public static string VisaStatus { get => "VisaStatus"; }
        public static string GetVisaStatusSearch { get => VisaStatus + "/GetVisaStatusSearch"; }

        /// <summary>
        /// Work site paths: a full list and a search.
        /// </summary>
        public static string WorkSite { get => "WorkSite"; }
        public static string GetWorkSiteList { get => WorkSite + "/GetWorkSiteList"; }
        public static string GetWorkSiteSearch { get => WorkSite + "/GetWorkSiteSearch"; }


        public static string JobApplySteps { get => "JobApplySteps"; }
        public static string GetJobApplyStepsSearch { get => JobApplySteps + "/GetPersonalInterviewStagessSearch"; }


        /// <summary>
        /// Question template paths: a search and a type list, then a Get/Add/Edit set for each of
        /// the four question kinds below, all under this prefix.
        /// </summary>
        public static string QuestionTemplate { get => "QuestionTemplate"; }
        public static string GetQuestionTemplatesSearch { get => QuestionTemplate + "/GetQuestionTemplatesSearch"; }
        public static string GetAllQuestionTypesList { get => QuestionTemplate + "/GetAllQuestionTypesList"; }

        /// <summary>
        /// Closed question set. For example, AddClosedQuestion gives
        /// 'QuestionTemplate/AddClosedQuestion'.
        /// </summary>
        public static string GetClosedQuestion { get => QuestionTemplate + "/GetClosedQuestion"; }
        public static string AddClosedQuestion { get => QuestionTemplate + "/AddClosedQuestion"; }
        public static string EditClosedQuestion { get => QuestionTemplate + "/EditClosedQuestion"; }

        /// <summary>
        /// Numeric range question set, named the same way as the closed set.
        /// </summary>
        public static string GetNumRangeQuestion { get => QuestionTemplate + "/GetNumRangeQuestion"; }
        public static string AddNumRangeQuestion { get => QuestionTemplate + "/AddNumRangeQuestion"; }
        public static string EditNumRangeQuestion { get => QuestionTemplate + "/EditNumRangeQuestion"; }

        /// <summary>
        /// Date range question set.
        /// </summary>
        public static string GetDateRangeQuestion { get => QuestionTemplate + "/GetDateRangeQuestion"; }
        public static string AddDateRangeQuestion { get => QuestionTemplate + "/AddDateRangeQuestion"; }
        public static string EditDateRangeQuestion { get => QuestionTemplate + "/EditDateRangeQuestion"; }

        /// <summary>
        /// Multiple choice question set.
        /// </summary>
        public static string GetMultiChoiceQuestion { get => QuestionTemplate + "/GetMultiChoiceQuestion"; }
        public static string AddMultiChoiceQuestion { get => QuestionTemplate + "/AddMultiChoiceQuestion"; }
        public static string EditMultiChoiceQuestion { get => QuestionTemplate + "/EditMultiChoiceQuestion"; }

        /// <summary>
        /// Candidate paths for a recruit job: reading and detailing candidates, the maximum total
        /// grade, saving a candidate, the job's questions and answers, name lookups and the
        /// evaluation email send.
        /// </summary>
        public static string RecruitJobCandidates { get => "RecruitJobCandidates"; }
        public static string GetCandidates { get => RecruitJobCandidates + "/GetCandidates"; }
        /// <summary>
        /// Candidates_Read keeps its underscore in the action segment.
        /// </summary>
        public static string Candidates_Read { get => RecruitJobCandidates + "/Candidates_Read"; }
        public static string GetCandidateDetails { get => RecruitJobCandidates + "/GetCandidateDetails"; }
        public static string GetMaxTotalGrade { get => RecruitJobCandidates + "/GetMaxTotalGrade"; }
        public static string SaveRecruitJobCandidate { get => RecruitJobCandidates + "/SaveRecruitJobCandidate"; }
        public static string GetLstRecruitJobQuestion { get => RecruitJobCandidates + "/GetLstRecruitJobQuestion"; }
        public static string GetLstRecruitJobAnswer { get => RecruitJobCandidates + "/GetLstRecruitJobAnswer"; }
        public static string GetJobName { get => RecruitJobCandidates + "/GetJobName"; }
        public static string GetCandidateName { get => RecruitJobCandidates + "/GetCandidateName"; }
        public static string SentEmailRecruitEvaluation { get => RecruitJobCandidates + "/SentEmailRecruitEvaluation"; }


        /// <summary>
        /// The candidate invitation prefix covers three groups of actions: invitations, job offers
        /// and hiring. All of them resolve under 'CandidateInvitation/'.
        /// </summary>
        public static string CandidateInvitation { get => "CandidateInvitation"; }
        public static string GetCandidateInvitation { get => CandidateInvitation + "/GetCandidateInvitation"; }
        public static string GetCandidateInvitationSearch { get => CandidateInvitation + "/GetCandidateInvitationSearch"; }
        public static string GetSendInvitation { get => CandidateInvitation + "/GetSendInvitation"; }
        public static string PostSendInvitation { get => CandidateInvitation + "/PostSendInvitation"; }
        public static string GetCandidatesForJobOffer { get => CandidateInvitation + "/GetCandidatesForJobOffer"; }

        /// <summary>
        /// Job offer actions share the invitation prefix. For example, SaveJobOffer gives
        /// 'CandidateInvitation/SaveJobOffer'.
        /// </summary>
        public static string GetJobOffer { get => CandidateInvitation + "/GetJobOffer"; }
        public static string GetOfferDetailsById { get => CandidateInvitation + "/GetOfferDetailsById"; }
        public static string GetJobOfferParameters { get => CandidateInvitation + "/GetJobOfferParameters"; }
        public static string GetCandidateJobOfferData { get => CandidateInvitation + "/GetCandidateJobOfferData"; }
        public static string GetMaxJobOfferCode { get => CandidateInvitation + "/GetMaxJobOfferCode"; }
        public static string SaveJobOffer { get => CandidateInvitation + "/SaveJobOffer"; }
        public static string UpdateJobOfferSendEmail { get => CandidateInvitation + "/UpdateJobOfferSendEmail"; }
        public static string CancelJobOffer { get => CandidateInvitation + "/CancelJobOffer"; }

        /// <summary>
        /// Hiring actions, also under the invitation prefix.
        /// </summary>
        public static string GetCandidatesForHire { get => CandidateInvitation + "/GetCandidatesForHire"; }
        public static string GetByAppliedJob { get => CandidateInvitation + "/GetByAppliedJob"; }
        public static string GetHiringDetails { get => CandidateInvitation + "/GetHiringDetails"; }
        public static string SaveHiringDetails { get => CandidateInvitation + "/SaveHiringDetails"; }
        public static string UpdateCandidateIsHired { get => CandidateInvitation + "/UpdateCandidateIsHired"; }

        

        /// <summary>
        /// Recruit job paths: search, interview stages, applications by job code, online publishing
        /// and its column choice, and foreigner user lookups.
        /// </summary>
        public static string RecruitJob { get => "RecruitJob"; }
        public static string GetRecruitJobSearch { get => RecruitJob + "/GetRecruitJobSearch"; }
        public static string GetPersonalInterviewStagesRecJob { get => RecruitJob + "/GetPersonalInterviewStagesRecJob"; }
        public static string GetApplyForJobListByRecruitJobCode { get => RecruitJob + "/GetApplyForJobListByRecruitJobCode"; }
        public static string PublishOnline { get => RecruitJob + "/PublishOnline"; }
        public static string GetRecruitJobPositionName { get => RecruitJob + "/GetRecruitJobPositionName"; }
        public static string IsRecJobSubmitedInApplyForJob { get => RecruitJob + "/IsRecJobSubmitedInApplyForJob"; }
        public static string GetRecruitJobOnlineColumns { get => RecruitJob + "/GetRecruitJobOnlineColumns"; }
        public static string SaveFieldsDisplayOnline { get => RecruitJob + "/SaveFieldsDisplayOnline"; }
        public static string GetOnlineJobs { get => RecruitJob + "/GetOnlineJobs"; }
        /// <summary>
        /// These four foreigner user lookups differ only by key: none, code, code with candidate
        /// details, and recruit job code.
        /// </summary>
        public static string GetForeignerUser { get => RecruitJob + "/GetForeignerUser"; }
        public static string GetForeignerUserByCode { get => RecruitJob + "/GetForeignerUserByCode"; }
        public static string GetForeignerUserAndCandidateDetailsByCode { get => RecruitJob + "/GetForeignerUserAndCandidateDetailsByCode"; }
        public static string GetForeignerUserByRecruitJobCode { get => RecruitJob + "/GetForeignerUserByRecruitJobCode"; }
        public static string GetForeignerJobStage { get => RecruitJob + "/GetForeignerJobStage"; }
        public static string GetApplyForJobById { get => RecruitJob + "/GetApplyForJobById"; }
        public static string GetRecruitJobPositionCodeList { get => RecruitJob + "/GetRecruitJobPositionCodeList"; }

        /// <summary>
        /// Interview result paths: reading and saving results, plus the candidate and detail
        /// lookups.
        /// </summary>
        public static string InterviewResult { get => "InterviewResult"; }
        public static string GetInvitationResult { get => InterviewResult + "/GetInvitationResult"; }
        public static string SaveInterviewResult { get => InterviewResult + "/SaveInterviewResult"; }
        public static string GetCandidatesForInterviewResult { get => InterviewResult + "/GetCandidatesForInterviewResult"; }
        public static string GetInterviewDetails { get => InterviewResult + "/GetInterviewDetails"; }

        /// <summary>
        /// Recruit job question paths. The four typed getters match the question template kinds but
        /// use this prefix, so GetRecruitJobClosedQuestion gives
        /// 'RecruitJobQuestion/GetRecruitJobClosedQuestion'.
        /// </summary>
        public static string RecruitJobQuestion { get => "RecruitJobQuestion"; }

        public static string GetRecruitJobQuestionSearch { get => RecruitJobQuestion + "/GetRecruitJobQuestionSearch"; }
        public static string GetQuestionTemplateForRecruitJob { get => RecruitJobQuestion + "/GetQuestionTemplateForRecruitJob"; }
        public static string CheckRecruitJobAnswerExist { get => RecruitJobQuestion + "/CheckRecruitJobAnswerExist"; }

        public static string GetRecruitJobClosedQuestion { get => RecruitJobQuestion + "/GetRecruitJobClosedQuestion"; }
        public static string GetRecruitJobNumRangeQuestion { get => RecruitJobQuestion + "/GetRecruitJobNumRangeQuestion"; }
        public static string GetRecruitJobDateRangeQuestion { get => RecruitJobQuestion + "/GetRecruitJobDateRangeQuestion"; }
        public static string GetRecruitJobMultiChoiceQuestion { get => RecruitJobQuestion + "/GetRecruitJobMultiChoiceQuestion"; }

        public static string GetRecruitJobQuestionsCount { get => RecruitJobQuestion + "/GetRecruitJobQuestionsCount"; }

        /// <summary>
        /// Job stage paths: a stage search and its update.
        /// </summary>
        public static string RecruitJobStages { get => "RecruitJobStages"; }
        public static string GetForeignerJobStagesSearch { get => RecruitJobStages + "/GetForeignerJobStagesSearch"; }
        public static string UpdateForeignerJobStages { get => RecruitJobStages + "/UpdateForeignerJobStages"; }

        /// <summary>
        /// Candidate status paths: applied jobs for a recruit job and a candidate's stages.
        /// </summary>
        public static string CandidatesStatus { get => "CandidatesStatus"; }
        public static string GetCandidatesAppliedJobsByRecJob { get => CandidatesStatus + "/GetCandidatesAppliedJobsByRecJob"; }
        public static string GetCandidateApplyingStages { get => CandidatesStatus + "/GetCandidateApplyingStages"; }



        /// <summary>
        /// Recruit employee data paths: seven reads, one per profile section, then
        /// EditForeignerUser and ForgotPassword, which also resolve under 'RecruitEmployeeData/'.
        /// </summary>
        public static string RecruitEmployeeData { get => "RecruitEmployeeData"; }
        public static string GetRecruitEmployeeContacts { get => RecruitEmployeeData + "/GetRecruitEmployeeContacts"; }
        public static string GetRecruitEmployeeReferences { get => RecruitEmployeeData + "/GetRecruitEmployeeReferences"; }
        public static string GetRecruitEmployeeExperiances { get => RecruitEmployeeData + "/GetRecruitEmployeeExperiances"; }
        public static string GetRecruitEmployeeEducations { get => RecruitEmployeeData + "/GetRecruitEmployeeEducations"; }
        public static string GetRecruitEmployeeSkills { get => RecruitEmployeeData + "/GetRecruitEmployeeSkills"; }
        public static string GetRecruitEmployeeTrainings { get => RecruitEmployeeData + "/GetRecruitEmployeeTrainings"; }
        public static string GetRecruitEmployeeCertificates { get => RecruitEmployeeData + "/GetRecruitEmployeeCertificates"; }
        public static string EditForeignerUser { get => RecruitEmployeeData + "/EditForeignerUser"; }
        public static string ForgotPassword { get => RecruitEmployeeData + "/ForgotPassword"; }
        /// <summary>
        /// A new prefix starts here. The three UndeclaredPosition paths use it, not the
        /// RecruitEmployeeData prefix above.
        /// </summary>
        public static string UndeclaredPosition { get => "UndeclaredPosition"; }
        public static string GetAllRecruitEmployeeUndeclaredPosition { get => UndeclaredPosition + "/GetAllRecruitEmployeeUndeclaredPosition"; }

        public static string CandidatesUndeclaredPosition { get => UndeclaredPosition + "/CandidatesUndeclaredPosition"; }
        public static string ApplyForJobOfUndeclaredPosition { get => UndeclaredPosition + "/ApplyForJobOfUndeclaredPosition"; }


        /// <summary>
        /// Terms and conditions paths: reading them, approving them for all users, and reading
        /// approvals.
        /// </summary>
        public static string RecruitmentTermAndCondition { get => "RecruitmentTermAndCondition"; }
        public static string GetTermAndCondition { get => RecruitmentTermAndCondition + "/GetTermAndCondition"; }
        public static string UpdateApproveTermsAndConditionsForAllUser { get => RecruitmentTermAndCondition + "/UpdateApproveTermsAndConditionsForAllUser"; }
        public static string GetApproveTermsAndConditions { get => RecruitmentTermAndCondition + "/GetApproveTermsAndConditions"; }
    }

    /// <summary>
    /// Registers the Recruitment MVC area; the framework's area registration finds this subclass at
    /// start-up.
    /// </summary>
    public class RecruitmentAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                // The area name given to the framework; it matches the literal 'Recruitment'
                // prefix in the route template below.
                return "Recruitment";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Maps one route named 'Recruitment_default'. Recruitment/RecruitJob/Edit/7 gives
            // controller RecruitJob, action Edit and id 7, while Recruitment/RecruitJob alone
            // falls back to action Index with no id. The controller segment has no default, so a
            // bare Recruitment URL does not match.
            context.MapRoute(
                "Recruitment_default",
                "Recruitment/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
