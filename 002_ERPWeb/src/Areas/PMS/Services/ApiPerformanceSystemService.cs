/*
 * Forwards performance-management requests from the web layer to a remote PMS API through one
 * injected IIntegrationManager, with one thin async method per operation. Each method reads
 * CommonHelper.CurrentUser.Client when it runs and asks it for the base address registered under
 * ClientApi.PMS. It picks an endpoint constant from ApiPerformanceSystemEndPoints and awaits a
 * Get, Post, Put or Delete carrying a raw key, a body model or a dictionary of named values. The
 * WebApiResponse that comes back is returned unchanged, and nothing is caught, so exceptions from
 * the manager reach the caller. The only instance state the methods share is the readonly manager,
 * so they need no call order, but each call dereferences CurrentUser.Client, which therefore must
 * be available.
 */
using ERPWeb.Areas.PMS.IServices;
using Models.Base;
using DepartmentModel = Models.Common.DepartmentModel;
using Models.BasicData;
using Models.PMS;
using Models.PMS.PerformanceSystem;
using Models.SSTWebClients;
using ERPWeb.Helper;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.PMS.Services
{
    /// <summary>
    /// Implements IApiPerformanceSystemService as a pass-through with no caches and no per-request
    /// fields. One instance can serve successive calls with no setup between them, and methods can
    /// be called in any order. The methods are grouped in regions by entity. Most entities follow
    /// the same shape: a search, a get by key, add by POST, edit by PUT, remove by DELETE, a full
    /// list and sometimes a details read.
    /// </summary>
    public class ApiPerformanceSystemService : IApiPerformanceSystemService
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced. Every request in the class goes
        /// through this one object, so the implementation injected here (a test double, for
        /// example) decides how every PMS call is sent, serialized and reported.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// Stores the manager with no null check. A null argument is not noticed here; it surfaces
        /// as a NullReferenceException when the first service method calls _integrationManager.
        /// </summary>
        public ApiPerformanceSystemService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

        #region Measure Tools

        /// <summary>
        /// Paged measure-tool search. The search object is POSTed as the body to
        /// GetMeasureToolSearch and one page comes back as PagingResult. The generic body type is
        /// QuickSearchModel while the parameter is PerformanceCommonSearchModel, so the argument
        /// must convert implicitly to QuickSearchModel, and QuickSearchModel is the static body
        /// type handed to the manager.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<MeasureToolModel>>> GetMeasureTools_Read(PerformanceCommonSearchModel search)
        {
            // The PMS base address is looked up again on every call rather than stored in a field.
            // A change to the current user's client therefore takes effect on the next request,
            // and a missing client fails that request instead of the constructor.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<MeasureToolModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetMeasureToolSearch, search);
        }

        /// <summary>
        /// Reads one measure tool. The key is typed object, so callers may pass an int, a string or
        /// any other value; how it is encoded into the request is up to IIntegrationManager.Get,
        /// not this method.
        /// </summary>
        public async Task<WebApiResponse<MeasureToolModel>> GetMeasureTool(object key)
        {
            return await _integrationManager.Get<MeasureToolModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.MeasureTool, key: key);
        }

        /// <summary>
        /// Creates a measure tool by POSTing the model to MeasureTool, the same endpoint constant
        /// that the get, edit and remove methods use; only the HTTP verb tells the server which
        /// operation is meant. The response carries the model as the server returns it.
        /// </summary>
        public async Task<WebApiResponse<MeasureToolModel>> AddMeasureTool(MeasureToolModel model)
        {
            return await _integrationManager.Post<MeasureToolModel, MeasureToolModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.MeasureTool, body: model);
        }

        /// <summary>
        /// Updates a measure tool with PUT on the shared MeasureTool endpoint. The whole model is
        /// the body and no separate key is passed, so whatever identifies the record to the server
        /// has to travel inside the model.
        /// </summary>
        public async Task<WebApiResponse<MeasureToolModel>> EditMeasureTool(MeasureToolModel model)
        {
            return await _integrationManager.Put<MeasureToolModel, MeasureToolModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.MeasureTool, body: model);
        }

        /// <summary>
        /// Deletes a measure tool by key. The bool payload comes back wrapped in WebApiResponse and
        /// this method inspects neither the flag nor the response status; both are left to the
        /// caller.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMeasureTool(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.MeasureTool, key: key);
        }

        /// <summary>
        /// Fetches every measure tool the endpoint returns. No key, filter or paging values are
        /// sent, so any restriction on the result is applied on the server side.
        /// </summary>
        public async Task<WebApiResponse<IList<MeasureToolModel>>> GetMeasureToolList()
        {
            return await _integrationManager.Get<IList<MeasureToolModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetMeasureToolList);
        }
        #endregion

        #region Measure Tool Type

        /// <summary>
        /// Lookup list of measure-tool types. It is a plain GET with neither key nor body, and the
        /// result is returned as IList.
        /// </summary>
        public async Task<WebApiResponse<IList<MeasureToolTypeModel>>> GetMeasureToolTypeList()
        {
            return await _integrationManager.Get<IList<MeasureToolTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetMeasureToolTypeList);
        }
        #endregion

        #region Company Goal

        /// <summary>
        /// Paged company-goal search with the same pattern as GetMeasureTools_Read. The
        /// PerformanceCommonSearchModel argument is passed where a QuickSearchModel body is
        /// expected, POSTed to GetCompanyGoalSearch, and one PagingResult page comes back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompanyGoalModel>>> GetCompanyGoals_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CompanyGoalModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            ApiPerformanceSystemEndPoints.GetCompanyGoalSearch, search);
        }

        /// <summary>
        /// Reads one company goal by key through the CompanyGoal endpoint. That endpoint constant
        /// is also used for add, edit and remove.
        /// </summary>
        public async Task<WebApiResponse<CompanyGoalModel>> GetCompanyGoal(object key)
        {
            return await _integrationManager.Get<CompanyGoalModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompanyGoal, key: key);
        }

        /// <summary>
        /// Creates a company goal with POST; the model is the body and the response carries the
        /// model as the server returns it.
        /// </summary>
        public async Task<WebApiResponse<CompanyGoalModel>> AddCompanyGoal(CompanyGoalModel model)
        {
            return await _integrationManager.Post<CompanyGoalModel, CompanyGoalModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompanyGoal, body: model);
        }

        /// <summary>
        /// Updates a company goal with PUT. Since only the body is sent, any identity the server
        /// needs must be inside the model.
        /// </summary>
        public async Task<WebApiResponse<CompanyGoalModel>> EditCompanyGoal(CompanyGoalModel model)
        {
            return await _integrationManager.Put<CompanyGoalModel, CompanyGoalModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompanyGoal, body: model);
        }

        /// <summary>
        /// Removes a company goal by key and returns the server's bool without reading it.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCompanyGoal(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompanyGoal, key: key);
        }

        /// <summary>
        /// Full company-goal list with no parameters, returned as IList rather than a paged result.
        /// </summary>
        public async Task<WebApiResponse<IList<CompanyGoalModel>>> GetCompanyGoalList()
        {
            return await _integrationManager.Get<IList<CompanyGoalModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompanyGoalList);
        }

        /// <summary>
        /// Reads through the CompanyGoalDetails endpoint instead of CompanyGoal. The return type is
        /// the same CompanyGoalModel, so which of the two reads a caller gets depends only on the
        /// endpoint constant chosen here.
        /// </summary>
        public async Task<WebApiResponse<CompanyGoalModel>> GetCompanyGoalDetails(object key)
        {
            return await _integrationManager.Get<CompanyGoalModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompanyGoalDetails, key: key);
        }
        #endregion

        #region Goal Type
        /// <summary>
        /// Paged goal-type search. Unlike the measure-tool and company-goal searches it takes
        /// QuickSearchModel directly, so no conversion is involved and any QuickSearchModel
        /// instance, or one of a derived type, is passed as is.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<GoalTypeModel>>> GetGoalTypes_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<GoalTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetGoalTypeSearch, search);
        }

        /// <summary>
        /// Reads one goal type by key from the GoalType endpoint.
        /// </summary>
        public async Task<WebApiResponse<GoalTypeModel>> GetGoalType(object key)
        {
            return await _integrationManager.Get<GoalTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GoalType, key: key);
        }

        /// <summary>
        /// Creates a goal type with POST on the GoalType endpoint; the verb distinguishes it from
        /// the edit call, which uses the same endpoint.
        /// </summary>
        public async Task<WebApiResponse<GoalTypeModel>> AddGoalType(GoalTypeModel model)
        {
            return await _integrationManager.Post<GoalTypeModel, GoalTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GoalType, body: model);
        }

        /// <summary>
        /// Updates a goal type with PUT, sending only the model.
        /// </summary>
        public async Task<WebApiResponse<GoalTypeModel>> EditGoalType(GoalTypeModel model)
        {
            return await _integrationManager.Put<GoalTypeModel, GoalTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GoalType, body: model);
        }

        /// <summary>
        /// Deletes a goal type by key; the returned bool is not checked here.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveGoalType(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GoalType, key: key);
        }

        /// <summary>
        /// Full goal-type list as IList with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<GoalTypeModel>>> GetGoalTypeList()
        {
            return await _integrationManager.Get<IList<GoalTypeModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetGoalTypeList);
        }
        #endregion

        #region Objective

        /// <summary>
        /// Paged objective search. PerformanceCommonSearchModel is passed as the QuickSearchModel
        /// body to GetObjectiveSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ObjectiveModel>>> GetObjectives_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<ObjectiveModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            ApiPerformanceSystemEndPoints.GetObjectiveSearch, search);
        }

        /// <summary>
        /// Reads one objective by key from the Objective endpoint.
        /// </summary>
        public async Task<WebApiResponse<ObjectiveModel>> GetObjective(object key)
        {
            return await _integrationManager.Get<ObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Objective, key: key);
        }

        /// <summary>
        /// Creates an objective with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<ObjectiveModel>> AddObjective(ObjectiveModel model)
        {
            return await _integrationManager.Post<ObjectiveModel, ObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Objective, body: model);
        }

        /// <summary>
        /// Updates an objective with PUT of the model on the same Objective endpoint.
        /// </summary>
        public async Task<WebApiResponse<ObjectiveModel>> EditObjective(ObjectiveModel model)
        {
            return await _integrationManager.Put<ObjectiveModel, ObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Objective, body: model);
        }

        /// <summary>
        /// Deletes an objective by key and returns the server's flag as received.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveObjective(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Objective, key: key);
        }

        /// <summary>
        /// Full objective list with no filter, returned as IList.
        /// </summary>
        public async Task<WebApiResponse<IList<ObjectiveModel>>> GetObjectiveList()
        {
            return await _integrationManager.Get<IList<ObjectiveModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetObjectiveList);
        }

        /// <summary>
        /// Reads an objective through ObjectiveDetails rather than Objective, returning the same
        /// ObjectiveModel type.
        /// </summary>
        public async Task<WebApiResponse<ObjectiveModel>> GetObjectiveDetails(object key)
        {
            return await _integrationManager.Get<ObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ObjectiveDetails, key: key);
        }

        /// <summary>
        /// Objectives for one department. Returns a concrete List, unlike GetObjectiveList, which
        /// returns IList, so the two results are not the same declared type. Example:
        /// departmentCode "10" gives the dictionary { departmentCode: "10" }.
        /// </summary>
        public async Task<WebApiResponse<List<ObjectiveModel>>> GetObjectiveListByDepartmentCode(string departmentCode)
        {
            // The dictionary's string key is the name the value travels under, so it must keep
            // matching the parameter name the endpoint expects. A null departmentCode is stored as
            // a null entry rather than left out; what the request then carries is decided by the
            // integration manager.
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            return await _integrationManager.Get<List<ObjectiveModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetObjectiveListByDepartmentCode, key: keyValues);
        }
        #endregion

        #region KPI Element
        /// <summary>
        /// Paged KPI-element search, POSTed to GetKPIElementSearch with the
        /// PerformanceCommonSearchModel argument passed as the QuickSearchModel body.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<KPIElementModel>>> GetKPIElements_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<KPIElementModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            ApiPerformanceSystemEndPoints.GetKPIElementSearch, search);
        }

        /// <summary>
        /// Reads one KPI element by key from the KPIElement endpoint.
        /// </summary>
        public async Task<WebApiResponse<KPIElementModel>> GetKPIElement(object key)
        {
            return await _integrationManager.Get<KPIElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.KPIElement, key: key);
        }

        /// <summary>
        /// Creates a KPI element with POST; the same KPIElement endpoint serves get, edit and
        /// remove with other verbs.
        /// </summary>
        public async Task<WebApiResponse<KPIElementModel>> AddKPIElement(KPIElementModel model)
        {
            return await _integrationManager.Post<KPIElementModel, KPIElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.KPIElement, body: model);
        }

        /// <summary>
        /// Updates a KPI element with PUT of the whole model.
        /// </summary>
        public async Task<WebApiResponse<KPIElementModel>> EditKPIElement(KPIElementModel model)
        {
            return await _integrationManager.Put<KPIElementModel, KPIElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.KPIElement, body: model);
        }

        /// <summary>
        /// Deletes a KPI element by key and returns the bool as sent back.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveKPIElement(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.KPIElement, key: key);
        }

        /// <summary>
        /// Full KPI-element list with no arguments, as IList.
        /// </summary>
        public async Task<WebApiResponse<IList<KPIElementModel>>> GetKPIElementList()
        {
            return await _integrationManager.Get<IList<KPIElementModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetKPIElementList);
        }

        /// <summary>
        /// Reads one KPI element through GetKPIElementDetails, a separate endpoint from KPIElement,
        /// with the same model type.
        /// </summary>
        public async Task<WebApiResponse<KPIElementModel>> GetKPIElementDetails(object key)
        {
            return await _integrationManager.Get<KPIElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetKPIElementDetails, key: key);
        }

        /// <summary>
        /// Lookup list of KPI calculation methods. It is a parameterless GET returning IList.
        /// </summary>
        public async Task<WebApiResponse<IList<KPICalculationMethodModel>>> GetKPICalculationMethodList()
        {
            return await _integrationManager.Get<IList<KPICalculationMethodModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetKPICalculationMethodList);
        }

        /// <summary>
        /// KPI elements for one department, returned as IList, whereas
        /// GetObjectiveListByDepartmentCode returns List. The value travels under the key
        /// departmentCode exactly as spelled.
        /// </summary>
        public async Task<WebApiResponse<IList<KPIElementModel>>> GetKPIElementListByDepartmentCode(string departmentCode)
        {
            // Dictionary keys use the default case-sensitive comparer, but only the spelling
            // matters to the server; changing the key text changes the name the value is sent
            // under.
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            return await _integrationManager.Get<IList<KPIElementModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetKPIElementListByDepartmentCode, key: keyValues);
        }
        #endregion

        #region Competency Type
        /// <summary>
        /// Paged competency-type search. The PerformanceCommonSearchModel argument is passed as the
        /// QuickSearchModel body to GetCompetencyTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompetencyTypeModel>>> GetCompetencyTypes_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CompetencyTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetCompetencyTypeSearch, search);
        }

        /// <summary>
        /// Reads one competency type by key from the CompetencyType endpoint.
        /// </summary>
        public async Task<WebApiResponse<CompetencyTypeModel>> GetCompetencyType(object key)
        {
            return await _integrationManager.Get<CompetencyTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyType, key: key);
        }

        /// <summary>
        /// Creates a competency type with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyTypeModel>> AddCompetencyType(CompetencyTypeModel model)
        {
            return await _integrationManager.Post<CompetencyTypeModel, CompetencyTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyType, body: model);
        }

        /// <summary>
        /// Updates a competency type with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyTypeModel>> EditCompetencyType(CompetencyTypeModel model)
        {
            return await _integrationManager.Put<CompetencyTypeModel, CompetencyTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyType, body: model);
        }

        /// <summary>
        /// Deletes a competency type by key without checking the returned flag.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCompetencyType(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyType, key: key);
        }

        /// <summary>
        /// Full competency-type list with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<CompetencyTypeModel>>> GetCompetencyTypeList()
        {
            return await _integrationManager.Get<IList<CompetencyTypeModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencyTypeList);
        }

        /// <summary>
        /// Lookup list of competency rules. It returns CompetencyRuleModel items through its own
        /// endpoint and takes no parameters.
        /// </summary>
        public async Task<WebApiResponse<IList<CompetencyRuleModel>>> GetCompetencyRuleList()
        {
            return await _integrationManager.Get<IList<CompetencyRuleModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencyRuleList);
        }

        /// <summary>
        /// Reads one competency type through GetCompetencyTypeDetails rather than CompetencyType,
        /// returning the same model type.
        /// </summary>
        public async Task<WebApiResponse<CompetencyTypeModel>> GetCompetencyTypeDetails(object key)
        {
            return await _integrationManager.Get<CompetencyTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyTypeDetails, key: key);
        }

        /// <summary>
        /// Returns competency types in the CompetencyTypeWithRuleListModel shape, a different model
        /// from CompetencyTypeModel. Its contents come entirely from the server, since no key is
        /// sent.
        /// </summary>
        public async Task<WebApiResponse<IList<CompetencyTypeWithRuleListModel>>> GetCompetencyTypeWithRuleList()
        {
            return await _integrationManager.Get<IList<CompetencyTypeWithRuleListModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencyTypeWithRuleList);
        }
        #endregion

        #region Competency
        /// <summary>
        /// Paged competency search that takes QuickSearchModel directly, like the goal-type search,
        /// so the argument is passed through with no conversion.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompetencyModel>>> GetCompetency_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CompetencyModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetCompetencySearch, search);
        }

        /// <summary>
        /// Reads one competency by key from the Competency endpoint.
        /// </summary>
        public async Task<WebApiResponse<CompetencyModel>> GetCompetency(object key)
        {
            return await _integrationManager.Get<CompetencyModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Competency, key: key);
        }

        /// <summary>
        /// Creates a competency with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyModel>> AddCompetency(CompetencyModel model)
        {
            return await _integrationManager.Post<CompetencyModel, CompetencyModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Competency, body: model);
        }

        /// <summary>
        /// Updates a competency with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyModel>> EditCompetency(CompetencyModel model)
        {
            return await _integrationManager.Put<CompetencyModel, CompetencyModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Competency, body: model);
        }

        /// <summary>
        /// Deletes a competency by key and returns the server's bool unchanged.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCompetency(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Competency, key: key);
        }

        /// <summary>
        /// Full competency list with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<CompetencyModel>>> GetCompetencyList()
        {
            return await _integrationManager.Get<IList<CompetencyModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencyList);
        }

        /// <summary>
        /// Reads one competency through GetCompetencyDetails, separate from the Competency endpoint
        /// used by the plain get.
        /// </summary>
        public async Task<WebApiResponse<CompetencyModel>> GetCompetencyDetails(object key)
        {
            return await _integrationManager.Get<CompetencyModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyDetails, key: key);
        }
        #endregion

        #region Competency Element

        /// <summary>
        /// Paged competency-element search taking QuickSearchModel directly and POSTing it to
        /// GetCompetencyElementSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompetencyElementModel>>> GetCompetencyElements_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CompetencyElementModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetCompetencyElementSearch, search);
        }

        /// <summary>
        /// Reads one competency element by key from the CompetencyElement endpoint.
        /// </summary>
        public async Task<WebApiResponse<CompetencyElementModel>> GetCompetencyElement(object key)
        {
            return await _integrationManager.Get<CompetencyElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyElement, key: key);
        }

        /// <summary>
        /// Creates a competency element with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyElementModel>> AddCompetencyElement(CompetencyElementModel model)
        {
            return await _integrationManager.Post<CompetencyElementModel, CompetencyElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyElement, body: model);
        }

        /// <summary>
        /// Updates a competency element with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyElementModel>> EditCompetencyElement(CompetencyElementModel model)
        {
            return await _integrationManager.Put<CompetencyElementModel, CompetencyElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyElement, body: model);
        }

        /// <summary>
        /// Deletes a competency element by key without inspecting the result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCompetencyElement(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CompetencyElement, key: key);
        }

        /// <summary>
        /// Full competency-element list with no parameters.
        /// </summary>
        public async Task<WebApiResponse<IList<CompetencyElementModel>>> GetCompetencyElementList()
        {
            return await _integrationManager.Get<IList<CompetencyElementModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencyElementList);
        }

        /// <summary>
        /// Reads one competency element through GetCompetencyElementDetails, returning the same
        /// model type as the plain get.
        /// </summary>
        public async Task<WebApiResponse<CompetencyElementModel>> GetCompetencyElementDetails(object key)
        {
            return await _integrationManager.Get<CompetencyElementModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyElementDetails, key: key);
        }

        /// <summary>
        /// Sections linked to one competency element. The int code is boxed into the dictionary
        /// under competencyElementCode; for example, 5 becomes { competencyElementCode: 5 }.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyElementSectionModel>>> GetCompetencyElementSection(int competencyElementCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyElementCode", competencyElementCode } };
            return await _integrationManager.Get<List<CompetencyElementSectionModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetLstCompetencyElementSections, key: keyValues);
        }

        /// <summary>
        /// Positions of a competency element limited to the given sections. Two named values are
        /// sent, and lstSections goes as one string, unsplit and unvalidated, so whatever list
        /// format the endpoint expects must already be applied by the caller.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyElementPositionModel>>> CompetencyElementPositionsBySections(int competencyElementCode,
            string lstSections)
        {
            // Each name appears once in the initializer. The collection initializer calls Add,
            // which throws ArgumentException on a repeated key, so any name added later must
            // differ from the ones already here.
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyElementCode", competencyElementCode }, { "lstSections", lstSections } };
            return await _integrationManager.Get<List<CompetencyElementPositionModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.CompetencyElementPositionsBySections, key: keyValues);
        }

        /// <summary>
        /// Levels defined for one competency element, keyed by competencyElementCode and returned
        /// as a List.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyElementLevelModel>>> CompetencyElementLevels(int competencyElementCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyElementCode", competencyElementCode } };
            return await _integrationManager.Get<List<CompetencyElementLevelModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.CompetencyElementLevels, key: keyValues);
        }
        #endregion

        #region Evaluation
        /// <summary>
        /// Paged evaluation search taking QuickSearchModel directly and POSTing it to
        /// GetEvaluationSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<EvaluationModel>>> GetEvaluations_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<EvaluationModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetEvaluationSearch, search);
        }

        /// <summary>
        /// Reads one evaluation by key from the Evaluation endpoint.
        /// </summary>
        public async Task<WebApiResponse<EvaluationModel>> GetEvaluation(object key)
        {
            return await _integrationManager.Get<EvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Evaluation, key: key);
        }

        /// <summary>
        /// Creates an evaluation with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<EvaluationModel>> AddEvaluation(EvaluationModel model)
        {
            return await _integrationManager.Post<EvaluationModel, EvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Evaluation, body: model);
        }

        /// <summary>
        /// Updates an evaluation with PUT of the model on the same endpoint.
        /// </summary>
        public async Task<WebApiResponse<EvaluationModel>> EditEvaluation(EvaluationModel model)
        {
            return await _integrationManager.Put<EvaluationModel, EvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Evaluation, body: model);
        }

        /// <summary>
        /// Deletes an evaluation by key and returns the server's flag as received.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveEvaluation(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.Evaluation, key: key);
        }

        /// <summary>
        /// Full evaluation list with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<EvaluationModel>>> GetEvaluationList()
        {
            return await _integrationManager.Get<IList<EvaluationModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetEvaluationList);
        }
        #endregion

        #region Sub Evaluation
        /// <summary>
        /// Paged sub-evaluation search taking QuickSearchModel directly.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SubEvaluationModel>>> GetSubEvaluations_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<SubEvaluationModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetSubEvaluationSearch, search);
        }

        /// <summary>
        /// Reads one sub-evaluation by key from the SubEvaluation endpoint.
        /// </summary>
        public async Task<WebApiResponse<SubEvaluationModel>> GetSubEvaluation(object key)
        {
            return await _integrationManager.Get<SubEvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SubEvaluation, key: key);
        }

        /// <summary>
        /// Creates a sub-evaluation with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<SubEvaluationModel>> AddSubEvaluation(SubEvaluationModel model)
        {
            return await _integrationManager.Post<SubEvaluationModel, SubEvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SubEvaluation, body: model);
        }

        /// <summary>
        /// Updates a sub-evaluation with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<SubEvaluationModel>> EditSubEvaluation(SubEvaluationModel model)
        {
            return await _integrationManager.Put<SubEvaluationModel, SubEvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SubEvaluation, body: model);
        }

        /// <summary>
        /// Deletes a sub-evaluation by key without checking the flag.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSubEvaluation(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SubEvaluation, key: key);
        }

        /// <summary>
        /// Full sub-evaluation list with no parameters.
        /// </summary>
        public async Task<WebApiResponse<IList<SubEvaluationModel>>> GetSubEvaluationList()
        {
            return await _integrationManager.Get<IList<SubEvaluationModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetSubEvaluationList);
        }

        /// <summary>
        /// The lookup methods below return LookupModel items. The Others region returns
        /// LookupModel, a differently cased type, so the two are not interchangeable.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetUserType()
        {
            // Within this file every lookup returning LookupModel, here and in the Others and
            // competency-setting regions, resolves to the same LookupModel type through the using
            // directives, so the results can be handled alike.
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetUserType);
        }

        /// <summary>
        /// Lookup list of indicator types; a parameterless GET returning LookupModel items.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetIndicatorType()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetIndicatorType);
        }

        /// <summary>
        /// Lookup of evaluation years from the appraisal-setting data, returned as LookupModel
        /// items with no arguments sent.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetAppraisalSettingEvaluationYear()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingEvaluationYear);
        }

        /// <summary>
        /// Section lookup filtered by userSections, which is forwarded as one string under the key
        /// userSections. Its format is neither checked nor changed here.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetSection(string userSections)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "userSections", userSections } };
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetSections, key: keyValues);
        }

        /// <summary>
        /// Lookup list of subjects to evaluate, a parameterless GET returning LookupModel items.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetSubjectToEvaluateList()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetSubjectToEvaluateList);
        }
        #endregion

        #region Reports
        /// <summary>
        /// Report list; a parameterless GET returning ReportModel items as IList.
        /// </summary>
        public async Task<WebApiResponse<IList<ReportModel>>> GetReportsList()
        {
            return await _integrationManager.Get<IList<ReportModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetReportsList);
        }
        #endregion 

        #region Others
        /// <summary>
        /// DepartmentModel here is the alias declared in the using directives, so the result
        /// deserializes into Models.Common.DepartmentModel and not into any DepartmentModel that
        /// another imported namespace might define.
        /// </summary>
        public async Task<WebApiResponse<IList<DepartmentModel>>> GetDepartmentsList()
        {
            return await _integrationManager.Get<IList<DepartmentModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetDepartmentsList);
        }

        /// <summary>
        /// Position list with no parameters, returned as IList.
        /// </summary>
        public async Task<WebApiResponse<IList<PositionModel>>> GetPositionsList()
        {
            return await _integrationManager.Get<IList<PositionModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetPositionsList);
        }

        /// <summary>
        /// Full list of security users in the SecurityUserCustomModel shape.
        /// </summary>
        public async Task<WebApiResponse<IList<SecurityUserCustomModel>>> GetSecurityUserList()
        {
            return await _integrationManager.Get<IList<SecurityUserCustomModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetSecurityUserList);
        }

        /// <summary>
        /// Security users matching filter, which is sent under the key filter exactly as given. How
        /// it is matched is decided by the server.
        /// </summary>
        public async Task<WebApiResponse<IList<SecurityUserCustomModel>>> GetFilterSecurityUsers(string filter)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "filter", filter } };
            return await _integrationManager.Get<IList<SecurityUserCustomModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetFilterSecurityUsers, key: keyValues);
        }

        /// <summary>
        /// Reads a single security user. The id travels under the key securityUserCode in a
        /// dictionary rather than through the object key parameter that the entity get methods use.
        /// </summary>
        public async Task<WebApiResponse<SecurityUserCustomModel>> GetSecurityUserById(int securityUserCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "securityUserCode", securityUserCode } };
            return await _integrationManager.Get<SecurityUserCustomModel>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetSecurityUserById, key: keyValues);
        }

        /// <summary>
        /// Users of one department in the SecurityUserCustomForAppGoalSettingMangerModel shape.
        /// GetMangersByDepartmentCode and GetUserWithoutCurrentByDepartmentCode send the same
        /// single value and return the same type, so only the endpoint constant separates the
        /// three.
        /// </summary>
        public async Task<WebApiResponse<IList<SecurityUserCustomForAppGoalSettingMangerModel>>> GetSecurityUserByDepartmentCode(string departmentCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            return await _integrationManager.Get<IList<SecurityUserCustomForAppGoalSettingMangerModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetSecurityUserByDepartmentCode, key: keyValues);
        }

        /// <summary>
        /// Managers of one department; the same argument and return shape as
        /// GetSecurityUserByDepartmentCode, with only the endpoint constant changed.
        /// </summary>
        public async Task<WebApiResponse<IList<SecurityUserCustomForAppGoalSettingMangerModel>>> GetMangersByDepartmentCode(string departmentCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            return await _integrationManager.Get<IList<SecurityUserCustomForAppGoalSettingMangerModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetMangersByDepartmentCode, key: keyValues);
        }

        /// <summary>
        /// Department users through the GetUserWithoutCurrentByDepartmentCode endpoint. No
        /// current-user id is added to the request here, so any exclusion of the caller has to come
        /// from how the server identifies the request.
        /// </summary>
        public async Task<WebApiResponse<IList<SecurityUserCustomForAppGoalSettingMangerModel>>> GetUserWithoutCurrentByDepartmentCode(string departmentCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            return await _integrationManager.Get<IList<SecurityUserCustomForAppGoalSettingMangerModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetUserWithoutCurrentByDepartmentCode, key: keyValues);
        }

        /// <summary>
        /// Evaluation types as AppEvaluationTypeModel items, fetched with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<AppEvaluationTypeModel>>> GetEvaluationTypes()
        {
            return await _integrationManager.Get<IList<AppEvaluationTypeModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetEvaluationTypes);
        }

        /// <summary>
        /// Degree lookup returning LookupModel items.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetDegrees()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetDegrees);
        }

        /// <summary>
        /// Lookup of manager evaluator types returning LookupModel items.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetManagerEvaluatorTypesList()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetManagerEvaluatorTypesList);
        }

        /// <summary>
        /// Course lookup returning LookupModel items, with no parameters sent.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetCourseList()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCourseList);
        }
        #endregion

        #region EvaluationTrack

        /// <summary>
        /// Paged evaluation-track search. The PerformanceCommonSearchModel argument is passed as
        /// the QuickSearchModel body to GetEvaluationTrackSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<EvaluationTrackModel>>> GetEvaluationTrack_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<EvaluationTrackModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetEvaluationTrackSearch, search);
        }

        /// <summary>
        /// Reads one evaluation track by key from the EvaluationTrack endpoint.
        /// </summary>
        public async Task<WebApiResponse<EvaluationTrackModel>> GetEvaluationTrack(object key)
        {
            return await _integrationManager.Get<EvaluationTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.EvaluationTrack, key: key);
        }

        /// <summary>
        /// Creates an evaluation track with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<EvaluationTrackModel>> AddEvaluationTrack(EvaluationTrackModel model)
        {
            return await _integrationManager.Post<EvaluationTrackModel, EvaluationTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.EvaluationTrack, body: model);
        }

        /// <summary>
        /// Updates an evaluation track with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<EvaluationTrackModel>> EditEvaluationTrack(EvaluationTrackModel model)
        {
            return await _integrationManager.Put<EvaluationTrackModel, EvaluationTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.EvaluationTrack, body: model);
        }

        /// <summary>
        /// Deletes an evaluation track by key without checking the returned bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveEvaluationTrack(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.EvaluationTrack, key: key);
        }

        /// <summary>
        /// Full evaluation-track list with no parameters.
        /// </summary>
        public async Task<WebApiResponse<IList<EvaluationTrackModel>>> GetEvaluationTrackList()
        {
            return await _integrationManager.Get<IList<EvaluationTrackModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetEvaluationTrackList);
        }

        /// <summary>
        /// Reads one evaluation track through the endpoint constant GetEvaluationTrackGetDetails,
        /// returning the same model type as the plain get.
        /// </summary>
        public async Task<WebApiResponse<EvaluationTrackModel>> GetEvaluationTrackDetails(object key)
        {
            return await _integrationManager.Get<EvaluationTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetEvaluationTrackGetDetails, key: key);
        }
        #endregion

        #region AppraisalSetting

        /// <summary>
        /// Paged appraisal-setting search. The PerformanceCommonSearchModel argument is passed as
        /// the QuickSearchModel body to GetAppraisalSettingSearch and one PagingResult page is
        /// returned.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<AppraisalSettingModel>>> AppraisalSetting_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<AppraisalSettingModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetAppraisalSettingSearch, search);
        }

        /// <summary>
        /// Reads one appraisal setting by key from the AppraisalSetting endpoint.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingModel>> GetAppraisalSetting(object key)
        {
            return await _integrationManager.Get<AppraisalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSetting, key: key);
        }

        /// <summary>
        /// Creates an appraisal setting with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingModel>> AddAppraisalSetting(AppraisalSettingModel model)
        {
            return await _integrationManager.Post<AppraisalSettingModel, AppraisalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSetting, body: model);
        }

        /// <summary>
        /// Updates an appraisal setting with PUT on the shared endpoint.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingModel>> EditAppraisalSetting(AppraisalSettingModel model)
        {
            return await _integrationManager.Put<AppraisalSettingModel, AppraisalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSetting, body: model);
        }

        /// <summary>
        /// Deletes an appraisal setting by key and returns the bool unchanged.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAppraisalSetting(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSetting, key: key);
        }

        /// <summary>
        /// Details read that returns AppraisalSettingForDetailModel rather than
        /// AppraisalSettingModel. Callers get a different type from the plain get and cannot pass
        /// its result where an AppraisalSettingModel is expected without converting it.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingForDetailModel>> GetAppraisalSettingDetails(object key)
        {
            return await _integrationManager.Get<AppraisalSettingForDetailModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingDetails, key: key);
        }

        /// <summary>
        /// Saves detail-view changes with POST to UpdateSettingDetailView rather than PUT to
        /// AppraisalSetting, so it is a separate operation from EditAppraisalSetting even though it
        /// sends the same model type.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingModel>> UpdateSettingDetailView(AppraisalSettingModel model)
        {
            return await _integrationManager.Post<AppraisalSettingModel, AppraisalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.UpdateSettingDetailView, body: model);
        }

        /// <summary>
        /// Employee filter rows for one appraisal setting, selected by appraisalSettingCode.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingEmployeeFilterModel>>> GetAppraisalSettingEmployeeFilter(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<AppraisalSettingEmployeeFilterModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingEmployeeFilter, key: keyValues);
        }

        /// <summary>
        /// Sends the same appraisalSettingCode value and returns the same model type as
        /// GetAppraisalSettingEmployeeFilter; only the GetAppSettingEmployeeOutFilter endpoint
        /// separates the two.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingEmployeeFilterModel>>> GetAppSettingEmployeeOutFilter(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<AppraisalSettingEmployeeFilterModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppSettingEmployeeOutFilter, key: keyValues);
        }

        /// <summary>
        /// Saves a batch of appraisal-setting employees in one POST. The whole list is the body and
        /// the server's list comes back in the response. An empty list is still sent as a body,
        /// since nothing here checks the count.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingEmployeeModel>>> SaveAppraisalSettingEmployee(List<AppraisalSettingEmployeeModel> appraisalSettingEmployees)
        {
            return await _integrationManager.Post<List<AppraisalSettingEmployeeModel>, List<AppraisalSettingEmployeeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveAppraisalSettingEmployee, body: appraisalSettingEmployees);
        }

        /// <summary>
        /// Saves the users responsible for an appraisal setting with POST of a single model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingUserResponsibleModel>> SaveAppraisalSettingUserResponsible(AppraisalSettingUserResponsibleModel model)
        {
            return await _integrationManager.Post<AppraisalSettingUserResponsibleModel, AppraisalSettingUserResponsibleModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveAppraisalSettingUserResponsible, body: model);
        }

        /// <summary>
        /// Reads the responsible-user model for one setting, keyed by appraisalSettingCode. It
        /// returns a single model, not a list.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingUserResponsibleModel>> GetAppraisalSettingUserResponsible(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<AppraisalSettingUserResponsibleModel>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingUserResponsible, key: keyValues);
        }

        /// <summary>
        /// All appraisal settings as a concrete List with no filter. GetDepartmentsList and the
        /// other Others lookups return IList instead.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingModel>>> GetAppraisalSettingList()
        {
            return await _integrationManager.Get<List<AppraisalSettingModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingList);
        }

        /// <summary>
        /// Sub-evaluations attached to one appraisal setting, returned in the
        /// SubEvaluationListModel shape.
        /// </summary>
        public async Task<WebApiResponse<List<SubEvaluationListModel>>> GetAppraisalSettingSubEvaluationList(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<SubEvaluationListModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingSubEvaluationList, key: keyValues);
        }

        /// <summary>
        /// Reads one appraisal-setting period by key from the AppraisalSettingPeriod endpoint,
        /// which is also used by the add, edit and remove period calls.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingPeriodModel>> GetAppraisalSettingPeriodPeriod(object key)
        {
            return await _integrationManager.Get<AppraisalSettingPeriodModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSettingPeriod, key: key);
        }

        /// <summary>
        /// Creates an appraisal-setting period with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingPeriodModel>> AddAppraisalSettingPeriod(AppraisalSettingPeriodModel model)
        {
            return await _integrationManager.Post<AppraisalSettingPeriodModel, AppraisalSettingPeriodModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSettingPeriod, body: model);
        }

        /// <summary>
        /// Updates an appraisal-setting period with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingPeriodModel>> EditAppraisalSettingPeriod(AppraisalSettingPeriodModel model)
        {
            return await _integrationManager.Put<AppraisalSettingPeriodModel, AppraisalSettingPeriodModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSettingPeriod, body: model);
        }

        /// <summary>
        /// Deletes an appraisal-setting period by key without checking the returned flag.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAppraisalSettingPeriod(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalSettingPeriod, key: key);
        }

        /// <summary>
        /// Despite the _Read suffix this is not a paged search. It is a GET with
        /// appraisalSettingCode in a dictionary that returns a plain List of grid rows, so the
        /// caller receives every row at once.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingPeriodGridModel>>> AppraisalSettingPeriod_Read(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<AppraisalSettingPeriodGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingPeriodGrid, key: keyValues);
        }

        /// <summary>
        /// Reads a period in the AppraisalSettingPeriodByIdModel shape through
        /// GetAppraisalSettingPeriodDetails. This is a different type from the
        /// AppraisalSettingPeriodModel returned by GetAppraisalSettingPeriodPeriod.
        /// </summary>
        public async Task<WebApiResponse<AppraisalSettingPeriodByIdModel>> GetDetailsAppraisalSettingPeriod(object key)
        {
            return await _integrationManager.Get<AppraisalSettingPeriodByIdModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingPeriodDetails, key: key);
        }

        /// <summary>
        /// Detail rows of one appraisal setting in the AppraisalSettingPeriodDetailModel shape,
        /// fetched through GetAppraisalSettingDetailsForSavePeriod.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingPeriodDetailModel>>> GetAppraisalSettingDetailsForSavePeriod(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<AppraisalSettingPeriodDetailModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAppraisalSettingDetailsForSavePeriod, key: keyValues);
        }


        #endregion

        #region AppraisalGoalSetting
        /// <summary>
        /// Unlike the paged searches above, the body type is PerformanceCommonSearchModel itself,
        /// with no conversion to QuickSearchModel, and the result is a whole List rather than a
        /// PagingResult.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalGoalSettingModel>>> AppraisalGoalSetting_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<PerformanceCommonSearchModel, List<AppraisalGoalSettingModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetAppraisalGoalSettingSearch, search);
        }

        /// <summary>
        /// Reads one appraisal goal setting by key from the AppraisalGoalSetting endpoint.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalSettingModel>> GetAppraisalGoalSetting(object key)
        {
            return await _integrationManager.Get<AppraisalGoalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalSetting, key: key);
        }

        /// <summary>
        /// Creates an appraisal goal setting with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalSettingModel>> AddAppraisalGoalSetting(AppraisalGoalSettingModel model)
        {
            return await _integrationManager.Post<AppraisalGoalSettingModel, AppraisalGoalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalSetting, body: model);
        }

        /// <summary>
        /// Updates an appraisal goal setting with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalSettingModel>> EditAppraisalGoalSetting(AppraisalGoalSettingModel model)
        {
            return await _integrationManager.Put<AppraisalGoalSettingModel, AppraisalGoalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalSetting, body: model);
        }

        /// <summary>
        /// Deletes an appraisal goal setting by key and returns the bool as received.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAppraisalGoalSetting(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalSetting, key: key);
        }

        /// <summary>
        /// Reads a goal setting through AppraisalGoalSettingDetails, returning the same
        /// AppraisalGoalSettingModel type.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalSettingModel>> GetAppraisalGoalSettingDetails(object key)
        {
            return await _integrationManager.Get<AppraisalGoalSettingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalSettingDetails, key: key);
        }

        /// <summary>
        /// Saves one responsible entry for a goal-setting detail with POST and returns the saved
        /// model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalSettingResponsibleModel>> SaveAppraisalGoalSettingDetailResponsible(AppraisalGoalSettingResponsibleModel model)
        {
            return await _integrationManager.Post<AppraisalGoalSettingResponsibleModel, AppraisalGoalSettingResponsibleModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveAppraisalGoalSettingDetailResponsible, body: model);
        }

        /// <summary>
        /// Responsible entries for one goal-setting detail, keyed by
        /// appraisalGoalSettingDetailCode. Several come back, as a List.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalGoalSettingResponsibleModel>>> GetAppraisalGoalSettingDetailResponsible(int appraisalGoalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalSettingDetailCode", appraisalGoalSettingDetailCode } };
            return await _integrationManager.Get<List<AppraisalGoalSettingResponsibleModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalGoalSettingDetailResponsible, key: keyValues);
        }

        /// <summary>
        /// Deletes one responsible entry by sending responsibleCode in a dictionary, instead of the
        /// raw object key used by the Remove methods.
        /// </summary>
        public async Task<WebApiResponse<bool>> DeleteAppraisalGoalSettingDetailResponsible(int responsibleCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "responsibleCode", responsibleCode } };
            return await _integrationManager.Delete<bool>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.DeleteAppraisalGoalSettingDetailResponsible, key: keyValues);
        }

        /// <summary>
        /// POSTs with no body, only the named value. The argument goes under the name
        /// appraisalGoalSettingCode rather than the parameter's own name, so that is the field name
        /// the server receives. Example: 12 becomes { appraisalGoalSettingCode: 12 }.
        /// </summary>
        public async Task<WebApiResponse<bool>> SendGoalMail(int appraisalGoalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalSettingCode", appraisalGoalSettingDetailCode } };
            return await _integrationManager.Post<bool>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.SendGoalMail, key: keyValues);
        }
        #endregion

        #region AppraisalGoalObjective

        /// <summary>
        /// Like AppraisalGoalSetting_Read, this posts PerformanceCommonSearchModel as the body type
        /// and returns an unpaged List.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalGoalObjectiveModel>>> AppraisalGoalObjective_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<PerformanceCommonSearchModel, List<AppraisalGoalObjectiveModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetAppraisalGoalObjectiveSearch, search);
        }

        /// <summary>
        /// Reads one appraisal goal objective by key from the AppraisalGoalObjective endpoint.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalObjectiveModel>> GetAppraisalGoalObjective(object key)
        {
            return await _integrationManager.Get<AppraisalGoalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalObjective, key: key);
        }

        /// <summary>
        /// Creates an appraisal goal objective with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalObjectiveModel>> AddAppraisalGoalObjective(AppraisalGoalObjectiveModel model)
        {
            return await _integrationManager.Post<AppraisalGoalObjectiveModel, AppraisalGoalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalObjective, body: model);
        }

        /// <summary>
        /// Updates an appraisal goal objective with PUT of the model.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalObjectiveModel>> EditAppraisalGoalObjective(AppraisalGoalObjectiveModel model)
        {
            return await _integrationManager.Put<AppraisalGoalObjectiveModel, AppraisalGoalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalObjective, body: model);
        }

        /// <summary>
        /// Deletes an appraisal goal objective by key without checking the flag.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAppraisalGoalObjective(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalObjective, key: key);
        }

        /// <summary>
        /// Reads a goal objective through AppraisalGoalObjectiveDetails, returning the same model
        /// type as the plain get.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalObjectiveModel>> GetAppraisalGoalObjectiveDetails(object key)
        {
            return await _integrationManager.Get<AppraisalGoalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalGoalObjectiveDetails, key: key);
        }

        /// <summary>
        /// Bodyless POST that carries only appraisalGoalObjectiveCode, under a key spelled exactly
        /// like the parameter, and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> SendGoalObjectiveMail(int appraisalGoalObjectiveCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalObjectiveCode", appraisalGoalObjectiveCode } };
            return await _integrationManager.Post<bool>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.SendGoalObjectiveMail, key: keyValues);
        }

        /// <summary>
        /// Saves a list of objective KPI rows in one POST and returns the list the server sends
        /// back.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalGoalObjectiveKPIModel>>> SaveAppraisalGoalObjectiveKPI(List<AppraisalGoalObjectiveKPIModel> model)
        {
            return await _integrationManager.Post<List<AppraisalGoalObjectiveKPIModel>, List<AppraisalGoalObjectiveKPIModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveAppraisalGoalObjectiveKPI, body: model);
        }
        /// <summary>
        /// KPI rows for one goal-objective detail, keyed by appraisalGoalObjectiveDetailCode and
        /// returned as a List.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalGoalObjectiveKPIModel>>> GetAppraisalGoalObjectiveKPI(int appraisalGoalObjectiveDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalObjectiveDetailCode", appraisalGoalObjectiveDetailCode } };
            return await _integrationManager.Get<List<AppraisalGoalObjectiveKPIModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAppraisalGoalObjectiveKPI, key: keyValues);
        }
        #endregion

        #region Forward Goal
        /// <summary>
        /// Fetches the data needed to prepare a forwarded goal objective. Two named values are
        /// sent; for example, 7 and "10" become { appraisalGoalDetailCode: 7, departmentCode: "10"
        /// }, and the result is one AppraisalGoalObjectiveModel.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalObjectiveModel>> GetDataForAdd(int appraisalGoalDetailCode, string departmentCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalDetailCode", appraisalGoalDetailCode }, { "departmentCode", departmentCode } };
            return await _integrationManager.Get<AppraisalGoalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetDataForAdd, key: keyValues);
        }

        /// <summary>
        /// Saves a forwarded goal objective with POST of the AppraisalGoalObjectiveForwardModel and
        /// returns the model as the server sends it back.
        /// </summary>
        public async Task<WebApiResponse<AppraisalGoalObjectiveForwardModel>> SaveForwardGoalObjective(AppraisalGoalObjectiveForwardModel model)
        {

            return await _integrationManager.Post<AppraisalGoalObjectiveForwardModel, AppraisalGoalObjectiveForwardModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveForwardGoalObjective, body: model);
        }

        /// <summary>
        /// Bodyless POST carrying only appraisalGoalObjectiveCode; the server's bool is returned
        /// unchecked.
        /// </summary>
        public async Task<WebApiResponse<bool>> SaveForwardStatus(int appraisalGoalObjectiveCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalObjectiveCode", appraisalGoalObjectiveCode } };
            return await _integrationManager.Post<bool>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.SaveForwardStatus, key: keyValues);
        }

        /// <summary>
        /// Bodyless POST with two named values. The forward target is sent as forwardToUserId, so
        /// the server receives the user id under that name, not under a user-code name.
        /// </summary>
        public async Task<WebApiResponse<bool>> UpdateForwardUser(int appraisalGoalObjectiveCode, int forwardToUserId)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalObjectiveCode", appraisalGoalObjectiveCode }, { "forwardToUserId", forwardToUserId } };
            return await _integrationManager.Post<bool>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.UpdateForwardUser, key: keyValues);
        }

        /// <summary>
        /// Returns WebApiResponse&lt;int&gt;. The forward user id is read from the response
        /// payload, and this method does not check whether the server found one.
        /// </summary>
        public async Task<WebApiResponse<int>> GetForwardUserId(int appraisalGoalObjectiveCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalGoalObjectiveCode", appraisalGoalObjectiveCode } };
            return await _integrationManager.Get<int>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetForwardUserId, key: keyValues);
        }
        #endregion

        #region ApproveAppraisalGoalObjective

        /// <summary>
        /// Posts PerformanceCommonSearchModel as the body type and returns an unpaged List of
        /// approval rows, as the other goal-objective reads do.
        /// </summary>
        public async Task<WebApiResponse<List<ApproveAppraisalObjectiveModel>>> ApproveAppraisalObjective_Read(PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<PerformanceCommonSearchModel, List<ApproveAppraisalObjectiveModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetApproveAppraisalObjectiveSearch, search);
        }

        /// <summary>
        /// Reads one approval record by key from the ApproveAppraisalObjective endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApproveAppraisalObjectiveModel>> GetApproveAppraisalObjective(object key)
        {
            return await _integrationManager.Get<ApproveAppraisalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjective, key: key);
        }

        /// <summary>
        /// Creates an approval record with POST of the model.
        /// </summary>
        public async Task<WebApiResponse<ApproveAppraisalObjectiveModel>> AddApproveAppraisalObjective(ApproveAppraisalObjectiveModel model)
        {
            return await _integrationManager.Post<ApproveAppraisalObjectiveModel, ApproveAppraisalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjective, body: model);
        }

        /// <summary>
        /// Updates an approval record with PUT of the model on the same endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApproveAppraisalObjectiveModel>> EditApproveAppraisalObjective(ApproveAppraisalObjectiveModel model)
        {
            return await _integrationManager.Put<ApproveAppraisalObjectiveModel, ApproveAppraisalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjective, body: model);
        }

        /// <summary>
        /// Deletes an approval record by key and returns the server's bool as received.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveApproveAppraisalObjective(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjective, key: key);
        }

        /// <summary>
        /// Reads an approval record through ApproveAppraisalObjectiveGetDetails, returning the same
        /// model type.
        /// </summary>
        public async Task<WebApiResponse<ApproveAppraisalObjectiveModel>> GetApproveAppraisalObjectiveDetails(object key)
        {
            return await _integrationManager.Get<ApproveAppraisalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjectiveGetDetails, key: key);
        }

        /// <summary>
        /// Sends the same pair of named values as GetDataForAdd, appraisalGoalDetailCode and
        /// departmentCode, but to a different endpoint and expecting ApproveAppraisalObjectiveModel
        /// back.
        /// </summary>
        public async Task<WebApiResponse<ApproveAppraisalObjectiveModel>> ApproveAppraisalObjectiveDataForAdd(
                int appraisalGoalDetailCode, string departmentCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            { { "appraisalGoalDetailCode", appraisalGoalDetailCode }, { "departmentCode", departmentCode } };
            return await _integrationManager.Get<ApproveAppraisalObjectiveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjectiveDataForAdd, key: keyValues);
        }

        /// <summary>
        /// All approval records for one goal objective, keyed by appraisalGoalObjectiveCode; a List
        /// comes back even when the server holds a single record.
        /// </summary>
        public async Task<WebApiResponse<List<ApproveAppraisalObjectiveModel>>> GetByAppraisalGoalObjectiveCode(int appraisalGoalObjectiveCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            { { "appraisalGoalObjectiveCode", appraisalGoalObjectiveCode } };
            return await _integrationManager.Get<List<ApproveAppraisalObjectiveModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetByAppraisalGoalObjectiveCode, key: keyValues);
        }

        /// <summary>
        /// Posts one approval detail and returns it. The method name is a noun, but it is a write.
        /// </summary>
        public async Task<WebApiResponse<ApproveAppraisalObjectiveDetailModel>> ApproveAppraisalObjectiveDetail(ApproveAppraisalObjectiveDetailModel model)
        {
            return await _integrationManager.Post<ApproveAppraisalObjectiveDetailModel, ApproveAppraisalObjectiveDetailModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjectiveDetail, body: model);
        }

        /// <summary>
        /// Batch counterpart of ApproveAppraisalObjectiveDetail. The whole list is POSTed to
        /// ApproveAppraisalObjectiveDetailList in one request.
        /// </summary>
        public async Task<WebApiResponse<List<ApproveAppraisalObjectiveDetailModel>>> SaveApproveAppraisalObjectiveDetailList(List<ApproveAppraisalObjectiveDetailModel> model)
        {
            return await _integrationManager.Post<List<ApproveAppraisalObjectiveDetailModel>, List<ApproveAppraisalObjectiveDetailModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.ApproveAppraisalObjectiveDetailList, body: model);
        }

        /// <summary>
        /// Saves goal weights as a list in one POST. No totals or ranges are checked here; any
        /// weight rule is enforced only by the server.
        /// </summary>
        public async Task<WebApiResponse<List<ApproveAppraisalObjectiveSaveWeightModel>>> SaveWeightForGoal(List<ApproveAppraisalObjectiveSaveWeightModel> model)
        {
            return await _integrationManager.Post<List<ApproveAppraisalObjectiveSaveWeightModel>, List<ApproveAppraisalObjectiveSaveWeightModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveWeightForGoal, body: model);
        }
        #endregion

        #region Employee KPI

        /// <summary>
        /// Employee-KPI grid rows. PerformanceCommonSearchModel is posted as the body type and a
        /// full List, not a page, is returned.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalEmployeeKPIGridModel>>> AppraisalEmployeeKPI_Read(
            PerformanceCommonSearchModel search)
        {
            return await _integrationManager.Post<PerformanceCommonSearchModel, List<AppraisalEmployeeKPIGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                ApiPerformanceSystemEndPoints.GetAppraisalEmployeeKPISearch, search);
        }

        /// <summary>
        /// Objective KPIs for one department within one appraisal setting. Example: "10" and 3
        /// become { departmentCode: "10", appraisalSettingCode: 3 }.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalGoalObjectiveKPIListModel>>> GetAppraisalObjectiveKPI(
            string departmentCode, int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "departmentCode", departmentCode },
                { "appraisalSettingCode", appraisalSettingCode }
            };
            return await _integrationManager.Get<List<AppraisalGoalObjectiveKPIListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAppraisalObjectiveKPI,
                key: keyValues);
        }

        /// <summary>
        /// All sub-evaluation KPIs of one appraisal setting, sent as a single appraisalSettingCode
        /// value.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSubEvaluationListModel>>> GetAllSubEvaluationKpiByAppSettingCode(
            int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalSettingCode", appraisalSettingCode }
            };
            return await _integrationManager.Get<List<AppraisalSubEvaluationListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAllSubEvaluationKpiByAppSettingCode,
                key: keyValues);
        }

        /// <summary>
        /// Employee KPI rows narrowed by four codes. The four values are sent together as named
        /// entries, so a caller cannot omit one; each must be supplied as an int.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalEmployeeKPIModel>>> GetSubEvaluationEmployeeKpi(
            int appraisalSettingCode, int subEvaluationCode, int kpiElementCode, int objectiveDetailCode)
        {
            // Example: (3, 7, 12, 40) builds { appraisalSettingCode: 3, subEvaluationCode: 7,
            // kpiElementCode: 12, objectiveDetailCode: 40 }. Because the initializer calls Add,
            // reusing one of these names would throw ArgumentException before any request is made.
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalSettingCode", appraisalSettingCode },
                { "subEvaluationCode", subEvaluationCode },
                { "kpiElementCode", kpiElementCode },
                { "objectiveDetailCode", objectiveDetailCode }
            };
            return await _integrationManager.Get<List<AppraisalEmployeeKPIModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetSubEvaluationEmployeeKpi,
                key: keyValues);
        }

        /// <summary>
        /// Posts the employee-KPI master model to the AppraisalEmployeeKPI endpoint and returns the
        /// server's copy.
        /// </summary>
        public async Task<WebApiResponse<AppraisalEmployeeKPIMasterAddModel>> AddAppraisalEmployeeKPI(
            AppraisalEmployeeKPIMasterAddModel model)
        {
            return await _integrationManager.Post<AppraisalEmployeeKPIMasterAddModel, AppraisalEmployeeKPIMasterAddModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.AppraisalEmployeeKPI,
                body: model);
        }

        /// <summary>
        /// Weight-verification rows for one appraisal setting, in the
        /// AppraisalEmployeeSubVerifyKPIWeightModel shape.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalEmployeeSubVerifyKPIWeightModel>>> GetEmployeeVerifyKPIWeight(
            int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalSettingCode", appraisalSettingCode }
            };
            return await _integrationManager.Get<List<AppraisalEmployeeSubVerifyKPIWeightModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetEmployeeVerifyKPIWeight,
                key: keyValues);
        }

        /// <summary>
        /// Saves weight verification with POST of the master model to SaveVerifyKPIWeight.
        /// </summary>
        public async Task<WebApiResponse<VerifyKPIWeightMasterAddModel>> SaveVerifyKPIWeight(
            VerifyKPIWeightMasterAddModel model)
        {
            return await _integrationManager.Post<VerifyKPIWeightMasterAddModel, VerifyKPIWeightMasterAddModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveVerifyKPIWeight,
                body: model);
        }

        /// <summary>
        /// Bodyless POST of a department code and an appraisal-setting code to SubmitEmployeeKPI.
        /// The bool reply is not examined here.
        /// </summary>
        public async Task<WebApiResponse<bool>> SubmitEmployeeKPI(string departmentCode, int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "departmentCode", departmentCode },
                { "appraisalSettingCode", appraisalSettingCode }
            };
            return await _integrationManager.Post<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SubmitEmployeeKPI,
                key: keyValues);
        }
        #endregion

        #region Monitor KPIs
        /// <summary>
        /// Goals of one appraisal setting for monitoring, keyed by appraisalSettingCode.
        /// </summary>
        public async Task<WebApiResponse<List<MonitorAppraisalSettingGoalModel>>> GetAllAppraisalSettingGoals(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalSettingCode", appraisalSettingCode }
            };
            return await _integrationManager.Get<List<MonitorAppraisalSettingGoalModel>>(
                 CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                 endpoint: ApiPerformanceSystemEndPoints.GetAllAppraisalSettingGoals, key: keyValues);
        }

        /// <summary>
        /// Departments attached to one goal-setting detail, keyed by
        /// appraisalGoalSettingDetailCode.
        /// </summary>
        public async Task<WebApiResponse<List<MonitorDepartmentModel>>> GetGoalDepartments(int appraisalGoalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalGoalSettingDetailCode", appraisalGoalSettingDetailCode }
            };
            return await _integrationManager.Get<List<MonitorDepartmentModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetGoalDepartments, key: keyValues);
        }

        /// <summary>
        /// Objectives of one department under a given goal detail and appraisal setting. Three
        /// named values are sent; the trailing comma in the initializer adds no entry.
        /// </summary>
        public async Task<WebApiResponse<List<MonitorObjectiveModel>>> GetDepartmentObjectives(
            int appraisalGoalSettingDetailCode, string departmentCode, int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalGoalSettingDetailCode", appraisalGoalSettingDetailCode },
                { "departmentCode", departmentCode },
                { "appraisalSettingCode", appraisalSettingCode },
            };
            return await _integrationManager.Get<List<MonitorObjectiveModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetDepartmentObjectives, key: keyValues);
        }

        /// <summary>
        /// KPIs of one objective detail, keyed by appraisalGoalObjectiveDetailCode.
        /// </summary>
        public async Task<WebApiResponse<List<MonitorObjectiveKPIModel>>> GetObjectiveKPIs(
            int appraisalGoalObjectiveDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalGoalObjectiveDetailCode", appraisalGoalObjectiveDetailCode }
            };
            return await _integrationManager.Get<List<MonitorObjectiveKPIModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetObjectiveKPIs, key: keyValues);
        }

        /// <summary>
        /// Employees linked to one KPI of an objective detail. The second value is sent under the
        /// name kPIElementCode, spelled exactly as written, which differs in case from
        /// kpiElementCode in GetSubEvaluationEmployeeKpi.
        /// </summary>
        public async Task<WebApiResponse<List<MonitorGetKPIEmployeeModel>>> GetKPIEmployees(
            int appraisalGoalObjectiveDetailCode, int kPIElementCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalGoalObjectiveDetailCode", appraisalGoalObjectiveDetailCode },
                { "kPIElementCode", kPIElementCode }
            };
            return await _integrationManager.Get<List<MonitorGetKPIEmployeeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetKPIEmployees, key: keyValues);
        }

        /// <summary>
        /// Bodyless POST of appraisalSettingCode to SendEmployeesMail; the bool result is returned
        /// unchanged.
        /// </summary>
        public async Task<WebApiResponse<bool>> SendEmployeesMail(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalSettingCode", appraisalSettingCode }
            };
            return await _integrationManager.Post<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SendEmployeesMail, key: keyValues);
        }
        #endregion

        #region Monitor Appraisal Setting
        /// <summary>
        /// All appraisal settings in the monitoring list shape, fetched with no arguments.
        /// </summary>
        public async Task<WebApiResponse<List<MonitorAppraisalSettingListModel>>> GetMonitorAppraisalSettingList()
        {
            return await _integrationManager.Get<List<MonitorAppraisalSettingListModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetMonitorAppraisalSettingList);
        }
        #endregion

        #region CheckReferenceKPI

        /// <summary>
        /// Despite the _Read suffix this is a GET to GetAllSearch. The code is nullable, and a null
        /// is stored in the dictionary as a null value rather than removed, so how it appears in
        /// the request depends on the integration manager.
        /// </summary>
        public async Task<WebApiResponse<List<CheckReferenceKPIGridModel>>> CheckReferenceKPI_Read(int? appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<CheckReferenceKPIGridModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAllSearch, key: keyValues);
        }

        /// <summary>
        /// Saves check-reference KPI rows as one list with POST to CheckReferenceKPI.
        /// </summary>
        public async Task<WebApiResponse<List<CheckReferenceKPIAddModel>>> SaveACheckReferenceKPI(List<CheckReferenceKPIAddModel> model)
        {
            return await _integrationManager.Post<List<CheckReferenceKPIAddModel>, List<CheckReferenceKPIAddModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.CheckReferenceKPI, body: model);
        }
        #endregion

        #region Employee Competency Evaluation
        /// <summary>
        /// Evaluation categories of one appraisal setting, keyed by appraisalSettingCode.
        /// </summary>
        public async Task<WebApiResponse<List<EvaluationCategoryListModel>>> GetEvaluationCategories(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<EvaluationCategoryListModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetEvaluationCategories, key: keyValues);
        }

        #region Employee Evaluation
        /// <summary>
        /// Employee evaluation grid rows. type is a byte and goes into the dictionary boxed as a
        /// byte; the values it may take are defined by the server, not checked here.
        /// </summary>
        public async Task<WebApiResponse<List<AppEmployeeEvaluationGridModel>>> EmployeeEvaluation_Read(int appraisalSettingCode, byte type)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            {
                { "appraisalSettingCode", appraisalSettingCode },
                { "type", type }
            };
            return await _integrationManager.Get<List<AppEmployeeEvaluationGridModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAllEmployeeEvaluation, key: keyValues);
        }

        /// <summary>
        /// One employee evaluation prepared for editing, keyed by
        /// appraisalEmployeeSubEvaluationCode.
        /// </summary>
        public async Task<WebApiResponse<AppEmployeeEvaluationGetModel>> GetEmployeeToEvaluate(int appraisalEmployeeSubEvaluationCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>
            { { "appraisalEmployeeSubEvaluationCode", appraisalEmployeeSubEvaluationCode } };
            return await _integrationManager.Get<AppEmployeeEvaluationGetModel>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetEmployeeToEvaluate, key: keyValues);
        }

        /// <summary>
        /// Saves a list of employee evaluations in one POST to EmployeeEvaluation and returns the
        /// server's list.
        /// </summary>
        public async Task<WebApiResponse<List<AppEmployeeEvaluationAddModel>>> SaveEmployeeToEvaluate(List<AppEmployeeEvaluationAddModel> model)
        {
            return await _integrationManager.Post<List<AppEmployeeEvaluationAddModel>, List<AppEmployeeEvaluationAddModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.EmployeeEvaluation, body: model);
        }

        /// <summary>
        /// Competency-type evaluation for one employee in one period under one setting detail.
        /// Example: (4, 2, 55) becomes { appraisalSettingDetailCode: 4, periodCode: 2,
        /// employeeCode: 55 }.
        /// </summary>
        public async Task<WebApiResponse<CompetencyEvaluationMasterModel>> GetCompetencyTypeEvaluation(int appraisalSettingDetailCode, int periodCode, int employeeCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> {
                { "appraisalSettingDetailCode", appraisalSettingDetailCode },
                { "periodCode", periodCode },
                { "employeeCode", employeeCode },
            };
            return await _integrationManager.Get<CompetencyEvaluationMasterModel>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencyTypeEvaluation, key: keyValues);
        }

        /// <summary>
        /// Competency evaluations of one employee under one competency setting, returned as a List.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyEvaluationModel>>> GetEmployeeCompetencyEvaluation(int competencySettingCode, int employeeCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> {
                { "competencySettingCode", competencySettingCode },
                { "employeeCode", employeeCode },
            };
            return await _integrationManager.Get<List<CompetencyEvaluationModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetEmployeeCompetencyEvaluation, key: keyValues);
        }


        #endregion

        #region Competency Setting
        /// <summary>
        /// Competency-setting grid for an appraisal setting. Despite the Search name it is a GET
        /// with one named value, not a POST of a search model.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencySettingGridModel>>> GetCompetencySettingSearch(int appraisalSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingCode", appraisalSettingCode } };
            return await _integrationManager.Get<List<CompetencySettingGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencySettingSearch, key: keyValues);
        }

        /// <summary>
        /// Competency-setting master model for one setting detail, keyed by
        /// appraisalSettingDetailCode.
        /// </summary>
        public async Task<WebApiResponse<CompetencySettingByIdMasterModel>> GetCompetencySetting(int appraisalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingDetailCode", appraisalSettingDetailCode } };
            return await _integrationManager.Get<CompetencySettingByIdMasterModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencySetting, key: keyValues);
        }

        /// <summary>
        /// Saves a list of competency settings in a single POST.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencySettingModel>>> SaveCompetencySetting(List<CompetencySettingModel> model)
        {
            return await _integrationManager.Post<List<CompetencySettingModel>, List<CompetencySettingModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveCompetencySetting, body: model);
        }

        /// <summary>
        /// Bodyless POST of appraisalSettingDetailCode to SubmitSubCompetencySetting; the bool
        /// reply is passed through.
        /// </summary>
        public async Task<WebApiResponse<bool>> SubmitSubCompetencySetting(int appraisalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingDetailCode", appraisalSettingDetailCode } };
            return await _integrationManager.Post<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SubmitSubCompetencySetting, key: keyValues);
        }
        #endregion

        #region Competency Type Setting
        /// <summary>
        /// Competency-type setting master model for one competency setting, keyed by
        /// competencySettingCode.
        /// </summary>
        public async Task<WebApiResponse<CompetencyTypeSettingByIdMasterModel>> GetCompetencyTypeSetting(int competencySettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencySettingCode", competencySettingCode } };
            return await _integrationManager.Get<CompetencyTypeSettingByIdMasterModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyTypeSetting, key: keyValues);
        }

        /// <summary>
        /// Saves a list of competency-type settings in one POST.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyTypeSettingModel>>> SaveCompetencyTypeSetting(List<CompetencyTypeSettingModel> model)
        {
            return await _integrationManager.Post<List<CompetencyTypeSettingModel>, List<CompetencyTypeSettingModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveCompetencyTypeSetting, body: model);
        }
        #endregion

        #region Competency Type Setting Detail
        /// <summary>
        /// The parameter is named appraisalCompetencyTypeSettingCode but its value is sent under
        /// the key competencyTypeSettingCode, so that is the name the server receives.
        /// </summary>
        public async Task<WebApiResponse<CompetencyTypeSettingDetailByIdMasterModel>> GetCompetencyTypeSettingDetail(int appraisalCompetencyTypeSettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyTypeSettingCode", appraisalCompetencyTypeSettingCode } };
            return await _integrationManager.Get<CompetencyTypeSettingDetailByIdMasterModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyTypeSettingDetail, key: keyValues);
        }

        /// <summary>
        /// Saves a list of competency-type setting details in one POST.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyTypeSettingDetailModel>>> SaveCompetencyTypeSettingDetail(List<CompetencyTypeSettingDetailModel> model)
        {
            return await _integrationManager.Post<List<CompetencyTypeSettingDetailModel>, List<CompetencyTypeSettingDetailModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveCompetencyTypeSettingDetail, body: model);
        }
        #endregion

        #region Competency Setting Attendance
        /// <summary>
        /// Attendance-based competency settings for one competency setting, keyed by
        /// competencySettingCode.
        /// </summary>
        public async Task<WebApiResponse<CompetencySettingAttendanceByIdMasterModel>> GetCompetencySettingAttendance(int competencySettingCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencySettingCode", competencySettingCode } };
            return await _integrationManager.Get<CompetencySettingAttendanceByIdMasterModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencySettingAttendance, key: keyValues);
        }

        /// <summary>
        /// Saves a list of attendance settings in one POST.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencySettingAttendanceModel>>> SaveCompetencySettingAttendance(List<CompetencySettingAttendanceModel> model)
        {
            return await _integrationManager.Post<List<CompetencySettingAttendanceModel>, List<CompetencySettingAttendanceModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveCompetencySettingAttendance, body: model);
        }

        /// <summary>
        /// Attendance rule types as LookupModel items. This lookup returns a concrete List, while
        /// the lookups in the Others region return IList.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetAttendanceRulesTypes()
        {
            return await _integrationManager.Get<List<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetAttendanceRulesTypes);
        }
        #endregion

        #region Public
        /// <summary>
        /// Periods of one sub-evaluation, keyed by appraisalSettingDetailCode and returned as
        /// AppraisalSettingPeriodListModel rows.
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalSettingPeriodListModel>>> GetSubEvaluationPeriods(int appraisalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingDetailCode", appraisalSettingDetailCode } };
            return await _integrationManager.Get<List<AppraisalSettingPeriodListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetSubEvaluationPeriods, key: keyValues);
        }

        /// <summary>
        /// User-type lookup for competency settings, returned as a List of LookupModel items with
        /// no arguments.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetCompetencySettingUserType()
        {
            return await _integrationManager.Get<List<LookupModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetCompetencySettingUserType);
        }
        #endregion

        #region Manage Evaluation

        /// <summary>
        /// Manager evaluation data for one competency-type setting detail, returned as a single
        /// model.
        /// </summary>
        public async Task<WebApiResponse<CompetencyManagerEvaluationModel>> GetCompetencyManagerEvaluation(int competencyTypeSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyTypeSettingDetailCode", competencyTypeSettingDetailCode } };
            return await _integrationManager.Get<CompetencyManagerEvaluationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyManagerEvaluation, key: keyValues);
        }

        /// <summary>
        /// Saves a manager evaluation with POST of the add model and returns the model the server
        /// sends back.
        /// </summary>
        public async Task<WebApiResponse<CompetencyManagerEvaluationAddModel>> SaveCompetencyManagerEvaluation(CompetencyManagerEvaluationAddModel model)
        {
            return await _integrationManager.Post<CompetencyManagerEvaluationAddModel, CompetencyManagerEvaluationAddModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveCompetencyManagerEvaluation, body: model);
        }

        /// <summary>
        /// Removes a manager user by sending id in a dictionary to RemoveCompetencyManagerUser,
        /// instead of the raw object key used by the Remove methods.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCompetencyManagerUser(int id)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "id", id } };
            return await _integrationManager.Delete<bool>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.RemoveCompetencyManagerUser, key: keyValues);
        }

        /// <summary>
        /// Employees of a manager user. competencyManagerUserCode is nullable, and a null is still
        /// placed in the dictionary, so the request always carries both names; what the server does
        /// with a null is decided by the server.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyManagerUserEmployeeListModel>>> GetCompetencyManagerUserEmployees(int competencyTypeSettingDetailCode, int? competencyManagerUserCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyTypeSettingDetailCode", competencyTypeSettingDetailCode }, { "competencyManagerUserCode", competencyManagerUserCode } };
            return await _integrationManager.Get<List<CompetencyManagerUserEmployeeListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencyManagerUserEmployees, key: keyValues);
        }

        /// <summary>
        /// Manager users assigned to one competency-type setting detail, keyed by
        /// competencyTypeSettingDetailCode.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencyManagerUserListModel>>> GetListCompetencyManagerUsers(int competencyTypeSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "competencyTypeSettingDetailCode", competencyTypeSettingDetailCode } };
            return await _integrationManager.Get<List<CompetencyManagerUserListModel>>(
            CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
            endpoint: ApiPerformanceSystemEndPoints.GetListCompetencyManagerUsers, key: keyValues);
        }

        #endregion Manage Evaluation

        #region Competency Setting Show Employee
        /// <summary>
        /// Employee grid for a competency setting detail, fetched with a single named value.
        /// </summary>
        public async Task<WebApiResponse<List<CompetencySettingShowEmployeeGridModel>>> GetAllCompetencySettingShowEmployeeSearch(int appraisalSettingDetailCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingDetailCode", appraisalSettingDetailCode } };
            return await _integrationManager.Get<List<CompetencySettingShowEmployeeGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetAllCompetencySettingShowEmployeeSearch, key: keyValues);
        }

        /// <summary>
        /// One employee's competency-setting view, selected by appraisalSettingDetailCode and
        /// employeeCode. Example: (4, 55) becomes { appraisalSettingDetailCode: 4, employeeCode: 55
        /// }.
        /// </summary>
        public async Task<WebApiResponse<CompetencySettingShowEmployeeMasterModel>> GetCompetencySettingEmployee(int appraisalSettingDetailCode, int employeeCode)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "appraisalSettingDetailCode", appraisalSettingDetailCode }, { "employeeCode", employeeCode } };
            return await _integrationManager.Get<CompetencySettingShowEmployeeMasterModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.GetCompetencySettingEmployee, key: keyValues);
        }

        /// <summary>
        /// Saves an employee's competency evaluation with POST of the master save model. The result
        /// is the model the server returns, with no local checks before or after the call.
        /// </summary>
        public async Task<WebApiResponse<CompetencyEvaluationMasterSaveModel>> SaveEmployeeCompetencyEvaluation(CompetencyEvaluationMasterSaveModel model)
        {
            return await _integrationManager.Post<CompetencyEvaluationMasterSaveModel, CompetencyEvaluationMasterSaveModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS),
                endpoint: ApiPerformanceSystemEndPoints.SaveEmployeeCompetencyEvaluation, body: model);
        }
        #endregion

        #endregion

    }
}
