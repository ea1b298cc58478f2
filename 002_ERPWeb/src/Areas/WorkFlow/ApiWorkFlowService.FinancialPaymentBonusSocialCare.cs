/*
 * Sends workflow operations for delegations, financial payments, bonuses, HR financial payments,
 * social care types, levels and social care requests to a remote workflow API through the shared
 * _integrationManager field. It keeps no other state. Every method resolves the base address with
 * CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow) at call time, so the target
 * depends on the current user's client when the call runs. Most request kinds reuse one endpoint
 * for their Get, Post, Put and Delete calls and tell them apart by HTTP verb. Searches go as POST
 * with a search model in the body and come back as a PagingResult. Each method returns the awaited
 * WebApiResponse as it is, without inspecting it.
 */
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {

        #region WorkFlow

        /// <summary>
        /// Fetches the master request tied to a delegation. The key is typed object, so nothing at
        /// compile time stops the wrong kind of id from reaching the endpoint.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetMasterRequestByDelegationId(object key)
        {
            // Single-key form of Get: the key goes as its own argument followed by the trailing
            // true flag. The dictionary-based lookups further down omit that flag.
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetMasterRequestByDelegationId, key, true);
        }

        /// <summary>
        /// Creates a delegation request. The reply is a MasterRequestPostResponseModel rather than
        /// the posted model, unlike AddSocialCareType, which gets its own type back.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> AddEmployeeDelegationRequest(ApiMasterRequestsModel model)
        {
            // The whole ApiMasterRequestsModel is posted as the body. Any field left unset on the
            // model is sent as it stands.
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.EmployeeDelegationRequest, model, true);
        }


        /// <summary>
        /// Unlike GetMasterRequestByDelegationId, this takes the delegation id as an int and sends
        /// it by name in a parameter dictionary. It returns the list of signature records.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetMasterRequestsSigsByDelegationId(int delegationId)
        {
            // The string key, not the C# parameter name, is what reaches the integration manager.
            // Renaming delegationId is harmless, but editing the literal changes what the endpoint
            // receives.
            var param = new Dictionary<string, object>();
            param.Add("delegationId", delegationId);

            // Dictionary form of Get, called without the trailing true argument that the key-based
            // calls pass.
            return await _integrationManager.Get<List<ApiMasterRequestsSignatureModel>>
                 (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetMasterRequestsSigsByDelegationId, param);
        }
        /// <summary>
        /// Delegation removal uses DeleteRequestByDelegationId, while adding uses
        /// EmployeeDelegationRequest and reading uses GetMasterRequestByDelegationId. Delegations
        /// therefore do not share one endpoint across verbs the way the other request kinds do.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveDelegationRequest(object key)
        {
            // The bool result comes back wrapped and is not examined here. A caller that needs to
            // know whether anything was deleted must read the response itself.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.DeleteRequestByDelegationId, key, true);
        }


        #region FinancialPayment

        /// <summary>
        /// Sends the search as POST so that the RequestSearch model travels in the body, and gets
        /// back one page of grid rows in a PagingResult.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<WfFinancialPaymentRequestOutPutGridModel>>> GetSearchFinancialPaymentRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<WfFinancialPaymentRequestOutPutGridModel>>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchFinancialPaymentRequest, searchModel, true);
        }

        /// <summary>
        /// Reads one payment request by key from the FinancialPaymentRequest endpoint. Add, Edit
        /// and Remove below use that same endpoint with the other verbs.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetFinancialPaymentRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequest, key, true);
        }

        /// <summary>
        /// Creating a payment request posts to the same endpoint the Get above reads from; the HTTP
        /// verb alone separates the two calls.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> AddFinancialPaymentRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                            (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequest, model, true);
        }

        /// <summary>
        /// The key sent with the PUT is model.MasterRequestCode, not the key argument, so the model
        /// must already carry the code of the request being edited. Changing key at a call site has
        /// no effect on which request is updated.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> EditFinancialPaymentRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequest, model, model.MasterRequestCode, true);

        }

        /// <summary>
        /// Removal passes the key through unchanged to the shared FinancialPaymentRequest endpoint.
        /// No check is made that it names an existing request.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveFinancialPaymentRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequest, key, true);
        }


        /// <summary>
        /// Takes an int id and calls a separate details endpoint. It returns the same
        /// ApiMasterRequestsModel type as GetFinancialPaymentRequest, so the type alone does not
        /// show which endpoint filled a given instance.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetFinancialPaymentRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequestGetDetails, id, true);
        }

        /// <summary>
        /// A third read of a payment request by key, this time through
        /// GetFinancialPaymentRequestWithOutSigById. The choice between the three reads rests only
        /// on which endpoint constant is used.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetFinancialPaymentRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFinancialPaymentRequestWithOutSigById, key, true);
        }
        /// <summary>
        /// The employee lookup also goes to the workflow API rather than another client API,
        /// sending the int employee code as the single key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<EmployeeModel>> GetEmployeeInfoWithTheFoundation(int employeeCode)
        {
            return await _integrationManager.Get<EmployeeModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmployeeInfoWithFoundation, employeeCode, true);
        }

        /// <summary>
        /// Both ids are plain ints, so a caller cannot leave either one out. Each call sends
        /// exactly these two named values.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<FinancialPaymentReqtCustomDetailsSignModel>> GetFinancialPaymentRequestDetailsForSign(int signId, int requestId)
        {
            // A fresh dictionary is built on each call, so values from one call never carry over
            // to the next.
            var param = new Dictionary<string, object>();
            param.Add("signId", signId);
            // Dictionary.Add throws on a repeated key. The two literals here must therefore stay
            // distinct if another parameter is added.
            param.Add("requestId", requestId);

            return await _integrationManager.Get<FinancialPaymentReqtCustomDetailsSignModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequestDetailsForSign, param);

        }


        /// <summary>
        /// Returns the same FinancialPaymentReqtCustomDetailsSignModel type as the signId overload
        /// but sends only requestId, to its own endpoint.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<FinancialPaymentReqtCustomDetailsSignModel>> GetFinancialPaymentRequestDetailsForSignByReqId(int requestId)
        {
            var param = new Dictionary<string, object>();
            param.Add("requestId", requestId);

            return await _integrationManager.Get<FinancialPaymentReqtCustomDetailsSignModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentRequestDetailsForSignByReqId, param);
        }

        #endregion

        #region Bonus Request

        /// <summary>
        /// Bonus search follows the same POST-with-body pattern as the payment search, but goes to
        /// SearchBonusesRequest and returns BonusRequestOutPutGridModel rows.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<BonusRequestOutPutGridModel>>> GetSearchBonusRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<BonusRequestOutPutGridModel>>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchBonusesRequest, searchModel, true);

        }

        /// <summary>
        /// Reads one bonus request by key from BonusRequest, the endpoint shared with Add, Edit and
        /// Remove.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetBonusRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.BonusRequest, key, true);

        }

        /// <summary>
        /// Posts a new bonus request and returns the service's MasterRequestPostResponseModel, not
        /// the stored request.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> AddBonusRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.BonusRequest, model, true);

        }

        /// <summary>
        /// The PUT key is model.MasterRequestCode, not key, so a bonus edit needs a model whose
        /// MasterRequestCode names the existing request.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> EditBonusRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.BonusRequest, model, model.MasterRequestCode, true);

        }

        /// <summary>
        /// Deletes by key on the shared BonusRequest endpoint and returns the wrapped bool without
        /// inspecting it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBonusRequest(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.BonusRequest, key, true);

        }

        /// <summary>
        /// Bonus details use GetBonusesRequestDetails with an int id, in contrast to
        /// GetBonusRequest, which takes an object key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetBonusRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
              (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetBonusesRequestDetails, id, true);
        }

        /// <summary>
        /// Despite the ByCode name, the parameter is called id; its int value is sent as the single
        /// key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BonusTypeModel>> GetBonusTypeByCode(int id)
        {
            return await _integrationManager.Get<BonusTypeModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetBonusTypeByCode, id, true);

        }

        /// <summary>
        /// Takes no arguments and sends no key, so every call asks for the full list of bonus
        /// types.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<BonusTypeModel>>> GetBonusTypes()
        {
            return await _integrationManager.Get<List<BonusTypeModel>>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetBonusTypes, true);
        }

        /// <summary>
        /// Returns one int rather than a list, despite the plural in the name. Callers receive a
        /// single number inside the response.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<int>> GetBonusTypesRelatedToAppraisal()
        {
            return await _integrationManager.Get<int>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetBonusTypesRelatedToAppraisal, true);
        }
        /// <summary>
        /// Same signId and requestId pair as the payment version, but sent to
        /// BonusRequestDetailsForSign and returned as BonusRequestCustomDetailsSignModel.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BonusRequestCustomDetailsSignModel>> GetBonusRequestDetailsForSign(int signId, int requestId)
        {
            var param = new Dictionary<string, object>();
            param.Add("signId", signId);
            // The keys are named exactly as in the other DetailsForSign methods. Changing one
            // literal here would make this method differ from the rest.
            param.Add("requestId", requestId);

            return await _integrationManager.Get<BonusRequestCustomDetailsSignModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.BonusRequestDetailsForSign, param);

        }



        #endregion

        #region FinancialPaymentHR
        /// <summary>
        /// HR payment search; the grid type is spelled FinancialPaymentHrRequestOutPutGridmodel
        /// with a lowercase m, and that spelling must be kept to match the model class.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<FinancialPaymentHrRequestOutPutGridmodel>>> GetSearchFinancialPaymentHRRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<FinancialPaymentHrRequestOutPutGridmodel>>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchFinancialPaymentHrRequest, searchModel, true);

        }

        /// <summary>
        /// Reads one HR payment request by key from FinancialPaymentHrRequest, which is shared with
        /// the add, edit and remove calls.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetFinancialPaymentHRRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentHrRequest, key, true);
        }

        /// <summary>
        /// Creates an HR payment request by posting the full model; the reply type matches the
        /// non-HR AddFinancialPaymentRequest.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> AddFinancialPaymentHRRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentHrRequest, model, true);
        }

        /// <summary>
        /// The HR payment edit also keys the PUT on model.MasterRequestCode rather than key, so the
        /// model must carry the code of the request being changed.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> EditFinancialPaymentHRRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentHrRequest, model, model.MasterRequestCode, true);
        }

        /// <summary>
        /// Deletes an HR payment request by key on the shared HR endpoint and returns the wrapped
        /// bool as is.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveFinancialPaymentHRRequest(object key)
        {
            return await _integrationManager.Delete<bool>
                            (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentHrRequest, key, true);
        }

        /// <summary>
        /// Unlike the non-HR GetFinancialPaymentRequestDetails, which returns
        /// ApiMasterRequestsModel, this returns FinancialPaymentHRReqtCustomDetailsModel. The two
        /// detail calls are therefore not interchangeable.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<FinancialPaymentHRReqtCustomDetailsModel>> GetFinancialPaymentHRRequestDetails(int id)
        {
            return await _integrationManager.Get<FinancialPaymentHRReqtCustomDetailsModel>
                               (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentHrRequestGetDetails, id, true);
        }
        /// <summary>
        /// HR counterpart of GetFinancialPaymentRequestWithOutSigById, using the
        /// GetFinancialPaymentHrRequestWithOutSigById endpoint with the same object key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetFinancialPaymentHRRequestWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFinancialPaymentHrRequestWithOutSigById, key, true);
        }

        /// <summary>
        /// Takes no arguments and returns the full list of payment types. It lives under the HR
        /// region but is not tied to an HR key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<FinancialPaymentTypeModel>>> GetFinancialPaymentType()
        {
            return await _integrationManager.Get<List<FinancialPaymentTypeModel>>
                                         (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFinancialPaymentType, true);
        }

        /// <summary>
        /// Returns the same FinancialPaymentReqtCustomDetailsSignModel type as the non-HR version
        /// and differs only in endpoint. Swapping the endpoint constants would mix HR and non-HR
        /// data with no compile error.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<FinancialPaymentReqtCustomDetailsSignModel>> GetFinancialPaymentHRRequestDetailsForSign(int signId, int requestId)
        {
            var param = new Dictionary<string, object>();
            param.Add("signId", signId);
            param.Add("requestId", requestId);

            return await _integrationManager.Get<FinancialPaymentReqtCustomDetailsSignModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentHRRequestDetailsForSign, param);
        }
        #endregion

        #region SocialCareType

        /// <summary>
        /// This overload sends no key and gets the whole IList of types. The overload below sends a
        /// key and gets a single type; both use the SocialCareType endpoint.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<SocialCareTypeModel>>> GetSocialCareType()
        {

            return await _integrationManager.Get<IList<SocialCareTypeModel>>
                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareType, true);
        }

        /// <summary>
        /// Single-type read by key on the same SocialCareType endpoint the list overload uses.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<SocialCareTypeModel>> GetSocialCareType(object key)
        {
            return await _integrationManager.Get<SocialCareTypeModel>
                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareType, key, true);
        }

        /// <summary>
        /// Social care type search uses QuickSearchModel rather than RequestSearch, and posts to
        /// its own GetSocialCareTypeSearch endpoint instead of the shared one.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<SocialCareTypeModel>>> GetSocialCareType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<SocialCareTypeModel>>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetSocialCareTypeSearch, search, true);
        }

        /// <summary>
        /// Posting a type returns a SocialCareTypeModel, not a MasterRequestPostResponseModel as
        /// the request-creating methods do.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<SocialCareTypeModel>> AddSocialCareType(SocialCareTypeModel model)
        {
            return await _integrationManager.Post<SocialCareTypeModel, SocialCareTypeModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareType, model, true);
        }

        /// <summary>
        /// The key argument is not used. The PUT is keyed by model.SocialCareTypeCode, so the model
        /// must already hold the code of the type being edited.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<SocialCareTypeModel>> EditSocialCareType(SocialCareTypeModel model, object key)
        {
            return await _integrationManager.Put<SocialCareTypeModel, SocialCareTypeModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareType, model, model.SocialCareTypeCode, true);
        }

        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveSocialCareType(object key)
        {
            // The response is held in a local and then returned unchanged. The result is the same
            // as returning the awaited call directly.
            SST.Integration.Dto.WebApiResponse<bool> obj = await _integrationManager.Delete<bool>
                                    (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareType, key, true);
            return obj;
        }

        #endregion

        #region Level

        /// <summary>
        /// Returns the full list of levels from the workflow API; there are no parameters to filter
        /// it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<LevelModel>>> GetLeveles()
        {
            return await _integrationManager.Get<List<LevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                                                             ApiEndPoints.GetLeveles, true);
        }

        #endregion

        #region SocialCareRequet

        /// <summary>
        /// Social care search posts the RequestSearch body to SearchSocialCareRequest and returns
        /// one page of SocialCareRequestOutPutGridModel rows.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<SocialCareRequestOutPutGridModel>>> GetSearchSocialCareRequest(RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<SocialCareRequestOutPutGridModel>>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SearchSocialCareRequest, searchModel, true);

        }

        /// <summary>
        /// Reads one social care request by key from SocialCareRequest, the endpoint shared with
        /// Add, Edit and Remove.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetSocialCareRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareRequest, key, true);
        }

        /// <summary>
        /// Creates a social care request; like the other request kinds, it gets back a
        /// MasterRequestPostResponseModel.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> AddSocialCareRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareRequest, model, true);
        }

        /// <summary>
        /// The social care edit keys the PUT on model.MasterRequestCode rather than key, so that
        /// code must be set on the model before calling.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel>> EditSocialCareRequest(ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareRequest, model, model.MasterRequestCode, true);
        }

        /// <summary>
        /// Deletes by key on the shared SocialCareRequest endpoint and returns the wrapped bool
        /// without checking it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveSocialCareRequest(object key)
        {
            return await _integrationManager.Delete<bool>
                        (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareRequest, key, true);
        }

        /// <summary>
        /// Details are read by int id from SocialCareRequestGetDetails and come back as the general
        /// ApiMasterRequestsModel.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetSocialCareRequestDetails(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                               (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.SocialCareRequestGetDetails, id, true);
        }

        /// <summary>
        /// Sends four named values in one dictionary. masterRequestCode is nullable, while the
        /// other three are always plain ints.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<SocialCareEmpCheckDataModel>> GetEmpDataBySocialCareTypeCode(int employeeCode, int socialCareTypeCode, int? masterRequestCode, int year)
        {
            var param = new Dictionary<string, object>();
            param.Add("employeeCode", employeeCode);
            param.Add("socialCareTypeCode", socialCareTypeCode);
            // The entry is added even when masterRequestCode is null, so the dictionary always
            // holds four keys. How a null value is sent is left to the integration manager.
            param.Add("masterRequestCode", masterRequestCode);
            param.Add("year", year);

            // Dictionary form of Get without the trailing true flag, the same form as the other
            // parameter-dictionary lookups.
            return await _integrationManager.Get<SocialCareEmpCheckDataModel>
                                                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetEmpDataBySocialCareTypeCode, param);
        }


        /// <summary>
        /// Social care counterpart of the WithOutSigById reads: it takes an object key and returns
        /// ApiMasterRequestsModel from GetSocialCareWithOutSigById.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<ApiMasterRequestsModel>> GetSocialCareWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                                       (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetSocialCareWithOutSigById, key, true);
        }


        #endregion

        #endregion
    }
}
