/*
 * Forwards recruitment screens' requests to the Recruitment web API and hands each reply back
 * unchanged. Every public method resolves the Recruitment base address from the current user's
 * client through GetApiByKey(ClientApi.Recruitment), picks an ApiEndPoints constant, and awaits
 * one Get, Post, Put or Delete call on the injected integration manager. Master-data groups such
 * as company size, domain, job category, job type and work site share one shape: Post to add, Put
 * to edit, Get for the full list or one record, Post of a search model for paged grids, and Delete
 * to remove. The later regions cover candidates, job offers, interviews, job questions, candidate
 * history and terms, mostly as Get calls with named parameter dictionaries or Posts of search
 * models. The integration manager is the only instance state, and no method reads another method's
 * result, so calls can be made in any order.
 */
using Models.Base;
using Models.Common;
using Models.Recruitment;
using Models.SSTWebClients;
using SST.Integration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Recruitment.Services
{
    /// <summary>
    /// Thin forwarding layer behind IApiRecruitmentService: no method validates its arguments,
    /// catches exceptions or inspects the response. Null models, rejected requests and server-side
    /// rule checks all reach the caller through the returned WebApiResponse or through an exception
    /// raised by the awaited integration call.
    /// </summary>
    public class ApiRecruitmentService : Areas.Recruitment.IServices.IApiRecruitmentService
    {
        /// <summary>
        /// Only dependency and only instance state, shared by every method; whatever transport and
        /// error behaviour the integration manager has applies to all recruitment calls in this
        /// class at once.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;

        /// <summary>
        /// Date Time Format:
        /// </summary>
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="integrationManager"></param>
        public ApiRecruitmentService(IIntegrationManager integrationManager)
        {
            // Stored without a null check, so a null manager only shows up when the first method
            // dereferences _integrationManager and throws a NullReferenceException.
            _integrationManager = integrationManager;
        }
        #region CompanySize
        /// <summary>
        ///Add CompanySize
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CompanySizeModel>> AddCompanySize(CompanySizeModel model)
        {
            // Posts the new company size to the CompanySize endpoint. The same endpoint constant
            // also serves edit, keyless list, single fetch and delete below, and the HTTP verb
            // selects the operation. The reply is typed as CompanySizeModel, so callers read any
            // server-filled fields from the returned model rather than from the one they passed.
            return await _integrationManager.Post<CompanySizeModel, CompanySizeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanySize, model);
        }
        /// <summary>
        /// Edit CompanySize
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CompanySizeModel>> EditCompanySize(CompanySizeModel model, object key)
        {
            // The identifier passed to Put is read from model.CompanySizeCode, so the model must
            // already carry the code of the row being edited; a different code in the model sends
            // the update to a different row.
            return await _integrationManager.Put<CompanySizeModel, CompanySizeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanySize, model, model.CompanySizeCode);
        }
        /// <summary>
        /// Get CompanySize List
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CompanySizeModel>>> GetCompanySizeList()
        {
            // Hits the dedicated GetCompanySizeList endpoint, not the base CompanySize endpoint
            // that GetCompanySizes uses. Both return IList<CompanySizeModel>, and any difference
            // in which rows they hold is decided by the server.
            return await _integrationManager.Get<IList<CompanySizeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCompanySizeList);
        }
        /// <summary>
        /// Get CompanySizes
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CompanySizeModel>>> GetCompanySizes()
        {
            // Keyless Get on the base endpoint; the overload taking a key, further down, reuses
            // this endpoint to fetch one record instead of a list.
            return await _integrationManager.Get<IList<CompanySizeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanySize);
        }
        /// <summary>
        /// Get All CompanySizes- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompanySizeModel>>> GetCompanySizes_Read(QuickSearchModel search)
        {
            // The QuickSearchModel travels as a POST body to GetCompanySizeSearch, a separate
            // endpoint from the CRUD one. The reply is typed as PagingResult<CompanySizeModel> and
            // is passed back untouched for the grid to bind.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<CompanySizeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCompanySizeSearch, search);
        }
        /// <summary>
        /// Get CompanySizes By Key[CompanySizeCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CompanySizeModel>> GetCompanySizes(object key)
        {
            // Overload of GetCompanySizes: adding the key switches the same endpoint from
            // returning a list to returning a single CompanySizeModel. The key is typed object, so
            // whatever value the caller passes is forwarded as given.
            return await _integrationManager.Get<CompanySizeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanySize, key);
        }
        /// <summary>
        /// Remove CompanySize
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCompanySize(object key)
        {
            // Sends a delete for the given key to CompanySize; the bool in the response is
            // whatever the server reports for the removal, and this method does not look at it.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanySize, key);
        }
        /// <summary>
        /// Check whether FromSize & ToSize is Exist or not
        /// </summary>
        /// <param name="fromSize"></param>
        /// <param name="toSize"></param>
        /// <param name="companySizeCode"></param>
        /// <returns>TRUE-Exist , FALSE-Not exist</returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> IsFromToExist(int fromSize, int toSize, int? companySizeCode)
        {
            // Builds the query values under fixed names. Example: fromSize 10, toSize 50 and
            // companySizeCode 3 produce entries fromSize=10, toSize=50, companySizeCode=3. Because
            // companySizeCode is int?, a null code is stored as a null entry rather than left out.
            Dictionary<string, object> param = new Dictionary<string, object> { { "fromSize", fromSize }, { "toSize", toSize }, { "companySizeCode", companySizeCode } };
            // Uses the Get overload that takes a parameter dictionary; the overlap test itself
            // runs on the server, and the bool it returns is passed through without
            // interpretation.
            return await _integrationManager.Get<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.IsFromToExist, param);
        }
        #endregion CompanySize
        #region CompanyDomain
        /// <summary>
        ///Add CompanyDomain
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CompanyDomainModel>> AddCompanyDomain(CompanyDomainModel model)
        {
            // Same add shape as AddCompanySize, aimed at the CompanyDomain endpoint; both the
            // posted and the returned payload are CompanyDomainModel.
            return await _integrationManager.Post<CompanyDomainModel, CompanyDomainModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanyDomain, model);
        }
        /// <summary>
        /// Edit CompanyDomain
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CompanyDomainModel>> EditCompanyDomain(CompanyDomainModel model, object key)
        {
            // Put targets the row identified by model.CompanyDomainCode, so that property decides
            // which domain is overwritten.
            return await _integrationManager.Put<CompanyDomainModel, CompanyDomainModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanyDomain, model, model.CompanyDomainCode);
        }
        /// <summary>
        /// Get CompanyDomain List
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CompanyDomainModel>>> GetCompanyDomainList()
        {
            // Served by GetCompanyDomainList, a different endpoint from the keyless fetch in
            // GetCompanyDomains; any difference between the two lists comes from the server.
            return await _integrationManager.Get<IList<CompanyDomainModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCompanyDomainList);
        }
        /// <summary>
        /// Get CompanyDomains
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CompanyDomainModel>>> GetCompanyDomains()
        {
            // Keyless Get on CompanyDomain, returning the whole list; the keyed overload below
            // shares this endpoint.
            return await _integrationManager.Get<IList<CompanyDomainModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanyDomain);
        }
        /// <summary>
        /// Get All CompanyDomains- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompanyDomainModel>>> GetCompanyDomains_Read(QuickSearchModel search)
        {
            // Search body goes to GetCompanyDomainSearch, separate from the CRUD endpoint, and
            // comes back as PagingResult<CompanyDomainModel>.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<CompanyDomainModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCompanyDomainSearch, search);
        }
        /// <summary>
        /// Get CompanyDomains By Key[CompanyDomainCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CompanyDomainModel>> GetCompanyDomains(object key)
        {
            // Single-record fetch through the Get overload that accepts an object key rather than
            // a parameter dictionary.
            return await _integrationManager.Get<CompanyDomainModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanyDomain, key);
        }
        /// <summary>
        /// Remove CompanyDomain
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCompanyDomain(object key)
        {
            // Removal request with no local guard; a caller that must not delete a domain still
            // used by jobs can ask IsCompanyDomainExistinJobs first, because this method does not.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CompanyDomain, key);
        }
        /// <summary>
        /// Check whether CompanyDomain is used in Jobs
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> IsCompanyDomainExistinJobs(object key)
        {
            // Sends the key through the plain key overload rather than a named dictionary, unlike
            // IsFromToExist; the bool tells whether the server found the domain referenced by
            // jobs.
            return await _integrationManager.Get<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.IsCompanyDomainExistinJobs, key);
        }
        #endregion CompanyDomain
        #region Endorsement
        /// <summary>
        ///Add Endorsement
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<EndorsementModel>> AddEndorsement(EndorsementModel model)
        {
            // Adds an endorsement through the Endorsement endpoint. This region offers only add,
            // edit and a first-record fetch: no list, search or delete method exists here for
            // endorsements.
            return await _integrationManager.Post<EndorsementModel, EndorsementModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.Endorsement, model);
        }
        /// <summary>
        /// Edit Endorsement
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<EndorsementModel>> EditEndorsement(EndorsementModel model, object key)
        {
            // The Put identifier is model.EndorsementCode, so an edit needs a model obtained with
            // its code set, such as one returned by GetFirstEndorsement.
            return await _integrationManager.Put<EndorsementModel, EndorsementModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.Endorsement, model, model.EndorsementCode);
        }
        /// <summary>
        /// Get First Endorsement Record
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<EndorsementModel>> GetFirstEndorsement()
        {
            // Keyless Get returning a single EndorsementModel, not a list; which record counts as
            // first is decided by the GetFirstEndorsement endpoint.
            return await _integrationManager.Get<EndorsementModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetFirstEndorsement);
        }

        #endregion Endorsement
        #region EvaluationParameter
        /// <summary>
        ///Add EvaluationParameter
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<EvaluationParameterModel>> AddEvaluationParameter(EvaluationParameterModel model)
        {
            // Adds an evaluation parameter by posting it to EvaluationParameter; the returned
            // model is the server's version of the new row.
            return await _integrationManager.Post<EvaluationParameterModel, EvaluationParameterModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EvaluationParameter, model);
        }
        /// <summary>
        /// Edit EvaluationParameter
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<EvaluationParameterModel>> EditEvaluationParameter(EvaluationParameterModel model, object key)
        {
            // Edit keyed by model.EvaluationParameterCode, taken from the model being sent.
            return await _integrationManager.Put<EvaluationParameterModel, EvaluationParameterModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EvaluationParameter, model, model.EvaluationParameterCode);
        }
        /// <summary>
        /// Get EvaluationParameter List
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetEvaluationParameterList()
        {
            // List from the GetEvaluationParameterList endpoint, distinct from the base-endpoint
            // list returned by GetEvaluationParameters.
            return await _integrationManager.Get<IList<EvaluationParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetEvaluationParameterList);
        }
        /// <summary>
        /// Get EvaluationParameters
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetEvaluationParameters()
        {
            // Keyless Get on EvaluationParameter returning every row the endpoint gives back; the
            // keyed overload below reuses the endpoint for one row.
            return await _integrationManager.Get<IList<EvaluationParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EvaluationParameter);
        }
        /// <summary>
        /// Get All EvaluationParameters- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<EvaluationParameterModel>>> GetEvaluationParameters_Read(QuickSearchModel search)
        {
            // Paged search for the evaluation parameter grid; the QuickSearchModel is posted to
            // GetEvaluationParameterSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<EvaluationParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetEvaluationParameterSearch, search);
        }
        /// <summary>
        /// Get EvaluationParameters By Key[EvaluationParameterCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<EvaluationParameterModel>> GetEvaluationParameters(object key)
        {
            // Fetches one EvaluationParameterModel by key from the base endpoint.
            return await _integrationManager.Get<EvaluationParameterModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EvaluationParameter, key);
        }
        /// <summary>
        /// Remove EvaluationParameter
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveEvaluationParameter(object key)
        {
            // Delete by key on EvaluationParameter; the bool result is returned without checks.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EvaluationParameter, key);
        }

        /// <summary>
        /// Get Active EvaluationParameters
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetActiveEvaluationParameters()
        {
            // The active filter is applied by the GetActiveEvaluationParameters endpoint; nothing
            // in this method filters the list it receives.
            return await _integrationManager.Get<IList<EvaluationParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetActiveEvaluationParameters);
        }
        /// <summary>
        /// Get EvaluationParameterForInterviewStage
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<EvaluationParameterModel>>> GetEvaluationParameterForInterviewStage()
        {
            // Separate endpoint returning the evaluation parameters for interview stages, in the
            // same EvaluationParameterModel type used by the rest of this region.
            return await _integrationManager.Get<IList<EvaluationParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetEvaluationParameterForInterviewStage);
        }
        /// <summary>
        /// Get ParameterTypes
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ParameterTypeModel>>> GetParameterTypes()
        {
            // Returns ParameterTypeModel rows, a different type from the rest of this region, from
            // the keyless GetParameterTypes endpoint.
            return await _integrationManager.Get<IList<ParameterTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetParameterTypes);
        }
        #endregion EvaluationParameter
        #region JobCategory
        /// <summary>
        ///Add JobCategory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobCategoryModel>> AddJobCategory(JobCategoryModel model)
        {
            // Adds a job category by posting it to JobCategory.
            return await _integrationManager.Post<JobCategoryModel, JobCategoryModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobCategory, model);
        }
        /// <summary>
        /// Edit JobCategory
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobCategoryModel>> EditJobCategory(JobCategoryModel model, object key)
        {
            // Identifier for the update comes from model.JobCategoryCode.
            return await _integrationManager.Put<JobCategoryModel, JobCategoryModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobCategory, model, model.JobCategoryCode);
        }
        /// <summary>
        /// Get JobCategorys
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobCategoryModel>>> GetJobCategorys()
        {
            // Keyless Get on JobCategory; contrast GetJobCategoryList at the end of this region,
            // which calls its own list endpoint.
            return await _integrationManager.Get<IList<JobCategoryModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobCategory);
        }
        /// <summary>
        /// Get All JobCategorys- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobCategoryModel>>> GetJobCategorys_Read(QuickSearchModel search)
        {
            // Paged category search posted to GetJobCategorySearch and returned as
            // PagingResult<JobCategoryModel>.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<JobCategoryModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobCategorySearch, search);
        }
        /// <summary>
        /// Get JobCategorys By Key[JobCategoryCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobCategoryModel>> GetJobCategorys(object key)
        {
            // Keyed overload of GetJobCategorys: same endpoint, single JobCategoryModel result.
            return await _integrationManager.Get<JobCategoryModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobCategory, key);
        }
        /// <summary>
        /// Remove JobCategory
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobCategory(object key)
        {
            // Deletes the category whose key is given; the server's bool is passed straight back.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobCategory, key);
        }
        /// <summary>
        /// Get All Job New
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobModel>>> GetAllJobsList()
        {
            // Although it sits in the JobCategory region, this returns JobModel rows from
            // GetAllJobsList, not categories.
            return await _integrationManager.Get<IList<JobModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetAllJobsList);
        }
        /// <summary>
        /// Get JobCategory List
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobCategoryModel>>> GetJobCategoryList()
        {
            // Category list from the dedicated GetJobCategoryList endpoint.
            return await _integrationManager.Get<IList<JobCategoryModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobCategoryList);
        }
        #endregion JobCategory

        #region JobOfferParameter
        /// <summary>
        ///Add JobOfferParameter
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterModel>> AddJobOfferParameter(JobOfferParameterModel model)
        {
            // Adds a job offer parameter via the JobOfferParameter endpoint.
            return await _integrationManager.Post<JobOfferParameterModel, JobOfferParameterModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameter, model);
        }
        /// <summary>
        /// Edit JobOfferParameter
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterModel>> EditJobOfferParameter(JobOfferParameterModel model, object key)
        {
            // The row to update is identified by model.JobOfferParameterCode.
            return await _integrationManager.Put<JobOfferParameterModel, JobOfferParameterModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameter, model, model.JobOfferParameterCode);
        }
        /// <summary>
        /// Get JobOfferParameters
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobOfferParameterModel>>> GetJobOfferParameters()
        {
            // Keyless fetch of all job offer parameters from the base endpoint.
            return await _integrationManager.Get<IList<JobOfferParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameter);
        }
        /// <summary>
        /// Get All JobOfferParameters- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobOfferParameterModel>>> GetJobOfferParameters_Read(QuickSearchModel search)
        {
            // Paged search posted to GetJobOfferParameterSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<JobOfferParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobOfferParameterSearch, search);
        }
        /// <summary>
        /// Get JobOfferParameters By Key[JobOfferParameterCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterModel>> GetJobOfferParameters(object key)
        {
            // Single parameter fetched by key from the base endpoint.
            return await _integrationManager.Get<JobOfferParameterModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameter, key);
        }
        /// <summary>
        /// Remove JobOfferParameter
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobOfferParameter(object key)
        {
            // Delete by key; the bool reply is returned as received.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameter, key);
        }
        /// <summary>
        /// Get Max Order No By JobOfferParameterGroup
        /// </summary>
        /// <param name="jobOfferParameterGroupCode"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetMaxOrderNo(int jobOfferParameterGroupCode)
        {
            // Wraps the one group code in a dictionary under the name jobOfferParameterGroupCode.
            // Example: group 4 becomes a single entry jobOfferParameterGroupCode=4.
            Dictionary<string, object> param = new Dictionary<string, object> { { "jobOfferParameterGroupCode", jobOfferParameterGroupCode } };
            // The int in the reply is the maximum order number the GetMaxOrderNo endpoint reports
            // for that group; no arithmetic on it happens here.
            return await _integrationManager.Get<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetMaxOrderNo, param);
        }
        /// <summary>
        /// Get All JobGroupParameterSorting- Read
        /// </summary>
        /// <param name="searchSortingJobOfferParameterGroup"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobOfferParameterModel>>> SortingJobGroupParameter_Read(SearchSortingJobOfferParameterGroup searchSortingJobOfferParameterGroup)
        {
            // Posts a SearchSortingJobOfferParameterGroup rather than a QuickSearchModel to
            // SortingJobGroupParameter_Read; rows come back as paged JobOfferParameterModel items.
            return await _integrationManager.Post<SearchSortingJobOfferParameterGroup, SSTArchitectureBase.Paging.PagingResult<JobOfferParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.SortingJobGroupParameter_Read, searchSortingJobOfferParameterGroup);
        }
        /// <summary>
        /// Update Job Parameter Sorting
        /// </summary>
        /// <param name="lstJobOfferParameter"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> UpdateJobParameterSort(List<JobOfferParameterModel> lstJobOfferParameter)
        {
            // Sends the whole list in one POST to UpdateSorting, so the order values carried by
            // every model in it arrive together; the int reply is produced by the server.
            return await _integrationManager.Post<List<JobOfferParameterModel>, int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.UpdateSorting, lstJobOfferParameter);
        }
        #endregion JobOfferParameter
        #region JobOfferParameterGroup
        /// <summary>
        ///Add JobOfferParameterGroup
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterGroupModel>> AddJobOfferParameterGroup(JobOfferParameterGroupModel model)
        {
            // Adds a parameter group by posting it to JobOfferParameterGroup.
            return await _integrationManager.Post<JobOfferParameterGroupModel, JobOfferParameterGroupModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameterGroup, model);
        }
        /// <summary>
        /// Edit JobOfferParameterGroup
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterGroupModel>> EditJobOfferParameterGroup(JobOfferParameterGroupModel model, object key)
        {
            // Update keyed by model.JobOfferParameterGroupCode from the posted model.
            return await _integrationManager.Put<JobOfferParameterGroupModel, JobOfferParameterGroupModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameterGroup, model, model.JobOfferParameterGroupCode);
        }
        /// <summary>
        /// Get JobOfferParameterGroups
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobOfferParameterGroupModel>>> GetJobOfferParameterGroups()
        {
            // Keyless list of all groups from the base endpoint.
            return await _integrationManager.Get<IList<JobOfferParameterGroupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameterGroup);
        }
        /// <summary>
        /// Get All JobOfferParameterGroups- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobOfferParameterGroupModel>>> GetJobOfferParameterGroups_Read(QuickSearchModel search)
        {
            // Paged group search posted to GetJobOfferParameterGroupSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<JobOfferParameterGroupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobOfferParameterGroupSearch, search);
        }
        /// <summary>
        /// Get JobOfferParameterGroups By Key[JobOfferParameterGroupCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferParameterGroupModel>> GetJobOfferParameterGroups(object key)
        {
            // Single group fetched by key from the base endpoint.
            return await _integrationManager.Get<JobOfferParameterGroupModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameterGroup, key);
        }
        /// <summary>
        /// Remove JobOfferParameterGroup
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobOfferParameterGroup(object key)
        {
            // Delete of one group by key; what the server does with the group's parameters is not
            // decided here.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobOfferParameterGroup, key);
        }
        #endregion JobOfferParameterGroup
        #region JobRole
        /// <summary>
        ///Add JobRole
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobRoleModel>> AddJobRole(JobRoleModel model)
        {
            // Adds a job role by posting it to JobRole.
            return await _integrationManager.Post<JobRoleModel, JobRoleModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobRole, model);
        }
        /// <summary>
        /// Edit JobRole
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobRoleModel>> EditJobRole(JobRoleModel model, object key)
        {
            // Identifier for Put is model.JobRoleCode.
            return await _integrationManager.Put<JobRoleModel, JobRoleModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobRole, model, model.JobRoleCode);
        }
        /// <summary>
        /// Get JobRoles
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobRoleModel>>> GetJobRoles()
        {
            // Keyless list of job roles from the base endpoint.
            return await _integrationManager.Get<IList<JobRoleModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobRole);
        }
        /// <summary>
        /// Get All JobRoles- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobRoleModel>>> GetJobRoles_Read(QuickSearchModel search)
        {
            // Paged job role search posted to GetJobRoleSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<JobRoleModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobRoleSearch, search);
        }
        /// <summary>
        /// Get JobRoles By Key[JobRoleCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobRoleModel>> GetJobRoles(object key)
        {
            // Single job role by key from the same JobRole endpoint.
            return await _integrationManager.Get<JobRoleModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobRole, key);
        }
        /// <summary>
        /// Remove JobRole
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobRole(object key)
        {
            // Removes one job role by key and returns the server's bool.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobRole, key);
        }
        #endregion JobRole
        #region JobType
        /// <summary>
        ///Add JobType
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobTypeModel>> AddJobType(JobTypeModel model)
        {
            // Adds a job type by posting it to JobType.
            return await _integrationManager.Post<JobTypeModel, JobTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobType, model);
        }
        /// <summary>
        /// Edit JobType
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobTypeModel>> EditJobType(JobTypeModel model, object key)
        {
            // Put identifier is model.JobTypeCode, taken from the model.
            return await _integrationManager.Put<JobTypeModel, JobTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobType, model, model.JobTypeCode);
        }
        /// <summary>
        /// Get JobTypes
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobTypeModel>>> GetJobTypes()
        {
            // Keyless list of all job types.
            return await _integrationManager.Get<IList<JobTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobType);
        }
        /// <summary>
        /// Get All JobTypes- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<JobTypeModel>>> GetJobTypes_Read(QuickSearchModel search)
        {
            // Paged job type search posted to GetJobTypeSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<JobTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobTypeSearch, search);
        }
        /// <summary>
        /// Get JobTypes By Key[JobTypeCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobTypeModel>> GetJobTypes(object key)
        {
            // One job type fetched by key.
            return await _integrationManager.Get<JobTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobType, key);
        }
        /// <summary>
        /// Remove JobType
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveJobType(object key)
        {
            // Delete of a job type by key.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobType, key);
        }
        #endregion JobType
        #region RejectHiring
        /// <summary>
        ///Add RejectHiring
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RejectHiringModel>> AddReasonsRejectHiring(RejectHiringModel model)
        {
            // Adds a rejection reason by posting it to the RejectHiring endpoint.
            return await _integrationManager.Post<RejectHiringModel, RejectHiringModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RejectHiring, model);
        }
        /// <summary>
        /// Edit RejectHiring
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RejectHiringModel>> EditReasonsRejectHiring(RejectHiringModel model, object key)
        {
            // Update keyed by model.RejectHiringCode.
            return await _integrationManager.Put<RejectHiringModel, RejectHiringModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RejectHiring, model, model.RejectHiringCode);
        }
        /// <summary>
        /// Get ReasonsRejectHirings
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RejectHiringModel>>> GetReasonsRejectHirings()
        {
            // Keyless list of rejection reasons from RejectHiring.
            return await _integrationManager.Get<IList<RejectHiringModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RejectHiring);
        }
        /// <summary>
        /// Get All ReasonsRejectHirings- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RejectHiringModel>>> GetReasonsRejectHirings_Read(QuickSearchModel search)
        {
            // Paged search posted to GetReasonsRejectHiringsSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<RejectHiringModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetReasonsRejectHiringsSearch, search);
        }
        /// <summary>
        /// Get ReasonsRejectHirings By Key[RejectHiringCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RejectHiringModel>> GetReasonsRejectHirings(object key)
        {
            // Single rejection reason by key.
            return await _integrationManager.Get<RejectHiringModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RejectHiring, key);
        }
        /// <summary>
        /// Remove RejectHiring
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveReasonsRejectHiring(object key)
        {
            // Delete of one rejection reason by key.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RejectHiring, key);
        }
        #endregion RejectHiring
        #region RecruitRequiredFile
        /// <summary>
        ///Add RecruitRequiredFile
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitRequiredFileModel>> AddRecruitRequiredFiles(RecruitRequiredFileModel model)
        {
            // Adds a required-file entry by posting it to RecruitRequiredFile.
            return await _integrationManager.Post<RecruitRequiredFileModel, RecruitRequiredFileModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitRequiredFile, model);
        }
        /// <summary>
        /// Edit RecruitRequiredFile
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitRequiredFileModel>> EditRecruitRequiredFiles(RecruitRequiredFileModel model, object key)
        {
            // Put identifier comes from model.RecruitRequiredFileCode.
            return await _integrationManager.Put<RecruitRequiredFileModel, RecruitRequiredFileModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitRequiredFile, model, model.RecruitRequiredFileCode);
        }
        /// <summary>
        /// Get RecruitRequiredFiles
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RecruitRequiredFileModel>>> GetRecruitRequiredFiles()
        {
            // Keyless list of required files from the base endpoint.
            return await _integrationManager.Get<IList<RecruitRequiredFileModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitRequiredFile);
        }
        /// <summary>
        /// Get All RecruitRequiredFiles- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitRequiredFileModel>>> GetRecruitRequiredFiless_Read(QuickSearchModel search)
        {
            // Paged search posted to GetRecruitRequiredFilesSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<RecruitRequiredFileModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitRequiredFilesSearch, search);
        }
        /// <summary>
        /// Get RecruitRequiredFiles By Key[RecruitRequiredFileCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitRequiredFileModel>> GetRecruitRequiredFiles(object key)
        {
            // Single required-file entry by key.
            return await _integrationManager.Get<RecruitRequiredFileModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitRequiredFile, key);
        }
        /// <summary>
        /// Remove RecruitRequiredFile
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveRecruitRequiredFiles(object key)
        {
            // Delete of one required-file entry by key.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitRequiredFile, key);
        }
        #endregion RecruitRequiredFile
        #region VisaStatus

        /// <summary>
        ///Add VisaStatus
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<VisaStatusModel>> AddVisaStatus(VisaStatusModel model)
        {
            // Adds a visa status by posting it to VisaStatus.
            return await _integrationManager.Post<VisaStatusModel, VisaStatusModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.VisaStatus, model);
        }
        /// <summary>
        /// Edit VisaStatus
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<VisaStatusModel>> EditVisaStatus(VisaStatusModel model, object key)
        {
            // Update keyed by model.VisaStatusCode.
            return await _integrationManager.Put<VisaStatusModel, VisaStatusModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.VisaStatus, model, model.VisaStatusCode);
        }
        /// <summary>
        /// Get VisaStatus
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<VisaStatusModel>>> GetVisaStatus()
        {
            // Keyless GetVisaStatus returns the full list; the overload with a key, below, returns
            // one VisaStatusModel from the same endpoint.
            return await _integrationManager.Get<IList<VisaStatusModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.VisaStatus);
        }
        /// <summary>
        /// Get All VisaStatus- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<VisaStatusModel>>> GetVisaStatuss_Read(QuickSearchModel search)
        {
            // Paged visa status search posted to GetVisaStatusSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<VisaStatusModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetVisaStatusSearch, search);
        }
        /// <summary>
        /// Get VisaStatus By Key[VisaStatusCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<VisaStatusModel>> GetVisaStatus(object key)
        {
            // Keyed overload returning a single visa status.
            return await _integrationManager.Get<VisaStatusModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.VisaStatus, key);
        }
        /// <summary>
        /// Remove VisaStatus
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveVisaStatus(object key)
        {
            // Delete of one visa status by key.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.VisaStatus, key);
        }
        #endregion VisaStatus
        #region WorkSite
        /// <summary>
        ///Add WorkSite
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<WorkSiteModel>> AddWorkSite(WorkSiteModel model)
        {
            // Adds a work site by posting it to WorkSite.
            return await _integrationManager.Post<WorkSiteModel, WorkSiteModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.WorkSite, model);
        }
        /// <summary>
        /// Edit WorkSite
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<WorkSiteModel>> EditWorkSite(WorkSiteModel model, object key)
        {
            // Put identifier is model.WorkSiteCode.
            return await _integrationManager.Put<WorkSiteModel, WorkSiteModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.WorkSite, model, model.WorkSiteCode);
        }
        /// <summary>
        /// Get WorkSite List
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<WorkSiteModel>>> GetWorkSiteList()
        {
            // List from the dedicated GetWorkSiteList endpoint, separate from the base-endpoint
            // list in GetWorkSites.
            return await _integrationManager.Get<IList<WorkSiteModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetWorkSiteList);
        }
        /// <summary>
        /// Get WorkSites
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<WorkSiteModel>>> GetWorkSites()
        {
            // Keyless list of work sites from the base endpoint.
            return await _integrationManager.Get<IList<WorkSiteModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.WorkSite);
        }
        /// <summary>
        /// Get All WorkSites- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<WorkSiteModel>>> GetWorkSites_Read(QuickSearchModel search)
        {
            // Paged work site search posted to GetWorkSiteSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<WorkSiteModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetWorkSiteSearch, search);
        }
        /// <summary>
        /// Get WorkSites By Key[WorkSiteCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<WorkSiteModel>> GetWorkSites(object key)
        {
            // Single work site by key.
            return await _integrationManager.Get<WorkSiteModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.WorkSite, key);
        }
        /// <summary>
        /// Remove WorkSite
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveWorkSite(object key)
        {
            // Delete of one work site by key.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.WorkSite, key);
        }
        #endregion WorkSite
        #region QuestionTemplate
        /// <summary>
        ///Add QuestionTemplate
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddQuestionTemplate(QuestionTemplateModel model)
        {
            // Adds a question template through the generic QuestionTemplate endpoint; the typed
            // variants further down (closed, number range, date range, multiple choice) post to
            // their own add endpoints instead.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.QuestionTemplate, model);
        }
        /// <summary>
        /// Edit QuestionTemplate
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditQuestionTemplate(QuestionTemplateModel model, object key)
        {
            // Generic edit uses Put with model.QuestionTemplateCode as the identifier, unlike the
            // typed edits below, which post to their own endpoints.
            return await _integrationManager.Put<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.QuestionTemplate, model, model.QuestionTemplateCode);
        }
        /// <summary>
        /// Get All QuestionTypes List
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<QuestionTypeModel>>> GetAllQuestionTypesList()
        {
            // Lists QuestionTypeModel rows from GetAllQuestionTypesList; the template grid and the
            // typed question calls use these types.
            return await _integrationManager.Get<IList<QuestionTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetAllQuestionTypesList);
        }
        /// <summary>
        /// Get QuestionTemplates
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<QuestionTemplateModel>>> GetQuestionTemplates()
        {
            // Keyless list of all question templates from the base endpoint.
            return await _integrationManager.Get<IList<QuestionTemplateModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.QuestionTemplate);
        }
        /// <summary>
        /// Get All QuestionTemplates- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<QuestionTemplateModel>>> GetQuestionTemplates_Read(QuestionTemplateSearchModel search)
        {
            // Search takes a QuestionTemplateSearchModel rather than a QuickSearchModel and posts
            // it to GetQuestionTemplatesSearch.
            return await _integrationManager.Post<QuestionTemplateSearchModel, SSTArchitectureBase.Paging.PagingResult<QuestionTemplateModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetQuestionTemplatesSearch, search);
        }
        /// <summary>
        /// Get QuestionTemplates By Key[QuestionTemplateCode]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> GetQuestionTemplates(object key)
        {
            // One template fetched by key from the base endpoint, typed as the general
            // QuestionTemplateModel.
            return await _integrationManager.Get<QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.QuestionTemplate, key);
        }
        /// <summary>
        /// Remove QuestionTemplate
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveQuestionTemplate(object key)
        {
            // Delete of one template by key; it covers every question kind, since no typed delete
            // exists here.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.QuestionTemplate, key);
        }
        /// <summary>
        /// Get Closed Question
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ClosedQuestionTemplateModel>> GetClosedQuestion(int id)
        {
            // The int id is wrapped under the name id; the closed-question read uses a named
            // parameter rather than the key overload the generic template read uses.
            Dictionary<string, object> param = new Dictionary<string, object> { { "id", id } };
            // Returns the closed-question shape, ClosedQuestionTemplateModel, instead of the
            // general QuestionTemplateModel.
            return await _integrationManager.Get<ClosedQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetClosedQuestion, param);
        }
        /// <summary>
        ///Add Closed Question
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddClosedQuestion(QuestionTemplateModel model)
        {
            // Add for closed questions posts a general QuestionTemplateModel to AddClosedQuestion
            // and gets the same type back.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.AddClosedQuestion, model);
        }
        /// <summary>
        /// Edit Closed Question
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditClosedQuestion(QuestionTemplateModel model, object key)
        {
            // The edit is a POST to EditClosedQuestion with the model as its only payload, so the
            // record to change is identified by data inside the model rather than by a separate
            // key.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EditClosedQuestion, model);
        }
        /// <summary>
        /// Get NumRange Question
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<NumRangeQuestionTemplateModel>> GetNumRangeQuestion(int id)
        {
            // Example: id 12 becomes the single entry id=12 for the number-range read.
            Dictionary<string, object> param = new Dictionary<string, object> { { "id", id } };
            // Returns NumRangeQuestionTemplateModel from GetNumRangeQuestion, the number-range
            // shape of a template.
            return await _integrationManager.Get<NumRangeQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetNumRangeQuestion, param);
        }
        /// <summary>
        ///Add NumRange Question
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddNumRangeQuestion(QuestionTemplateModel model)
        {
            // Add for number-range questions posts a QuestionTemplateModel to AddNumRangeQuestion.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.AddNumRangeQuestion, model);
        }
        /// <summary>
        /// Edit NumRange Question
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditNumRangeQuestion(QuestionTemplateModel model, object key)
        {
            // POST to EditNumRangeQuestion carrying only the model; the row is identified from the
            // model's own data.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EditNumRangeQuestion, model);
        }
        /// <summary>
        /// Get DateRange Question
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<DateRangeQuestionTemplateModel>> GetDateRangeQuestion(int id)
        {
            // Packs the id under the name id, as the other typed reads do.
            Dictionary<string, object> param = new Dictionary<string, object> { { "id", id } };
            // Returns the date-range shape, DateRangeQuestionTemplateModel, from
            // GetDateRangeQuestion.
            return await _integrationManager.Get<DateRangeQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetDateRangeQuestion, param);
        }
        /// <summary>
        ///Add DateRange Question
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddDateRangeQuestion(QuestionTemplateModel model)
        {
            // Add for date-range questions posts to AddDateRangeQuestion.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.AddDateRangeQuestion, model);
        }
        /// <summary>
        /// Edit DateRange Question
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditDateRangeQuestion(QuestionTemplateModel model, object key)
        {
            // POST to EditDateRangeQuestion with the model alone as the request body.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EditDateRangeQuestion, model);
        }
        /// <summary>
        /// Get MultiChoice Question
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<MultiChoiceQuestionTemplateModel>> GetMultiChoiceQuestion(int id)
        {
            // The id is sent under the name id for the multiple-choice read.
            Dictionary<string, object> param = new Dictionary<string, object> { { "id", id } };
            // Returns MultiChoiceQuestionTemplateModel from GetMultiChoiceQuestion.
            return await _integrationManager.Get<MultiChoiceQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetMultiChoiceQuestion, param);
        }
        /// <summary>
        ///Add MultiChoice Question
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> AddMultiChoiceQuestion(QuestionTemplateModel model)
        {
            // Add for multiple-choice questions posts to AddMultiChoiceQuestion.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.AddMultiChoiceQuestion, model);
        }
        /// <summary>
        /// Edit MultiChoice Question
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<QuestionTemplateModel>> EditMultiChoiceQuestion(QuestionTemplateModel model, object key)
        {
            // POST to EditMultiChoiceQuestion with the model as the only payload, matching the
            // other typed edits.
            return await _integrationManager.Post<QuestionTemplateModel, QuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EditMultiChoiceQuestion, model);
        }
        #endregion QuestionTemplate
        #region Personal Interview Stages 
        /// <summary>
        ///Add Personal Interview Stage
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<PersonalInterviewStagesModel>> AddPersonalInterviewStage(PersonalInterviewStagesModel model)
        {
            // Interview stages are stored through the JobApplySteps endpoint constant, not one
            // named after interview stages; every call in this region uses it or its search twin.
            return await _integrationManager.Post<PersonalInterviewStagesModel, PersonalInterviewStagesModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobApplySteps, model);
        }
        /// <summary>
        /// Edit Personal Interview Stage
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<PersonalInterviewStagesModel>> EditPersonalInterviewStage(PersonalInterviewStagesModel model, object key)
        {
            // Put identifier is model.PersonalInterviewStageCode, sent to JobApplySteps.
            return await _integrationManager.Put<PersonalInterviewStagesModel, PersonalInterviewStagesModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobApplySteps, model, model.PersonalInterviewStageCode);
        }
        /// <summary>
        /// Get Personal Interview Stages
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<PersonalInterviewStagesModel>>> GetPersonalInterviewStages()
        {
            // Keyless list of interview stages from JobApplySteps.
            return await _integrationManager.Get<IList<PersonalInterviewStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobApplySteps);
        }
        /// <summary>
        /// Get All Personal Interview Stages- Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<PersonalInterviewStagesModel>>> GetPersonalInterviewStages_Read(QuickSearchModel search)
        {
            // Paged stage search posted to GetJobApplyStepsSearch.
            return await _integrationManager.Post<QuickSearchModel, SSTArchitectureBase.Paging.PagingResult<PersonalInterviewStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobApplyStepsSearch, search);
        }
        /// <summary>
        /// Get Personal Interview Stages By Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<PersonalInterviewStagesModel>> GetPersonalInterviewStages(object key)
        {
            // One stage by key from JobApplySteps.
            return await _integrationManager.Get<PersonalInterviewStagesModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobApplySteps, key);
        }
        /// <summary>
        /// Remove Personal Interview Stage
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemovePersonalInterviewStage(object key)
        {
            // Delete of one stage by key on JobApplySteps.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.JobApplySteps, key);
        }
        #endregion Personal Interview Stages

        #region Candidates
        /// <summary>
        /// Get List Of Candidates
        /// </summary>
        /// <returns></returns> 
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobCandidatesModel>>> GetCandidates()
        {
            // Keyless Get of every candidate the GetCandidates endpoint returns, as
            // RecruitJobCandidatesModel rows.
            return await _integrationManager.Get<IList<RecruitJobCandidatesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidates);
        }
        /// <summary>
        /// Get All Candidates - Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>> Candidates_Read(RecruitJobCandidatesSearch search)
        {
            // Candidate grid search posts a RecruitJobCandidatesSearch to Candidates_Read;
            // GetCandidatesForHire and GetCandidatesForJobOffer post the same search type to their
            // own endpoints.
            return await _integrationManager.Post<RecruitJobCandidatesSearch, SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.Candidates_Read, search);
        }
        /// <summary>
        /// Get Maximum Total Grade
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetMaxTotalGrade(int recruitJobCode)
        {
            // Wraps the job code under recruitJobCode. Example: job 7 gives one entry
            // recruitJobCode=7.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // The int is the maximum total grade the server computes for that job; this method
            // only relays it.
            return await _integrationManager.Get<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetMaxTotalGrade, param);
        }
        /// <summary>
        /// Get Recruit Job Questions
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobQuestionModel>>> GetLstRecruitJobQuestion(int recruitJobCode)
        {
            // Same single-entry dictionary as GetMaxTotalGrade, naming the job whose questions are
            // wanted.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns a concrete List<RecruitJobQuestionModel> rather than IList, matching the
            // declared response type.
            return await _integrationManager.Get<List<RecruitJobQuestionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetLstRecruitJobQuestion, param);
        }
        /// <summary>
        /// Get Recruit Job Answer
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<JobQuestionAnswerModel>>> GetLstRecruitJobAnswer(int foreignerUserCode, int recruitJobCode)
        {
            // Two named entries identify one candidate's answers for one job. Example:
            // foreignerUserCode 21 and recruitJobCode 7 give foreignerUserCode=21,
            // recruitJobCode=7.
            Dictionary<string, object> param = new Dictionary<string, object> { { "foreignerUserCode", foreignerUserCode }, { "recruitJobCode", recruitJobCode } };
            // Returns the candidate's answers as JobQuestionAnswerModel items from
            // GetLstRecruitJobAnswer.
            return await _integrationManager.Get<List<JobQuestionAnswerModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetLstRecruitJobAnswer, param);
        }
        /// <summary>
        /// Save Evaluation Status
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ApplyForJobApiModel>>> SaveEvaluationstatus(List<ApplyForJobApiModel> models)
        {
            // Posts the whole list of ApplyForJobApiModel items to the RecruitJobCandidates
            // endpoint in one request and receives a list of the same type back.
            return await _integrationManager.Post<List<ApplyForJobApiModel>, List<ApplyForJobApiModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJobCandidates, models);
        }
        /// <summary>
        /// Send Email Recruit For Evaluation
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> SentEmailRecruitEvaluation(int foreignerUserCode, int applyForJobCode, byte? generalTypeCode, int evaluationStatus)
        {
            // Four named entries; generalTypeCode is byte?, so a null value is stored as a null
            // entry. Example: foreignerUserCode 21, applyForJobCode 40, generalTypeCode null,
            // evaluationStatus 2 produce four entries with one of them null.
            Dictionary<string, object> param = new Dictionary<string, object> { { "foreignerUserCode", foreignerUserCode }, { "applyForJobCode", applyForJobCode }, { "generalTypeCode", generalTypeCode }, { "evaluationStatus", evaluationStatus } };
            // The email step is requested with a GET to SentEmailRecruitEvaluation, and the int
            // reply is passed back as the server sends it.
            return await _integrationManager.Get<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.SentEmailRecruitEvaluation, param);
        }
        /// <summary>
        /// Get Candidates Details by Id
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitEmployeeModel>> GetCandidateDetails(int foreignerUserCode)
        {
            // The foreignerUserCode argument is sent under the name id, not foreignerUserCode.
            // Example: 21 becomes id=21.
            Dictionary<string, object> param = new Dictionary<string, object> { { "id", foreignerUserCode } };
            // Candidate details come back as RecruitEmployeeModel from GetCandidateDetails.
            return await _integrationManager.Get<RecruitEmployeeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidateDetails, param);
        }
        /// <summary>
        /// Get Candidate Invitation- Read
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CandidateApplyingStagesModel>>> GetCandidateInvitation()
        {
            // Keyless Get of candidate invitation rows as CandidateApplyingStagesModel items.
            return await _integrationManager.Get<IList<CandidateApplyingStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidateInvitation);
        }
        /// <summary>
        /// Get Candidate Invitation- Read
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>> GetCandidateInvitationSearch(CandidateApplyingStagesSearch search)
        {
            // Paged invitation search posts a CandidateApplyingStagesSearch to
            // GetCandidateInvitationSearch; the same search type also drives
            // GetCandidatesForInterviewResult and GetCandidateApplyingStages.
            return await _integrationManager.Post<CandidateApplyingStagesSearch, SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidateInvitationSearch, search);
        }
        /// <summary>
        /// Get SendInvitation By Id
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobApplyingStageDetailModel>> GetSendInvitation(int jobApplyingStageCode, int personalInterviewStageCode, int userCode)
        {
            // Three named codes together select the invitation. Example: jobApplyingStageCode 5,
            // personalInterviewStageCode 2, userCode 21 give three entries with those names.
            Dictionary<string, object> param = new Dictionary<string, object> { { "jobApplyingStageCode", jobApplyingStageCode }, { "personalInterviewStageCode", personalInterviewStageCode }, { "userCode", userCode } };
            // Returns a JobApplyingStageDetailModel; PostSendInvitation and SaveInterviewResult
            // take the same type.
            return await _integrationManager.Get<JobApplyingStageDetailModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetSendInvitation, param);
        }
        /// <summary>
        /// Post SendInvitation
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobApplyingStageDetailModel>> PostSendInvitation(JobApplyingStageDetailModel model)
        {
            // Posts the invitation detail to PostSendInvitation and returns the server's version
            // of it.
            return await _integrationManager.Post<JobApplyingStageDetailModel, JobApplyingStageDetailModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.PostSendInvitation, model);
        }
        /// <summary>
        /// Save Job Offer
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferModel>> SaveJobOffer(JobOfferModel model)
        {
            // Posts the offer to SaveJobOffer; UpdateJobOfferSendEmail below posts the same
            // JobOfferModel type to a different endpoint.
            return await _integrationManager.Post<JobOfferModel, JobOfferModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.SaveJobOffer, model);
        }

        /// <summary>
        /// Update Job Offer Send Email
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferModel>> UpdateJobOfferSendEmail(JobOfferModel model)
        {
            // Same payload type as SaveJobOffer, sent to UpdateJobOfferSendEmail; which fields
            // change is decided by the server.
            return await _integrationManager.Post<JobOfferModel, JobOfferModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.UpdateJobOfferSendEmail, model);
        }


        /// <summary>
        /// Cancel Job Offer
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CancelJobOffer(int model)
        {
            // The integer argument is handed to Delete as the key on the CancelJobOffer endpoint,
            // so cancelling an offer goes out as a delete request rather than a post.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CancelJobOffer, model);
        }

        /// <summary>
        /// Get Candidates For Hire
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>> GetCandidatesForHire(RecruitJobCandidatesSearch search)
        {
            // Hiring grid search: posts RecruitJobCandidatesSearch to GetCandidatesForHire and
            // returns paged RecruitJobCandidatesModel rows.
            return await _integrationManager.Post<RecruitJobCandidatesSearch, SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidatesForHire, search);
        }

        /// <summary>
        /// Get ApplyForJob By Recruit Job Code and ForeignerUserCode
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ApplyForJobApiModel>> GetByAppliedJob(int recruitJobCode, int foreignerUserCode)
        {
            // Two named entries pick one application. Example: recruitJobCode 7 and
            // foreignerUserCode 21 give recruitJobCode=7, foreignerUserCode=21.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode }, { "foreignerUserCode", foreignerUserCode } };
            // Returns a single ApplyForJobApiModel rather than a list.
            return await _integrationManager.Get<ApplyForJobApiModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetByAppliedJob, param);
        }

        /// <summary>
        /// Get Hiring Details
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<HirinigDetailsModel>> GetHiringDetails(int applyForJobCode)
        {
            // Wraps the application code under applyForJobCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "applyForJobCode", applyForJobCode } };
            // Returns HirinigDetailsModel; SaveHiringDetails posts the same type back.
            return await _integrationManager.Get<HirinigDetailsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetHiringDetails, param);
        }
        /// <summary>
        /// Save Hiring Details
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<HirinigDetailsModel>> SaveHiringDetails(HirinigDetailsModel model)
        {
            // Posts the hiring details to SaveHiringDetails and returns the server's copy.
            return await _integrationManager.Post<HirinigDetailsModel, HirinigDetailsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.SaveHiringDetails, model);
        }

        /// <summary>
        /// Update Candidate (Is Hired)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> UpdateCandidateIsHired(ApplyForJobApiModel model)
        {
            // Posts an ApplyForJobApiModel to UpdateCandidateIsHired; the reply is an int, not the
            // updated model.
            return await _integrationManager.Post<ApplyForJobApiModel, int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.UpdateCandidateIsHired, model);
        }
        #endregion Candidates

        #region Recruit Job
        /// <summary>
        /// Get RecruitJob Search
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobModel>>> GetRecruitJobDetialSearch(RecruitJobSearch search)
        {
            // Posts a RecruitJobSearch to GetRecruitJobSearch for the paged job grid.
            return await _integrationManager.Post<RecruitJobSearch, SSTArchitectureBase.Paging.PagingResult<RecruitJobModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobSearch, search);
        }
        /// <summary>
        /// Get RecruitJob Details By Id
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitJobModel>> GetRecruitJob(object key)
        {
            // One recruit job by key from the RecruitJob endpoint, which add, edit and remove
            // below also use.
            return await _integrationManager.Get<RecruitJobModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJob, key);
        }
        /// <summary>
        /// Get ApplyForJob List By RecruitJobCode
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ApplyForJobModel>>> GetApplyForJobListByRecruitJobCode(int recruitJobCode)
        {
            // Single-entry dictionary naming the job whose applications are listed.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns ApplyForJobModel rows, a different model from the ApplyForJobApiModel used
            // in the Candidates region.
            return await _integrationManager.Get<IList<ApplyForJobModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetApplyForJobListByRecruitJobCode, param);
        }
        /// <summary>
        /// Get Personal Interview Stages
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobStagesModel>>> GetPersonalInterviewStagesRecJob(int recruitJobCode)
        {
            // Names the recruit job whose stages are wanted under recruitJobCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns RecruitJobStagesModel rows, the stages linked to one job, not the master
            // list from GetPersonalInterviewStages.
            return await _integrationManager.Get<IList<RecruitJobStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetPersonalInterviewStagesRecJob, param);
        }
        /// <summary>
        /// Add RecruitJob
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitJobModel>> AddRecruitJob(RecruitJobModel model)
        {
            // Posts the new recruit job to RecruitJob.
            return await _integrationManager.Post<RecruitJobModel, RecruitJobModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJob, model);
        }

        /// <summary>
        /// Edit RecruitJob
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitJobModel>> EditRecruitJob(RecruitJobModel model, object key)
        {
            // Unlike the master-data edits, this Put takes its identifier from the key argument
            // rather than from the model, so the caller must pass the job's code as key.
            return await _integrationManager.Put<RecruitJobModel, RecruitJobModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJob, model, key);
        }
        /// <summary>
        /// Publish RecruitJob Online
        /// </summary>
        /// <param name="recruitJobCode"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> RecruitJobPublishOnline(int recruitJobCode)
        {
            // Names the job to publish under recruitJobCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Publishing is requested with a GET to PublishOnline; the int reply is relayed as is.
            return await _integrationManager.Get<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.PublishOnline, param);
        }
        /// <summary>
        /// Active Job offer parameters
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<JobOfferParameterModel>>> GetActiveJobOfferParameters()
        {
            // Keyless Get of active job offer parameters; the active filter is applied by the
            // endpoint.
            return await _integrationManager.Get<IList<JobOfferParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetActiveJobOfferParameters);

        }

        /// <summary>
        /// Remove RecruitJob
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveRecruitJob(object key)
        {
            // Delete of one recruit job by key on RecruitJob; IsRecJobSubmitedInApplyForJob is a
            // separate call this method does not make.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJob, key);
        }
        /// <summary>
        /// Get Position Name
        /// </summary>
        /// <param name="recruitJobCode"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<string>> GetRecruitJobPositionName(int recruitJobCode)
        {
            // Names the job under recruitJobCode for the position-name lookup.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns the position name as a bare string from GetRecruitJobPositionName.
            return await _integrationManager.Get<string>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobPositionName, param);
        }
        /// <summary>
        /// Check In Recruit Job is Already Submited in ApplyForJob
        /// </summary>
        /// <param name="recruitJobCode"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> IsRecJobSubmitedInApplyForJob(int recruitJobCode)
        {
            // Single-entry dictionary naming the job to check.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // The bool tells whether the server found applications already submitted for that job.
            return await _integrationManager.Get<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.IsRecJobSubmitedInApplyForJob, param);
        }
        /// <summary>
        /// Get Recruit Job Online Column By Recruit Job Code
        /// </summary>
        /// <param name="recruitJobCode"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobOnlineColumnModel>>> GetRecruitJobOnlineColumns(int recruitJobCode)
        {
            // Names the job whose online display columns are wanted.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns RecruitJobOnlineColumnModel rows from GetRecruitJobOnlineColumns;
            // SaveFieldsDisplayOnline posts the same type back.
            return await _integrationManager.Get<IList<RecruitJobOnlineColumnModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobOnlineColumns, param);
        }
        /// <summary>
        /// SaveFields Display Online
        /// </summary>
        /// <param name="lstRecruitJobOnlineColumn"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobOnlineColumnModel>>> SaveFieldsDisplayOnline(IList<RecruitJobOnlineColumnModel> lstRecruitJobOnlineColumn)
        {
            // Posts the whole column list in one request to SaveFieldsDisplayOnline and receives
            // the saved list in return.
            return await _integrationManager.Post<IList<RecruitJobOnlineColumnModel>, IList<RecruitJobOnlineColumnModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.SaveFieldsDisplayOnline, lstRecruitJobOnlineColumn);

        }
        /// <summary>
        /// Get Online Jobs
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<RecruitJobModel>>> GetOnlineJobs()
        {
            // Keyless Get of online jobs as RecruitJobModel rows; which jobs count as online is
            // decided by the endpoint.
            return await _integrationManager.Get<IList<RecruitJobModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetOnlineJobs);
        }

        #endregion Recruit Job

        #region ForeignerUser
        /// <summary>
        /// Get Foreigner User
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ForeignerUserModel>>> GetForeignerUser()
        {
            // Keyless Get of all foreigner users from GetForeignerUser.
            return await _integrationManager.Get<IList<ForeignerUserModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetForeignerUser);
        }
        /// <summary>
        /// Get Foreigner User From ForeignerUser Table By Code
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ForeignerUserModel>> GetForeignerUserById(int foreignerUserId)
        {
            // The code goes through the key overload to GetForeignerUserByCode instead of a named
            // dictionary, so no parameter name is attached here.
            return await _integrationManager.Get<ForeignerUserModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetForeignerUserByCode, foreignerUserId);
        }
        /// <summary>
        /// Get ForeignerUser details and ForeignerUserModel With the help of GetForeignerUserAndCandidateDetailsByCode
        /// </summary> 
        /// <param name="foreignerUserId"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiForeignerUserAndCandidatesCustom>> GetForeignerUserAndDetailsById(int foreignerUserId)
        {
            // Key overload again, to GetForeignerUserAndCandidateDetailsByCode; the reply is one
            // ApiForeignerUserAndCandidatesCustom object.
            return await _integrationManager.Get<ApiForeignerUserAndCandidatesCustom>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetForeignerUserAndCandidateDetailsByCode, foreignerUserId);
        }
        /// <summary>
        /// Get Applied User List By RecruitJobCode
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ForeignerUserModel>>> GetForeignerUserByRecruitJobCode(int recruitJobCode)
        {
            // Names the job under recruitJobCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns the users who applied to that job as ForeignerUserModel rows.
            return await _integrationManager.Get<IList<ForeignerUserModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetForeignerUserByRecruitJobCode, param);
        }
        #endregion ForeignerUser

        #region Applying Stage
        /// <summary>
        /// GetForeignerJobStage
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ForeignerJobStagesModel>>> GetForeignerJobStage(int recruitJobCode, int foreignerUserCode)
        {
            // Two named entries select one candidate on one job. Example: recruitJobCode 7 and
            // foreignerUserCode 21 give recruitJobCode=7, foreignerUserCode=21.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode }, { "foreignerUserCode", foreignerUserCode } };
            // Returns the candidate's stages for that job as IList<ForeignerJobStagesModel>;
            // GetForeignerJobStagesSearch takes the same two values but calls another endpoint and
            // returns a List.
            return await _integrationManager.Get<IList<ForeignerJobStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetForeignerJobStage, param);
        }
        /// <summary>
        /// Get Candidate Applied Job By Apply Job code
        /// </summary>
        /// <param name="applyJobCode"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ApplyForJobApiModel>> GetApplyForJobById(int applyJobCode)
        {
            // Wraps the application code under applyJobCode, a different name from the
            // applyForJobCode used by GetHiringDetails.
            Dictionary<string, object> param = new Dictionary<string, object> { { "applyJobCode", applyJobCode } };
            // Returns one ApplyForJobApiModel for that application.
            return await _integrationManager.Get<ApplyForJobApiModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetApplyForJobById, param);
        }
        /// <summary>
        /// GetByAppliedRecruitJobCodeList
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<string>>> GetRecruitJobPositionCodeList(int recruitJobCode)
        {
            // Single-entry dictionary naming the job.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Returns plain strings, not models, from GetRecruitJobPositionCodeList.
            return await _integrationManager.Get<List<string>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobPositionCodeList, param);
        }
        #endregion Applying Stage

        #region JobOffer
        /// <summary>
        /// Get Candidates For Job Offer
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>> GetCandidatesForJobOffer(RecruitJobCandidatesSearch search)
        {
            // Offer grid search: posts RecruitJobCandidatesSearch to GetCandidatesForJobOffer.
            return await _integrationManager.Post<RecruitJobCandidatesSearch, SSTArchitectureBase.Paging.PagingResult<RecruitJobCandidatesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidatesForJobOffer, search);
        }
        /// <summary>
        /// Get Job Offer By Id
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<JobOfferModel>>> GetJobOffer(int recruitJobCode, int foreignerUserCode)
        {
            // Two named entries select the candidate and job whose offers are wanted.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode }, { "foreignerUserCode", foreignerUserCode } };
            // Returns a List of JobOfferModel, since one candidate can have several offers for the
            // same job in the server's data.
            return await _integrationManager.Get<List<JobOfferModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobOffer, param);
        }
        /// <summary>
        /// Get Offer Details By JobOfferCode
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobOfferModel>> GetOfferDetailsById(int jobOfferCode)
        {
            // Wraps the offer code under jobOfferCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "jobOfferCode", jobOfferCode } };
            // Returns one JobOfferModel for that offer code.
            return await _integrationManager.Get<JobOfferModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetOfferDetailsById, param);
        }
        /// <summary>
        /// Get Job Offer Parameters By RecruitJob
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobOfferParameterModel>>> GetJobOfferParametersByRecruitJobCode(int recruitJobCode)
        {
            // Names the job under recruitJobCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // Calls the GetJobOfferParameters endpoint constant, but the reply is
            // RecruitJobOfferParameterModel items tied to one job, not the master
            // JobOfferParameterModel list.
            return await _integrationManager.Get<List<RecruitJobOfferParameterModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetJobOfferParameters, param);
        }
        /// <summary>
        /// Get Candidate Offer Details
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CandidateJobOfferDataDto>> GetCandidateJobOfferData(int recruitJobCode, int foreignerUserCode)
        {
            // Same two named entries as GetJobOffer, selecting candidate and job.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode }, { "foreignerUserCode", foreignerUserCode } };
            // Returns one CandidateJobOfferDataDto aggregate from GetCandidateJobOfferData.
            return await _integrationManager.Get<CandidateJobOfferDataDto>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidateJobOfferData, param);
        }
        /// <summary>
        /// Get Max Job OfferCode
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetMaxJobOfferCode(int recruitJobCode, int foreignerUserCode)
        {
            // Two named entries select candidate and job for the offer-code lookup.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode }, { "foreignerUserCode", foreignerUserCode } };
            // The int is the highest offer code the server finds for that candidate and job; this
            // method only relays it.
            return await _integrationManager.Get<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetMaxJobOfferCode, param);
        }
        #endregion JobOffer

        #region Personal Interview User

        /// <summary>
        /// Get Candidates For Interview Result
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>> GetCandidatesForInterviewResult(CandidateApplyingStagesSearch search)
        {
            // Posts a CandidateApplyingStagesSearch to GetCandidatesForInterviewResult for the
            // paged interview-result grid.
            return await _integrationManager.Post<CandidateApplyingStagesSearch, SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidatesForInterviewResult, search);
        }
        /// <summary>
        /// Get Invitation Result
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<InvitationResultDataDtoModel>> GetInvitationResult(int jobApplyingStageCode, int userCode, int personalInterviewStageCode, int recruitJobCode)
        {
            // Keys here are PascalCase (JobApplyingStageCode, UserCode,
            // PersonalInterviewStageCode, RecruitJobCode), unlike the camelCase names used
            // elsewhere in this class; they are passed as written, so copying a neighbour's
            // dictionary would change the names sent.
            Dictionary<string, object> param = new Dictionary<string, object> { { "JobApplyingStageCode", jobApplyingStageCode }, { "UserCode", userCode }, { "PersonalInterviewStageCode", personalInterviewStageCode }, { "RecruitJobCode", recruitJobCode } };
            // Returns an InvitationResultDataDtoModel from GetInvitationResult.
            return await _integrationManager.Get<InvitationResultDataDtoModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetInvitationResult, param);
        }
        /// <summary>
        /// Get Interview Details
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<InterviewDetailslModel>> GetInterviewDetails(int jobApplyingStageCode, int foreignerUserCode, int personalInterviewStageCode, int recruitJobCode)
        {
            // Four camelCase entries identify the stage, candidate, stage type and job. Example:
            // 5, 21, 2 and 7 become jobApplyingStageCode=5, foreignerUserCode=21,
            // personalInterviewStageCode=2, recruitJobCode=7.
            Dictionary<string, object> param = new Dictionary<string, object> { { "jobApplyingStageCode", jobApplyingStageCode }, { "foreignerUserCode", foreignerUserCode }, { "personalInterviewStageCode", personalInterviewStageCode }, { "recruitJobCode", recruitJobCode } };
            // Returns InterviewDetailslModel, name as declared, from GetInterviewDetails.
            return await _integrationManager.Get<InterviewDetailslModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetInterviewDetails, param);
        }
        /// <summary>
        /// Save Interview Result
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<JobApplyingStageDetailModel>> SaveInterviewResult(JobApplyingStageDetailModel model)
        {
            // Posts the stage detail to SaveInterviewResult; PostSendInvitation uses the same
            // JobApplyingStageDetailModel type with another endpoint.
            return await _integrationManager.Post<JobApplyingStageDetailModel, JobApplyingStageDetailModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.SaveInterviewResult, model);
        }
        #endregion Personal Interview User

        #region Recruit Job Question

        /// <summary>
        /// Get RecruitJobQuestion Search
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitJobQuestionModel>>> GetRecruitJobQuestionSearch(RecruitJobQuestionSearch search)
        {
            // Posts a RecruitJobQuestionSearch to GetRecruitJobQuestionSearch for the paged
            // question grid of a job.
            return await _integrationManager.Post<RecruitJobQuestionSearch, SSTArchitectureBase.Paging.PagingResult<RecruitJobQuestionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobQuestionSearch, search);
        }

        /// <summary>
        /// Get Recruit Job Question
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitJobQuestionModel>> GetRecruitJobQuestion(object key)
        {
            // One job question by key from RecruitJobQuestion, the endpoint that the add, edit and
            // remove calls below also use.
            return await _integrationManager.Get<RecruitJobQuestionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJobQuestion, key);
        }

        /// <summary>
        /// Check Recruit Job Question
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CheckRecruitJobAnswerExist(int jobQuestionTypeCode, int recruitJobCode)
        {
            // Two named entries: the question type and the job. Example: jobQuestionTypeCode 3 and
            // recruitJobCode 7 give two entries with those values.
            Dictionary<string, object> param = new Dictionary<string, object> { { "jobQuestionTypeCode", jobQuestionTypeCode }, { "recruitJobCode", recruitJobCode } };
            // The bool tells whether the server found answers already recorded for that question
            // type on that job.
            return await _integrationManager.Get<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CheckRecruitJobAnswerExist, param);
        }

        /// <summary>
        /// Get Question Template For RecruitJob
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobQuestionModel>>> GetQuestionTemplateForRecruitJob(int? questionTypeCode, int recruitJobCode)
        {
            // questionTypeCode is int?, so a null value is stored as a null entry alongside
            // recruitJobCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "questionTypeCode", questionTypeCode }, { "recruitJobCode", recruitJobCode } };
            // Returns RecruitJobQuestionModel items built from templates for the job, from
            // GetQuestionTemplateForRecruitJob.
            return await _integrationManager.Get<List<RecruitJobQuestionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetQuestionTemplateForRecruitJob, param);
        }

        /// <summary>
        /// Get ClosedQuestion For RecruitJob
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ClosedQuestionTemplateModel>> GetRecruitJobClosedQuestion(int recruitJobQuestionCode, int questionTemplateCode)
        {
            // Pairs the job question code with its template code. Example: recruitJobQuestionCode
            // 30 and questionTemplateCode 12 give two entries.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobQuestionCode", recruitJobQuestionCode }, { "questionTemplateCode", questionTemplateCode } };
            // Returns the closed-question shape for a question attached to a job, reusing
            // ClosedQuestionTemplateModel from the template reads.
            return await _integrationManager.Get<ClosedQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobClosedQuestion, param);
        }

        /// <summary>
        /// Get NumRangeQuestion For RecruitJob
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<NumRangeQuestionTemplateModel>> GetRecruitJobNumRangeQuestion(int recruitJobQuestionCode, int questionTemplateCode)
        {
            // Same pair of codes as the closed-question read.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobQuestionCode", recruitJobQuestionCode }, { "questionTemplateCode", questionTemplateCode } };
            // Returns the number-range shape for a job question.
            return await _integrationManager.Get<NumRangeQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobNumRangeQuestion, param);
        }

        /// <summary>
        /// Get DateRangeQuestion For RecruitJob
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<DateRangeQuestionTemplateModel>> GetRecruitJobDateRangeQuestion(int recruitJobQuestionCode, int questionTemplateCode)
        {
            // Same pair of codes as the other typed job-question reads.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobQuestionCode", recruitJobQuestionCode }, { "questionTemplateCode", questionTemplateCode } };
            // Returns the date-range shape for a job question.
            return await _integrationManager.Get<DateRangeQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobDateRangeQuestion, param);
        }

        /// <summary>
        /// Get MultiChoiceQuestion For RecruitJob
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<MultiChoiceQuestionTemplateModel>> GetRecruitJobMultiChoiceQuestion(int recruitJobQuestionCode, int questionTemplateCode)
        {
            // Same pair of codes, for the multiple-choice variant.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobQuestionCode", recruitJobQuestionCode }, { "questionTemplateCode", questionTemplateCode } };
            // Returns the multiple-choice shape for a job question.
            return await _integrationManager.Get<MultiChoiceQuestionTemplateModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobMultiChoiceQuestion, param);
        }

        /// <summary>
        /// Add Recruit Job Question
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitJobQuestionModel>>> AddRecruitJobQuestions(List<RecruitJobQuestionModel> models)
        {
            // Adding posts a whole list to RecruitJobQuestion in one request, while editing below
            // sends a single question; the server returns the saved list.
            return await _integrationManager.Post<List<RecruitJobQuestionModel>, List<RecruitJobQuestionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJobQuestion, models);
        }

        /// <summary>
        /// Edit Recruit Job Question
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<RecruitJobQuestionModel>> EditRecruitJobQuestion(RecruitJobQuestionModel model, object key)
        {
            // The Put identifier is the key argument, not a code read from the model, so callers
            // pass the question's code explicitly.
            return await _integrationManager.Put<RecruitJobQuestionModel, RecruitJobQuestionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJobQuestion, model, key);
        }

        /// <summary>
        /// Remove Recruit Job Question
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveRecruitJobQuestion(object key)
        {
            // Delete of one job question by key on RecruitJobQuestion.
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitJobQuestion, key);
        }

        /// <summary>
        /// Get Recruit Job Question Count
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetRecruitJobQuestionsCount(int recruitJobCode)
        {
            // Names the job whose questions are counted.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode } };
            // The int is the question count computed by the server.
            return await _integrationManager.Get<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitJobQuestionsCount, param);
        }

        /// <summary> 
        /// GetForeignerJobStagesSearch
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ForeignerJobStagesModel>>> GetForeignerJobStagesSearch(int recruitJobCode, int foreignerUserCode)
        {
            // Same two named entries as GetForeignerJobStage, but sent to
            // GetForeignerJobStagesSearch and returned as List rather than IList.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitJobCode", recruitJobCode }, { "foreignerUserCode", foreignerUserCode } };
            return await _integrationManager.Get<List<ForeignerJobStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetForeignerJobStagesSearch, param);
        }
        /// <summary>
        /// Update Foreigner Job Stage
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ForeignerJobStagesModel>>> UpdateForeignerJobStages(List<ForeignerJobStagesModel> model)
        {
            // Posts the whole stage list to UpdateForeignerJobStages and receives the updated list
            // back.
            return await _integrationManager.Post<List<ForeignerJobStagesModel>, List<ForeignerJobStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.UpdateForeignerJobStages, model);
        }

        /// <summary>
        /// Get Applied Jobs of Candidates
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<ApplyForJobApiModel>>> GetCandidatesAppliedJobsByRecJob(RecruitJobCandidatesSearch search)
        {
            // Posts RecruitJobCandidatesSearch to GetCandidatesAppliedJobsByRecJob; rows come back
            // as ApplyForJobApiModel, not candidate models.
            return await _integrationManager.Post<RecruitJobCandidatesSearch, SSTArchitectureBase.Paging.PagingResult<ApplyForJobApiModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidatesAppliedJobsByRecJob, search);
        }
        #endregion Recruit Job Question

        #region Foreigner Candidate History

        /// <summary>
        /// GetCandidateApplyingStages
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>> GetCandidateApplyingStages(CandidateApplyingStagesSearch search)
        {
            // Posts CandidateApplyingStagesSearch to GetCandidateApplyingStages for a candidate's
            // paged stage history.
            return await _integrationManager.Post<CandidateApplyingStagesSearch, SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetCandidateApplyingStages, search);
        }

        /// <summary>
        /// Get Recruit Employee Contacts
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeContactModel>>> GetRecruitEmployeeContacts(int employeeCode)
        {
            // Every history read in this region wraps one employeeCode under that name. Example:
            // employeeCode 15 gives employeeCode=15.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns RecruitEmployeeContactModel items for that employee.
            return await _integrationManager.Get<List<RecruitEmployeeContactModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeContacts, param);
        }

        /// <summary>
        /// Get Recruit Employee References
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeReferenceModel>>> GetRecruitEmployeeReferences(int employeeCode)
        {
            // Same single employeeCode entry as the contacts read.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns the employee's references.
            return await _integrationManager.Get<List<RecruitEmployeeReferenceModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeReferences, param);
        }

        /// <summary>
        /// Get Recruit Employee Experiances
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeExperianceModel>>> GetRecruitEmployeeExperiances(int employeeCode)
        {
            // Same employeeCode entry.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns RecruitEmployeeExperianceModel items, name as declared, from
            // GetRecruitEmployeeExperiances.
            return await _integrationManager.Get<List<RecruitEmployeeExperianceModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeExperiances, param);
        }

        /// <summary>
        /// Get Recruit Employee Educations
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeEducationModel>>> GetRecruitEmployeeEducations(int employeeCode)
        {
            // Same employeeCode entry.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns the employee's education records.
            return await _integrationManager.Get<List<RecruitEmployeeEducationModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeEducations, param);
        }

        /// <summary>
        /// Get Recruit Employee Skills
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeSkillModel>>> GetRecruitEmployeeSkills(int employeeCode)
        {
            // Same employeeCode entry.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns the employee's skills.
            return await _integrationManager.Get<List<RecruitEmployeeSkillModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeSkills, param);
        }

        /// <summary>
        /// Get Recruit Employee Trainings
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeTrainingModel>>> GetRecruitEmployeeTrainings(int employeeCode)
        {
            // Same employeeCode entry.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns the employee's training records.
            return await _integrationManager.Get<List<RecruitEmployeeTrainingModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeTrainings, param);
        }

        /// <summary>
        /// Get Recruit Employee Certificates
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeCertificateModel>>> GetRecruitEmployeeCertificates(int employeeCode)
        {
            // Same employeeCode entry.
            Dictionary<string, object> param = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            // Returns the employee's certificates, the last of the seven history lists read one
            // endpoint at a time.
            return await _integrationManager.Get<List<RecruitEmployeeCertificateModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetRecruitEmployeeCertificates, param);
        }

        #endregion Foreigner Candidate History

        #region Manage Profile

        /// <summary>
        /// Update Foreigner User
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ForeignerUserModel>> EditForeignerUser(ForeignerUserModel model, object key)
        {
            // Put to EditForeignerUser with the key argument as identifier, so the caller supplies
            // the user's code separately from the model.
            return await _integrationManager.Put<ForeignerUserModel, ForeignerUserModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.EditForeignerUser, model, key);
        }

        /// <summary>
        /// ForgotPassword
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<ForgotPasswordApiModel>> ForgotPassword(ForgotPasswordApiModel model)
        {
            // Posts the ForgotPasswordApiModel to ForgotPassword and returns the same type; what
            // the request triggers is handled by the server.
            return await _integrationManager.Post<ForgotPasswordApiModel, ForgotPasswordApiModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.ForgotPassword, model);
        }
        #endregion Manage Profile

        #region Undeclared Position

        /// <summary>
        /// Get All RecruitEmployeeUndeclaredPositions
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<RecruitEmployeeUndeclaredPositionModel>>> GetAllRecruitEmployeeUndeclaredPosition(int recruitEmployeeCode)
        {
            // Wraps the candidate code under recruitEmployeeCode.
            Dictionary<string, object> param = new Dictionary<string, object> { { "recruitEmployeeCode", recruitEmployeeCode } };
            // Returns every undeclared-position entry the server holds for that candidate.
            return await _integrationManager.Get<List<RecruitEmployeeUndeclaredPositionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetAllRecruitEmployeeUndeclaredPosition, param);
        }

        /// <summary>
        /// Candidates Undeclared Position
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitEmployeeModel>>> CandidatesUndeclaredPosition(CandidatesUndeclaredPositionSearch search)
        {
            // Posts CandidatesUndeclaredPositionSearch to CandidatesUndeclaredPosition; rows come
            // back as RecruitEmployeeModel pages.
            return await _integrationManager.Post<CandidatesUndeclaredPositionSearch, SSTArchitectureBase.Paging.PagingResult<RecruitEmployeeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.CandidatesUndeclaredPosition, search);
        }

        /// <summary>
        /// Apply For Job Of Undeclared Position
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<CandidatesUndeclaredPositionSearch>> ApplyForJobOfUndeclaredPosition(CandidatesUndeclaredPositionSearch search)
        {
            // The same search type serves as the request body for ApplyForJobOfUndeclaredPosition
            // and as the reply type.
            return await _integrationManager.Post<CandidatesUndeclaredPositionSearch, CandidatesUndeclaredPositionSearch>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.ApplyForJobOfUndeclaredPosition, search);
        }

        #endregion Undeclared Position

        #region Term And Condition
        /// <summary>
        /// Get Term And Condition
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<TermAndConditionModel>> GetTermAndCondition()
        {
            // Keyless Get of a single TermAndConditionModel, not a list.
            return await _integrationManager.Get<TermAndConditionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetTermAndCondition);
        }

        /// <summary>
        /// Edit Recruitment Term And Condition
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<TermAndConditionModel>> EditRecruitmentTermAndCondition(TermAndConditionModel model)
        {
            // Saves terms with a POST to RecruitmentTermAndCondition rather than a keyed Put, so
            // no identifier is sent besides the model.
            return await _integrationManager.Post<TermAndConditionModel, TermAndConditionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.RecruitmentTermAndCondition, model);
        }
        /// <summary>
        /// Get Approve Terms And Conditions
        /// </summary>
        /// <returns></returns>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ForeignerUserModel>>> GetApproveTermsAndConditions()
        {
            // Returns ForeignerUserModel items from GetApproveTermsAndConditions, the users rather
            // than the terms text.
            return await _integrationManager.Get<List<ForeignerUserModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Recruitment), ApiEndPoints.GetApproveTermsAndConditions);
        }
        #endregion
    }
}
