/*
 * Wraps workflow web API calls for overtime requests and their signatures, combined vacation
 * requests and their signatures, manpower budget requests and vacation types. Every method
 * resolves the workflow API base address at call time through
 * CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow). It then passes an ApiEndPoints
 * route plus a key, a query dictionary or a model to the shared _integrationManager field, and
 * returns the awaited WebApiResponse unchanged. No method keeps state of its own or needs another
 * to run first. The only shared pieces are _integrationManager and the _dateTimeFormat field,
 * which turns DateTime arguments into query text.
 */
using ERPWeb.Helper;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region OverTimeSymphonyRequest

        /// <summary>
        /// Cancels by id. The id travels only as the "id" query entry and the body argument is
        /// null, so the OverTimeSymphonyRequestModel type parameter only fixes the generic
        /// signature. The final true is handed to this Post overload as is, and the reply is read
        /// as a list of EmployeeModel.
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> CancelOverTimeSymphonyRequest(long id)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "id", id }
            };
            return await _integrationManager.Post<OverTimeSymphonyRequestModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CancelOverTimeSymphonyRequest, null, queryParam, true);
        }

        /// <summary>
        /// Deletes on the OverTimeSymphonyRequest route with the caller's key handed to Delete as
        /// given. The key is typed object, so the caller's identifier is forwarded without any
        /// conversion here.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveOverTimeSymphonyRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.OverTimeSymphonyRequest, key);
        }

        /// <summary>
        /// Fetches a basic salary as a double for one employee code. The code is passed as the key
        /// argument of Get rather than through a query dictionary.
        /// </summary>
        public async Task<WebApiResponse<double>> GetEmployeeBasicSalary(int employeeCode)
        {
            return await _integrationManager.Get<double>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeeBasicSalary, employeeCode);
        }

        #endregion OverTimeSymphonyRequest

        #region OverTimeSymphonyRequestSignature

        /// <summary>
        /// Uses POST because the RequestSearch filter travels in the body. The reply is a plain
        /// list, not a PagingResult like the combined vacation search further down.
        /// </summary>
        public async Task<WebApiResponse<List<OverTimeSymphonyRequestSignatureGridModel>>> GetOverTimeSymphonyRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, List<OverTimeSymphonyRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetOverTimeSymphonyRequestSignaturesByUser, searchModel);
        }

        /// <summary>
        /// Loads the detail model of one overtime signature, with the long id passed as the Get
        /// key.
        /// </summary>
        public async Task<WebApiResponse<OverTimeSymphonyRequestSigDetailsCustomModel>> GetDetailsOverTimeSymphonyRequestSignature(long id)
        {
            return await _integrationManager.Get<OverTimeSymphonyRequestSigDetailsCustomModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.OverTimeSymphonyRequestSignatureDetails, id);
        }

        /// <summary>
        /// Both id and requestId are nullable and both are always placed in the dictionary, so a
        /// null still appears as a named entry. For example, id=null and requestId=12 give the
        /// entries id→null and requestId→12. How a null entry is rendered is left to
        /// _integrationManager.
        /// </summary>
        public async Task<WebApiResponse<OverTimeSymphonySigGetForSaveModel>> GetForSaveOverTimeSymphonySignature(int? id, int? requestId)
        {
            Dictionary<string, object> queryParam = new Dictionary<string, object>
            {
                {"id", id},
                {"requestId", requestId}
            };
            return await _integrationManager.Get<OverTimeSymphonySigGetForSaveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetForSaveOverTimeSymphonyRequestSignature, queryParam);
        }

        /// <summary>
        /// Posts the signature model and reads back an int. The meaning of that int is decided by
        /// the endpoint.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveOverTimeSymphonyRequestSignature(OverTimeSymphonyRequestSignatureModel Model)
        {
            return await _integrationManager.Post<OverTimeSymphonyRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SaveOverTimeSymphonyRequestSignature, Model);
        }

        #endregion OverTimeSymphonyRequestSignature

        #region CombinedVacationRequest

        /// <summary>
        /// Searches combined vacation requests with the filter in the POST body. Unlike most list
        /// calls in this class, the reply is a PagingResult.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiCombinedVacationsRequestModel>>> GetSearchCombinedVacationRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiCombinedVacationsRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchVacationsRequest, searchModel);
        }

        /// <summary>
        /// The VacationsRequest route serves get, add, edit and remove in this region. Only the
        /// HTTP verb and the key or body differ between those four calls.
        /// </summary>
        public async Task<WebApiResponse<ApiCombinedVacationsRequestModel>> GetCombinedVacationRequest(object key)
        {
            return await _integrationManager.Get<ApiCombinedVacationsRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VacationsRequest, key);
        }

        /// <summary>
        /// Creates a request by POSTing the model and reads back a model of the same type.
        /// </summary>
        public async Task<WebApiResponse<ApiCombinedVacationsRequestModel>> AddCombinedVacationRequest(ApiCombinedVacationsRequestModel model)
        {
            return await _integrationManager.Post<ApiCombinedVacationsRequestModel, ApiCombinedVacationsRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VacationsRequest, model);
        }

        /// <summary>
        /// Updates with PUT on the shared VacationsRequest route. The caller's key is forwarded as
        /// given alongside the model, whereas EditManpowerBudgetRequest addresses its PUT from the
        /// model itself.
        /// </summary>
        public async Task<WebApiResponse<ApiCombinedVacationsRequestModel>> EditCombinedVacationRequest(ApiCombinedVacationsRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiCombinedVacationsRequestModel, ApiCombinedVacationsRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VacationsRequest, model, key);
        }

        #region WF-CombinedVacation-CopyReq
        /// <summary>
        /// Reads through the separate GetVacationsRequestWithOutSigById route in the copy-request
        /// region. It returns the same model type as GetCombinedVacationRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiCombinedVacationsRequestModel>>GetCombinedVacationRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiCombinedVacationsRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetVacationsRequestWithOutSigById, key);
        }
        #endregion

        /// <summary>
        /// Removes a combined vacation request with DELETE on the shared VacationsRequest route and
        /// reads a bool from the reply.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCombinedVacationRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VacationsRequest, key);
        }

        /// <summary>
        /// Details come from a dedicated route keyed by a long id, not the object key used by
        /// GetCombinedVacationRequest.
        /// </summary>
        public async Task<WebApiResponse<ApiCombinedVacationsRequestModel>> GetCombinedVacationRequestDetails(long id)
        {
            return await _integrationManager.Get<ApiCombinedVacationsRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VacationsRequestGetDetails, id);
        }

        /// <summary>
        /// The id parameter is sent under the query name "unitNumber", and the three flags are sent
        /// as booleans. For example, id=7 with showVacationTime=true, addEmployees=false and
        /// fromSig=false gives the entries unitNumber→7, showVacationTime→true, addEmployees→false
        /// and fromSig→false.
        /// </summary>
        public async Task<WebApiResponse<PrepareVacationRequestModel>> PrepareVacationRequest(long? id, bool showVacationTime, bool addEmployees, bool fromSig)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "unitNumber", id },
                { "showVacationTime", showVacationTime },
                { "addEmployees", addEmployees },
                { "fromSig", fromSig }
            };
            return await _integrationManager.Get<PrepareVacationRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.PrepareVacationRequest, queryParam);
        }

        /// <summary>
        /// Cancels with a null body and only the id in the query, the same shape as
        /// CancelOverTimeSymphonyRequest. It targets the CancelVacationsRequest route and reads a
        /// bool instead of a list.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelCombinedVacationRequest(long id)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "id", id }
            };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CancelVacationsRequest, null, queryParam, true);
        }

        /// <summary>
        /// Both dates are turned into text with _dateTimeFormat before they enter the query. That
        /// single shared field therefore fixes the date layout for every date-taking method here.
        /// The reply is read as an int.
        /// </summary>
        public async Task<WebApiResponse<int>> GetVacationDayOffAndHoliday(int employeeId, DateTime fromDate, DateTime toDate)
        {
            string srcToDate = toDate.ToString(_dateTimeFormat);
            string srcFromDate = fromDate.ToString(_dateTimeFormat);
            
            var queryParam = new Dictionary<string, object>
            {
                { "employeeId", employeeId },
                { "fromDate", srcFromDate },
                { "toDate", srcToDate }
            };
            return await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetVacationDayOffAndHoliday, queryParam);
        }

        /// <summary>
        /// year is nullable and always added, so a null year still occupies the "year" entry beside
        /// employeeId.
        /// </summary>
        public async Task<WebApiResponse<VacationConsumptionDto>> GetVacationConsumption(int employeeId, int? year)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "employeeId", employeeId },
                { "year", year }
            };

            return await _integrationManager.Get<VacationConsumptionDto>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetVacationConsumption, queryParam);
        }

        /// <summary>
        /// Follows the same pattern as GetEmployeeVacationBalance and adds a vacationCode entry.
        /// All three DateTime values go through _dateTimeFormat, while the two integer codes are
        /// passed as they are.
        /// </summary>
        public async Task<WebApiResponse<ApiEmployeeVacationBalanceByType>> GetEmployeeVacationBalanceByType(int employeeCode, DateTime requestDate, DateTime minFromDate, DateTime maxToDate, int vacationCode)
        {
            string srcrequestDate = requestDate.ToString(_dateTimeFormat);
            string srcmaxToDate = maxToDate.ToString(_dateTimeFormat);
            string srcminFromDate = minFromDate.ToString(_dateTimeFormat);

            var queryParam = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode },
                { "requestDate", srcrequestDate },
                { "minFromDate", srcminFromDate },
                { "maxToDate", srcmaxToDate },
                { "vacationCode", vacationCode }
            };
            return await _integrationManager.Get<ApiEmployeeVacationBalanceByType>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeeVacationBalanceByType, queryParam);
        }

        /// <summary>
        /// Sends the employee code plus three dates formatted with _dateTimeFormat under the keys
        /// requestDate, minFromDate and maxToDate. The key strings, not the local variable names,
        /// are what reach the query, so renaming a key string changes the request.
        /// </summary>
        public async Task<WebApiResponse<EmployeeInfoAndVacationBalance>> GetEmployeeVacationBalance(int employeeCode, DateTime requestDate, DateTime minFromDate, DateTime maxToDate)
        {
            string srcrequestDate = requestDate.ToString(_dateTimeFormat);
            string srcmaxToDate = maxToDate.ToString(_dateTimeFormat);
            string srcminFromDate = minFromDate.ToString(_dateTimeFormat);
            
            var queryParam = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode },
                { "requestDate", srcrequestDate },
                { "minFromDate", srcminFromDate },
                { "maxToDate", srcmaxToDate }
            };
            return await _integrationManager.Get<EmployeeInfoAndVacationBalance>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeeVacationBalance, queryParam);
        }
        /// <summary>
        /// Unlike the other date methods, the start date arrives already as a string and is
        /// forwarded untouched under "fromDateStr". The caller therefore sets its format, and
        /// _dateTimeFormat is not applied.
        /// </summary>
        public async Task<WebApiResponse<CombinedVacationMaxDaysPerMonthModel>> GetVacationToDateIfHaveMaxDaysPerMonth(int vacationTypeId, string fromDateStr)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "vacationTypeId", vacationTypeId },
                { "fromDateStr", fromDateStr }
            };
            return await _integrationManager.Get<CombinedVacationMaxDaysPerMonthModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetVacationToDateIfHaveMaxDaysPerMonth, queryParam);
        }

        /// <summary>
        /// Sends one byte vacation code as the only query entry and reads a byte back from the
        /// server.
        /// </summary>
        public async Task<WebApiResponse<byte>> GetVacationCollectCode(byte vacationCode)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "vacationCode", vacationCode },
            };

            return await _integrationManager.Get<byte>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetVacationCollectCode, queryParam);
        }

        /// <summary>
        /// Uses the same null-body, id-only query shape as CancelCombinedVacationRequest. It
        /// targets the CancelVacationRequest route, singular, rather than CancelVacationsRequest.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelVacationRequest(long id)
        {
            var queryParam = new Dictionary<string, object>
            {
                { "id", id }
            };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CancelVacationRequest, null, queryParam, true);
        }

        /// <summary>
        /// Posts the whole request model and reads a bool. Storing the awaited result in a local
        /// before returning it behaves the same as returning the call directly.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckEmpHaveFingerprint(ApiCombinedVacationsRequestModel model)
        {
            WebApiResponse<bool> contextResult = await _integrationManager.Post<ApiCombinedVacationsRequestModel, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CheckEmpHaveFingerprint, model);
            return contextResult;
        }

        #endregion CombinedVacationRequest

        #region CombinedVacationRequestSignature

        /// <summary>
        /// Lists requests for the client-user signature view that match the POSTed filter, as a
        /// plain list rather than a PagingResult.
        /// </summary>
        public async Task<WebApiResponse<List<ApiCombinedVacationsRequestModel>>> GetRequestSignatureByClientUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, List<ApiCombinedVacationsRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetRequestSignatureByClientUser, searchModel);
        }

        /// <summary>
        /// Both identifiers go into the query by name. unitNumber is a long here, while the two
        /// prepare-signature methods below take it as a double.
        /// </summary>
        public async Task<WebApiResponse<List<ApiCombinedVacationsRequestSignatureModel>>> GetCombinedVacationRequestSignaturesByBranch(long unitNumber, int branchId)
        {
            Dictionary<string, object> queryParam = new Dictionary<string, object>
            {
                {"unitNumber", unitNumber},
                {"branchId", branchId}
            };
            return await _integrationManager.Get<List<ApiCombinedVacationsRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCombinedVacationRequestSignaturesByBranch, queryParam);
        }

        /// <summary>
        /// Uses the same RequestSearch body as the other searches on the client history route, and
        /// returns a plain list.
        /// </summary>
        public async Task<WebApiResponse<List<ApiCombinedVacationsRequestModel>>> GetClientVacationSearchHistoryRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, List<ApiCombinedVacationsRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetClientVacationRequestHistory, searchModel);
        }

        /// <summary>
        /// Sends signID, unitNumber and branchId as named query entries. It adds branchId to what
        /// PrepareVacationRequestSignature sends.
        /// </summary>
        public async Task<WebApiResponse<PrepareVacationRequestSignatureModel>> PrepareClientVacationRequestSignature(long signID, double unitNumber, int branchId)
        {
            Dictionary<string, object> queryParam = new Dictionary<string, object>
            {
                {"signID", signID},
                {"unitNumber", unitNumber},
                {"branchId", branchId}
            };
            return await _integrationManager.Get<PrepareVacationRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.PrepareClientVacationRequestSignature, queryParam);
        }

        /// <summary>
        /// Saves a client-side signature and reads back an int. It shares its model type with
        /// SaveCombinedVacationRequestSignature but uses the client route.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveClientVacationRequestSignature(ApiCombinedVacationsRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiCombinedVacationsRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SaveClientVacationRequestSignature, Model);
        }

        /// <summary>
        /// Returns a PagingResult, unlike the plain list from GetRequestSignatureByClientUser, even
        /// though both POST a RequestSearch.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiCombinedVacationsRequestModel>>> GetCombinedVacationRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiCombinedVacationsRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCombinedVacationRequestSignaturesByUser, searchModel);
        }

        /// <summary>
        /// Saves a combined vacation signature and returns the server's int result unchanged.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveCombinedVacationRequestSignature(ApiCombinedVacationsRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiCombinedVacationsRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SaveCombinedVacationRequestSignature, Model);
        }

        /// <summary>
        /// Fetches one signature by an int id. GetCombinedVacationRequestSignatures, by contrast,
        /// takes a long id and returns a list.
        /// </summary>
        public async Task<WebApiResponse<ApiCombinedVacationsRequestSignatureModel>> GetCombinedVacationRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiCombinedVacationsRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCombinedVacationRequestSignatureById, id);
        }

        /// <summary>
        /// Returns, as a list, the signature records the endpoint gives for one long id.
        /// </summary>
        public async Task<WebApiResponse<List<ApiCombinedVacationsRequestSignatureModel>>> GetCombinedVacationRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiCombinedVacationsRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCombinedVacationRequestSignatures, id);
        }

        #endregion CombinedVacationRequestSignature

        #region VacationsRequestSignature

        /// <summary>
        /// Reads vacation requests through the ReadBridge route with the filter in the POST body.
        /// The awaited result is returned without inspection.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiCombinedVacationsRequestModel>>> GetVacationRequest_ReadBridge(RequestSearch searchModel)
        {
            WebApiResponse<PagingResult<ApiCombinedVacationsRequestModel>> contextResult = await _integrationManager.Post<RequestSearch, PagingResult<ApiCombinedVacationsRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.VacationRequest_ReadBridge, searchModel);
            return contextResult;
        }

        /// <summary>
        /// Sends only signID and unitNumber. PrepareClientVacationRequestSignature is the variant
        /// that also sends branchId.
        /// </summary>
        public async Task<WebApiResponse<PrepareVacationRequestSignatureModel>> PrepareVacationRequestSignature(long signID, double unitNumber)
        {
            Dictionary<string, object> queryParam = new Dictionary<string, object>
            {
                {"signID", signID},
                {"unitNumber", unitNumber}
            };
            return await _integrationManager.Get<PrepareVacationRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.PrepareVacationRequestSignature, queryParam);
        }

        #endregion VacationsRequestSignature

        #region ManpowerBudgetRequest

        /// <summary>
        /// Searches manpower budget requests by POSTing the filter and returns a paged grid model.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ManpowerBudgetRequestOutPutGridModel>>> GetManpowerBudgetRequestSearch(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ManpowerBudgetRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchManpowerBudgetRequest, searchModel);
        }

        /// <summary>
        /// The master request types are written through the Models alias declared inside the
        /// namespace. Models.WorkFlow.ApiDto here therefore always means the global Models
        /// namespace.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ApiDto.ApiMasterRequestsModel>> GetManpowerBudgetRequest(object key)
        {
            return await _integrationManager.Get<Models.WorkFlow.ApiDto.ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ManpowerBudgetRequest, key);
        }

        /// <summary>
        /// Creates a manpower budget request and reads back a MasterRequestPostResponseModel rather
        /// than the posted model type.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ApiDto.MasterRequestPostResponseModel>> AddManpowerBudgetRequest(Models.WorkFlow.ApiDto.ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<Models.WorkFlow.ApiDto.ApiMasterRequestsModel, Models.WorkFlow.ApiDto.MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ManpowerBudgetRequest, model);
        }

        /// <summary>
        /// The PUT is addressed with model.MasterRequestCode, not the key parameter, so the model
        /// must carry the code of the request being edited. For example, a model with
        /// MasterRequestCode 42 addresses 42 whatever key is passed.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ApiDto.MasterRequestPostResponseModel>> EditManpowerBudgetRequest(Models.WorkFlow.ApiDto.ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<Models.WorkFlow.ApiDto.ApiMasterRequestsModel, Models.WorkFlow.ApiDto.MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ManpowerBudgetRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Deletes by the caller's key on the shared ManpowerBudgetRequest route and reads a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveManpowerBudgetRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ManpowerBudgetRequest, key);
        }

        /// <summary>
        /// Details use a separate route and an int id, while GetManpowerBudgetRequest takes an
        /// object key.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ApiDto.ApiMasterRequestsModel>> GetManpowerBudgetRequestDetails(int id)
        {
            return await _integrationManager.Get<Models.WorkFlow.ApiDto.ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ManpowerBudgetRequestGetDetails, id);
        }

        #region WF-ManpowerBudgetrequest-CopyReq
        /// <summary>
        /// This copy-request read returns the master request model from the WithOutSig route by the
        /// caller's key.
        /// </summary>
        public async Task<WebApiResponse<Models.WorkFlow.ApiDto.ApiMasterRequestsModel>>GetManpowerBudgetRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<Models.WorkFlow.ApiDto.ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetManpowerBudgetRequestWithOutSigById, key);
        }
        #endregion

        /// <summary>
        /// sectionCode is a string and masterRequestCode is nullable, and both always enter the
        /// query. A call with no code therefore still sends a masterRequestCode entry holding null.
        /// </summary>
        public async Task<WebApiResponse<List<BudgetPositionModel>>> GetPositionBudgetBySection(string sectionCode, int? masterRequestCode)
        {
            var queryParam = new Dictionary<string, object>
            {
                {"sectionCode", sectionCode},
                {"masterRequestCode", masterRequestCode }
            };
            return await _integrationManager.Get<List<BudgetPositionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetPositionBudgetBySection, queryParam);
        }

        #endregion ManpowerBudgetRequest

        /// <summary>
        /// Takes no parameters, so only the workflow base address and the route are passed. The
        /// vacation types come back as an IList.
        /// </summary>
        public async Task<WebApiResponse<IList<VacationTypeModel>>> GetVacationTypeList()
        {
            return await _integrationManager.Get<IList<VacationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetVacationTypeInfo);
        }
    }
}
