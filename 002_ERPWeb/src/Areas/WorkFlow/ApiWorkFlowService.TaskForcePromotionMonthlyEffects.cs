/*
 * Forwards workflow request operations from the web layer to the remote workflow API for four
 * groups: task force, hire candidate, promotion and monthly effects requests. Every method
 * resolves the workflow API base address from the current user's client, passes a typed model, key
 * or parameter dictionary to _integrationManager together with an ApiEndPoints constant, and
 * returns the awaited WebApiResponse unchanged. Within a group, one endpoint constant often serves
 * get, add, edit and remove, and the HTTP verb chosen decides which operation runs. Apart from the
 * shared _integrationManager, no state is kept between calls. The Models alias below binds that
 * name to the root namespace, so Models.SSTWebClients, Models.Personal and Models.Common resolve
 * there and not to a nearer namespace of the same name.
 */
using Kendo.Mvc.UI;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region Task Force Request
        /// <summary>
        /// Searches are sent as POST so the RequestSearch filters and paging settings travel in the
        /// request body. The reply is read as a PagingResult page of grid rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TaskForceRequestOutPutGridModel>>> GetSearchTaskForceRequest(RequestSearch searchModel)
        {
            // The base address is looked up from the current user's client on every call, so each
            // request goes to whichever workflow API that user's client maps to.
            return await _integrationManager.Post<RequestSearch, PagingResult<TaskForceRequestOutPutGridModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SearchTaskForceRequest, searchModel);
        }
        /// <summary>
        /// Reads one task force request through GET on the TaskForceRequest endpoint, the same
        /// constant that add, edit and remove use with other verbs.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTaskForceRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.TaskForceRequest, key);
        }
        /// <summary>
        /// Creates a request by POSTing the full model. The reply is read as
        /// MasterRequestPostResponseModel, a different type from the model sent.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddTaskForceRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.TaskForceRequest, model);
        }
        /// <summary>
        /// The PUT is addressed by model.MasterRequestCode, so the model must already carry the
        /// code of the request being updated.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditTaskForceRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.TaskForceRequest, model, model.MasterRequestCode);
        }
        /// <summary>
        /// Removes through the same TaskForceRequest endpoint using DELETE. The bool inside the
        /// response is whatever the server reports for the removal.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTaskForceRequest(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.TaskForceRequest, key);
        }

        /// <summary>
        /// Details lookups take an int id and use a separate GetDetails endpoint instead of the
        /// keyed resource endpoint. The result type is still ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTaskForceRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.TaskForceRequestGetDetails, id);
        }

        /// <summary>
        /// Uses the GetTaskForceWithOutSigById endpoint with the same kind of key as
        /// GetTaskForceRequest. The return type is identical, so only the choice of method decides
        /// which server view is fetched.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetTaskForceWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetTaskForceWithOutSigById, key);
        }
        /// <summary>
        /// Takes no arguments and returns the whole list of TaskForceDirectionModel entries that
        /// the endpoint provides.
        /// </summary>
        public async Task<WebApiResponse<List<TaskForceDirectionModel>>> GetTaskForceDirections()
        {
            return await _integrationManager.Get<List<TaskForceDirectionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetTaskForceDirections);
        }

        #endregion

        #region Hire Candidate Request
        /// <summary>
        /// Hire candidate methods repeat the task force pattern of search, get, add, edit, remove,
        /// details and the WithOutSig read, each with its own endpoint constants.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<HireCandidateRequestOutPutGridModel>>> GetSearchHireCandidateRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<HireCandidateRequestOutPutGridModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SearchHireCandidateRequest, searchModel);
        }
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetHireCandidateRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.HireCandidateRequest, key);
        }

        /// <summary>
        /// Returns a bare string section code for the given new employees request code, which is
        /// sent as the key argument.
        /// </summary>
        public async Task<WebApiResponse<string>> GetSectionCodeByNewEmployeesRequestCode(int newEmployeesRequestCode)
        {
            return await _integrationManager.Get<string>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetSectionCodeByNewEmployeesRequestCode, newEmployeesRequestCode);
        }

        /// <summary>
        /// Same create flow as AddTaskForceRequest, but posted to the HireCandidateRequest
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddHireCandidateRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.HireCandidateRequest, model);
        }
        /// <summary>
        /// The PUT key comes from model.MasterRequestCode, so the code must be set on the model
        /// before this is called.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditHireCandidateRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.HireCandidateRequest, model, model.MasterRequestCode);
        }
        public async Task<WebApiResponse<bool>> RemoveHireCandidateRequest(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.HireCandidateRequest, key);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetHireCandidateRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.HireCandidateRequestGetDetails, id);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetHireCandidateRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetHireCandidateRequestWithOutSigById, key);
        }

        /// <summary>
        /// The code list becomes one comma-separated parameter value: for example ["A12", "B7"] is
        /// sent as "A12,B7". An empty list sends an empty string. A null list makes string.Join
        /// throw ArgumentNullException before any request is made.
        /// </summary>
        public async Task<WebApiResponse<List<int>>> GetForeignerUsersCodeHaveApprovalReq(List<string> recruitJobPositionCodeList)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "recruitJobPositionCodeList", string.Join(",",recruitJobPositionCodeList)}
            };
            return await _integrationManager.Get<List<int>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetForeignerUsersCodeHaveApprovalReq, param);
        }
        #endregion

        #region Promotion Request
        /// <summary>
        /// Promotion searches return pages of PromotionRequestGridModel. Unlike the master request
        /// groups, promotion add, confirm and edit send and receive ApiPromotionRequestModel in
        /// both directions.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PromotionRequestGridModel>>> GetSearchPromotionRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PromotionRequestGridModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SearchPromotionRequest, searchModel);
        }
        /// <summary>
        /// Reads one promotion request by key from the PromotionRequest endpoint, which also serves
        /// add, edit and remove.
        /// </summary>
        public async Task<WebApiResponse<ApiPromotionRequestModel>> GetPromotionRequest(object key)
        {
            return await _integrationManager.Get<ApiPromotionRequestModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PromotionRequest, key);
        }

        /// <summary>
        /// Fetches a GetNewAmountTotal result for one promotion request. The code is passed
        /// directly as the key, not wrapped in a parameter dictionary.
        /// </summary>
        public async Task<WebApiResponse<GetNewAmountTotal>> GetNewAmountTotalFunc(int promotionRequestCode)
        {
            return await _integrationManager.Get<GetNewAmountTotal>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetNewAmountTotalPromotionRequest, promotionRequestCode);
        }

        /// <summary>
        /// The reply is read as ApiPromotionRequestModel, the same type that was sent, not a
        /// separate post-response type.
        /// </summary>
        public async Task<WebApiResponse<ApiPromotionRequestModel>> AddPromotionRequest(ApiPromotionRequestModel model)
        {
            return await _integrationManager.Post<ApiPromotionRequestModel, ApiPromotionRequestModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PromotionRequest, model);
        }

        /// <summary>
        /// POSTs the whole promotion model to the ConfirmPromotionApproval endpoint instead of the
        /// PromotionRequest resource endpoint. Confirming approval is therefore a separate server
        /// action from saving with AddPromotionRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiPromotionRequestModel>> ConfirmPromotionApproval(ApiPromotionRequestModel model)
        {
            return await _integrationManager.Post<ApiPromotionRequestModel, ApiPromotionRequestModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.ConfirmPromotionApproval, model);
        }
        /// <summary>
        /// The PUT key is model.PromotionRequestCode, so the model must hold the code of an
        /// existing promotion request.
        /// </summary>
        public async Task<WebApiResponse<ApiPromotionRequestModel>> EditPromotionRequest(ApiPromotionRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiPromotionRequestModel, ApiPromotionRequestModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PromotionRequest, model, model.PromotionRequestCode);
        }
        public async Task<WebApiResponse<ApiPromotionRequestModel>> GetPromotionRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiPromotionRequestModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionRequestWithOutSigById, key);
        }

        /// <summary>
        /// Deletes through the PromotionRequest endpoint using DELETE. The bool inside the response
        /// reflects the server's result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePromotionRequest(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PromotionRequest, key);
        }

        /// <summary>
        /// Returns PromotionRequestCustomDetailsModel, the same type as
        /// PrepareClientPromotionRequestSignature, but from the PromotionRequestGetDetails endpoint
        /// and keyed by id alone.
        /// </summary>
        public async Task<WebApiResponse<PromotionRequestCustomDetailsModel>> GetPromotionRequestDetails(int id)
        {
            return await _integrationManager.Get<PromotionRequestCustomDetailsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PromotionRequestGetDetails, id);
        }

        /// <summary>
        /// Differs from GetPromotionEmpSalaryDetails further down: this one takes only a promotion
        /// request code and returns a single ApiPromotionRequestDetailModel from its own endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiPromotionRequestDetailModel>> GetPromotionEmpSalaryDetailss(int promotionRequestCode)
        {
            return await _integrationManager.Get<ApiPromotionRequestDetailModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionEmpSalaryDetailss, promotionRequestCode);
        }

        /// <summary>
        /// Cancelling is a POST with a null body. The id travels only in the parameter dictionary
        /// under the name "id", so the endpoint must read it from there.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelPromotionRequest(int id)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "id", id }
            };
            return await _integrationManager.Post<object, bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.CancelPromotionRequest, null, param);
        }

        /// <summary>
        /// A null promotionRequestCode is replaced with 0, so a number is always sent. For example,
        /// GetPositionCondition("P1", null) sends positionCode=P1 and promotionRequestCode=0.
        /// </summary>
        public async Task<WebApiResponse<List<PromotionRequestConditionModel>>> GetPositionCondition(string positionCode, int? promotionRequestCode)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "positionCode", positionCode},
                { "promotionRequestCode", promotionRequestCode ?? 0 }
            };
            return await _integrationManager.Get<List<PromotionRequestConditionModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionPositionConditionRead, param);
        }

        /// <summary>
        /// The employee code is sent as a named parameter, employeeCode, rather than as a
        /// positional key like the details methods use.
        /// </summary>
        public async Task<WebApiResponse<PromotionRequestCommonDataModel>> GetCommonDataPromotion(int employeeCode)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "employeeCode", employeeCode }
            };
            return await _integrationManager.Get<PromotionRequestCommonDataModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetCommonDataPromotion, param);
        }

        /// <summary>
        /// Unlike GetPositionCondition, a null promotionRequestCode goes into the dictionary as
        /// null with no default. The reply is a list of salary items for employeeCode.
        /// </summary>
        public async Task<WebApiResponse<List<Models.Personal.SalaryItemModel>>> GetPromotionEmpSalaryDetails(int employeeCode, int? promotionRequestCode)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "employeeCode", employeeCode },
                {"promotionRequestCode", promotionRequestCode }
            };
            return await _integrationManager.Get<List<Models.Personal.SalaryItemModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionEmpSalaryDetails, param);
        }

        /// <summary>
        /// Takes no arguments and returns the full list of promotion reasons from the workflow API.
        /// </summary>
        public async Task<WebApiResponse<List<Models.Common.PromotionReasonModel>>> GetPromotionReasons()
        {
            return await _integrationManager.Get<List<Models.Common.PromotionReasonModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionReasons);
        }

        /// <summary>
        /// Both ids travel as named parameters in one dictionary, and the reply is a single
        /// EmployeeTrackModel.
        /// </summary>
        public async Task<WebApiResponse<EmployeeTrackModel>> GetEmpTrackOverLoadBudget(int employeeId, int requestTypeId)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "employeeId", employeeId },{"requestTypeId", requestTypeId }
            };
            return await _integrationManager.Get<EmployeeTrackModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetEmployeeTrackOverLoadBudget, param);
        }


        /// <summary>
        /// Takes a RequestSearch but returns a plain list, not a PagingResult, so callers get no
        /// paging metadata from this method.
        /// </summary>
        public async Task<WebApiResponse<List<PromotionRequestSignatureGridModel>>> GetPromotionRequestSignatureByClientUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, List<PromotionRequestSignatureGridModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionRequestSignatureByClientUser, searchModel);
        }
        /// <summary>
        /// Sends requestId and branchId as named parameters. PrepareClientPromotionRequestSignature
        /// sends the same pair to a different endpoint and gets a details model back instead of a
        /// list.
        /// </summary>
        public async Task<WebApiResponse<List<ApiPromotionRequestSignatureModel>>> GetPromotionRequestSignaturesByBranch(int requestId, int branchId)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "requestId", requestId },
                { "branchId", branchId }
            };
            return await _integrationManager.Get<List<ApiPromotionRequestSignatureModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionsRequestSignature, param);
        }
        /// <summary>
        /// Another POSTed search, but it returns an unpaged list of full ApiPromotionRequestModel
        /// records from the client history endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<ApiPromotionRequestModel>>> GetClientPromotionSearchHistoryRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, List<ApiPromotionRequestModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetClientPromotionRequestHistory, searchModel);
        }
        /// <summary>
        /// Builds the same requestId and branchId dictionary as
        /// GetPromotionRequestSignaturesByBranch and reads a PromotionRequestCustomDetailsModel
        /// from the prepare endpoint.
        /// </summary>
        public async Task<WebApiResponse<PromotionRequestCustomDetailsModel>> PrepareClientPromotionRequestSignature(int requestId, int branchId)
        {
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { "requestId", requestId },
                { "branchId", branchId }
            };
            return await _integrationManager.Get<PromotionRequestCustomDetailsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.PrepareClientPromotionRequestSignature, param);
        }

        /// <summary>
        /// Posts a signature model and reads back an int. SavePromotionRequestSignature has the
        /// same shape but targets a different endpoint, so swapping the two calls would send the
        /// signature to the wrong server action.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveClientPromotionRequestSignature(ApiPromotionRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiPromotionRequestSignatureModel, int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SaveClientPromotionRequestSignature, Model);
        }

        /// <summary>
        /// Paged counterpart of GetPromotionRequestSignatureByClientUser: it posts the same
        /// RequestSearch but reads a PagingResult from a different endpoint.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PromotionRequestSignatureGridModel>>> GetPromotionRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PromotionRequestSignatureGridModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionRequestSignaturesByUser, searchModel);
        }


        /// <summary>
        /// Same signature model and int reply as SaveClientPromotionRequestSignature, posted to the
        /// SavePromotionRequestSignature endpoint.
        /// </summary>
        public async Task<WebApiResponse<int>> SavePromotionRequestSignature(ApiPromotionRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiPromotionRequestSignatureModel, int>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SavePromotionRequestSignature, Model);
        }
        /// <summary>
        /// Returns one signature by its id. GetPromotionRequestSignatures, just below, returns a
        /// list for an id.
        /// </summary>
        public async Task<WebApiResponse<ApiPromotionRequestSignatureModel>> GetPromotionRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiPromotionRequestSignatureModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionRequestSignatureById, id);
        }
        /// <summary>
        /// Passes the id as the key and reads a list of signatures from the
        /// GetPromotionRequestSignatures endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<ApiPromotionRequestSignatureModel>>> GetPromotionRequestSignatures(int id)
        {
            return await _integrationManager.Get<List<ApiPromotionRequestSignatureModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.GetPromotionRequestSignatures, id);
        }
        #endregion

        #region Monthly Effects Request
        /// <summary>
        /// Monthly effects requests reuse ApiMasterRequestsModel and MasterRequestPostResponseModel
        /// and mirror the task force group, with their own MonthlyEffectsRequest endpoints.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<WfMonthlyEffectsRequestOutPutGridModel>>> GetSearchMonthlyEffectsRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<WfMonthlyEffectsRequestOutPutGridModel>>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.SearchMonthlyEffectsRequest, searchModel);
        }
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMonthlyEffectsRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.MonthlyEffectsRequest, key);
        }
        /// <summary>
        /// Creates a monthly effects request by POSTing the full model to the MonthlyEffectsRequest
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddMonthlyEffectsRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.MonthlyEffectsRequest, model);
        }
        /// <summary>
        /// The PUT key is taken from model.MasterRequestCode, so the model must carry the code of
        /// the request being edited.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditMonthlyEffectsRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.MonthlyEffectsRequest, model, model.MasterRequestCode);
        }
        /// <summary>
        /// Removes through the MonthlyEffectsRequest endpoint using DELETE, and returns the
        /// server's bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMonthlyEffectsRequest(object key)
        {
            return await _integrationManager.Delete<bool>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.MonthlyEffectsRequest, key);
        }
        /// <summary>
        /// Details are read by int id from the MonthlyEffectsRequestGetDetails endpoint, separate
        /// from the keyed resource endpoint used by GetMonthlyEffectsRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMonthlyEffectsRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Workflow), ApiEndPoints.MonthlyEffectsRequestGetDetails, id);
        }
        #endregion
    }
}
