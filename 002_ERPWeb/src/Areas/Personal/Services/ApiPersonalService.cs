/*
 * Exposes the Personal area's remote web API to the web front end as asynchronous calls, grouped
 * by kind of basic-data record such as religions, guests, contracts, vacation types and
 * educational lookups. Every method is a single awaited call on the injected integration manager.
 * Each call passes the base address that the current user's client returns for ClientApi.Personal,
 * plus an endpoint constant from ApiEndPoints. Search methods post a QuickSearchModel and get a
 * PagingResult back; list and lookup methods read whole collections; Get, Add, Edit and Remove
 * work on one record; NextSerial methods fetch a code for a new record.
 */
using Models.Common;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.SSTWebClients;
using Models.Base;
using Models.Personal;
using ERPWeb.Helper;
using ERPWeb.Areas.Personal.IServices;

namespace ERPWeb.Areas.Personal.Services
{
    using Models = global::Models;
    using PenaltiesListModel = global::Models.WorkFlow.PenaltiesListModel;
    using GuestModel = global::Models.BasicData.GuestModel;
    using ReligionModel = global::Models.BasicData.ReligionModel;
    /// <summary>
    /// Implements IApiPersonalService, so controllers depend on the interface and receive this
    /// class through injection. It keeps no state of its own beyond the integration manager. The
    /// aliases declared just inside the namespace decide which model types are meant. Models is
    /// pinned to the root namespace so the long Educational names resolve there. GuestModel and
    /// ReligionModel come from BasicData. PenaltiesListModel comes from WorkFlow rather than from
    /// any same-named type brought in by the namespace imports above.
    /// </summary>
    public class ApiPersonalService : IApiPersonalService
    {
        /// <summary>
        /// The only dependency; all request building, sending and response wrapping happen inside
        /// it, and this class only chooses the address, endpoint, payload and key for each call.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        /// <summary>
        /// Receives the integration manager from the container. No null check is made here, so a
        /// missing registration surfaces only when the first method is called.
        /// </summary>
        public ApiPersonalService(IIntegrationManager integrationManager)
        {
            // Stored once and shared by all calls made on this instance; the field is readonly, so
            // it cannot be replaced after construction.
            _integrationManager = integrationManager;
        }

        #region Religion
        /// <summary>
        /// Creates a religion by posting the model to the Religion endpoint. Both type arguments
        /// are ReligionModel, so the response body is read back as a ReligionModel inside the
        /// WebApiResponse wrapper.
        /// </summary>
        public async Task<WebApiResponse<ReligionModel>> AddReligion(ReligionModel model)
        {
            // The Personal API base address is looked up through CommonHelper.CurrentUser on every
            // call rather than cached in a field, so the request goes to whatever address the
            // current user's client holds at the moment of the call.
            return await _integrationManager.Post<ReligionModel, ReligionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Religion, model);
        }

