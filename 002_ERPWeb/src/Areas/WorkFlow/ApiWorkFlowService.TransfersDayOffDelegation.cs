/*
 * Wraps the Workflow web API for several kinds of request: transfers raised by a department,
 * client transfer requests, task force requests, new-employee requests, day-off change requests
 * and one employee delegation lookup. Every method resolves the Workflow API client from
 * CommonHelper.CurrentUser on each call and passes it to the shared _integrationManager, along
 * with an ApiEndPoints constant and a body, a single key or a dictionary of named parameters. The
 * WebApiResponse that comes back is returned unchanged. No state is kept between calls and no call
 * order is required, but every call needs a current user with a Workflow client. Nothing is
 * validated or caught here, so an exception from the client lookup or the HTTP call reaches the
 * caller.
 */
#nullable disable
using ERPWeb.Helper;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.ClientRequestsDto;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Models.Common;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region Dep Transfer Request

        /// <summary>
        /// Creates a department transfer request by POSTing the whole model as the body. Add, edit
        /// and remove in this region share ApiEndPoints.TransferRequestFromDepartment and differ
        /// only in the HTTP verb, so changing that constant moves all three together.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddTransferRequestFromDepartment(ApiMasterRequestsModel model)
        {
            // The client is read from the current user on every call rather than held in a field,
            // so a change of the current user's client takes effect on the next request.
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.TransferRequestFromDepartment, body: model);
        }

        /// <summary>
        /// Updates a department transfer request with PUT. The key sent with the request is
        /// model.MasterRequestCode, so the model must already carry the code of the request it
        /// updates.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditTransferRequestFromDepartment(ApiMasterRequestsModel model, object key)
        {
            // The body and the key both come from the same model, so the code in the URL and the
            // code inside the body always match.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.TransferRequestFromDepartment, body: model, key: model.MasterRequestCode);
        }
        /// <summary>
        /// Fetches one department transfer request through its own WithOutSig endpoint. Because key
        /// is typed object, an int, a string or a dictionary all compile, and the integration
        /// manager decides how the key is placed on the request.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTransferRequestFromDepartmentWithOutSigById(object key)
        {
            // Single-line form of the same Get call that the GetDetails method below makes against
            // a different endpoint.
            return await _integrationManager.Get<ApiMasterRequestsModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetTransferRequestFromDepartmentWithOutSigById, key: key);
        }

        /// <summary>
        /// Deletes by key on the shared department transfer endpoint. The bool is whatever the API
        /// answers; a failed HTTP call is not turned into false here.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTransferRequestFromDepartment(object key)
        {
            return await _integrationManager.Delete<bool>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.TransferRequestFromDepartment, key: key);
        }

        /// <summary>
        /// Reads a department transfer by numeric id from the GetDetails endpoint. This differs
        /// from the WithOutSig lookup above, which takes an object key.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTransferRequestFromDepartmentDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
            endpoint: ApiEndPoints.TransferRequestFromDepartmentGetDetails, key: id);
        }
        /// <summary>
        /// Returns the condition list of one master request. The code is sent as a single bare key,
        /// not as a named parameter.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.WorkFlow.MasterRequestsConditionModel>>> GetRequestsConditionById(int masterRequestCode)
        {
            return await _integrationManager.Get<IList<Models.WorkFlow.MasterRequestsConditionModel>>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
            endpoint: ApiEndPoints.GetRequestsConditionById, key: masterRequestCode);
        }

        /// <summary>
        /// Looks up conditions for a position, optionally narrowed by a master request code that
        /// may be null.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.WorkFlow.MasterRequestsConditionModel>>> GetPositionConditionRead(string positionCode, int? masterRequestCode)
        {
            // Keys are built with nameof, so the names sent are "positionCode" and
            // "masterRequestCode"; renaming a parameter renames what the API receives. For
            // example, positionCode "P7" with masterRequestCode null gives {positionCode: "P7",
            // masterRequestCode: null}. The null entry stays in the dictionary, and the
            // integration manager decides how it is sent.
            Dictionary<string, object> queryParameters = new Dictionary<string, object>
            {
                {nameof(positionCode), positionCode},
                {nameof(masterRequestCode), masterRequestCode},
            };

            // The dictionary goes in the key slot rather than as a body, since a GET here carries
            // no body.
            return await _integrationManager.Get<IList<Models.WorkFlow.MasterRequestsConditionModel>>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetPositionConditionRead, key: queryParameters);
        }
        /// <summary>
        /// Fetches a master request model for one employee and one request type, sending both as
        /// named parameters.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetRequestDataEmpInfoAndTrack(int employeeCode, int requestTypeId)
        {
            // With employeeCode 1024 and requestTypeId 3, the dictionary is {employeeCode: 1024,
            // requestTypeId: 3}. Both ints are boxed to object as the dictionary's value type
            // requires.
            Dictionary<string, object> queryParameters = new Dictionary<string, object>
            {
                {nameof(employeeCode), employeeCode},
                {nameof(requestTypeId), requestTypeId},
            };
            // The response is deserialized into the same ApiMasterRequestsModel used by the
            // department transfer methods above.
            return await _integrationManager.Get<ApiMasterRequestsModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetRequestDataEmpInfoAndTrack, key: queryParameters);
        }

        /// <summary>
        /// Takes neither key nor body. The transfer reasons are read into PromotionReasonModel, so
        /// the API's reason items must fit that type's shape.
        /// </summary>
        public async Task<WebApiResponse<List<PromotionReasonModel>>> GetTransferReasons()
        {
            return await _integrationManager.Get<List<PromotionReasonModel>>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetTransferReasons);
        }
        #endregion

        #region Agreed Transfer Request

        /// <summary>
        /// Searches client transfer requests with POST, sending the RequestSearch criteria as the
        /// body rather than as URL parameters. It returns a plain list, whereas the day-off search
        /// further down returns a PagingResult.
        /// </summary>
        public async Task<WebApiResponse<List<ApiClientMasterRequestsModel>>> GetSearchClientTransferRequest(Models.WorkFlow.RequestSearch searchModel) =>
            await _integrationManager.Post<Models.WorkFlow.RequestSearch, List<ApiClientMasterRequestsModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.SearchClientTransferRequest,
                body: searchModel
            );

        /// <summary>
        /// Fetches one client transfer request by key from the endpoint that add, edit and remove
        /// in this region also use.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsModel>> GetClientTransferRequest(object key) =>
            await _integrationManager.Get<ApiClientMasterRequestsModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTransferRequest,
                key: key
            );

        /// <summary>
        /// Creates a client transfer request; the response is the same
        /// MasterRequestPostResponseModel that the department add returns.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddClientTransferRequest(ApiClientMasterRequestsModel model) =>
            await _integrationManager.Post<ApiClientMasterRequestsModel, MasterRequestPostResponseModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTransferRequest,
                body: model

            );

        /// <summary>
        /// Updates with PUT; the key comes from model.MasterRequestCode, so the model must hold the
        /// code of an existing request.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditClientTransferRequest(ApiClientMasterRequestsModel model, object key) =>
            await _integrationManager.Put<ApiClientMasterRequestsModel, MasterRequestPostResponseModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTransferRequest,
                body: model,
                key: model.MasterRequestCode
            );

        /// <summary>
        /// Deletes by key on ApiEndPoints.ClientTransferRequest and returns the API's bool as is.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveClientTransferRequest(object key) =>
            await _integrationManager.Delete<bool>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTransferRequest,
                key: key
            );

        /// <summary>
        /// Reads a client transfer by int id from a separate GetDetails endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsModel>> GetClientTransferRequestDetails(int id) =>
            await _integrationManager.Get<ApiClientMasterRequestsModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTransferRequestGetDetails,
                key: id
            );
        /// <summary>
        /// Object-key lookup against the WithOutSig endpoint, parallel to the department version
        /// above.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsModel>> GetClientTransferRequestWithOutSigById(object key) =>
           await _integrationManager.Get<ApiClientMasterRequestsModel>
           (
               client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
               endpoint: ApiEndPoints.GetClientTransferRequestWithOutSigById,
               key: key
           );
        /// <summary>
        /// Cancels a client request by POSTing the whole model. The response is typed as a list of
        /// EmployeeModel, so callers receive employee records rather than a success flag.
        /// </summary>
        public async Task<WebApiResponse<List<Models.Personal.EmployeeModel>>> CancelClientRequest(ApiClientMasterRequestsModel model) =>
            await _integrationManager.Post<ApiClientMasterRequestsModel, List<Models.Personal.EmployeeModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.CancelClientMasterRequest,
                body: model
            );

        /// <summary>
        /// Lists signatures for the search criteria, using POST with the RequestSearch as the body,
        /// the same pattern as the searches.
        /// </summary>
        public async Task<WebApiResponse<List<ApiClientMasterRequestsSignatureModel>>> GetClientRequestSignaturesByUser(Models.WorkFlow.RequestSearch searchModel) =>
            await _integrationManager.Post<Models.WorkFlow.RequestSearch, List<ApiClientMasterRequestsSignatureModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetClientMasterRequestSignaturesByUser,
                body: searchModel
            );

        /// <summary>
        /// Saves one signature; the int the API returns is handed back without being interpreted
        /// here.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveClientMasterRequestSignature(ApiClientMasterRequestsSignatureModel Model) =>
            await _integrationManager.Post<ApiClientMasterRequestsSignatureModel, int>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.SaveClientMasterSignature,
                body: Model
            );

        /// <summary>
        /// Gets a single signature by its int id.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsSignatureModel>> GetClientMasterRequestsSignaturesById(int id) =>
            await _integrationManager.Get<ApiClientMasterRequestsSignatureModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetClientRequestSignatureById,
                key: id
            );

        /// <summary>
        /// Same int-id key shape as the single-signature lookup, but a different endpoint and a
        /// list result.
        /// </summary>
        public async Task<WebApiResponse<List<ApiClientMasterRequestsSignatureModel>>> GetClientMasterRequestsSignatures(int id) =>
            await _integrationManager.Get<List<ApiClientMasterRequestsSignatureModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetClientMasterRequestsSignatures,
                key: id
            );

        /// <summary>
        /// Asks whether any signature has been completed on a client master request.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckClientHaveAnySignatureDone(int masterRequestCode)
        {
            // The variable is named Dictionary, which is legal because the type is only ever used
            // with its generic arguments. Its one entry is named masterRequestCode through nameof.
            Dictionary<string, object> Dictionary = new Dictionary<string, object>
            {
                {nameof(masterRequestCode), masterRequestCode},
            };
            // A bool GET; the parameter goes in as a named entry, not as a bare key.
            return await _integrationManager.Get<bool>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.CheckClientMasterRequestHaveAnySignatureDone,
                key: Dictionary
            );
        }

        #endregion

        #region TaskForce

        /// <summary>
        /// Task force methods reuse the client transfer models and verbs, and only the endpoint
        /// constants differ, so a change to ApiClientMasterRequestsModel affects both groups. This
        /// search POSTs the criteria and returns an unpaged list.
        /// </summary>
        public async Task<WebApiResponse<List<ApiClientMasterRequestsModel>>> GetSearchClientTaskForceRequest(Models.WorkFlow.RequestSearch searchModel) =>
            await _integrationManager.Post<Models.WorkFlow.RequestSearch, List<ApiClientMasterRequestsModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.SearchClientTaskForceRequest,
                body: searchModel
            );

        /// <summary>
        /// Fetches one task force request by key from ApiEndPoints.ClientTaskForceRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsModel>> GetClientTaskForceRequest(object key) =>
            await _integrationManager.Get<ApiClientMasterRequestsModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTaskForceRequest,
                key: key
            );

        /// <summary>
        /// Creates a task force request with POST and returns a MasterRequestPostResponseModel.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddClientTaskForceRequest(ApiClientMasterRequestsModel model) =>
            await _integrationManager.Post<ApiClientMasterRequestsModel, MasterRequestPostResponseModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTaskForceRequest,
                body: model

            );

        /// <summary>
        /// Updates with PUT; as in the transfer edits, the key is model.MasterRequestCode, so the
        /// model needs the existing code.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditClientTaskForceRequest(ApiClientMasterRequestsModel model, object key) =>
            await _integrationManager.Put<ApiClientMasterRequestsModel, MasterRequestPostResponseModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTaskForceRequest,
                body: model,
                key: model.MasterRequestCode
            );

        /// <summary>
        /// Deletes by key and returns the API's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveClientTaskForceRequest(object key) =>
            await _integrationManager.Delete<bool>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTaskForceRequest,
                key: key
            );

        /// <summary>
        /// Reads task force details by int id.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsModel>> GetClientTaskForceRequestDetails(int id) =>
            await _integrationManager.Get<ApiClientMasterRequestsModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ClientTaskForceRequestGetDetails,
                key: id
            );
        /// <summary>
        /// Object-key lookup on the task force WithOutSig endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiClientMasterRequestsModel>> GetClientTaskForceRequestWithOutSigById(object key) =>
           await _integrationManager.Get<ApiClientMasterRequestsModel>
           (
               client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
               endpoint: ApiEndPoints.GetClientTaskForceRequestWithOutSigById,
               key: key
           );
        #endregion

        #region New Employees requests
        /// <summary>
        /// Cancels a new-employee request with a POST that has no body. The id travels only in the
        /// key dictionary, under the name "id", and the int result is returned as is.
        /// </summary>
        public async Task<WebApiResponse<int>> CancelNewEmployeesRequest(int id)
        {
            // Built with nameof, so the entry is named "id"; renaming the parameter changes the
            // name the API receives.
            var requestParameter = new Dictionary<string, object>
            {
                { nameof(id),  id }
            };

            // Both generic arguments are given, so the body type is object, and a null cast to
            // object fills the body slot.
            return await _integrationManager.Post<object, int>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.cancelNewEmployeeRequest,
                body: (object)null,
                key: requestParameter
            );
        }
        /// <summary>
        /// Lists new-employee request signatures for the search criteria, sent as a POST body.
        /// </summary>
        public async Task<WebApiResponse<List<Models.WorkFlow.NewEmployeesRequestSignatureGridModel>>> GetNewEmployeesRequestSignaturesByUser(Models.WorkFlow.RequestSearch searchModel) =>
            await _integrationManager.Post<Models.WorkFlow.RequestSearch, List<Models.WorkFlow.NewEmployeesRequestSignatureGridModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetNewEmployeesRequestSignaturesSignaturesByUser,
                body: searchModel
            );

        /// <summary>
        /// Saves a new-employee request signature and returns the API's int unchanged.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveNewEmployeesRequestSignature(Models.WorkFlow.NewEmployeesRequestSignatureModel Model) =>
            await _integrationManager.Post<Models.WorkFlow.NewEmployeesRequestSignatureModel, int>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.SaveNewEmployeesRequestSignature,
                body: Model
            );

        /// <summary>
        /// Gets one new-employee request signature by int id.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.NewEmployeesRequestSignatureModel>> GetNewEmployeesRequestsSignaturesById(int id) =>
            await _integrationManager.Get<Models.WorkFlow.NewEmployeesRequestSignatureModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetNewEmployeesRequestsSignaturesById,
                key: id
            );

        /// <summary>
        /// Returns every new-employee request signature the API gives for the int id, as a list.
        /// </summary>
        public async Task<WebApiResponse<List<Models.WorkFlow.NewEmployeesRequestSignatureModel>>> GetNewEmployeesRequestsSignatures(int id) =>
            await _integrationManager.Get<List<Models.WorkFlow.NewEmployeesRequestSignatureModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetNewEmployeesRequestSignatures,
                key: id
            );

        /// <summary>
        /// Checks whether any signature has been completed, using the masterRequestCode name.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckNewEmployeesHaveAnySignatureDone(int masterRequestCode)
        {
            // The single entry is named masterRequestCode through nameof, the same shape the
            // client check above builds.
            Dictionary<string, object> Dictionary = new Dictionary<string, object>
            {
                { nameof(masterRequestCode), masterRequestCode },
            };
            // Points at ApiEndPoints.CheckClientMasterRequestHaveAnySignatureDone, the same
            // endpoint and parameter shape as CheckClientHaveAnySignatureDone.
            return await _integrationManager.Get<bool>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.CheckClientMasterRequestHaveAnySignatureDone,
                key: Dictionary
            );
        }
        #endregion

        #region Change Day Off API
        /// <summary>
        /// Day-off search POSTs the criteria and returns a PagingResult, so the paging values in
        /// RequestSearch shape the result, unlike the list searches above.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<Models.WorkFlow.ChangeDayOffRequestGridModel>>> GetSearchChangeDayoffRequest(Models.WorkFlow.RequestSearch searchModel) =>
             await _integrationManager.Post<Models.WorkFlow.RequestSearch, PagingResult<Models.WorkFlow.ChangeDayOffRequestGridModel>>
             (
                 client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                 endpoint: ApiEndPoints.SearchChangeDayOffRequest,
                 body: searchModel
             );
        /// <summary>
        /// Reads day-off change details by a long id, where the other details methods take an int.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ChangeDayoffRequestModel>> ChangeDayoffRequestGetDetails(long id)
        {
            // The long id goes in as a single bare key on the details endpoint.
            return await _integrationManager.Get<Models.WorkFlow.ChangeDayoffRequestModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ChangeDayOffRequestDetails, key: id);
        }
        /// <summary>
        /// Fetches one day-off change request by an object key from the endpoint shared with add,
        /// edit and remove.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ChangeDayoffRequestModel>> GetChangeDayoffRequest(object key)
        {
            // Uses ApiEndPoints.ChangeDayOffRequest, the same constant as the three write methods
            // below.
            return await _integrationManager.Get<Models.WorkFlow.ChangeDayoffRequestModel>(client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ChangeDayOffRequest, key: key);
        }

        /// <summary>
        /// Creates a day-off change request. The response is a ChangeDayoffRequestModel, not the
        /// MasterRequestPostResponseModel that the transfer adds return.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ChangeDayoffRequestModel>> AddChangeDayoffRequest(Models.WorkFlow.ChangeDayoffRequestModel model) =>
            await _integrationManager.Post<Models.WorkFlow.ChangeDayoffRequestModel, Models.WorkFlow.ChangeDayoffRequestModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ChangeDayOffRequest,
                body: model
            );

        /// <summary>
        /// Updates with PUT keyed by model.ChangeDayoffRequestId, so the model must carry the id of
        /// the request it changes.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ChangeDayoffRequestModel>> EditChangeDayoffRequest(Models.WorkFlow.ChangeDayoffRequestModel model, object key) =>
            await _integrationManager.Put<Models.WorkFlow.ChangeDayoffRequestModel, Models.WorkFlow.ChangeDayoffRequestModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ChangeDayOffRequest,
                body: model,
                key: model.ChangeDayoffRequestId
            );

        /// <summary>
        /// Deletes a day-off change request by key and returns the API's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveChangeDayoffRequest(object key) =>
            await _integrationManager.Delete<bool>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.ChangeDayOffRequest,
                key: key
            );
        /// <summary>
        /// Object-key lookup on the day-off WithOutSig endpoint.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ChangeDayoffRequestModel>> GetChangeDayoffRequestWithOutSigById(object key) =>
            await _integrationManager.Get<Models.WorkFlow.ChangeDayoffRequestModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetChangeDayOffRequestWithOutSigById,
                key: key
            );

        /// <summary>
        /// Cancels a day-off change request by sending its id as a named parameter on a GET, and
        /// returns the API's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelChangeDayOffRequest(long id)
        {
            // The long id is boxed into the dictionary under the name "id" taken from nameof.
            Dictionary<string, object> Dictionary = new Dictionary<string, object>
            {
                { nameof(id), id },
            };
            // Goes through _integrationManager.Get with the dictionary as its key, the same way
            // the signature checks do.
            return await _integrationManager.Get<bool>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.CancelChangeDayOffRequest,
                key: Dictionary
            );
        }

        /// <summary>
        /// Lists day-off change signatures for the search criteria, sent as a POST body.
        /// </summary>
        public async Task<WebApiResponse<List<Models.WorkFlow.ChangeDayoffRequestSignatureGridModel>>> GetChangeDayOffRequestSignaturesByUser(Models.WorkFlow.RequestSearch searchModel) =>
            await _integrationManager.Post<Models.WorkFlow.RequestSearch, List<Models.WorkFlow.ChangeDayoffRequestSignatureGridModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetChangeDayOffRequestSignaturesByUser,
                body: searchModel
            );

        /// <summary>
        /// Saves a day-off change signature and returns the API's int unchanged.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveChangeDayOffRequestSignature(Models.WorkFlow.ChangeDayoffRequestSignatureModel Model) =>
            await _integrationManager.Post<Models.WorkFlow.ChangeDayoffRequestSignatureModel, int>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.SaveChangeDayOffRequestSignature,
                body: Model
            );

        /// <summary>
        /// Looks up one signature by an int id, while the list method below takes a long.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ChangeDayoffRequestSignatureModel>> GetChangeDayOffRequestSignaturesById(int id) =>
            await _integrationManager.Get<Models.WorkFlow.ChangeDayoffRequestSignatureModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetChangeDayOffRequestsSignaturesById,
                key: id
            );

        /// <summary>
        /// Returns the signatures for a long id as a list, passed as a bare key.
        /// </summary>
        public async Task<WebApiResponse<List<Models.WorkFlow.ChangeDayoffRequestSignatureModel>>> GetChangeDayOffRequestsSignatures(long id) =>
            await _integrationManager.Get<List<Models.WorkFlow.ChangeDayoffRequestSignatureModel>>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.GetChangeDayOffRequestSignatures,
                key: id
            );
        #endregion
        #region EmployeeDelegation
        /// <summary>
        /// Fetches an employee delegation request by key and reads it into ApiMasterRequestsModel,
        /// the same type the department transfer methods return.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetEmployeeDelegationRequest(object key) =>
            await _integrationManager.Get<ApiMasterRequestsModel>
            (
                client: CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow),
                endpoint: ApiEndPoints.EmployeeDelegationRequest,
                key: key
            );
        #endregion
    }
}
