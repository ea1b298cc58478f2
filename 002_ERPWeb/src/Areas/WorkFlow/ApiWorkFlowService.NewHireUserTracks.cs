/*
 * Forwards new-hire request, basis and band-salary configuration, other-employee track, user
 * request track, replacement employee, overtime Symphony request and budget calls to the ERP web
 * API, as one part of the partial ApiWorkFlowService class. Every method takes the same path: it
 * resolves the ERP API from CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), picks an
 * ApiEndPoints constant, and hands a key, a filter dictionary or a request body to the shared
 * _integrationManager field's Get, Post, Put or Delete. No method adds checks, caching or error
 * handling, so the WebApiResponse from _integrationManager reaches the caller as is, and any
 * exception from the awaited call passes straight through. The only state the methods share is
 * _integrationManager and the current user, which is read again on every call, and they need no
 * call order among themselves.
 */
using global::Models.SSTWebClients;
using global::Models.WorkFlow;
using global::Models.WorkFlow.ApiDto;
using SST.Integration;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Helper;
using global::Models.Personal;
using global::Models.Common;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        /// <summary>
        /// Reads one new-hire request by key from the NewHireRequest endpoint. AddNewHireRequest,
        /// EditNewHireRequest and RemoveNewHireRequest use the same endpoint constant, so the
        /// _integrationManager method each one calls (Get, Post, Put or Delete) is what tells the
        /// operations apart.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<global::Models.WorkFlow.ApiNewHireRequestModel>> GetNewHireRequest(object key)
        {
            return await _integrationManager.Get<ApiNewHireRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewHireRequest, key, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<List<KeepingModel>>> GetNewHireRequestKeeping(int? newHireRequestCode)
        {
            // A null newHireRequestCode boxes to a null object, so the dictionary still holds the
            // entry, with a null value, instead of leaving it out.
            var filtters = new Dictionary<string, object>()
            {
                { "newHireRequestCode", newHireRequestCode}
            };
            return await _integrationManager.Get<List<KeepingModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetKeepingHireRequest, filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// Both filters can be null, positionCode as a string reference and newHireRequestCode as
        /// an empty int?. Each entry is added either way.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<NewHireRequestConditionModel>>> GetNewHirePositionCondition(string positionCode, int? newHireRequestCode)
        {
            var filtters = new Dictionary<string, object>()
            {
                { "positionCode", positionCode},
                { "newHireRequestCode", newHireRequestCode}
            };
            return await _integrationManager.Get<List<NewHireRequestConditionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHirePositionCondition, filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// isForDetail is a non-nullable bool, so it is always sent as true or false next to a
        /// newHireRequestCode that may be null. The endpoint constant is GetDocumentsFilesRead.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<NewHireRequestFilesModel>>> GetNewHireDocumentsFiles(int? newHireRequestCode, bool isForDetail)
        {
            var filtters = new Dictionary<string, object>()
            {
                { "newHireRequestCode", newHireRequestCode},
                { "isForDetail", isForDetail}
            };
            return await _integrationManager.Get<List<NewHireRequestFilesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetDocumentsFilesRead, filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// The model is posted as the body, and the response is typed as the same
        /// ApiNewHireRequestModel that was sent.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiNewHireRequestModel>> AddNewHireRequest(ApiNewHireRequestModel model)
        {
            return await _integrationManager.Post<ApiNewHireRequestModel, ApiNewHireRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewHireRequest, model, pIsNetworkCall: true);
        }

        /// <summary>
        /// The identifier sent with the Put is model.NewHireRequestCode. For example, a model whose
        /// NewHireRequestCode is 42 is sent to NewHireRequest with 42 as the key, so the model must
        /// carry the code of the record being edited.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiNewHireRequestModel>> EditNewHireRequest(ApiNewHireRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiNewHireRequestModel, ApiNewHireRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewHireRequest, model, model.NewHireRequestCode, pIsNetworkCall: true);
        }
        /// <summary>
        /// Uses the same key-based Get as GetNewHireRequest and returns the same model type, but
        /// calls the GetNewHireRequestWithOutSigById endpoint.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiNewHireRequestModel>> GetNewHireRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiNewHireRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestWithOutSigById, key, pIsNetworkCall: true);
        }
        /// <summary>
        /// The bool inside the response is passed through exactly as the API reports it. This
        /// method does not check it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveNewHireRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewHireRequest, key, pIsNetworkCall: true);
        }
        /// <summary>
        /// id is a non-nullable int, unlike the object keys above, so a details lookup always sends
        /// a concrete number as the key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<NewHireRequestCustomDetailsModel>> GetNewHireRequestDetails(int id)
        {
            return await _integrationManager.Get<NewHireRequestCustomDetailsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.NewHireRequestGetDetails, id , pIsNetworkCall: true);
        }
        /// <summary>
        /// Cancels through a Post with a null body. The request id is sent only in the filter
        /// dictionary, under the name "id".
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CancelNewHireRequest(int id)
        {
            var filtters = new Dictionary<string, object>()
            {
                { "id", id}
            };
            // The last argument is a positional true, where the other calls in this class pass a
            // named pIsNetworkCall.
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CancelNewHireRequest, null, filtters, true);
        }
        /// <summary>
        /// Reads the signatures of one request with an int id. GetNewHireRequestsSignatures,
        /// further down, calls the same GetNewHireRequestSignatures endpoint with a long id and the
        /// same return type.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ApiNewHireRequestSignatureModel>>> GetNewHireRequestSignatures(int id)
        {
            return await _integrationManager.Get<List<ApiNewHireRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestSignatures, id, pIsNetworkCall: true);
        }
        /// <summary>
        /// The id parameter is sent under the filter name newHireRequestCode, not "id", and may be
        /// null. locationCode is a byte, so its values run only from 0 to 255.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<NewHireRequestPrepareSaveModel>> GetNewHireRequestPrepareSave(int? id, byte locationCode)
        {
            var filtters = new Dictionary<string, object>()
            {
                { "newHireRequestCode", id},
                { "locationCode", locationCode}
            };
            return await _integrationManager.Get<NewHireRequestPrepareSaveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestPrepareSave,filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// Sends no key and no filters. The whole lookup model comes back from one Get.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<NewHireRequestLookupsModel>> GetNewHireRequestLookups()
        {
            return await _integrationManager.Get<NewHireRequestLookupsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestLookups, pIsNetworkCall: true);
        }
        /// <summary>
        /// Both codes are non-nullable ints, so both filter entries always hold a number. The
        /// result type, NewHireRequestCustDetailForSignModel, is separate from the
        /// NewHireRequestCustomDetailsModel returned by GetNewHireRequestDetails.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<NewHireRequestCustDetailForSignModel>> GetNewHireRequestForSaveSignature(int newHireRequestCode, int newHireRequestSignatureCode)
        {
            var filtters = new Dictionary<string, object>()
            {
                { "newHireRequestCode", newHireRequestCode},
                { "newHireRequestSignatureCode", newHireRequestSignatureCode},
            };
            return await _integrationManager.Get<NewHireRequestCustDetailForSignModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestForSaveSignature,filtters, pIsNetworkCall: true);
        }

        


        /// <summary>
        /// Calls the BasisConfiguration endpoint with no key and reads an IList of BasisModel.
        /// GetBasisConfiguration calls the same endpoint with a key and reads a single BasisModel,
        /// so the two differ only in the key and the expected result type.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BasisModel>>> GetBasisConfigurationList()
        {  
            return await _integrationManager.Get<IList<BasisModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BasisConfiguration, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<List<BasisModel>>> BasisConfiguration_Read(BasisQuickSearchModel search)
        {
            // Posts the BasisQuickSearchModel as the body to the GetBandSalaryConfigurationSearch
            // endpoint. The result is a plain List, not wrapped in a PagingResult.
            return await _integrationManager.Post<BasisQuickSearchModel, List<BasisModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBandSalaryConfigurationSearch, search, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<BasisModel>> GetBasisConfiguration(object key)
        {
            return await _integrationManager.Get<BasisModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BasisConfiguration, key, pIsNetworkCall: true);
        }
        /// <summary>
        /// Sends the whole batch in one Post body, with no key and without Put. The response is
        /// typed as a list of BasisModel.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<BasisModel>>> EditListBandSalaryConfiguration(List<BasisModel> model)
        {
            return await _integrationManager.Post<List<BasisModel>, List<BasisModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.EditListBandSalaryConfiguration, model, pIsNetworkCall: true);
        }
        /// <summary>
        /// A Get with no parameters for assignment-request band salaries. It returns the same
        /// BasisModel type as the configuration calls above.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<BasisModel>>> GetAssignmentRequestBandSalary()
        {
            return await _integrationManager.Get<List<BasisModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetAssignmentRequestBandSalary, pIsNetworkCall: true);
        }




        /// <summary>
        /// Posts the SerchEmpTrackModel search and reads rows wrapped in a PagingResult of
        /// ApiOtherEmployeeTrackModel, unlike the plain lists returned by the configuration calls.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<ApiOtherEmployeeTrackModel>>> GetOtherEmployeeTrackSearch(SerchEmpTrackModel search)
        {
            return await _integrationManager.Post<SerchEmpTrackModel, PagingResult<ApiOtherEmployeeTrackModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetOtherEmployeeTrackSearch, search, pIsNetworkCall: true);
        }

        public async Task<SST.Integration.Dto.WebApiResponse<CustomOtherEmpTrackGetSaveModel>> GetForSaveOtherEmployeeTrack(int? id)
        {
            // A null id is still sent as an "id" entry with a null value, because a nullable int
            // boxes to null.
            var filtters = new Dictionary<string, object>()
            {
                { "id", id}
            };
            return await _integrationManager.Get<CustomOtherEmpTrackGetSaveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetForSaveOtherEmployeeTrack, filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// The save result is typed as List&lt;bool&gt;, unlike the single bool returned by other
        /// saves such as AddUserRequestTrack.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<bool>>> AddWfOtherEmployeeTrack(CustomSaveOtherEmployeeTrackModel model)
        {
            return await _integrationManager.Post<CustomSaveOtherEmployeeTrackModel, List<bool>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveTrackOtherEmployeeTrack, model, pIsNetworkCall: true);
        }
        /// <summary>
        /// Deletes through its own DeleteOtherEmployeeTrack endpoint constant, not through a shared
        /// endpoint as RemoveNewHireRequest does.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOtherEmployeeTrack(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.DeleteOtherEmployeeTrack, key, pIsNetworkCall: true);
        }

        /// <summary>
        /// isOverloadBudget defaults to false, so callers that leave it out still send the entry,
        /// with false. The requestTypeId parameter is sent under the filter name requestTypeCode,
        /// while GetVacationEmployeeTrack sends its requestTypeId under the name requestTypeId.
        /// Each name is passed to Get exactly as written.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiEmployeeTrackWithExtraDetailModel>> GetOtherEmployeeTrackFromOtherEmp(int employeeId, int requestTypeId, int otherCode, bool isOverloadBudget = false)
        {
            var filtters = new Dictionary<string, object>()
            {
                { "employeeId", employeeId},
                { "requestTypeCode", requestTypeId},
                { "otherCode", otherCode},
                { "isOverloadBudget", isOverloadBudget}
            };
            return await _integrationManager.Get<ApiEmployeeTrackWithExtraDetailModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetOtherEmployeeTrackFromOtherEmp, filtters, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<ApiOtherEmployeeTrackModel>> GetVacationEmployeeTrack(int employeeId, int requestTypeId, byte? vacationCode)
        {
            // vacationCode is a nullable byte. When it is null the entry is kept with a null
            // value, and when it is set its value lies between 0 and 255.
            var filtters = new Dictionary<string, object>()
            {
                { "employeeId", employeeId},
                { "requestTypeId", requestTypeId},
                { "vacationCode", vacationCode}
            };
            return await _integrationManager.Get<ApiOtherEmployeeTrackModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetVacationEmployeeTrack, filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// Posts the whole EmployeeSearch as the body to CheckEmployeesHaveTrackOther and reads a
        /// single bool for the entire search, not one result per employee.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CheckEmployeesHaveTrack(EmployeeSearch employeeSearch)
        {
            return await _integrationManager.Post<EmployeeSearch, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CheckEmployeesHaveTrackOther, employeeSearch, pIsNetworkCall: true);
        }

         

        /// <summary>
        /// userId may be null. It is passed directly as the Get key, not inside a filter
        /// dictionary.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ApiEmployeeTrackModel>>> GetAllUserTrack(int? userId)
        {
            return await _integrationManager.Get<List<ApiEmployeeTrackModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetAllUserTrack, userId, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<CustomUserTrackRequestGetSaveModel>> GetForSaveUserRequestTrack(int? id, int userId)
        {
            // id may be null, while userId is always a number. Both are sent as filters named
            // after their parameters.
            var filtters = new Dictionary<string, object>()
            {
                { "id", id},
                { "userId", userId}
            };
            return await _integrationManager.Get<CustomUserTrackRequestGetSaveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetForSaveUserRequestTrack, filtters, pIsNetworkCall: true);
        }
        /// <summary>
        /// Posts the ApiEmployeeTrackModel to SaveUserRequestTrack. The response is typed as a
        /// single bool.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> AddUserRequestTrack(ApiEmployeeTrackModel model)
        {
            return await _integrationManager.Post<ApiEmployeeTrackModel, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveUserRequestTrack, model, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveUserRequestTrack(object key)
        {
            // Key-based Delete against its own DeleteUserRequestTrack endpoint constant.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.DeleteUserRequestTrack, key, pIsNetworkCall: true);
        }
        /// <summary>
        /// userId is a non-nullable int passed as the key to the GetAllSecGroup endpoint constant,
        /// whose name is singular.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<SecurityGroupModel>>> GetAllSecGroups(int userId)
        {
            return await _integrationManager.Get<List<SecurityGroupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetAllSecGroup, userId, pIsNetworkCall: true);
        }
        /// <summary>
        /// Posts a RequestSearch body. GetSearchOverTimeSymphonyRequest also posts a RequestSearch,
        /// and each reads a PagingResult of a different row type.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<ApiNewHireRequestModel>>> GetNewHireRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiNewHireRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestSignaturesByUser, searchModel, pIsNetworkCall: true);
        }
        /// <summary>
        /// The save is typed as returning an int rather than a bool or the model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> SaveNewHireRequestSignature(ApiNewHireRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiNewHireRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveNewHireRequestSignature, Model, pIsNetworkCall: true);
        }
        /// <summary>
        /// Reads one signature by id from the GetNewHireRequestsSignaturesById endpoint constant,
        /// with "Requests" in the plural.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiNewHireRequestSignatureModel>> GetNewHireRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiNewHireRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestsSignaturesById, id, pIsNetworkCall: true);
        }
        /// <summary>
        /// Same endpoint and return type as GetNewHireRequestSignatures, but this one takes a long
        /// id instead of an int.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ApiNewHireRequestSignatureModel>>> GetNewHireRequestsSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiNewHireRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNewHireRequestSignatures, id, pIsNetworkCall: true);
        }
       
        /// <summary>
        /// Posts the search and reads a List of ReplacementEmployeeModel. SaveReplacementEmployee
        /// posts a list of that same type back.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ReplacementEmployeeModel>>> GetReplacementEmployeesBySections(CustomReplacementEmployeeSearchModel search)
        {
            return await _integrationManager.Post<CustomReplacementEmployeeSearchModel, List<ReplacementEmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetReplacementEmployeesBySections, search, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> SaveReplacementEmployee(List<ReplacementEmployeeModel> replacementEmployeeList)
        {
            // Sends the whole list in one Post body and reads a single bool for the batch.
            return await _integrationManager.Post<List<ReplacementEmployeeModel>, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveReplacementEmployee, replacementEmployeeList, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<List<string>>> GetReplacementSections(int? employeeCode)
        {
            // employeeCode may be null and is passed directly as the key. The result is a list of
            // plain strings.
            return await _integrationManager.Get<List<string>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetReplacementSections, employeeCode, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<OverTimeSymphonyQueryGridModel>>> GetSearchOverTimeSymphonyRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<OverTimeSymphonyQueryGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchOverTimeSymphonyRequest, searchModel, pIsNetworkCall: true);
        }
        /// <summary>
        /// The overtime Symphony calls take long ids, where the new-hire calls above mostly take
        /// int ids.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<OverTimeSymphonyQueryDetailModel>> GetOverTimeSymphonyRequestDetails(long id)
        {
            return await _integrationManager.Get<OverTimeSymphonyQueryDetailModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.OverTimeSymphonyRequestGetDetails, id , pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel>> GetForSaveOverTimeSymphony(long? id)
        {
            // A null id is kept as an "id" entry with a null value.
            var filtters = new Dictionary<string, object>()
            {
                { "id", id}
            };
            return await _integrationManager.Get<OverTimeSymphonyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetForSaveOverTimeSymphonyRequest, filtters, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel>> AddOverTimeSymphonyRequest(OverTimeSymphonyRequestModel model)
        {
            // Posts the model and reads back a response typed as the same
            // OverTimeSymphonyRequestModel.
            return await _integrationManager.Post<OverTimeSymphonyRequestModel, OverTimeSymphonyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.OverTimeSymphonyRequest, model, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel>> EditOverTimeSymphonyRequest(OverTimeSymphonyRequestModel model, object key)
        {
            // The Put identifier is model.OverTimeRequestId, so the model must hold the id of the
            // request being edited.
            return await _integrationManager.Put<OverTimeSymphonyRequestModel, OverTimeSymphonyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.OverTimeSymphonyRequest, model, model.OverTimeRequestId, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<OverTimeRequestAddingModel>> GetForAddOverTimeSymphony()
        {
            // Takes no key or filters and reads an OverTimeRequestAddingModel, a type separate
            // from the OverTimeSymphonyRequestModel returned by GetForSaveOverTimeSymphony.
            return await _integrationManager.Get<OverTimeRequestAddingModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetForAddOverTimeSymphonyRequest, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<List<OverTimeSymphonyRequestSignatureDetailModel>>> GetAllSigByOverTimeSymphonyRequest(long id)
        {
            // The long id is passed directly as the Get key, and the result is a list of signature
            // detail rows.
            return await _integrationManager.Get<List<OverTimeSymphonyRequestSignatureDetailModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetAllSigByOverTimeSymphonyRequest, id, pIsNetworkCall: true);
        }
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetModel>> GetBudgetDetailsBysectionCode(string sectionCode)
        {
            // sectionCode may be null. It is sent under the filter name "sectionCode", and a
            // single BudgetModel comes back.
            var filtters = new Dictionary<string, object>()
            {
                { "sectionCode", sectionCode}
            };
            return await _integrationManager.Get<BudgetModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBudgetDetailsBysectionCode, filtters, pIsNetworkCall: true);
        }
    }
}
