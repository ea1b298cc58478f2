/*
 * Wraps the workflow web API for vacation types, resignation reasons, raw check-in/out attendance
 * data, follow requests and their visa, air ticket and salary advance parts, and exceptions to
 * request-type closing. Each method does no logic of its own beyond building arguments. It
 * resolves the Workflow API client from the current user's client on every call and passes one
 * endpoint constant to the shared _integrationManager. GET and DELETE calls carry a key, POST
 * calls carry a body, and PUT calls carry both. The typed reply comes back wrapped in
 * WebApiResponse, and no state is kept between calls.
 */
using Models.Attendance;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.WorkFlow;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.Base;
using SST.Integration;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region EmployeeVacationType
        /// <summary>
        /// Fetches one vacation type by its byte id through a GET on the workflow API.
        /// </summary>
        public async Task<WebApiResponse<VacationTypeModel>> GetVacationTypeInfo(byte vacationTypeId)
        {
            // The id is sent under the name "vacationTypeId", so this string has to match the
            // parameter name the endpoint expects; for example, id 3 is sent as vacationTypeId=3.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "vacationTypeId", vacationTypeId }
            };

            // The client is looked up from CurrentUser at call time, so the request goes to
            // whichever Workflow API is mapped for the signed-in user's client.
            return await this._integrationManager.Get<VacationTypeModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetVacationTypeInfo,
                key: parameters);
        }
        /// <summary>
        /// Takes no arguments and sends no key, returning the whole vacation type list from a plain
        /// GET.
        /// </summary>
        public async Task<WebApiResponse<IList<VacationTypeModel>>> GetAllVacationTypesName()
        {
            return await this._integrationManager.Get<IList<VacationTypeModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetAllVacationTypesName);
        }
        /// <summary>
        /// Quick search is sent as a POST body rather than as query values, so every field of the
        /// search model travels as one object.
        /// </summary>
        public async Task<WebApiResponse<List<VacationTypeSettingModel>>> GetSearchVacationType(QuickSearchModel searchModel)
        {
            return await this._integrationManager.Post<QuickSearchModel, List<VacationTypeSettingModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.SearchVacationType,
                body: searchModel);
        }
        /// <summary>
        /// Bulk update that PUTs the whole list with a null key. The route then names no single
        /// record, and the list contents say which rows to change.
        /// </summary>
        public async Task<WebApiResponse<List<VacationTypeSettingModel>>> EditVacationType(List<VacationTypeSettingModel> model)
        {
            return await this._integrationManager.Put<List<VacationTypeSettingModel>, List<VacationTypeSettingModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.EditVacationType,
                body: model, key: null);
        }
        /// <summary>
        /// Single-row counterpart of EditVacationType: the byte key names the record in the route
        /// and the model carries the new values.
        /// </summary>
        public async Task<WebApiResponse<VacationTypeSettingModel>> EditVacationTypeSingle(VacationTypeSettingModel model, byte key)
        {
            return await this._integrationManager.Put<VacationTypeSettingModel, VacationTypeSettingModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.EditSingleVacationType,
                body: model,
                key: key);
        }
        #endregion

        #region ResignationReason
        /// <summary>
        /// Reads the resignation reason list. The same ResignationReason endpoint is used for
        /// reading and saving, and only the HTTP verb tells the two apart.
        /// </summary>
        public async Task<WebApiResponse<IList<ResignationReasonModel>>> GetResignationReasonList()
        {
            return await this._integrationManager.Get<IList<ResignationReasonModel>>(
              client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
              endpoint: ApiEndPoints.ResignationReason);
        }
        /// <summary>
        /// Saves the edited reason list with a PUT and a null key, matching the bulk pattern of
        /// EditVacationType.
        /// </summary>
        public async Task<WebApiResponse<List<ResignationReasonModel>>> EditResignationReason(List<ResignationReasonModel> model)
        {
            return await this._integrationManager.Put<List<ResignationReasonModel>, List<ResignationReasonModel>>(
               client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
               endpoint: ApiEndPoints.ResignationReason,
               body: model, key: null);
        }
        #endregion

        #region TimeCheckInOutPureData

        /// <summary>
        /// Searches raw check-in/out attendance rows by section, employee and an optional date
        /// range, and returns them for editing.
        /// </summary>
        public async Task<WebApiResponse<List<TimeCheckInOutPureDataModel>>> GetSearchChangeInOutAttendance(string sectionCode, int employeeCode, DateTime? srchFromDate, DateTime? srchToDate)
        {
            // Each date is formatted with the class's shared _dateTimeFormat only when it has a
            // value. An unset date stays null, so an unset from-date still sends the
            // "srchFromDate" entry, with a null value.
            string srchFromDateStr = null;
            if (srchFromDate.HasValue) srchFromDateStr = srchFromDate.Value.ToString(_dateTimeFormat);

            string srcToDateStr = null;
            if (srchToDate.HasValue) srcToDateStr = srchToDate.Value.ToString(_dateTimeFormat);

            // The four names must match the endpoint's parameter names exactly. employeeCode is a
            // non-nullable int, so it is always sent, even when it is 0.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode },
                { "sectionCode", sectionCode },
                { "srchFromDate", srchFromDateStr },
                { "srchToDate", srcToDateStr }
            };
            // The dictionary goes as the key argument, the same way GetVacationTypeInfo sends its
            // single id.
            return await this._integrationManager.Get<List<TimeCheckInOutPureDataModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetTimeCheckInOutPureData,
                key: parameters);
        }

        /// <summary>
        /// Saves changed attendance rows with a POST and returns a bool result from the service
        /// rather than the saved rows.
        /// </summary>
        public async Task<WebApiResponse<bool>> UpdateTimeCheckInOutPureData(List<TimeCheckInOutPureDataModel> listModel)
        {
            return await this._integrationManager.Post<List<TimeCheckInOutPureDataModel>, bool>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.UpdateTimeCheckInOutPureData,
                body: listModel);
        }

        #endregion
        /// <summary>
        /// Loads the data needed before an employee's finger-area signature can be saved. The
        /// untyped key is passed to the integration manager unchanged.
        /// </summary>
        public async Task<WebApiResponse<PrepareForFingerAreaEmployeeSignatureSaveModel>> GetFingerAreaEmployeeRequest(object key)
        {
            return await this._integrationManager.Get<PrepareForFingerAreaEmployeeSignatureSaveModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetPrepareForFingerAreaEmployeeSignatureSave,
                key: key);
        }

        #region EmployeeFollowRequest

        /// <summary>
        /// The visa, air ticket and salary advance searches below all POST the same
        /// EmployeeFollowRequestSearch shape and differ only in endpoint and result row type.
        /// </summary>
        public async Task<WebApiResponse<List<FollowRequestVisaOutPutGridModel>>> GetSearchEmployeeVisa(EmployeeFollowRequestSearch searchModel)
        {
            return await this._integrationManager.Post<EmployeeFollowRequestSearch, List<FollowRequestVisaOutPutGridModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetFollowRequesteVisaSearch,
                body: searchModel);
        }
        public async Task<WebApiResponse<List<FollowRequestAirTicketOutPutGridModel>>> GetSearchEmployeeAirTicket(EmployeeFollowRequestSearch searchModel)
        {
            return await this._integrationManager.Post<EmployeeFollowRequestSearch, List<FollowRequestAirTicketOutPutGridModel> >(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetFollowRequesteAirTicketSearch,
                body: searchModel);
        }
        public async Task<WebApiResponse<List<FollowRequestSalaryAdvanceOutPutGridModel>>> GetSearchEmployeeSalaryAdvance(EmployeeFollowRequestSearch searchModel)
        {
            return await this._integrationManager.Post<EmployeeFollowRequestSearch, List<FollowRequestSalaryAdvanceOutPutGridModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetFollowRequesteSalaryAdvanceSearch,
                body: searchModel);
        }
        /// <summary>
        /// Unlike the employee-specific searches, this one returns a PagingResult, so paging data
        /// comes back alongside the rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FollowRequestOutPutGridModel>>> GetSearchFollowRequest(FollowRequestSearch searchModel)
        {
            return await this._integrationManager.Post<FollowRequestSearch, PagingResult<FollowRequestOutPutGridModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetFollowRequestSearch,
                body: searchModel);
        }
        /// <summary>
        /// The FollowRequest endpoint serves GET, POST, PUT and DELETE. The verb chosen by each
        /// method below picks the operation.
        /// </summary>
        public async Task<WebApiResponse<FollowRequestModel>> GetFollowRequest(object key)
        {
            return await this._integrationManager.Get<FollowRequestModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.FollowRequest,
                key: key);
        }
        /// <summary>
        /// Creates a follow request with a POST and returns the model echoed back by the service.
        /// </summary>
        public async Task<WebApiResponse<FollowRequestModel>> AddFollowRequest(FollowRequestModel model)
        {
            return await this._integrationManager.Post<FollowRequestModel, FollowRequestModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.FollowRequest,
                body: model);
        }
        /// <summary>
        /// The route key is taken from model.FollowRequestCode, so the model's code decides which
        /// record the PUT updates.
        /// </summary>
        public async Task<WebApiResponse<FollowRequestModel>> EditFollowRequest(FollowRequestModel model, object key)
        {
            return await this._integrationManager.Put<FollowRequestModel, FollowRequestModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.FollowRequest,
                body: model, key: model.FollowRequestCode);
        }
        /// <summary>
        /// Deletes by key with a DELETE and returns the service's bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveFollowRequest(object key)
        {
            return await this._integrationManager.Delete<bool>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.FollowRequest,
                key: key);
        }
        /// <summary>
        /// Adds the visa part of a follow request. This call and the two that follow return an int
        /// from the service instead of a model.
        /// </summary>
        public async Task<WebApiResponse<int>> AddFollowRequestVisa(FollowRequestVisaModel model)
        {
            return await this._integrationManager.Post<FollowRequestVisaModel, int>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.AddFollowRequestVisa,
                body: model);
        }
        public async Task<WebApiResponse<int>> AddFollowRequestAirTicket(FollowRequestAirTicketModel model)
        {
            return await this._integrationManager.Post<FollowRequestAirTicketModel, int>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.AddFollowRequestAirTicket,
                body: model);
        }
        public async Task<WebApiResponse<int>> AddFollowRequestSalaryAdvance(FollowRequestSalaryAdvanceModel model)
        {
            return await this._integrationManager.Post<FollowRequestSalaryAdvanceModel, int>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.AddFollowRequestSalaryAdvance,
                body: model);
        }
        /// <summary>
        /// Closes a follow request by POSTing a dedicated close model to its own endpoint rather
        /// than going through the shared FollowRequest endpoint.
        /// </summary>
        public async Task<WebApiResponse<int>> CloseFollowRequest(CloseFollowRequestModel model)
        {
            return await this._integrationManager.Post<CloseFollowRequestModel, int>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.CloseFollowRequest,
                body: model);
        }
        /// <summary>
        /// Loads the data needed before a salary advance signature can be saved, in the same way
        /// GetFingerAreaEmployeeRequest does for finger areas.
        /// </summary>
        public async Task<WebApiResponse<PrepareForSalaryAdvanceSignatureSaveModel>> GetSalaryAdvanceRequest(object key)
        {
            return await this._integrationManager.Get<PrepareForSalaryAdvanceSignatureSaveModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetPrepareForSalaryAdvanceSignatureSave,
                key: key);
        }
        /// <summary>
        /// Returns signature rows for a salary advance by int id, using the
        /// GeFollowRequestsSignatures endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetSalaryAdvanceRequestsSignatures(int id)
        {
            return await this._integrationManager.Get<List<ApiMasterRequestsSignatureModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GeFollowRequestsSignatures,
                key: id);
        }

        #endregion

        #region RequestTypeClosingException
        /// <summary>
        /// The RequestTypeClosingException endpoint serves single GET, add (POST) and remove
        /// (DELETE). The list search has its own endpoint.
        /// </summary>
        public async Task<WebApiResponse<RequestTypeClosingExceptionModel>> GetRequestTypeClosingException(object key)
        {
            return await this._integrationManager.Get<RequestTypeClosingExceptionModel>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.RequestTypeClosingException,
                key: key);
        }
        /// <summary>
        /// The body's generic type is QuickSearchModel, so for this call to compile, RequestSearch
        /// must convert to QuickSearchModel, and the request is sent as that type.
        /// </summary>
        public async Task<WebApiResponse<List<RequestTypeClosingExceptionModel>>> GetRequestTypeClosingException_Read(RequestSearch search)
        {
            return await this._integrationManager.Post<QuickSearchModel, List<RequestTypeClosingExceptionModel>>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.GetRequestTypeClosingExceptionSearch,
                body: search);
        }
        /// <summary>
        /// Adds closing exceptions as one list DTO in a single POST and returns the DTO as the
        /// service sends it back.
        /// </summary>
        public async Task<WebApiResponse<RequestTypeClosingExceptionListModelDto>> AddRequestTypeClosingException(RequestTypeClosingExceptionListModelDto dto)
        {
            return await this._integrationManager.Post<RequestTypeClosingExceptionListModelDto, RequestTypeClosingExceptionListModelDto>(
                client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                endpoint: ApiEndPoints.RequestTypeClosingException,
                body: dto);
        }
        /// <summary>
        /// Removes one closing exception by key with a DELETE and returns the service's bool
        /// result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveRequestTypeClosingException(object key)
        {
            return await this._integrationManager.Delete<bool>(
               client: ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
               endpoint: ApiEndPoints.RequestTypeClosingException,
               key: key);
        }
        #endregion

    }

}
