/*
 * Forwards every basic-data request of the web layer to remote HTTP APIs and returns each response
 * wrapper to the caller unchanged. Each method follows one path: it reads the current user's
 * client from CommonHelper, resolves a base API from it with GetApiByKey, and hands that API, an
 * ApiEndPoints route and any key, query or body to the injected integration manager. Most regions
 * use the BasicData API, while the Guest region uses the Authentication API. The class holds no
 * state of its own beyond the manager, so calls may run in any order. The current user is read
 * afresh on every call.
 */
using Models.BasicData;
using Models.Common;
using Models.Logging;
using SST.Integration;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.BasicData
{
    using Models = global::Models;
    /// <summary>
    /// Groups the calls by entity, mostly as list, single read, add, edit and remove, plus a few
    /// lookups that take named parameters. No method checks, caches or reshapes a response. Any
    /// exception from reading the current user or from the integration manager reaches the caller,
    /// because none of the methods catches anything.
    /// </summary>
    public class ApiBasicDataService : IApiBasicDataService
    {
        #region Constructors
        /// <summary>
        /// Shared by every method and set once in the constructor. The reference is never replaced,
        /// so every request goes through the same manager instance.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;

        /// <summary>
        /// Receives the manager from whoever builds the service. The argument is stored as given,
        /// with no null check. A null here only shows up later, as a failure on the first request.
        /// </summary>
        public ApiBasicDataService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        #endregion

        #region Methods

        #region Organization Structure
        /// <summary>
        /// Reads the full list from the OrganizationStructure endpoint, with no key and no filter.
        /// The typed wrapper the manager produces is returned as it is.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>>> GetOrganizationStructure()
        {
            SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>> result = null;

            // The base API is resolved here, at call time, from the user CommonHelper reports at
            // that moment. Two calls made for different users can therefore reach different hosts.
            result = await _integrationManager.Get<IList<OrganizationStructureModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationStructure);

            return result;
        }

        /// <summary>
        /// Reads one structure from the same endpoint as the list overload, adding the key. For
        /// example, GetOrganizationStructure(12) asks the OrganizationStructure route for key 12.
        /// Because the key is typed as object, any type compiles, and the key is handed on as is.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationStructureModel>> GetOrganizationStructure(object key)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationStructureModel> result = null;

            result = await _integrationManager.Get<OrganizationStructureModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationStructure, key);

            return result;
        }

        /// <summary>
        /// Posts the model as the body and expects the stored model back in the same type, so any
        /// value the server assigns on creation comes back only through the response.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationStructureModel>> AddOrganizationStructure(OrganizationStructureModel model)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationStructureModel> result = null;

            result = await _integrationManager.Post<OrganizationStructureModel, OrganizationStructureModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationStructure, model);

            return result;
        }

        /// <summary>
        /// The key argument is not passed on. The id for the PUT is always taken from
        /// model.OrganizationStructureId, so a caller must set that property on the model before
        /// calling.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationStructureModel>> EditOrganizationStructure(OrganizationStructureModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationStructureModel> result = null;

            // The model is both the body and the source of the id. For example, a model with
            // OrganizationStructureId 7 is put to the OrganizationStructure route with key 7,
            // whatever key the caller passed in.
            result = await _integrationManager.Put<OrganizationStructureModel, OrganizationStructureModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationStructure, model, model.OrganizationStructureId);

            return result;
        }

        /// <summary>
        /// Deletes by key on the OrganizationStructure route and expects a bool payload inside the
        /// wrapper. This method reads neither the payload nor the wrapper's status.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOrganizationStructure(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationStructure, key);

            return result;
        }

        /// <summary>
        /// Asks the GetNextCodeByParent route for an int code under the given parent. The parent id
        /// is sent as a named value, not as the key segment.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetNextCodeByParent(int parentId)
        {
            SST.Integration.Dto.WebApiResponse<int> result = null;

            // The dictionary key "parentId" is the parameter name the remote side receives.
            // Renaming it here changes the request.
            var query = new Dictionary<string, object>() { { "parentId", parentId } };

            result = await _integrationManager.Get<int>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetNextCodeByParent, key: query);

            return result;
        }

        /// <summary>
        /// Moves a structure under a new parent through the integration manager's Get method, not
        /// Put. Both ids are typed as object and passed on as named values, and the int the server
        /// returns comes back unchanged.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> ChangeParentOrganizationStructure(object organizationStructureId, object newParentCode)
        {
            SST.Integration.Dto.WebApiResponse<int> result = null;

            // Holds two named values. Their order in the dictionary doesn't matter, but their
            // names must match what the ChangeParentOrganizationStructure route reads.
            var query = new Dictionary<string, object>() { { "organizationStructureId", organizationStructureId }, { "newParentCode", newParentCode } };

            result = await _integrationManager.Get<int>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ChangeParentOrganizationStructure, key: query);

            return result;
        }

        /// <summary>
        /// Reads the chart rooted at a structure, and can narrow it by group. The result is a flat
        /// IList of structure models, with no tree built on this side.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>>> GetOrganizationStructureChart(int organizationStructureId, int? groupId)
        {
            SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>> result = null;

            // When groupId has no value, the dictionary still holds the "groupId" entry with a
            // null value. How a null is sent is left to the integration manager.
            var query = new Dictionary<string, object>() { { "organizationStructureId", organizationStructureId }, { "groupId", groupId } };

            result = await _integrationManager.Get<IList<OrganizationStructureModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetOrganizationStructureChart, key: query);

            return result;
        }


        /// <summary>
        /// Reads an int from the GetCategoryToNextStructure route for one structure id. The id goes
        /// as the named value "organizationStructureId", the same name the chart lookup uses.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetCategoryToNextStructure(int organizationStructureId)
        {
            SST.Integration.Dto.WebApiResponse<int> result = null;
            var query = new Dictionary<string, object>() { { "organizationStructureId", organizationStructureId } };

            result = await _integrationManager.Get<int>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetCategoryToNextStructure, key: query);

            return result;
        }


        /// <summary>
        /// Lists the structures tied to one group. Unlike the chart lookup, groupId here is a plain
        /// int, so a value is always sent.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>>> GetOrganizationStructureWithGroups(int groupId)
        {
            SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>> result = null;

            var query = new Dictionary<string, object>() { { "groupId", groupId } };

            result = await _integrationManager.Get<IList<OrganizationStructureModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetOrganizationStructureWithGroups, key: query);

            return result;
        }
        #endregion

        #region Country
        /// <summary>
        /// Reads every country from the Country route, with no paging or filter.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CountryModel>>> GetCountry()
        {
            SST.Integration.Dto.WebApiResponse<IList<CountryModel>> result = null;

            result = await _integrationManager.Get<IList<CountryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Country);

            return result;
        }

        /// <summary>
        /// Reads one country by key. For example, GetCountry(966) asks the Country route for key
        /// 966.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<CountryModel>> GetCountry(object key)
        {
            SST.Integration.Dto.WebApiResponse<CountryModel> result = null;

            result = await _integrationManager.Get<CountryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Country, key);

            return result;
        }

        /// <summary>
        /// Posts a new country and returns the server's copy inside the wrapper.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<CountryModel>> AddCountry(CountryModel model)
        {
            SST.Integration.Dto.WebApiResponse<CountryModel> result = null;

            result = await _integrationManager.Post<CountryModel, CountryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Country, model);

            return result;
        }

        /// <summary>
        /// The key argument is not used. The PUT id is model.CountryCode, so the code on the model
        /// picks the record that is updated.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<CountryModel>> EditCountry(CountryModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<CountryModel> result = null;

            result = await _integrationManager.Put<CountryModel, CountryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Country, model, model.CountryCode);

            return result;
        }

        /// <summary>
        /// Deletes the country with the given key and returns the wrapper around the server's bool.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCountry(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Country, key);

            return result;
        }
        #endregion

        #region City
        /// <summary>
        /// Reads every city from the City route, across all countries.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CityModel>>> GetCity()
        {
            SST.Integration.Dto.WebApiResponse<IList<CityModel>> result = null;

            result = await _integrationManager.Get<IList<CityModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.City);

            return result;
        }

        /// <summary>
        /// Reads one city by key from the City route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<CityModel>> GetCity(object key)
        {
            SST.Integration.Dto.WebApiResponse<CityModel> result = null;

            result = await _integrationManager.Get<CityModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.City, key);

            return result;
        }

        /// <summary>
        /// Posts a new city model and returns the created city as the server sends it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<CityModel>> AddCity(CityModel model)
        {
            SST.Integration.Dto.WebApiResponse<CityModel> result = null;

            result = await _integrationManager.Post<CityModel, CityModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.City, model);

            return result;
        }

        /// <summary>
        /// Updates the city picked by model.CityCode. The separate key parameter takes no part in
        /// the request.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<CityModel>> EditCity(CityModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<CityModel> result = null;

            result = await _integrationManager.Put<CityModel, CityModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.City, model, model.CityCode);

            return result;
        }

        /// <summary>
        /// Removes the city with the given key through a DELETE on the City route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCity(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.City, key);

            return result;
        }

        /// <summary>
        /// Unlike most lookups here, the country code is passed as the plain key and not as a named
        /// value.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CityModel>>> GetCitiesByCountry(int countryCode)
        {
            SST.Integration.Dto.WebApiResponse<IList<CityModel>> result = null;

            // The cities of the country, read from the CityByCountryCode endpoint with countryCode as
            // the key segment.
            result = await _integrationManager.Get<IList<CityModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.CityByCountryCode, countryCode);

            return result;
        }

        /// <summary>
        /// Builds the same request as GetCitiesByCountry: same API, same CityByCountryCode route
        /// and the same key. Both methods return the same data for the same code.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<CityModel>>> GetAllCitiesByCountryCode(int countryCode)
        {
            SST.Integration.Dto.WebApiResponse<IList<CityModel>> result = null;

            result = await _integrationManager.Get<IList<CityModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.CityByCountryCode, countryCode);

            return result;
        }
        #endregion

        #region ConditionCategory
        /// <summary>
        /// Reads all condition categories from the ConditionCategory route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ConditionCategoryModel>>> GetConditionCategory()
        {
            SST.Integration.Dto.WebApiResponse<IList<ConditionCategoryModel>> result = null;

            result = await _integrationManager.Get<IList<ConditionCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ConditionCategory);

            return result;
        }

        /// <summary>
        /// Reads one condition category by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ConditionCategoryModel>> GetConditionCategory(object key)
        {
            SST.Integration.Dto.WebApiResponse<ConditionCategoryModel> result = null;

            result = await _integrationManager.Get<ConditionCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ConditionCategory, key);

            return result;
        }

        /// <summary>
        /// Posts a new condition category and returns the server's version of it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ConditionCategoryModel>> AddConditionCategory(ConditionCategoryModel model)
        {
            SST.Integration.Dto.WebApiResponse<ConditionCategoryModel> result = null;

            result = await _integrationManager.Post<ConditionCategoryModel, ConditionCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ConditionCategory, model);

            return result;
        }

        /// <summary>
        /// The id sent with the PUT comes from model.ConditioncategoryCode, spelled as the property
        /// stands. The key argument is ignored.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ConditionCategoryModel>> EditConditionCategory(ConditionCategoryModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<ConditionCategoryModel> result = null;

            result = await _integrationManager.Put<ConditionCategoryModel, ConditionCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ConditionCategory, model, model.ConditioncategoryCode);

            return result;
        }

        /// <summary>
        /// Deletes the condition category with the given key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveConditionCategory(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ConditionCategory, key);

            return result;
        }
        #endregion

        #region Condition
        /// <summary>
        /// Reads every condition, across all categories.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ConditionModel>>> GetCondition()
        {
            SST.Integration.Dto.WebApiResponse<IList<ConditionModel>> result = null;

            result = await _integrationManager.Get<IList<ConditionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Condition);

            return result;
        }

        /// <summary>
        /// Reads one condition by key from the Condition route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ConditionModel>> GetCondition(object key)
        {
            SST.Integration.Dto.WebApiResponse<ConditionModel> result = null;

            result = await _integrationManager.Get<ConditionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Condition, key);

            return result;
        }

        /// <summary>
        /// Posts a new condition and returns the created model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ConditionModel>> AddCondition(ConditionModel model)
        {
            SST.Integration.Dto.WebApiResponse<ConditionModel> result = null;

            result = await _integrationManager.Post<ConditionModel, ConditionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Condition, model);

            return result;
        }

        /// <summary>
        /// Updates the condition identified by model.ConditionCode. The key parameter is not
        /// forwarded.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ConditionModel>> EditCondition(ConditionModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<ConditionModel> result = null;

            result = await _integrationManager.Put<ConditionModel, ConditionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Condition, model, model.ConditionCode);

            return result;
        }

        /// <summary>
        /// Deletes one condition by key and returns the wrapped bool.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCondition(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Condition, key);

            return result;
        }

        /// <summary>
        /// Lists the conditions of one category. The code goes as the named value "categoryCode" to
        /// the ConditionsByCategoryCode route, not as a key segment.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ConditionModel>>> GetAllConditionsByCategoryCode(int categoryCode)
        {
            SST.Integration.Dto.WebApiResponse<IList<ConditionModel>> result = null;

            var query = new Dictionary<string, object>() { { "categoryCode", categoryCode } };

            result = await _integrationManager.Get<IList<ConditionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.ConditionsByCategoryCode, key: query);

            return result;
        }
        #endregion

        #region Location
        /// <summary>
        /// Reads all locations from the Location route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<LocationModel>>> GetLocation()
        {
            SST.Integration.Dto.WebApiResponse<IList<LocationModel>> result = null;

            result = await _integrationManager.Get<IList<LocationModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Location);

            return result;
        }

        /// <summary>
        /// Reads one location by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<LocationModel>> GetLocation(object key)
        {
            SST.Integration.Dto.WebApiResponse<LocationModel> result = null;

            result = await _integrationManager.Get<LocationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Location, key);

            return result;
        }

        /// <summary>
        /// Updates the location chosen by model.LocationCode. The key argument plays no part in the
        /// request.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<LocationModel>> EditLocation(LocationModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<LocationModel> result = null;

            result = await _integrationManager.Put<LocationModel, LocationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Location, model, model.LocationCode);

            return result;
        }

        /// <summary>
        /// Reads the locations named in one string. The string is handed on whole as
        /// "locationCodes", so any joining or separator format is the caller's to match.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<LocationModel>>> GetLocationsAccess(string locationCodes)
        {
            SST.Integration.Dto.WebApiResponse<IList<LocationModel>> result = null;

            // A null locationCodes still produces the entry, with a null value.
            var query = new Dictionary<string, object>() { { "locationCodes", locationCodes } };

            result = await _integrationManager.Get<IList<LocationModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetLocationsAccess, key: query);

            return result;
        }
        #endregion

        #region Position
        /// <summary>
        /// Reads all positions from the Position route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<PositionModel>>> GetPosition()
        {
            SST.Integration.Dto.WebApiResponse<IList<PositionModel>> result = null;

            result = await _integrationManager.Get<IList<PositionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Position);

            return result;
        }

        /// <summary>
        /// Reads one position by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PositionModel>> GetPosition(object key)
        {
            SST.Integration.Dto.WebApiResponse<PositionModel> result = null;

            result = await _integrationManager.Get<PositionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Position, key);

            return result;
        }

        /// <summary>
        /// Updates the position chosen by model.PositionCode, ignoring the key argument.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PositionModel>> EditPosition(PositionModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<PositionModel> result = null;

            result = await _integrationManager.Put<PositionModel, PositionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Position, model, model.PositionCode);

            return result;
        }

        /// <summary>
        /// Lists the positions of one job category. The result type is PositionModel even though
        /// the route is named for jobs.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<PositionModel>>> GetJobsByCategory(int jobCategoryCode)
        {
            SST.Integration.Dto.WebApiResponse<IList<PositionModel>> result = null;
            var query = new Dictionary<string, object>() { { "jobCategoryCode", jobCategoryCode } };

            result = await _integrationManager.Get<IList<PositionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetJobsByCategory, key: query);

            return result;
        }

        /// <summary>
        /// Reads position conditions for one position, limited by a string of category ids. Both
        /// strings go as named values.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<PositionConditionModel>>> GetPositionCondition(string positionCode, string conditionCategoryIdz)
        {
            SST.Integration.Dto.WebApiResponse<IList<PositionConditionModel>> result = null;
            // The name "conditionCategoryIdz" is kept exactly as the remote parameter expects. The
            // string's content is passed on as given.
            var query = new Dictionary<string, object>() { { "positionCode", positionCode }, { "conditionCategoryIdz", conditionCategoryIdz } };

            result = await _integrationManager.Get<IList<PositionConditionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetPositionCondition, key: query);

            return result;
        }

        /// <summary>
        /// Lists the condition categories linked to one position code. The code is sent as the
        /// named value "positionCode".
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ConditionCategoryModel>>> GetAllConditionCategoryByPositionCode(string positionCode)
        {
            SST.Integration.Dto.WebApiResponse<IList<ConditionCategoryModel>> result = null;
            var query = new Dictionary<string, object>() { { "positionCode", positionCode } };

            result = await _integrationManager.Get<IList<ConditionCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetAllConditionCategoryByPositionCode, key: query);

            return result;
        }

        /// <summary>
        /// Saves a batch of position conditions in one POST and expects a string back. A List is
        /// accepted but posted as IList, so any IList-typed serialization applies.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<string>> SavePositionCondition(List<PositionConditionModel> lstPositionCondition, string strConditionCategoryIdz)
        {
            SST.Integration.Dto.WebApiResponse<string> result = null;

            // The category id string travels beside the body as a named value, so the request
            // carries both a body and named parameters.
            var query = new Dictionary<string, object>() { { "strConditionCategoryIdz", strConditionCategoryIdz } };

            // Passes the list as the body and the dictionary through the named key argument. The
            // order of the other positional arguments matches the plain Post overloads used
            // elsewhere.
            result = await _integrationManager.Post<IList<PositionConditionModel>, string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.PositionCondition, lstPositionCondition, key: query);

            return result;
        }

        #endregion

        #region OrganizationCategory
        /// <summary>
        /// Searches categories with a POST carrying the QuickSearchModel. It returns one page as a
        /// PagingResult, so the page number and size come from the search model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<OrganizationCategoryModel>>> SearchOrganizationCategory(QuickSearchModel search)
        {
            SST.Integration.Dto.WebApiResponse<PagingResult<OrganizationCategoryModel>> result = null;

            result = await _integrationManager.Post<QuickSearchModel, PagingResult<OrganizationCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.SearchOrganizationCategory, search);

            return result;
        }

        /// <summary>
        /// Reads every organization category, without paging, in contrast to
        /// SearchOrganizationCategory.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationCategoryModel>>> GetOrganizationCategory()
        {
            SST.Integration.Dto.WebApiResponse<IList<OrganizationCategoryModel>> result = null;

            result = await _integrationManager.Get<IList<OrganizationCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationCategory);

            return result;
        }

        /// <summary>
        /// Reads one organization category by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel>> GetOrganizationCategory(object key)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel> result = null;

            result = await _integrationManager.Get<OrganizationCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationCategory, key);

            return result;
        }

        /// <summary>
        /// Posts a new organization category and returns the stored copy.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel>> AddOrganizationCategory(OrganizationCategoryModel model)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel> result = null;

            result = await _integrationManager.Post<OrganizationCategoryModel, OrganizationCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationCategory, model);

            return result;
        }

        /// <summary>
        /// The PUT id is model.OrganizationCategoryCode. The key argument is not sent.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel>> EditOrganizationCategory(OrganizationCategoryModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel> result = null;

            result = await _integrationManager.Put<OrganizationCategoryModel, OrganizationCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationCategory, model, model.OrganizationCategoryCode);

            return result;
        }

        /// <summary>
        /// Deletes the organization category with the given key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOrganizationCategory(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationCategory, key);

            return result;
        }
        #endregion

        #region OrganizationGroup
        /// <summary>
        /// Searches groups the same way categories are searched: a POST of the search model that
        /// returns one PagingResult page.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<OrganizationGroupModel>>> SearchOrganizationGroup(QuickSearchModel search)
        {
            SST.Integration.Dto.WebApiResponse<PagingResult<OrganizationGroupModel>> result = null;

            result = await _integrationManager.Post<QuickSearchModel, PagingResult<OrganizationGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.SearchOrganizationGroup, search);

            return result;
        }

        /// <summary>
        /// Reads every organization group, with no paging.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationGroupModel>>> GetOrganizationGroup()
        {
            SST.Integration.Dto.WebApiResponse<IList<OrganizationGroupModel>> result = null;

            result = await _integrationManager.Get<IList<OrganizationGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationGroup);

            return result;
        }

        /// <summary>
        /// Reads one organization group by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationGroupModel>> GetOrganizationGroup(object key)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationGroupModel> result = null;

            result = await _integrationManager.Get<OrganizationGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationGroup, key);

            return result;
        }

        /// <summary>
        /// Posts a new organization group and returns the created model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationGroupModel>> AddOrganizationGroup(OrganizationGroupModel model)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationGroupModel> result = null;

            result = await _integrationManager.Post<OrganizationGroupModel, OrganizationGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationGroup, model);

            return result;
        }

        /// <summary>
        /// Updates the group picked by model.OrganizationGroupCode. The separate key is unused.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrganizationGroupModel>> EditOrganizationGroup(OrganizationGroupModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<OrganizationGroupModel> result = null;

            result = await _integrationManager.Put<OrganizationGroupModel, OrganizationGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationGroup, model, model.OrganizationGroupCode);

            return result;
        }

        /// <summary>
        /// Deletes the organization group with the given key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOrganizationGroup(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationGroup, key);

            return result;
        }
        #endregion

        #region OrgStructureUserEmployee
        /// <summary>
        /// Lists the user-employee links for one user, filtered by a string of structure ids and a
        /// country. All three values go as named values, and the strings are passed on as given.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<OrgStructureUserEmployeeModel>>> GetOrganizationStructureUserEmployees(int userId, string organizationStructureIdz, string country)
        {
            SST.Integration.Dto.WebApiResponse<IList<OrgStructureUserEmployeeModel>> result = null;

            // A null organizationStructureIdz or country still leaves its entry in the dictionary,
            // with a null value.
            var query = new Dictionary<string, object>() {
                {"userId", userId },
                {"organizationStructureIdz", organizationStructureIdz },
                {"country", country } };

            result = await _integrationManager.Get<IList<OrgStructureUserEmployeeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetOrganizationStructureUserEmployees, key: query);

            return result;
        }

        /// <summary>
        /// Returns only the structure ids tied to a user, as a list of ints, rather than full
        /// models.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<int>>> GetOrganizationStructureIdz(int userId)
        {
            SST.Integration.Dto.WebApiResponse<IList<int>> result = null;

            var query = new Dictionary<string, object>() { { "userId", userId } };

            result = await _integrationManager.Get<IList<int>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.GetOrganizationStructureIdz, key: query);

            return result;
        }

        /// <summary>
        /// Posts one user-employee model to the privilege route and expects the same model type
        /// back.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OrgStructureUserEmployeeModel>> SaveOrganizationStructureUserPrivilege(OrgStructureUserEmployeeModel model)
        {
            SST.Integration.Dto.WebApiResponse<OrgStructureUserEmployeeModel> result = null;

            result = await _integrationManager.Post<OrgStructureUserEmployeeModel, OrgStructureUserEmployeeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.OrganizationStructureUserPrivilege, model);

            return result;
        }

        /// <summary>
        /// Runs through the integration manager's Get method with a custom timeout taken from
        /// waitTime. Only dateHij is sent as text the caller formats. The DateTime is converted to
        /// a string before sending.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> SaveAddOrgStructure(int userCode, string dateHij, DateTime date, bool isLocationManadatory, TimeSpan waitTime)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            // All four values travel in the query string. The date is written there in the
            // invariant culture, whatever the current thread's culture and calendar.
            var query = new Dictionary<string, object>() {
                {"userCode",userCode},
                {"dateHij",dateHij},
                {"date",date.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                {"isLocationManadatory",isLocationManadatory}
            };

            // The timeout is the whole number of seconds, because the cast truncates. For example,
            // a waitTime of 90.7 seconds gives 90, and one under a second gives 0. What a zero
            // timeout does is up to the integration manager.
            result = await _integrationManager.Get<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.AddOrganizationStructure, key: query, customTimeOut: (int)waitTime.TotalSeconds);

            return result;
        }
        #endregion

        #region Religion
        /// <summary>
        /// Reads every religion from the Religion route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<ReligionModel>>> GetReligion()
        {
            SST.Integration.Dto.WebApiResponse<IList<ReligionModel>> result = null;

            result = await _integrationManager.Get<IList<ReligionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Religion);

            return result;
        }

        /// <summary>
        /// Reads one religion by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ReligionModel>> GetReligion(object key)
        {
            SST.Integration.Dto.WebApiResponse<ReligionModel> result = null;

            result = await _integrationManager.Get<ReligionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Religion, key);

            return result;
        }

        /// <summary>
        /// Posts a new religion and returns the server's copy.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ReligionModel>> AddReligion(ReligionModel model)
        {
            SST.Integration.Dto.WebApiResponse<ReligionModel> result = null;

            result = await _integrationManager.Post<ReligionModel, ReligionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Religion, model);

            return result;
        }

        /// <summary>
        /// The id sent is model.ReligionCode, and the key argument is ignored.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ReligionModel>> EditReligion(ReligionModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<ReligionModel> result = null;

            result = await _integrationManager.Put<ReligionModel, ReligionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Religion, model, model.ReligionCode);

            return result;
        }

        /// <summary>
        /// Deletes the religion with the given key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveReligion(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.BasicData), ApiEndPoints.Religion, key);

            return result;
        }
        #endregion

        #region Guest
        /// <summary>
        /// Guest calls resolve the Authentication API, not BasicData. Guests are therefore read
        /// from a different base address than the other entities in this class.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<GuestModel>>> GetGuest()
        {
            SST.Integration.Dto.WebApiResponse<IList<GuestModel>> result = null;

            // The endpoint is still ApiEndPoints.Guest. Only the base API key differs from the
            // other regions.
            result = await _integrationManager.Get<IList<GuestModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Authentication), ApiEndPoints.Guest);

            return result;
        }

        /// <summary>
        /// Reads one guest by key through the Authentication API.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<GuestModel>> GetGuest(object key)
        {
            SST.Integration.Dto.WebApiResponse<GuestModel> result = null;

            result = await _integrationManager.Get<GuestModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Authentication), ApiEndPoints.Guest, key);

            return result;
        }

        /// <summary>
        /// Posts a new guest to the Authentication API and returns the created model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<GuestModel>> AddGuest(GuestModel model)
        {
            SST.Integration.Dto.WebApiResponse<GuestModel> result = null;

            result = await _integrationManager.Post<GuestModel, GuestModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Authentication), ApiEndPoints.Guest, model);

            return result;
        }

        /// <summary>
        /// Updates the guest chosen by model.GuestCode on the Authentication API. The key argument
        /// is not passed on.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<GuestModel>> EditGuest(GuestModel model, object key)
        {
            SST.Integration.Dto.WebApiResponse<GuestModel> result = null;

            result = await _integrationManager.Put<GuestModel, GuestModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Authentication), ApiEndPoints.Guest, model, model.GuestCode);

            return result;
        }

        /// <summary>
        /// Deletes the guest with the given key through the Authentication API and returns the
        /// wrapped bool.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveGuest(object key)
        {
            SST.Integration.Dto.WebApiResponse<bool> result = null;

            result = await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Authentication), ApiEndPoints.Guest, key);

            return result;
        }
        #endregion

        #endregion

    }
}
