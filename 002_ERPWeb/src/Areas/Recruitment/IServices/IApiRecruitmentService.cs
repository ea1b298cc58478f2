// The service contract the controllers are given (Unity maps it to its one implementation).
using Models.Base;
using Models.Common;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Recruitment.IServices
{
    public interface IApiRecruitmentService
    {
        #region CompanySize
        Task<SST.Integration.Dto.WebApiResponse<CompanySizeModel>> AddCompanySize(CompanySizeModel model);
        Task<SST.Integration.Dto.WebApiResponse<CompanySizeModel>> EditCompanySize(CompanySizeModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<CompanySizeModel>>> GetCompanySizeList();
        Task<SST.Integration.Dto.WebApiResponse<IList<CompanySizeModel>>> GetCompanySizes();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompanySizeModel>>> GetCompanySizes_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<CompanySizeModel>> GetCompanySizes(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCompanySize(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> IsFromToExist(int fromSize, int toSize, int? companySizeCode);
        #endregion
        #region CompanyDomain
        Task<SST.Integration.Dto.WebApiResponse<CompanyDomainModel>> AddCompanyDomain(CompanyDomainModel model);
        Task<SST.Integration.Dto.WebApiResponse<CompanyDomainModel>> EditCompanyDomain(CompanyDomainModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<CompanyDomainModel>>> GetCompanyDomainList();
        Task<SST.Integration.Dto.WebApiResponse<IList<CompanyDomainModel>>> GetCompanyDomains();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompanyDomainModel>>> GetCompanyDomains_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<CompanyDomainModel>> GetCompanyDomains(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCompanyDomain(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> IsCompanyDomainExistinJobs(object key);
        #endregion
        #region Endorsement
        Task<SST.Integration.Dto.WebApiResponse<EndorsementModel>> AddEndorsement(EndorsementModel model);
        Task<SST.Integration.Dto.WebApiResponse<EndorsementModel>> EditEndorsement(EndorsementModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<EndorsementModel>> GetFirstEndorsement();
        #endregion
        #region EvaluationParameter
        Task<SST.Integration.Dto.WebApiResponse<EvaluationParameterModel>> AddEvaluationParameter(EvaluationParameterModel model);
        Task<SST.Integration.Dto.WebApiResponse<EvaluationParameterModel>> EditEvaluationParameter(EvaluationParameterModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetEvaluationParameterList();
        Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetEvaluationParameters();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<EvaluationParameterModel>>> GetEvaluationParameters_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<EvaluationParameterModel>> GetEvaluationParameters(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveEvaluationParameter(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetActiveEvaluationParameters();
        Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetEvaluationParameterForInterviewStage();
        Task<SST.Integration.Dto.WebApiResponse<IList<ParameterTypeModel>>> GetParameterTypes();
        #endregion
        #region JobCategory
        Task<SST.Integration.Dto.WebApiResponse<JobCategoryModel>> AddJobCategory(JobCategoryModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobCategoryModel>> EditJobCategory(JobCategoryModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobCategoryModel>>> GetJobCategorys();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobCategoryModel>>> GetJobCategorys_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<JobCategoryModel>> GetJobCategorys(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobModel>>> GetAllJobsList();
        Task<SST.Integration.Dto.WebApiResponse<IList<JobCategoryModel>>> GetJobCategoryList();
        #endregion
        #region JobOfferParameter
        Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterModel>> AddJobOfferParameter(JobOfferParameterModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterModel>> EditJobOfferParameter(JobOfferParameterModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobOfferParameterModel>>> GetJobOfferParameters();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobOfferParameterModel>>> GetJobOfferParameters_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterModel>> GetJobOfferParameters(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobOfferParameter(object key);
        Task<SST.Integration.Dto.WebApiResponse<int>> GetMaxOrderNo(int jobOfferParameterGroupCode);
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobOfferParameterModel>>> SortingJobGroupParameter_Read(SearchSortingJobOfferParameterGroup searchSortingJobOfferParameterGroup);
        Task<SST.Integration.Dto.WebApiResponse<int>> UpdateJobParameterSort(List<JobOfferParameterModel> lstJobOfferParameter);
        #endregion
        #region JobOfferParameterGroup
        Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterGroupModel>> AddJobOfferParameterGroup(JobOfferParameterGroupModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterGroupModel>> EditJobOfferParameterGroup(JobOfferParameterGroupModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobOfferParameterGroupModel>>> GetJobOfferParameterGroups();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobOfferParameterGroupModel>>> GetJobOfferParameterGroups_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterGroupModel>> GetJobOfferParameterGroups(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobOfferParameterGroup(object key);
        #endregion
        #region JobRole
        Task<SST.Integration.Dto.WebApiResponse<JobRoleModel>> AddJobRole(JobRoleModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobRoleModel>> EditJobRole(JobRoleModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobRoleModel>>> GetJobRoles();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobRoleModel>>> GetJobRoles_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<JobRoleModel>> GetJobRoles(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobRole(object key);
        #endregion
        #region JobType
        Task<SST.Integration.Dto.WebApiResponse<JobTypeModel>> AddJobType(JobTypeModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobTypeModel>> EditJobType(JobTypeModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobTypeModel>>> GetJobTypes();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobTypeModel>>> GetJobTypes_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<JobTypeModel>> GetJobTypes(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobType(object key);
        #endregion
        #region RejectHiring
        Task<SST.Integration.Dto.WebApiResponse<RejectHiringModel>> AddReasonsRejectHiring(RejectHiringModel model);
        Task<SST.Integration.Dto.WebApiResponse<RejectHiringModel>> EditReasonsRejectHiring(RejectHiringModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<RejectHiringModel>>> GetReasonsRejectHirings();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RejectHiringModel>>> GetReasonsRejectHirings_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<RejectHiringModel>> GetReasonsRejectHirings(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveReasonsRejectHiring(object key);
        #endregion
        #region RecruitRequiredFile
        Task<SST.Integration.Dto.WebApiResponse<RecruitRequiredFileModel>> AddRecruitRequiredFiles(RecruitRequiredFileModel model);
        Task<SST.Integration.Dto.WebApiResponse<RecruitRequiredFileModel>> EditRecruitRequiredFiles(RecruitRequiredFileModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<RecruitRequiredFileModel>>> GetRecruitRequiredFiles();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitRequiredFileModel>>> GetRecruitRequiredFiless_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<RecruitRequiredFileModel>> GetRecruitRequiredFiles(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveRecruitRequiredFiles(object key);
        #endregion
        #region VisaStatus
        Task<SST.Integration.Dto.WebApiResponse<VisaStatusModel>> AddVisaStatus(VisaStatusModel model);
        Task<SST.Integration.Dto.WebApiResponse<VisaStatusModel>> EditVisaStatus(VisaStatusModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<VisaStatusModel>>> GetVisaStatus();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<VisaStatusModel>>> GetVisaStatuss_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<VisaStatusModel>> GetVisaStatus(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveVisaStatus(object key);
        #endregion
        #region WorkSite
        Task<SST.Integration.Dto.WebApiResponse<WorkSiteModel>> AddWorkSite(WorkSiteModel model);
        Task<SST.Integration.Dto.WebApiResponse<WorkSiteModel>> EditWorkSite(WorkSiteModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<WorkSiteModel>>> GetWorkSiteList();
        Task<SST.Integration.Dto.WebApiResponse<IList<WorkSiteModel>>> GetWorkSites();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<WorkSiteModel>>> GetWorkSites_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<WorkSiteModel>> GetWorkSites(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveWorkSite(object key);
        #endregion
        #region QuestionTemplate
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddQuestionTemplate(QuestionTemplateModel model);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditQuestionTemplate(QuestionTemplateModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<QuestionTypeModel>>> GetAllQuestionTypesList();
        Task<SST.Integration.Dto.WebApiResponse<IList<QuestionTemplateModel>>> GetQuestionTemplates();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<QuestionTemplateModel>>> GetQuestionTemplates_Read(QuestionTemplateSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> GetQuestionTemplates(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveQuestionTemplate(object key);
        Task<SST.Integration.Dto.WebApiResponse<ClosedQuestionTemplateModel>> GetClosedQuestion(int id);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddClosedQuestion(QuestionTemplateModel model);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditClosedQuestion(QuestionTemplateModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<NumRangeQuestionTemplateModel>> GetNumRangeQuestion(int id);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddNumRangeQuestion(QuestionTemplateModel model);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditNumRangeQuestion(QuestionTemplateModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<DateRangeQuestionTemplateModel>> GetDateRangeQuestion(int id);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddDateRangeQuestion(QuestionTemplateModel model);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditDateRangeQuestion(QuestionTemplateModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<MultiChoiceQuestionTemplateModel>> GetMultiChoiceQuestion(int id);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddMultiChoiceQuestion(QuestionTemplateModel model);
        Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditMultiChoiceQuestion(QuestionTemplateModel model, object key);
        #endregion
        #region Personal Interview Stages
        Task<SST.Integration.Dto.WebApiResponse<PersonalInterviewStagesModel>> AddPersonalInterviewStage(PersonalInterviewStagesModel model);
        Task<SST.Integration.Dto.WebApiResponse<PersonalInterviewStagesModel>> EditPersonalInterviewStage(PersonalInterviewStagesModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<PersonalInterviewStagesModel>>> GetPersonalInterviewStages();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<PersonalInterviewStagesModel>>> GetPersonalInterviewStages_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<PersonalInterviewStagesModel>> GetPersonalInterviewStages(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemovePersonalInterviewStage(object key);
        #endregion
        #region Candidates
        Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobCandidatesModel>>> GetCandidates();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>> Candidates_Read(RecruitJobCandidatesSearch search);
        Task<SST.Integration.Dto.WebApiResponse<int>> GetMaxTotalGrade(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobQuestionModel>>> GetLstRecruitJobQuestion(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<List<JobQuestionAnswerModel>>> GetLstRecruitJobAnswer(int foreignerUserCode, int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<List<ApplyForJobApiModel>>> SaveEvaluationstatus(List<ApplyForJobApiModel> models);
        Task<SST.Integration.Dto.WebApiResponse<int>> SentEmailRecruitEvaluation(int foreignerUserCode, int applyForJobCode, byte? generalTypeCode, int evaluationStatus);
        Task<SST.Integration.Dto.WebApiResponse<RecruitEmployeeModel>> GetCandidateDetails(int foreignerUserCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<CandidateApplyingStagesModel>>> GetCandidateInvitation();
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>> GetCandidateInvitationSearch(CandidateApplyingStagesSearch search);
        Task<SST.Integration.Dto.WebApiResponse<JobApplyingStageDetailModel>> GetSendInvitation(int jobApplyingStageCode, int personalInterviewStageCode, int userCode);
        Task<SST.Integration.Dto.WebApiResponse<JobApplyingStageDetailModel>> PostSendInvitation(JobApplyingStageDetailModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferModel>> SaveJobOffer(JobOfferModel model);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferModel>> UpdateJobOfferSendEmail(JobOfferModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CancelJobOffer(int model);
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>> GetCandidatesForHire(RecruitJobCandidatesSearch search);
        Task<SST.Integration.Dto.WebApiResponse<ApplyForJobApiModel>> GetByAppliedJob(int recruitJobCode, int foreignerUserCode);
        Task<SST.Integration.Dto.WebApiResponse<HirinigDetailsModel>> GetHiringDetails(int applyForJobCode);
        Task<SST.Integration.Dto.WebApiResponse<HirinigDetailsModel>> SaveHiringDetails(HirinigDetailsModel model);
        Task<SST.Integration.Dto.WebApiResponse<int>> UpdateCandidateIsHired(ApplyForJobApiModel model);
        #endregion
        #region Recruit Job
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobModel>>> GetRecruitJobDetialSearch(RecruitJobSearch search);
        Task<SST.Integration.Dto.WebApiResponse<RecruitJobModel>> GetRecruitJob(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<ApplyForJobModel>>> GetApplyForJobListByRecruitJobCode(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobStagesModel>>> GetPersonalInterviewStagesRecJob(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<RecruitJobModel>> AddRecruitJob(RecruitJobModel model);
        Task<SST.Integration.Dto.WebApiResponse<RecruitJobModel>> EditRecruitJob(RecruitJobModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<int>> RecruitJobPublishOnline(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<JobOfferParameterModel>>> GetActiveJobOfferParameters();
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveRecruitJob(object key);
        Task<SST.Integration.Dto.WebApiResponse<string>> GetRecruitJobPositionName(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<bool>> IsRecJobSubmitedInApplyForJob(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobOnlineColumnModel>>> GetRecruitJobOnlineColumns(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobOnlineColumnModel>>> SaveFieldsDisplayOnline(IList<RecruitJobOnlineColumnModel> lstRecruitJobOnlineColumn);
        Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobModel>>> GetOnlineJobs();
        #endregion
        #region ForeignerUser
        Task<SST.Integration.Dto.WebApiResponse<IList<ForeignerUserModel>>> GetForeignerUser();
        Task<SST.Integration.Dto.WebApiResponse<ForeignerUserModel>> GetForeignerUserById(int foreignerUserId);
        Task<SST.Integration.Dto.WebApiResponse<ApiForeignerUserAndCandidatesCustom>> GetForeignerUserAndDetailsById(int foreignerUserId);
        Task<SST.Integration.Dto.WebApiResponse<IList<ForeignerUserModel>>> GetForeignerUserByRecruitJobCode(int recruitJobCode);
        #endregion
        #region Applying Stage
        Task<SST.Integration.Dto.WebApiResponse<IList<ForeignerJobStagesModel>>> GetForeignerJobStage(int recruitJobCode, int foreignerUserCode);
        Task<SST.Integration.Dto.WebApiResponse<ApplyForJobApiModel>> GetApplyForJobById(int applyJobCode);
        Task<SST.Integration.Dto.WebApiResponse<List<string>>> GetRecruitJobPositionCodeList(int recruitJobCode);
        #endregion
        #region JobOffer
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>> GetCandidatesForJobOffer(RecruitJobCandidatesSearch search);
        Task<SST.Integration.Dto.WebApiResponse<List<JobOfferModel>>> GetJobOffer(int recruitJobCode, int foreignerUserCode);
        Task<SST.Integration.Dto.WebApiResponse<JobOfferModel>> GetOfferDetailsById(int jobOfferCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobOfferParameterModel>>> GetJobOfferParametersByRecruitJobCode(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<CandidateJobOfferDataDto>> GetCandidateJobOfferData(int recruitJobCode, int foreignerUserCode);
        Task<SST.Integration.Dto.WebApiResponse<int>> GetMaxJobOfferCode(int recruitJobCode, int foreignerUserCode);
        #endregion
        #region Personal Interview User
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>> GetCandidatesForInterviewResult(CandidateApplyingStagesSearch search);
        Task<SST.Integration.Dto.WebApiResponse<InvitationResultDataDtoModel>> GetInvitationResult(int jobApplyingStageCode, int userCode, int personalInterviewStageCode, int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<InterviewDetailslModel>> GetInterviewDetails(int jobApplyingStageCode, int foreignerUserCode, int personalInterviewStageCode, int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<JobApplyingStageDetailModel>> SaveInterviewResult(JobApplyingStageDetailModel model);
        #endregion
        #region Recruit Job Question
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobQuestionModel>>> GetRecruitJobQuestionSearch(RecruitJobQuestionSearch search);
        Task<SST.Integration.Dto.WebApiResponse<RecruitJobQuestionModel>> GetRecruitJobQuestion(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CheckRecruitJobAnswerExist(int jobQuestionTypeCode, int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobQuestionModel>>> GetQuestionTemplateForRecruitJob(int? questionTypeCode, int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<ClosedQuestionTemplateModel>> GetRecruitJobClosedQuestion(int recruitJobQuestionCode, int questionTemplateCode);
        Task<SST.Integration.Dto.WebApiResponse<NumRangeQuestionTemplateModel>> GetRecruitJobNumRangeQuestion(int recruitJobQuestionCode, int questionTemplateCode);
        Task<SST.Integration.Dto.WebApiResponse<DateRangeQuestionTemplateModel>> GetRecruitJobDateRangeQuestion(int recruitJobQuestionCode, int questionTemplateCode);
        Task<SST.Integration.Dto.WebApiResponse<MultiChoiceQuestionTemplateModel>> GetRecruitJobMultiChoiceQuestion(int recruitJobQuestionCode, int questionTemplateCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobQuestionModel>>> AddRecruitJobQuestions(List<RecruitJobQuestionModel> models);
        Task<SST.Integration.Dto.WebApiResponse<RecruitJobQuestionModel>> EditRecruitJobQuestion(RecruitJobQuestionModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveRecruitJobQuestion(object key);
        Task<SST.Integration.Dto.WebApiResponse<int>> GetRecruitJobQuestionsCount(int recruitJobCode);
        Task<SST.Integration.Dto.WebApiResponse<List<ForeignerJobStagesModel>>> GetForeignerJobStagesSearch(int recruitJobCode, int foreignerUserCode);
        Task<SST.Integration.Dto.WebApiResponse<List<ForeignerJobStagesModel>>> UpdateForeignerJobStages(List<ForeignerJobStagesModel> model);
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<ApplyForJobApiModel>>> GetCandidatesAppliedJobsByRecJob(RecruitJobCandidatesSearch search);
        #endregion
        #region Foreigner Candidate History
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>> GetCandidateApplyingStages(CandidateApplyingStagesSearch search);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeContactModel>>> GetRecruitEmployeeContacts(int employeeCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeReferenceModel>>> GetRecruitEmployeeReferences(int employeeCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeExperianceModel>>> GetRecruitEmployeeExperiances(int employeeCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeEducationModel>>> GetRecruitEmployeeEducations(int employeeCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeSkillModel>>> GetRecruitEmployeeSkills(int employeeCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeTrainingModel>>> GetRecruitEmployeeTrainings(int employeeCode);
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeCertificateModel>>> GetRecruitEmployeeCertificates(int employeeCode);
        #endregion
        #region Manage Profile
        Task<SST.Integration.Dto.WebApiResponse<ForeignerUserModel>> EditForeignerUser(ForeignerUserModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<ForgotPasswordApiModel>> ForgotPassword(ForgotPasswordApiModel model);
        #endregion
        #region Undeclared Position
        Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeUndeclaredPositionModel>>> GetAllRecruitEmployeeUndeclaredPosition(int recruitEmployeeCode);
        Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitEmployeeModel>>> CandidatesUndeclaredPosition(CandidatesUndeclaredPositionSearch search);
        Task<SST.Integration.Dto.WebApiResponse<CandidatesUndeclaredPositionSearch>> ApplyForJobOfUndeclaredPosition(CandidatesUndeclaredPositionSearch search);
        #endregion
        #region Term And Condition
        Task<SST.Integration.Dto.WebApiResponse<TermAndConditionModel>> GetTermAndCondition();
        Task<SST.Integration.Dto.WebApiResponse<TermAndConditionModel>> EditRecruitmentTermAndCondition(TermAndConditionModel model);
        Task<SST.Integration.Dto.WebApiResponse<List<ForeignerUserModel>>> GetApproveTermsAndConditions();
        #endregion
    }
}
