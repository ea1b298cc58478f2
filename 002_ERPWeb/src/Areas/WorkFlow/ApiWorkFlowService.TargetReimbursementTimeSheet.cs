/*
 * Forwards workflow request operations to a remote reports API for six request kinds: target,
 * print business card, medical inquiry, reimbursement, purchases and time sheet. Each method
 * resolves the API address from the current user's client at call time. It then picks an endpoint
 * constant from ApiEndPoints and hands the model, key or parameter dictionary to the shared
 * _integrationManager. The awaited WebApiResponse is returned unchanged. The request kinds share
 * one shape: a paged search that posts a RequestSearch, get/add/edit/remove on one endpoint, and
 * separate details and without-signature lookups. This part holds no state of its own and needs no
 * particular call order.
 */
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        /// <summary>
        /// Returns the measure category codes for one employee by sending employeeCode as a named
        /// parameter. Unlike the other lookups here, it passes three extra flags (true, true,
        /// false) to the integration manager's Get, and their effect is decided there.
        /// </summary>
        public async Task<WebApiResponse<List<int>>> GetMeasureCategoryCodesByEmployee(int employeeCode)
        {
            // The string "employeeCode" is the name the value travels under. Renaming the C#
            // parameter leaves it unchanged, but editing this literal changes what the endpoint
            // receives.
            IDictionary<string, Object> dic = new Dictionary<string, Object>()
            {
                { "employeeCode", employeeCode },
            };

            // The address comes from CommonHelper.CurrentUser on every call, so a current user
            // with a client must be available whenever any method here runs.
            return await _integrationManager.Get<List<int>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetMeasureCategoryCodesByEmployee, dic, true, true, false);
        }

        /// <summary>
        /// Search methods post the whole RequestSearch model and get back one page of grid rows
        /// wrapped in PagingResult. Filtering and paging values travel inside the model, and
        /// nothing is trimmed or sorted here.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TargetRequestOutPutGridModel>>> GetSearchTargetRequest(RequestSearch searchModel)
        {
            // There is no try/catch in this part, so anything the integration manager throws
            // reaches the caller unchanged.
            return await _integrationManager.Post<RequestSearch, PagingResult<TargetRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.SearchTargetRequest, searchModel);
        }

        /// <summary>
        /// Reads one target request by the caller's key on the same TargetRequest endpoint that
        /// Add, Edit and Remove use. The key is typed as object, so what it may hold is set by the
        /// integration manager's Get.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTargetRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TargetRequest, key);
        }

        /// <summary>
        /// Creates a target request from the model and returns the MasterRequestPostResponseModel
        /// produced for it.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddTargetRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TargetRequest, model);
        }

        /// <summary>
        /// The identifier sent with the Put is read from model.MasterRequestCode. The model must
        /// therefore already carry the code of the request being edited.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditTargetRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TargetRequest, model, model.MasterRequestCode) ;
        }
        /// <summary>
        /// Unlike EditTargetRequest, this posts the model to a separate UpdateTargetRequest
        /// endpoint instead of putting it to TargetRequest. No identifier is passed beyond what the
        /// model itself holds.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> UpdateTargetRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.UpdateTargetRequest, model);
        }

        /// <summary>
        /// The bool the server returns inside WebApiResponse is not inspected here, so callers must
        /// check it, along with the response itself, to know whether the delete happened.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTargetRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TargetRequest, key);
        }

        /// <summary>
        /// Takes an int id rather than an object key and calls the dedicated details endpoint. It
        /// returns the same ApiMasterRequestsModel shape as GetTargetRequest, so callers can treat
        /// both results alike.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTargetRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TargetRequestGetDetails, id);
        }

        /// <summary>
        /// Uses the GetTargetWithOutSigById endpoint, a route separate from TargetRequest, though
        /// the result type is the same ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTargetWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetTargetWithOutSigById, key);
        }



        /// <summary>
        /// Print business card requests repeat the target set: search, get, add, edit, remove,
        /// details and a without-signature lookup. Each operation has its own endpoint constant,
        /// and there is no separate Update call.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<WfPrintBusinessCardRequestOutPutGridModel>>> GetSearchPrintBusinessCardRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<WfPrintBusinessCardRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.SearchPrintBusinessCardRequest, searchModel);
        }

        /// <summary>
        /// Get, Add, Edit and Remove for business cards all share the PrintBusinessCardRequest
        /// endpoint, so changing that constant moves all four together.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPrintBusinessCardRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PrintBusinessCardRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddPrintBusinessCardRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PrintBusinessCardRequest, model);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditPrintBusinessCardRequest(ApiMasterRequestsModel model, object key)
        {
            // As in the other Edit methods, the Put identifier is taken from
            // model.MasterRequestCode.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PrintBusinessCardRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemovePrintBusinessCardRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PrintBusinessCardRequest, key);
        }

        /// <summary>
        /// The id is passed straight through as the key for the details endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPrintBusinessCardRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PrintBusinessCardRequestGetDetails, id);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPrintBusinessCardWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetPrintBusinessCardWithOutSigById, key);
        }

        /// <summary>
        /// Takes no arguments and returns the whole card-number list as LookupModel entries, with
        /// no paging or filter applied here.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetAllCardNo()
        {
            return await _integrationManager.Get<List<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetAllCardNo);
        }

        /// <summary>
        /// Medical inquiry requests follow the same pattern as business cards, with grid rows typed
        /// as WfMedicalInquiryRequestOutPutGridModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<WfMedicalInquiryRequestOutPutGridModel>>> GetSearchMedicalInquiryRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<WfMedicalInquiryRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.SearchMedicalInquiryRequest, searchModel);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMedicalInquiryRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.MedicalInquiryRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddMedicalInquiryRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.MedicalInquiryRequest, model);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditMedicalInquiryRequest(ApiMasterRequestsModel model, object key)
        {
            // The edited request is identified by model.MasterRequestCode.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.MedicalInquiryRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemoveMedicalInquiryRequest(object key)
        {
            // Returns the server's bool wrapped in WebApiResponse without checking it.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.MedicalInquiryRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMedicalInquiryRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.MedicalInquiryRequestGetDetails, id);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMedicalInquiryWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetMedicalInquiryWithOutSigById, key);
        }

        /// <summary>
        /// Reimbursement requests follow the same pattern. They add one extra lookup for signing
        /// details, which sends its id as a named parameter.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ReimbursementRequestOutPutGridModel>>> GetSearchReimbursementRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ReimbursementRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.SearchReimbursementRequest, searchModel);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetReimbursementRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.ReimbursementRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddReimbursementRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.ReimbursementRequest, model);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditReimbursementRequest(ApiMasterRequestsModel model, object key)
        {
            // The identifier for the Put is model.MasterRequestCode.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.ReimbursementRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemoveReimbursementRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.ReimbursementRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetReimbursementRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.ReimbursementRequestGetDetails, id);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetReimbursementWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetReimbursementWithOutSigById, key);
        }

        /// <summary>
        /// Returns sign-related details for one reimbursement request from the
        /// GetReimbursementReqtCustomDetailsById endpoint. The id is sent in a parameter dictionary
        /// under the name "requestId" rather than as a plain key.
        /// </summary>
        public async Task<WebApiResponse<ReimbursementReqtCustomDetailsSignModel>> GetReimbursementDetailsForSignByReqId(int requestId)

        {
            // Building a dictionary, as GetMeasureCategoryCodesByEmployee does, lets the value
            // reach the endpoint under an explicit name.
            IDictionary<string, Object> dic = new Dictionary<string, Object>()
            {
                { "requestId", requestId },
            };
            return await _integrationManager.Get<ReimbursementReqtCustomDetailsSignModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetReimbursementReqtCustomDetailsById, dic);
        }

        /// <summary>
        /// Purchases requests have the same operations, plus two helpers for consolidation: one
        /// lists requests not yet consolidated, and one fetches summary details for chosen
        /// requests.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PurchasesRequestOutPutGridModel>>> GetSearchPurchasesRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PurchasesRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.SearchPurchasesRequest, searchModel);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPurchasesRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PurchasesRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddPurchasesRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PurchasesRequest, model);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditPurchasesRequest(ApiMasterRequestsModel model, object key)
        {
            // model.MasterRequestCode supplies the identifier sent with the Put.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PurchasesRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPurchasesRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetPurchasesRequestWithOutSigById, key);
        }

        public async Task<WebApiResponse<bool>> RemovePurchasesRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PurchasesRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPurchasesRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.PurchasesRequestGetDetails, id);
        }

        /// <summary>
        /// The code is nullable and goes into the dictionary as it stands, so a null value reaches
        /// the integration manager, which decides what is sent for it.
        /// </summary>
        public async Task<WebApiResponse<IList<PurchasesRequestModel>>> GetNotConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode)
        {
            IDictionary<string, Object> dic = new Dictionary<string, Object>()
            {
                { "conslidatedPurchasesRequestCode", conslidatedPurchasesRequestCode },
            };
            return await _integrationManager.Get<IList<PurchasesRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetNotConslidatedPurchasesRequests, dic);
        }

        /// <summary>
        /// Several request codes are sent together as one named parameter rather than one call per
        /// code.
        /// </summary>
        public async Task<WebApiResponse<IList<PurchasesRequestDetailsModel>>> GetSummaryDetailsOfPurchasesRequests(List<int> purchasesRequestCodes)
        {
            IDictionary<string, Object> dic = new Dictionary<string, Object>()
            {
                { "purchasesRequestCodes", string.Join(",", purchasesRequestCodes) },
            };

            return await _integrationManager.Get<IList<PurchasesRequestDetailsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetSummaryDetailsOfPurchasesRequests, dic);
        }

        /// <summary>
        /// Time sheet search posts the same RequestSearch model and returns pages of
        /// TimeSheetRequestDetailOutPutGridModel rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TimeSheetRequestDetailOutPutGridModel>>> GetSearchTimeSheetRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<TimeSheetRequestDetailOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.SearchTimeSheetRequest, searchModel);
        }

        /// <summary>
        /// Get, Add, Edit and Remove for time sheets share the TimeSheetRequest endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTimeSheetRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TimeSheetRequest, key);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddTimeSheetRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TimeSheetRequest, model);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditTimeSheetRequest(ApiMasterRequestsModel model, object key)
        {
            // The Put identifier is again model.MasterRequestCode, so it must be set before
            // calling.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TimeSheetRequest, model, model.MasterRequestCode);
        }

        public async Task<WebApiResponse<bool>> RemoveTimeSheetRequest(object key)
        {
            // Deletes by key and returns the server's bool unchanged inside WebApiResponse.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TimeSheetRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTimeSheetRequestDetails(int id)
        {
            // The int id goes directly to the time sheet details endpoint.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.TimeSheetRequestGetDetails, id);
        }

        /// <summary>
        /// Uses the GetTimeSheetWithOutSigById endpoint, separate from TimeSheetRequest, and
        /// returns the same ApiMasterRequestsModel shape.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTimeSheetWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERPReportsApi), ApiEndPoints.GetTimeSheetWithOutSigById, key);
        }

    }
}
