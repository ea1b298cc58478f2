/*
 * Forwards calls from the web layer to the workflow web API. It covers general timesheet data,
 * consolidated purchase requests, fingerprint in/out project records, and assignment,
 * contract-renewal and vehicle requests. Each method looks up the workflow API base from the
 * current user's client at call time. It then passes an endpoint constant, plus a key, a query
 * dictionary or a body, to _integrationManager and returns the awaited WebApiResponse as it comes
 * back. Most request kinds share one endpoint for getting, adding, editing and removing, and the
 * HTTP verb (GET, POST, PUT, DELETE) picks the operation. Paged searches use POST with a
 * RequestSearch body.
 */
using SST.Integration;
using System.Threading.Tasks;
using ERPWeb.Helper;
using System.Collections.Generic;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using SSTArchitectureBase.Paging;
using Models.Attendance;
using Models.WorkFlow.ApiDto;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region Start General
        public async Task<WebApiResponse<TimeSheetRequestRelatedDataForSaveModel>> GetTimeSheetReqRelatedDataForSave(int employeeCode)
        {
            // The employee code travels as a named query value rather than a path key, so the
            // dictionary key "employeeCode" is the name the server receives.
            var param = new Dictionary<string, object>
            {
                {"employeeCode", employeeCode},
            };
            // The base address is resolved through CommonHelper.CurrentUser on every call, so this
            // and every method below depend on a current user with a client being available when
            // invoked.
            return await _integrationManager.Get<TimeSheetRequestRelatedDataForSaveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetTimeSheetReqRelatedDataForSave, param);
        }
        #endregion End General
        #region Purchases Order Request
        /// <summary>
        /// Search goes out as POST so the whole RequestSearch, filters and paging alike, is sent in
        /// the body; the rows come back wrapped in a PagingResult.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ConslidatedPurchasesRequestOutPutGridModel>>> GetSearchConslidatedPurchasesRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ConslidatedPurchasesRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchConslidatedPurchasesRequest, searchModel);
        }

        /// <summary>
        /// The key is passed through untyped; how it is placed in the URL is decided by
        /// _integrationManager.Get. The same ConslidatedPurchasesRequest endpoint also serves add,
        /// edit and remove below, with only the verb differing.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetConslidatedPurchasesRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ConslidatedPurchasesRequest, key);
        }

        /// <summary>
        /// Add posts the full model to the shared endpoint and gets a
        /// MasterRequestPostResponseModel back, the same response type the PUT in the edit returns.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddConslidatedPurchasesRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ConslidatedPurchasesRequest, model);
        }
        /// <summary>
        /// The key argument is not read. The PUT is addressed by model.MasterRequestCode, so the
        /// caller must set that code on the model; a key that disagrees with it has no effect.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditConslidatedPurchasesRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ConslidatedPurchasesRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Uses its own endpoint, unlike GetConslidatedPurchasesRequest, yet returns the same
        /// ApiMasterRequestsModel type; any difference between the two lies in what the server
        /// fills in.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetConslidatedPurchasesRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetConslidatedPurchasesRequestWithOutSigById, key);
        }

        /// <summary>
        /// Removal is a DELETE on the shared endpoint with the given key, and the server's answer
        /// comes back as a bool inside the response.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveConslidatedPurchasesRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ConslidatedPurchasesRequest, key);
        }

        /// <summary>
        /// Unlike the object keys elsewhere, the id here is an int and goes to the separate
        /// GetDetails endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetConslidatedPurchasesRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ConslidatedPurchasesRequestGetDetails, id);
        }
        public async Task<WebApiResponse<List<MasterRequestsModel>>> GetConslidatedPurchasesRequests(int? constConslidatedPurchasesRequestCode)
        {
            // The nullable code is stored in the dictionary unchanged, so a null code is handed to
            // _integrationManager as a null value under "conslidatedPurchasesRequestCode".
            var param = new Dictionary<string, object>
            {
                {"conslidatedPurchasesRequestCode", constConslidatedPurchasesRequestCode},
            };
            return await _integrationManager.Get<List<MasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetConslidatedPurchasesRequests, param);
        }

        public async Task<WebApiResponse<bool>> GetHasPurchasesOrderForConslidatedPurchasesRequest(int conslidatedPurchasesRequestCode)
        {
            // Sends the same parameter name as GetConslidatedPurchasesRequests, but here the code
            // is non-nullable. The server's yes/no answer is returned as a bool.
            var param = new Dictionary<string, object>
            {
                {"conslidatedPurchasesRequestCode", conslidatedPurchasesRequestCode},
            };
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetHasPurchasesOrderForConslidatedPurchasesRequest, param);
        }

        public async Task<WebApiResponse<List<MasterRequestsModel>>> GetMasterRequestNumbersByIdz(List<int> masterRequestCodes)
        {

            // The list is flattened into one comma-separated query value, so [3, 7, 12] is sent as
            // "3,7,12", with order and duplicates kept. A null list makes string.Join throw
            // ArgumentNullException before any request is made.
            var param = new Dictionary<string, object>
            {
                {"masterRequestCodes", string.Join(",", masterRequestCodes)},
            };
            return await _integrationManager.Get<List<MasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetMasterRequestNumbersByIdz, param);
        }


        #endregion

        #region Finger print In/Out Project
        /// <summary>
        /// Despite the Get prefix, this is a POST search with a RequestSearch body that returns a
        /// paged list of EmployeeFingerAreaPointModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<EmployeeFingerAreaPointModel>>> GetFingerPrintInOutProject(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<EmployeeFingerAreaPointModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFingerPrintInOutProject, searchModel);
        }

        /// <summary>
        /// Check-in and check-out each have their own save endpoint and model type. Both return the
        /// int the server sends back.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveFingerPrintInProject(FingerPrintInProjectModel model)
        {
            return await _integrationManager.Post<FingerPrintInProjectModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SaveFingerPrintInProject, model);
        }

        public async Task<WebApiResponse<int>> SaveFingerPrintOutProject(FingerPrintOutProjectModel model)
        {
            return await _integrationManager.Post<FingerPrintOutProjectModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SaveFingerPrintOutProject, model);
        }

        /// <summary>
        /// Reading and removing share the FingerPrintInOutProject endpoint, which is separate from
        /// the two save endpoints above.
        /// </summary>
        public async Task<WebApiResponse<FingerPrintInProjectModel>> GetFingerPrintInProject(object key)
        {
            return await _integrationManager.Get<FingerPrintInProjectModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerPrintInOutProject, key);
        }
        public async Task<WebApiResponse<bool>> RemoveFingerPrintInProject(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerPrintInOutProject, key);
        }

        public async Task<WebApiResponse<List<EmployeeFingerAreaPointModel>>> GetEmployeeFingerAreaPoint(int? employeeCode, string sectionCode, DateTime? SrcFromDate, DateTime? SrcToDate, string srchDepartment, int? srchFingerAreaCode)
        {
            // Dates are turned into strings with the class's _dateTimeFormat before sending, so
            // the wire format is fixed by that field. A missing date stays null rather than
            // becoming a formatted default value.
            string srcFromDate = null;
            // After the HasValue check, GetValueOrDefault yields the same value as .Value.
            if (SrcFromDate.HasValue)
                srcFromDate = SrcFromDate.GetValueOrDefault().ToString(_dateTimeFormat);

            string srcToDate = null;
            if (SrcToDate.HasValue)
                srcToDate = SrcToDate.GetValueOrDefault().ToString(_dateTimeFormat);

            // The dictionary keys are the names the server sees, and they differ from the
            // parameter names. For example, SrcFromDate goes out as "srchFromDate" and sectionCode
            // keeps its own name. Null entries are passed to the manager as they are.
            var param = new Dictionary<string, object>
            {
                {"employeeCode", employeeCode},
                {"sectionCode", sectionCode},
                {"srchFromDate", srcFromDate},
                {"srchToDate", srcToDate},
                {"srchDepartment", srchDepartment},
                {"srchFingerAreaCode", srchFingerAreaCode},
            };
            return await _integrationManager.Get<List<EmployeeFingerAreaPointModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeeFingerAreaPoint, param);
        }

        /// <summary>
        /// Same POST paged-search shape as GetFingerPrintInOutProject, but aimed at the
        /// outside-area endpoint.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<EmployeeFingerAreaPointModel>>> GetEmployeeFingerPrintOutSideArea(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<EmployeeFingerAreaPointModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeeFingerPrintOutSideArea, searchModel);
        }

        /// <summary>
        /// The key argument is not read. The PUT on the FingerArea endpoint is addressed by
        /// model.EmployeeCode, so the employee code on the model selects what is updated.
        /// </summary>
        public async Task<WebApiResponse<EmployeeFingerAreaPointModel>> EditEmployeeFingerPrintOutSideArea(EmployeeFingerAreaPointModel model, object key)
        {
            return await _integrationManager.Put<EmployeeFingerAreaPointModel, EmployeeFingerAreaPointModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerArea, model, model.EmployeeCode);
        }

        public async Task<WebApiResponse<List<EmployeeFingerAreaPointModel>>> EditEmployeeFingerPrintOutSideAreaList(List<EmployeeFingerAreaPointModel> model)
        {
            // Uses the same FingerArea endpoint as the single edit but passes a null key. The
            // whole list goes in the body and a list is expected back.
            return await _integrationManager.Put<List<EmployeeFingerAreaPointModel>, List<EmployeeFingerAreaPointModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerArea, model, null);
        }
        public async Task<WebApiResponse<List<EmployeeFingerAreaPointModel>>> GetFingerprintsOutsideProject(int? employeeCode, DateTime? srchDate)
        {
            // The optional date is formatted with _dateTimeFormat, as in
            // GetEmployeeFingerAreaPoint; without a date, "srchDate" is sent as null.
            string checkDateTime = null;
            if (srchDate.HasValue)
                checkDateTime = srchDate.GetValueOrDefault().ToString(_dateTimeFormat);

            var param = new Dictionary<string, object>
            {
                {"employeeCode", employeeCode},
                {"srchDate", checkDateTime},
            };

            return await _integrationManager.Get<List<EmployeeFingerAreaPointModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFingerprintsOutsideProject, param);
           
        }


        public async Task<WebApiResponse<FingerAreaLogsModel>> UpdateFingerAreaLogInProjects(FingerAreaLogsModel model)
        {
            // Despite the Update name, this sends a POST with an explicit null final argument and
            // returns the model type it sent.
            return await _integrationManager.Post<FingerAreaLogsModel, FingerAreaLogsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.UpdateFingerAreaLogInProjects, model, null);
        }
        public async Task<WebApiResponse<FingerAreaLogsModel>> GetFingerAreaLogById(int id)
        {
            // Reads a single log by int id from its own endpoint, separate from the update
            // endpoint above.
            return await _integrationManager.Get<FingerAreaLogsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFingerAreaLogById, id);
        }
        #endregion

        #region Assignment Request
        public async Task<WebApiResponse<PagingResult<AssignmentRequestOutPutGridModel>>> GetSearchAssignmentRequest(RequestSearch searchModel)
        {
            // Assignment requests follow the consolidated-purchase pattern: a POST search, then
            // one AssignmentRequest endpoint for get, add, edit and remove.
            return await _integrationManager.Post<RequestSearch, PagingResult<AssignmentRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchAssignmentRequest, searchModel);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetAssignmentRequest(object key)
        {
            // The key is forwarded untyped to a GET on the shared AssignmentRequest endpoint.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.AssignmentRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddAssignmentRequest(ApiMasterRequestsModel model)
        {
            // Posts the full model to create an assignment request; the response model is the same
            // type the edit returns.
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.AssignmentRequest, model);
        }


        /// <summary>
        /// The key argument is not read. The PUT is addressed by model.MasterRequestCode.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditAssignmentRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.AssignmentRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemoveAssignmentRequest(object key)
        {
            // DELETE on the shared endpoint; the bool in the response is the server's answer.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.AssignmentRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetAssignmentRequestDetails(int id)
        {
            // Details are fetched by int id from the AssignmentRequestGetDetails endpoint, not the
            // shared one.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.AssignmentRequestGetDetails, id);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetAssignmentWithOutSigById(object key)
        {
            // Separate endpoint that returns the same ApiMasterRequestsModel type as
            // GetAssignmentRequest.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetAssignmentWithOutSigById, key);
        }
        
        public async Task<WebApiResponse<List<ContractModel>>> GetAssignmentRequestContracts()
        {
            // Sends no key and no parameters, so the server returns its full list of contracts for
            // assignment requests.
            return await _integrationManager.Get<List<ContractModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetAssignmentRequestContracts);
        }
        #endregion

        #region Renew Contract Request
        public async Task<WebApiResponse<PagingResult<RenewContractRequestOutPutGridModel>>> GetSearchRenewContractRequest(RequestSearch searchModel)
        {
            // Contract-renewal requests repeat the same pattern, with a POST search followed by
            // one RenewContractRequest endpoint for the keyed operations.
            return await _integrationManager.Post<RequestSearch, PagingResult<RenewContractRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchRenewContractRequest, searchModel);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetRenewContractRequest(object key)
        {
            // Untyped key forwarded to a GET on the shared RenewContractRequest endpoint.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.RenewContractRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddRenewContractRequest(ApiMasterRequestsModel model)
        {
            // Creates a renewal request by POSTing the model to the shared endpoint.
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.RenewContractRequest, model);
        }
        
        /// <summary>
        /// As with the other edits, the target comes from model.MasterRequestCode, not from key.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditRenewContractRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.RenewContractRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemoveRenewContractRequest(object key)
        {
            // DELETE by key on the shared endpoint, returning the server's bool.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.RenewContractRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetRenewContractRequestDetails(int id)
        {
            // The int id goes to the renewal GetDetails endpoint rather than the shared one.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.RenewContractRequestGetDetails, id);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetRenewContractWithOutSigById(object key)
        {
            // Separate endpoint from GetRenewContractRequest that returns the same model type.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetRenewContractWithOutSigById, key);
        }

        public async Task<WebApiResponse<bool>> DocumentContract(int masterRequestCode)
        {
            // The master request code is sent as a query value named "id", so the server sees it
            // under that name rather than masterRequestCode. The call is a GET whose result is a
            // bool.
            var param = new Dictionary<string, object>
            {
                {"id", masterRequestCode},
            };
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.DocumentContract, param);
        }
       
        #endregion

        #region  SearchEmployeeRenewContract
        public async Task<WebApiResponse<List<ApiRenewContractRequestViewModel>>> SearchEmployeeRenewContract(GetEmployeesRenewContractModel search)
        {
            // Unlike the other searches, this POST returns a plain list rather than a
            // PagingResult, so every match comes back in one response.
            return await _integrationManager.Post<GetEmployeesRenewContractModel, List<ApiRenewContractRequestViewModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeesRenewContract, search);
        }
        #endregion

        #region Vehicle Request
        public async Task<WebApiResponse<PagingResult<WfVehiclesRequestGridModel>>> GetSearchVehicleRequest(RequestSearch searchModel)
        {
            // Vehicle requests use the same layout once more, with a POST search followed by the
            // VehicleRequest endpoint for get, add, edit and remove.
            return await _integrationManager.Post<RequestSearch, PagingResult<WfVehiclesRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchVehicleRequest, searchModel);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetVehicleRequest(object key)
        {
            // Untyped key forwarded to a GET on the shared VehicleRequest endpoint.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VehicleRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddVehicleRequest(ApiMasterRequestsModel model)
        {
            // Creates a vehicle request by POSTing the model to the shared endpoint.
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VehicleRequest, model);
        }


        /// <summary>
        /// The key argument is not read. model.MasterRequestCode selects the vehicle request to
        /// update.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditVehicleRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VehicleRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemoveVehicleRequest(object key)
        {
            // DELETE by key on the shared endpoint, returning the server's bool.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VehicleRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetVehicleRequestDetails(int id)
        {
            // The int id goes to the VehicleRequestGetDetails endpoint, as with the other request
            // kinds' details lookups.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VehicleRequestGetDetails, id);
        }
        #endregion
    }
}
