using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Attendance;
using Models.Attendance.Policy;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.IServices
{
    using Models = global::Models;

    /// <summary>The attendance API calls that PolicyService makes (one member per method).</summary>
    public partial interface IPolicyService
    {
        Task<WebApiResponse<IList<PolicyComeEarlyModel>>> GetPolicyComeEarly();
        Task<WebApiResponse<PolicyComeEarlyModel>> GetPolicyComeEarly(object key);
        Task<WebApiResponse<PolicyComeEarlyModel>> AddPolicyComeEarly(PolicyComeEarlyModel model);
        Task<WebApiResponse<PolicyComeEarlyModel>> EditPolicyComeEarly(PolicyComeEarlyModel model, object key);
        Task<WebApiResponse<bool>> RemovePolicyComeEarly(object key);
        Task<WebApiResponse<IList<PolicyComeLateModel>>> GetPolicyComeLate();
        Task<WebApiResponse<PolicyComeLateModel>> GetPolicyComeLate(object key);
        Task<WebApiResponse<PolicyComeLateModel>> AddPolicyComeLate(PolicyComeLateModel model);
        Task<WebApiResponse<PolicyComeLateModel>> EditPolicyComeLate(PolicyComeLateModel model, object key);
        Task<WebApiResponse<bool>> RemovePolicyComeLate(object key);
        Task<WebApiResponse<IList<PolicyWorkingOutWorkTimeModel>>> GetPolicyWorkingOutWorkTime();
        Task<WebApiResponse<PolicyWorkingOutWorkTimeModel>> GetPolicyWorkingOutWorkTime(object key);
        Task<WebApiResponse<PolicyWorkingOutWorkTimeModel>> AddPolicyWorkingOutWork(PolicyWorkingOutWorkTimeModel model);
        Task<WebApiResponse<PolicyWorkingOutWorkTimeModel>> EditPolicyWorkingOutWork(PolicyWorkingOutWorkTimeModel model, object key);
        Task<WebApiResponse<bool>> RemovePolicyWorkingOutWork(object key);
        Task<WebApiResponse<IList<PolicyLeaveEarlyModel>>> GetPolicyLeaveEarly();
        Task<WebApiResponse<PolicyLeaveEarlyModel>> GetPolicyLeaveEarly(object key);
        Task<WebApiResponse<PolicyLeaveEarlyModel>> AddPolicyLeaveEarly(PolicyLeaveEarlyModel model);
        Task<WebApiResponse<PolicyLeaveEarlyModel>> EditPolicyLeaveEarly(PolicyLeaveEarlyModel model, object key);
        Task<WebApiResponse<bool>> RemovePolicyLeaveEarly(object key);
        Task<WebApiResponse<IList<PolicyOverTimeModel>>> GetPolicyOverTime();
        Task<WebApiResponse<PolicyOverTimeModel>> GetPolicyOverTime(object key);
        Task<WebApiResponse<PolicyOverTimeModel>> AddPolicyOverTime(PolicyOverTimeModel model);
        Task<WebApiResponse<PolicyOverTimeModel>> EditPolicyOverTime(PolicyOverTimeModel model, object key);
        Task<WebApiResponse<bool>> RemovePolicyOverTime(object key);
        Task<WebApiResponse<IList<GroupPolicyModel>>> GetGroupPolicy();
        Task<WebApiResponse<GroupPolicyModel>> GetGroupPolicy(object key);
        Task<WebApiResponse<GroupPolicyModel>> AddGroupPolicy(GroupPolicyModel model);
        Task<WebApiResponse<GroupPolicyModel>> EditGroupPolicy(GroupPolicyModel model, object key);
        Task<WebApiResponse<bool>> RemoveGroupPolicy(object key);
        Task<WebApiResponse<IList<PolicyModel>>> GetPolicyByType(int policyTypeCode);
    }
}
