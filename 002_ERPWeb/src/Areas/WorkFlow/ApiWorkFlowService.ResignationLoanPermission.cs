/*
 * Wraps the ERP web API for resignation, disclaimer, loan and permission requests and their
 * signatures as thin async methods on the partial ApiWorkFlowService. Each method looks up the ERP
 * base address from the current user's client through GetApiByKey on every call. It then picks an
 * ApiEndPoints constant and hands the call to the shared _integrationManager, returning its
 * WebApiResponse without changes. Searches and per-user signature lists post a RequestSearch and
 * get back a PagingResult, single records are read by key or id, edits take their resource key
 * from the model, and cancels post no body with the id as a query parameter. Besides the injected
 * integration manager no state is held, so the methods can be called in any order.
 */
#region #region using
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using SST.Integration;
using SST.Integration.Dto;
using System.Web;
using Models.Common;
using BLL.Common;
using ERPWeb.Helper;
using Unity;
using ERPWeb.Helper;
using AutoMapper;
using Models.Dashboard;
using SSTArchitectureBase.Paging;
using Models.WorkFlow;
using global::Models.WorkFlow;
using global::ERPWeb.Areas.WorkFlow;
#endregion

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region GetCompensationRequestFinalDayRestSignature
        /// <summary>
        /// Reads the final-day rest signatures of a compensation request. The id goes to Get as the
        /// key argument and comes back as a List inside the WebApiResponse.
        /// </summary>
        public async Task<WebApiResponse<List<CompensationRequestFinalDayRestSignatureApiModel>>> GetCompensationRequestFinalDayRestSignature(long id)
        {
            // The base address is looked up from CommonHelper.CurrentUser when the call runs, not
            // cached. A call made where no current user is set therefore depends on what
            // CurrentUser gives there. Every method in this file does the same lookup.
            return await _integrationManager.Get<List<CompensationRequestFinalDayRestSignatureApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetCompensationRequestFinalDayRestSignature, id);
        }

        #endregion

        #region ResignationRequest

        #region GetSearchResignationRequest
        /// <summary>
        /// Searches resignation requests. The RequestSearch is the Post body, and the reply is one
        /// PagingResult of grid rows, not a full list, so callers page by changing the search
        /// model.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ResignationRequestGridModel>>> GetSearchResignationRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ResignationRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SearchResignationRequest, searchModel);
        }

        #endregion

        #region GetResignationRequest
        /// <summary>
        /// Reads one resignation request by key from the ResignationRequest endpoint. Add, Edit and
        /// Remove use the same endpoint and differ only in the integration manager method they
        /// call.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestModel>> GetResignationRequest(object key)
        {
            return await _integrationManager.Get<ApiResignationRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.ResignationRequest, key);
        }

        #endregion      

        #region AddResignationRequest
        /// <summary>
        /// Creates a resignation request. The named body argument makes the model the Post body,
        /// and the model in the response is what the server returned, not the instance passed in.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestModel>> AddResignationRequest(ApiResignationRequestModel model)
        {
            return await _integrationManager.Post<ApiResignationRequestModel, ApiResignationRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.ResignationRequest, body: model);
        }
        #endregion

        #region EditResignationRequest
        /// <summary>
        /// Updates a resignation request through Put on ResignationRequest. The resource key sent
        /// with it is model.ResignationRequestCode, so the model must already carry its code. For
        /// example, a model with code 15 is sent as the update for record 15.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestModel>> EditResignationRequest(ApiResignationRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiResignationRequestModel, ApiResignationRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.ResignationRequest, model, model.ResignationRequestCode);
        }
        #endregion

        #region GetResignationRequestWithOutSigById
        /// <summary>
        /// Reads a resignation request from the GetResignationRequestWithOutSigById endpoint, which
        /// is separate from the one GetResignationRequest uses, though both return
        /// ApiResignationRequestModel.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestModel>> GetResignationRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiResignationRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetResignationRequestWithOutSigById, key);
        }

        #endregion   

        #region RemoveResignationRequest
        /// <summary>
        /// Deletes a resignation request by key on ResignationRequest. The bool is taken from the
        /// server's reply, and this method adds no checks of its own, so any failure reporting
        /// comes from the integration manager's Delete.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveResignationRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.ResignationRequest, key);
        }

        #endregion

        #region GetResignationRequestDetails
        /// <summary>
        /// Reads the details of a resignation request from ResignationRequestGetDetails as an
        /// ApiResignationRequestModel. The next method uses another endpoint and another return
        /// type.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestModel>> GetResignationRequestDetails(long id)
        {
            return await _integrationManager.Get<ApiResignationRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.ResignationRequestGetDetails, id);
        }
        #endregion

        #region GetResignationRequestFullDetails
        /// <summary>
        /// Reads the full details of a resignation request as ApiResignationRequestDetails from the
        /// ResignationRequestGetFullDetails endpoint. The type differs from
        /// GetResignationRequestDetails, so callers cannot swap the two.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestDetails>> GetResignationRequestFullDetails(long id)
        {
            return await _integrationManager.Get<ApiResignationRequestDetails>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.ResignationRequestGetFullDetails, id);
        }
        #endregion

        #region CancelResignationRequest
        /// <summary>
        /// Cancels a resignation request with a Post that has no body. The id goes only in the
        /// query dictionary, so id 42 becomes the single entry "id" with value 42.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelResignationRequest(long id)
        {
             // The string key is the parameter name the id is sent under, so it has to stay "id"
             // for the cancel endpoint to receive it.
             var queryParam = new Dictionary<string, object>()
                {
                    { "id",id },
                };
            // The body type is object and the body is null, so the query dictionary carries all
            // the data of the request.
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.CancelResignationRequest, null, queryParam);
        }

        #endregion

        #endregion



        #region GetResignationRequestSignaturesByUser
        /// <summary>
        /// Lists the resignation request signatures for the current search as one page of
        /// ResignationRequestSignatureGridModel rows, posting the RequestSearch as the body.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ResignationRequestSignatureGridModel>>> GetResignationRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ResignationRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetResignationRequestSignaturesByUser, searchModel);
        }
        #endregion

        #region SaveResignationRequestSignature
        /// <summary>
        /// Saves a resignation request signature and returns the int the server replies with. This
        /// method does not read or check that value.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveResignationRequestSignature(ApiResignationRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiResignationRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SaveResignationRequestSignature, Model);
        }
        #endregion

        #region GetResignationRequestSignaturesById
        /// <summary>
        /// Reads one resignation request signature by an int id. GetResignationRequestSignatures
        /// below takes a long request id instead, so the two ids are not the same kind of value.
        /// </summary>
        public async Task<WebApiResponse<ApiResignationRequestSignatureModel>> GetResignationRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiResignationRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetResignationRequestSignatureById, id);
        }
        #endregion

        #region GetResignationRequestSignatures
        /// <summary>
        /// Reads all signatures of one resignation request, keyed by its long id, as a plain List
        /// with no paging.
        /// </summary>
        public async Task<WebApiResponse<List<ApiResignationRequestSignatureModel>>> GetResignationRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiResignationRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetResignationRequestSignatures, id);
        }
        #endregion

        #region DisclaimerRequestSignature
        #region GetDisclaimerRequestSignaturesByUser
        /// <summary>
        /// Lists disclaimer request signatures for a search as a page. Unlike the resignation
        /// version, each row is a full ApiDisclaimerRequestSignatureModel and not a grid model.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiDisclaimerRequestSignatureModel>>> GetDisclaimerRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiDisclaimerRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDisclaimerRequestSignaturesByUser, searchModel);
        }
        #endregion

        #region SaveDisclaimerRequestSignature
        /// <summary>
        /// Saves a disclaimer request signature by posting the model to
        /// SaveDisclaimerRequestSignature and returns the server's int reply unchanged.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveDisclaimerRequestSignature(ApiDisclaimerRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiDisclaimerRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SaveDisclaimerRequestSignature, Model);
        }
        #endregion

        #region GetDisclaimerRequestSignaturesById
        /// <summary>
        /// Reads one disclaimer request signature by an int id from
        /// GetDisclaimerRequestSignatureById.
        /// </summary>
        public async Task<WebApiResponse<ApiDisclaimerRequestSignatureModel>> GetDisclaimerRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiDisclaimerRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDisclaimerRequestSignatureById, id);
        }
        #endregion

        #region GetDisclaimerRequestSignatures
        /// <summary>
        /// Reads every signature of a disclaimer request by its long id as an unpaged List.
        /// </summary>
        public async Task<WebApiResponse<List<ApiDisclaimerRequestSignatureModel>>> GetDisclaimerRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiDisclaimerRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDisclaimerRequestSignatures, id);
        }
        #endregion
        #endregion

        #region LoanRequest
        #region GetSearchLoanRequest
        /// <summary>
        /// Searches loan requests. The RequestSearch is posted to SearchLoanRequest and one
        /// PagingResult page of LoanRequestGridModel rows comes back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<LoanRequestGridModel>>> GetSearchLoanRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<LoanRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SearchLoanRequest, searchModel);
        }
        #endregion

        #region GetLoanRequest
        /// <summary>
        /// Reads one loan request by key from the LoanRequest endpoint, the same one Add, Edit and
        /// Remove use.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestApiModel>> GetLoanRequest(object key)
        {
            return await _integrationManager.Get<LoanRequestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.LoanRequest, key);
        }
        #endregion      

        #region AddLoanRequest
        /// <summary>
        /// Creates a loan request by posting the model as the body and returns the model the server
        /// sends back.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestApiModel>> AddLoanRequest(LoanRequestApiModel model)
        {
            return await _integrationManager.Post<LoanRequestApiModel, LoanRequestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.LoanRequest, body: model);
        }
        #endregion

        #region EditLoanRequest
        /// <summary>
        /// Updates a loan request through Put on LoanRequest. The resource key comes from
        /// model.LoanRequestId, so that id must be set on the model before the call.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestApiModel>> EditLoanRequest(LoanRequestApiModel model, object key)
        {
            return await _integrationManager.Put<LoanRequestApiModel, LoanRequestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.LoanRequest, model, model.LoanRequestId);
        }
        #endregion

        #region GetLoanRequestWithOutSigById
        /// <summary>
        /// Reads a loan request from GetLoanRequestWithOutSigById, a separate endpoint from
        /// GetLoanRequest with the same return type.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestApiModel>> GetLoanRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<LoanRequestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetLoanRequestWithOutSigById, key);
        }
        #endregion   

        #region RemoveLoanRequest
        /// <summary>
        /// Deletes a loan request by key and returns the bool from the server's reply.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveLoanRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.LoanRequest, key);
        }
        #endregion

        #region GetLoanRequestDetails
        /// <summary>
        /// Reads loan request details by a long id from LoanRequestGetDetails as a
        /// LoanRequestApiModel.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestApiModel>> GetLoanRequestDetails(long id)
        {
            return await _integrationManager.Get<LoanRequestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.LoanRequestGetDetails, id);
        }
        #endregion

        #region CancelLoanRequest
        /// <summary>
        /// Cancels a loan request with a Post that has a null body. The id goes only in the query
        /// dictionary under "id", as with the other cancel methods.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelLoanRequest(long id)
        {
             var queryParam = new Dictionary<string, object>()
                {
                    { "id",id },
                };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.CancelLoanRequest, null, queryParam);
        }
        #endregion

        #region GetLoanTypeSplit
        /// <summary>
        /// Reads the split details for a loan type. Both values go as query parameters, and
        /// loanRequestId is an int? that is put in the dictionary even when it has no value. For
        /// example, type 3 with no request id gives the entries loanTypeCode 3 and loanRequestId
        /// null.
        /// </summary>
        public async Task<WebApiResponse<List<LoanRequestSplitDetailModel>>> GetLoanTypeSplit(int loanTypeCode, int? loanRequestId)
        {
            var queryParam = new Dictionary<string, object>()
                {
                    { "loanTypeCode",loanTypeCode },
                    { "loanRequestId",loanRequestId }
                };
            return await _integrationManager.Get<List<LoanRequestSplitDetailModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetLoanTypeSplit, queryParam);
        }
        #endregion

        #region GetTotalSalaryForEmployee
        /// <summary>
        /// Reads an employee's total salary as a double for the given loan type. loanTypeCode and
        /// employeeId both go as query parameters to GetTotalSalaryForEmployee.
        /// </summary>
        public async Task<WebApiResponse<double>> GetTotalSalaryForEmployee(int loanTypeCode, int employeeId)
        {
            var queryParam = new Dictionary<string, object>()
                {
                    { "loanTypeCode",loanTypeCode },
                    { "employeeId",employeeId },
                };
            return await _integrationManager.Get<double>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetTotalSalaryForEmployee, queryParam);
        }
        #endregion

        #region LoanRequestIsOverloadBudget
        /// <summary>
        /// Posts a whole loan request model to LoanRequestIsOverloadBudget and returns the server's
        /// bool. Nothing here links it to AddLoanRequest or EditLoanRequest, so a caller that needs
        /// the check must make this call itself.
        /// </summary>
        public async Task<WebApiResponse<bool>> LoanRequestIsOverloadBudget(LoanRequestApiModel model)
        {
            return await _integrationManager.Post<LoanRequestApiModel, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.LoanRequestIsOverloadBudget, model);
        }
        #endregion
        #endregion

        #region LoanRequestSignature
        #region GetLoanRequestSignaturesByUser
        /// <summary>
        /// Lists loan request signatures for a search as one page of LoanRequestSignatureGridModel
        /// rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<LoanRequestSignatureGridModel>>> GetLoanRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<LoanRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetLoanRequestSignaturesByUser, searchModel);
        }
        #endregion

        #region SaveLoanRequestSignature
        /// <summary>
        /// Saves a loan request signature and returns the server's int reply without reading it.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveLoanRequestSignature(LoanRequestSignatureApiModel Model)
        {
            return await _integrationManager.Post<LoanRequestSignatureApiModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SaveLoanRequestSignature, Model);
        }
        #endregion

        #region GetLoanRequestSignaturesById
        /// <summary>
        /// Reads one loan request signature by an int id from GetLoanRequestSignatureById.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestSignatureApiModel>> GetLoanRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<LoanRequestSignatureApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetLoanRequestSignatureById, id);
        }
        #endregion

        #region GetLoanRequestSignatures
        /// <summary>
        /// Reads all signatures of a loan request by its long id as an unpaged List.
        /// </summary>
        public async Task<WebApiResponse<List<LoanRequestSignatureApiModel>>> GetLoanRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<LoanRequestSignatureApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetLoanRequestSignatures, id);
        }
        #endregion

        #region PrepareLoanRequestsSignatures
        /// <summary>
        /// Reads a LoanRequestSignaturePrepareModel for one signature and one request. Both ids go
        /// as query parameters, so signId 7 and requestId 42 become two entries under those names.
        /// </summary>
        public async Task<WebApiResponse<LoanRequestSignaturePrepareModel>> PrepareLoanRequestsSignatures(long signId, long requestId)
        {
            var queryParam = new Dictionary<string, object>()
                {
                    { "signId",signId },
                    { "requestId",requestId },
                };
            return await _integrationManager.Get<LoanRequestSignaturePrepareModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PrepareLoanRequestsSignatures, queryParam);
        }

        #endregion
        #endregion

        #region PermissionRequest



        #region GetSearchPermissionRequest
        /// <summary>
        /// Searches permission requests. The RequestSearch is posted to SearchPermissionRequest and
        /// one PagingResult page of grid rows comes back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PermissionRequestGridModel>>> GetSearchPermissionRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PermissionRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SearchPermissionRequest, searchModel);
        }
        #endregion

        #region GetPermissionRequest
        /// <summary>
        /// Reads one permission request by key from the PermissionRequest endpoint, the same one
        /// Add, Edit and Remove use.
        /// </summary>
        public async Task<WebApiResponse<ApiPermissionRequestModel>> GetPermissionRequest(object key)
        {
            return await _integrationManager.Get<ApiPermissionRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PermissionRequest, key);
        }
        #endregion        

        #region AddPermissionRequest
        /// <summary>
        /// Creates a single permission request by posting the model as the body.
        /// AddListPermissionRequest is the method for several at once.
        /// </summary>
        public async Task<WebApiResponse<ApiPermissionRequestModel>> AddPermissionRequest(ApiPermissionRequestModel model)
        {
            return await _integrationManager.Post<ApiPermissionRequestModel, ApiPermissionRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PermissionRequest, body: model);
        }

        /// <summary>
        /// Posts a permission request model to PermissionRequestIsOverloadBudget and returns the
        /// server's bool. It is a separate call, and no add or edit method here calls it.
        /// </summary>
        public async Task<WebApiResponse<bool>> PermissionRequestIsOverloadBudget(ApiPermissionRequestModel model)
        {
            return await _integrationManager.Post<ApiPermissionRequestModel, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PermissionRequestIsOverloadBudget, model);
        }
        #endregion

        #region AddListPermissionRequest
        /// <summary>
        /// Creates several permission requests in one Post to PostListPermissionRequest. The whole
        /// list is the body, and a list of models comes back.
        /// </summary>
        public async Task<WebApiResponse<List<ApiPermissionRequestModel>>> AddListPermissionRequest(List<ApiPermissionRequestModel> model)
        {
            return await _integrationManager.Post<List<ApiPermissionRequestModel>, List<ApiPermissionRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PostListPermissionRequest, body: model);
        }
        #endregion


        #region EditPermissionRequest
        /// <summary>
        /// Updates a permission request through Put on PermissionRequest. The resource key comes
        /// from model.PermissionRequestId, so the model must carry that id.
        /// </summary>
        public async Task<WebApiResponse<ApiPermissionRequestModel>> EditPermissionRequest(ApiPermissionRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiPermissionRequestModel, ApiPermissionRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PermissionRequest, model, model.PermissionRequestId);
        }
        #endregion

        #region GetPermissionRequestWithOutSigById
        /// <summary>
        /// Reads a permission request from GetPermissionRequestWithOutSigById, a separate endpoint
        /// from GetPermissionRequest with the same return type.
        /// </summary>
        public async Task<WebApiResponse<ApiPermissionRequestModel>> GetPermissionRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiPermissionRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetPermissionRequestWithOutSigById, key);
        }
        #endregion

        #region RemovePermissionRequest
        /// <summary>
        /// Deletes a permission request by key and returns the bool from the server's reply.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePermissionRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PermissionRequest, key);
        }
        #endregion

        #region GetPermissionRequestDetails
        /// <summary>
        /// Reads permission request details by a long id from PermissionRequestGetDetails as an
        /// ApiPermissionRequestModel.
        /// </summary>
        public async Task<WebApiResponse<ApiPermissionRequestModel>> GetPermissionRequestDetails(long id)
        {
            return await _integrationManager.Get<ApiPermissionRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.PermissionRequestGetDetails, id);
        }


        #region GetPermissionRequestDetailWithEmpInfo
        /// <summary>
        /// Reads a permission request's details together with employee information as a
        /// PermissionReqDetailEmpInfoDto, using the GetDetailsWithEmployeeINfoNavigation endpoint.
        /// </summary>
        public async Task<WebApiResponse<PermissionReqDetailEmpInfoDto>> GetPermissionRequestDetailWithEmpInfo(long id)
        {
            return await _integrationManager.Get<PermissionReqDetailEmpInfoDto>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDetailsWithEmployeeINfoNavigation, id);
        }
        #endregion

        #region GetPermissionRequestForSaveDetails
        /// <summary>
        /// Reads a PermissionCustomDetailDto for a permission request from
        /// GetDetailsForSaveNavigation, another detail view of the same long id.
        /// </summary>
        public async Task<WebApiResponse<PermissionCustomDetailDto>> GetPermissionRequestForSaveDetails(long id)
        {
            return await _integrationManager.Get<PermissionCustomDetailDto>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetDetailsForSaveNavigation, id);
        }
        #endregion

        #endregion

        #region CancelPermissionRequest
        /// <summary>
        /// Cancels a permission request with a Post that has a null body. The id goes only in the
        /// query dictionary under "id".
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelPermissionRequest(long id)
        {
             var queryParam = new Dictionary<string, object>()
                {
                    { "id",id },
                };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.CancelPermissionRequest, null, queryParam);
        }
        #endregion

        #endregion

        #region PermissionRequestSignature
        #region GetPermissionRequestSignaturesByUser
        /// <summary>
        /// Lists permission request signatures for a search as one page of
        /// PermissionRequestSignatureGridModel rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PermissionRequestSignatureGridModel>>> GetPermissionRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PermissionRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetPermissionRequestSignaturesByUser, searchModel);
        }
        #endregion

        #region SavePermissionRequestSignature
        /// <summary>
        /// Saves a permission request signature and returns the server's int reply unchanged.
        /// </summary>
        public async Task<WebApiResponse<int>> SavePermissionRequestSignature(ApiPermissionRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiPermissionRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.SavePermissionRequestSignature, Model);
        }
        #endregion

        #region GetPermissionRequestSignaturesById
        /// <summary>
        /// Reads one permission request signature by an int id from
        /// GetPermissionRequestSignatureById.
        /// </summary>
        public async Task<WebApiResponse<ApiPermissionRequestSignatureModel>> GetPermissionRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiPermissionRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetPermissionRequestSignatureById, id);
        }
        #endregion

        #region GetPermissionRequestSignatures
        /// <summary>
        /// Reads all signatures of a permission request by its long id as an unpaged List.
        /// </summary>
        public async Task<WebApiResponse<List<ApiPermissionRequestSignatureModel>>> GetPermissionRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiPermissionRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(global::Models.SSTWebClients.ClientApi.ERP), ApiEndPoints.GetPermissionRequestSignatures, id);
        }
        #endregion
        #endregion
    }
}
