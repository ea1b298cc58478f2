/*
 * Passes lookup and master-data requests to the ERP web API through _integrationManager and
 * returns each WebApiResponse exactly as received. Every call works out its base address the same
 * way: the current user's client picks the ERP API by key, so each method needs a current user to
 * be set. Plain lookup lists are a bare GET on an endpoint. Filtered or by-code reads add a
 * dictionary of named parameters, and quick searches POST a QuickSearchModel to a search endpoint.
 * Vehicle type, direction, maintenance type and general request type each get a get-all, get-one,
 * search, add, edit and remove set, mapped to Get, Post, Put and Delete.
 */
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Common;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {

        /// <summary>
        /// Makes one GET to the loan-percent endpoint with no arguments, so the endpoint alone
        /// decides the contents of the list.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetLoanPercentFromSalaryType()
        {
            // The ERP address is fetched from CommonHelper.CurrentUser on every call rather than
            // held in a field, so each request goes to the API of whichever client the current
            // user has at that moment.
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetLoanPercentFromSalaryType);
        }

        /// <summary>
        /// Like the other argument-less lookups, any error or empty result comes back inside the
        /// WebApiResponse untouched; nothing here inspects or reshapes it.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetMonths()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetMonths);
        }

        /// <summary>
        /// countNextYear goes to Get as a positional argument, not in a named-parameter dictionary
        /// as in GetPositionsBySection, so how it is put into the request is up to
        /// _integrationManager.Get.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetNextYears(int countNextYear)
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetNextYears, countNextYear);
        }
        /// <summary>
        /// Uses the same GET-with-endpoint pattern as the lookups above; only the ApiEndPoints
        /// member differs.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetDisplayUserNameType()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDisplayUserNameType);
        }
        /// <summary>
        /// Unlike the lookups around it, this one deserializes into UserTypeModel items, so the ERP
        /// response for this endpoint must match that shape and not LookupModel.
        /// </summary>
        public async Task<WebApiResponse<List<UserTypeModel>>> GetUserTypesNotification()
        {
            return await _integrationManager.Get<List<UserTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetUserTypesNotification);
        }
        /// <summary>
        /// Another argument-less lookup; the endpoint name is the only input, so changing the data
        /// means changing ApiEndPoints.GetHoursDay.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetHoursDay()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetHoursDay);
        }
        /// <summary>
        /// Same pattern; the result is a LookupModel list that callers can bind the same way as the
        /// other lookups.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetBandSystemEffect()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetBandSystemEffect);
        }

        /// <summary>
        /// Takes no argument, unlike GetNextYears, so no count goes with the request and the
        /// endpoint decides the range returned.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetYears()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetYears);
        }

        /// <summary>
        /// The element type is LookUpModel, a separately named type from the LookupModel used by
        /// the other lookups, so callers cannot mix this list with theirs without converting it.
        /// </summary>
        public async Task<WebApiResponse<List<LookUpModel>>> GetSection()
        {
            return await _integrationManager.Get<List<LookUpModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetSection);
        }
        /// <summary>
        /// Returns positions for one section. The result is a list, so a section code can match
        /// zero or many positions.
        /// </summary>
        public async Task<WebApiResponse<List<PositionModel>>> GetPositionsBySection(string sectionCode)
        {
            // The dictionary key "sectionCode" is the parameter name sent to the API. It must
            // match what the endpoint expects, and renaming it changes the request even though the
            // C# argument stays the same.
            var parameters = new Dictionary<string, object> { { "sectionCode", sectionCode } };
            return await _integrationManager.Get<List<PositionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetPositionsBySection, parameters);
        }
        /// <summary>
        /// Plain lookup call with no parameters, following the same shape as GetMonths.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetFinancialPaymentTypeRelatedLookup()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetFinancialPaymentTypeRelatedLookup);
        }

        /// <summary>
        /// Plain lookup call; no parameters, so every caller gets the same list for a given client.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetCostCenterRelated()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetCostCenterRelated);
        }

        /// <summary>
        /// Asks for a section by its code yet returns a list, so a caller wanting one section has
        /// to handle an empty list or more than one entry.
        /// </summary>
        public async Task<WebApiResponse<List<SectionModel>>> GetSectionByCode(string sectionCode)
        {
            var parameters = new Dictionary<string, object> { { "sectionCode", sectionCode } };
            return await _integrationManager.Get<List<SectionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetSectionByCode, parameters);
        }

        /// <summary>
        /// filter is optional for C# callers, but the "filter" entry is always added to the
        /// dictionary, so the request always carries the key even when the caller passes nothing.
        /// </summary>
        public async Task<WebApiResponse<List<SectionModel>>> GetFilterAllSections(string filter = "")
        {
            var parameters = new Dictionary<string, object> { { "filter", filter } };
            return await _integrationManager.Get<List<SectionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetFilterAllSections, parameters);
        }

        /// <summary>
        /// Mirrors GetSectionByCode for departments, sending the code under the key
        /// "departmentCode" and returning a list.
        /// </summary>
        public async Task<WebApiResponse<List<DepartmentModel>>> GetDepartmentByCode(string departmentCode)
        {
            var parameters = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            return await _integrationManager.Get<List<DepartmentModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDepartmentByCode, parameters);
        }

        /// <summary>
        /// Mirrors GetFilterAllSections: the optional filter is always sent under "filter", and the
        /// result is a DepartmentModel list.
        /// </summary>
        public async Task<WebApiResponse<List<DepartmentModel>>> GetFilterAllDepartments(string filter = "")
        {
            var parameters = new Dictionary<string, object> { { "filter", filter } };
            return await _integrationManager.Get<List<DepartmentModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetFilterAllDepartments, parameters);
        }

        /// <summary>
        /// Division counterpart of the by-code lookups; the key is "divisionCode" and the result is
        /// a DivisionModel list.
        /// </summary>
        public async Task<WebApiResponse<List<DivisionModel>>> GetDivisionByCode(string divisionCode)
        {
            var parameters = new Dictionary<string, object> { { "divisionCode", divisionCode } };
            return await _integrationManager.Get<List<DivisionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDivisionByCode, parameters);
        }

        /// <summary>
        /// Division counterpart of the filter lookups, sending "filter" in the same way as the
        /// section and department versions.
        /// </summary>
        public async Task<WebApiResponse<List<DivisionModel>>> GetFilterAllDivisions(string filter = "")
        {
            var parameters = new Dictionary<string, object> { { "filter", filter } };
            return await _integrationManager.Get<List<DivisionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetFilterAllDivisions, parameters);
        }
        /// <summary>
        /// Argument-less lookup returning LookupModel items from the band-salary endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetAllBandSalary()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetAllBandSalary);
        }

        /// <summary>
        /// Argument-less lookup; the endpoint alone sets the options returned.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetMaxRequestCountType()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetMaxRequestCountType);
        }
        /// <summary>
        /// Deserializes into ApiCurrencyModel, not LookupModel, so the currency endpoint's payload
        /// has to match that type.
        /// </summary>
        public async Task<WebApiResponse<List<ApiCurrencyModel>>> GetCurrencies()
        {
            return await _integrationManager.Get<List<ApiCurrencyModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetCurrencies);
        }
        /// <summary>
        /// Argument-less lookup following the shared GET pattern.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetRelatedRequest()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetRelatedRequest);
        }
        /// <summary>
        /// Argument-less lookup following the shared GET pattern.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetScholarshipFor()
        {
            return await _integrationManager.Get<List<LookupModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetScholarshipFor);
        }
        /// <summary>
        /// Returns ContractModel items from a plain GET with no filter, so the endpoint alone
        /// decides which contracts are included.
        /// </summary>
        public async Task<WebApiResponse<List<ContractModel>>> GetContracts()
        {
            return await _integrationManager.Get<List<ContractModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetContracts);
        }


        /// <summary>
        /// Needs both the record id and its requestType. Both go in one dictionary under the keys
        /// "id" and "requestType", so the API gets them by name and not by position.
        /// </summary>
        public async Task<WebApiResponse<List<CommonRequestSignatureStateModel>>> GetCommonRequestSignatureState(long id, int requestType)
        {
            var parameters = new Dictionary<string, object> { { "id", id }, { "requestType", requestType } };
            return await _integrationManager.Get<List<CommonRequestSignatureStateModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetCommonRequestSignatureState, parameters);
        }

        #region VehicleType Api
        /// <summary>
        /// This overload takes no key and returns every vehicle type as an IList. The overload with
        /// an object key fetches a single record from the same endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<VehicleTypeModel>>> GetVehicleType()
        {
            return await _integrationManager.Get<IList<VehicleTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.VehicleType);
        }
        /// <summary>
        /// key is typed as object, so any value compiles. Whether it is a valid identifier is only
        /// found out when the API answers.
        /// </summary>
        public async Task<WebApiResponse<VehicleTypeModel>> GetVehicleType(object key)
        {
            return await _integrationManager.Get<VehicleTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.VehicleType, key);
        }
        /// <summary>
        /// The search POSTs the QuickSearchModel body to a separate search endpoint, not the
        /// VehicleType endpoint, and returns a List instead of the IList returned by the get-all
        /// overload.
        /// </summary>
        public async Task<WebApiResponse<List<VehicleTypeModel>>> GetVehicleType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<VehicleTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetVehicleTypeSearch, search);
        }
        /// <summary>
        /// Add POSTs the model to the base VehicleType endpoint and returns whatever
        /// VehicleTypeModel the API sends back in the response.
        /// </summary>
        public async Task<WebApiResponse<VehicleTypeModel>> AddVehicleType(VehicleTypeModel model)
        {
            return await _integrationManager.Post<VehicleTypeModel, VehicleTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.VehicleType, model);
        }
        /// <summary>
        /// The key sent with the PUT is taken from model.VehicleTypeCode, so the model must already
        /// carry its code before this is called.
        /// </summary>
        public async Task<WebApiResponse<VehicleTypeModel>> EditVehicleType(VehicleTypeModel model, object key)
        {
            return await _integrationManager.Put<VehicleTypeModel, VehicleTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.VehicleType, model, model.VehicleTypeCode);
        }
        /// <summary>
        /// Delete goes to the same endpoint as get and add, with the key appended, and the API's
        /// bool is returned wrapped in WebApiResponse.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveVehicleType(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.VehicleType, key);
        }

        #endregion

        #region Direction Api
        /// <summary>
        /// Get-all for directions; same layout as the vehicle type set, with ApiEndPoints.Direction
        /// as the shared endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<DirectionModel>>> GetDirection()
        {
            return await _integrationManager.Get<IList<DirectionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.Direction);
        }
        /// <summary>
        /// Single-direction fetch by an untyped key on the shared Direction endpoint.
        /// </summary>
        public async Task<WebApiResponse<DirectionModel>> GetDirection(object key)
        {
            return await _integrationManager.Get<DirectionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.Direction, key);
        }
        /// <summary>
        /// Direction search POSTs the QuickSearchModel to GetDirectionSearch and returns a List.
        /// </summary>
        public async Task<WebApiResponse<List<DirectionModel>>> GetDirection_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<DirectionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDirectionSearch, search);
        }
        /// <summary>
        /// POSTs a new direction to the shared endpoint and returns the API's copy of it.
        /// </summary>
        public async Task<WebApiResponse<DirectionModel>> AddDirection(DirectionModel model)
        {
            return await _integrationManager.Post<DirectionModel, DirectionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.Direction, model);
        }
        /// <summary>
        /// The PUT key comes from model.DirectionCode, so that property has to be set on the model
        /// passed in.
        /// </summary>
        public async Task<WebApiResponse<DirectionModel>> EditDirection(DirectionModel model, object key)
        {
            return await _integrationManager.Put<DirectionModel, DirectionModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.Direction, model, model.DirectionCode);
        }
        /// <summary>
        /// Deletes by key on the shared Direction endpoint and returns the API's bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveDirection(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.Direction, key);
        }

        #endregion

        #region MaintenanceType Api
        /// <summary>
        /// Get-all for maintenance types, built the same way as the vehicle type and direction
        /// sets.
        /// </summary>
        public async Task<WebApiResponse<IList<MaintenanceTypeModel>>> GetMaintenanceType()
        {
            return await _integrationManager.Get<IList<MaintenanceTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.MaintenanceType);
        }
        /// <summary>
        /// Single maintenance type by key; the key's type is checked only by the API.
        /// </summary>
        public async Task<WebApiResponse<MaintenanceTypeModel>> GetMaintenanceType(object key)
        {
            return await _integrationManager.Get<MaintenanceTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.MaintenanceType, key);
        }
        /// <summary>
        /// Searches through the GetMaintenanceTypeSearch endpoint with a POSTed QuickSearchModel.
        /// </summary>
        public async Task<WebApiResponse<List<MaintenanceTypeModel>>> GetMaintenanceType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<MaintenanceTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetMaintenanceTypeSearch, search);
        }
        /// <summary>
        /// Adds a maintenance type by POSTing the model to the shared MaintenanceType endpoint.
        /// </summary>
        public async Task<WebApiResponse<MaintenanceTypeModel>> AddMaintenanceType(MaintenanceTypeModel model)
        {
            return await _integrationManager.Post<MaintenanceTypeModel, MaintenanceTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.MaintenanceType, model);
        }
        /// <summary>
        /// The PUT is keyed by model.MaintenanceTypeCode, so the code must be filled in on the
        /// model before editing.
        /// </summary>
        public async Task<WebApiResponse<MaintenanceTypeModel>> EditMaintenanceType(MaintenanceTypeModel model, object key)
        {
            return await _integrationManager.Put<MaintenanceTypeModel, MaintenanceTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.MaintenanceType, model, model.MaintenanceTypeCode);
        }
        /// <summary>
        /// Deletes a maintenance type by key and returns the bool from the API.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMaintenanceType(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.MaintenanceType, key);
        }

        #endregion

        #region RequestType Api
        /// <summary>
        /// Get-all for general request types on the shared GeneralRequestType endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<GeneralRequestTypeModel>>> GetGeneralRequestType()
        {
            return await _integrationManager.Get<IList<GeneralRequestTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GeneralRequestType);
        }
        /// <summary>
        /// Fetches one general request type by an untyped key.
        /// </summary>
        public async Task<WebApiResponse<GeneralRequestTypeModel>> GetGeneralRequestType(object key)
        {
            return await _integrationManager.Get<GeneralRequestTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GeneralRequestType, key);
        }
        /// <summary>
        /// Search POSTs QuickSearchModel to GetGeneralRequestTypeSearch and returns a List.
        /// </summary>
        public async Task<WebApiResponse<List<GeneralRequestTypeModel>>> GetGeneralRequestType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<GeneralRequestTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetGeneralRequestTypeSearch, search);
        }
        /// <summary>
        /// Creates a general request type by POSTing the model and returns the API's version.
        /// </summary>
        public async Task<WebApiResponse<GeneralRequestTypeModel>> AddGeneralRequestType(GeneralRequestTypeModel model)
        {
            return await _integrationManager.Post<GeneralRequestTypeModel, GeneralRequestTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GeneralRequestType, model);
        }
        /// <summary>
        /// The PUT is keyed by model.GeneralRequestTypeCode taken from the model itself.
        /// </summary>
        public async Task<WebApiResponse<GeneralRequestTypeModel>> EditGeneralRequestType(GeneralRequestTypeModel model, object key)
        {
            return await _integrationManager.Put<GeneralRequestTypeModel, GeneralRequestTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GeneralRequestType, model, model.GeneralRequestTypeCode);
        }
        /// <summary>
        /// Deletes a general request type by key and returns the API's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveGeneralRequestType(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GeneralRequestType, key);
        }
        #endregion
        #region RequestTypeTrack Api
        /// <summary>
        /// Returns GeneralRequestTypeModel items, the same type as the request-type set, but from
        /// the separate GetRequestTypeTrack endpoint, so the two lists can differ in content.
        /// </summary>
        public async Task<WebApiResponse<IList<GeneralRequestTypeModel>>> GetRequestTypeTrack()
        {
            return await _integrationManager.Get<IList<GeneralRequestTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetRequestTypeTrack);
        }
        #endregion
        #region BonusType Api
        /// <summary>
        /// The list comes from ApiEndPoints.GetBonusType, while the single-item GetBonusType below
        /// uses ApiEndPoints.BonusType; the two are different endpoints.
        /// </summary>
        public async Task<WebApiResponse<IList<BonusTypeModel>>> GetBonusTypeList()
        {
            return await _integrationManager.Get<IList<BonusTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetBonusType);
        }
        /// <summary>
        /// Bonus type search POSTs the QuickSearchModel to GetBonusTypeSearch and returns a List,
        /// like the _Read methods above.
        /// </summary>
        public async Task<WebApiResponse<List<BonusTypeModel>>> BonusType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<BonusTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetBonusTypeSearch, search);
        }

        /// <summary>
        /// Fetches one bonus type by key from ApiEndPoints.BonusType, which differs from the
        /// endpoint used for the full list.
        /// </summary>
        public async Task<WebApiResponse<BonusTypeModel>> GetBonusType(object key)
        {
            return await _integrationManager.Get<BonusTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.BonusType, key);
        }


        #endregion
    }
}