        /// <summary>
        /// Updates a religion with Put on the same Religion endpoint used by Add, Get and Remove.
        /// The record is addressed by model.ReligionCode rather than by the key argument, so the
        /// code inside the model decides which row changes. For example, a call with key 7 and a
        /// model whose ReligionCode is 5 targets record 5.
        /// </summary>
        public async Task<WebApiResponse<ReligionModel>> EditReligion(ReligionModel model, object key)
        {
            return await _integrationManager.Put<ReligionModel, ReligionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Religion, model, model.ReligionCode);
        }

        /// <summary>
        /// Reads religions from the bare Religion endpoint with no key. GetReligionList below reads
        /// from the separate GetReligionList endpoint and yields the same element type, so callers
        /// choose between two distinct server routes that return the same shape.
        /// </summary>
        public async Task<WebApiResponse<IList<ReligionModel>>> GetReligions()
        {
            return await _integrationManager.Get<IList<ReligionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Religion);
        }

        /// <summary>
        /// Fetches one religion from the Religion endpoint. The key is typed as object and handed
        /// on unchanged, so this method checks neither its type nor its value.
        /// </summary>
        public async Task<WebApiResponse<ReligionModel>> GetReligion(object key)
        {
            return await _integrationManager.Get<ReligionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Religion, key);
        }

        /// <summary>
        /// Serves paged, filtered grids. The QuickSearchModel goes as the body of a Post to the
        /// dedicated GetReligionsSearch endpoint, and the reply is typed as
        /// PagingResult&lt;ReligionModel&gt;, the paging wrapper from SSTArchitectureBase.Paging,
        /// rather than a plain list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ReligionModel>>> GetReligion_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<ReligionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetReligionsSearch, search);
        }

        /// <summary>
        /// Reads the religion collection from GetReligionList; compared with GetReligions above,
        /// only the endpoint constant differs, while the address lookup and the result type are the
        /// same.
        /// </summary>
        public async Task<WebApiResponse<IList<ReligionModel>>> GetReligionList()
        {
            return await _integrationManager.Get<IList<ReligionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetReligionList);
        }

        /// <summary>
        /// Deletes by key and gets back only a bool inside the WebApiResponse, not the removed
        /// record, so a caller that needs the record's details has to read them before this call.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveReligion(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Religion, key);
        }
        #endregion

        #region Holidays Map
        /// <summary>
        /// Paged search for holiday mappings. It posts the search model to GetHolidaysMapSearch and
        /// reads a PagingResult of HolidaysMapModel, following the same pattern as the other _Read
        /// methods in this class.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<HolidaysMapModel>>> GetHolidaysMap_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<HolidaysMapModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetHolidaysMapSearch, search);
        }
        /// <summary>
        /// Reads one holiday mapping from the HolidaysMap endpoint, passing the object key through
        /// to the integration manager without conversion.
        /// </summary>
        public async Task<WebApiResponse<HolidaysMapModel>> GetHolidaysMap(object key)
        {
            return await _integrationManager.Get<HolidaysMapModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HolidaysMap, key);
        }
        /// <summary>
        /// Posts a new holiday mapping to HolidaysMap and reads the reply as a HolidaysMapModel;
        /// the blank lines around the return have no effect on behaviour.
        /// </summary>
        public async Task<WebApiResponse<HolidaysMapModel>> AddHolidaysMap(HolidaysMapModel model)
        {

            return await _integrationManager.Post<HolidaysMapModel, HolidaysMapModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HolidaysMap, model);

        }
        /// <summary>
        /// In the other Edit methods here the model comes first, but in this one the key comes
        /// first and the model second, and callers must keep that order. The Put is addressed by
        /// model.Serial, so the Serial carried in the model picks the record that is updated.
        /// </summary>
        public async Task<WebApiResponse<HolidaysMapModel>> EditHolidaysMap(object key, HolidaysMapModel model)
        {
            return await _integrationManager.Put<HolidaysMapModel, HolidaysMapModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HolidaysMap, model, model.Serial);
        }
        /// <summary>
        /// Removes a holiday mapping by key through the HolidaysMap endpoint and returns the bool
        /// result wrapped in WebApiResponse.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveHolidaysMap(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HolidaysMap, key);
        }

        /// <summary>
        /// Reads the full holiday mapping collection from GetHolidaysMapList; the method name has a
        /// plural Maps while the endpoint constant does not, so search by the endpoint name when
        /// tracing the route.
        /// </summary>
        public async Task<WebApiResponse<IList<HolidaysMapModel>>> GetHolidaysMapsList()
        {
            return await _integrationManager.Get<IList<HolidaysMapModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetHolidaysMapList);
        }
        #endregion

        #region Guest
        /// <summary>
        /// Reads the guest collection from GetGuestList. GuestModel here is the BasicData type
        /// fixed by the alias inside the namespace, so a GuestModel from another imported namespace
        /// is not used.
        /// </summary>
        public async Task<WebApiResponse<IList<GuestModel>>> GetGuestList()
        {
            return await _integrationManager.Get<IList<GuestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetGuestList);
        }
        /// <summary>
        /// Paged guest search. It posts the QuickSearchModel to GetGuestSearch and returns a
        /// PagingResult&lt;GuestModel&gt; for grid binding.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<GuestModel>>> Guest_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<GuestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetGuestSearch, search);
        }
        /// <summary>
        /// Loads one guest from the Guest endpoint, passing the object key through unchanged.
        /// </summary>
        public async Task<WebApiResponse<GuestModel>> GetGuest(object key)
        {
            return await _integrationManager.Get<GuestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Guest, key);
        }
        /// <summary>
        /// Creates a guest by posting the model to the Guest endpoint; the reply is read as a
        /// GuestModel.
        /// </summary>
        public async Task<WebApiResponse<GuestModel>> AddGuest(GuestModel model)
        {
            return await _integrationManager.Post<GuestModel, GuestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Guest, model);
        }
        /// <summary>
        /// Updates a guest through Put on the Guest endpoint. The record is chosen by
        /// model.GuestCode, so a caller must have that field set on the model before calling.
        /// </summary>
        public async Task<WebApiResponse<GuestModel>> EditGuest(GuestModel model, object key)
        {
            return await _integrationManager.Put<GuestModel, GuestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Guest, model, model.GuestCode);
        }
        /// <summary>
        /// Deletes a guest by key through the Guest endpoint; the result is a bool rather than the
        /// removed guest.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveGuest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Guest, key);
        }
        #endregion

        #region PenaltyCategories
        /// <summary>
        /// Reads all penalty categories from GetPenaltyCategoriesList as a list of
        /// PenaltyCategoriesModel, for drop-downs and similar full-set uses.
        /// </summary>
        public async Task<WebApiResponse<IList<PenaltyCategoriesModel>>> GetPenaltyCategoriesList()
        {
            return await _integrationManager.Get<IList<PenaltyCategoriesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPenaltyCategoriesList);
        }
        /// <summary>
        /// Paged penalty category search through GetPenaltyCategoriesSearch, returning a
        /// PagingResult instead of the whole set.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PenaltyCategoriesModel>>> PenaltyCategories_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PenaltyCategoriesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPenaltyCategoriesSearch, search);
        }
        /// <summary>
        /// Reads a single penalty category from the PenaltyCategories endpoint by the given key.
        /// </summary>
        public async Task<WebApiResponse<PenaltyCategoriesModel>> GetPenaltyCategories(object key)
        {
            return await _integrationManager.Get<PenaltyCategoriesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltyCategories, key);
        }
        /// <summary>
        /// Creates a penalty category by posting to PenaltyCategories; both the request and the
        /// response are typed as PenaltyCategoriesModel.
        /// </summary>
        public async Task<WebApiResponse<PenaltyCategoriesModel>> AddPenaltyCategories(PenaltyCategoriesModel model)
        {
            return await _integrationManager.Post<PenaltyCategoriesModel, PenaltyCategoriesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltyCategories, model);
        }
        /// <summary>
        /// Updates a penalty category with Put. The record is addressed by
        /// model.PenaltyCategoryCode, so that field in the model, not the key argument, selects the
        /// row.
        /// </summary>
        public async Task<WebApiResponse<PenaltyCategoriesModel>> EditPenaltyCategories(PenaltyCategoriesModel model, object key)
        {
            return await _integrationManager.Put<PenaltyCategoriesModel, PenaltyCategoriesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltyCategories, model, model.PenaltyCategoryCode);
        }
        /// <summary>
        /// Removes a penalty category by key through PenaltyCategories and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePenaltyCategories(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltyCategories, key);
        }
        /// <summary>
        /// Fetches the next penalty category code from GetPenaltyCategoriesNextSerial. The result
        /// is typed as string, like most of the serial methods in this class; the general
        /// GetNextSerial returns an int and the contract serial a byte.
        /// </summary>
        public async Task<WebApiResponse<string>> GetPenaltyCategoriesNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPenaltyCategoriesNextSerial);
        }
        #endregion

        #region PenaltiesList
        /// <summary>
        /// Creates a penalties-list entry. PenaltiesListModel resolves to the WorkFlow model
        /// through the alias inside the namespace, so this group exchanges that type even though
        /// the service belongs to the Personal area.
        /// </summary>
        public async Task<WebApiResponse<PenaltiesListModel>> AddPenaltiesList(PenaltiesListModel model)
        {
            return await _integrationManager.Post<PenaltiesListModel, PenaltiesListModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltiesList, model);
        }
        /// <summary>
        /// Updates a penalties-list entry through Put on PenaltiesList. The record is addressed by
        /// model.PenaltyCode; for example, a model with PenaltyCode 12 updates entry 12, whatever
        /// key is passed.
        /// </summary>
        public async Task<WebApiResponse<PenaltiesListModel>> EditPenaltiesList(PenaltiesListModel model, object key)
        {
            return await _integrationManager.Put<PenaltiesListModel, PenaltiesListModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltiesList, model, model.PenaltyCode);
        }
        /// <summary>
        /// Reads penalties-list entries from the bare PenaltiesList endpoint with no key.
        /// GetPenaltiesListList further down uses its own GetPenaltiesListList endpoint for the
        /// same element type.
        /// </summary>
        public async Task<WebApiResponse<IList<PenaltiesListModel>>> GetPenaltiesLists()
        {
            return await _integrationManager.Get<IList<PenaltiesListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltiesList);
        }
        /// <summary>
        /// Singular counterpart of GetPenaltiesLists: it reads the one entry that matches the key
        /// from the PenaltiesList endpoint.
        /// </summary>
        public async Task<WebApiResponse<PenaltiesListModel>> GetPenaltiesList(object key)
        {
            return await _integrationManager.Get<PenaltiesListModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltiesList, key);
        }
        /// <summary>
        /// Paged search over penalties-list entries. Note the endpoint constant is
        /// GetPenaltiesListsSearch, with a plural Lists, when tracing the route.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PenaltiesListModel>>> GetPenaltiesList_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PenaltiesListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPenaltiesListsSearch, search);
        }

        /// <summary>
        /// Fetches the next penalties-list code from GetPenaltiesListNextSerial as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetPenaltiesListNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPenaltiesListNextSerial);
        }
        /// <summary>
        /// Reads the penalties-list collection from the GetPenaltiesListList endpoint; apart from
        /// the endpoint constant, it is identical to GetPenaltiesLists above.
        /// </summary>
        public async Task<WebApiResponse<IList<PenaltiesListModel>>> GetPenaltiesListList()
        {
            return await _integrationManager.Get<IList<PenaltiesListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPenaltiesListList);
        }
        /// <summary>
        /// Deletes a penalties-list entry by key through PenaltiesList and returns the bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePenaltiesList(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PenaltiesList, key);
        }
        #endregion

        #region BusDirection
        /// <summary>
        /// Reads all bus directions from GetBusDirectionsList as a list of BusDirectionsModel.
        /// </summary>
        public async Task<WebApiResponse<IList<BusDirectionsModel>>> GetBusDirectionsList()
        {
            return await _integrationManager.Get<IList<BusDirectionsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetBusDirectionsList);
        }
        /// <summary>
        /// Paged bus direction search. It posts the QuickSearchModel to GetBusDirectionsSearch and
        /// reads a PagingResult&lt;BusDirectionsModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<BusDirectionsModel>>> BusDirections_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BusDirectionsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetBusDirectionsSearch, search);
        }
        /// <summary>
        /// Reads one bus direction from the BusDirections endpoint, with the key passed through as
        /// object.
        /// </summary>
        public async Task<WebApiResponse<BusDirectionsModel>> GetBusDirections(object key)
        {
            return await _integrationManager.Get<BusDirectionsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.BusDirections, key);
        }
        /// <summary>
        /// Creates a bus direction by posting the model to BusDirections and reading the reply as
        /// the same model type.
        /// </summary>
        public async Task<WebApiResponse<BusDirectionsModel>> AddBusDirections(BusDirectionsModel model)
        {
            return await _integrationManager.Post<BusDirectionsModel, BusDirectionsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.BusDirections, model);
        }
        /// <summary>
        /// Updates a bus direction with Put. The record is addressed by model.DirectionCode, a
        /// field name that differs from the BusDirections naming used by the endpoint and methods.
        /// </summary>
        public async Task<WebApiResponse<BusDirectionsModel>> EditBusDirections(BusDirectionsModel model, object key)
        {
            return await _integrationManager.Put<BusDirectionsModel, BusDirectionsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.BusDirections, model, model.DirectionCode);
        }
        /// <summary>
        /// Removes a bus direction by key through BusDirections; the reply carries only a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveBusDirections(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.BusDirections, key);
        }
        #endregion

        #region Cities

        /// <summary>
        /// Reads all cities from GetCitiesList as a list of CitiesModel.
        /// </summary>
        public async Task<WebApiResponse<IList<CitiesModel>>> GetCitiesList()
        {
            return await _integrationManager.Get<IList<CitiesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetCitiesList);
        }
        /// <summary>
        /// Paged city search through GetCitiesSearch, returning one PagingResult&lt;CitiesModel&gt;
        /// per call.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CitiesModel>>> Cities_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CitiesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetCitiesSearch, search);
        }
        /// <summary>
        /// Loads one city from the Cities endpoint by the given key.
        /// </summary>
        public async Task<WebApiResponse<CitiesModel>> GetCities(object key)
        {
            return await _integrationManager.Get<CitiesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Cities, key);
        }
        /// <summary>
        /// Creates a city by posting the model to the Cities endpoint; the reply is read as a
        /// CitiesModel.
        /// </summary>
        public async Task<WebApiResponse<CitiesModel>> AddCities(CitiesModel model)
        {
            return await _integrationManager.Post<CitiesModel, CitiesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Cities, model);
        }
        /// <summary>
        /// Updates a city with Put on Cities. model.CityCode selects the record, so a model with
        /// CityCode 3 updates city 3.
        /// </summary>
        public async Task<WebApiResponse<CitiesModel>> EditCities(CitiesModel model, object key)
        {
            return await _integrationManager.Put<CitiesModel, CitiesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Cities, model, model.CityCode);
        }
        /// <summary>
        /// Deletes a city by key through Cities and returns the bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCities(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Cities, key);
        }

        #endregion

        #region GroupBusDirection

        /// <summary>
        /// Reads the grouped bus-direction list from GetListGroupBusDirection. Its element type,
        /// GroupBusDirectionListModel, differs from the BusDirectionsModel used in the bus
        /// direction group above.
        /// </summary>
        public async Task<WebApiResponse<IList<GroupBusDirectionListModel>>> GetListGroupBusDirection()
        {
            return await _integrationManager.Get<IList<GroupBusDirectionListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetListGroupBusDirection);
        }

        /// <summary>
        /// Despite its general name, this reads from ApiEndPoints.GetNextSerial and returns an int,
        /// while most other serial methods here return a string. Callers that expect a string code
        /// have to convert the value themselves.
        /// </summary>
        public async Task<WebApiResponse<int>> GetNextSerial()
        {
            return await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerial);
        }

        #endregion

        #region SubContractGroups
        /// <summary>
        /// Reads contract groups from GetContractGroupList. The methods in this group are named
        /// ContractGroup, but the model they exchange is SubContractGroupsModel.
        /// </summary>
        public async Task<WebApiResponse<IList<SubContractGroupsModel>>> GetContractGroupList()
        {
            return await _integrationManager.Get<IList<SubContractGroupsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetContractGroupList);
        }
        /// <summary>
        /// Paged contract group search. It posts to GetContractGroupSearch and reads a PagingResult
        /// of SubContractGroupsModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SubContractGroupsModel>>> ContractGroup_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<SubContractGroupsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetContractGroupSearch, search);
        }
        /// <summary>
        /// Reads one contract group from the ContractGroup endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<SubContractGroupsModel>> GetContractGroup(object key)
        {
            return await _integrationManager.Get<SubContractGroupsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.ContractGroup, key);
        }
        /// <summary>
        /// Creates a contract group by posting a SubContractGroupsModel to ContractGroup and
        /// reading the same type back.
        /// </summary>
        public async Task<WebApiResponse<SubContractGroupsModel>> AddContractGroup(SubContractGroupsModel model)
        {
            return await _integrationManager.Post<SubContractGroupsModel, SubContractGroupsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.ContractGroup, model);
        }
        /// <summary>
        /// Updates a contract group with Put. The record is addressed by
        /// model.SubContractGroupCode, so that field in the model selects the row.
        /// </summary>
        public async Task<WebApiResponse<SubContractGroupsModel>> EditContractGroup(SubContractGroupsModel model, object key)
        {
            return await _integrationManager.Put<SubContractGroupsModel, SubContractGroupsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.ContractGroup, model, model.SubContractGroupCode);
        }
        /// <summary>
        /// Deletes a contract group by key through ContractGroup and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveContractGroup(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.ContractGroup, key);
        }
        #endregion

        #region Contract
        /// <summary>
        /// Reads all contracts from GetContractList as a list of ContractModel.
        /// </summary>
        public async Task<WebApiResponse<IList<ContractModel>>> GetContractList()
        {
            return await _integrationManager.Get<IList<ContractModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetContractList);
        }
        /// <summary>
        /// Paged contract search through GetContractSearch, returning a
        /// PagingResult&lt;ContractModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ContractModel>>> Contract_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<ContractModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetContractSearch, search);
        }
        /// <summary>
        /// Loads one contract from the Contract endpoint by the given key.
        /// </summary>
        public async Task<WebApiResponse<ContractModel>> GetContract(object key)
        {
            return await _integrationManager.Get<ContractModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Contract, key);
        }
        /// <summary>
        /// Creates a contract by posting the model to Contract; the reply is read as a
        /// ContractModel.
        /// </summary>
        public async Task<WebApiResponse<ContractModel>> AddContract(ContractModel model)
        {
            return await _integrationManager.Post<ContractModel, ContractModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Contract, model);
        }
        /// <summary>
        /// Updates a contract with Put on Contract, addressed by model.ContractCode.
        /// </summary>
        public async Task<WebApiResponse<ContractModel>> EditContract(ContractModel model, object key)
        {
            return await _integrationManager.Put<ContractModel, ContractModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Contract, model, model.ContractCode);
        }
        /// <summary>
        /// Removes a contract by key through Contract and returns the bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveContract(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Contract, key);
        }

        /// <summary>
        /// Fetches the next contract code from GetContractNextSerial. The result is typed as byte,
        /// so the value received lies in the range 0 to 255, unlike the string and int serial
        /// methods elsewhere in this class.
        /// </summary>
        public async Task<WebApiResponse<byte>> GetContractNextSerial()
        {
            return await _integrationManager.Get<byte>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetContractNextSerial);
        }
        #endregion

        #region HealthIDType
        /// <summary>
        /// Reads all health ID types from GetHealthIDTypeList as a list of HealthIDTypeModel.
        /// </summary>
        public async Task<WebApiResponse<IList<HealthIDTypeModel>>> GetHealthIDTypeList()
        {
            return await _integrationManager.Get<IList<HealthIDTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetHealthIDTypeList);
        }
        /// <summary>
        /// Paged health ID type search. It posts the search model to GetHealthIDTypeSearch and
        /// reads a PagingResult.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<HealthIDTypeModel>>> HealthIDType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<HealthIDTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetHealthIDTypeSearch, search);
        }
        /// <summary>
        /// Reads one health ID type from the HealthIDType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<HealthIDTypeModel>> GetHealthIDType(object key)
        {
            return await _integrationManager.Get<HealthIDTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthIDType, key);
        }
        /// <summary>
        /// Creates a health ID type by posting the model to HealthIDType and reading the same type
        /// back.
        /// </summary>
        public async Task<WebApiResponse<HealthIDTypeModel>> AddHealthIDType(HealthIDTypeModel model)
        {
            return await _integrationManager.Post<HealthIDTypeModel, HealthIDTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthIDType, model);
        }
        /// <summary>
        /// Updates a health ID type with Put, addressed by model.HealthIDTypeCode.
        /// </summary>
        public async Task<WebApiResponse<HealthIDTypeModel>> EditHealthIDType(HealthIDTypeModel model, object key)
        {
            return await _integrationManager.Put<HealthIDTypeModel, HealthIDTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthIDType, model, model.HealthIDTypeCode);
        }
        /// <summary>
        /// Deletes a health ID type by key through HealthIDType and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveHealthIDType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthIDType, key);
        }
        #endregion

        #region InsurerTypes
        /// <summary>
        /// Reads insurer types as a list of InsurerTypesModel. The endpoint constant is the
        /// singular GetInsurerTypeList, while the method name is plural.
        /// </summary>
        public async Task<WebApiResponse<IList<InsurerTypesModel>>> GetInsurerTypesList()
        {
            return await _integrationManager.Get<IList<InsurerTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetInsurerTypeList);
        }
        /// <summary>
        /// Paged insurer type search through GetInsurerTypeSearch, returning a
        /// PagingResult&lt;InsurerTypesModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<InsurerTypesModel>>> InsurerTypes_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<InsurerTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetInsurerTypeSearch, search);
        }
        /// <summary>
        /// Reads one insurer type from the InsurerType endpoint by key; from here on, the method
        /// names in this group switch to the singular InsurerType.
        /// </summary>
        public async Task<WebApiResponse<InsurerTypesModel>> GetInsurerType(object key)
        {
            return await _integrationManager.Get<InsurerTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InsurerType, key);
        }
        /// <summary>
        /// Creates an insurer type by posting the model to InsurerType.
        /// </summary>
        public async Task<WebApiResponse<InsurerTypesModel>> AddInsurerType(InsurerTypesModel model)
        {
            return await _integrationManager.Post<InsurerTypesModel, InsurerTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InsurerType, model);
        }
        /// <summary>
        /// Updates an insurer type with Put. The record is addressed by model.InsurerCode rather
        /// than by a field named after the type.
        /// </summary>
        public async Task<WebApiResponse<InsurerTypesModel>> EditInsurerType(InsurerTypesModel model, object key)
        {
            return await _integrationManager.Put<InsurerTypesModel, InsurerTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InsurerType, model, model.InsurerCode);
        }
        /// <summary>
        /// Deletes an insurer type by key through InsurerType and returns the bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveInsurerType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InsurerType, key);
        }
        #endregion

        #region HealthInsuranceType
        /// <summary>
        /// Reads the health insurance type collection. The endpoint constant is
        /// GetHealthInsuranceType, without a List suffix, yet the result is a list of
        /// HealthInsuranceTypeModel.
        /// </summary>
        public async Task<WebApiResponse<IList<HealthInsuranceTypeModel>>> GetHealthInsuranceTypeList()
        {
            return await _integrationManager.Get<IList<HealthInsuranceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetHealthInsuranceType);
        }
        /// <summary>
        /// Paged health insurance type search through GetHealthInsuranceTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<HealthInsuranceTypeModel>>> HealthInsuranceType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<HealthInsuranceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetHealthInsuranceTypeSearch, search);
        }
        /// <summary>
        /// Reads one health insurance type from the HealthInsuranceType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<HealthInsuranceTypeModel>> GetHealthInsuranceType(object key)
        {
            return await _integrationManager.Get<HealthInsuranceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthInsuranceType, key);
        }
        /// <summary>
        /// Creates a health insurance type by posting the model to HealthInsuranceType.
        /// </summary>
        public async Task<WebApiResponse<HealthInsuranceTypeModel>> AddHealthInsuranceType(HealthInsuranceTypeModel model)
        {
            return await _integrationManager.Post<HealthInsuranceTypeModel, HealthInsuranceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthInsuranceType, model);
        }
        /// <summary>
        /// Updates a health insurance type with Put, addressed by model.HealthInsuranceTypeCode.
        /// </summary>
        public async Task<WebApiResponse<HealthInsuranceTypeModel>> EditHealthInsuranceType(HealthInsuranceTypeModel model, object key)
        {
            return await _integrationManager.Put<HealthInsuranceTypeModel, HealthInsuranceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthInsuranceType, model, model.HealthInsuranceTypeCode);
        }
        /// <summary>
        /// Deletes a health insurance type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveHealthInsuranceType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.HealthInsuranceType, key);
        }
        #endregion

        #region DocumentsType
        /// <summary>
        /// Reads all document types from GetDocumentsTypesList as a list of DocumentsTypesModel.
        /// </summary>
        public async Task<WebApiResponse<IList<DocumentsTypesModel>>> GetDocumentsTypesList()
        {
            return await _integrationManager.Get<IList<DocumentsTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetDocumentsTypesList);
        }
        /// <summary>
        /// Paged document type search. It posts to GetDocumentsTypesSearch and reads a
        /// PagingResult&lt;DocumentsTypesModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<DocumentsTypesModel>>> DocumentsTypes_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<DocumentsTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetDocumentsTypesSearch, search);
        }
        /// <summary>
        /// Loads one document type from the DocumentsTypes endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<DocumentsTypesModel>> GetDocumentsTypes(object key)
        {
            return await _integrationManager.Get<DocumentsTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DocumentsTypes, key);
        }
        /// <summary>
        /// Creates a document type by posting the model to DocumentsTypes; the method name is
        /// singular while the endpoint is plural.
        /// </summary>
        public async Task<WebApiResponse<DocumentsTypesModel>> AddDocumentsType(DocumentsTypesModel model)
        {
            return await _integrationManager.Post<DocumentsTypesModel, DocumentsTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DocumentsTypes, model);
        }
        /// <summary>
        /// Updates a document type with Put on DocumentsTypes, addressed by model.DocumentTypeCode.
        /// </summary>
        public async Task<WebApiResponse<DocumentsTypesModel>> EditDocumentsType(DocumentsTypesModel model, object key)
        {
            return await _integrationManager.Put<DocumentsTypesModel, DocumentsTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DocumentsTypes, model, model.DocumentTypeCode);
        }
        /// <summary>
        /// Deletes a document type by key through DocumentsTypes and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveDocumentsType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DocumentsTypes, key);
        }
        /// <summary>
        /// Fetches the next document type code from GetDocumentsTypesNextSerial as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetDocumentsTypesNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetDocumentsTypesNextSerial);
        }
        #endregion

        #region InvestigationRelatedType
        /// <summary>
        /// Reads the investigation-related type collection. The endpoint constant
        /// GetInvestigationRelatedType carries no List suffix, but the result is a list.
        /// </summary>
        public async Task<WebApiResponse<IList<InvestigationRelatedTypeModel>>> GetInvestigationRelatedTypeList()
        {
            return await _integrationManager.Get<IList<InvestigationRelatedTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetInvestigationRelatedType);
        }
        /// <summary>
        /// Paged search over investigation-related types through GetInvestigationRelatedTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<InvestigationRelatedTypeModel>>> InvestigationRelatedType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<InvestigationRelatedTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetInvestigationRelatedTypeSearch, search);
        }
        /// <summary>
        /// Reads one investigation-related type from the InvestigationRelatedType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<InvestigationRelatedTypeModel>> GetInvestigationRelatedType(object key)
        {
            return await _integrationManager.Get<InvestigationRelatedTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InvestigationRelatedType, key);
        }
        /// <summary>
        /// Creates an investigation-related type by posting the model to InvestigationRelatedType.
        /// </summary>
        public async Task<WebApiResponse<InvestigationRelatedTypeModel>> AddInvestigationRelatedType(InvestigationRelatedTypeModel model)
        {
            return await _integrationManager.Post<InvestigationRelatedTypeModel, InvestigationRelatedTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InvestigationRelatedType, model);
        }
        /// <summary>
        /// Updates an investigation-related type with Put. The record is addressed by
        /// model.InvestigationRelatedCode, a field name without the Type suffix.
        /// </summary>
        public async Task<WebApiResponse<InvestigationRelatedTypeModel>> EditInvestigationRelatedType(InvestigationRelatedTypeModel model, object key)
        {
            return await _integrationManager.Put<InvestigationRelatedTypeModel, InvestigationRelatedTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InvestigationRelatedType, model, model.InvestigationRelatedCode);
        }
        /// <summary>
        /// Deletes an investigation-related type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveInvestigationRelatedType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.InvestigationRelatedType, key);
        }
        #endregion

        #region Military
        /// <summary>
        /// Reads all military records from GetMilitaryList as a list of MilitaryModel.
        /// </summary>
        public async Task<WebApiResponse<IList<MilitaryModel>>> GetMilitaryList()
        {
            return await _integrationManager.Get<IList<MilitaryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetMilitaryList);
        }
        /// <summary>
        /// Paged military search. It posts the search model to GetMilitarySearch and reads a
        /// PagingResult&lt;MilitaryModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<MilitaryModel>>> Military_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<MilitaryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetMilitarySearch, search);
        }
        /// <summary>
        /// Loads one military record from the Military endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<MilitaryModel>> GetMilitary(object key)
        {
            return await _integrationManager.Get<MilitaryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Military, key);
        }
        /// <summary>
        /// Creates a military record by posting the model to Military.
        /// </summary>
        public async Task<WebApiResponse<MilitaryModel>> AddMilitary(MilitaryModel model)
        {
            return await _integrationManager.Post<MilitaryModel, MilitaryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Military, model);
        }
        /// <summary>
        /// Updates a military record with Put, addressed by model.MilitaryCode.
        /// </summary>
        public async Task<WebApiResponse<MilitaryModel>> EditMilitary(MilitaryModel model, object key)
        {
            return await _integrationManager.Put<MilitaryModel, MilitaryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Military, model, model.MilitaryCode);
        }
        /// <summary>
        /// Deletes a military record by key through Military and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMilitary(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Military, key);
        }

        /// <summary>
        /// Fetches the next military code from GetMilitaryNextSerial as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetMilitaryNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetMilitaryNextSerial);
        }
        #endregion

        #region PromotionReason
        /// <summary>
        /// Reads the promotion reason collection. The endpoint constant GetPromotionReason has no
        /// List suffix, yet the result is a list of PromotionReasonModel.
        /// </summary>
        public async Task<WebApiResponse<IList<PromotionReasonModel>>> GetPromotionReasonList()
        {
            return await _integrationManager.Get<IList<PromotionReasonModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPromotionReason);
        }
        /// <summary>
        /// Paged promotion reason search through GetPromotionReasonSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PromotionReasonModel>>> PromotionReason_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PromotionReasonModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetPromotionReasonSearch, search);
        }
        /// <summary>
        /// Reads one promotion reason from the PromotionReason endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<PromotionReasonModel>> GetPromotionReason(object key)
        {
            return await _integrationManager.Get<PromotionReasonModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PromotionReason, key);
        }
        /// <summary>
        /// Creates a promotion reason by posting the model to PromotionReason.
        /// </summary>
        public async Task<WebApiResponse<PromotionReasonModel>> AddPromotionReason(PromotionReasonModel model)
        {
            return await _integrationManager.Post<PromotionReasonModel, PromotionReasonModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PromotionReason, model);
        }
        /// <summary>
        /// Updates a promotion reason with Put, addressed by model.PromotionReasonCode.
        /// </summary>
        public async Task<WebApiResponse<PromotionReasonModel>> EditPromotionReason(PromotionReasonModel model, object key)
        {
            return await _integrationManager.Put<PromotionReasonModel, PromotionReasonModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PromotionReason, model, model.PromotionReasonCode);
        }
        /// <summary>
        /// Deletes a promotion reason by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePromotionReason(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.PromotionReason, key);
        }
        #endregion

        #region Nationality
        /// <summary>
        /// Reads all nationalities from GetNationalityList as a list of NationalityModel.
        /// </summary>
        public async Task<WebApiResponse<IList<NationalityModel>>> GetNationalityList()
        {
            return await _integrationManager.Get<IList<NationalityModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNationalityList);
        }
        /// <summary>
        /// Paged nationality search. It posts to GetNationalitySearch and reads a
        /// PagingResult&lt;NationalityModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<NationalityModel>>> Nationality_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<NationalityModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNationalitySearch, search);
        }
        /// <summary>
        /// Loads one nationality from the Nationality endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<NationalityModel>> GetNationality(object key)
        {
            return await _integrationManager.Get<NationalityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Nationality, key);
        }
        /// <summary>
        /// Creates a nationality by posting the model to Nationality.
        /// </summary>
        public async Task<WebApiResponse<NationalityModel>> AddNationality(NationalityModel model)
        {
            return await _integrationManager.Post<NationalityModel, NationalityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Nationality, model);
        }
        /// <summary>
        /// Updates a nationality with Put, addressed by model.NationalityCode.
        /// </summary>
        public async Task<WebApiResponse<NationalityModel>> EditNationality(NationalityModel model, object key)
        {
            return await _integrationManager.Put<NationalityModel, NationalityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Nationality, model, model.NationalityCode);
        }
        /// <summary>
        /// Deletes a nationality by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveNationality(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Nationality, key);
        }

        /// <summary>
        /// Fetches the next nationality code from GetNationalityNextSerial as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNationalityNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNationalityNextSerial);
        }
        #endregion

        #region Restaurant
        /// <summary>
        /// Reads all restaurants from GetRestaurantList as a list of RestaurantModel; this group
        /// has no NextSerial method.
        /// </summary>
        public async Task<WebApiResponse<IList<RestaurantModel>>> GetRestaurantList()
        {
            return await _integrationManager.Get<IList<RestaurantModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetRestaurantList);
        }
        /// <summary>
        /// Paged restaurant search through GetRestaurantSearch, returning a
        /// PagingResult&lt;RestaurantModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<RestaurantModel>>> Restaurant_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<RestaurantModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetRestaurantSearch, search);
        }
        /// <summary>
        /// Loads one restaurant from the Restaurant endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<RestaurantModel>> GetRestaurant(object key)
        {
            return await _integrationManager.Get<RestaurantModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Restaurant, key);
        }
        /// <summary>
        /// Creates a restaurant by posting the model to Restaurant.
        /// </summary>
        public async Task<WebApiResponse<RestaurantModel>> AddRestaurant(RestaurantModel model)
        {
            return await _integrationManager.Post<RestaurantModel, RestaurantModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Restaurant, model);
        }
        /// <summary>
        /// Updates a restaurant with Put, addressed by model.RestaurantCode.
        /// </summary>
        public async Task<WebApiResponse<RestaurantModel>> EditRestaurant(RestaurantModel model, object key)
        {
            return await _integrationManager.Put<RestaurantModel, RestaurantModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Restaurant, model, model.RestaurantCode);
        }
        /// <summary>
        /// Deletes a restaurant by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveRestaurant(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Restaurant, key);
        }
        #endregion

        #region WorkQuitType
        /// <summary>
        /// Reads all work quit types from GetWorkQuitTypesList as a list of WorkQuitTypesModel.
        /// </summary>
        public async Task<WebApiResponse<IList<WorkQuitTypesModel>>> GetWorkQuitTypesList()
        {
            return await _integrationManager.Get<IList<WorkQuitTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetWorkQuitTypesList);
        }
        /// <summary>
        /// Paged work quit type search through GetWorkQuitTypesSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<WorkQuitTypesModel>>> WorkQuitTypes_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<WorkQuitTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetWorkQuitTypesSearch, search);
        }
        /// <summary>
        /// Loads one work quit type from the WorkQuitTypes endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<WorkQuitTypesModel>> GetWorkQuitTypes(object key)
        {
            return await _integrationManager.Get<WorkQuitTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.WorkQuitTypes, key);
        }
        /// <summary>
        /// Creates a work quit type by posting the model to WorkQuitTypes; the method name is
        /// singular while the endpoint is plural.
        /// </summary>
        public async Task<WebApiResponse<WorkQuitTypesModel>> AddWorkQuitType(WorkQuitTypesModel model)
        {
            return await _integrationManager.Post<WorkQuitTypesModel, WorkQuitTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.WorkQuitTypes, model);
        }
        /// <summary>
        /// Updates a work quit type with Put, addressed by model.WorkQuitTypeCode.
        /// </summary>
        public async Task<WebApiResponse<WorkQuitTypesModel>> EditWorkQuitType(WorkQuitTypesModel model, object key)
        {
            return await _integrationManager.Put<WorkQuitTypesModel, WorkQuitTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.WorkQuitTypes, model, model.WorkQuitTypeCode);
        }
        /// <summary>
        /// Deletes a work quit type by key. This remove method is named in the plural,
        /// RemoveWorkQuitTypes, unlike the singular Add and Edit in this group.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveWorkQuitTypes(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.WorkQuitTypes, key);
        }

        /// <summary>
        /// Fetches the next work quit type code from GetWorkQuitTypesNextSerial as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetWorkQuitTypesNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetWorkQuitTypesNextSerial);
        }
        #endregion

        #region RelativeTypes
        /// <summary>
        /// Reads all relative types from GetRelativeTypesList as a list of RelativeTypesModel.
        /// </summary>
        public async Task<WebApiResponse<IList<RelativeTypesModel>>> GetRelativeTypesList()
        {
            return await _integrationManager.Get<IList<RelativeTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetRelativeTypesList);
        }
        /// <summary>
        /// Paged relative type search through GetRelativeTypesSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<RelativeTypesModel>>> RelativeTypes_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<RelativeTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetRelativeTypesSearch, search);
        }
        /// <summary>
        /// Loads one relative type from the RelativeTypes endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<RelativeTypesModel>> GetRelativeTypes(object key)
        {
            return await _integrationManager.Get<RelativeTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.RelativeTypes, key);
        }
        /// <summary>
        /// Creates a relative type by posting the model to RelativeTypes.
        /// </summary>
        public async Task<WebApiResponse<RelativeTypesModel>> AddRelativeType(RelativeTypesModel model)
        {
            return await _integrationManager.Post<RelativeTypesModel, RelativeTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.RelativeTypes, model);
        }
        /// <summary>
        /// Updates a relative type with Put, addressed by model.RelativeTypeCode.
        /// </summary>
        public async Task<WebApiResponse<RelativeTypesModel>> EditRelativeType(RelativeTypesModel model, object key)
        {
            return await _integrationManager.Put<RelativeTypesModel, RelativeTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.RelativeTypes, model, model.RelativeTypeCode);
        }
        /// <summary>
        /// Deletes a relative type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveRelativeType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.RelativeTypes, key);
        }
        /// <summary>
        /// Fetches the next relative type code from GetRelativeTypeNextSerial as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetRelativeTypeNextSerial()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetRelativeTypeNextSerial);
        }
        #endregion

        #region MedicalType
        /// <summary>
        /// Reads all medical types from GetMedicalTypeList; this group has no NextSerial method.
        /// </summary>
        public async Task<WebApiResponse<IList<MedicalTypeModel>>> GetMedicalTypeList()
        {
            return await _integrationManager.Get<IList<MedicalTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetMedicalTypeList);
        }
        /// <summary>
        /// Paged medical type search through GetMedicalTypeSearch, returning a
        /// PagingResult&lt;MedicalTypeModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<MedicalTypeModel>>> MedicalType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<MedicalTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetMedicalTypeSearch, search);
        }
        /// <summary>
        /// Loads one medical type from the MedicalType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<MedicalTypeModel>> GetMedicalType(object key)
        {
            return await _integrationManager.Get<MedicalTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.MedicalType, key);
        }
        /// <summary>
        /// Creates a medical type by posting the model to MedicalType.
        /// </summary>
        public async Task<WebApiResponse<MedicalTypeModel>> AddMedicalType(MedicalTypeModel model)
        {
            return await _integrationManager.Post<MedicalTypeModel, MedicalTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.MedicalType, model);
        }
        /// <summary>
        /// Updates a medical type with Put, addressed by model.MedicalTypeCode.
        /// </summary>
        public async Task<WebApiResponse<MedicalTypeModel>> EditMedicalType(MedicalTypeModel model, object key)
        {
            return await _integrationManager.Put<MedicalTypeModel, MedicalTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.MedicalType, model, model.MedicalTypeCode);
        }
        /// <summary>
        /// Deletes a medical type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMedicalType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.MedicalType, key);
        }
        #endregion

        #region VacationType
        /// <summary>
        /// Reads all vacation types from GetVacationTypeList as a list of VacationTypeModel.
        /// </summary>
        public async Task<WebApiResponse<IList<VacationTypeModel>>> GetVacationTypeList()
        {
            return await _integrationManager.Get<IList<VacationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetVacationTypeList);
        }
        /// <summary>
        /// Paged vacation type search through GetVacationTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<VacationTypeModel>>> VacationType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<VacationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetVacationTypeSearch, search);
        }
        /// <summary>
        /// Loads one vacation type from the VacationType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<VacationTypeModel>> GetVacationType(object key)
        {
            return await _integrationManager.Get<VacationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationType, key);
        }
        /// <summary>
        /// Creates a vacation type by posting the model to VacationType.
        /// </summary>
        public async Task<WebApiResponse<VacationTypeModel>> AddVacationType(VacationTypeModel model)
        {
            return await _integrationManager.Post<VacationTypeModel, VacationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationType, model);
        }
        /// <summary>
        /// Updates a vacation type with Put, addressed by model.VacationCode. The central vacation
        /// type group uses a field of the same name on a different model and endpoint.
        /// </summary>
        public async Task<WebApiResponse<VacationTypeModel>> EditVacationType(VacationTypeModel model, object key)
        {
            return await _integrationManager.Put<VacationTypeModel, VacationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationType, model, model.VacationCode);
        }
        /// <summary>
        /// Deletes a vacation type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveVacationType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationType, key);
        }
        /// <summary>
        /// Fetches the next vacation type code from GetNextSerialVacationType as a string. From
        /// this group on, the serial methods put NextSerial before the record name.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialVacationType()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialVacationType);
        }
        #endregion

        #region DayRate
        /// <summary>
        /// Reads all day rates from GetDayRateList as a list of DayRateModel.
        /// </summary>
        public async Task<WebApiResponse<IList<DayRateModel>>> GetDayRateList()
        {
            return await _integrationManager.Get<IList<DayRateModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetDayRateList);
        }
        /// <summary>
        /// Paged day rate search through GetDayRateSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<DayRateModel>>> DayRate_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<DayRateModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetDayRateSearch, search);
        }
        /// <summary>
        /// Loads one day rate from the DayRate endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<DayRateModel>> GetDayRate(object key)
        {
            return await _integrationManager.Get<DayRateModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DayRate, key);
        }
        /// <summary>
        /// Creates a day rate by posting the model to DayRate.
        /// </summary>
        public async Task<WebApiResponse<DayRateModel>> AddDayRate(DayRateModel model)
        {
            return await _integrationManager.Post<DayRateModel, DayRateModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DayRate, model);
        }
        /// <summary>
        /// Updates a day rate with Put, addressed by model.DayRateCode.
        /// </summary>
        public async Task<WebApiResponse<DayRateModel>> EditDayRate(DayRateModel model, object key)
        {
            return await _integrationManager.Put<DayRateModel, DayRateModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DayRate, model, model.DayRateCode);
        }
        /// <summary>
        /// Deletes a day rate by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveDayRate(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.DayRate, key);
        }
        /// <summary>
        /// Fetches the next day rate code from GetNextSerialDayRate as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialDayRate()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialDayRate);
        }
        #endregion

        #region VacationCollectType
        /// <summary>
        /// Reads all vacation collect types from GetVacationCollectTypeList.
        /// </summary>
        public async Task<WebApiResponse<IList<VacationCollectTypeModel>>> GetVacationCollectTypeList()
        {
            return await _integrationManager.Get<IList<VacationCollectTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetVacationCollectTypeList);
        }
        /// <summary>
        /// Paged vacation collect type search through GetVacationCollectTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<VacationCollectTypeModel>>> VacationCollectType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<VacationCollectTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetVacationCollectTypeSearch, search);
        }
        /// <summary>
        /// Loads one vacation collect type from the VacationCollectType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<VacationCollectTypeModel>> GetVacationCollectType(object key)
        {
            return await _integrationManager.Get<VacationCollectTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationCollectType, key);
        }
        /// <summary>
        /// Creates a vacation collect type by posting the model to VacationCollectType.
        /// </summary>
        public async Task<WebApiResponse<VacationCollectTypeModel>> AddVacationCollectType(VacationCollectTypeModel model)
        {
            return await _integrationManager.Post<VacationCollectTypeModel, VacationCollectTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationCollectType, model);
        }
        /// <summary>
        /// Updates a vacation collect type with Put, addressed by model.VacationCollectCode.
        /// </summary>
        public async Task<WebApiResponse<VacationCollectTypeModel>> EditVacationCollectType(VacationCollectTypeModel model, object key)
        {
            return await _integrationManager.Put<VacationCollectTypeModel, VacationCollectTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationCollectType, model, model.VacationCollectCode);
        }
        /// <summary>
        /// Deletes a vacation collect type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveVacationCollectType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.VacationCollectType, key);
        }
        /// <summary>
        /// Fetches the next vacation collect type code from GetNextSerialVacationCollectType as a
        /// string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialVacationCollectType()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialVacationCollectType);
        }
        #endregion

        #region CentralVacationType
        /// <summary>
        /// Reads all central vacation types from GetCentralVacationTypeList as a list of
        /// CentralVacationTypeModel.
        /// </summary>
        public async Task<WebApiResponse<IList<CentralVacationTypeModel>>> GetCentralVacationTypeList()
        {
            return await _integrationManager.Get<IList<CentralVacationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetCentralVacationTypeList);
        }
        /// <summary>
        /// Paged central vacation type search through GetCentralVacationTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CentralVacationTypeModel>>> CentralVacationType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CentralVacationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetCentralVacationTypeSearch, search);
        }
        /// <summary>
        /// Loads one central vacation type from the CentralVacationType endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<CentralVacationTypeModel>> GetCentralVacationType(object key)
        {
            return await _integrationManager.Get<CentralVacationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.CentralVacationType, key);
        }
        /// <summary>
        /// Creates a central vacation type by posting the model to CentralVacationType.
        /// </summary>
        public async Task<WebApiResponse<CentralVacationTypeModel>> AddCentralVacationType(CentralVacationTypeModel model)
        {
            return await _integrationManager.Post<CentralVacationTypeModel, CentralVacationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.CentralVacationType, model);
        }
        /// <summary>
        /// Updates a central vacation type with Put, addressed by model.VacationCode. The field
        /// name matches VacationTypeModel, but the request goes to the CentralVacationType
        /// endpoint, so the two groups stay apart.
        /// </summary>
        public async Task<WebApiResponse<CentralVacationTypeModel>> EditCentralVacationType(CentralVacationTypeModel model, object key)
        {
            return await _integrationManager.Put<CentralVacationTypeModel, CentralVacationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.CentralVacationType, model, model.VacationCode);
        }
        /// <summary>
        /// Deletes a central vacation type by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCentralVacationType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.CentralVacationType, key);
        }
        /// <summary>
        /// Fetches the next central vacation type code from GetNextSerialCentralVacationType as a
        /// string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialCentralVacationType()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialCentralVacationType);
        }
        #endregion

        #region FineSpecialization
        /// <summary>
        /// Reads all fine specializations from GetFineSpecializationList.
        /// </summary>
        public async Task<WebApiResponse<IList<FineSpecializationModel>>> GetFineSpecializationList()
        {
            return await _integrationManager.Get<IList<FineSpecializationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetFineSpecializationList);
        }
        /// <summary>
        /// Paged fine specialization search through GetFineSpecializationSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FineSpecializationModel>>> FineSpecialization_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<FineSpecializationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetFineSpecializationSearch, search);
        }
        /// <summary>
        /// Loads one fine specialization from the FineSpecialization endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<FineSpecializationModel>> GetFineSpecialization(object key)
        {
            return await _integrationManager.Get<FineSpecializationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.FineSpecialization, key);
        }
        /// <summary>
        /// Creates a fine specialization by posting the model to FineSpecialization.
        /// </summary>
        public async Task<WebApiResponse<FineSpecializationModel>> AddFineSpecialization(FineSpecializationModel model)
        {
            return await _integrationManager.Post<FineSpecializationModel, FineSpecializationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.FineSpecialization, model);
        }
        /// <summary>
        /// Updates a fine specialization with Put, addressed by model.FineSpecializationCode.
        /// </summary>
        public async Task<WebApiResponse<FineSpecializationModel>> EditFineSpecialization(FineSpecializationModel model, object key)
        {
            return await _integrationManager.Put<FineSpecializationModel, FineSpecializationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.FineSpecialization, model, model.FineSpecializationCode);
        }
        /// <summary>
        /// Deletes a fine specialization by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveFineSpecialization(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.FineSpecialization, key);
        }
        /// <summary>
        /// Fetches the next fine specialization code from GetNextSerialFineSpecialization as a
        /// string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialFineSpecialization()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialFineSpecialization);
        }
        #endregion

        #region Faculty       
        /// <summary>
        /// Reads all faculties from GetFacultyList as a list of FacultyModel; this group has no
        /// NextSerial method.
        /// </summary>
        public async Task<WebApiResponse<IList<FacultyModel>>> GetFacultyList()
        {
            return await _integrationManager.Get<IList<FacultyModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetFacultyList);
        }
        /// <summary>
        /// Paged faculty search through GetFacultySearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FacultyModel>>> Faculty_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<FacultyModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetFacultySearch, search);
        }
        /// <summary>
        /// Loads one faculty from the Faculty endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<FacultyModel>> GetFaculty(object key)
        {
            return await _integrationManager.Get<FacultyModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Faculty, key);
        }
        /// <summary>
        /// Creates a faculty by posting the model to Faculty.
        /// </summary>
        public async Task<WebApiResponse<FacultyModel>> AddFaculty(FacultyModel model)
        {
            return await _integrationManager.Post<FacultyModel, FacultyModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Faculty, model);
        }
        /// <summary>
        /// Updates a faculty with Put, addressed by model.FacultyCode.
        /// </summary>
        public async Task<WebApiResponse<FacultyModel>> EditFaculty(FacultyModel model, object key)
        {
            return await _integrationManager.Put<FacultyModel, FacultyModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Faculty, model, model.FacultyCode);
        }
        /// <summary>
        /// Deletes a faculty by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveFaculty(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Faculty, key);
        }
        #endregion

        #region Language
        /// <summary>
        /// Reads all languages. The type is written out in full as
        /// Models.Personal.BasicData.Educational.LanguageModel; through the Models alias it
        /// resolves from the root namespace, which keeps it apart from any other LanguageModel in
        /// scope.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Personal.BasicData.Educational.LanguageModel>>> GetLanguageList()
        {
            return await _integrationManager.Get<IList<Models.Personal.BasicData.Educational.LanguageModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetLanguageList);
        }
        /// <summary>
        /// Paged language search through GetLanguageSearch, returning a PagingResult of the
        /// Educational LanguageModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<Models.Personal.BasicData.Educational.LanguageModel>>> Language_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<Models.Personal.BasicData.Educational.LanguageModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetLanguageSearch, search);
        }
        /// <summary>
        /// Loads one language from the Language endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.LanguageModel>> GetLanguage(object key)
        {
            return await _integrationManager.Get<Models.Personal.BasicData.Educational.LanguageModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Language, key);
        }
        /// <summary>
        /// Creates a language by posting the Educational LanguageModel to the Language endpoint;
        /// the request and response types are the same.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.LanguageModel>> AddLanguage(Models.Personal.BasicData.Educational.LanguageModel model)
        {
            return await _integrationManager.Post<Models.Personal.BasicData.Educational.LanguageModel, Models.Personal.BasicData.Educational.LanguageModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Language, model);
        }
        /// <summary>
        /// Updates a language with Put, addressed by model.LanguageCode.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.LanguageModel>> EditLanguage(Models.Personal.BasicData.Educational.LanguageModel model, object key)
        {
            return await _integrationManager.Put<Models.Personal.BasicData.Educational.LanguageModel, Models.Personal.BasicData.Educational.LanguageModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Language, model, model.LanguageCode);
        }
        /// <summary>
        /// Deletes a language by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveLanguage(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Language, key);
        }
        /// <summary>
        /// Fetches the next language code from GetNextSerialLanguage as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialLanguage()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialLanguage);
        }
        #endregion

        #region Specialization
        /// <summary>
        /// Reads all specializations as the Educational SpecializationModel, named in full through
        /// the Models alias in the same way as the language group.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Personal.BasicData.Educational.SpecializationModel>>> GetSpecializationList()
        {
            return await _integrationManager.Get<IList<Models.Personal.BasicData.Educational.SpecializationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetSpecializationList);
        }
        /// <summary>
        /// Paged specialization search through GetSpecializationSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<Models.Personal.BasicData.Educational.SpecializationModel>>> Specialization_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<Models.Personal.BasicData.Educational.SpecializationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetSpecializationSearch, search);
        }
        /// <summary>
        /// Loads one specialization from the Specialization endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.SpecializationModel>> GetSpecialization(object key)
        {
            return await _integrationManager.Get<Models.Personal.BasicData.Educational.SpecializationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Specialization, key);
        }
        /// <summary>
        /// Creates a specialization by posting the model to Specialization.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.SpecializationModel>> AddSpecialization(Models.Personal.BasicData.Educational.SpecializationModel model)
        {
            return await _integrationManager.Post<Models.Personal.BasicData.Educational.SpecializationModel, Models.Personal.BasicData.Educational.SpecializationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Specialization, model);
        }
        /// <summary>
        /// Updates a specialization with Put, addressed by model.SpecializationCode.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.SpecializationModel>> EditSpecialization(Models.Personal.BasicData.Educational.SpecializationModel model, object key)
        {
            return await _integrationManager.Put<Models.Personal.BasicData.Educational.SpecializationModel, Models.Personal.BasicData.Educational.SpecializationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Specialization, model, model.SpecializationCode);
        }
        /// <summary>
        /// Deletes a specialization by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSpecialization(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Specialization, key);
        }
        /// <summary>
        /// Fetches the next specialization code from GetNextSerialSpecialization as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialSpecialization()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialSpecialization);
        }
        #endregion

        #region University
        /// <summary>
        /// Reads all universities as the Educational UniversityModel from GetUniversityList.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Personal.BasicData.Educational.UniversityModel>>> GetUniversityList()
        {
            return await _integrationManager.Get<IList<Models.Personal.BasicData.Educational.UniversityModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetUniversityList);
        }
        /// <summary>
        /// Paged university search through GetUniversitySearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<Models.Personal.BasicData.Educational.UniversityModel>>> University_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<Models.Personal.BasicData.Educational.UniversityModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetUniversitySearch, search);
        }
        /// <summary>
        /// Loads one university from the University endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.UniversityModel>> GetUniversity(object key)
        {
            return await _integrationManager.Get<Models.Personal.BasicData.Educational.UniversityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.University, key);
        }
        /// <summary>
        /// Creates a university by posting the model to University.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.UniversityModel>> AddUniversity(Models.Personal.BasicData.Educational.UniversityModel model)
        {
            return await _integrationManager.Post<Models.Personal.BasicData.Educational.UniversityModel, Models.Personal.BasicData.Educational.UniversityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.University, model);
        }
        /// <summary>
        /// Updates a university with Put, addressed by model.UniversityCode.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.UniversityModel>> EditUniversity(Models.Personal.BasicData.Educational.UniversityModel model, object key)
        {
            return await _integrationManager.Put<Models.Personal.BasicData.Educational.UniversityModel, Models.Personal.BasicData.Educational.UniversityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.University, model, model.UniversityCode);
        }
        /// <summary>
        /// Deletes a university by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveUniversity(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.University, key);
        }
        /// <summary>
        /// Fetches the next university code from GetNextSerialUniversity as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialUniversity()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialUniversity);
        }
        #endregion

        #region Qualification

        /// <summary>
        /// Reads all qualifications from GetQualificationList. QualificationModel is written
        /// without the full namespace, so it is resolved through the namespace imports at the top
        /// of the file.
        /// </summary>
        public async Task<WebApiResponse<IList<QualificationModel>>> GetQualificationList()
        {
            return await _integrationManager.Get<IList<QualificationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetQualificationList);
        }
        /// <summary>
        /// Paged qualification search through GetQualificationSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<QualificationModel>>> Qualification_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<QualificationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetQualificationSearch, search);
        }
        /// <summary>
        /// Loads one qualification from the Qualification endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<QualificationModel>> GetQualification(object key)
        {
            return await _integrationManager.Get<QualificationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Qualification, key);
        }
        /// <summary>
        /// Creates a qualification by posting the model to Qualification.
        /// </summary>
        public async Task<WebApiResponse<QualificationModel>> AddQualification(QualificationModel model)
        {
            return await _integrationManager.Post<QualificationModel, QualificationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Qualification, model);
        }
        /// <summary>
        /// Updates a qualification with Put, addressed by model.QualificationCode.
        /// </summary>
        public async Task<WebApiResponse<QualificationModel>> EditQualification(QualificationModel model, object key)
        {
            return await _integrationManager.Put<QualificationModel, QualificationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Qualification, model, model.QualificationCode);
        }
        /// <summary>
        /// Deletes a qualification by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveQualification(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Qualification, key);
        }
        /// <summary>
        /// Fetches the next qualification code from GetNextSerialQualification as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialQualification()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialQualification);
        }
        #endregion

        #region Grade

        /// <summary>
        /// Reads all grades as the Educational GradeModel from GetGradeList; GetMainGrade in the
        /// lookup group returns LookupModel entries instead.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Personal.BasicData.Educational.GradeModel>>> GetGradeList()
        {
            return await _integrationManager.Get<IList<Models.Personal.BasicData.Educational.GradeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetGradeList);
        }
        /// <summary>
        /// Paged grade search through GetGradeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<Models.Personal.BasicData.Educational.GradeModel>>> Grade_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<Models.Personal.BasicData.Educational.GradeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetGradeSearch, search);
        }
        /// <summary>
        /// Loads one grade from the Grade endpoint by key.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.GradeModel>> GetGrade(object key)
        {
            return await _integrationManager.Get<Models.Personal.BasicData.Educational.GradeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Grade, key);
        }
        /// <summary>
        /// Creates a grade by posting the model to Grade.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.GradeModel>> AddGrade(Models.Personal.BasicData.Educational.GradeModel model)
        {
            return await _integrationManager.Post<Models.Personal.BasicData.Educational.GradeModel, Models.Personal.BasicData.Educational.GradeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Grade, model);
        }
        /// <summary>
        /// Updates a grade with Put, addressed by model.GradeCode.
        /// </summary>
        public async Task<WebApiResponse<Models.Personal.BasicData.Educational.GradeModel>> EditGrade(Models.Personal.BasicData.Educational.GradeModel model, object key)
        {
            return await _integrationManager.Put<Models.Personal.BasicData.Educational.GradeModel, Models.Personal.BasicData.Educational.GradeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Grade, model, model.GradeCode);
        }
        /// <summary>
        /// Deletes a grade by key and returns a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveGrade(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.Grade, key);
        }
        /// <summary>
        /// Fetches the next grade code from GetNextSerialGrade as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSerialGrade()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetNextSerialGrade);
        }
        #endregion

        #region Lookups
        /// <summary>
        /// Read-only lookup: it returns GetMainGrade as a list of LookupModel. Like the rest of
        /// this group, it has no search, add, edit or remove counterpart in this class.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetMainGrade()
        {
            return await _integrationManager.Get<IList<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetMainGrade);
        }
        /// <summary>
        /// Reads the education type list as the Educational EducationTypeModel, not as LookupModel
        /// like most of the other lookups here.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Personal.BasicData.Educational.EducationTypeModel>>> GetEducationTypeList()
        {
            return await _integrationManager.Get<IList<Models.Personal.BasicData.Educational.EducationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetEducationTypeList);
        }
        /// <summary>
        /// Reads GetBasis as a list of BasisModel, a dedicated type rather than LookupModel.
        /// </summary>
        public async Task<WebApiResponse<IList<BasisModel>>> GetBasis()
        {
            return await _integrationManager.Get<IList<BasisModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetBasis);
        }
        /// <summary>
        /// Reads the gender lookup from GetGender as a list of LookupModel.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetGender()
        {
            return await _integrationManager.Get<IList<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetGender);
        }
        /// <summary>
        /// Reads the GetRepeatVacationType lookup as a list of LookupModel.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetRepeatVacationType()
        {
            return await _integrationManager.Get<IList<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetRepeatVacationType);
        }
        /// <summary>
        /// Reads the GetCalcVacationYearlyFrom lookup as a list of LookupModel.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetCalcVacationYearlyFrom()
        {
            return await _integrationManager.Get<IList<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal), ApiEndPoints.GetCalcVacationYearlyFrom);
        }
        #endregion

    }
}
