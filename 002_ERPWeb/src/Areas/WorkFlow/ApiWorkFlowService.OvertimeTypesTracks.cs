/*
 * Forwards workflow-configuration requests from the web layer to a remote API. The requests cover
 * loan and time-permission types, overtime event types, penalty types, overtime types, approval
 * tracks with their max-days rows and levels, and request types. Each method gets a base address
 * from the current user's client through GetApiByKey. It hands that address, an ApiEndPoints
 * constant and a key, parameter dictionary or model to the shared _integrationManager, then
 * returns the awaited WebApiResponse unchanged. Nullable dates are turned into strings with the
 * shared _dateTimeFormat field before sending, and a missing date is sent as null.
 */
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using Models.Personal;
using Models.Base;
using Models.Common;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region Vacation
        #region Loan Balance
        /// <summary>
        /// Fetches one loan type's details. The loanTypeCode is handed to the manager as the single
        /// key argument for GetLoanTypeDetail, and its value is not checked here.
        /// </summary>
        public async Task<WebApiResponse<LoanTypeDetialsModel>> GetLoanTypeDetail(int loanTypeCode)
        {
            return await _integrationManager.Get<LoanTypeDetialsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetLoanTypeDetail, loanTypeCode);
        }
        /// <summary>
        /// Returns all loan types with no filter. The alias at the top of the namespace maps Models
        /// to global::Models, so Models.WorkFlow here names the same namespace the using directives
        /// import.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.WorkFlow.LoanTypeModel>>> GetLoanTypes()
        {
            return await _integrationManager.Get<IList<Models.WorkFlow.LoanTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetLoanTypes);
        }

        /// <summary>
        /// Loads time-permission types through GetPermissionsTypesIsShowInVacationsReq. The element
        /// type comes from Models.Personal, but the address is still resolved with
        /// ClientApi.Workflow.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Personal.TimePermissionsTypeModel>>> GetPermissionsTypesIsShowInVacations()
        {
            return await _integrationManager.Get<IList<Models.Personal.TimePermissionsTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPermissionsTypesIsShowInVacationsReq);
        }
        #endregion
        #region Time Permissions
        /// <summary>
        /// Reads one time-permission type. The key is an untyped object, so whatever the caller
        /// supplies is what the manager receives.
        /// </summary>
        public async Task<WebApiResponse<TimePermissionsTypeModel>> GetTimePermissionsType(object key)
        {
            return await _integrationManager.Get<TimePermissionsTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PermissionsTypeConfig, key);
        }
        /// <summary>
        /// Updates a time-permission type with PUT on PermissionsTypeConfig, the same endpoint
        /// GetTimePermissionsType reads from. The id sent comes from model.TimePermissionCode, so
        /// that property must be filled before calling.
        /// </summary>
        public async Task<WebApiResponse<TimePermissionsTypeModel>> EditTimePermissionsType(TimePermissionsTypeModel model, object key)
        {
            return await _integrationManager.Put<TimePermissionsTypeModel, TimePermissionsTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PermissionsTypeConfig, model, model.TimePermissionCode);
        }
        /// <summary>
        /// Lists time-permission types through GetPermissionsTypes, which is a different endpoint
        /// from the single-item PermissionsTypeConfig route.
        /// </summary>
        public async Task<WebApiResponse<IList<TimePermissionsTypeModel>>> GetTimePermissionsTypesList()
        {
            return await _integrationManager.Get<IList<TimePermissionsTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPermissionsTypes);
        }
        #endregion
        #endregion

        #region Exit & Entrance
        #region Over Time Event
        /// <summary>
        /// The no-argument and keyed overloads of GetOvertimeEventType share the OvertimeEventType
        /// endpoint. Only the presence of a key separates listing all event types from fetching
        /// one.
        /// </summary>
        public async Task<WebApiResponse<IList<OvertimeEventTypeModel>>> GetOvertimeEventType()
        {
            return await _integrationManager.Get<IList<OvertimeEventTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeEventType);
        }
        public async Task<WebApiResponse<OvertimeEventTypeModel>> GetOvertimeEventType(object key)
        {
            return await _integrationManager.Get<OvertimeEventTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeEventType, key);
        }
        /// <summary>
        /// Searches by POST so the QuickSearchModel travels as a request body. The result is a
        /// plain List, not the PagingResult that PenaltyType_Read returns.
        /// </summary>
        public async Task<WebApiResponse<List<OvertimeEventTypeModel>>> GetOvertimeEventType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<OvertimeEventTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetOvertimeEventTypeSearch, search);
        }
        /// <summary>
        /// Creates an event type by POST to OvertimeEventType, the endpoint that also serves reads,
        /// edits and deletes. The response carries the model as the API returns it.
        /// </summary>
        public async Task<WebApiResponse<OvertimeEventTypeModel>> AddOvertimeEventType(OvertimeEventTypeModel model)
        {
            return await _integrationManager.Post<OvertimeEventTypeModel, OvertimeEventTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeEventType, model);
        }
        /// <summary>
        /// Sends the update with PUT. The record id is taken from model.EventTypeCode, so a model
        /// whose code is not set reaches the API with that property's default.
        /// </summary>
        public async Task<WebApiResponse<OvertimeEventTypeModel>> EditOvertimeEventType(OvertimeEventTypeModel model, object key)
        {
            return await _integrationManager.Put<OvertimeEventTypeModel, OvertimeEventTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeEventType, model, model.EventTypeCode);
        }
        /// <summary>
        /// Deletes the event type for the given key. The bool inside the response is the value the
        /// API reports for the removal.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveOvertimeEventType(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeEventType, key);
        }
        #endregion

        #region Penalties
        #region Penalty Type
        /// <summary>
        /// Lists penalty types from GetPenaltyType without paging. The keyed overload below reads
        /// from the PenaltyType endpoint instead.
        /// </summary>
        public async Task<WebApiResponse<IList<PenaltiesListModel>>> GetPenaltyType()
        {
            return await _integrationManager.Get<IList<PenaltiesListModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPenaltyType);
        }
        /// <summary>
        /// Unlike the list-returning quick searches in this class, this one expects a PagingResult,
        /// so callers get a page of penalty types wrapped in that type.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PenaltiesListModel>>> PenaltyType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PenaltiesListModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPenaltyTypeSearch, search);
        }
        public async Task<WebApiResponse<PenaltiesListModel>> GetPenaltyType(object key)
        {
            return await _integrationManager.Get<PenaltiesListModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PenaltyType, key);
        }
        /// <summary>
        /// Edits penalty types as a batch. The whole list goes by PUT to PenaltyType with no id
        /// argument, and a list comes back in the response.
        /// </summary>
        public async Task<WebApiResponse<List<PenaltiesListModel>>> EditPenaltyType(List<PenaltiesListModel> model)
        {
            return await _integrationManager.Put<List<PenaltiesListModel>, List<PenaltiesListModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PenaltyType, model);
        }
        /// <summary>
        /// Reads PenaltiesListModel items from GetPenalitiesRequest, an endpoint separate from the
        /// GetPenaltyType list even though both return the same model.
        /// </summary>
        public async Task<WebApiResponse<IList<PenaltiesListModel>>> GetPenalitiesRequest()
        {
            return await _integrationManager.Get<IList<PenaltiesListModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPenalitiesRequest);
        }
        #endregion
        #endregion
        #endregion

        #region Work hours
        #region  over time 
        /// <summary>
        /// Lists every overtime type. The keyed overload below uses the same OvertimeType endpoint
        /// for a single record.
        /// </summary>
        public async Task<WebApiResponse<IList<OvertimeTypeModel>>> GetOvertimeType()
        {
            return await _integrationManager.Get<IList<OvertimeTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeType);
        }

        public async Task<WebApiResponse<OvertimeTypeModel>> GetOvertimeType(object key)
        {
            return await _integrationManager.Get<OvertimeTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeType, key);
        }
        /// <summary>
        /// Looks up the overtime type for one employee on one date. A null overtimeDate stays null;
        /// otherwise it is formatted with _dateTimeFormat, so the server has to accept that format.
        /// A null employeeCode is passed through as null.
        /// </summary>
        public async Task<WebApiResponse<OvertimeTypeModel>> GetOvertimeTypebyEmpId(int? employeeCode, DateTime? overtimeDate)
        {
            string srcovertimeDate = null;
            if (overtimeDate.HasValue)
                srcovertimeDate = overtimeDate.Value.ToString(_dateTimeFormat);
            // The dictionary keys are handed to the manager as parameter names with their values.
            // Renaming a key changes the request even when the C# parameter names stay the same.
            var par = new Dictionary<string, object>
            {
                    {"employeeCode",employeeCode},
                    {"overtimeDate",srcovertimeDate}
             };
            return await _integrationManager.Get<OvertimeTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetOvertimeTypebyEmpId, par);
        }
        /// <summary>
        /// Does the same lookup as GetOvertimeTypebyEmpId, narrowed by a time range. stringTimeFrom
        /// and stringTimeTo are forwarded as the caller's raw strings without parsing, and
        /// isNextDay is sent beside them as a boolean.
        /// </summary>
        public async Task<WebApiResponse<OvertimeTypeModel>> GetOvertimeTypeByEmpCodeAndDate(int? employeeCode, DateTime? overtimeDate, string stringTimeFrom, string stringTimeTo, bool isNextDay)
        {
            string srcovertimeDate = null;
            if (overtimeDate.HasValue)
                srcovertimeDate = overtimeDate.Value.ToString(_dateTimeFormat);
            var par = new Dictionary<string, object>
            {
                    {"employeeCode",employeeCode},
                    {"overtimeDate",srcovertimeDate},
                {"stringTimeFrom",stringTimeFrom},
                {"stringTimeTo",stringTimeTo},
                {"isNextDay",isNextDay}
             };
            return await _integrationManager.Get<OvertimeTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetOvertimeTypebyEmpIdAndDate, par);
        }
        /// <summary>
        /// Returns only the factor of one overtime type as a double. It reads from
        /// GetFactorByovertimeType, not from the OvertimeTypeModel that GetOvertimeType(key)
        /// returns.
        /// </summary>
        public async Task<WebApiResponse<double>> GetFactorbyOverTimeType(object key)
        {
            return await _integrationManager.Get<double>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetFactorByovertimeType, key);
        }
        /// <summary>
        /// Searches overtime types by POSTing the QuickSearchModel, and gets back a plain List with
        /// no paging wrapper.
        /// </summary>
        public async Task<WebApiResponse<List<OvertimeTypeModel>>> GetOvertimeType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<OvertimeTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetOvertimeTypeSearch, search);
        }
        public async Task<WebApiResponse<OvertimeTypeModel>> AddOvertimeType(OvertimeTypeModel model)
        {
            return await _integrationManager.Post<OvertimeTypeModel, OvertimeTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeType, model);
        }
        /// <summary>
        /// The id sent with the PUT is model.OvertimeTypeCode, taken from the model itself, so the
        /// code must be set on the model being edited.
        /// </summary>
        public async Task<WebApiResponse<OvertimeTypeModel>> EditOvertimeType(OvertimeTypeModel model, object key)
        {
            return await _integrationManager.Put<OvertimeTypeModel, OvertimeTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeType, model, model.OvertimeTypeCode);
        }

        /// <summary>
        /// Removes an overtime type by key through the shared OvertimeType endpoint, and returns
        /// the bool the API reports.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveOvertimeType(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.OvertimeType, key);
        }
        #endregion

        #endregion

        #region Intialize Workflow

        #region Track
        /// <summary>
        /// Searches tracks by POSTing a SerchEmpTrackModel to GetSearchWfTrack. The result is
        /// paged, as with PenaltyType_Read.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiCompleteTrackModel>>> GetTrack_Read(SerchEmpTrackModel search)
        {
            return await _integrationManager.Post<SerchEmpTrackModel, PagingResult<ApiCompleteTrackModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetSearchWfTrack, search);
        }

        /// <summary>
        /// Loads the data GetForSaveTrack returns for a track. The id is nullable and is placed in
        /// the parameters even when null.
        /// </summary>
        public async Task<WebApiResponse<CustomWfTrackAndUserTypeModel>> GetForSaveTrack(int? id)
        {
            var par = new Dictionary<string, object>
            {
                    {"id",id}
             };
            return await _integrationManager.Get<CustomWfTrackAndUserTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetForSaveTrack, par);
        }

        /// <summary>
        /// POSTs all eight track options as named parameters and returns a string from the API.
        /// Every key is always added, so nulls travel as entries too. For example, IsDefault true,
        /// IsBridge false and RequestTypeId 5 with everything else null gives eight entries, five
        /// of them holding null.
        /// </summary>
        public async Task<WebApiResponse<string>> CheckTrackOptions(bool IsDefault, bool IsBridge, int RequestTypeId, int? TrackId, int? GeneralRequestTypeCode, byte? VacationCode, byte? TimePermissionCode, int? letterAuthenticationCode)
        {
            var par = new Dictionary<string, object>
            {
                    {"IsDefault",IsDefault},
                    {"IsBridge",IsBridge},
                    {"RequestTypeId",RequestTypeId},
                    {"TrackId",TrackId},
                    {"GeneralRequestTypeCode",GeneralRequestTypeCode},
                    {"VacationCode",VacationCode},
                    {"TimePermissionCode",TimePermissionCode},
                    {"letterAuthenticationCode",letterAuthenticationCode},
            };
            // This Post overload takes the parameter dictionary instead of a typed body model,
            // unlike AddTrack.
            return await _integrationManager.Post<string>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.CheckTrackOptions, par);

        }

        /// <summary>
        /// Tracks use three different endpoints: new tracks go to SaveTrack, edits to WfTrack and
        /// deletions to DeleteTrack.
        /// </summary>
        public async Task<WebApiResponse<ApiCompleteTrackModel>> AddTrack(ApiCompleteTrackModel model)
        {
            return await _integrationManager.Post<ApiCompleteTrackModel, ApiCompleteTrackModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SaveTrack, model);
        }
        /// <summary>
        /// TrackId is nullable, and GetValueOrDefault turns null into 0. A model without a TrackId
        /// is therefore sent with id 0.
        /// </summary>
        public async Task<WebApiResponse<ApiCompleteTrackModel>> EditTrack(ApiCompleteTrackModel model, object key)
        {
            return await _integrationManager.Put<ApiCompleteTrackModel, ApiCompleteTrackModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.WfTrack, model, model.TrackId.GetValueOrDefault());
        }

        public async Task<WebApiResponse<bool>> RemoveTrack(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.DeleteTrack, key);
        }

        /// <summary>
        /// Fetches additional track data for a track and an optional max-days row. ClientDateTime
        /// is formatted with _dateTimeFormat when present and sent as null otherwise, and actionBy
        /// is forwarded unchanged.
        /// </summary>
        public async Task<WebApiResponse<CustomTrackMaxDaysAndUserTypeModel>> GetAdditionalTrack(int trackId, int? trackMaxDaysId , int actionBy, DateTime? ClientDateTime)
        {
            string srcClientDateTime = null;
            if (ClientDateTime.HasValue)
                srcClientDateTime = ClientDateTime.Value.ToString(_dateTimeFormat);
            var par = new Dictionary<string, object>
            {

                {"trackId",trackId},
                {"trackMaxDaysId",trackMaxDaysId},
                {"actionBy",actionBy},
                {"ClientDateTime",srcClientDateTime}
             };
            return await _integrationManager.Get<CustomTrackMaxDaysAndUserTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetAddtionalTrack, par);
        }
        #endregion 

        #region TrackMaxDays
        /// <summary>
        /// The track id is passed as the key to TrackMaxDaysLst, which returns that track's
        /// max-days rows as a List.
        /// </summary>
        public async Task<WebApiResponse<List<TrackMaxDaysModel>>> TrackMaxDays_Read(Object trackId)
        {
            return await _integrationManager.Get<List<TrackMaxDaysModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.TrackMaxDaysLst, trackId);
        }
        /// <summary>
        /// Max-days rows use separate endpoints for each action: AddtrackMaxDays to add,
        /// EditTrackMaxDay to edit, TrackMaxDaysLst to read and RemoveTrackMaxDays to delete.
        /// </summary>
        public async Task<WebApiResponse<TrackMaxDaysModel>> AddTrackMaxdays(TrackMaxDaysModel model)
        {
            return await _integrationManager.Post<TrackMaxDaysModel, TrackMaxDaysModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.AddtrackMaxDays, model);
        }

        /// <summary>
        /// As in EditTrack, a null TrackMaxDaysId becomes 0 through GetValueOrDefault before it is
        /// sent as the id.
        /// </summary>
        public async Task<WebApiResponse<TrackMaxDaysModel>> EditTrackMaxdays(TrackMaxDaysModel model, object key)
        {
            return await _integrationManager.Put<TrackMaxDaysModel, TrackMaxDaysModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.EditTrackMaxDay, model, model.TrackMaxDaysId.GetValueOrDefault());
        }
        public async Task<WebApiResponse<bool>> RemoveTrackMaxDays(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.RemoveTrackMaxDays, key);
        }
        #endregion

        #region GetTracksByRequestTypeisOverload
        /// <summary>
        /// Filters tracks by request type and by the isOverloadBudget flag. Both are sent as named
        /// parameters rather than as a single key.
        /// </summary>
        public async Task<WebApiResponse<List<ApiTrackModel>>> GetTracksByRequestTypeisOverload(int requestTypeId, bool isOverloadBudget)
        {
            var par = new Dictionary<string, object>
            {
                    {"requestTypeId",requestTypeId},
                    {"isOverloadBudget",isOverloadBudget}

             };
            return await _integrationManager.Get<List<ApiTrackModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetTracksByRequestTypeisOverload, par);

        }
        /// <summary>
        /// Without a key, the WfTrack endpoint returns the whole track list. EditTrack uses the
        /// same endpoint with an id.
        /// </summary>
        public async Task<WebApiResponse<List<ApiTrackModel>>> GetTracks()
        {
            return await _integrationManager.Get<List<ApiTrackModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.WfTrack);
        }
        /// <summary>
        /// Only requestTypeId is sent, and the endpoint GetAppraisalTracksByRequestType does the
        /// selection. Nothing in this method narrows the result.
        /// </summary>
        public async Task<WebApiResponse<List<ApiTrackModel>>> GetAppraisalTracksForBonusRequest(int requestTypeId)
        {
            var par = new Dictionary<string, object>
            {
                {"requestTypeId",requestTypeId}
             };
            return await _integrationManager.Get<List<ApiTrackModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetAppraisalTracksByRequestType, par);

        }

        /// <summary>
        /// Has the same shape as GetAppraisalTracksForBonusRequest, but targets the
        /// GetAppraisalTracksPromotionByRequestType endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<ApiTrackModel>>> GetAppraisalTracksPromotionByRequestType(int requestTypeId)
        {
            var par = new Dictionary<string, object>
            {
                    {"requestTypeId",requestTypeId}
            };
            return await _integrationManager.Get<List<ApiTrackModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetAppraisalTracksPromotionByRequestType, par);

        }
        #endregion

        #region TrackLevel
        /// <summary>
        /// Gets levels for an optional request type and an optional track. isClosed is a byte, not
        /// a bool, so it is sent as a number.
        /// </summary>
        public async Task<WebApiResponse<List<LevelModel>>> GetLevelsByRequestType(int? requestTypeCode, int? trackId, byte isClosed)
        {
            var par = new Dictionary<string, object>
            {
                {"requestTypeCode",requestTypeCode},
                {"trackId",trackId},
                {"isClosed",isClosed}
             };
            return await _integrationManager.Get<List<LevelModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetLevelsByRequestType, par);
        }
        #endregion

        #region Copy Track

        /// <summary>
        /// Copies a track by POST with trackId as a named parameter. The int in the response is
        /// whatever the API returns for the copy.
        /// </summary>
        public async Task<WebApiResponse<int>> CopyTrack(object trackId)
        {
            var par = new Dictionary<string, object>
            {
                    {"trackId",trackId}
             };
            return await _integrationManager.Post<int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.CopyTrack, par);

        }
        #endregion

        #endregion

        #region RequestType
        /// <summary>
        /// Runs a paged search over request types by POSTing a RequestSearch model to
        /// GetRequestTypeSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiRequestTypeModel>>> RequestType_Read(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiRequestTypeModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetRequestTypeSearch, searchModel);
        }

        /// <summary>
        /// Loads one request type by key through GetByIdWithGroups.
        /// </summary>
        public async Task<WebApiResponse<ApiRequestTypeModel>> GetByIdWithGroups(object key)
        {
            return await _integrationManager.Get<ApiRequestTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetByIdWithGroups, key);
        }
        /// <summary>
        /// Unlike the other methods here, this one resolves its base address with
        /// ClientApi.Personal, so the new request type is POSTed to the Personal API, not the
        /// Workflow API.
        /// </summary>
        public async Task<WebApiResponse<ApiRequestTypeModel>> AddRequestType(ApiRequestTypeModel model)
        {
            return await _integrationManager.Post<ApiRequestTypeModel, ApiRequestTypeModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Personal), ApiEndPoints.RequestType, model);
        }

        #endregion
    }
}
