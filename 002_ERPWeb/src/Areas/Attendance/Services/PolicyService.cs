/*
 * Exposes the ERP web API's attendance policy resources through IPolicyService. Controllers use it
 * to list, fetch, add, edit and delete early-arrival, late-arrival, working-outside-shift,
 * early-leaving and overtime policies and policy groups, and to fetch policies by type code. Every
 * method resolves the ERP base address from CurrentUser.Client at call time and pairs it with the
 * resource's ApiEndPoints entry. It then hands the HTTP verb to the injected IIntegrationManager
 * and returns the WebApiResponse as received. The manager is the only state held, so the target
 * server depends on whichever user is current when a method runs.
 */
using Models.Attendance;
using Models.Attendance.Policy;
using Models.SSTWebClients;
using SST.Integration;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using static ERPWeb.Helper.CommonHelper;

namespace ERPWeb.Areas.Attendance.Services
{
    public class PolicyService : IServices.IPolicyService
    {
        /// <summary>
        /// The only dependency; every request goes through it, and the class adds no error handling
        /// of its own.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        public PolicyService(IIntegrationManager integrationManager)
        {
            // Stored exactly as given; nothing is checked here, so a missing manager shows up only
            // at the first call.
            _integrationManager = integrationManager;
        }

        /// <summary>
        /// ورود زودهنگام
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PolicyComeEarlyModel>>> GetPolicyComeEarly()
        {
            // The no-argument Get returns the whole list for the resource; the base address is
            // looked up again on every call rather than cached.
            return await _integrationManager.Get<IList<PolicyComeEarlyModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyComeEarly);
        }

