/*
 * Wraps the ERP web API for several HR lookup and workflow records: bonus types and their
 * penalties, circulars-decision types and decisions, monthly effect types, letter types, letter
 * authorities, mission places and residence types. Every method resolves the ERP API address
 * through CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP) at the moment of the call, so
 * the target depends on whoever is the current user then. Each method then awaits one call on the
 * class's shared _integrationManager and returns its WebApiResponse unchanged, with no local state
 * or post-processing. Most record kinds follow one pattern: Get with no key for a list, Get with a
 * key for one item, Post of a search model for filtered grids, Post to add, Put to edit and Delete
 * returning bool.
 */
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;
using System.Threading.Tasks;
using ERPWeb.Helper;
using System.Collections.Generic;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        /// <summary>
        /// Posts the new bonus type and expects the stored model back. Unlike the other add methods
        /// here, it passes the trailing arguments explicitly (true, true, false, null) instead of
        /// relying on the Post defaults, so keep them when editing this call.
        /// </summary>
        public async Task<WebApiResponse<BonusTypeModel>> AddBonusType(BonusTypeModel model)
        {
            return await _integrationManager.Post<BonusTypeModel, BonusTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, model, true, true,false,null);
        }

        /// <summary>
        /// The key argument is not forwarded. The identifier sent with the Put is
        /// model.BonusTypeCode, so the model must already carry the code of the record being
        /// edited.
        /// </summary>
        public async Task<WebApiResponse<BonusTypeModel>> EditBonusType(BonusTypeModel model, object key)
        {
            return await _integrationManager.Put<BonusTypeModel, BonusTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, model, model.BonusTypeCode, true, true, false, null);
        }

        /// <summary>
        /// Forwards the caller's key unchanged to the shared BonusType endpoint. The response
        /// payload is only a bool, not the removed record.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveBonusType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, key, true,true, false);
        }

        #region Bonus Type
        /// <summary>
        /// The nullable code is passed as the bare key argument of Get, so a null value reaches the
        /// integration manager as is. The result is a list of penalty models for that bonus type
        /// rather than a single item.
        /// </summary>
        public async Task<WebApiResponse<List<BonusTypePenaltyModel>>> GetBonusTypePenalty(int? bonusTypeCode)
        {
            return await _integrationManager.Get<List<BonusTypePenaltyModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBonusTypePenalty, bonusTypeCode);
        }
        #endregion

        #region CircularsDecisionType
        /// <summary>
        /// Uses the same CircularsDecisionType endpoint as GetCircularsDecisionType(key). The two
        /// differ only in whether a key is supplied, so changing that endpoint constant affects
        /// both the list and the single-item reads.
        /// </summary>
        public async Task<WebApiResponse<IList<CircularsDecisionTypeModel>>> GetCircularsDecisionTypeList()
        {
            return await _integrationManager.Get<IList<CircularsDecisionTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecisionType);
        }
        /// <summary>
        /// Filtered reads go through Post with the QuickSearchModel as the request body to a
        /// separate search endpoint. This keeps search criteria out of the key argument, and the
        /// result comes back as a concrete List instead of the IList returned by the unfiltered
        /// read.
        /// </summary>
        public async Task<WebApiResponse<List<CircularsDecisionTypeModel>>> CircularsDecisionType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<CircularsDecisionTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCircularsDecisionTypeSearch, search);
        }
        /// <summary>
        /// Single-item read. The caller's key is passed through untouched as the Get key.
        /// </summary>
        public async Task<WebApiResponse<CircularsDecisionTypeModel>> GetCircularsDecisionType(object key)
        {
            return await _integrationManager.Get<CircularsDecisionTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecisionType, key);
        }
        public async Task<WebApiResponse<CircularsDecisionTypeModel>> AddCircularsDecisionType(CircularsDecisionTypeModel model)
        {
            return await _integrationManager.Post<CircularsDecisionTypeModel, CircularsDecisionTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecisionType, model);
        }
        /// <summary>
        /// As with the other edit methods, the identifier sent comes from
        /// model.CircularsDecisionTypeCode and not from the key parameter.
        /// </summary>
        public async Task<WebApiResponse<CircularsDecisionTypeModel>> EditCircularsDecisionType(CircularsDecisionTypeModel model, object key)
        {
            return await _integrationManager.Put<CircularsDecisionTypeModel, CircularsDecisionTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecisionType, model, model.CircularsDecisionTypeCode);
        }
        public async Task<WebApiResponse<bool>> RemoveCircularsDecisionType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecisionType, key);
        }
        #endregion

        #region CircularsDecision
        /// <summary>
        /// Same search pattern as the decision-type search, but against the decisions search
        /// endpoint, returning CircularsDecisionModel rows.
        /// </summary>
        public async Task<WebApiResponse<List<CircularsDecisionModel>>> CircularsDecision_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<CircularsDecisionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCircularsDecisionSearch, search);
        }
        /// <summary>
        /// The request body is a CircularsDecisionEmployee object rather than a QuickSearchModel.
        /// The result is still typed as a list of decisions, not of employees.
        /// </summary>
        public async Task<WebApiResponse<List<CircularsDecisionModel>>> CircularsDecisionEmployee_Read(CircularsDecisionEmployee search)
        {
            return await _integrationManager.Post<CircularsDecisionEmployee, List<CircularsDecisionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCircularsDecisionEmployee, search);
        }
        public async Task<WebApiResponse<CircularsDecisionModel>> GetCircularsDecision(object key)
        {
            return await _integrationManager.Get<CircularsDecisionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecision, key);
        }
        public async Task<WebApiResponse<CircularsDecisionModel>> AddCircularsDecision(CircularsDecisionModel model)
        {
            return await _integrationManager.Post<CircularsDecisionModel, CircularsDecisionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecision, model);
        }
        public async Task<WebApiResponse<CircularsDecisionModel>> EditCircularsDecision(CircularsDecisionModel model, object key)
        {
            // The record code sent with the Put is model.CircularsDecisionCode.
            return await _integrationManager.Put<CircularsDecisionModel, CircularsDecisionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecision, model, model.CircularsDecisionCode);
        }
        public async Task<WebApiResponse<bool>> RemoveCircularsDecision(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CircularsDecision, key);
        }
        /// <summary>
        /// Resending is issued as a Get, not a Post, with the decision code wrapped in a one-entry
        /// dictionary named "circularsDecisionCode". This differs from GetCircularsDecision, which
        /// passes its key bare; renaming the dictionary key changes the parameter name handed to
        /// the integration manager.
        /// </summary>
        public async Task<WebApiResponse<bool>> ResendEmailCircularsDecision(int circularsDecisionCode)
        {
            var param = new Dictionary<string, object>{
                {
                    "circularsDecisionCode", circularsDecisionCode
                }
            };
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ResendEmailCircularsDecision, param);
        }
        /// <summary>
        /// Posts a CircularsDecisionEmployeeSearch body and receives CircularsDecisionEmployeeModel
        /// rows. That makes this the employee-level search, as opposed to
        /// CircularsDecisionEmployee_Read above, which returns decisions.
        /// </summary>
        public async Task<WebApiResponse<List<CircularsDecisionEmployeeModel>>> GetCircularsDecisionEmployeesSearch(CircularsDecisionEmployeeSearch search)
        {
            return await _integrationManager.Post<CircularsDecisionEmployeeSearch, List<CircularsDecisionEmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCircularsDecisionEmployeesSearch, search);
        }
        /// <summary>
        /// Takes no arguments and sends no key. The response is a single notification model rather
        /// than a list.
        /// </summary>
        public async Task<WebApiResponse<CircularsDecisionNotificationModel>> GetCircularsDecisionNotifications()
        {
            return await _integrationManager.Get<CircularsDecisionNotificationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCircularsDecisionNotifications);
        }
        /// <summary>
        /// Marking as read uses the same named-dictionary Get shape as
        /// ResendEmailCircularsDecision, with the entry "circularsDecisionCode". Only the endpoint
        /// differs, so the two are easy to mix up when editing.
        /// </summary>
        public async Task<WebApiResponse<bool>> MarkIsRead(int circularsDecisionCode)
        {
            var param = new Dictionary<string, object>{
                {
                    "circularsDecisionCode", circularsDecisionCode
                }
            };
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MarkIsRead, param);
        }
        #endregion

        #region MonthlyEffectType
        /// <summary>
        /// The three parameterless monthly-effect-type lists below (this one, the Request one and
        /// the WithOutClosing one) differ only in the ApiEndPoints constant they target. Each
        /// returns the same IList&lt;MonthlyEffectTypeApiModel&gt; shape.
        /// </summary>
        public async Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectType()
        {
            return await _integrationManager.Get<IList<MonthlyEffectTypeApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MonthlyEffectType);
        }
        public async Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectTypeRequest()
        {
            return await _integrationManager.Get<IList<MonthlyEffectTypeApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMonthlyEffectTypeRequest);
        }
        public async Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectTypeRequestWithOutClosing()
        {
            return await _integrationManager.Get<IList<MonthlyEffectTypeApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMonthlyEffectTypeRequestWithOutClosing);
        }
        /// <summary>
        /// Sends the request type as a named "requestType" dictionary entry instead of a bare key.
        /// For example, requestType 3 becomes the single entry {"requestType", 3}.
        /// </summary>
        public async Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectTypeByRequestType(int requestType)
        {
            var param = new Dictionary<string, object>{
                {
                    "requestType", requestType
                }
            };
            return await _integrationManager.Get<IList<MonthlyEffectTypeApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMonthlyEffectTypeByRequestType, param);
        }
        /// <summary>
        /// This overload shares the MonthlyEffectType endpoint with the parameterless list read and
        /// adds only the key, so both reads move together if the constant changes.
        /// </summary>
        public async Task<WebApiResponse<MonthlyEffectTypeApiModel>> GetMonthlyEffectType(object key)
        {
            return await _integrationManager.Get<MonthlyEffectTypeApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MonthlyEffectType, key);
        }

        /// <summary>
        /// Fetches one combined model from its own endpoint with no key or parameters.
        /// </summary>
        public async Task<WebApiResponse<FactorTypeAndBandSalaryModel>> GetFactorTypeAndBandSalary()
        {
            return await _integrationManager.Get<FactorTypeAndBandSalaryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetFactorTypeAndBandSalary);
        }

        /// <summary>
        /// Filtered monthly-effect-type grid read, using the usual QuickSearchModel Post to the
        /// dedicated search endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<MonthlyEffectTypeApiModel>>> GetMonthlyEffectType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<MonthlyEffectTypeApiModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMonthlyEffectTypeSearch, search);
        }
        public async Task<WebApiResponse<MonthlyEffectTypeApiModel>> AddMonthlyEffectType(MonthlyEffectTypeApiModel model)
        {
            return await _integrationManager.Post<MonthlyEffectTypeApiModel, MonthlyEffectTypeApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MonthlyEffectType, model);
        }
        public async Task<WebApiResponse<MonthlyEffectTypeApiModel>> EditMonthlyEffectType(MonthlyEffectTypeApiModel model, object key)
        {
            // The Put identifier is model.MonthlyEffectTypeCode. The key parameter is not part of
            // the request.
            return await _integrationManager.Put<MonthlyEffectTypeApiModel, MonthlyEffectTypeApiModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MonthlyEffectType, model, model.MonthlyEffectTypeCode);
        }
        public async Task<WebApiResponse<bool>> RemoveMonthlyEffectType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MonthlyEffectType, key);
        }
        #endregion

        #region letterType

        /// <summary>
        /// Parameterless list overload. GetLetterType(object key) below reuses the same LetterType
        /// endpoint for single items.
        /// </summary>
        public async Task<WebApiResponse<IList<letterTypeModel>>> GetLetterType()
        {
            return await _integrationManager.Get<IList<letterTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterType);
        }
        public async Task<WebApiResponse<letterTypeModel>> GetLetterType(object key)
        {
            return await _integrationManager.Get<letterTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterType, key);
        }
        public async Task<WebApiResponse<List<letterTypeModel>>> GetLetterType_Read(QuickSearchModel search)
        {
            // Letter-type search posts the QuickSearchModel to GetLetterTypeSearch and returns a
            // List.
            return await _integrationManager.Post<QuickSearchModel, List<letterTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetLetterTypeSearch, search);
        }
        public async Task<WebApiResponse<letterTypeModel>> AddLetterType(letterTypeModel model)
        {
            return await _integrationManager.Post<letterTypeModel, letterTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterType, model);
        }
        public async Task<WebApiResponse<letterTypeModel>> EditLetterType(letterTypeModel model, object key)
        {
            // The identifier is read from the lower-camel property model.letterTypeCode, matching
            // the lower-case letterTypeModel type name used in this region.
            return await _integrationManager.Put<letterTypeModel, letterTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterType, model, model.letterTypeCode);
        }
        public async Task<WebApiResponse<bool>> RemoveLetterType(object key)
        {
            // Delete forwards the caller's key and returns only a bool payload.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterType, key);
        }
        #endregion

        #region LetterAuthority

        /// <summary>
        /// Letter authorities follow the same list, by-key, search, add, edit and remove pattern as
        /// letter types, all centred on the LetterAuthority endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<LetterAuthorityModel>>> GetLetterAuthority()
        {
            return await _integrationManager.Get<IList<LetterAuthorityModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterAuthority);
        }
        public async Task<WebApiResponse<LetterAuthorityModel>> GetLetterAuthority(object key)
        {
            return await _integrationManager.Get<LetterAuthorityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterAuthority, key);
        }
        public async Task<WebApiResponse<List<LetterAuthorityModel>>> GetLetterAuthority_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<LetterAuthorityModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetLetterAuthoritySearch, search);
        }
        public async Task<WebApiResponse<LetterAuthorityModel>> AddLetterAuthority(LetterAuthorityModel model)
        {
            return await _integrationManager.Post<LetterAuthorityModel, LetterAuthorityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterAuthority, model);
        }
        public async Task<WebApiResponse<LetterAuthorityModel>> EditLetterAuthority(LetterAuthorityModel model, object key)
        {
            // The identifier sent with the Put is model.LetterAuthorityCode.
            return await _integrationManager.Put<LetterAuthorityModel, LetterAuthorityModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterAuthority, model, model.LetterAuthorityCode);
        }
        public async Task<WebApiResponse<bool>> RemoveLetterAuthority(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.LetterAuthority, key);
        }
        #endregion


        #region Mission Place
        /// <summary>
        /// Mission places use the standard pattern on the MissionPlace endpoint, plus three extra
        /// lookups further down.
        /// </summary>
        public async Task<WebApiResponse<IList<MissionPlaceModel>>> GetMissionPlace()
        {
            return await _integrationManager.Get<IList<MissionPlaceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MissionPlace);
        }
        public async Task<WebApiResponse<MissionPlaceModel>> GetMissionPlace(object key)
        {
            return await _integrationManager.Get<MissionPlaceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MissionPlace, key);
        }
        public async Task<WebApiResponse<List<MissionPlaceModel>>> GetMissionPlace_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<MissionPlaceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMissionPlaceSearch, search);
        }
        public async Task<WebApiResponse<MissionPlaceModel>> AddMissionPlace(MissionPlaceModel model)
        {
            return await _integrationManager.Post<MissionPlaceModel, MissionPlaceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MissionPlace, model);
        }
        public async Task<WebApiResponse<MissionPlaceModel>> EditMissionPlace(MissionPlaceModel model, object key)
        {
            // The identifier sent with the Put is model.MissionPlaceCode.
            return await _integrationManager.Put<MissionPlaceModel, MissionPlaceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MissionPlace, model, model.MissionPlaceCode);
        }
        public async Task<WebApiResponse<bool>> RemoveMissionPlace(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MissionPlace, key);
        }
        /// <summary>
        /// The employee code goes in as the bare key argument. GetMissionPlaceLevelByLevel, by
        /// contrast, sends named dictionary entries.
        /// </summary>
        public async Task<WebApiResponse<IList<MissionPlaceModel>>> GetMissionPlaceByLevel(int employeeCode)
        {
            return await _integrationManager.Get<IList<MissionPlaceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMissionPlaceByLevel, employeeCode);
        }
        /// <summary>
        /// Builds a two-entry dictionary so both values reach the call by name. For example,
        /// missionPlaceCode 5 and employeeCode 120 become {"missionPlaceCode", 5} and
        /// {"employeeCode", 120}. The result is a single level model, not a list.
        /// </summary>
        public async Task<WebApiResponse<MissionPlaceLevelModel>> GetMissionPlaceLevelByLevel(int missionPlaceCode, int employeeCode)
        {
            var param = new Dictionary<string, object>{
                {
                    "missionPlaceCode", missionPlaceCode
                }, {
                    "employeeCode", employeeCode
                }
            };
            return await _integrationManager.Get<MissionPlaceLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMissionPlaceLevelByLevel, param);
        }
        public async Task<WebApiResponse<MissionPlaceLookUpDto>> GetMissionPlaceLookUp()
        {
            // default(Dictionary<string, object>) is null, but typed as a dictionary. The compiler
            // therefore treats the argument as a Dictionary<string, object> when choosing the Get
            // overload, rather than as an untyped null.
            return await _integrationManager.Get<MissionPlaceLookUpDto>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMissionPlaceLookUp, default(Dictionary<string, object>));
        }
        #endregion

        /// <summary>
        /// Sits outside any region and reads the whole residence-type list from ResidenceTypeList
        /// with no key or filter.
        /// </summary>
        public async Task<WebApiResponse<IList<ResidenceTypeModel>>> GetResidenceType()
        {
            return await _integrationManager.Get<IList<ResidenceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ResidenceTypeList);
        }
    }
}
