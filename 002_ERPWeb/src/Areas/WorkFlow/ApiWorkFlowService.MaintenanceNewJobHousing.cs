/*
 * Gives the web front end typed calls to the ERP service for several kinds of workflow request:
 * vehicle, maintenance, general, new job, employee data change, new employees, employee housing
 * and department transfer, plus a signature check. Each method gets the ERP base address from the
 * current user's client with GetApiByKey(ClientApi.ERP), picks an ApiEndPoints entry and passes
 * both to _integrationManager, then awaits and returns its WebApiResponse unchanged. Searches POST
 * a RequestSearch body and get back a PagingResult of grid rows. Reads GET by key or by id,
 * creates POST the model, edits PUT it using a code held inside the model, and removals DELETE by
 * key. The only state here is the shared _integrationManager field, so any ordering between calls,
 * such as creating a request before editing it, is left to the caller and the server.
 */
using Models.Common;
using Models.ERP;
using Models.Logging;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Helper;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {

        #region Vehicle Request
        /// <summary>
        /// Reads a vehicle request through its own WithOutSig endpoint and returns the same
        /// ApiMasterRequestsModel shape that the other request kinds use. The key is passed through
        /// untouched, so its type and format are whatever that endpoint expects.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetVehicleWithOutSigById(object key)
        {
            // The client lookup runs on every call rather than being cached, so the target address
            // follows whichever user CommonHelper.CurrentUser returns when the method runs.
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetVehicleWithOutSigById, key);
        }
        #endregion

        #region MaintenancesRequests
        /// <summary>
        /// Sends the search criteria as a POST body rather than as query values. The reply wraps
        /// MaintenancesRequestGridModel rows in a PagingResult.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<MaintenancesRequestGridModel>>> GetSearchMaintenanceRequest(RequestSearch searchModel)
        {
            return await _integrationManager
                .Post<RequestSearch, PagingResult<MaintenancesRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchMaintenanceRequest, searchModel);
        }

        /// <summary>
        /// The maintenance get, add, edit and remove calls share ApiEndPoints.MaintenanceRequest
        /// and differ only by HTTP verb, so changing that endpoint entry moves all four at once.
        /// This one is the GET by key.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMaintenanceRequest(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaintenanceRequest, key);
        }

        /// <summary>
        /// Creates a maintenance request by POSTing the whole model. The server's
        /// MasterRequestPostResponseModel comes back wrapped in WebApiResponse.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddMaintenanceRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager
                .Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaintenanceRequest, model);
        }
        /// <summary>
        /// The PUT is addressed by model.MasterRequestCode rather than by key, so the model must
        /// already hold the code of the maintenance request being changed.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditMaintenanceRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager
                .Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaintenanceRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Returns the same model type as GetMaintenanceRequest but fetches it from the separate
        /// WithOutSig endpoint. The two methods differ only in the endpoint entry, so any
        /// difference in content comes from the server.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMaintenanceRequestWithOutSigById(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMaintenanceRequestWithOutSigById, key);
        }

        /// <summary>
        /// Deletes by key on the shared MaintenanceRequest endpoint and returns the server's bool
        /// inside WebApiResponse. The method adds no checks of its own, so the caller sees whatever
        /// the integration manager does on failure.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMaintenanceRequest(object key)
        {
            return await _integrationManager
                .Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaintenanceRequest, key);
        }

        /// <summary>
        /// Unlike the getters keyed by object, the details lookup takes an int id and uses a
        /// dedicated details endpoint, yet it returns the same model type.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMaintenanceRequestDetails(int id)
        {
            return await _integrationManager
                  .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaintenanceRequestGetDetails, id);
        }

        #endregion

        #region General Requests
        /// <summary>
        /// Searches general requests with the same POST-with-criteria pattern as the maintenance
        /// search and returns pages of GeneralRequestOutPutGridModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<GeneralRequestOutPutGridModel>>> GetSearchGeneralRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<GeneralRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchGeneralRequest, searchModel);
        }

        /// <summary>
        /// Does a GET by key on ApiEndPoints.GeneralRequest, the entry that add, edit and remove
        /// also use for general requests.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetGeneralRequest(object key)
        {
            return await _integrationManager
                    .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GeneralRequest, key);
        }

        /// <summary>
        /// POSTs the full model as a new general request. The reply type matches the one the other
        /// master request kinds return on create.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddGeneralRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager
                .Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GeneralRequest, model);
        }
        /// <summary>
        /// The PUT is addressed by model.MasterRequestCode. The key argument plays no part in the
        /// call, so the model must hold the request's code.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditGeneralRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager
                .Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GeneralRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Does a DELETE by key on the general request endpoint and takes the bool result from the
        /// server reply as is.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveGeneralRequest(object key)
        {
            return await _integrationManager
                .Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GeneralRequest, key);
        }
        /// <summary>
        /// Gets details by int id from the general request details endpoint, in the same way as
        /// GetMaintenanceRequestDetails.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetGeneralRequestDetails(int id)
        {
            return await _integrationManager
                   .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GeneralRequestGetDetails, id);
        }
        /// <summary>
        /// The WithOutSig read for general requests goes to its own endpoint entry rather than to
        /// GeneralRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetGeneralWithOutSigById(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetGeneralWithOutSigById, key);
        }

        #endregion

        #region New Job Requests
        /// <summary>
        /// Searches new job requests, and the rows come back as pages of
        /// WfNewJobRequestOutPutGridModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<WfNewJobRequestOutPutGridModel>>> GetSearchNewJobRequest(RequestSearch searchModel)
        {
            return await _integrationManager
                .Post<RequestSearch, PagingResult<WfNewJobRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchNewJobRequest, searchModel);
        }
        /// <summary>
        /// Gets new job request details by int id. Its name puts the verb after the request kind,
        /// unlike the Get...Details methods in the other regions, but the call pattern is the same.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> NewJobRequestGetDetails(int id)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewJobRequestGetDetails, id);
        }

        /// <summary>
        /// Reads by key through ApiEndPoints.GetById, not through the ApiEndPoints.NewJobRequest
        /// entry that add, edit and remove use, so changing the new job endpoint does not change
        /// this read.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetNewJobRequest(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetById, key);
        }

        /// <summary>
        /// POSTs a new job request to ApiEndPoints.NewJobRequest and returns the same response type
        /// as the other master request creates.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddNewJobRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager
                .Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewJobRequest, model);
        }
        /// <summary>
        /// As in the other master request edits, the PUT targets model.MasterRequestCode, so the
        /// key argument does not decide which new job request is updated.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditNewJobRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager
                .Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewJobRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Does a DELETE by key on ApiEndPoints.NewJobRequest, the same entry used for create and
        /// edit.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveNewJobRequest(object key)
        {
            return await _integrationManager
                .Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewJobRequest, key);
        }

        /// <summary>
        /// The code is sent as a named value built with nameof, so its name is the literal text
        /// masterRequestCode, and renaming the method parameter would also rename what the server
        /// receives. The value is nullable and goes into the dictionary even when it is null.
        /// </summary>
        public async Task<WebApiResponse<IList<NewJobRequestConditionModel>>> GetNewJobCondition(int? masterRequestCode)
        {
            return await _integrationManager
                .Get<IList<NewJobRequestConditionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                    ApiEndPoints.GetNewJobCondition, new Dictionary<string, object> { { nameof(masterRequestCode), masterRequestCode } });
        }

        #endregion

        #region ChangeEmployeeData Request

        /// <summary>
        /// Searches employee data change requests and returns pages of
        /// ChangeEmployeeDataRequestOutPutGridModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ChangeEmployeeDataRequestOutPutGridModel>>> GetSearchChangeEmployeeDataRequest(RequestSearch searchModel)
        {
            return await _integrationManager
                .Post<RequestSearch, PagingResult<ChangeEmployeeDataRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchChangeEmployeeDataRequest, searchModel);
        }

        /// <summary>
        /// Details by int id go to ChangeEmployeeDataRequestDetails, which is a different entry
        /// from the one shared by the get, add, edit and remove methods.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> ChangeEmployeeDataRequestGetDetails(int id)
        {
            return await _integrationManager
                   .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ChangeEmployeeDataRequestDetails, id);
        }

        /// <summary>
        /// Does a GET by key on ApiEndPoints.ChangeEmployeeDataRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeEmployeeDataRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ChangeEmployeeDataRequest, key);
        }
        /// <summary>
        /// Returns an EmployeeModel rather than a request model, read by key from the
        /// GetEmployeeOldData endpoint.
        /// </summary>
        public async Task<WebApiResponse<EmployeeModel>> GetEmployeeOldData(object key)
        {
            return await _integrationManager.Get<EmployeeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmployeeOldData, key);
        }
        /// <summary>
        /// POSTs a new employee data change request to the same entry that the get, edit and remove
        /// calls use.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddChangeEmployeeDataRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager
                .Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ChangeEmployeeDataRequest, model);
        }
        /// <summary>
        /// The PUT is addressed by model.MasterRequestCode, as in the other master request edits,
        /// so the model must carry the code of the request being changed.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditChangeEmployeeDataRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager
                .Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ChangeEmployeeDataRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Does a DELETE by key for employee data change requests.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveChangeEmployeeDataRequest(object key)
        {
            return await _integrationManager
                .Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ChangeEmployeeDataRequest, key);
        }

        /// <summary>
        /// This call sends neither a key, nor query values, nor a body. It GETs the employee data
        /// types as a plain List rather than as a paged result.
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeDataTypeModel>>> GetEmployeeDataType()
        {
            return await _integrationManager
                .Get<List<EmployeeDataTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmployeeDataType);
        }
        /// <summary>
        /// The WithOutSig read for employee data change requests uses its own endpoint entry.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeEmployeeDataWithOutSigById(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetChangeEmployeeDataRequestWithOutSigById, key);
        }
        #endregion

        #region NewEmployees Request

        /// <summary>
        /// Searches new employees requests. Unlike the other regions, this kind uses
        /// NewEmployeesRequestModel for reads and writes instead of ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<NewEmployeesRequestGridModel>>> GetSearchNewEmployeesRequest(RequestSearch searchModel)
        {
            return await _integrationManager
                .Post<RequestSearch, PagingResult<NewEmployeesRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchNewEmployeesRequest, searchModel);
        }
         /// <summary>
         /// Gets details by int id and returns them as NewEmployeesRequestModel rather than
         /// ApiMasterRequestsModel.
         /// </summary>
         public async Task<WebApiResponse<NewEmployeesRequestModel>> GetNewEmployeesRequestDetails(int id)
        {
            return await _integrationManager
                .Get<NewEmployeesRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewEmployeeRequestDetails, id);
        }

        /// <summary>
        /// Does a GET by key on ApiEndPoints.NewEmployeesRequest, the entry that add, edit and
        /// remove also use here.
        /// </summary>
        public async Task<WebApiResponse<NewEmployeesRequestModel>> GetNewEmployeesRequest(object key)
        {
            return await _integrationManager
                .Get<NewEmployeesRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewEmployeesRequest, key);
        }

        /// <summary>
        /// The query keys are written as literals, so the server receives the name groupCode
        /// whatever the parameter is called. A null group code is still added. For example, the
        /// arguments (5, 12, null) send locationCode 5, userCode 12 and groupCode null.
        /// </summary>
        public async Task<WebApiResponse<List<ApiSecurityUserModel>>> FindUsersByGroup(int LocationCode, int UserCode, int? goupCode)
        {
            return await _integrationManager
            .Get<List<ApiSecurityUserModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
            ApiEndPoints.FindUsersByGroup, new Dictionary<string, object> { { "locationCode", LocationCode }, { "userCode", UserCode }, { "groupCode", goupCode } });
        }

        /// <summary>
        /// Both codes travel as named values built with nameof, so their names must match what the
        /// endpoint expects, and renaming either parameter changes the query.
        /// </summary>
        public async Task<WebApiResponse<BudgetModel>> GetPostionBudgetDetails(string positionCode, string sectionCode)
        {
            return await _integrationManager
            .Get<BudgetModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
            ApiEndPoints.GetPostionBudgetDetails, new Dictionary<string, object> { { nameof(positionCode), positionCode }, { nameof(sectionCode), sectionCode } });
        }

        /// <summary>
        /// Create returns a plain int inside WebApiResponse, unlike the master request kinds, which
        /// return MasterRequestPostResponseModel.
        /// </summary>
        public async Task<WebApiResponse<int>> AddNewEmployeesRequest(NewEmployeesRequestModel model)
        {
            return await _integrationManager
                .Post<NewEmployeesRequestModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewEmployeesRequest, model);
        }
        /// <summary>
        /// The PUT is addressed by model.NewEmployeesRequestCode, not MasterRequestCode, because
        /// this kind has its own model. The reply is an int, as it is on create.
        /// </summary>
        public async Task<WebApiResponse<int>> EditNewEmployeesRequest(NewEmployeesRequestModel model, object key)
        {
            return await _integrationManager
                .Put<NewEmployeesRequestModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewEmployeesRequest, model, model.NewEmployeesRequestCode);
        }

        /// <summary>
        /// Does a DELETE by key for new employees requests on the shared NewEmployeesRequest entry.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveNewEmployeesRequest(object key)
        {
            return await _integrationManager
                .Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewEmployeesRequest, key);
        }
        #endregion

        #region HousingEmployees Request
        /// <summary>
        /// Searches housing requests through the GetSearchHousingEmployeeRequest entry and returns
        /// pages of HousingEmployeeRequestOutPutGridModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<HousingEmployeeRequestOutPutGridModel>>> GetSearchHousingEmployeeRequest(RequestSearch searchModel)
        {
            return await _integrationManager
                .Post<RequestSearch, PagingResult<HousingEmployeeRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetSearchHousingEmployeeRequest, searchModel);
        }

        /// <summary>
        /// Gets housing request details by int id from HousingEmployeeRequestDetails.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> HousingEmployeeRequestGetDetails(int id)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.HousingEmployeeRequestDetails, id);
        }

        /// <summary>
        /// Does a GET by key on ApiEndPoints.HousingEmployeeRequest, which the add, edit and remove
        /// calls below also use.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetHousingEmployeeRequest(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.HousingEmployeeRequest, key);
        }

        /// <summary>
        /// POSTs a new housing request and returns the shared MasterRequestPostResponseModel.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddHousingEmployeeRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager
                .Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.HousingEmployeeRequest, model);
        }
        /// <summary>
        /// The PUT is addressed by model.MasterRequestCode, so the model must carry the code of the
        /// housing request being changed.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditHousingEmployeeRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager
                .Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.HousingEmployeeRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Does a DELETE by key for housing requests.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveHousingEmployeeRequest(object key)
        {
            return await _integrationManager
                .Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.HousingEmployeeRequest, key);
        }
        /// <summary>
        /// The WithOutSig read for housing requests uses its own endpoint entry.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetHousingEmployeeRequestWithOutSigById(object key)
        {
            return await _integrationManager
                .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetHousingEmployeeRequestWithOutSigById, key);
        }

        #endregion




        #region Check Signature 
        /// <summary>
        /// Sends masterRequestCode as a named query value built with nameof and returns the
        /// server's bool. It takes a plain int code and is not tied to any one request kind's
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckHaveAnySignatureDoneAndNotCanceled(int masterRequestCode)
        {
            return await _integrationManager
                .Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CheckHaveAnySignatureDoneAndNotCanceled, new Dictionary<string, object> { { nameof(masterRequestCode), masterRequestCode } });
        }
        #endregion

        #region Transfer Request From Department
        /// <summary>
        /// Searches department transfer requests. This region holds only this search and one read
        /// by key.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TransferRequestOutPutGridModel>>> GetSearchTransferRequestFromDepartment(RequestSearch searchModel)
        {
            return await _integrationManager
          .Post<RequestSearch, PagingResult<TransferRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchTransferRequestFromDepartment, searchModel);
        }
        /// <summary>
        /// Does a GET by key on ApiEndPoints.TransferRequestFromDepartment and returns the shared
        /// ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTransferRequestFromDepartment(object key)
        {
            return await _integrationManager
                  .Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TransferRequestFromDepartment, key);
        }
        #endregion
    }
}