        /// <summary>
        /// Find By Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyComeEarlyModel>> GetPolicyComeEarly(object key)
        {
            // The key is typed as object and forwarded untouched, so its format must be one the
            // API and the integration manager accept for this endpoint.
            return await _integrationManager.Get<PolicyComeEarlyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyComeEarly, key);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyComeEarlyModel>> AddPolicyComeEarly(PolicyComeEarlyModel model)
        {
            // Post sends the model as the body and reads the reply back into the same model type,
            // so callers get the server's version of the record.
            return await _integrationManager.Post<PolicyComeEarlyModel, PolicyComeEarlyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                      ApiEndPoints.PolicyComeEarly,
                                                                      model);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyComeEarlyModel>> EditPolicyComeEarly(PolicyComeEarlyModel model, object key)
        {
            // The key parameter is not used; the identifier sent with the Put comes from
            // model.PolicyCode, so the model must carry the code of the record being edited.
            return await _integrationManager.Put<PolicyComeEarlyModel, PolicyComeEarlyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                     ApiEndPoints.PolicyComeEarly,
                                                                     model,
                                                                     model.PolicyCode);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePolicyComeEarly(object key)
        {
            // The reply is read as a bool wrapped in WebApiResponse; callers must inspect both the
            // response and the flag to know whether the delete succeeded.
            return await _integrationManager.Delete<bool>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                    ApiEndPoints.PolicyComeEarly,
                                    key);
        }
        /// <summary>
        /// تاخیر
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PolicyComeLateModel>>> GetPolicyComeLate()
        {
            // Same list pattern as the early-arrival methods, pointed at the late-arrival
            // endpoint; the overload below differs only by taking a key.
            return await _integrationManager.Get<IList<PolicyComeLateModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyComeLate);
        }

        /// <summary>
        /// Find By Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyComeLateModel>> GetPolicyComeLate(object key)
        {
            // Fetch by key for late-arrival policies; the key is forwarded as an object, as in the
            // other find methods.
            return await _integrationManager.Get<PolicyComeLateModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyComeLate, key);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyComeLateModel>> AddPolicyComeLate(PolicyComeLateModel model)
        {
            // The created late-arrival policy comes back in the response in the same model type
            // that was sent.
            return await _integrationManager.Post<PolicyComeLateModel, PolicyComeLateModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                      ApiEndPoints.PolicyComeLate,
                                                                      model);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyComeLateModel>> EditPolicyComeLate(PolicyComeLateModel model, object key)
        {
            // As in every edit here, the id in the request is model.PolicyCode, not the key
            // argument.
            return await _integrationManager.Put<PolicyComeLateModel, PolicyComeLateModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                     ApiEndPoints.PolicyComeLate,
                                                                     model,
                                                                     model.PolicyCode);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePolicyComeLate(object key)
        {
            // Deletion is addressed only by the caller's key; no model is sent.
            return await _integrationManager.Delete<bool>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                    ApiEndPoints.PolicyComeLate,
                                    key);
        }
        /// <summary>
        /// قواعد کارکردن خارج از ساعت شیفت
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PolicyWorkingOutWorkTimeModel>>> GetPolicyWorkingOutWorkTime()
        {
            // Lists the rules for work done outside shift hours; the endpoint name ends in
            // WorkTime, while the add, edit and remove methods below are named ...WorkingOutWork.
            return await _integrationManager.Get<IList<PolicyWorkingOutWorkTimeModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyWorkingOutWorkTime);
        }

        /// <summary>
        /// Find By Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyWorkingOutWorkTimeModel>> GetPolicyWorkingOutWorkTime(object key)
        {
            // Fetch one working-outside-shift policy by the forwarded key.
            return await _integrationManager.Get<PolicyWorkingOutWorkTimeModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyWorkingOutWorkTime, key);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyWorkingOutWorkTimeModel>> AddPolicyWorkingOutWork(PolicyWorkingOutWorkTimeModel model)
        {
            // Add for the working-outside-shift resource; it posts to the same
            // ApiEndPoints.PolicyWorkingOutWorkTime entry that the list and find methods use.
            return await _integrationManager.Post<PolicyWorkingOutWorkTimeModel, PolicyWorkingOutWorkTimeModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                      ApiEndPoints.PolicyWorkingOutWorkTime,
                                                                      model);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyWorkingOutWorkTimeModel>> EditPolicyWorkingOutWork(PolicyWorkingOutWorkTimeModel model, object key)
        {
            // The Put uses model.PolicyCode as its identifier, as the other policy kinds do.
            return await _integrationManager.Put<PolicyWorkingOutWorkTimeModel, PolicyWorkingOutWorkTimeModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                     ApiEndPoints.PolicyWorkingOutWorkTime,
                                                                     model,
                                                                     model.PolicyCode);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePolicyWorkingOutWork(object key)
        {
            // Removes a working-outside-shift policy through the same endpoint entry, addressed by
            // the caller's key.
            return await _integrationManager.Delete<bool>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                    ApiEndPoints.PolicyWorkingOutWorkTime,
                                    key);
        }
        /// <summary>
        /// ترک زودهنگام
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PolicyLeaveEarlyModel>>> GetPolicyLeaveEarly()
        {
            // Lists early-leaving policies; like every list method, it sends no filter, so any
            // narrowing must happen in the caller.
            return await _integrationManager.Get<IList<PolicyLeaveEarlyModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyLeaveEarly);
        }

        /// <summary>
        /// Find By Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyLeaveEarlyModel>> GetPolicyLeaveEarly(object key)
        {
            // Fetch one early-leaving policy; the result type is the single model rather than a
            // list.
            return await _integrationManager.Get<PolicyLeaveEarlyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyLeaveEarly, key);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyLeaveEarlyModel>> AddPolicyLeaveEarly(PolicyLeaveEarlyModel model)
        {
            // Creates an early-leaving policy and returns the server's copy.
            return await _integrationManager.Post<PolicyLeaveEarlyModel, PolicyLeaveEarlyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                      ApiEndPoints.PolicyLeaveEarly,
                                                                      model);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyLeaveEarlyModel>> EditPolicyLeaveEarly(PolicyLeaveEarlyModel model, object key)
        {
            // The identifier sent is model.PolicyCode; the key argument only mirrors the interface
            // shape.
            return await _integrationManager.Put<PolicyLeaveEarlyModel, PolicyLeaveEarlyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                     ApiEndPoints.PolicyLeaveEarly,
                                                                     model,
                                                                     model.PolicyCode);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePolicyLeaveEarly(object key)
        {
            // Removes an early-leaving policy by the forwarded key.
            return await _integrationManager.Delete<bool>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                    ApiEndPoints.PolicyLeaveEarly,
                                    key);
        }
        /// <summary>
        /// اضافه کاری
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PolicyOverTimeModel>>> GetPolicyOverTime()
        {
            // Lists overtime policies from the overtime endpoint.
            return await _integrationManager.Get<IList<PolicyOverTimeModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyOverTime);
        }

        /// <summary>
        /// Find By Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyOverTimeModel>> GetPolicyOverTime(object key)
        {
            // Fetch one overtime policy by key.
            return await _integrationManager.Get<PolicyOverTimeModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyOverTime, key);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyOverTimeModel>> AddPolicyOverTime(PolicyOverTimeModel model)
        {
            // Creates an overtime policy; the request and response use the same model type.
            return await _integrationManager.Post<PolicyOverTimeModel, PolicyOverTimeModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                      ApiEndPoints.PolicyOverTime,
                                                                      model);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PolicyOverTimeModel>> EditPolicyOverTime(PolicyOverTimeModel model, object key)
        {
            // The overtime edit is keyed by model.PolicyCode as well.
            return await _integrationManager.Put<PolicyOverTimeModel, PolicyOverTimeModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                     ApiEndPoints.PolicyOverTime,
                                                                     model,
                                                                     model.PolicyCode);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePolicyOverTime(object key)
        {
            // Removes an overtime policy by the forwarded key.
            return await _integrationManager.Delete<bool>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                    ApiEndPoints.PolicyOverTime,
                                    key);
        }

        #region GroupPolicy

        /// <summary>
        /// گروه بندی 
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<GroupPolicyModel>>> GetGroupPolicy()
        {
            // Policy groups follow the same five-call pattern, but against the GroupPolicy
            // endpoint and their own model.
            return await _integrationManager.Get<IList<GroupPolicyModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GroupPolicy);
        }

        /// <summary>
        /// Find By Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<GroupPolicyModel>> GetGroupPolicy(object key)
        {
            // Fetch one group by key.
            return await _integrationManager.Get<GroupPolicyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GroupPolicy, key);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<GroupPolicyModel>> AddGroupPolicy(GroupPolicyModel model)
        {
            // Creates a group and returns the server's copy of it.
            return await _integrationManager.Post<GroupPolicyModel, GroupPolicyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                      ApiEndPoints.GroupPolicy,
                                                                      model);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<GroupPolicyModel>> EditGroupPolicy(GroupPolicyModel model, object key)
        {
            // Unlike the policy edits, the group edit takes its identifier from
            // model.GroupPolicyCode, because the group model has its own code field.
            return await _integrationManager.Put<GroupPolicyModel, GroupPolicyModel>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                                                     ApiEndPoints.GroupPolicy,
                                                                     model,
                                                                     model.GroupPolicyCode);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemoveGroupPolicy(object key)
        {
            // Removes a group by the forwarded key.
            return await _integrationManager.Delete<bool>(CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                                    ApiEndPoints.GroupPolicy,
                                    key);
        }
        #endregion GroupPolicy

        /// <summary>
        /// Get Policy By Type
        /// </summary>
        /// <param name="policyTypeCode"></param>
        /// <returns></returns>

        public async Task<WebApiResponse<IList<PolicyModel>>> GetPolicyByType(int policyTypeCode)
        {
            // One entry named policyTypeCode carries the filter; a call with 3 builds {
            // "policyTypeCode": 3 }, and the name must match what the API expects.
            var dic = new Dictionary<string, object>
            {
                {"policyTypeCode", policyTypeCode},
            };
            // The dictionary goes in the argument position that the find methods use for a key.
            // The result is the generic PolicyModel list rather than one of the specific policy
            // models.
            return await _integrationManager.Get<IList<PolicyModel>>(CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PolicyByType, dic);
        }
    }
}
