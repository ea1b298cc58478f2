/*
 * Forwards workflow requests from the web layer to a remote workflow API, covering penalty
 * requests, fingerprint requests and compensation requests for a day of rest, along with their
 * signature records. Each method builds at most one argument and then makes a single awaited call
 * on _integrationManager. That argument is a key, a request body, or a dictionary of named values.
 * The call uses Get, Post, Put or Delete, with an ApiEndPoints constant naming the target. The
 * WebApiResponse it returns goes back to the caller unchanged. No method here calls another, so
 * there is no required call order; the only shared inputs are _integrationManager, _dateTimeFormat
 * and the current user's client.
 */
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ERPWeb.Helper;
using Models.SSTWebClients;
using Models.WorkFlow;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMonthlyEffectsWithOutSigById(object key)
        {
            // Every call in this class resolves its base address per request from the current
            // user's client entry for ClientApi.Workflow. If CommonHelper.CurrentUser or its
            // Client is not set, the call fails before any request is sent.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetMonthlyEffectsWithOutSigById,
                                                                         key);
        }

        /// <summary>
        /// Fetches monthly-effect rows for several employees in one GET by sending every code
        /// inside a single query value rather than one value per employee.
        /// </summary>
        public async Task<WebApiResponse<List<MonthlyEffectEmployeesModel>>> GetEmployeesMonthlyEffects(List<int> employeeCodes)
        {
            // Joins the codes with commas and no spaces, so [5, 12, 40] becomes "5,12,40" and an
            // empty list becomes an empty string. The server receives whatever this produces. A
            // null list makes string.Join throw ArgumentNullException before any request is made.
            string employeeCodesStr = string.Join(",", employeeCodes);
            // The key "employeeCodes" is the wire name the endpoint reads; renaming it changes the
            // request, not just this method.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"employeeCodes",  employeeCodesStr}
            };
            return await _integrationManager.Get<List<MonthlyEffectEmployeesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetMonthlyEffectEmployees,
                                                                         parameters);
        }

        #region PenaltyRequest
        /// <summary>
        /// Search criteria travel as a POST body instead of query values. The result is wrapped in
        /// PagingResult, so callers get one page of grid rows rather than the full set.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PenaltyRequestGridModel>>> GetSearchPenaltyRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PenaltyRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.SearchPenaltyRequest,
                                                                                                searchModel);
        }
        /// <summary>
        /// Reads a single penalty request by key from the same endpoint that AddPenaltyRequest,
        /// EditPenaltyRequest and RemovePenaltyRequest use; the verb alone selects the operation.
        /// </summary>
        public async Task<WebApiResponse<ApiPenaltyRequestModel>> GetPenaltyRequest(object key)
        {
            return await _integrationManager.Get<ApiPenaltyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.PenaltyRequest,
                                                                         key);
        }
        /// <summary>
        /// Posts the whole model. The response carries a model of the same type, which holds
        /// whatever the server returns after saving.
        /// </summary>
        public async Task<WebApiResponse<ApiPenaltyRequestModel>> AddPenaltyRequest(ApiPenaltyRequestModel model)
        {
            return await _integrationManager.Post<ApiPenaltyRequestModel, ApiPenaltyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.PenaltyRequest,
                                                                                                                        model);
        }
        /// <summary>
        /// The PUT needs the record identifier, which is read from model.PenaltyRequestCode. The
        /// model must therefore already hold the code of the request being edited.
        /// </summary>
        public async Task<WebApiResponse<ApiPenaltyRequestModel>> EditPenaltyRequest(ApiPenaltyRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiPenaltyRequestModel, ApiPenaltyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                  ApiEndPoints.PenaltyRequest,
                                                                  model,
                                                                  model.PenaltyRequestCode);
        }
        /// <summary>
        /// Uses its own endpoint, separate from GetPenaltyRequest. Callers pick between the two by
        /// which endpoint they need; both return ApiPenaltyRequestModel.
        /// </summary>
        public async Task<WebApiResponse<ApiPenaltyRequestModel>> GetPenaltyRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiPenaltyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetPenaltyRequestWithOutSigById,
                                                                         key);
        }
        /// <summary>
        /// Sends a DELETE to the shared PenaltyRequest endpoint with the given key. The bool result
        /// is whatever the server reports for the removal.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePenaltyRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                    ApiEndPoints.PenaltyRequest,
                                                                    key);
        }
        /// <summary>
        /// Takes an int id and returns the same ApiPenaltyRequestModel type as GetPenaltyRequest,
        /// but calls the separate details endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiPenaltyRequestModel>> GetPenaltyRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiPenaltyRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.PenaltyRequestGetDetails,
                                                                         id);
        }
        /// <summary>
        /// Returns PenaltyRequestWithDiscountCust rather than ApiPenaltyRequestModel. Callers that
        /// need the discount data must use this method, not GetPenaltyRequestDetails.
        /// </summary>
        public async Task<WebApiResponse<PenaltyRequestWithDiscountCust>> GetPenaltyRequestDetailsWithDiscountNav(int id)
        {
            return await _integrationManager.Get<PenaltyRequestWithDiscountCust>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetPenaltyRequestDetailsWithDiscountNav,
                                                                         id);
        }
        /// <summary>
        /// Cancellation is a POST with a null body. The id goes only in the parameters dictionary,
        /// so the server gets it as a named value called "id".
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelPenaltyRequest(int id)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"id",  id}
            };
            // The body type is given as object only because Post needs a type for the null body it
            // sends.
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.CancelPenaltyRequest,
                                                                        null,
                                                                        parameters);
        }
        /// <summary>
        /// Asks the server for a decimal count of penalty days in a month for one employee. Both
        /// numbers are sent as named values; nothing is computed locally.
        /// </summary>
        public async Task<WebApiResponse<decimal>> GetPenalitesDaysCountPerMonth(int employeeCode, int penaltyRequestCode)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"employeeCode",  employeeCode},
                {"penaltyRequestCode",  penaltyRequestCode},
            };
            return await _integrationManager.Get<decimal>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.GetPenalitesDaysCountPerMonth,
                                                                        parameters);
        }

        /// <summary>
        /// The C# parameter is named requestTypeId, but it goes to the server under the key
        /// "requestTypeCode". The dictionary key, not the parameter name, must match the endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiTrackModel>> GetSkippableMainTrack(int employeeCode, int requestTypeId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"employeeCode",  employeeCode},
                {"requestTypeCode",  requestTypeId}
            };
            // Returns one ApiTrackModel, built entirely by the server from the employee and
            // request type sent above.
            return await _integrationManager.Get<ApiTrackModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.GetSkippableMainTrack,
                                                                        parameters);
        }
        /// <summary>
        /// The four arguments are nullable. They go into the dictionary as they are, with keys that
        /// match the parameter names exactly, capitals included. The server works out the
        /// PenaltyAmount.
        /// </summary>
        public async Task<WebApiResponse<PenaltyAmount>> CheckDiscount(decimal? DiscountByDay, decimal? DiscountByValue, short? PenaltyCode, int? PenaltyRepeatType)
        {
            // No value is checked or defaulted here. A null DiscountByDay or DiscountByValue
            // reaches _integrationManager unchanged, and how it is encoded is left to that
            // manager.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"DiscountByDay",  DiscountByDay},
                {"DiscountByValue",  DiscountByValue},
                {"PenaltyCode",  PenaltyCode},
                {"PenaltyRepeatType",  PenaltyRepeatType}
            };
            return await _integrationManager.Get<PenaltyAmount>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.CheckDiscount,
                                                                        parameters);
        }
        /// <summary>
        /// Returns an int from the server for an employee, a penalty code and a date, with the
        /// current PenaltyRequestCode sent alongside.
        /// </summary>
        public async Task<WebApiResponse<int>> PenaltyRepeat(int PenaltyRequestCode, DateTime PenaltyDate, short PenaltyCode, int EmployeeCode)
        {
            // The date is turned into a string with the shared _dateTimeFormat before it is added.
            // The query therefore carries that exact text, not the DateTime's default string form;
            // changing the format changes what the server has to parse.
            string checkDateTime = PenaltyDate.ToString(_dateTimeFormat);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"PenaltyRequestCode",  PenaltyRequestCode},
                {"PenaltyDate", checkDateTime},
                {"PenaltyCode",  PenaltyCode},
                {"EmployeeCode",  EmployeeCode}
            };
            return await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.PenaltyRepeat,
                                                                        parameters);
        }
        #endregion
        #region PenaltyRequestSig
        /// <summary>
        /// Lists penalty-request signature rows one page at a time, with the search model posted as
        /// the body. The same pattern is used by the other "ByUser" methods below.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<PenaltyRequestSignatureGridModel>>> GetPenaltyRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<PenaltyRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.GetPenaltyRequestSignaturesByUser,
                                                                                                searchModel);
        }

        /// <summary>
        /// Saving a signature returns an int from the server instead of the saved model, unlike the
        /// Add and Edit methods for requests.
        /// </summary>
        public async Task<WebApiResponse<int>> SavePenaltyRequestSignature(ApiPenaltyRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiPenaltyRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.SavePenaltyRequestSignature,
                                                                                                                        Model);
        }
        /// <summary>
        /// Fetches one penalty signature by int id from its own endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiPenaltyRequestSignatureModel>> GetPenaltyRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiPenaltyRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                       ApiEndPoints.GetPenaltyRequestSignatureById,
                                                                                       id);
        }
        /// <summary>
        /// Uses the same int id type as GetPenaltyRequestSignaturesById but returns a list from the
        /// plural endpoint. The server decides how that id relates to the returned signatures.
        /// </summary>
        public async Task<WebApiResponse<List<ApiPenaltyRequestSignatureModel>>> GetPenaltyRequestSignatures(int id)
        {
            return await _integrationManager.Get<List<ApiPenaltyRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                       ApiEndPoints.GetPenaltyRequestSignatures,
                                                                                       id);
        }
        #endregion
        #region FingerPrintRequest
        /// <summary>
        /// Same search pattern as the penalty search, but returns FingerPrintRequestGridModel rows
        /// from the fingerprint search endpoint.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FingerPrintRequestGridModel>>> GetSearchFingerPrintRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<FingerPrintRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.SearchFingerPrintRequest,
                                                                                                searchModel);
        }
        /// <summary>
        /// Reads a fingerprint request by key from FingerPrintRequest, the endpoint the Add, Edit
        /// and Remove methods below also use with other verbs.
        /// </summary>
        public async Task<WebApiResponse<ApiFingerPrintRequestModel>> GetFingerPrintRequest(object key)
        {
            return await _integrationManager.Get<ApiFingerPrintRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.FingerPrintRequest,
                                                                         key);
        }
        /// <summary>
        /// Posts a new fingerprint request and returns the server's version of the model.
        /// </summary>
        public async Task<WebApiResponse<ApiFingerPrintRequestModel>> AddFingerPrintRequest(ApiFingerPrintRequestModel model)
        {
            return await _integrationManager.Post<ApiFingerPrintRequestModel, ApiFingerPrintRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.FingerPrintRequest,
                                                                                                                        model);
        }
        /// <summary>
        /// The PUT identifier is taken from model.FingerPrintRequestId, so that field must hold the
        /// id of the existing record.
        /// </summary>
        public async Task<WebApiResponse<ApiFingerPrintRequestModel>> EditFingerPrintRequest(ApiFingerPrintRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiFingerPrintRequestModel, ApiFingerPrintRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                  ApiEndPoints.FingerPrintRequest,
                                                                  model,
                                                                  model.FingerPrintRequestId);
        }
        /// <summary>
        /// Goes to a separate endpoint from GetFingerPrintRequest, while returning the same model
        /// type.
        /// </summary>
        public async Task<WebApiResponse<ApiFingerPrintRequestModel>> GetFingerPrintRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiFingerPrintRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetFingerPrintRequestWithOutSigById,
                                                                         key);
        }
        /// <summary>
        /// Sends a DELETE on the shared FingerPrintRequest endpoint, with the bool outcome coming
        /// from the server.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveFingerPrintRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                    ApiEndPoints.FingerPrintRequest,
                                                                    key);
        }
        /// <summary>
        /// Fingerprint ids are long here, while the penalty detail methods take int. Callers must
        /// pass a value of the matching width.
        /// </summary>
        public async Task<WebApiResponse<ApiFingerPrintRequestModel>> GetFingerPrintRequestDetails(long id)
        {
            return await _integrationManager.Get<ApiFingerPrintRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.FingerPrintRequestGetDetails,
                                                                         id);
        }
        /// <summary>
        /// Returns the FingerPrintTotalDetailsModelForFront shape instead of
        /// ApiFingerPrintRequestModel, using the long id.
        /// </summary>
        public async Task<WebApiResponse<FingerPrintTotalDetailsModelForFront>> GetFingerPrintRequestTotalDetailsWithNav(long id)
        {
            return await _integrationManager.Get<FingerPrintTotalDetailsModelForFront>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetFingerPrintRequestTotalDetailsWithNav,
                                                                         id);
        }
        /// <summary>
        /// Works like CancelPenaltyRequest: a POST with a null body and the long id sent as the
        /// named value "id".
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelFingerPrintRequest(long id)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"id",  id}
            };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.CancelFingerPrintRequest,
                                                                        null,
                                                                        parameters);
        }
        #endregion
        #region FingerPrintSign
        /// <summary>
        /// Returns one page of fingerprint signature rows for the search criteria posted as the
        /// body.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FingerPrintRequestSignatureGridModel>>> GetFingerPrintRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<FingerPrintRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.GetFingerPrintRequestSignaturesByUser,
                                                                                                searchModel);
        }

        /// <summary>
        /// Like the penalty signature save, this returns an int from the server, not the saved
        /// model.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveFingerPrintRequestSignature(ApiFingerPrintRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiFingerPrintRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.SaveFingerPrintRequestSignature,
                                                                                                                        Model);
        }
        /// <summary>
        /// This lookup takes an int id, while GetFingerPrintRequestSignatures below takes a long.
        /// The two id types are not interchangeable without a cast.
        /// </summary>
        public async Task<WebApiResponse<ApiFingerPrintRequestSignatureModel>> GetFingerPrintRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiFingerPrintRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                       ApiEndPoints.GetFingerPrintRequestSignatureById,
                                                                                       id);
        }
        /// <summary>
        /// Returns the list of fingerprint signatures the server links to the given long id.
        /// </summary>
        public async Task<WebApiResponse<List<ApiFingerPrintRequestSignatureModel>>> GetFingerPrintRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiFingerPrintRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                       ApiEndPoints.GetFingerPrintRequestSignatures,
                                                                                       id);
        }
        #endregion
        #region CompensationRequestForADayOfRest
        /// <summary>
        /// Posts the search criteria and gets back one page of compensation-request grid rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompensationRequestForADayOfRestGridModel>>> GetSearchCompensationRequestForADayOfRest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<CompensationRequestForADayOfRestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.SearchCompensationRequestForADayOfRest,
                                                                                                searchModel);
        }
        /// <summary>
        /// Reads one compensation request by key from the CompensationRequestForADayOfRest
        /// endpoint, which is shared with Add, Edit and Remove.
        /// </summary>
        public async Task<WebApiResponse<CompensationRequestForADayOfRestApiModel>> GetCompensationRequestForADayOfRest(object key)
        {
            return await _integrationManager.Get<CompensationRequestForADayOfRestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.CompensationRequestForADayOfRest,
                                                                         key);
        }
        /// <summary>
        /// Posts the new compensation request and returns the model the server sends back.
        /// </summary>
        public async Task<WebApiResponse<CompensationRequestForADayOfRestApiModel>> AddCompensationRequestForADayOfRest(CompensationRequestForADayOfRestApiModel model)
        {
            return await _integrationManager.Post<CompensationRequestForADayOfRestApiModel, CompensationRequestForADayOfRestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.CompensationRequestForADayOfRest,
                                                                                                                        model);
        }
        /// <summary>
        /// The identifier sent with the PUT comes from model.CompensationRequestForADayOfRestId, so
        /// that field must already be set on the model being edited.
        /// </summary>
        public async Task<WebApiResponse<CompensationRequestForADayOfRestApiModel>> EditCompensationRequestForADayOfRest(CompensationRequestForADayOfRestApiModel model, object key)
        {
            return await _integrationManager.Put<CompensationRequestForADayOfRestApiModel, CompensationRequestForADayOfRestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                  ApiEndPoints.CompensationRequestForADayOfRest,
                                                                  model,
                                                                  model.CompensationRequestForADayOfRestId);
        }
        /// <summary>
        /// A separate endpoint from GetCompensationRequestForADayOfRest, with the same return type.
        /// </summary>
        public async Task<WebApiResponse<CompensationRequestForADayOfRestApiModel>> GetCompensationRequestForADayOfRestWithOutSigById(object key)
        {
            return await _integrationManager.Get<CompensationRequestForADayOfRestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetCompensationRequestForADayOfRestWithOutSigById,
                                                                         key);
        }
        /// <summary>
        /// Sends a DELETE on the shared compensation endpoint and returns the server's bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCompensationRequestForADayOfRest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                    ApiEndPoints.CompensationRequestForADayOfRest,
                                                                    key);
        }
        /// <summary>
        /// Calls the details endpoint with a long id and returns the same model type as the plain
        /// get.
        /// </summary>
        public async Task<WebApiResponse<CompensationRequestForADayOfRestApiModel>> GetCompensationRequestForADayOfRestDetails(long id)
        {
            return await _integrationManager.Get<CompensationRequestForADayOfRestApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.CompensationRequestForADayOfRestGetDetails,
                                                                         id);
        }
        /// <summary>
        /// Sends the same null-body POST with an "id" value used by the other cancel methods, aimed
        /// at the compensation cancel endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> CancelCompensationRequestForADayOfRest(long id)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"id",  id}
            };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.CancelCompensationRequestForADayOfRest,
                                                                        null,
                                                                        parameters);
        }
        /// <summary>
        /// Sends the long id as a named value on a null-body POST to TrySaveFinalSignature. Whether
        /// anything is saved is decided by the server, and the bool result reports its answer.
        /// </summary>
        public async Task<WebApiResponse<bool>> TrySaveFinalSignature(long id)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"id",  id}
            };
            return await _integrationManager.Post<object, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                        ApiEndPoints.TrySaveFinalSignature,
                                                                        null,
                                                                        parameters);
        }
        #endregion
        #region CompensationRequestForADayOfRestSig
        /// <summary>
        /// Returns one page of compensation signature rows for the posted criteria.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompensationRequestForADayOfRestSignatureGridModel>>> GetCompensationDayOfRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<CompensationRequestForADayOfRestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.GetCompensationDayOfRequestSignaturesByUser,
                                                                                                searchModel);
        }

        /// <summary>
        /// Saves one compensation signature and returns the int the server sends back.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveCompensationDayOfRequestSignature(CompensationRequestForADayOfRestSignatureApiModel Model)
        {
            return await _integrationManager.Post<CompensationRequestForADayOfRestSignatureApiModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.SaveCompensationDayOfRequestSignature,
                                                                                                                        Model);
        }
        /// <summary>
        /// Returns every compensation signature the server links to the long id. There is no
        /// single-signature lookup for this type here.
        /// </summary>
        public async Task<WebApiResponse<List<CompensationRequestForADayOfRestSignatureApiModel>>> GetCompensationDayOfRequestSignatures(long id)
        {
            return await _integrationManager.Get<List<CompensationRequestForADayOfRestSignatureApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                       ApiEndPoints.GetCompensationDayOfRequestSignatures,
                                                                                       id);
        }
        #endregion
        #region CompensationRequestFinalDayRestSignature
        /// <summary>
        /// Returns one page of final-signature rows, a separate listing from the ordinary
        /// compensation signatures above.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CompensationRequestFinalDayRestSignatureGridModel>>> GetCompensationRequestFinalDayRestSignatureByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<CompensationRequestFinalDayRestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                ApiEndPoints.GetCompensationRequestFinalDayRestSignatureByUser,
                                                                                                searchModel);
        }

        /// <summary>
        /// Saves a final signature and returns an int, the same shape as the other signature saves.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveCompensationRequestFinalDayRestSignature(CompensationRequestFinalDayRestSignatureApiModel Model)
        {
            return await _integrationManager.Post<CompensationRequestFinalDayRestSignatureApiModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                                                                        ApiEndPoints.SaveCompensationRequestFinalDayRestSignature,
                                                                                                                        Model);
        }
        #endregion
        #region CompensationRequestFinalDayRestWithDetailsSignature
        /// <summary>
        /// Returns a CompensationRequestFinalDayRestSignatureApiModel for the long id from the
        /// with-details endpoint. It is the only read for final signatures here apart from the
        /// paged listing.
        /// </summary>
        public async Task<WebApiResponse<CompensationRequestFinalDayRestSignatureApiModel>> GetCompensationRequestFinalSigWithDetails(long id)
        {
            return await _integrationManager.Get<CompensationRequestFinalDayRestSignatureApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                         ApiEndPoints.GetCompensationRequestFinalSigWithDetails,
                                                                         id);
        }
        #endregion
    }
}
