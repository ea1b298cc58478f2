/*
 * Forwards overtime-request, signature, final-signature, position-task and HR lookup calls to a
 * remote service through _integrationManager, and returns its WebApiResponse wrapper as is. Each
 * method resolves the base address afresh from the current user's client via
 * GetApiByKey(ClientApi.Attendance). It then picks an ApiEndPoints constant and an HTTP verb, and
 * passes the model, a raw key, a dictionary of named values, or nothing. The only state read is
 * _integrationManager and the current user, and none of these methods needs another to have run
 * first. The Models alias makes the Models.* names below bind to the root Models namespace rather
 * than to one found while searching the enclosing ERPWeb namespaces.
 */
using Models.Common;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.WorkFlow;
using SST.Integration;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        //OverTimeRequest
        public async Task<WebApiResponse<SSTArchitectureBase.Paging.PagingResult<OverTimeRequestGridModel>>> GetSearchOverTimeRequest(RequestSearch searchModel) => await _integrationManager.Post<RequestSearch, SSTArchitectureBase.Paging.PagingResult<OverTimeRequestGridModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.SearchOverTimeRequest, searchModel);
        /// <summary>
        /// Reads one request through the OverTimeRequest endpoint, passing the key directly. Add,
        /// Edit and Remove below use the same endpoint and differ only in the verb: GET here, then
        /// POST, PUT and DELETE.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> GetOverTimeRequest(object key) => await _integrationManager.Get<ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.OverTimeRequest, key);
        /// <summary>
        /// Creates a request by posting the model as the body to the same endpoint used for
        /// reading, updating and deleting. The reply is typed as the same model.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> AddOverTimeRequest(ApiOverTimeRequestModel model) => await _integrationManager.Post<ApiOverTimeRequestModel, ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.OverTimeRequest, model);
        /// <summary>
        /// The record addressed by the PUT comes from model.OverTimeRequestId, so the model has to
        /// carry its id before this is called. The model is also sent as the body.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> EditOverTimeRequest(ApiOverTimeRequestModel model, object key) => await _integrationManager.Put<ApiOverTimeRequestModel, ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.OverTimeRequest, model, model.OverTimeRequestId);
        /// <summary>
        /// Same shape as GetOverTimeRequest, with the key passed directly, but aimed at the
        /// GetOverTimeRequestWithOutSigById endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> GetOverTimeRequestWithOutSigById(object key) => await _integrationManager.Get<ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestWithOutSigById, key);
        /// <summary>
        /// Deletes through the shared OverTimeRequest endpoint and returns the service's bool reply
        /// inside the wrapper.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveOverTimeRequest(object key) => await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.OverTimeRequest, key);
        /// <summary>
        /// Takes a typed long id rather than object and passes it straight through as the key for
        /// the details endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> GetOverTimeRequestDetails(long id) => await _integrationManager.Get<ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.OverTimeRequestGetDetails, id);
        /// <summary>
        /// Cancels with a POST that sends a null body. The id travels in the dictionary argument
        /// under the name "id", unlike the Get and Delete calls above, which pass the key directly.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelOverTimeRequest(long id)
        {
            var request = new Dictionary<string, object> { { "id", id } };
            return await _integrationManager.Post<object, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.CancelOverTimeRequest, null, request);
        }
        /// <summary>
        /// id is long?, so the dictionary entry may hold null instead of a number. It is passed
        /// through unchanged and not rejected here; a value such as 15 goes out as "id" = 15.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> PrepareOverTimeRequest(long? id)
        {
            var request = new Dictionary<string, object> { { "id", id } };
            return await _integrationManager.Get<ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PrepareOverTimeRequest, request);
        }
        /// <summary>
        /// Fetches a request for signing through the GetDetailsForSign endpoint, in the same
        /// named-"id" dictionary style as PrepareOverTimeRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestModel>> GetDetailsForSign(long id)
        {
            var request = new Dictionary<string, object> { { "id", id } };
            return await _integrationManager.Get<ApiOverTimeRequestModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetDetailsForSign, request);
        }
        /// <summary>
        /// This method and the next both take an int employee code, pass it directly as the key,
        /// and return an EmployeeInfoDataModel, each from its own endpoint.
        /// </summary>
        public async Task<WebApiResponse<EmployeeInfoDataModel>> GetEmployeeInfoCustomForOverTimeRequest(int employeeCode) => await _integrationManager.Get<EmployeeInfoDataModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetEmployeeInfoForOverTimeRequest, employeeCode);
        public async Task<WebApiResponse<EmployeeInfoDataModel>> GetEmployeeTrackOverTimeHoursCount(int employeeCode) => await _integrationManager.Get<EmployeeInfoDataModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetEmployeeTrackOverTimeHoursCount, employeeCode);
        //OverTimeRequestSignature
        public async Task<WebApiResponse<SSTArchitectureBase.Paging.PagingResult<OverTimeRequestSignatureGridDto>>> GetOverTimeRequestSignaturesByUser(RequestSearch searchModel) => await _integrationManager.Post<RequestSearch, SSTArchitectureBase.Paging.PagingResult<OverTimeRequestSignatureGridDto>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestSignaturesByUser, searchModel);
        /// <summary>
        /// Saves a signature by posting the model as the body. The reply is an int, not the saved
        /// model.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveOverTimeRequestSignature(ApiOverTimeRequestSignatureModel Model) => await _integrationManager.Post<ApiOverTimeRequestSignatureModel, int>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.SaveOverTimeRequestSignature, Model);
        /// <summary>
        /// Returns a single signature for an int id, whereas GetOverTimeRequestSignatures below
        /// takes a long and returns a list.
        /// </summary>
        public async Task<WebApiResponse<ApiOverTimeRequestSignatureModel>> GetOverTimeRequestSignaturesById(int id) => await _integrationManager.Get<ApiOverTimeRequestSignatureModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestSignatureById, id);
        public async Task<WebApiResponse<List<ApiOverTimeRequestSignatureModel>>> GetOverTimeRequestSignatures(long id) => await _integrationManager.Get<List<ApiOverTimeRequestSignatureModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestSignatures, id);

        //OverTimeRequestFinalSignature
        public async Task<WebApiResponse<SSTArchitectureBase.Paging.PagingResult<OverTimeRequestFinalSignatureGridModel>>> GetOverTimeRequestFinalSignaturesByUser(RequestSearch searchModel) => await _integrationManager.Post<RequestSearch, SSTArchitectureBase.Paging.PagingResult<OverTimeRequestFinalSignatureGridModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestFinalSignaturesByUser, searchModel);
        /// <summary>
        /// The final-signature methods mirror the signature group: save by POST with an int reply,
        /// one record by int id, a list by long id, and a paged POST search above.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveOverTimeRequestFinalSignature(ApiOverTimeRequestFinalSignatureModel Model) => await _integrationManager.Post<ApiOverTimeRequestFinalSignatureModel, int>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.SaveOverTimeRequestFinalSignature, Model);
        public async Task<WebApiResponse<ApiOverTimeRequestFinalSignatureModel>> GetOverTimeRequestFinalSignaturesById(int id) => await _integrationManager.Get<ApiOverTimeRequestFinalSignatureModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestFinalSignatureById, id);
        public async Task<WebApiResponse<List<ApiOverTimeRequestFinalSignatureModel>>> GetOverTimeRequestFinalSignatures(long id) => await _integrationManager.Get<List<ApiOverTimeRequestFinalSignatureModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetOverTimeRequestFinalSignatures, id);

        /// <summary>
        /// Sends the id inside a named dictionary. The result type, OverTimeFinalSigDetailSModel,
        /// differs from the final-signature model used by save and get.
        /// </summary>
        public async Task<WebApiResponse<OverTimeFinalSigDetailSModel>> PrepareOverTimeRequestFinalSignature(long id)
        {
            var request = new Dictionary<string, object> { { "id", id } };
            return await _integrationManager.Get<OverTimeFinalSigDetailSModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PrepareOverTimeRequestFinalSignature, request);
        }

        /// <summary>
        /// Shares RequestSearch with the paged searches, but this POST returns a plain List rather
        /// than a PagingResult, so no paging data comes back with it.
        /// </summary>
        public async Task<WebApiResponse<List<OverTimeRequestCalculateEmpOvertimeView>>> CalculateEmployeesOvertimeFinal(RequestSearch searchModel) => await _integrationManager.Post<RequestSearch, List<OverTimeRequestCalculateEmpOvertimeView>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.CalculateEmployeesOvertimeFinal, searchModel);

        /// <summary>
        /// Sends the request type id directly as the key to GetRequestTypePrint and gets an int
        /// back.
        /// </summary>
        public async Task<WebApiResponse<int>> GetRequestTypePrint(int  requestTypeId) => await _integrationManager.Get<int>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetRequestTypePrint,  requestTypeId);
        /// <summary>
        /// One of two ways to ask for an EmployeeModel by code. This one sends the value under the
        /// name "employeeCode" in a dictionary, while GetEmployeeInfo below passes the int directly
        /// as the key.
        /// </summary>
        public async Task<WebApiResponse<EmployeeModel>> GetDetailsEmployee(int employeeCode) {
            var request = new Dictionary<string, object> { { "employeeCode", employeeCode } };
            return await _integrationManager.Get<EmployeeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetDetailsEmployee, request);
        }
        public async Task<WebApiResponse<EmployeeModel>> GetEmployeeInfo(int employeeCode) => await _integrationManager.Get<EmployeeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetEmployeeInfo, employeeCode);
        /// <summary>
        /// Branch-scoped lookups send their filters as named dictionary entries. The names written
        /// here are what reach the integration manager, so renaming a key changes the request.
        /// </summary>
        public async Task<WebApiResponse<List<ApiDepartmentModel>>> GetDepartmentsByBranch(int branchId)
        {
            var request = new Dictionary<string, object> { { "branchId", branchId } };
            return await _integrationManager.Get<List<ApiDepartmentModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetDepartmentsByBranch, request);
        }
        /// <summary>
        /// Sends both filters in one dictionary. departmentCode is a string and is put in as is,
        /// including when it is null.
        /// </summary>
        public async Task<WebApiResponse<List<ApiSectionModel>>> GetSectionsByBranchandDepartment(int branchId, string departmentCode)
        {
            var request = new Dictionary<string, object> { { "branchId", branchId }, { "departmentCode", departmentCode } };
            return await _integrationManager.Get<List<ApiSectionModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetSectionsByBranchandDepartmentCode, request);
        }

        /// <summary>
        /// Same single-entry "branchId" dictionary as GetDepartmentsByBranch, aimed at the
        /// positions endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<PositionModel>>> GetPositionsByBranch(int branchId)
        {
            var request = new Dictionary<string, object> { { "branchId", branchId } };
            return await _integrationManager.Get<List<PositionModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetPositionsByBranch, request);
        }
        /// <summary>
        /// Parameterless lookup: only the base address and endpoint are sent, and the result is
        /// typed as IList rather than List.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.Common.ConditionCategoryModel>>> GetAllConditionCategory() => await _integrationManager.Get<IList<Models.Common.ConditionCategoryModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetAllConditionCategory);

        /// <summary>
        /// The second value is sent under the name "requestTypeCode" to the GetBranchTrack
        /// endpoint, alongside "branchId".
        /// </summary>
        public async Task<WebApiResponse<List<ApiTrackModel>>> GetTrackByBranchandRequestTypeId(int branchId, int requestTypeCode)
        {
            var request = new Dictionary<string, object> { { "branchId", branchId }, { "requestTypeCode", requestTypeCode } };
            return await _integrationManager.Get<List<ApiTrackModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetBranchTrack, request);
        }

        /// <summary>
        /// This and the next method are parameterless GETs, each returning a list from its own
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<RecommendationTypeModel>>> GetRecommendationType() => await _integrationManager.Get<List<RecommendationTypeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetRecommendationType);

        public async Task<WebApiResponse<List<FinancialPaymentTypeModel>>> GetFinancialPaymentTypeRelatedForHr() => await _integrationManager.Get<List<FinancialPaymentTypeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetFinancialPaymentTypeRelatedForHr);

        /// <summary>
        /// Posts RequestSearch to GetMatserRequestHistory and, like
        /// CalculateEmployeesOvertimeFinal, gets back an unpaged List.
        /// </summary>
        public async Task<WebApiResponse<List<ApiMasterRequestsModel>>> GetSearchHistoryRequest(RequestSearch searchModel) => await _integrationManager.Post<RequestSearch, List<ApiMasterRequestsModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetMatserRequestHistory, searchModel);
        /// <summary>
        /// The dictionary key here is the lowercase "employeecode", matching the parameter, not the
        /// "employeeCode" spelling used by GetDetailsEmployee.
        /// </summary>
        public async Task<WebApiResponse<List<PromotionPenaltyCategoryModel>>> GetPromotionPenalty(int employeecode)
        {
            var request = new Dictionary<string, object> { { "employeecode", employeecode } };
            return await _integrationManager.Get<List<PromotionPenaltyCategoryModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetPromotionPenalty, request);
        }
        /// <summary>
        /// Parameterless GET to the GetMonthsAndYear endpoint, returning one
        /// ClosingYearandMonthModel rather than a list.
        /// </summary>
        public async Task<WebApiResponse<ClosingYearandMonthModel>> GetClosingYearandMonth() => await _integrationManager.Get<ClosingYearandMonthModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetMonthsAndYear);

        /// <summary>
        /// There are three GetPositionTasks overloads. With no argument it lists all through
        /// PositionTasksList, with a PositionTaskSerch it posts a paged search, and with an object
        /// key it reads one record. The overload is chosen at compile time, so an argument whose
        /// static type is object goes to the key version even if it holds a PositionTaskSerch.
        /// </summary>
        public async Task<WebApiResponse<List<PositionTasksModel>>> GetPositionTasks() => await _integrationManager.Get<List<PositionTasksModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PositionTasksList);

        public async Task<WebApiResponse<SSTArchitectureBase.Paging.PagingResult<PositionTasksModel>>> GetPositionTasks(PositionTaskSerch searchModel) => await _integrationManager.Post<PositionTaskSerch, SSTArchitectureBase.Paging.PagingResult<PositionTasksModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.SearchPositionTasks, searchModel);
        public async Task<WebApiResponse<PositionTasksModel>> GetPositionTasks(object key) => await _integrationManager.Get<PositionTasksModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PositionTasks, key);
        /// <summary>
        /// Adds one task by posting the model to the shared PositionTasks endpoint, also used for
        /// reading, editing and deleting.
        /// </summary>
        public async Task<WebApiResponse<PositionTasksModel>> AddPositionTasks(PositionTasksModel model) => await _integrationManager.Post<PositionTasksModel, PositionTasksModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PositionTasks, model);
        /// <summary>
        /// Sends the whole list in one POST to SaveListDataFromUploadFile and gets back a single
        /// bool, so the reply does not say which rows were saved.
        /// </summary>
        public async Task<WebApiResponse<bool>> SavePositionTasksListDataFromExcel(List<PositionTasksModel> positionTaskList) => await _integrationManager.Post<List<PositionTasksModel>, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.SaveListDataFromUploadFile, positionTaskList);

        /// <summary>
        /// The PUT addresses model.PositionTasksCode, so the model's code must be set before
        /// calling, the same pattern as EditOverTimeRequest.
        /// </summary>
        public async Task<WebApiResponse<PositionTasksModel>> EditPositionTasks(PositionTasksModel model, object key) => await _integrationManager.Put<PositionTasksModel, PositionTasksModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PositionTasks, model, model.PositionTasksCode);
        /// <summary>
        /// Deletes by key at the PositionTasks endpoint and returns the service's bool reply.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePositionTasks(object key) => await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.PositionTasks, key);
        /// <summary>
        /// positionCode is a string passed directly as the key, unlike the branch lookups, which
        /// wrap their values in a dictionary.
        /// </summary>
        public async Task<WebApiResponse<List<PositionTasksModel>>> GetAllByPosition(string positionCode) => await _integrationManager.Get<List<PositionTasksModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetAllByPosition, positionCode);

        /// <summary>
        /// This and the following methods are parameterless GETs that each return a list of
        /// Models.Base.LookupModel from their own endpoint. They differ only in the ApiEndPoints
        /// constant.
        /// </summary>
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> GetAllSalaryBand() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetAllSalaryBand);
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> GetInstallmentTypes() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetInstallmentTypes);
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> GetCalculationNumber() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetCalculationNumber);
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> GetLoanDependOnType() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetLoanDependOnType);
        /// <summary>
        /// LoanCategoryType has no Get prefix but works like its neighbours: one GET to its
        /// endpoint with no arguments.
        /// </summary>
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> LoanCategoryType() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.LoanCategoryType);
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> GetRepeatLoan() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetRepeatLoan);
        public async Task<WebApiResponse<List<Models.Base.LookupModel>>> GetAllDeductionsBandSalary() => await _integrationManager.Get<List<Models.Base.LookupModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Attendance), ApiEndPoints.GetAllDeductionsBandSalary);
    }
}
