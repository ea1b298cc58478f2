/*
 * Relays casual-request, air-ticket request and offer, request-signature and residence-request
 * operations to the main remote API that belongs to the current user's client. Every method makes
 * exactly one awaited call on _integrationManager and returns the WebApiResponse it gets back
 * unchanged, so any success flag, error or payload is left for the caller to check. The target API
 * is looked up again on every call through
 * CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), so results follow whichever user
 * is current when the method runs. Apart from _integrationManager and _dateTimeFormat, the methods
 * share no state, and this code imposes no order of calls.
 */
#region

using Models.SSTWebClients;
using ERPWeb.Helper;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Models.Personal;

#endregion

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region CasualRequest
        /// <summary>
        /// Grid searches post the whole RequestSearch as the request body rather than as a key, and
        /// they get back a PagingResult of grid rows. Paging and filtering therefore depend only on
        /// what the caller puts into searchModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CasualRequestGridDto>>> GetSearchCasualRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<CasualRequestGridDto>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.SearchCasualRequest, searchModel);
        }

        /// <summary>
        /// Reads from the CasualRequestDetails endpoint, while GetCasualRequest reads from the
        /// plain CasualRequest endpoint. Both return the same model type, but they can be filled
        /// differently. The id here is a long, whereas GetCasualRequest takes an int.
        /// </summary>
        public async Task<WebApiResponse<ApiCasualRequestModel>> CasualRequestGetDetails(long id)
        {
            return await _integrationManager.Get<ApiCasualRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CasualRequestDetails, id);
        }

        /// <summary>
        /// Uses the same CasualRequest endpoint that add, edit and remove use, with the int id
        /// passed as the single key.
        /// </summary>
        public async Task<WebApiResponse<ApiCasualRequestModel>> GetCasualRequest(int id)
        {
            return await _integrationManager.Get<ApiCasualRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CasualRequest, id);
        }

        /// <summary>
        /// The key is typed as object and passed through untouched, so its type must match what the
        /// GetSectionandPositionsAndBudget endpoint expects.
        /// </summary>
        public async Task<WebApiResponse<SectionPositionAndBudgetCustom>> GetSectionPostionAndBudget(object key)
        {
            return await _integrationManager.Get<SectionPositionAndBudgetCustom>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetSectionandPositionsAndBudget, key);
        }

        /// <summary>
        /// Sends three named values instead of one key. locationCode is a byte, so callers can only
        /// pass values from 0 to 255.
        /// </summary>
        public async Task<WebApiResponse<CasualRequestAndSectionPositionSecurityUsersCustomModel>> GetCasualRequestAndSectionPositionSecurityUsers
              (int SecurityUser, byte locationCode, int requestCode)
        {
            // The dictionary keys are the parameter names sent to the endpoint, exactly as
            // written. That includes the capitalised "SecurityUser" next to the lower-case
            // "locationCode" and "requestCode", so renaming any key changes what the server
            // receives.
            var parms = new Dictionary<string, object>
            {
                {"SecurityUser",SecurityUser },
                {"locationCode",locationCode},
                {"requestCode",requestCode}
            };

            return await _integrationManager.Get<CasualRequestAndSectionPositionSecurityUsersCustomModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetCasualRequestAndSectionPositionSecurityUsers, parms);
        }

        /// <summary>
        /// Posts the new request and returns the model the API sends back. Callers should read
        /// server-assigned values such as the request code from the response, not from the object
        /// they passed in.
        /// </summary>
        public async Task<WebApiResponse<ApiCasualRequestModel>> AddCasualRequest(ApiCasualRequestModel model)
        {
            return await _integrationManager.Post<ApiCasualRequestModel, ApiCasualRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CasualRequest, model);
        }

        /// <summary>
        /// The id sent with the PUT comes from model.CasualRequestCode, and the key parameter is
        /// not read. A model whose code is unset or stale will therefore target the wrong record,
        /// whatever key is supplied.
        /// </summary>
        public async Task<WebApiResponse<ApiCasualRequestModel>> EditCasualRequest(ApiCasualRequestModel model, object key)
        {
            return await _integrationManager.Put<ApiCasualRequestModel, ApiCasualRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CasualRequest, model, model.CasualRequestCode);
        }

        /// <summary>
        /// Deletes through the same CasualRequest endpoint with the key as given. The bool in the
        /// response carries the API's answer about the removal.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCasualRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CasualRequest, key);
        }

        /// <summary>
        /// Returns a CasualRequestModel rather than the ApiCasualRequestModel used by the other
        /// casual-request reads.
        /// </summary>
        public async Task<WebApiResponse<CasualRequestModel>> GetCasualRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<CasualRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetCasualRequestWithOutSigById, key);
        }

        /// <summary>
        /// Cancelling posts the full request model and returns a list of EmployeeModel rather than
        /// a bool or the updated request.
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> CancelCasualRequest(ApiCasualRequestModel model)
        {
            return await _integrationManager.Post<ApiCasualRequestModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CancelCasualRequest, model);
        }
        #endregion

        #region casualRequestSignature

        /// <summary>
        /// Lists signature rows for a search, posting the RequestSearch body in the same way as the
        /// grid searches.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CasualRequestSignatureGridModel>>> GetCasualRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<CasualRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetCasualRequestSignaturesByUser, searchModel);
          
        }

        /// <summary>
        /// Posts a signature and returns an int chosen by the API. The parameter is named Model
        /// with a capital letter, as it stands.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveCasualRequestSignature(ApiCasualRequestSignatureModel Model)
        {
            return await _integrationManager.Post<ApiCasualRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.SaveCasualRequestSignature, Model);
        }

        /// <summary>
        /// Looks up a single signature by int id. Compare GetCasualRequestsSignatures, which takes
        /// a long id and returns a list.
        /// </summary>
        public async Task<WebApiResponse<ApiCasualRequestSignatureModel>> GetCasualRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<ApiCasualRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetCasualRequestsSignaturesById, id);
        }

        /// <summary>
        /// Returns every signature the API associates with the given id as a list. The id is a
        /// long, matching CasualRequestGetDetails.
        /// </summary>
        public async Task<WebApiResponse<List<ApiCasualRequestSignatureModel>>> GetCasualRequestsSignatures(long id)
        {
            return await _integrationManager.Get<List<ApiCasualRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetCasualRequestSignatures, id);
        }
        #endregion

        #region Air Ticket Request

        /// <summary>
        /// Air-ticket grid search, built the same way as the casual-request search but returning
        /// AirTicketRequestGridModel rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<AirTicketRequestGridModel>>> GetSearchAirTicketRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<AirTicketRequestGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.SearchAirTicketRequest, searchModel);
           

        }

        /// <summary>
        /// Takes an object key, while the details call below takes an int. Both return
        /// AirTicketRequestModel but use different endpoints.
        /// </summary>
        public async Task<WebApiResponse<AirTicketRequestModel>> GetAirTicketRequest(object key)
        {
            return await _integrationManager.Get<AirTicketRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketRequest, key);
        }

        /// <summary>
        /// GetAirTicketOffer and GetAirTicketOfferDetails both take an int and return
        /// AirTicketOfferModel. They differ only in the endpoint called.
        /// </summary>
        public async Task<WebApiResponse<AirTicketOfferModel>> GetAirTicketOffer(int id)
        {
            return await _integrationManager.Get<AirTicketOfferModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketOfferById, id);
        }

        public async Task<WebApiResponse<AirTicketOfferModel>> GetAirTicketOfferDetails(int id)
        {
            return await _integrationManager.Get<AirTicketOfferModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketOfferGetDetails, id);
        }

        /// <summary>
        /// Creates through the AirTicketRequest endpoint, the same one that read, edit and remove
        /// use, and returns the model sent back by the API.
        /// </summary>
        public async Task<WebApiResponse<AirTicketRequestModel>> AddAirTicketRequest(AirTicketRequestModel model)
        {
            return await _integrationManager.Post<AirTicketRequestModel, AirTicketRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketRequest, model);
        }

        public async Task<WebApiResponse<AirTicketRequestModel>> EditAirTicketRequest(AirTicketRequestModel model, object key)
        {
            // As with casual requests, the target id always comes from model.AirTicketRequestCode,
            // and the key argument is never read.
            return await _integrationManager.Put<AirTicketRequestModel, AirTicketRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketRequest, model, model.AirTicketRequestCode);
        }

        /// <summary>
        /// Removes by the key as passed. Unlike edit, this method reads the key and not a code on a
        /// model.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAirTicketRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketRequest, key);
        }

        /// <summary>
        /// Reads from the AirTicketRequestGetDetails endpoint with an int id.
        /// </summary>
        public async Task<WebApiResponse<AirTicketRequestModel>> GetAirTicketRequestDetails(int id)
        {
            return await _integrationManager.Get<AirTicketRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketRequestGetDetails, id);
        }

        /// <summary>
        /// A search that returns a single CustomVacationAndAirlineModel rather than a paged list,
        /// posting the RequestSearch as the body.
        /// </summary>
        public async Task<WebApiResponse<CustomVacationAndAirlineModel>> GetVacationsAndAirlineEmplyee(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, CustomVacationAndAirlineModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetVacationsAndAirlineEmplyee, searchModel);
        }

        /// <summary>
        /// The int? result lets the API answer with no value as well as with a number. Callers must
        /// handle the null case.
        /// </summary>
        public async Task<WebApiResponse<int?>> GetAirlineEmployee(int employeeCode)
        {
            return await _integrationManager.Get<int?>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirlineEmployee, employeeCode);
        }

        /// <summary>
        /// Same return type as GetAirTicketRequest, but read from the
        /// GetAirTicketRequestWithOutSigById endpoint.
        /// </summary>
        public async Task<WebApiResponse<AirTicketRequestModel>> GetAirTicketRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<AirTicketRequestModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketRequestWithOutSigById, key);
        }

        /// <summary>
        /// Combines an employee code and a date into named parameters for the consumed-ticket
        /// lookup.
        /// </summary>
        public async Task<WebApiResponse<SaveAirTicketModel>> GetConsumedAirTicketRequest(int employeeCode, DateTime currentDate)
        {
            // The date goes out as a string formatted with _dateTimeFormat, so the server sees
            // that exact text. Changing the format changes what "ticketFromDate" holds.
            var currentDateStr = currentDate.ToString(_dateTimeFormat);

            var parms = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode },
                { "ticketFromDate", currentDateStr }
            };

            return await _integrationManager.Get<SaveAirTicketModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetConsumedAirTicketRequest, parms);
        }

        /// <summary>
        /// Returns AirTicketRequestDetails, a different shape from the AirTicketRequestModel
        /// returned by the other reads, taken from the custom-details endpoint.
        /// </summary>
        public async Task<WebApiResponse<AirTicketRequestDetails>> GetAirTicketRequestCustom(int airTicketRequestCode)
        {
            return await _integrationManager.Get<AirTicketRequestDetails>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketRequestCustomDetails, airTicketRequestCode);
        }

        /// <summary>
        /// Like casual cancellation, this posts the whole model and returns a list of
        /// EmployeeModel.
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> CancelAirTicketRequest(AirTicketRequestModel model)
        {
            return await _integrationManager.Post<AirTicketRequestModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.CancelAirTicketRequest, model);
        }
        #endregion

        #region AirTicketOffer

        /// <summary>
        /// Lists all offers linked to one air-ticket request code. An empty list in the response
        /// means the API returned no offers.
        /// </summary>
        public async Task<WebApiResponse<List<AirTicketOfferModel>>> GetAirTicketOfferByAirTicketRequestCode(int id)
        {
            return await _integrationManager.Get<List<AirTicketOfferModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketOfferByAirTicketRequestCode, id);
        }

        #endregion

        #region air ticket request signature
        /// <summary>
        /// Signature grid for air-ticket requests, searched with the same RequestSearch body.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<AirTicketRequestSignatureGridModel>>> GetAirTicketRequestSignaturesByUser(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<AirTicketRequestSignatureGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketRequestSignaturesByUser, searchModel);

        }

        /// <summary>
        /// Posts a signature and returns the int produced by the API, as the casual-request version
        /// does.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveAirTicketRequestSignature(AirTicketRequestSignatureModel Model)
        {
            return await _integrationManager.Post<AirTicketRequestSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.SaveAirTicketRequestSignature, Model);
        }

        /// <summary>
        /// Fetches one air-ticket signature by its int id.
        /// </summary>
        public async Task<WebApiResponse<AirTicketRequestSignatureModel>> GetAirTicketRequestSignaturesById(int id)
        {
            return await _integrationManager.Get<AirTicketRequestSignatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketRequestsSignaturesById, id);
        }

        /// <summary>
        /// Returns the full signature list for the given int id.
        /// </summary>
        public async Task<WebApiResponse<List<AirTicketRequestSignatureModel>>> GetAirTicketRequestSignatures(int id)
        {
            return await _integrationManager.Get<List<AirTicketRequestSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetAirTicketRequestSignatures, id);

        }
        #endregion
        /// <summary>
        /// Offers are created through AddAirTicketOffer, a different endpoint from the one used to
        /// read them.
        /// </summary>
        public async Task<WebApiResponse<AirTicketOfferModel>> AddAirTicketOffer(AirTicketOfferModel model)
        {
            return await _integrationManager.Post<AirTicketOfferModel, AirTicketOfferModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AddAirTicketOffer, model);
        }

        /// <summary>
        /// Unlike the request edits, this PUT sends the key argument as the id, so the caller's key
        /// decides which offer is updated, not a field on the model.
        /// </summary>
        public async Task<WebApiResponse<AirTicketOfferModel>> EditAirTicketOffer(AirTicketOfferModel model, object key)
        {
            return await _integrationManager.Put<AirTicketOfferModel, AirTicketOfferModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.EditAirTicketOffer, model, key);
        }

        /// <summary>
        /// Deletes an offer through DeleteAirTicketOffer using the key as given.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAirTicketOffer(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.DeleteAirTicketOffer, key);
        }

        /// <summary>
        /// Posts only two named values with no model body: the offer code and the recommendation
        /// flag. Passing false sends an explicit false rather than leaving the value out.
        /// </summary>
        public async Task<WebApiResponse<bool>> AddAirTicketRecomment(int airTicketOfferCode, bool isRecommended)
        {
            var parms = new Dictionary<string, object>
            {
                { "airTicketOfferCode", airTicketOfferCode },
                { "isRecommended", isRecommended }
            };
            return await _integrationManager.Post<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketOfferRecommend, parms);
        }

        /// <summary>
        /// Marks an offer as selected by posting just its code as a named value.
        /// </summary>
        public async Task<WebApiResponse<bool>> AddAirTicketOfferSelected(int airTicketOfferCode)
        {
            var parms = new Dictionary<string, object>
            {
                { "airTicketOfferCode", airTicketOfferCode }

            };
            return await _integrationManager.Post<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AirTicketOfferSelect, parms);
        }



        #region 
        /// <summary>
        /// Sends the request id and the new payment number as named parameters through a Get call,
        /// and returns the API's bool. A null paymentNo goes into the dictionary as a null value.
        /// </summary>
        public async Task<WebApiResponse<bool>> ChangeResidenceRequestPaymentNo(int requestId, string paymentNo)
        {
            var parms = new Dictionary<string, object>
            {
                { "requestId", requestId },
                { "paymentNo", paymentNo },
            };

            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ChangeResidenceRequestPaymentNo, parms);
        }

        /// <summary>
        /// Residence grid search, posting RequestSearch and returning
        /// ResidenceRequestOutPutGridModel rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ResidenceRequestOutPutGridModel>>> GetSearchResidenceRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ResidenceRequestOutPutGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.SearchResidenceRequest, searchModel);
        }

        /// <summary>
        /// Posts a SearchEmployeeResidenceModel instead of RequestSearch and returns a plain list
        /// with no paging wrapper.
        /// </summary>
        public async Task<WebApiResponse<List<ApiResidenceRequestViewModel>>> SearchEmployeeResidence(SearchEmployeeResidenceModel search)
        {
            return await _integrationManager.Post<SearchEmployeeResidenceModel, List<ApiResidenceRequestViewModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.SearchEmployeeResidence, search);
        }

        /// <summary>
        /// Residence requests use ApiMasterRequestsModel for reads and writes. Get, add, edit and
        /// remove all go through the ResidenceRequest endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetResidenceRequest(object id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ResidenceRequest, id);
        }
        /// <summary>
        /// Create returns a MasterRequestPostResponseModel, not the request model.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddResidenceRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ResidenceRequest, model);
        }
        /// <summary>
        /// As with casual and air-ticket edits, the PUT id comes from model.MasterRequestCode and
        /// the key parameter is not read.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditResidenceRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ResidenceRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Reads the residence request from the GetResidenceRequestWithOutSigById endpoint with the
        /// key passed through.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetResidenceRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetResidenceRequestWithOutSigById, key);
        }

        public async Task<WebApiResponse<bool>> RemoveResidenceRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ResidenceRequest, key);
        }

        /// <summary>
        /// Reads from the ResidenceRequestGetDetails endpoint with an int id.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetResidenceRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ResidenceRequestGetDetails, id);
        }

        /// <summary>
        /// Wraps the single request id in a named-parameter dictionary instead of passing it as a
        /// plain key, matching how the GetResidenceTypeAndRequestPrints endpoint is called.
        /// </summary>
        public async Task<WebApiResponse<ApiResidenceTypesAndRequestTypeModel>> GetResidenseTypesAndRequestType(int requestId)
        {
            var parms = new Dictionary<string, object>
            {
                { "requestId", requestId }
            };

            return await _integrationManager.Get<ApiResidenceTypesAndRequestTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetResidenceTypeAndRequestPrints, parms);
        }

        /// <summary>
        /// Takes no arguments. The call passes only the API and endpoint, and returns a list of
        /// residency fee types.
        /// </summary>
        public async Task<WebApiResponse<List<TypeResidencyFeesModel>>> GetResidenseTypeFees()
        {

            return await _integrationManager.Get<List<TypeResidencyFeesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetTypeResidencyFees);
        }

        /// <summary>
        /// Also parameterless. It fetches the combined residency fees, nationalities and
        /// establishment model in a single call.
        /// </summary>
        public async Task<WebApiResponse<ApiResidencyFeesNationalitiesEstablishmentModel>> GetResidencyFeesNationalitiesEstablishmentModel()
        {

            return await _integrationManager.Get<ApiResidencyFeesNationalitiesEstablishmentModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetResidencyFeesNationalitiesEstablishmentModel);
        }
        #endregion
    }
}
